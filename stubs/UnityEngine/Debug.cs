// Stand-in for UnityEngine.Debug (Unity engine, not available here): writes to the console and draws nothing;
// isDebugBuild is false (a release player) unless the host sets it.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static bool isDebugBuild { get; set; }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void Log(object message) => Console.WriteLine(message);
        public static void Log(object message, Object context) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Console.Error.WriteLine(exception);
    }
}
