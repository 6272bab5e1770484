// Stand-in for the Unity engine's Resources: text assets and prefab placeholders under the output folder's Resources/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine {

	public static class Resources {
		static readonly string[] textExtensions = { ".csv", ".txt", ".xml", ".json" };
		static Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		/// path.csv|txt|xml|json gives a TextAsset; path.prefab (one component type name a line) gives an inactive
		/// GameObject template that Instantiate copies; missing gives null.
		public static Object Load(string path) {
			Object asset;
			if (loaded.TryGetValue(path, out asset) && asset != null) {
				return asset;
			}
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			asset = null;
			foreach (string extension in textExtensions) {
				if (File.Exists(file + extension)) {
					TextAsset text = new TextAsset();
					text.name = Path.GetFileName(path);
					text.content = File.ReadAllText(file + extension);
					asset = text;
					break;
				}
			}
			if (asset == null && File.Exists(file + ".prefab")) {
				asset = LoadPrefab(Path.GetFileName(path), file + ".prefab");
			}
			if (asset != null) {
				loaded[path] = asset;
			}
			return asset;
		}

		/// Nothing is held here that could be unloaded.
		public static void UnloadUnusedAssets() {
		}

		// Lines: "Type" (a component on the root), "child/Type" or "a/b/Type" (on a child of that name, made on first
		// mention; children are built before the root's own components), "tag=NAME" (the root's tag), "anims=A, B" or
		// "child/anims=A, B" (anims of the sprite there, named as the game plays them; repeatable), "#..." (a note).
		static GameObject LoadPrefab(string name, string file) {
			GameObject go = new GameObject(name);
			go.SetActive(false);
			go.isTemplate = true;
			List<string> rootTypes = new List<string>();
			List<KeyValuePair<GameObject, string>> anims = new List<KeyValuePair<GameObject, string>>();
			foreach (string line in File.ReadAllLines(file)) {
				string entry = line.Trim();
				if (entry.Length == 0 || entry.StartsWith("#")) {
					continue;
				}
				if (entry.StartsWith("tag=")) {
					go.tag = entry.Substring(4).Trim();
					continue;
				}
				if (entry.StartsWith("anims=")) {
					anims.Add(new KeyValuePair<GameObject, string>(go, entry.Substring(6)));
					continue;
				}
				int slash = entry.LastIndexOf('/');
				if (slash < 0) {
					rootTypes.Add(entry);
					continue;
				}
				Transform parent = go.transform;
				foreach (string part in entry.Substring(0, slash).Split('/')) {
					Transform child = parent.Find(part);
					if (child == null) {
						child = new GameObject(part).transform;
						child.SetParentKeepLocal(parent);
					}
					parent = child;
				}
				string last = entry.Substring(slash + 1).Trim();
				if (last.StartsWith("anims=")) {
					anims.Add(new KeyValuePair<GameObject, string>(parent.gameObject, last.Substring(6)));
					continue;
				}
				AddPrefabComponent(parent.gameObject, last, name);
			}
			foreach (string typeName in rootTypes) {
				AddPrefabComponent(go, typeName, name);
			}
			foreach (KeyValuePair<GameObject, string> pair in anims) {
				AutoSpriteBase sprite = pair.Key.GetComponent<AutoSpriteBase>();
				foreach (string anim in pair.Value.Split(',')) {
					sprite.AnimNamed(anim.Trim());
				}
			}
			return go;
		}

		static void AddPrefabComponent(GameObject go, string typeName, string prefabName) {
			Type type = FindComponentType(typeName);
			if (type == null) {
				Debug.LogWarning("Prefab " + prefabName + ": no component type named " + typeName);
			} else if (type != typeof(Transform)) {
				go.AddComponent(type);
			}
		}

		static Type FindComponentType(string typeName) {
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies()) {
				Type[] types;
				try {
					types = assembly.GetTypes();
				} catch (ReflectionTypeLoadException e) {
					types = e.Types;
				}
				foreach (Type type in types) {
					if (type != null && (type.Name == typeName || type.FullName == typeName) && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract) {
						return type;
					}
				}
			}
			return null;
		}

		internal static void Reset() {
			loaded.Clear();
		}
	}
}
