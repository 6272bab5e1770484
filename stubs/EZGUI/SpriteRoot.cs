// Stand-in for EZ GUI's SpriteRoot: the base of every sprite and control; size, offset and hiding are data.
using UnityEngine;

public class SpriteRoot : MonoBehaviour {
	public float width;
	public float height;
	/// Where the sprite is drawn relative to its transform.
	public Vector3 offset;
	[SerializeField]
	protected bool m_hidden;

	/// Sets the size the sprite is drawn at.
	public void SetSize(float w, float h) {
		width = w;
		height = h;
	}

	public void SetOffset(Vector3 o) {
		offset = o;
	}

	/// Applies width, height and offset after they were set directly, as the kit does when the camera changes. With
	/// no drawing, they are already all there is.
	public void UpdateCamera() {
	}

	public void Hide(bool tf) {
		m_hidden = tf;
	}

	internal bool IsHidden() {
		return m_hidden;
	}

	/// With no drawing, a colour shows nowhere.
	public void SetColor(Color c) {
	}
}
