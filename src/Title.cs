using UnityEngine;
using System.Collections;

/// <summary>
/// Title screen shown after the story. Its intro plays with the main theme, then it holds until a
/// tap, and hands over to the main menu, which unloads it.
/// </summary>
public class Title : MonoBehaviour {
	public PackedSprite titleSprite;
	public SpriteText tapLabel;
	public UIButton overlayButton;

	private bool _isTapped;

	/// <summary>
	/// Hidden below the screen until the story hands over.
	/// </summary>
	public void Awake() {
		Util.MoveOffScreen(this.gameObject);
	}

	public void InitLayout() {
		Util.CenterOnScreen(this.gameObject);
		// Oversized by 20 so the tap overlay covers the whole screen with a margin.
		overlayButton.width = The.One.mainCamera.screenWidthMagnified + 20;
		overlayButton.height = The.One.mainCamera.screenHeightMagnified + 20;
		overlayButton.scriptWithMethodToInvoke = this;
		overlayButton.methodToInvoke = "TitleTapped";
		tapLabel.Text = string.Empty;
		_isTapped = false;
	}

	public IEnumerator PlayAnim() {
		The.One.soundMgr.RestartLoopedTheme(SoundMgr.SoundName.ThemeMain);
		titleSprite.PlayAnim(0);
		while (titleSprite.IsAnimating() && !_isTapped) {
			yield return null;
		}
		tapLabel.Text = "TAP TO START";
		while (!_isTapped) {
			yield return null;
		}
		The.One.mainMenu.Show();
	}

	public void TitleTapped() {
		_isTapped = true;
	}
}
