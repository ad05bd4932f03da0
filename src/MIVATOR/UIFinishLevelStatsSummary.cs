/*
 * Fills an end-of-level summary panel from a SummaryData record. setData first hides every stat
 * group. It then copies the record's values into the text fields and shows only the groups that
 * belong to the record's challenge type, with a localized heading for that type. OnClick shows all
 * groups at once, but only the first time it runs, because isClicked latches to true and nothing
 * here resets it.
 */
using System;
using UnityEngine;
using TMPro;
using MIVATOR;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace MIVATOR
{
public class UIFinishLevelStatsSummary : MonoBehaviour {
	

	[System.Serializable]
	public enum StatsDisplayType
	{
		Player,
		Legend,
		AdditionalPlayer,
	}
	public Color32 UIColors_player;					//player
	public Color32 UIColors_legend;					//legend
	public Color32 UIColors_additionalPlayer;		//additional player

	[System.Serializable]
	public class SummaryData
	{
		public StoryManagerCoreClasses.ChallengeTypes challengeType;
		public float time;
		public int crashCount;
		public int trickCount;
		public int rank;
		public string resultComment;

		/// <summary>
		/// The defaults describe a Time challenge with every count at zero, so a fresh record
		/// formats its time as "00:00:00".
		/// </summary>
		public SummaryData()
		{
			challengeType = StoryManagerCoreClasses.ChallengeTypes.Time;
			time 		= 0.0f;
			crashCount 	= 0;
			trickCount 	= 0;
			rank 		= 0;
			resultComment =  string.Empty;
		}

		/// <summary>
		/// Formats time as minutes:seconds:hundredths, with each part truncated and padded to two
		/// digits. For example, 75.456 gives 1, 15 and 45, so the result is "01:15:45"; minutes
		/// above 99 print with more digits.
		/// </summary>
		public string getTime()
		{
			float timeVar = time;
			float minutes 					= (int)(timeVar / 60.0f);
			float seconds 					= (int)(timeVar % 60.0f);
			// Hundredths are the time times 100, taken modulo 100 and truncated, so 75.456 becomes
			// 7545.6, then 45.6, then 45.
			float fraction 					= (int)(timeVar * 100.0f % 100.0f);
			return string.Format("{0:00}:{1:00}:{2:00}", minutes, seconds, fraction);
		}
	}

	public TextMeshProUGUI challengeTypeTextObject;
	public TextMeshProUGUI timeTextObject;
	public GameObject timeGroup;
	public TextMeshProUGUI crashTextObject;
	public GameObject crashGroup;
	public TextMeshProUGUI trickTextObject;
	public GameObject trickGroup;
	public TextMeshProUGUI rankTextObject;
	public GameObject rankGroup;
	public TextMeshProUGUI resultTextObject;
	public GameObject resultGroup;

	/// <summary>
	/// Latch that lets OnClick act only once per instance.
	/// </summary>
	bool isClicked = false;

	/// <summary>
	/// The last record given to setData; it is kept when setData is called with null.
	/// </summary>
	public SummaryData data = null;

	/// <summary>
	/// Every group is switched off first, so the per-type branches below show only the groups of
	/// their type. With null data the text fields keep their previous values.
	/// </summary>
	public void setData(StatsDisplayType displayTypeVar, SummaryData dataVar = null)
	{
		challengeTypeTextObject	.gameObject.	SetActive(true);
		timeGroup			.	SetActive(		false		);
		crashGroup			.	SetActive(		false		);
		trickGroup			.	SetActive(		false		);
		rankGroup			.	gameObject.		SetActive(	false		);
		resultGroup			.	gameObject.		SetActive(	false		);

		if(dataVar != null)
		{	
			data = dataVar;

			timeTextObject		.text			= data.getTime();
			crashTextObject		.text			= data.crashCount.ToString();
			trickTextObject		.text			= data.trickCount.ToString();
			rankTextObject		.text			= data.rank.ToString();
			resultTextObject	.text			= data.resultComment;


			// Starts as the "time" heading, which stays for any challenge type that matches none
			// of the branches below.
			var typetext = LocalizationManager.LookUpString("time");
			if(dataVar.challengeType == StoryManagerCoreClasses.ChallengeTypes.Time)
			{
				typetext		= LocalizationManager.LookUpString("time");
				timeGroup		.SetActive(true);
			}
			else
			if(dataVar.challengeType == StoryManagerCoreClasses.ChallengeTypes.Trick)
			{
				typetext		= LocalizationManager.LookUpString("tricks");
				trickGroup		.SetActive(true);
			}
			else 
			if(dataVar.challengeType == StoryManagerCoreClasses.ChallengeTypes.Reverse)
			{
				typetext 		= LocalizationManager.LookUpString("reverse");
				timeGroup		.SetActive(true);
			}
			else
			if(dataVar.challengeType == StoryManagerCoreClasses.ChallengeTypes.Xtreme)
			{
				typetext 		= LocalizationManager.LookUpString("xtreme");
				// For Xtreme, the crash count and result comment are shown instead of a time.
				crashGroup		.gameObject.SetActive(true);
				resultGroup		.gameObject.SetActive(true);
			}
			else
			{
				// Any other challenge type shows every group through OnClick, unless OnClick has
				// already run once.
				OnClick();
			}
			challengeTypeTextObject.text  		= typetext;
		}
	}


	public void Awake ()
	{
	}

	/// <summary>
	/// Shows all five groups on the first call; later calls do nothing because isClicked stays
	/// true.
	/// </summary>
	public void OnClick()
	{
		if(isClicked == false)
		{
			timeGroup			.	SetActive(		true		);
			crashGroup			.	SetActive(		true		);
			trickGroup			.	SetActive(		true		);
			rankGroup			.	SetActive(		true		);
			resultGroup			.	SetActive(		true		);
			isClicked = true;
		}
	}



}
}
