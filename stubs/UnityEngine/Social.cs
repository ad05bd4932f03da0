// Stand-in for UnityEngine.Social (Unity engine, not available here): the platform's player sign-in and
// leaderboards. There is no platform account here: authentication always fails, and no leaderboard is shown. It
// counts the sign-in requests (signInRequests); EngineHost.Reset sets the count back to 0.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine
{
    public static class Social
    {
        private sealed class NoAccount : SocialPlatforms.ILocalUser
        {
            public bool authenticated => false;
            public void Authenticate(Action<bool> callback)
            {
                signInRequests++;
                callback(false);
            }
        }

        public static SocialPlatforms.ILocalUser localUser { get; } = new NoAccount();
        public static int signInRequests { get; private set; }

        /// <summary>The platform's leaderboard screen (null: all of them); nothing is shown here.</summary>
        public static void ShowLeaderboardUI(string leaderboardID) { }

        internal static void Reset() => signInRequests = 0;
    }
}
