// Stand-in for Easy Save 2's ES2: save files of tagged values, kept as JSON under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

/// A path is "file" or "file?tag=name"; a relative file is taken from the persistent data folder.
public class ES2 {
	public static void Save<T>(T data, string path) {
		Dictionary<string, JsonElement> tags = ReadTags(FilePath(path));
		tags[Tag(path) ?? string.Empty] = JsonSerializer.SerializeToElement(data);
		WriteTags(FilePath(path), tags);
	}

	public static T Load<T>(string path) {
		using (ES2Reader reader = ES2Reader.Create(path)) {
			return reader.Read<T>(Tag(path) ?? string.Empty);
		}
	}

	/// Whether the file exists, or with "?tag=", whether the tag is in it.
	public static bool Exists(string path) {
		if (Tag(path) == null) {
			return File.Exists(FilePath(path));
		}
		return ReadTags(FilePath(path)).ContainsKey(Tag(path));
	}

	/// Deletes the file, or with "?tag=", only that tag.
	public static void Delete(string path) {
		if (Tag(path) == null) {
			File.Delete(FilePath(path));
			return;
		}
		Dictionary<string, JsonElement> tags = ReadTags(FilePath(path));
		if (tags.Remove(Tag(path))) {
			WriteTags(FilePath(path), tags);
		}
	}

	public static string FilePath(string path) {
		int query = path.IndexOf('?');
		string file = query < 0 ? path : path.Substring(0, query);
		return Path.Combine(Application.persistentDataPath, file);
	}

	public static string Tag(string path) {
		int tag = path.IndexOf("?tag=");
		return tag < 0 ? null : path.Substring(tag + 5);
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
