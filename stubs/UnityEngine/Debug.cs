// Stand-in for the Unity engine's Debug: log lines go to standard error.
using System;

namespace UnityEngine {

	public static class Debug {
		static bool debugBuild;

		/// False, as in the build that players run (no dev options on screen).
		public static bool isDebugBuild {
			get { return debugBuild; }
		}

		/// Stand-in only, for a test: runs as a development build until Engine.Reset.
		public static void SetDebugBuild(bool value) {
			debugBuild = value;
		}

		public static void Log(object message) {
			Write("", message);
		}

		public static void LogWarning(object message) {
			Write("Warning: ", message);
		}

		public static void LogError(object message) {
			Write("Error: ", message);
		}

		internal static void LogException(Exception exception) {
			Write("Exception: ", exception.GetType().Name + ": " + exception.Message);
			if (exception.StackTrace != null) {
				Console.Error.WriteLine(exception.StackTrace);
			}
		}

		static void Write(string prefix, object message) {
			Console.Error.WriteLine(prefix + (message == null ? "Null" : message.ToString()));
		}
	}
}
