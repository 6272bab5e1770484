// Stand-in for the Unity engine's Camera: an orthographic camera's half height.
namespace UnityEngine {

	public class Camera : Component {
		public float orthographicSize = 5f;
	}
}
