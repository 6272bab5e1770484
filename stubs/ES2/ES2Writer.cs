// Stand-in for Easy Save 2's ES2Writer: writes tagged values to a save file.
using System;
using System.Collections.Generic;
using System.Text.Json;

/// Collects the values and writes them on Save(); the file's other tags are kept.
public class ES2Writer : IDisposable {
	string file;
	Dictionary<string, JsonElement> tags = new Dictionary<string, JsonElement>();

	public static ES2Writer Create(string path) {
		ES2Writer writer = new ES2Writer();
		writer.file = ES2.FilePath(path);
		return writer;
	}

	public void Write<T>(T data, string tag) {
		tags[tag] = JsonSerializer.SerializeToElement(data);
	}

	public void Write<T>(List<T> data, string tag) {
		tags[tag] = JsonSerializer.SerializeToElement(data);
	}

	public void Write<TKey, TValue>(Dictionary<TKey, TValue> data, string tag) {
		tags[tag] = JsonSerializer.SerializeToElement(data);
	}

	public void Save() {
		Dictionary<string, JsonElement> saved = ES2.ReadTags(file);
		foreach (KeyValuePair<string, JsonElement> pair in tags) {
			saved[pair.Key] = pair.Value;
		}
		ES2.WriteTags(file, saved);
	}

	public void Dispose() {
	}
}
