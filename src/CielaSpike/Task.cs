using System;
using System.Collections;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace CielaSpike {
	/// <summary>
	/// Runs the routine on a pool thread from its start, and after each Ninja.JumpBack, until it
	/// yields Ninja.JumpToUnity; from there Unity steps it and gets its other yields (null,
	/// WaitForSeconds...). While the background part runs Unity waits frame by frame; values
	/// yielded in the background are dropped. An exception there is thrown again on the main thread.
	/// </summary>
	public class Task : IEnumerator {
		readonly IEnumerator routine;
		object current;
		bool background = true, done;
		volatile bool running;
		Exception error;

		public Task (IEnumerator routine) {
			this.routine = routine;
		}

		public object Current {
			get { return current; }
		}

		public bool MoveNext () {
			if (running)
				return true;
			if (error != null)
				ExceptionDispatchInfo.Capture (error).Throw ();
			current = null;
			while (!done) {
				if (background) {
					running = true;
					ThreadPool.QueueUserWorkItem (runInBackground);
					return true;
				}
				if (!routine.MoveNext ())
					done = true;
				else if (routine.Current == Ninja.JumpBack)
					background = true;
				else if (routine.Current != Ninja.JumpToUnity) {
					current = routine.Current;
					return true;
				}
			}
			return false;
		}

		void runInBackground (object state) {
			try {
				while (background && !done) {
					if (!routine.MoveNext ())
						done = true;
					else if (routine.Current == Ninja.JumpToUnity)
						background = false;
				}
			} catch (Exception e) {
				error = e;
			}
			running = false;
		}

		public void Reset () {
			throw new NotSupportedException ();
		}
	}
}
