// The engine's part of the game: sets the data folder, loads the first scene, runs frames, and turns
// each line of standard input into a tap, as the engine and a player would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

public static class Program {
	// What each SpriteText showed when last printed.
	private static Dictionary<SpriteText, string> _shownTexts = new Dictionary<SpriteText, string>();

	public static void Main(string[] args) {
		string dataDir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
		if (string.IsNullOrEmpty(dataDir)) {
			dataDir = Path.Combine(Path.GetTempPath(), "game-data");
			Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
		}
		Directory.CreateDirectory(dataDir);

		SceneSetup.LoadFirstScene();
		RunAndPrint(12f);

		string line;
		while ((line = Console.ReadLine()) != null) {
			line = line.Trim();
			if (line.Length == 0) {
				continue;
			}
			if (line == "quit") {
				break;
			}
			if (line.StartsWith("wait ")) {
				float seconds;
				if (float.TryParse(line.Substring(5), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out seconds)) {
					RunAndPrint(seconds);
				} else {
					Console.WriteLine("? " + line);
				}
				continue;
			}
			if (!Tap(line)) {
				Console.WriteLine("? " + line);
			}
			RunAndPrint(0.5f);
		}
	}

	/// <summary>
	/// "Type.Method" invokes that public handler on the active component of that type; anything
	/// else is the name of an active object whose UIButton is tapped.
	/// </summary>
	private static bool Tap(string what) {
		int dot = what.LastIndexOf('.');
		if (dot > 0) {
			Type type = FindType(what.Substring(0, dot));
			if (type != null) {
				MethodInfo method = type.GetMethod(what.Substring(dot + 1), BindingFlags.Public | BindingFlags.Instance, null, Type.EmptyTypes, null);
				Component component = FindActive(type);
				if (method == null || component == null) {
					return false;
				}
				try {
					method.Invoke(component, null);
				} catch (TargetInvocationException e) {
					Debug.LogException(e.InnerException);
				}
				return true;
			}
		}
		GameObject go = GameObject.Find(what);
		if (go == null) {
			return false;
		}
		UIButton button = go.GetComponent<UIButton>();
		if (button == null) {
			return false;
		}
		button.Tap();
		return true;
	}

	private static Type FindType(string name) {
		foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies()) {
			Type type = assembly.GetType(name);
			if (type != null && typeof(Component).IsAssignableFrom(type)) {
				return type;
			}
		}
		return null;
	}

	private static Component FindActive(Type type) {
		foreach (UnityEngine.Object found in UnityEngine.Object.FindObjectsOfType(type)) {
			Component component = found as Component;
			if (component != null && component.gameObject.activeInHierarchy) {
				return component;
			}
		}
		return null;
	}

	/// <summary>
	/// Runs the frames in half-second slices and prints the texts that changed after each one.
	/// </summary>
	private static void RunAndPrint(float seconds) {
		while (seconds > 0f) {
			float slice = Mathf.Min(seconds, 0.5f);
			Engine.Run(slice);
			seconds -= slice;
			PrintChangedTexts();
		}
	}

	private static void PrintChangedTexts() {
		foreach (UnityEngine.Object found in UnityEngine.Object.FindObjectsOfType(typeof(SpriteText))) {
			SpriteText label = (SpriteText)found;
			if (label == null || !label.gameObject.activeInHierarchy) {
				continue;
			}
			string text = label.Text ?? string.Empty;
			string shown;
			if (_shownTexts.TryGetValue(label, out shown) && shown == text) {
				continue;
			}
			_shownTexts[label] = text;
			if (text.Length > 0) {
				Console.WriteLine(label.name + ": " + text.Replace("\r\n", " / ").Replace("\n", " / "));
			}
		}
	}
}
