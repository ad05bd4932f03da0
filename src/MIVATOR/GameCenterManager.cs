using UnityEngine;

namespace MIVATOR
{
    /// <summary>
    /// Signs the player in to the platform's leaderboards.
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
    }
}
