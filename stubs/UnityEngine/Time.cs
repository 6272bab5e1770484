// Stand-in for the Unity engine's Time: advanced by the frame loop in fixed steps of 1/60 s scaled by timeScale.
namespace UnityEngine {

	public static class Time {
		internal const float step = 1f / 60f;
		internal static double timeD;
		static float delta = step;
		static float scale = 1f;
		static int frames;

		public static float time {
			get { return (float)timeD; }
		}

		public static float deltaTime {
			get { return delta; }
		}

		public static float realtimeSinceStartup {
			get { return frames * step; }
		}

		public static float timeScale {
			get { return scale; }
			set { scale = value; }
		}

		internal static int frameCount {
			get { return frames; }
		}

		internal static void Advance() {
			frames++;
			delta = step * scale;
			timeD += delta;
		}

		internal static void Reset() {
			timeD = 0;
			delta = step;
			scale = 1f;
			frames = 0;
		}
	}
}
