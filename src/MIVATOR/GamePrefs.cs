/*
 * Serializable preferences record based on SaveData; its constructor sets demo mode off,
 * useEveryPlay on and UI visibility to 1.
 */
using UnityEngine;

namespace MIVATOR {
	public class GamePrefs : MonoBehaviour {

		[System.Serializable]
		public class GamePrefsData : SaveData {
			public bool isDemoMode;
			public bool useEveryPlay = true;
			public float uiVisibility = 1f;

			public GamePrefsData() {
				useEveryPlay = true;
				isDemoMode = false;
				uiVisibility = 1f;
			}
		}
	}
}
