using UnityEngine;

/// <summary>
/// Base of the game's one-of-a-kind components. Instance is found lazily (subclasses declare their own Awake),
/// is null while no live instance exists, and runs Init once per instance; unless Init clears Persist, the
/// instance is kept across scene loads.
/// </summary>
public abstract class UnitySingleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T instance;
	private bool initialized;
	private bool persist = true;

	public static T Instance {
		get {
			if (instance == null) {
				instance = FindObjectOfType<T> ();
			}
			if (instance != null) {
				(instance as UnitySingleton<T>).initOnce ();
			}
			return instance;
		}
	}

	protected bool Persist {
		get { return persist; }
		set {
			persist = value;
			if (persist && initialized) {
				DontDestroyOnLoad (gameObject);
			}
		}
	}

	protected virtual void Init () {
	}

	private void initOnce () {
		if (initialized) {
			return;
		}
		initialized = true;
		Init ();
		Persist = persist;
	}
}
