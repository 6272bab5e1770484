// Stand-in for the Unity engine's MonoBehaviour: scripts, their messages (called by reflection) and coroutines.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {

	/// <summary>
	/// Calls Awake, OnEnable, Start, OnDisable and OnDestroy by name, and owns the script's
	/// coroutines. Unlike Unity, there is no enabled flag, so a script runs whenever its object is
	/// active in the hierarchy.
	/// </summary>
	public class MonoBehaviour : Component {
		internal bool awoken;
		internal bool started;
		internal bool onEnabled;
		internal List<Coroutine> coroutines = new List<Coroutine>();

		internal override void Activate() {
			if (!awoken) {
				awoken = true;
				Messages.Send(this, "Awake");
			}
			if (!onEnabled && !destroyed && owner.activeInHierarchy) {
				onEnabled = true;
				Messages.Send(this, "OnEnable");
			}
		}

		// Turning the object off (or destroying it) calls OnDisable and ends the script's coroutines.
		internal override void Deactivate() {
			if (onEnabled) {
				onEnabled = false;
				Messages.Send(this, "OnDisable");
			}
			StopAllCoroutines();
		}

		internal override void Destroyed() {
			Deactivate();
			if (awoken) {
				Messages.Send(this, "OnDestroy");
			}
			destroyed = true;
			Engine.behaviours.Remove(this);
		}

		/// Start runs before the first Update; an IEnumerator Start runs as a coroutine.
		internal void CallStart() {
			started = true;
			object result = Messages.Call(this, "Start");
			IEnumerator routine = result as IEnumerator;
			if (routine != null) {
				StartCoroutine(routine);
			}
		}

		public Coroutine StartCoroutine(IEnumerator routine) {
			return StartCoroutine(routine, null);
		}

		public Coroutine StartCoroutine(string methodName) {
			IEnumerator routine = Messages.Call(this, methodName) as IEnumerator;
			if (routine == null) {
				Debug.LogError(GetType().Name + " has no coroutine named " + methodName + ": nothing started.");
				return null;
			}
			return StartCoroutine(routine, methodName);
		}

		Coroutine StartCoroutine(IEnumerator routine, string methodName) {
			if (!owner.activeInHierarchy || destroyed) {
				Debug.LogError(name + " is off or gone, so its coroutine was not started.");
				return null;
			}
			Coroutine coroutine = new Coroutine(this, routine, methodName);
			coroutines.Add(coroutine);
			Engine.coroutines.Add(coroutine);
			coroutine.Step();
			return coroutine;
		}

		public void StopCoroutine(string methodName) {
			foreach (Coroutine coroutine in coroutines.ToArray()) {
				if (coroutine.methodName == methodName) {
					coroutine.Stop();
				}
			}
		}

		public void StopAllCoroutines() {
			foreach (Coroutine coroutine in coroutines.ToArray()) {
				coroutine.Stop();
			}
		}
	}
}
