namespace Teldalix.SuperSplines.Meshes
{
    /// <summary>
    /// CentricClosed makes a fan around a centre, Centric a strip between the curve and the centre, and
    /// BetweenCurves a strip between the curve and the SecondaryCurve.
    /// </summary>
    public enum SurfaceMode
    {
        CentricClosed,
        Centric,
        BetweenCurves
    }

    /// <summary>
    /// ByPosition derives the centre from the curve or the CenterVertexTransform; ByVertex takes CenterVertex as
    /// given.
    /// </summary>
    public enum SurfaceCenter
    {
        ByPosition,
        ByVertex
    }
}
