// Stand-in for the Unity engine's MonoBehaviour: scripts, their messages (called by reflection) and coroutines.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

	public class MonoBehaviour : Behaviour {
		internal bool awoken;
		internal bool started;
		internal bool onEnabled;
		internal List<Coroutine> coroutines = new List<Coroutine>();

		internal override void Activate() {
			if (!awoken) {
				awoken = true;
				Messages.Send(this, "Awake", null);
			}
			if (enabledFlag && !onEnabled && !destroyed && owner.activeInHierarchy) {
				onEnabled = true;
				Messages.Send(this, "OnEnable", null);
			}
		}

		// The engine calls OnDisable when the script or its object is turned off; turning off the object also ends its coroutines.
		internal override void Deactivate() {
			if (onEnabled) {
				onEnabled = false;
				Messages.Send(this, "OnDisable", null);
			}
			if (!owner.activeInHierarchy || destroyed) {
				StopAllCoroutines();
			}
		}

		internal override void Destroyed() {
			if (onEnabled) {
				onEnabled = false;
				Messages.Send(this, "OnDisable", null);
			}
			StopAllCoroutines();
			if (awoken) {
				Messages.Send(this, "OnDestroy", null);
			}
			destroyed = true;
			Engine.behaviours.Remove(this);
		}

		/// Start runs before the first Update; an IEnumerator Start runs as a coroutine.
		internal void CallStart() {
			started = true;
			object result = Messages.Call(this, "Start", null);
			IEnumerator routine = result as IEnumerator;
			if (routine != null) {
				StartCoroutine(routine);
			}
		}

		public Coroutine StartCoroutine(IEnumerator routine) {
			return StartCoroutine(routine, null);
		}

		public Coroutine StartCoroutine(string methodName) {
			return StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value) {
			MethodInfo method = Messages.Find(GetType(), methodName, value != null);
			if (method == null) {
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			IEnumerator routine = (IEnumerator)method.Invoke(this, method.GetParameters().Length == 1 ? new object[] { value } : null);
			return StartCoroutine(routine, methodName);
		}

		Coroutine StartCoroutine(IEnumerator routine, string methodName) {
			if (!owner.activeInHierarchy || destroyed) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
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
