using UnityEngine;
using System.Collections;

/// <summary>
/// Title screen shown after the story. Its intro plays with the main theme, then it holds until a
/// tap, and hands over to the main menu, which unloads it, or on a
/// first start (the tutorial never finished) to the tutorial, whose transition unloads it.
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
		if (PlayerPrefs.GetInt("tutorial_complete", 0) == 0) {
			// A first start goes into the tutorial, as the options' tutorial button starts it.
			The.One.gameMgr.opposingCommander = EnemyCommander.SgtSlam;
			The.One.battleTransitionMgr.StartCoroutine(The.One.battleTransitionMgr.TransitionIntoBattle());
		} else {
			The.One.mainMenu.Show();
		}
	}

	public void TitleTapped() {
		_isTapped = true;
	}
}
