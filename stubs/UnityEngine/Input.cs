// Stand-in for the Unity engine's Input: keys the host pressed for the current frame.
using System.Collections.Generic;

namespace UnityEngine {

	public static class Input {
		static HashSet<KeyCode> pending = new HashSet<KeyCode>();
		static HashSet<KeyCode> down = new HashSet<KeyCode>();

		/// Host side (not engine API): the key goes down in the next frame.
		public static void Press(KeyCode key) {
			pending.Add(key);
		}

		public static bool GetKeyDown(KeyCode key) {
			return down.Contains(key);
		}

		internal static void BeginFrame() {
			down = pending;
			pending = new HashSet<KeyCode>();
		}

		internal static void EndFrame() {
			down.Clear();
		}

		internal static void Reset() {
			pending.Clear();
			down.Clear();
		}
	}
}
