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

        public static void FinishLevel(float finishTime, float score)
        {
            GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Complete, SceneManager.GetActiveScene().name, (int)score);
        }
    }
}
