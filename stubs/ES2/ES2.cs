// Stand-in for Easy Save 2's ES2: save files of tagged values, kept as JSON under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

/// A relative path is taken from the persistent data folder.
public class ES2 {
	public static bool Exists(string path) {
		return File.Exists(FilePath(path));
	}

	public static void Delete(string path) {
		File.Delete(FilePath(path));
	}

	internal static string FilePath(string path) {
		return Path.Combine(Application.persistentDataPath, path);
	}

	internal static Dictionary<string, JsonElement> ReadTags(string file) {
		if (!File.Exists(file)) {
			return new Dictionary<string, JsonElement>();
		}
		return JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file));
	}

	internal static void WriteTags(string file, Dictionary<string, JsonElement> tags) {
		Directory.CreateDirectory(Path.GetDirectoryName(file));
		File.WriteAllText(file, JsonSerializer.Serialize(tags));
	}
}
