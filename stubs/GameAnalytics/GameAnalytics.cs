// Stand-in for the GameAnalytics SDK (namespace GameAnalyticsSDK), the analytics service that the game's own
// GameAnalytics wrapper reports to. There is no service here: each event is written to the console.
namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus
    {
        Start,
        Complete
    }

    public static class GameAnalytics
    {
        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, int score = 0) =>
            UnityEngine.Debug.Log($"GameAnalytics: {progressionStatus} {progression01} {score}");
    }
}
