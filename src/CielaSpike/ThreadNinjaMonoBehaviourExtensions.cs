/*
 * Extension methods that wrap an IEnumerator in a Task and hand that Task to StartCoroutine on the
 * given MonoBehaviour. One overload also returns the Task through an out parameter.
 */
using System.Collections;
using UnityEngine;

namespace CielaSpike {
	public static class ThreadNinjaMonoBehaviourExtensions {
		public static Coroutine StartCoroutineAsync (this MonoBehaviour behaviour,
			IEnumerator routine,
			out Task task) {
			task = new Task (routine);
			return behaviour.StartCoroutine (task);
		}
		public static Coroutine StartCoroutineAsync (this MonoBehaviour behaviour, IEnumerator routine) {
			Task task;
			// Discards the Task handle; callers who need it use the out overload.
			return behaviour.StartCoroutineAsync (routine, out task);
		}
	}
}
