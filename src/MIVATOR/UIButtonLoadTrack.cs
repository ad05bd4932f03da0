/*
 * Drives one track entry in a track list. setInternalData shows the track's description, a result
 * icon for each of the four challenges and its number, coloured if this track was the last one
 * clicked. It then calls SetupButtons, which decides which challenges are unlocked and stores the
 * highest one in fallbackChallenge. Awake wires the four challenge buttons to onClick. onClick
 * limits the requested challenge to that fallback, saves this track as the last clicked one in
 * PlayerPrefs, shows the loading popup and hands the track and challenge to StoryManager.
 */
using System;
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using TMPro;

using static MIVATOR.StoryManagerCoreClasses;


using ChallengeTypes = MIVATOR.StoryManagerCoreClasses.ChallengeTypes;
using ChallengeTypeParameter = MIVATOR.StoryManagerCoreClasses.ChallengeTypeParameter;

namespace MIVATOR
{
#region UIButtonLoadTrack
public class UIButtonLoadTrack : MonoBehaviour
{
	public LocationMap locationMap;

	public LevelDataItem levelDataItem;

    [Header("Medals")]
	public Sprite medalNone;
	public Sprite medalComplete;
	public Sprite medalInComplete;
	public Sprite medalBronze;
	public Sprite medalSilver;
	public Sprite medalGold;
	public Sprite medalPlatinum;
	public Image image_medal;
	public Image image_style;
	public Image image_reverse;
	public Image image_xtreme;

	[Header("Info Elements")]
	public TextMeshProUGUI trackDescriptionText;

    public TextMeshProUGUI trackIndexText;

	[Header("Previously Played Track Style")]
	public Color32 highlightTrackColor;

	[Header("Buttons")]
    public Button TimeChallengeButton;
    public Button TricksChallengeButton;
    public Button ReverseChallengeButton;
    public Button XtremeChallengeButton;

    public Image TimeChallengeImage;
    public Image TrickChallengeImage;
    public Image ReverseChallengeImage;
    public Image XtremeChallengeImage;

    public Sprite TimeChallengeSprite;
    public Sprite TrickChallengeSprite;
    public Sprite ReverseChallengeSprite;
    public Sprite XtremeChallengeSprite;

    public Sprite NoneChallengeSprite;

    public GameObject ReverseLock;
    public GameObject XtremeLock;
    public GameObject TrickLock;

	public GameObject TimeLike;
	public GameObject TrickLike;
	public GameObject ReverseLike;
	public GameObject ExtremeLike;

	/// <summary>
	/// The highest challenge a click may start. SetupButtons and GetIconForChallengeBG write it,
	/// and onClick reads it as an upper bound, which relies on the declared order of
	/// ChallengeTypes.
	/// </summary>
	ChallengeTypes fallbackChallenge;

	ChallengeTrackingItem savedTrackData;

	IndexID previouslyClickedTrackID;

	public void setInternalData(LevelDataItem levelDataItemVar)
	{
		levelDataItem = levelDataItemVar;

		savedTrackData = TrackDataManager.GetChallengeDataFromTrack(levelDataItem.track, ChallengeTypes.Time);

		// Underscores in the stored description are shown as spaces.
		trackDescriptionText.text = levelDataItem.description.Replace("_", " ");

		// Each of the four icons is looked up separately from the stored result of its own
		// challenge, so every challenge can show a different medal.
		image_medal.sprite = getIconForChallengeSuccess(TrackDataManager.GetChallengeDataFromTrack(levelDataItem.track, ChallengeTypes.Time).achievement.challengeResult, ChallengeTypes.Time);
		image_style.sprite = getIconForChallengeSuccess(TrackDataManager.GetChallengeDataFromTrack(levelDataItem.track, ChallengeTypes.Trick).achievement.challengeResult, ChallengeTypes.Trick);
		image_reverse.sprite = getIconForChallengeSuccess(TrackDataManager.GetChallengeDataFromTrack(levelDataItem.track, ChallengeTypes.Reverse).achievement.challengeResult, ChallengeTypes.Reverse);
		image_xtreme.sprite = getIconForChallengeSuccess(TrackDataManager.GetChallengeDataFromTrack(levelDataItem.track, ChallengeTypes.Xtreme).achievement.challengeResult, ChallengeTypes.Xtreme);

		// For example, a trackID of 7 is shown as "#7".
		trackIndexText.text = string.Format("#{0}", (int)levelDataItem.track.trackID);
		trackIndexText.color = getHighlightedColor();

		SetupButtons();
	}

	/// <summary>
	/// Starts from Time, then checks Trick, Reverse and Xtreme in that order. Each unlocked
	/// challenge hides its lock, shows its like marker from GameAnalytics and becomes the fallback.
	/// Later checks overwrite earlier ones, so the fallback ends at the last unlocked challenge:
	/// with Trick and Reverse unlocked and Xtreme locked it is Reverse. Locks are only hidden here,
	/// never shown, so a locked challenge keeps whatever active state its lock object already has.
	/// </summary>
	public void SetupButtons()
	{
        fallbackChallenge = ChallengeTypes.Time;

        TimeLike.SetActive(GameAnalytics.getLikeStateForTrack(levelDataItem, ChallengeTypes.Time));
        bool status = GetLockStatusForChallengeBG(levelDataItem.track, ChallengeTypes.Trick);
		if(!status)
		{
			// status is false inside this branch, so this hides the Trick lock.
			TrickLock.SetActive(status);

			fallbackChallenge = ChallengeTypes.Trick;
       		TrickLike.SetActive(GameAnalytics.getLikeStateForTrack(levelDataItem, ChallengeTypes.Trick));

		}

        status = GetLockStatusForChallengeBG(levelDataItem.track, ChallengeTypes.Reverse);
		if(!status)
		{
        	ReverseLock.SetActive(status);

			fallbackChallenge = ChallengeTypes.Reverse;

			ReverseLike.SetActive(GameAnalytics.getLikeStateForTrack(levelDataItem, ChallengeTypes.Reverse));
		}

        status = GetLockStatusForChallengeBG(levelDataItem.track, ChallengeTypes.Xtreme);
		if(!status)
		{
        	XtremeLock.SetActive(status);
			fallbackChallenge = ChallengeTypes.Xtreme;

			ExtremeLike.SetActive(GameAnalytics.getLikeStateForTrack(levelDataItem, ChallengeTypes.Xtreme));
		}
	}

	/// <summary>
	/// Compares this track's ID with the ID stored by setPreviouslyClickedTrack. A match gives
	/// highlightTrackColor; any other track gets black.
	/// </summary>
	public Color32 getHighlightedColor()
	{
		if (levelDataItem.track.trackID == getPreviouslyClickedTrack(levelDataItem.track))
		{
			return highlightTrackColor;
		}
		else
		{
			return Color.black;
		}
	}

	/// <summary>
	/// Time and Reverse use the full medal ladder: Platinum, Gold, Silver, Bronze, Complete, and
	/// medalNone for anything else. Trick only shows medalComplete for Complete. Xtreme gives
	/// medalInComplete for Complete and medalPlatinum for Platinum. Every other combination,
	/// including any other challenge type, returns medalNone.
	/// </summary>
	public Sprite getIconForChallengeSuccess(ChallengeTypeParameter challengeVar, ChallengeTypes challengeTypeVar)
	{
		Sprite imageToReturn = medalNone;

		if (challengeTypeVar == ChallengeTypes.Time || challengeTypeVar == ChallengeTypes.Reverse)
		{
			if (challengeVar == ChallengeTypeParameter.Platinum)
			{
				imageToReturn = medalPlatinum;
			}
			else if (challengeVar == ChallengeTypeParameter.Gold)
			{
				imageToReturn = medalGold;
			}
			else if (challengeVar == ChallengeTypeParameter.Silver)
			{
				imageToReturn = medalSilver;
			}
			else if (challengeVar == ChallengeTypeParameter.Bronze)
			{
				imageToReturn = medalBronze;
			}
			else if (challengeVar == ChallengeTypeParameter.Complete)
			{
				imageToReturn = medalComplete;
			}
			else
			{
				imageToReturn = medalNone;
			}
		}
		else if (challengeTypeVar == ChallengeTypes.Trick)
		{
			if (challengeVar == ChallengeTypeParameter.Complete)
			{
				imageToReturn = medalComplete;
			}
		}
		else if (challengeTypeVar == ChallengeTypes.Xtreme)
		{
			if (challengeVar == ChallengeTypeParameter.Complete)
			{
				imageToReturn = medalInComplete;
			}

			if (challengeVar == ChallengeTypeParameter.Platinum)
			{
				imageToReturn = medalPlatinum;
			}
		}

		return imageToReturn;
    }

	public bool GetLockStatusForChallengeBG(TrackItem trackItemVar, ChallengeTypes challengeTypeVar)
	{
		return StoryManagerUtilities.GetLockStatusForChallengeBG(trackItemVar, challengeTypeVar);
	}

    /// <summary>
    /// Resets fallbackChallenge to Time before checking, so calling this also changes what onClick
    /// will allow. Reverse needs a Time result of at least Bronze and a Trick result of at least
    /// Complete. Xtreme needs a Reverse result of at least Complete. Both tests depend on the order
    /// of ChallengeTypeParameter. Example: with Time at Silver and Trick at None, asking for
    /// Reverse returns NoneChallengeSprite and the fallback stays Time.
    /// </summary>
    public Sprite GetIconForChallengeBG(ChallengeTypes challengeTypeVar)
    {
        // returning .None sprite is the default

        fallbackChallenge = ChallengeTypes.Time;

        ChallengeTypeParameter challengeResult_Time = TrackDataManager.GetChallengeDataFromTrack(levelDataItem.track, ChallengeTypes.Time).achievement.challengeResult;
        ChallengeTypeParameter challengeResult_Tricks = TrackDataManager.GetChallengeDataFromTrack(levelDataItem.track, ChallengeTypes.Trick).achievement.challengeResult;
        ChallengeTypeParameter challengeResult_Reverse = TrackDataManager.GetChallengeDataFromTrack(levelDataItem.track, ChallengeTypes.Reverse).achievement.challengeResult;

        Sprite imageToReturn = NoneChallengeSprite;

        if (challengeTypeVar == ChallengeTypes.Time)
        {
                imageToReturn = TimeChallengeSprite;
        }
        else if (challengeTypeVar == ChallengeTypes.Trick)
        {
            // Trick
                imageToReturn = TrickChallengeSprite;
                fallbackChallenge = ChallengeTypes.Trick;
        }
        else if (challengeTypeVar == ChallengeTypes.Reverse)
        {
            // Reverse
                if(challengeResult_Time >= ChallengeTypeParameter.Bronze && challengeResult_Tricks >= ChallengeTypeParameter.Complete)
                {
                    imageToReturn = ReverseChallengeSprite;
                    fallbackChallenge = ChallengeTypes.Reverse;
                }
        }
        else if (challengeTypeVar == ChallengeTypes.Xtreme)
        {
            if (challengeResult_Reverse >= ChallengeTypeParameter.Complete)
            {
                imageToReturn = XtremeChallengeSprite;
                fallbackChallenge = ChallengeTypes.Xtreme;
            }
        }

        return imageToReturn;
    }

    /// <summary>
    /// Existing listeners are removed first so each button calls onClick once per press. Every
    /// lambda passes its own fixed challenge type.
    /// </summary>
    public void Awake()
    {
        TimeChallengeButton.onClick.RemoveAllListeners();
        TimeChallengeButton.onClick.AddListener(() => onClick(ChallengeTypes.Time));
        TricksChallengeButton.onClick.RemoveAllListeners();
        TricksChallengeButton.onClick.AddListener(() => onClick(ChallengeTypes.Trick));
        ReverseChallengeButton.onClick.RemoveAllListeners();
        ReverseChallengeButton.onClick.AddListener(() => onClick(ChallengeTypes.Reverse));
        XtremeChallengeButton.onClick.RemoveAllListeners();
        XtremeChallengeButton.onClick.AddListener(() => onClick(ChallengeTypes.Xtreme));
    }

	public string prefsTrackIDLookup(TrackItem trackItemVar)
	{
		return StoryManagerUtilities.prefsTrackIDLookup(trackItemVar);
	}

	/// <summary>
	/// Stores this track's ID under the key from prefsTrackIDLookup. getPreviouslyClickedTrack
	/// reads that value back, and getHighlightedColor uses it for the highlight.
	/// </summary>
	void setPreviouslyClickedTrack()
	{
		PlayerPrefs.SetInt(prefsTrackIDLookup(levelDataItem.track), (int)levelDataItem.track.trackID);
	}

	IndexID getPreviouslyClickedTrack(TrackItem trackItemVar)
	{
		return StoryManagerUtilities.getPreviouslyClickedTrack(trackItemVar);
	}

	/// <summary>
	/// Example: if Xtreme is pressed while the fallback is Reverse, Reverse is loaded. The track ID
	/// is saved before the popup opens and the load starts, so the highlight is in place when the
	/// list is shown again.
	/// </summary>
	public void onClick(ChallengeTypes challengeTypeVar)
	{
		if(challengeTypeVar > fallbackChallenge)
		{
			challengeTypeVar = fallbackChallenge;
		}

		setPreviouslyClickedTrack();

		MainPopup.Display(MainPopup.PanelTypes.Loading);

		StoryManager.Instance.onClickLoadTrack(levelDataItem, challengeTypeVar);
	}
}
#endregion
}
