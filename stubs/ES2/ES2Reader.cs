// Stand-in for Easy Save 2's ES2Reader: reads tagged values back from a save file.
using System;
using System.Collections.Generic;
using System.Text.Json;

/// A missing tag throws, as the library does.
public class ES2Reader : IDisposable {
	string file;
	Dictionary<string, JsonElement> tags;

	public static ES2Reader Create(string path) {
		ES2Reader reader = new ES2Reader();
		reader.file = ES2.FilePath(path);
		reader.tags = ES2.ReadTags(reader.file);
		return reader;
	}

	public bool TagExists(string tag) {
		return tags.ContainsKey(tag);
	}

	public T Read<T>(string tag) {
		return Element(tag).Deserialize<T>();
	}

	public List<T> ReadList<T>(string tag) {
		return Element(tag).Deserialize<List<T>>();
	}

	public Dictionary<TKey, TValue> ReadDictionary<TKey, TValue>(string tag) {
		return Element(tag).Deserialize<Dictionary<TKey, TValue>>();
	}

	JsonElement Element(string tag) {
		JsonElement element;
		if (!tags.TryGetValue(tag, out element)) {
			throw new Exception("ES2: the tag '" + tag + "' is not in " + file);
		}
		return element;
	}

	public void Dispose() {
	}
}
