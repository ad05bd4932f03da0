/*
 * Button that opens a leaderboard through GameCenterManager. In CurrentScene mode it passes the
 * board ID from GameAnalytics for the current level; in All mode it passes null.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using MIVATOR;

namespace MIVATOR
{
    public class UILoadLeaderboard: MonoBehaviour 
    {
		[System.Serializable]
		public enum Leaderboard
		{
			CurrentScene,
			All,
		}
		public Leaderboard leaderboardDisplay;

		public void Awake()
		{
			Button theButton = GetComponent<Button>();
			// Removes listeners added from script before adding this one, so onClick is the only
			// runtime handler.
			theButton.onClick.RemoveAllListeners();
			theButton.onClick.AddListener(
					() => 
					{
						onClick();
					});
		}

		public void onClick()
		{
			if (leaderboardDisplay == Leaderboard.CurrentScene) 
			{
				string leaderboardToLoad = GameAnalytics.GetCurrentLeaderBoardID();
				GameCenterManager.ShowLeaderboard(leaderboardToLoad);
			} 
			else 
			{
				GameCenterManager.ShowLeaderboard(null);
			}
		}





    }
}
