using UnityEngine;

/// <summary>
/// The star background behind the menus and the ending.
/// </summary>
public class Starfield : MonoBehaviour {

	/// <summary>
	/// Keeps z, so the stars stay behind everything else.
	/// </summary>
	public void SetPosition(Vector2 position) {
		transform.localPosition = new Vector3(position.x, position.y, transform.localPosition.z);
	}
}
