// The engine's part of the game: sets the data folder, loads the first scene, runs frames, and turns
// each line of standard input into what a player's finger or the back key does to a control on screen.
using System;
using System.Collections.Generic;
using System.IO;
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
		// only the frames that bring up the first screen, so the first line can reach it
		Engine.RunUntil(() => Finger.OnScreen().Count > 0, 12f);
		PrintChangedTexts();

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
			if (!Act(line)) {
				Console.WriteLine("? " + line);
			}
			RunAndPrint(0.5f);
			if (Application.quitRequested) {
				break;
			}
		}
	}

	/// <summary>
	/// One line of what a player does: "list", "tap X", "double X", "hold X seconds", "toggle X",
	/// "drag X value", "type X text" or "key Escape"; X names a control on screen by its name or
	/// its path of names.
	/// </summary>
	private static bool Act(string line) {
		if (line == "list") {
			foreach (KeyValuePair<string, AutoSpriteControlBase> shown in Finger.OnScreen()) {
				Console.WriteLine("  " + shown.Key + Label(shown.Value));
			}
			return true;
		}
		int space = line.IndexOf(' ');
		if (space < 0) {
			return false;
		}
		string verb = line.Substring(0, space);
		string rest = line.Substring(space + 1).Trim();
		if (verb == "key") {
			KeyCode key;
			if (!Enum.TryParse(rest, out key)) {
				return false;
			}
			Input.Press(key);
			return true;
		}
		if (verb == "tap" || verb == "toggle") {
			return Finger.Tap(rest);
		}
		if (verb == "double") {
			return Finger.DoubleTap(rest);
		}
		// the control, then one more word: the seconds, the value or the text
		int last = verb == "type" ? rest.IndexOf(' ') : rest.LastIndexOf(' ');
		if (last < 0) {
			return false;
		}
		string control = rest.Substring(0, last);
		string argument = rest.Substring(last + 1);
		if (verb == "type") {
			return Finger.Type(control, argument);
		}
		float number;
		if (!float.TryParse(argument, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out number)) {
			return false;
		}
		if (verb == "hold") {
			return Finger.Hold(control, number);
		}
		return verb == "drag" && Finger.Drag(control, number);
	}

	/// <summary>
	/// The control's own text, else the texts beside it (a card's name and numbers) and the digits
	/// drawn just under them (a card's cost: one placeholder sprite a digit, named after it).
	/// </summary>
	private static string Label(AutoSpriteControlBase control) {
		List<string> texts = new List<string>();
		if (!string.IsNullOrEmpty(control.Text)) {
			texts.Add(control.Text);
		} else if (control.transform.parent != null) {
			foreach (Transform child in control.transform.parent) {
				SpriteText label = child.GetComponent<SpriteText>();
				if (label != null && child.gameObject.activeInHierarchy && label.Text.Length > 0) {
					texts.Add(label.Text);
				}
			}
			string digits = Digits(control.transform.parent, 2);
			if (digits.Length > 0) {
				texts.Insert(0, "(" + digits + ")");
			}
		}
		return texts.Count == 0 ? string.Empty : "  \"" + string.Join(" ", texts.ToArray()).Replace("\n", " / ") + "\"";
	}

	private static string Digits(Transform parent, int depth) {
		string digits = string.Empty;
		if (depth == 0) {
			return digits;
		}
		foreach (Transform child in parent) {
			string name = child.name;
			if (child.gameObject.activeInHierarchy && (name == "neg" || (name.Length == 1 && char.IsDigit(name[0])))) {
				digits += name == "neg" ? "-" : name;
			}
			digits += Digits(child, depth - 1);
		}
		return digits;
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
