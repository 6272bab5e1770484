// Stand-in for the Unity engine's PlayerPrefs: kept in a file in Application.persistentDataPath.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine {

	public static class PlayerPrefs {
		static Dictionary<string, string[]> values;

		static string FilePath {
			get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
		}

		// Each value is kept as { type, text }; a key read as another type gives the default, as in the engine.
		static Dictionary<string, string[]> Values {
			get {
				if (values == null) {
					string file = FilePath;
					values = File.Exists(file)
						? JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(file))
						: new Dictionary<string, string[]>();
				}
				return values;
			}
		}

		static string Get(string key, string type) {
			string[] value;
			if (Values.TryGetValue(key, out value) && value[0] == type) {
				return value[1];
			}
			return null;
		}

		static void Set(string key, string type, string text) {
			Values[key] = new string[] { type, text };
			Save();
		}

		public static int GetInt(string key, int defaultValue) {
			string text = Get(key, "int");
			return text == null ? defaultValue : int.Parse(text, CultureInfo.InvariantCulture);
		}

		public static void SetInt(string key, int value) {
			Set(key, "int", value.ToString(CultureInfo.InvariantCulture));
		}

		public static float GetFloat(string key, float defaultValue) {
			string text = Get(key, "float");
			return text == null ? defaultValue : float.Parse(text, CultureInfo.InvariantCulture);
		}

		public static void SetFloat(string key, float value) {
			Set(key, "float", value.ToString("R", CultureInfo.InvariantCulture));
		}

		public static string GetString(string key, string defaultValue) {
			string text = Get(key, "string");
			return text ?? defaultValue;
		}

		public static void SetString(string key, string value) {
			Set(key, "string", value);
		}

		/// Every Set also writes the file, so nothing is lost when the host stops.
		public static void Save() {
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
		}

		internal static void Reset() {
			values = null;
		}
	}
}
