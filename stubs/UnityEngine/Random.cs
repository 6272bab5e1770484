// Stand-in for the Unity engine's Random: System.Random with a settable seed.
namespace UnityEngine {

	public static class Random {
		static int seedValue = System.Environment.TickCount;
		static System.Random generator = new System.Random(seedValue);

		internal static int seed {
			get { return seedValue; }
			set {
				seedValue = value;
				generator = new System.Random(value);
			}
		}

		/// min inclusive, max exclusive.
		public static int Range(int min, int max) {
			return max <= min ? min : generator.Next(min, max);
		}

		/// From min up to max.
		public static float Range(float min, float max) {
			return min + (max - min) * (float)generator.NextDouble();
		}
	}
}
