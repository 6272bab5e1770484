// Stand-in for the Unity engine's PlayerPrefs: kept in a file in Application.persistentDataPath.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine {

	public static class PlayerPrefs {
		static Dictionary<string, string> values;

		static string FilePath {
			get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
		}

		// Each value is kept as text; the game reads every key as the type it wrote it.
		static Dictionary<string, string> Values {
			get {
				if (values == null) {
					string file = FilePath;
					values = File.Exists(file)
						? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file))
						: new Dictionary<string, string>();
				}
				return values;
			}
		}

		static void Set(string key, string text) {
			Values[key] = text;
			Save();
		}

		public static int GetInt(string key, int defaultValue) {
			string text;
			return Values.TryGetValue(key, out text) ? int.Parse(text, CultureInfo.InvariantCulture) : defaultValue;
		}

		public static void SetInt(string key, int value) {
			Set(key, value.ToString(CultureInfo.InvariantCulture));
		}

		public static float GetFloat(string key, float defaultValue) {
			string text;
			return Values.TryGetValue(key, out text) ? float.Parse(text, CultureInfo.InvariantCulture) : defaultValue;
		}

		public static void SetFloat(string key, float value) {
			Set(key, value.ToString("R", CultureInfo.InvariantCulture));
		}

		public static string GetString(string key, string defaultValue) {
			string text;
			return Values.TryGetValue(key, out text) ? text : defaultValue;
		}

		public static void SetString(string key, string value) {
			Set(key, value);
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
