/*
 * HUD readout that acts as a time, trick or Xtreme display, chosen by readoutType. Start hides the
 * object when its type does not fit the active challenge, and reads the level's medal thresholds.
 * OnEnable starts a coroutine that waits for the PlayerObserver singleton and subscribes to its
 * trick-point or crash event; OnDisable unsubscribes. The event handlers only store values or set
 * the icon colour. FixedUpdate counts physics steps to poll the time, recolour near the bronze
 * limit and roll the trick counter toward the latest total.
 */
using System;
using System.Collections;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


namespace MIVATOR
{
	public class UIGameplayReadout : MonoBehaviour {

		public GameObject contents;
		public TextMeshProUGUI textObject;
		public UnityEngine.UI.Image iconImage;
		public StoryManagerCoreClasses.ChallengeTypes readoutType;
		public Color defaultColor;
		public Color warningColorA;
		public Color warningColorB;

		// Cached values.
		private int updateRate = 10;
		/// <summary>
		/// Reused text buffer. Start creates it only for Time and Trick readouts, and only those
		/// types reach the methods that write into it.
		/// </summary>
		private StringBuilder stringBuilder;
		private StoryManagerCoreClasses.ChallengeParameters activeChallenge;
		/// <summary>
		/// Physics-step counter that drives the every-third-step and every-tenth-step work in
		/// FixedUpdate.
		/// </summary>
		private int timeStep;

		public float	timeThresholdPlatinum;
		public float	timeThresholdGold;
		public float	timeThresholdSilver;
		public float	timeThresholdBronze;
		public float	_timer;
		/// <summary>
		/// Current time plus four seconds, so TextColors switches to warningColorA four seconds
		/// before the bronze threshold is passed.
		/// </summary>
		public float	_warningTimer;

		/// <summary>
		/// Handle of the pending subscribe coroutine. It is non-null only while the coroutine
		/// waits, which stops OnEnable from starting a second one.
		/// </summary>
		private IEnumerator setupCoroutine = null;

		private int 	trickPoints = 0;
		/// <summary>
		/// The value shown on screen. It is stepped toward trickPoints on each physics step, so the
		/// counter rolls instead of jumping.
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
			gameObject.SetActive(true);
			// The Time readout hides for Trick and Xtreme challenges, and the Trick readout hides
			// for Time and Xtreme. Both stay visible for any other type, such as Reverse. The
			// Xtreme readout hides for every type except Xtreme.
			if (readoutType == StoryManagerCoreClasses.ChallengeTypes.Time)
			{
				if (UnitySingleton<StoryManager>.Instance.getActiveChallenge().
					challengeType == StoryManagerCoreClasses.ChallengeTypes.Trick
					||
					UnitySingleton<StoryManager>.Instance.getActiveChallenge().
					challengeType == StoryManagerCoreClasses.ChallengeTypes.Xtreme
					)
				{
					gameObject.SetActive(false);
				}
			}
			else
			if (readoutType == StoryManagerCoreClasses.ChallengeTypes.Trick)
			{
				if (UnitySingleton<StoryManager>.Instance.getActiveChallenge().
					challengeType == StoryManagerCoreClasses.ChallengeTypes.Time
					||
					UnitySingleton<StoryManager>.Instance.getActiveChallenge().
					challengeType == StoryManagerCoreClasses.ChallengeTypes.Xtreme
					)
				{
					gameObject.SetActive(false);
				}
			}
			else
			if (readoutType == StoryManagerCoreClasses.ChallengeTypes.Xtreme)
			{
				if (UnitySingleton<StoryManager>.Instance.getActiveChallenge().
					challengeType != StoryManagerCoreClasses.ChallengeTypes.Xtreme
					)
				{
					gameObject.SetActive(false);
				}
			}

			if (readoutType == StoryManagerCoreClasses.ChallengeTypes.Time)
			{
				stringBuilder = new StringBuilder("00:00:00");
			}
			else
			if (readoutType == StoryManagerCoreClasses.ChallengeTypes.Trick)
			{
				stringBuilder = new StringBuilder("0000");
			}
			// Besides the thresholds, this caches activeChallenge, which TextColors reads.
			SetTimeThresholds();
			rectTransform = textObject.GetComponent<RectTransform>();
		}

		private void OnEnable()
		{
			// Only Trick and Xtreme readouts subscribe to events; the Time readout polls the
			// observer in FixedUpdate.
			if (readoutType == StoryManagerCoreClasses.ChallengeTypes.Trick || readoutType == StoryManagerCoreClasses.ChallengeTypes.Xtreme)
			{
				if (setupCoroutine == null)
				{
					setupCoroutine = OnEnabledDelayed();
					StartCoroutine(setupCoroutine);
				}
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
			if (readoutType == StoryManagerCoreClasses.ChallengeTypes.Trick)
			{
				if (UnitySingleton<PlayerObserver>.Instance != null)
				{
					UnitySingleton<PlayerObserver>.Instance.onTrickPointChange -= onTrickPointChange;
				}
			}

			if (readoutType == StoryManagerCoreClasses.ChallengeTypes.Xtreme)
			{
				if (UnitySingleton<PlayerObserver>.Instance != null)
				{
					UnitySingleton<PlayerObserver>.Instance.onCrashEvent -= OnCrash;
				}
			}
		}

		public IEnumerator OnEnabledDelayed()
		{
			// The observer may not exist yet when this object is enabled, so the coroutine waits
			// one frame at a time until it does.
			while (UnitySingleton<PlayerObserver>.Instance == null)
				yield return null;
			if (readoutType == StoryManagerCoreClasses.ChallengeTypes.Trick)
			{
				UnitySingleton<PlayerObserver>.Instance.onTrickPointChange += onTrickPointChange;
			}

			if (readoutType == StoryManagerCoreClasses.ChallengeTypes.Xtreme)
			{
				UnitySingleton<PlayerObserver>.Instance.onCrashEvent += OnCrash;
			}
			// Clears the handle once subscribed, so an OnEnable after a later OnDisable can start
			// a fresh subscription.
			if (setupCoroutine != null)
			{
				StopCoroutine(setupCoroutine);
				setupCoroutine = null;
			}
			yield return null;
		}

		/// <summary>
		/// Reads the new total from the observer. The delta is clamped at zero, so a drop from 120
		/// to 90 gives 0.
		/// </summary>
		public void onTrickPointChange()
		{
			trickPointsPrev = trickPoints;
			trickPoints = UnitySingleton<PlayerObserver>.Instance.getTrickPoints();
			trickPointsDelta = Mathf.Max(0, trickPoints - trickPointsPrev);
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

		/// <summary>
		/// The time is sampled on every third physics step, once the observer exists, and the colours
		/// on every tenth. The trick counter animates on every physics step.
		/// </summary>
		void FixedUpdate()
		{
			timeStep++;
			if (timeStep % 3 == 0 && UnitySingleton<PlayerObserver>.Instance != null)
			{
				_timer = UnitySingleton<PlayerObserver>.Instance.getCurrentTime();
				_warningTimer = _timer + 4.0f;
				if (readoutType == StoryManagerCoreClasses.ChallengeTypes.Time)
				{
					TextUpdate();
				}
			}
			if (timeStep % 10 == 0)
			{
				TextColors();
			}
			if (readoutType == StoryManagerCoreClasses.ChallengeTypes.Trick)
			{
				UpdatePointsDisplay();
			}
		}

		/// <summary>
		/// Formats _timer through TimeSpan as minutes:seconds:hundredths, so minutes wrap at 60.
		/// For example, 83.47 seconds shows as "01:23:47".
		/// </summary>
		public void TextUpdate()
		{
			if (readoutType == StoryManagerCoreClasses.ChallengeTypes.Time)
			{
				var timeSpan = TimeSpan.FromSeconds(_timer);
				stringBuilder.Length = 0;

				stringBuilder.AppendFormat("{0:00}:{1:00}:{2:00}",			timeSpan.Minutes, 
																			timeSpan.Seconds, 
																			(timeSpan.Milliseconds/10));
				textObject.text = stringBuilder .ToString();
			}
			else
			if (readoutType == StoryManagerCoreClasses.ChallengeTypes.Trick)
			{
			}
		}

		/// <summary>
		/// Acts only in Time and Reverse challenges. Past the bronze time the colour is
		/// warningColorB, and within four seconds of it warningColorA. Neither branch restores
		/// defaultColor, so a warning colour stays once it is set.
		/// </summary>
		public void TextColors()
		{
			if ((activeChallenge.challengeType == StoryManagerCoreClasses.ChallengeTypes.Time 
				|| 	activeChallenge.challengeType == StoryManagerCoreClasses.ChallengeTypes.Reverse))
			{
				if (_timer > timeThresholdBronze)
				{
					textObject.color = warningColorB;
					iconImage.color = warningColorB;
				}
				else
				if (_warningTimer > timeThresholdBronze)
				{
					textObject.color = warningColorA;
					iconImage.color = warningColorA;
				}
			}
		}


		/// <summary>
		/// Moves the displayed value toward trickPoints at updateRate, which is 10 points per
		/// second, and snaps to it once within 0.5. For example, rolling from 0 to 3 reaches 2.5
		/// after about 0.25 seconds and then snaps to 3.
		/// </summary>
		public void UpdatePointsDisplay()
		{
			if (Mathf.Approximately(trickPointsDisplayed, trickPoints))
			{
				//do nothing
			}
			else if(trickPointsDisplayed < trickPoints)
			{
				trickPointsDisplayed +=	updateRate * Time.fixedDeltaTime;
			}
			else
			if(trickPointsDisplayed > trickPoints)
			{
				trickPointsDisplayed -=	updateRate * Time.fixedDeltaTime;
			}
			if(Mathf.Abs(trickPoints - trickPointsDisplayed) < 0.5f)
			{
				trickPointsDisplayed = trickPoints;
			}

			// A displayed value of zero or below is shown as "0".
			if (trickPointsDisplayed > 0)
			{
				stringBuilder.Length = 0;
				stringBuilder.Append((int)trickPointsDisplayed); 

				textObject.text = stringBuilder .ToString();
			}
			else
			{
				stringBuilder.Length = 0;
				stringBuilder.Append("0");

				textObject.text = stringBuilder .ToString();
			}

			if(!Mathf.Approximately(trickPointsDisplayed, trickPoints))
			{
				// While counting, the text scale swings between 1.0 and 1.3. PingPong runs at five
				// times Time.time, so one full swing takes 0.12 seconds.
				scaleValue = 1.0f + Mathf.PingPong(Time.time * updateRate/2, 0.3f);
			}
			else
			{
				scaleValue = 1.0f;
			}

			rectTransform.localScale = new Vector3(scaleValue, scaleValue, scaleValue);
		}

		/// <summary>
		/// On the Xtreme readout, every crash event turns the icon to warningColorB, whatever the
		/// crash count.
		/// </summary>
		public void OnCrash(int crashCountVar)
		{
			Debug.Log(crashCountVar);
			if (readoutType == StoryManagerCoreClasses.ChallengeTypes.Xtreme)
			{
				iconImage.color = warningColorB;
			}
		}
	}
}
