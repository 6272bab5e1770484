// Stand-in for the Unity engine's MeshRenderer, the renderer a sprite carries.
namespace UnityEngine {

	public class MeshRenderer : Renderer {
	}
}
