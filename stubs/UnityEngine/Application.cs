// Stand-in for the Unity engine's Application: the save folder, and OpenURL/Quit recorded for the host (a URL is logged too).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {

	public static class Application {
		/// Host side (not engine API): every URL OpenURL was asked for.
		public static List<string> openedURLs = new List<string>();

		/// Host side (not engine API): Quit was called.
		public static bool quitRequested;

		/// $GAME_DATA_DIR, else a folder in the user's home; created when missing.
		public static string persistentDataPath {
			get {
				string path = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				if (string.IsNullOrEmpty(path)) {
					path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-data");
				}
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static void OpenURL(string url) {
			openedURLs.Add(url);
			Debug.Log("Opens " + url);
		}

		public static void Quit() {
			quitRequested = true;
		}

		internal static void Reset() {
			openedURLs.Clear();
			quitRequested = false;
		}
	}
}
