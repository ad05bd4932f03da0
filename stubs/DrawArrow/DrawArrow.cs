// Stand-in for DrawArrow, the community editor snippet that draws gizmo arrows (global namespace; not available
// here): it draws nothing.
using UnityEngine;

public static class DrawArrow
{
    public static void ForGizmo(Vector3 pos, Vector3 direction, Color color, float arrowHeadLength = 0.25f, float arrowHeadAngle = 20f) { }
}
