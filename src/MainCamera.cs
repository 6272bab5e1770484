/*
 * Chooses, at Awake, an orthographic size for the camera that divides the screen height into an
 * even integer, and derives from it an integer magnification and the screen size in magnified
 * units; every property is recomputed from Screen and the camera on each read. When the magnified
 * width or height is odd, the camera is shifted half a unit on that axis. isSquished selects the
 * smaller card dimensions on small magnified screens.
 */
using UnityEngine;

public class MainCamera : MonoBehaviour {
	public bool isOddWidth { get; set; }
	public bool isOddHeight { get; set; }

	public Camera theCamera;

	/// <summary>
	/// Screen height divided by the full view height (twice the orthographic size), rounded down: a
	/// 720-pixel screen with size 180 gives 720 / 180 / 2 = 2.
	/// </summary>
	public int magnification { get { return Mathf.FloorToInt(Screen.height / theCamera.orthographicSize / 2f); } }
	/// <summary>
	/// Both operands are int, so the division already truncates before RoundToInt; width 1280 at
	/// magnification 2 gives 640.
	/// </summary>
	public int screenHeightMagnified { get { return Mathf.RoundToInt(Screen.height / this.magnification); } }
	public int screenWidthMagnified { get { return Mathf.RoundToInt(Screen.width / this.magnification); } }
	public int screenHalfHeightMagnified { get { return Mathf.RoundToInt(this.screenHeightMagnified / 2); } }
	public int screenHalfWidthMagnified { get { return Mathf.RoundToInt(this.screenWidthMagnified / 2); } }

	public const float cardWidthMax = 80f;
	public const float cardHeightMax = 79f;
	public const float cardWidthMin = 61f;
	public const float cardHeightMin = 65f;

	// [terrible] arbitrary value based on my observations
	public const float screenHeightMin = 240f;
	// [terrible] arbitrary value based on my observations
	public const float screenWidthMin = 400f;

	/// <summary>
	/// True when the magnified screen is under 480 wide or 320 high, which switches card sizes to
	/// their minimums.
	/// </summary>
	public bool isSquished { get { return (screenWidthMagnified < 480f || screenHeightMagnified < 320f); } }

	public float cardWidth { get { return (isSquished ? cardWidthMin : cardWidthMax); } }
	public float cardHeight { get { return (isSquished ? cardHeightMin : cardHeightMax); } }

	public void Awake() {
		// Takes the largest size from 200 down to 120 whose quotient with the screen height is an
		// even integer: a 720-pixel height yields 180 (quotient 4), as does 1080 (quotient 6); if
		// none fits, the camera keeps its existing size.
		for (int size = 200; size >= 120; size--)
			if (Screen.height % size == 0 && Screen.height / size % 2 == 0) {
				theCamera.orthographicSize = size;
				break;
			}

		if (this.screenWidthMagnified % 2 == 0) {
			this.isOddWidth = false;
		} else {
			this.isOddWidth = true;
			this.gameObject.transform.Translate(new Vector3(-0.5f, 0f, 0f));
		}
		if (this.screenHeightMagnified % 2 == 0) {
			this.isOddHeight = false;
		} else {
			this.isOddHeight = true;
			this.gameObject.transform.Translate(new Vector3(0f, -0.5f, 0f));
		}
	}
}
