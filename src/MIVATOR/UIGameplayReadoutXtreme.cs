/*
 * Crash indicator for Xtreme challenges. OnEnable starts a coroutine that waits for the
 * PlayerObserver singleton and then subscribes OnCrash to its crash event; OnDisable stops any
 * pending wait and unsubscribes. OnCrash turns the icon to warningColorB once the reported crash
 * count is at least one. Start only creates the text buffer, and FixedUpdate does nothing.
 */
using System.Collections;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


namespace MIVATOR
{
	public class UIGameplayReadoutXtreme : MonoBehaviour {

		public GameObject contents;
		public TextMeshProUGUI textObject;
		public UnityEngine.UI.Image iconImage;
		public Color defaultColor;
		public Color warningColorA;
		public Color warningColorB;

		// Cached values.
		private StringBuilder stringBuilder;
		private StoryManagerCoreClasses.ChallengeParameters activeChallenge;
		private int timeStep;

		public float	timeThresholdPlatinum;
		public float	timeThresholdGold;
		public float	timeThresholdSilver;
		public float	timeThresholdBronze;
		public float	_timer;
		public float	_warningTimer;

		/// <summary>
		/// Handle of the pending subscribe coroutine. It is non-null only while the coroutine
		/// waits, which keeps OnEnable from starting another.
		/// </summary>
		private IEnumerator setupCoroutine = null;
		
		void Start()
		{
			stringBuilder = new StringBuilder("0000");
		}
		
		private void OnEnable()
		{
			if (setupCoroutine == null)
			{
				setupCoroutine = OnEnabledDelayed();
				StartCoroutine(setupCoroutine);
			}
		}
		
		void OnDisable()
		{
			// A pending setup stops with the object, so OnEnable starts it again.
			if (setupCoroutine != null)
			{
				StopCoroutine(setupCoroutine);
				setupCoroutine = null;
			}
			if (UnitySingleton<PlayerObserver>.Instance != null)
			{
				UnitySingleton<PlayerObserver>.Instance.onCrashEvent -= OnCrash;
			}
		}
		
		/// <summary>
		/// Waits frame by frame until the observer exists, subscribes, then clears the handle so a
		/// later enable can subscribe again.
		/// </summary>
		public IEnumerator OnEnabledDelayed()
		{
		    while (UnitySingleton<PlayerObserver>.Instance == null)
			    yield return null;
			
			UnitySingleton<PlayerObserver>.Instance.onCrashEvent += OnCrash;
			if (setupCoroutine != null)
			{
				StopCoroutine(setupCoroutine);
				setupCoroutine = null;
			}
			yield return null;
		}
		
		/// <summary>
		/// Reads the four medal times from the level data found by the active scene's name, and
		/// caches the active challenge.
		/// </summary>
		public void SetTimeThresholds()
		{
			string levelName;
			levelName = SceneManager.GetActiveScene().name;
			var currentLevel = StoryManager.GetLevelDataFromSceneName(levelName);
			activeChallenge = UnitySingleton<StoryManager>.Instance.getActiveChallenge();
			
			timeThresholdPlatinum = currentLevel.medalThresholds.getPlatinumTime();
			timeThresholdGold = currentLevel.medalThresholds.getGoldTime();
			timeThresholdSilver = currentLevel.medalThresholds.getSilverTime();
			timeThresholdBronze = currentLevel.medalThresholds.getBronzeTime();
		}

		void FixedUpdate()
		{
		}

		/// <summary>
		/// A count of zero or below leaves the icon unchanged, and nothing here sets it back to
		/// defaultColor.
		/// </summary>
		public void OnCrash(int crashCountVar)
		{
			if(crashCountVar >= 1)
			{
				iconImage.color = warningColorB;
			}
		}
	}
}
