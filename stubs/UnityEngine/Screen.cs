// Stand-in for the Unity engine's Screen: 960x640 unless the host sets another size.
namespace UnityEngine {

	public static class Screen {
		public static int width = 960;
		public static int height = 640;

		internal static void Reset() {
			width = 960;
			height = 640;
		}
	}
}
