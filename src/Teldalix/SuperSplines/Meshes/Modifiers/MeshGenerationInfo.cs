namespace Teldalix.SuperSplines.Meshes.Modifiers
{
    /// <summary>
    /// Additional data about the mesh generation. Derived classes can provide more detailed information.
    /// </summary>
    public abstract class MeshGenerationInfo
    {
    }
}
