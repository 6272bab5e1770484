// Stand-in for EZ GUI's UITextField: a control holding the text typed into it.
public class UITextField : AutoSpriteControlBase {
	public string text = string.Empty;

	public override string Text {
		get { return text; }
		set { text = value; }
	}
}
