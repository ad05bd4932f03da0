/*
 * Time-only HUD readout. Start caches the active challenge and the medal thresholds. FixedUpdate
 * polls the observer's time on every third physics step to rewrite the text, and recolours it on
 * every tenth step. In Xtreme challenges it counts down from 120 seconds and shows a minus sign
 * once that limit is passed; it also uses fixed thresholds instead of the level's.
 */
using System;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace MIVATOR
{
public class UIGameplayReadoutTimer : MonoBehaviour {

	public GameObject 		contents;
	public TextMeshProUGUI	textObject;
	public UnityEngine.UI.Image iconImage;
	public Color 			defaultColor;
	public Color 			warningColorA;
	public Color 			warningColorB;

	// Cached values.
	private StringBuilder 	stringBuilder;

	private StoryManagerCoreClasses.ChallengeParameters activeChallenge;
	private int timeStep;

	public float timeThresholdPlatinum;
	public float timeThresholdGold;
	public float timeThresholdSilver;
	public float timeThresholdBronze;
	public float _timer;
	public float _warningTimer;
	/// <summary>
	/// Leading character, either a space or a minus, so the text keeps the same width.
	/// </summary>
	private string negativeSign;

	private float adjustedTime;

	void Start()
	{
		// The leading space matches the width of the text written later.
		stringBuilder = new StringBuilder(" 00:00:00");
		SetTimeThresholds();
	}

	public void SetTimeThresholds()
	{
		string sceneName;
		sceneName = SceneManager.GetActiveScene().name;

		var currentLevel = StoryManager.GetLevelDataFromSceneName(sceneName);
		
		activeChallenge = UnitySingleton<StoryManager>.Instance.getActiveChallenge();
			
		timeThresholdPlatinum =currentLevel.medalThresholds.getPlatinumTime();
		timeThresholdGold =		currentLevel.medalThresholds.getGoldTime();
		timeThresholdSilver = 	currentLevel.medalThresholds.getSilverTime();
		timeThresholdBronze = 	currentLevel.medalThresholds.getBronzeTime();

		// Xtreme replaces the level's thresholds with fixed values of 30, 60, 100 and 120 seconds.
		// Only the bronze value of 120 affects colours here, and it matches the countdown length.
		if(activeChallenge.challengeType == StoryManagerCoreClasses.ChallengeTypes.Xtreme)
		{
			timeThresholdPlatinum = 30;
			timeThresholdGold = 60;
			timeThresholdSilver = 100;
			timeThresholdBronze = 120;
		}
	}
	void FixedUpdate()
	{
		timeStep++;
		if (timeStep % 3 == 0 && UnitySingleton<PlayerObserver>.Instance != null)
		{
			_timer =  UnitySingleton<PlayerObserver>.Instance.getCurrentTime();
			_warningTimer =  _timer + 4.0f;
			TextUpdate();
		}
		if (timeStep % 10 == 0)
		{
			TextColors();
		}
	}

	public void TextUpdate()
	{
		if (activeChallenge.challengeType == StoryManagerCoreClasses.ChallengeTypes.Xtreme)//reverse time
		{
			negativeSign = " ";
			if (_timer > 120.0f)
			{
				negativeSign = "-";
			}
	
			// Distance from the 120-second limit. For example, 100 seconds elapsed shows "
			// 00:20:00", and 130 seconds shows "-00:10:00".
			adjustedTime = Mathf.Abs(120.0f - _timer);

			var timeSpan = TimeSpan.FromSeconds(adjustedTime);
			stringBuilder.Length = 0;
			stringBuilder.AppendFormat("{0}{1:00}:{2:00}:{3:00}", negativeSign, timeSpan.Minutes, timeSpan.Seconds, timeSpan.Milliseconds / 10);

			textObject.text = stringBuilder .ToString();
		}
		else
		{
			var timeSpan = TimeSpan.FromSeconds (_timer);
			stringBuilder.Length = 0;
			stringBuilder.AppendFormat(" {0:00}:{1:00}:{2:00}",	timeSpan.Minutes,  
																timeSpan.Seconds, 
																(timeSpan.Milliseconds/10));

			textObject.text = 	stringBuilder .ToString();
		}
	}

	/// <summary>
	/// Checks no challenge type, so in Xtreme the text also turns warningColorA from 116 seconds
	/// and warningColorB once the countdown passes zero. Nothing here restores defaultColor.
	/// </summary>
	public void TextColors()
	{
		if (_timer > timeThresholdBronze)
		{
			textObject.color = warningColorB;
			iconImage.color = warningColorB;
		}
		else
		if (_timer + 4.0f > timeThresholdBronze)
		{
			textObject.color = warningColorA;
			iconImage.color =warningColorA;
		}
	}
}
}
