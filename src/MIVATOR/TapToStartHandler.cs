/*
 * Drives the pre-gameplay screen for the current track. It reads the active challenge and level
 * data from the StoryManager singleton, fills the location and track labels, hides lock icons and
 * sets medal sprites for each challenge. It then marks the active challenge with a red ring that
 * fills over half a second and shows a matching encouragement line. Start runs SetDisplay first,
 * then wires the challenge buttons, the exit button and the short tap. A challenge tap goes
 * through onClick, which clamps the type to fallbackChallenge, stores it on the StoryManager and
 * redraws the ring and text.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;

namespace MIVATOR
{
	public class TapToStartHandler : MonoBehaviour
	{
		public StoryManagerCoreClasses.ChallengeParameters activeChallenge;
		public UILongShortButtonHandler tapSoStartButtonHandler;

		public Button exitButton;
		public TextMeshProUGUI locationTextObject;
		public TextMeshProUGUI trackTextObject;
		public TextMeshProUGUI encouragementText;
		public TextMeshProUGUI encouragementValueText;

		public GameObject OptionsGroup;

		[Header("Buttons")]
		public Button TimeChallengeButton;
		public Button TricksChallengeButton;
		public Button ReverseChallengeButton;
		public Button XtremeChallengeButton;

		public GameObject ReverseLock;
		public GameObject StyleLock;
		public GameObject XtremeLock;

		[Header("Sprites")]
		public Sprite medalNone;
		public Sprite medalComplete;
		public Sprite medalInComplete;
		public Sprite medalBronze;
		public Sprite medalSilver;
		public Sprite medalGold;
		public Sprite medalPlatinum;

		[Header("Images")]
		public Image redCircleImage;
		public Image image_medal;
		public Image image_style;
		public Image image_reverse;
		public Image image_xtreme;

		/// <summary>
		/// The highest-ranked challenge the player may pick on this track. SetupButtons starts it
		/// at Time and overwrites it with each unlocked challenge in the order Trick, Reverse,
		/// Xtreme, so the last unlocked one in that order wins.
		/// </summary>
		StoryManagerCoreClasses.ChallengeTypes fallbackChallenge;
		StoryManagerCoreClasses.LevelDataItem levelDataItem;
		/// <summary>
		/// Holds the running ring-fill coroutine so IndicateActiveChallenge can stop it before
		/// starting a new one; otherwise two coroutines would write fillAmount at once after a
		/// quick second tap.
		/// </summary>
		IEnumerator redCircleAnimCoroutine;
		void Start()
		{
			SetDisplay();

			// Each button passes a fixed type; onClick may still replace it with fallbackChallenge
			// when that type ranks higher.
			TimeChallengeButton.onClick.RemoveAllListeners();
			TimeChallengeButton.onClick.AddListener(delegate{	onClick(StoryManagerCoreClasses.ChallengeTypes.Time);});
	
			TricksChallengeButton.onClick.RemoveAllListeners();
			TricksChallengeButton.onClick.AddListener(delegate{	onClick(StoryManagerCoreClasses.ChallengeTypes.Trick);});

			ReverseChallengeButton.onClick.RemoveAllListeners();
			ReverseChallengeButton.onClick.AddListener(delegate{	onClick(StoryManagerCoreClasses.ChallengeTypes.Reverse);});

			XtremeChallengeButton.onClick.RemoveAllListeners();
			XtremeChallengeButton.onClick.AddListener(delegate{	onClick(StoryManagerCoreClasses.ChallengeTypes.Xtreme);});

			exitButton.onClick.RemoveAllListeners();
			exitButton.onClick.AddListener(delegate{	onClickExit();});

			UnitySingleton<StoryManager>.Instance.SetGameplayState(StoryManager.GameplayStates.PreGameplay);

			tapSoStartButtonHandler.onShortClick += onTapToStart;

		}

		public void onClickExit()
		{
			StartCoroutine(onClickExitCoroutine());
		}
			

		/// <summary>
		/// Starts returnToMainMenu on the StoryManager rather than on this component, so the return
		/// keeps running even if this screen's object is destroyed or disabled while it runs.
		/// </summary>
		public IEnumerator onClickExitCoroutine()
		{
			if(UnitySingleton<StoryManager>.Instance != null)
			{
				UnitySingleton<StoryManager>.Instance.StartCoroutine(UnitySingleton<StoryManager>.Instance.returnToMainMenu());

			}
		yield return null;
		}

		public void SetDisplay()
		{
			activeChallenge = UnitySingleton<StoryManager>.Instance.getActiveChallenge();
            // In Preview the option buttons are hidden, and activeChallenge stays Preview. As a
            // result, IndicateActiveChallenge later parks the ring on the Time button and
            // SetEncouragementText leaves both texts empty.
            if(activeChallenge.challengeType == StoryManagerCoreClasses.ChallengeTypes.Preview)
            {
                OptionsGroup.SetActive(false);
            }

			levelDataItem = UnitySingleton<StoryManager>.Instance.getLevelDataFromActivesScene();

			// Shows the localized, lower-cased location name followed by the numeric track ID; for
			// example, a track ID of 3 ends the text with "-#3".
			locationTextObject.text = string.Format("{0}-#{1}", LocalizationManager.LookUpString(levelDataItem.track.locationMap.ToString().ToLower()), (int)levelDataItem.track.trackID);

			trackTextObject.text = string.Format("#{0}",(int)levelDataItem.track.trackID);

			// SetupButtons must run before any tap reaches onClick, since it sets
			// fallbackChallenge. IndicateActiveChallenge needs activeChallenge and levelDataItem
			// from the lines above.
			SetupButtons();
			IndicateActiveChallenge();

		}

		/// <summary>
		/// Chooses the label and value strings from the player's stored result for the active
		/// challenge on this track. For Time, each medal points to the next one up (Complete to
		/// bronze, bronze to silver, and so on up to gold to platinum), and Platinum shows the best
		/// time. The other types only check for a result at or above Complete, then show the best
		/// time or trick count. With no result, the label is the challenge name and the value stays
		/// empty; any other challenge type leaves both empty.
		/// </summary>
		public void SetEncouragementText()
		{

			string encouragementTextString = string.Empty;
			string encouragementValueTextString = string.Empty;

			if(activeChallenge.challengeType == StoryManagerCoreClasses.ChallengeTypes.Time)
			{
				StoryManagerCoreClasses.ChallengeTrackingItem challengeData = TrackDataManager.GetChallengeDataFromTrack(levelDataItem.track,StoryManagerCoreClasses.ChallengeTypes.Time);
				float finishTimeVar = challengeData.achievement.finishTime;

				if(challengeData.achievement.challengeResult == StoryManagerCoreClasses.ChallengeTypeParameter.Platinum)
				{
					encouragementTextString = LocalizationManager.LookUpString("topyourbesttime");
					encouragementValueTextString = getTime(finishTimeVar);
				}

				else if(challengeData.achievement.challengeResult == StoryManagerCoreClasses.ChallengeTypeParameter.Gold)
				{
					encouragementTextString = LocalizationManager.LookUpString("nextmedal");
					encouragementValueTextString = LocalizationManager.LookUpString("platinum");
				}

				else if(challengeData.achievement.challengeResult == StoryManagerCoreClasses.ChallengeTypeParameter.Silver)
				{
					encouragementTextString = LocalizationManager.LookUpString("nextmedal");
					encouragementValueTextString = LocalizationManager.LookUpString("gold");
				}

				else if(challengeData.achievement.challengeResult == StoryManagerCoreClasses.ChallengeTypeParameter.Bronze)
				{
					encouragementTextString = LocalizationManager.LookUpString("nextmedal");
					encouragementValueTextString = LocalizationManager.LookUpString("silver");
				}

				else if(challengeData.achievement.challengeResult == StoryManagerCoreClasses.ChallengeTypeParameter.Complete)
				{

					encouragementTextString = LocalizationManager.LookUpString("nextmedal");
					encouragementValueTextString = LocalizationManager.LookUpString("bronze");
				}

				else
				{
					encouragementTextString = LocalizationManager.LookUpString("timechallenge");

				}

			}

			else if(activeChallenge.challengeType == StoryManagerCoreClasses.ChallengeTypes.Trick)
			{
				StoryManagerCoreClasses.ChallengeTrackingItem challengeData = TrackDataManager.GetChallengeDataFromTrack(levelDataItem.track,StoryManagerCoreClasses.ChallengeTypes.Trick);

				// Relies on the enum order of ChallengeTypeParameter: any result ranked at or
				// above Complete counts as finished.
				if(challengeData.achievement.challengeResult >= StoryManagerCoreClasses.ChallengeTypeParameter.Complete)
				{
					encouragementTextString = LocalizationManager.LookUpString("topyourhighestscore");
					encouragementValueTextString = challengeData.achievement.tricks.ToString();
				}

				else
				{
					encouragementTextString = LocalizationManager.LookUpString("trickchallenge");
				}

			}

			else if(activeChallenge.challengeType == StoryManagerCoreClasses.ChallengeTypes.Reverse)
			{
				StoryManagerCoreClasses.ChallengeTrackingItem challengeData = TrackDataManager.GetChallengeDataFromTrack(levelDataItem.track,StoryManagerCoreClasses.ChallengeTypes.Reverse);
				float finishTimeVar = challengeData.achievement.finishTime;

				if(challengeData.achievement.challengeResult >= StoryManagerCoreClasses.ChallengeTypeParameter.Complete)
				{
					encouragementTextString = LocalizationManager.LookUpString("topyourbesttime");
					encouragementValueTextString = getTime(finishTimeVar);
				}

				else
				{
					encouragementTextString = LocalizationManager.LookUpString("reversechallenge");
				}

			}

			else if(activeChallenge.challengeType == StoryManagerCoreClasses.ChallengeTypes.Xtreme)
			{
				StoryManagerCoreClasses.ChallengeTrackingItem challengeData = TrackDataManager.GetChallengeDataFromTrack(levelDataItem.track,StoryManagerCoreClasses.ChallengeTypes.Xtreme);

				float finishTimeVar = challengeData.achievement.finishTime;

				if(challengeData.achievement.challengeResult >= StoryManagerCoreClasses.ChallengeTypeParameter.Complete)
				{
					encouragementTextString = LocalizationManager.LookUpString("topyourbesttime");
					encouragementValueTextString = getTime(finishTimeVar);
				}

				else
				{
					encouragementTextString = LocalizationManager.LookUpString("xtremechallenge");
				}

			}

		// Both labels are written even when empty, which clears text left over from the previous
		// challenge selection.
		encouragementText.text = encouragementTextString;
		encouragementValueText.text = encouragementValueTextString;


		}

		/// <summary>
		/// Empties the ring and moves it onto the active challenge's button, using the Time button
		/// for any type without its own button, including Preview. It then restarts the fill
		/// animation and refreshes the encouragement text.
		/// </summary>
		public void IndicateActiveChallenge()
		{
			if(redCircleAnimCoroutine != null)
			{
				StopCoroutine(redCircleAnimCoroutine);
				redCircleAnimCoroutine = null;
			}

			redCircleImage.fillAmount = 0f;

			if(activeChallenge.challengeType == StoryManagerCoreClasses.ChallengeTypes.Trick)
			{
				redCircleImage.transform.position = TricksChallengeButton.transform.position;
			}

			else if(activeChallenge.challengeType == StoryManagerCoreClasses.ChallengeTypes.Reverse)
			{
				redCircleImage.transform.position = ReverseChallengeButton.transform.position;
			}

			else if(activeChallenge.challengeType == StoryManagerCoreClasses.ChallengeTypes.Xtreme)
			{
				redCircleImage.transform.position = XtremeChallengeButton.transform.position;
			}

			else
			{
				redCircleImage.transform.position = TimeChallengeButton.transform.position;
			}

			redCircleAnimCoroutine = IndicateActiveChallengeCoroutine();
			StartCoroutine(redCircleAnimCoroutine);

			SetEncouragementText();

		}

		/// <summary>
		/// Fills the ring from 0 to 1 over 0.5 s of game time, updating once per frame at end of
		/// frame; at 0.25 s elapsed the fill is 0.5. The final assignment snaps it to full, because
		/// the last frame inside the loop usually lands before endTime.
		/// </summary>
		public IEnumerator IndicateActiveChallengeCoroutine()
		{
			float duration = .5f;
			float startTime = Time.time;
			float endTime = Time.time + duration;
			float elapsedTime = 0f;

			redCircleImage.fillAmount = 0f;
	
	        while (Time.time <= endTime)
	        {
	            elapsedTime = Time.time - startTime;   
	            float ratio = elapsedTime / duration;

	            redCircleImage.fillAmount = ratio;
	            yield return new WaitForEndOfFrame();
	        }

	        redCircleImage.fillAmount = 1f;

		}

		/// <summary>
		/// Hides the lock icon of each unlocked challenge, leaving locked ones as they are, and
		/// records the last unlocked challenge as fallbackChallenge. It then sets all four medal
		/// images from the stored results on this track.
		/// </summary>
		public void SetupButtons()
		{
			fallbackChallenge = StoryManagerCoreClasses.ChallengeTypes.Time;

			bool locked = GetLockStatusForChallengeBG(levelDataItem.track, StoryManagerCoreClasses.ChallengeTypes.Trick);
			if(locked == false)
			{
				StyleLock.SetActive(locked);
				fallbackChallenge = StoryManagerCoreClasses.ChallengeTypes.Trick;
			}

			locked = GetLockStatusForChallengeBG(levelDataItem.track, StoryManagerCoreClasses.ChallengeTypes.Reverse);
			if(locked == false)
			{
				ReverseLock.SetActive(locked);
				fallbackChallenge = StoryManagerCoreClasses.ChallengeTypes.Reverse;
			}

			locked = GetLockStatusForChallengeBG(levelDataItem.track, StoryManagerCoreClasses.ChallengeTypes.Xtreme);
			if(locked == false)
			{
				XtremeLock.SetActive(locked);
				fallbackChallenge = StoryManagerCoreClasses.ChallengeTypes.Xtreme;
			}

			StoryManagerCoreClasses.ChallengeTrackingItem ChallengeTime = TrackDataManager.GetChallengeDataFromTrack(levelDataItem.track,StoryManagerCoreClasses.ChallengeTypes.Time);
			StoryManagerCoreClasses.ChallengeTrackingItem ChallengeTrick = TrackDataManager.GetChallengeDataFromTrack(levelDataItem.track,StoryManagerCoreClasses.ChallengeTypes.Trick);
			StoryManagerCoreClasses.ChallengeTrackingItem ChallengeReverse = TrackDataManager.GetChallengeDataFromTrack(levelDataItem.track,StoryManagerCoreClasses.ChallengeTypes.Reverse);
			StoryManagerCoreClasses.ChallengeTrackingItem ChallengeXtreme = TrackDataManager.GetChallengeDataFromTrack(levelDataItem.track,StoryManagerCoreClasses.ChallengeTypes.Xtreme);

			image_medal.sprite = getIconForChallengeSuccess(ChallengeTime.achievement.challengeResult, StoryManagerCoreClasses.ChallengeTypes.Time);
			image_style.sprite = getIconForChallengeSuccess(ChallengeTrick.achievement.challengeResult, StoryManagerCoreClasses.ChallengeTypes.Trick);
			image_reverse.sprite = getIconForChallengeSuccess(ChallengeReverse.achievement.challengeResult, StoryManagerCoreClasses.ChallengeTypes.Reverse);
			image_xtreme.sprite = getIconForChallengeSuccess(ChallengeXtreme.achievement.challengeResult, StoryManagerCoreClasses.ChallengeTypes.Xtreme);

		}

		/// <summary>
		/// Maps a stored result to a sprite for each challenge type. Time and Reverse use the full
		/// Complete-to-Platinum ladder, and Trick shows medalComplete only for Complete. Xtreme
		/// shows medalInComplete for Complete and medalPlatinum for Platinum. Anything else,
		/// including other challenge types, gives medalNone.
		/// </summary>
		public Sprite getIconForChallengeSuccess(StoryManagerCoreClasses.ChallengeTypeParameter challengeVar, StoryManagerCoreClasses.ChallengeTypes challengeTypeVar)
		{
			Sprite spriteToReturn = medalNone;

			if(challengeTypeVar == StoryManagerCoreClasses.ChallengeTypes.Time || challengeTypeVar == StoryManagerCoreClasses.ChallengeTypes.Reverse)
			{
				if(challengeVar == StoryManagerCoreClasses.ChallengeTypeParameter.Platinum)
				{
					spriteToReturn = medalPlatinum;
				}
				else if(challengeVar == StoryManagerCoreClasses.ChallengeTypeParameter.Gold)
				{
					spriteToReturn = medalGold;
				}
				else if(challengeVar == StoryManagerCoreClasses.ChallengeTypeParameter.Silver)
				{
					spriteToReturn = medalSilver;
				}
				else if(challengeVar == StoryManagerCoreClasses.ChallengeTypeParameter.Bronze)
				{
					spriteToReturn = medalBronze;
				}
				else if(challengeVar == StoryManagerCoreClasses.ChallengeTypeParameter.Complete)
				{
					spriteToReturn = medalComplete;
				}
				else
				{
					spriteToReturn = medalNone;
				}
			}

			else if(challengeTypeVar == StoryManagerCoreClasses.ChallengeTypes.Trick)
			{
				if(challengeVar == StoryManagerCoreClasses.ChallengeTypeParameter.Complete)
				{
					spriteToReturn = medalComplete;
				}
			}

			else if(challengeTypeVar == StoryManagerCoreClasses.ChallengeTypes.Xtreme)
			{
				if(challengeVar == StoryManagerCoreClasses.ChallengeTypeParameter.Complete)
				{
					spriteToReturn = medalInComplete;
				}
				if(challengeVar == StoryManagerCoreClasses.ChallengeTypeParameter.Platinum)
				{
					spriteToReturn = medalPlatinum;
				}
			}		

			return spriteToReturn;
		}

		public bool GetLockStatusForChallengeBG(StoryManagerCoreClasses.TrackItem trackItemVar, StoryManagerCoreClasses.ChallengeTypes challengeTypeVar)
		{
			return StoryManagerUtilities.GetLockStatusForChallengeBG(trackItemVar,challengeTypeVar);
		}

		/// <summary>
		/// Stores the choice on the StoryManager and then reads activeChallenge back from it, so
		/// this screen shows what the manager holds. With no manager it falls back to a default
		/// ChallengeParameters.
		/// </summary>
		public void setActiveChallenge(StoryManagerCoreClasses.ChallengeParameters challengeVar)
		{
			if(UnitySingleton<StoryManager>.Instance != null)
			{
				UnitySingleton<StoryManager>.Instance.setActiveChallenge(challengeVar);
				activeChallenge = UnitySingleton<StoryManager>.Instance.getActiveChallenge();
			}

			else
			{
				activeChallenge = new StoryManagerCoreClasses.ChallengeParameters();
			}

		}

		public void onTapToStart()
		{
			UnitySingleton<GameplayMenuManager>.Instance.onClickToPlay();

		}

		/// <summary>
		/// Clamps by enum order: a requested type ranked above fallbackChallenge is replaced by it.
		/// For example, if only Trick is unlocked, fallbackChallenge is Trick, and a tap on a
		/// button whose type ranks above Trick selects Trick instead. The parameter is set to
		/// Complete regardless of the stored result.
		/// </summary>
		public void onClick(StoryManagerCoreClasses.ChallengeTypes challengeTypeVar)
		{
			if(challengeTypeVar > fallbackChallenge)
			{
				challengeTypeVar = fallbackChallenge;
			}

			StoryManagerCoreClasses.ChallengeParameters challenge = new StoryManagerCoreClasses.ChallengeParameters();
			challenge.challengeType = challengeTypeVar;
			challenge.challengeTypeParameter = StoryManagerCoreClasses.ChallengeTypeParameter.Complete;

			setActiveChallenge(challenge);
			IndicateActiveChallenge();
		}

		/// <summary>
		/// Formats seconds as minutes:seconds:hundredths, each part cut down rather than rounded;
		/// 125.5 gives minutes 2, seconds 5 and hundredths 50, so the result is "02:05:50".
		/// </summary>
		public string getTime(float t)
		{
		    float minutes = (int)(t / 60);
		    float seconds = (int)(t % 60);
		    // Shows hundredths: 75.25 gives "01:15:25".
		    float hundredths = (int)((t * 100) % 100);
		    return string.Format("{0:00}:{1:00}:{2:00}", minutes, seconds, hundredths);
		}

	}
}
