/*
 * Trick-point HUD readout. OnEnable waits for the PlayerObserver singleton and subscribes
 * onTrickPointChange, which only stores the new total. FixedUpdate rolls the displayed number
 * toward that total on each physics step, speeds up when it is far behind, and pulses the text's
 * scale while it counts. OnDisable stops a pending subscription and unsubscribes.
 */
using System.Collections;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


namespace MIVATOR
{
	public class UIGameplayReadoutTricks : MonoBehaviour {

		public GameObject contents;
		public TextMeshProUGUI textObject;
		public UnityEngine.UI.Image iconImage;
		public Color defaultColor;
		public Color warningColorA;
		public Color warningColorB;

		// Cached values.
		private int updateRate = 50;
		private StringBuilder stringBuilder;
		private StoryManagerCoreClasses.ChallengeParameters activeChallenge;

		public float	timeThresholdPlatinum;
		public float	timeThresholdGold;
		public float	timeThresholdSilver;
		public float	timeThresholdBronze;
		public float	_timer;
		public float	_warningTimer;

		/// <summary>
		/// Handle of the pending subscribe coroutine; it is non-null only while the coroutine waits
		/// for the observer.
		/// </summary>
		private IEnumerator setupCoroutine = null;

		private int 	trickPoints = 0;
		/// <summary>
		/// The value shown on screen, which moves toward trickPoints over time.
		/// </summary>
		private float	trickPointsDisplayed = 0;
		private int 	trickPointsPrev = 0;
		private int 	trickPointsDelta = 0;

		public float 	updateTimer = 0.0f;
		public float 	updateTimerBase;
		public float 	scaleValue;
		private RectTransform rectTransform;

		void Start()
		{
			stringBuilder = new StringBuilder("0000");
			SetTimeThresholds();
			rectTransform = textObject.GetComponent<RectTransform>();
		}

		private void OnEnable()
		{
			// Guard so that repeated enables cannot start a second waiting coroutine.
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
				UnitySingleton<PlayerObserver>.Instance.onTrickPointChange -= onTrickPointChange;
			}
		}

		public IEnumerator OnEnabledDelayed()
		{
		    // The observer may appear after this object is enabled, so the coroutine waits one
		    // frame at a time.
		    while (UnitySingleton<PlayerObserver>.Instance == null)
			    yield return null;
			UnitySingleton<PlayerObserver>.Instance.onTrickPointChange += onTrickPointChange;
			if (setupCoroutine != null)
			{
				StopCoroutine(setupCoroutine);
				setupCoroutine = null;
			}
			yield return null;
		}

		/// <summary>
		/// The total is only stored here; the text changes in the next UpdatePointsDisplay.
		/// </summary>
		public void onTrickPointChange()
		{
			trickPointsPrev = trickPoints;
			trickPoints = UnitySingleton<PlayerObserver>.Instance.getTrickPoints();
			trickPointsDelta = Mathf.Max(0, trickPoints - trickPointsPrev);
		}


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
			// Samples the time when the rendered-frame count is divisible by three. Several fixed
			// steps within one frame therefore either all sample or all skip.
			if (Time.frameCount % 3 == 0 && UnitySingleton<PlayerObserver>.Instance != null)
			{
				_timer =  UnitySingleton<PlayerObserver>.Instance.getCurrentTime();
				_warningTimer =  _timer + 4.0f;
			}
			UpdatePointsDisplay();
		}

		public void UpdatePointsDisplay()
		{
			if (Mathf.Approximately(trickPointsDisplayed, trickPoints))
			{
				//do nothing
			}
			else if(trickPointsDisplayed < trickPoints)
			{
				// Counts up at 50 points per second, or 100 when more than 100 points behind. For
				// example, from 0 to 250 it runs at 100 per second for 1.5 seconds, then at 50 per
				// second.
				updateRate = 50;
				if(trickPoints - trickPointsDisplayed > 100)
				{
					updateRate = 100;
				}
				trickPointsDisplayed +=	updateRate * Time.fixedDeltaTime;
			}
			else
			if(trickPointsDisplayed > trickPoints)
			{
				// Counting down always runs at 100 points per second, regardless of updateRate.
				trickPointsDisplayed -=	100 * Time.fixedDeltaTime;
			}
			// Snaps to the exact total once within half a point, so float steps cannot overshoot
			// back and forth.
			if(Mathf.Abs(trickPoints - trickPointsDisplayed) < 0.5f)
			{
				trickPointsDisplayed = trickPoints;
			}

			if (trickPointsDisplayed > 0)
			{
				stringBuilder.Length = 0;
				stringBuilder.Append((int)trickPointsDisplayed); 

				textObject.text = 	stringBuilder .ToString();
			}
			else
			{
				stringBuilder.Length = 0;
				stringBuilder.Append("0");

				textObject.text = 	stringBuilder .ToString();
			}

			if(!Mathf.Approximately(trickPointsDisplayed, trickPoints))
			{
				// The pulse speed follows updateRate, so it is faster while catching up from far
				// behind. When counting down, the pulse keeps whatever updateRate the last
				// count-up set.
				scaleValue = 1.0f + Mathf.PingPong(Time.time*updateRate/2, 0.3f);
			}
			else
			{
				scaleValue = 1.0f;
			}
			rectTransform.localScale = new Vector3(scaleValue, scaleValue, scaleValue);
		}
	}
}
