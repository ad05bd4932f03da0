/*
 * Shows one highlight on the finish screen. setData keeps the given SummaryData, passes its
 * challenge type and result to the icon widget, and turns the personal-best and brakeless stamps
 * on or off.
 */
using UnityEngine;

using static MIVATOR.StoryManagerCoreClasses;

namespace MIVATOR
{
public class UIFinishLevelPlayerHighlights : MonoBehaviour
{
	[System.Serializable]
	public class SummaryData
	{
		public ChallengeTypes challengeType;
		public ChallengeTypeParameter challengeTypeParams;
		public bool isPersonalBest;
		public bool isBrakeless;
		/// <summary>
		/// With these defaults, a new SummaryData has a challenge type of None, so SetIcon matches
		/// no branch and shows the Base icon, with both stamps hidden.
		/// </summary>
		public SummaryData()
		{
			challengeType = ChallengeTypes.None;
			challengeTypeParams = ChallengeTypeParameter.None;
			isPersonalBest = false;
			isBrakeless = false;
		}
	}

	public SummaryData data;

	public UIChallengeIconWIdget challengeWidget;

	public GameObject personalBestStamp;

	public GameObject brakelessStamp;

	public void setData(SummaryData dataVar)
	{
		data = dataVar;

		challengeWidget.SetIcon(data.challengeType, data.challengeTypeParams);
		personalBestStamp.SetActive(data.isPersonalBest == true);
		brakelessStamp.SetActive(data.isBrakeless == true);
	}
}
}
