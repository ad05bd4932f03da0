// Stand-in for UnityEngine.Application (Unity engine, not available here). The host part or a test points
// persistentDataPath at a folder of its own through EngineHost; it sets isEditor (false until set) to play the
// editor's part, where the scripts have editor-only paths.
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static string persistentDataPath { get; internal set; } = Path.Combine(Path.GetTempPath(), "unity-persistent");
        public static bool isEditor { get; set; }
    }
}
