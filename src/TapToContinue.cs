using UnityEngine;

/// <summary>
/// The "tap to continue" prompt. Like Overlay, it covers the whole screen with a button, so any
/// tap calls the given method by name; its label sits at the given height.
/// </summary>
public class TapToContinue : MonoBehaviour {
	public UIButton button;
	public SpriteText label;
	public FixedSpriteLayer fixedSpriteLayer;

	/// <summary>
	/// y is the label's height from the centre of the screen; the label is centred across it.
	/// </summary>
	public void Show(MonoBehaviour scriptWithMethodToInvoke, string methodToInvoke, int y) {
		gameObject.SetActive(true);
		button.scriptWithMethodToInvoke = scriptWithMethodToInvoke;
		button.methodToInvoke = methodToInvoke;
		button.width = The.One.mainCamera.screenWidthMagnified + 20;
		button.height = The.One.mainCamera.screenHeightMagnified + 20;
		button.UpdateCamera();
		label.Text = "TAP TO CONTINUE";
		label.transform.localPosition = new Vector3(-Mathf.Ceil(label.TotalWidth / 2), y, -10);
		fixedSpriteLayer.layer = SpriteLayer.TapToContinue;
		fixedSpriteLayer.UpdateZ();
	}

	public void Hide() {
		// Clears the callback so a hidden prompt keeps no reference to its caller.
		button.scriptWithMethodToInvoke = null;
		button.methodToInvoke = string.Empty;
		gameObject.SetActive(false);
	}
}
