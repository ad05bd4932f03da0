using UnityEngine;
using UnityEngine.SceneManagement;

namespace MIVATOR
{
    /// <summary>
    /// Reports the level's progression to the analytics service; each level's leaderboard is named after its scene.
    /// </summary>
    public static class GameAnalytics
    {
        public static void StartLevel()
        {
            GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Start, SceneManager.GetActiveScene().name);
        }

        public static string GetCurrentLeaderBoardID()
        {
            return SceneManager.GetActiveScene().name;
        }

        /// <summary>
        /// Whether the player likes the track in this challenge: kept in the PlayerPrefs as
        /// "Like_&lt;scene&gt;_&lt;challenge&gt;" = 1; not liked until stored.
        /// </summary>
        public static bool getLikeStateForTrack(StoryManagerCoreClasses.LevelDataItem level, StoryManagerCoreClasses.ChallengeTypes challengeType)
        {
            return PlayerPrefs.GetInt("Like_" + level.scene + "_" + challengeType, 0) == 1;
        }

        public static void FinishLevel(float finishTime, float score)
        {
            GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Complete, SceneManager.GetActiveScene().name, (int)score);
        }
    }
}
