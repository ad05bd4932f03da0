// Stand-in for UnityEngine.SceneManagement (Unity engine, not available here). Scenes are not files here:
// LoadScene destroys what the active scene holds (DontDestroyOnLoad objects stay), makes the named scene
// active and runs the builder that the host registered for it with EngineHost.RegisterScene, if any.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal readonly int m_Handle;

        internal Scene(int handle, string name, int buildIndex)
        {
            m_Handle = handle;
            this.name = name;
            this.buildIndex = buildIndex;
        }

        public string name { get; }
        public int buildIndex { get; }
        public bool IsValid() => m_Handle != 0;
    }

    public static class SceneManager
    {
        internal const int DontDestroyOnLoadHandle = -1;
        internal static readonly List<KeyValuePair<string, Action>> s_Builders = new List<KeyValuePair<string, Action>>();
        private static int s_NextHandle = 1;
        private static Scene s_Active = new Scene(s_NextHandle, "", -1);
        private static string s_Pending;

        public static Scene GetActiveScene() => s_Active;

        /// <summary>Takes effect at the end of the current frame, or at once when called between frames.</summary>
        public static void LoadScene(string sceneName)
        {
            s_Pending = sceneName;
            if (!EngineHost.InFrame) LoadPending();
        }

        internal static void LoadPending()
        {
            if (s_Pending == null) return;
            var sceneName = s_Pending;
            s_Pending = null;
            EngineHost.DestroyScene(s_Active.m_Handle);
            var index = s_Builders.FindIndex(b => b.Key == sceneName);
            s_Active = new Scene(++s_NextHandle, sceneName, index);
            if (index >= 0) s_Builders[index].Value();
        }

        internal static Scene SceneOf(GameObject go)
        {
            var root = go.transform.root.gameObject;
            if (root.m_SceneHandle == s_Active.m_Handle) return s_Active;
            return root.m_SceneHandle == DontDestroyOnLoadHandle
                ? new Scene(DontDestroyOnLoadHandle, "DontDestroyOnLoad", -1)
                : default;
        }

        internal static int ActiveHandle => s_Active.m_Handle;

        internal static void Reset()
        {
            s_Pending = null;
            s_Active = new Scene(++s_NextHandle, "", -1);
        }
    }
}
