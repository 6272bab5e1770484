// Stand-in for EZ GUI's SpriteText: a text label.
using System.Collections.Generic;
using UnityEngine;

/// The text is plain data, laid out in a fixed-width font (each character half as wide as characterSize, each line
/// characterSize high) and wrapped between words at maxWidth.
public class SpriteText : MonoBehaviour {
	[SerializeField]
	internal string text = string.Empty;
	[SerializeField]
	internal float characterSize = 16f;
	/// The width lines wrap at; 0 for no wrapping.
	[SerializeField]
	internal float maxWidth;
	public Color color = Color.white;

	public string Text {
		get { return text; }
		set { text = value == null ? string.Empty : value; }
	}

	public void SetMaxWidth(float width) {
		maxWidth = width;
	}

	/// The height of one line.
	public float BaseHeight {
		get { return characterSize; }
	}

	/// The width of the widest displayed line.
	public float TotalWidth {
		get {
			float widest = 0f;
			foreach (string line in DisplayLines()) {
				widest = Mathf.Max(widest, LineWidth(line));
			}
			return widest;
		}
	}

	/// The number of lines shown: 1 for a single line.
	public int GetDisplayLineCount() {
		return DisplayLines().Count;
	}

	float LineWidth(string line) {
		return line.Length * characterSize * 0.5f;
	}

	/// The text's lines, each broken between words where it would pass maxWidth.
	List<string> DisplayLines() {
		List<string> lines = new List<string>();
		foreach (string paragraph in text.Split('\n')) {
			string line = null;
			foreach (string word in paragraph.Split(' ')) {
				if (line == null) {
					line = word;
				} else if (maxWidth > 0f && LineWidth(line + " " + word) > maxWidth) {
					lines.Add(line);
					line = word;
				} else {
					line = line + " " + word;
				}
			}
			lines.Add(line);
		}
		return lines;
	}
}
