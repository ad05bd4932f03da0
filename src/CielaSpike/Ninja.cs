/*
 * Holds two distinct marker objects whose only content is their reference identity.
 */
using UnityEngine;

namespace CielaSpike {
	public static class Ninja {
		public static readonly object JumpToUnity = new object ();
		public static readonly object JumpBack = new object ();
	}
}
