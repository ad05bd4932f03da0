namespace MIVATOR {
	public class GhostRaceUtilities {
		/// <summary>
		/// The recorded run that a challenge hands on for its ghost; no recorder fills it.
		/// </summary>
		[System.Serializable]
		public class GhostRaceData {
		}
	}
}
