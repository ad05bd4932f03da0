// Stand-in for UnityEngine.QualitySettings (Unity engine, not available here): it keeps the quality level that was
// set and renders nothing differently. EngineHost.Reset sets it back to 0.
namespace UnityEngine
{
    public static class QualitySettings
    {
        private static int s_Level;

        public static int GetQualityLevel() => s_Level;
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) => s_Level = index;

        internal static void Reset() => s_Level = 0;
    }
}
