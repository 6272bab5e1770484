// Stand-in for EZ GUI's UITextField: a control holding the text typed into it.
using UnityEngine;

public class UITextField : AutoSpriteControlBase {
	[SerializeField]
	internal string text = string.Empty;

	public override string Text {
		get { return text; }
		set { text = value; }
	}
}
