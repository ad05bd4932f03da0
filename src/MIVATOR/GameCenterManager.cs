using UnityEngine;

namespace MIVATOR
{
    /// <summary>
    /// Signs the player in to the platform's leaderboards and opens them.
    /// </summary>
    public static class GameCenterManager
    {
        static bool signedIn;

        public static void InitHandler()
        {
            if (!Social.localUser.authenticated)
            {
                Social.localUser.Authenticate(success => signedIn = success);
            }
        }

        /// <summary>
        /// Opens the leaderboard (null: all of them) once the player is signed in; until then asks to sign in.
        /// </summary>
        public static void ShowLeaderboard(string leaderboardID)
        {
            InitHandler();
            if (signedIn)
            {
                Social.ShowLeaderboardUI(leaderboardID);
            }
        }
    }
}
