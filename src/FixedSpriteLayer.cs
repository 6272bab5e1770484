using UnityEngine;

/// <summary>
/// Keeps an object's z at the depth of its SpriteLayer, so sprites draw in layer order: a higher
/// layer sits nearer the camera.
/// </summary>
public class FixedSpriteLayer : MonoBehaviour {
	public SpriteLayer layer;

	public void UpdateZ() {
		transform.position = new Vector3(transform.position.x, transform.position.y, -(int)layer);
	}
}
