namespace MIVATOR {
	/// <summary>
	/// The saved settings and player record, each stored through BinaryDataIO under its key. A key not saved yet
	/// loads as a new record with its defaults.
	/// </summary>
	public class UserPrefs : UnitySingleton<UserPrefs> {

		[System.Serializable]
		public class UserPrefsData : GamePrefs.GamePrefsData {
			public int quality;
			public StoryManagerCoreClasses.Riders activeCharacter = StoryManagerCoreClasses.Riders.Ben;
		}

		public static UserPrefsData LoadData (string key) {
			return Load<UserPrefsData> (key);
		}

		public static PhysicsPrefs.PhysicsPrefsData GetPhysicsPrefsData (string key) {
			return Load<PhysicsPrefs.PhysicsPrefsData> (key);
		}

		public static PlayerPrefsCoreClasses.PlayerPrefs LoadPlayerPrefs (string key) {
			return Load<PlayerPrefsCoreClasses.PlayerPrefs> (key);
		}

		public static void Save (string key, SaveData data) {
			BinaryDataIO.SaveData (data, key);
		}

		static T Load<T> (string key) where T : SaveData, new() {
			return BinaryDataIO.LoadData (key) as T ?? new T ();
		}
	}

	public class PhysicsPrefs {
		/// <summary>
		/// The blend factor of each handling group, from 0 to 1.
		/// </summary>
		[System.Serializable]
		public class PhysicsPrefsData : SaveData {
			public float stop = 0.5f;
			public float go = 0.5f;
			public float lean = 0.5f;
			public float spin = 0.5f;
			public float jump = 0.5f;
		}
	}
}

namespace PlayerPrefsCoreClasses {
	/// <summary>
	/// The player's record: the XP and credits earned.
	/// </summary>
	[System.Serializable]
	public class PlayerPrefs : SaveData {
		public MIVATOR.StoryManagerCoreClasses.Reward rewards = new MIVATOR.StoryManagerCoreClasses.Reward ();
	}
}
