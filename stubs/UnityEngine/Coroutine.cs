// Stand-in for the Unity engine's Coroutine: a running IEnumerator that yields null, WaitForSeconds or another coroutine.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {

	public sealed class Coroutine {
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal bool done;
		internal double resumeAt = -1;
		internal Coroutine waitingFor;
		internal int lastStepFrame = -1;
		List<Coroutine> waiters = new List<Coroutine>();

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName) {
			this.owner = owner;
			this.routine = routine;
			this.methodName = methodName;
		}

		/// Whether the frame loop should step it now.
		internal bool Ready() {
			if (done || waitingFor != null || lastStepFrame == Time.frameCount) {
				return false;
			}
			if (owner.destroyed || !owner.gameObject.activeInHierarchy) {
				return false;
			}
			return resumeAt < 0 || Time.timeD >= resumeAt - 1e-6;
		}

		/// Runs the routine to its next yield.
		internal void Step() {
			while (!done) {
				lastStepFrame = Time.frameCount;
				resumeAt = -1;
				waitingFor = null;
				bool more;
				try {
					more = routine.MoveNext();
				} catch (Exception e) {
					Debug.LogException(e);
					Stop();
					return;
				}
				if (done) {
					return;
				}
				if (!more) {
					Finish();
					return;
				}
				object current = routine.Current;
				WaitForSeconds wait = current as WaitForSeconds;
				if (wait != null) {
					resumeAt = Time.timeD + wait.seconds;
					return;
				}
				Coroutine nested = current as Coroutine;
				IEnumerator nestedRoutine = current as IEnumerator;
				if (nestedRoutine != null) {
					nested = owner.StartCoroutine(nestedRoutine);
				}
				if (nested == null) {
					return;
				}
				if (!nested.done) {
					waitingFor = nested;
					nested.waiters.Add(this);
					return;
				}
			}
		}

		// A coroutine waiting on this one goes on at once when this one ends.
		void Finish() {
			Stop();
			foreach (Coroutine waiter in waiters) {
				if (!waiter.done && waiter.waitingFor == this && !waiter.owner.destroyed && waiter.owner.gameObject.activeInHierarchy) {
					waiter.Step();
				}
			}
		}

		internal void Stop() {
			done = true;
			owner.coroutines.Remove(this);
			Engine.coroutines.Remove(this);
		}
	}
}
