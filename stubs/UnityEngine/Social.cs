// Stand-in for UnityEngine.Social (Unity engine, not available here): the platform's player sign-in and
// leaderboards. There is no platform account here: authentication always fails, and nothing is shown.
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
            public void Authenticate(Action<bool> callback) => callback(false);
        }

        public static SocialPlatforms.ILocalUser localUser { get; } = new NoAccount();
    }
}
