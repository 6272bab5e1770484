// Stand-in for the Unity engine's Mathf.
using System;

namespace UnityEngine {

	/// <summary>
	/// Holds only the few calls used here; Max and Clamp01 are internal in this stub but public in
	/// Unity.
	/// </summary>
	public static class Mathf {
		/// Halves go to the even number, as in the engine.
		public static float Round(float f) {
			return (float)Math.Round(f);
		}

		public static int RoundToInt(float f) {
			return (int)Math.Round(f);
		}

		public static float Floor(float f) {
			return (float)Math.Floor(f);
		}

		public static int FloorToInt(float f) {
			return (int)Math.Floor(f);
		}

		public static float Ceil(float f) {
			return (float)Math.Ceiling(f);
		}

		public static int CeilToInt(float f) {
			return (int)Math.Ceiling(f);
		}

		public static float Abs(float f) {
			return Math.Abs(f);
		}

		public static float Min(float a, float b) {
			return a < b ? a : b;
		}

		internal static float Max(float a, float b) {
			return a > b ? a : b;
		}

		internal static float Clamp01(float value) {
			return value < 0f ? 0f : (value > 1f ? 1f : value);
		}

		public static int Clamp(int value, int min, int max) {
			return value < min ? min : (value > max ? max : value);
		}

	}
}
