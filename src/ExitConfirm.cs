using UnityEngine;

/// <summary>
/// The quit-game prompt. MainMenu shows it by activating overlayButton; the confirm button and the
/// prompt text are children of the overlay, so they come and go with it.
/// </summary>
public class ExitConfirm : MonoBehaviour {
	public UIButton overlayButton;
	public UIButton confirmButton;
	public SpriteText promptLabel;

	public void Awake() {
		confirmButton.transform.parent = overlayButton.transform;
		confirmButton.transform.localPosition = new Vector3(0, -20, -1);
		promptLabel.transform.parent = overlayButton.transform;
		promptLabel.transform.localPosition = new Vector3(0, 20, -1);
		promptLabel.Text = "QUIT GAME?";
		// A tap anywhere outside the confirm button cancels.
		overlayButton.scriptWithMethodToInvoke = this;
		overlayButton.methodToInvoke = "CancelTapped";
		confirmButton.scriptWithMethodToInvoke = this;
		confirmButton.methodToInvoke = "ConfirmTapped";
		overlayButton.gameObject.SetActive(false);
	}

	public void ConfirmTapped() {
		Application.Quit();
	}

	public void CancelTapped() {
		overlayButton.gameObject.SetActive(false);
	}
}
