/*
 * Tells modifiers whether the current vertex lies on the main curve.
 */
namespace Teldalix.SuperSplines.Meshes.Modifiers
{
    public class SurfaceGenerationInfo : MeshGenerationInfo
    {
        public bool IsMainSpline;
    }
}
