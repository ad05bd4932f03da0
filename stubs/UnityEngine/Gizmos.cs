// Stand-in for UnityEngine.Gizmos (Unity engine, not available here): editor drawing; keeps the colour and
// draws nothing.
namespace UnityEngine
{
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
    }
}

namespace UnityEngine.Assertions
{
    /// <summary>The namespace is imported by the scripts; none of its members is called.</summary>
    public static class Assert { }
}
