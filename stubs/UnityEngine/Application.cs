// Stand-in for UnityEngine.Application (Unity engine, not available here). The host part or a test points
// persistentDataPath at a folder of its own through EngineHost; it sets isEditor (false until set) to play the
// editor's part, where the scripts have editor-only paths.
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        Android = 11
    }

    public static class Application
    {
        public static string persistentDataPath { get; internal set; } = Path.Combine(Path.GetTempPath(), "unity-persistent");
        public static bool isEditor { get; set; }
        public static RuntimePlatform platform => isEditor ? RuntimePlatform.WindowsEditor : RuntimePlatform.Android;
    }
}
