// Stand-in for the Unity engine's Debug: log lines go to standard error (and to a callback registered with Application).
using System;

namespace UnityEngine {

	public static class Debug {
		public static bool isDebugBuild {
			get { return true; }
		}

		public static void Log(object message) {
			Write(LogType.Log, message, null);
		}

		public static void LogWarning(object message) {
			Write(LogType.Warning, message, null);
		}

		public static void LogError(object message) {
			Write(LogType.Error, message, null);
		}

		public static void LogException(Exception exception) {
			Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace);
		}

		static void Write(LogType type, object message, string stackTrace) {
			string text = message == null ? "Null" : message.ToString();
			Console.Error.WriteLine(type == LogType.Log ? text : type + ": " + text);
			if (stackTrace != null) {
				Console.Error.WriteLine(stackTrace);
			}
			Application.LogCallback callback = Application.logCallback;
			if (callback != null) {
				callback(text, stackTrace ?? string.Empty, type);
			}
		}
	}
}
