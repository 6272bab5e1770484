// Stand-in for the Unity engine's player loop: the host drives frames through this class (not engine API).
using System;
using System.Collections.Generic;

namespace UnityEngine {

	public static class Engine {
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();

		/// One frame of 1/60 s scaled by Time.timeScale: Start for new scripts, Update, then the coroutines.
		public static void Frame() {
			Time.Advance();
			Input.BeginFrame();
			MonoBehaviour[] current = behaviours.ToArray();
			foreach (MonoBehaviour b in current) {
				if (!b.started && Running(b)) {
					b.CallStart();
				}
			}
			foreach (MonoBehaviour b in current) {
				if (b.started && Running(b)) {
					Messages.Send(b, "Update");
				}
			}
			foreach (Coroutine c in coroutines.ToArray()) {
				if (c.Ready()) {
					c.Step();
				}
			}
			Input.EndFrame();
		}

		static bool Running(MonoBehaviour b) {
			return !b.destroyed && b.awoken && b.owner.activeInHierarchy;
		}

		/// Runs frames for that many seconds of unscaled time.
		public static void Run(float seconds) {
			int count = (int)Math.Round(seconds / Time.step);
			for (int i = 0; i < count; i++) {
				Frame();
			}
		}

		/// Runs frames until done() answers true (checked before each frame) or maxSeconds of unscaled time pass; answers done().
		public static bool RunUntil(Func<bool> done, float maxSeconds) {
			int count = (int)Math.Round(maxSeconds / Time.step);
			for (int i = 0; i < count; i++) {
				if (done()) {
					return true;
				}
				Frame();
			}
			return done();
		}

		/// Destroys every object and resets time, input, screen, random, resources, prefs, the application records and the build (not a development one).
		public static void Reset() {
			foreach (GameObject go in objects.ToArray()) {
				if (go.transform.parent == null) {
					go.DestroyGameObject();
				}
			}
			foreach (GameObject go in objects.ToArray()) {
				go.DestroyGameObject();
			}
			objects.Clear();
			behaviours.Clear();
			coroutines.Clear();
			Time.Reset();
			Input.Reset();
			Screen.Reset();
			Random.seed = 0;
			Resources.Reset();
			PlayerPrefs.Reset();
			Application.Reset();
			Debug.SetDebugBuild(false);
		}
	}
}
