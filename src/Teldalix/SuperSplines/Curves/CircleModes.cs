namespace Teldalix.SuperSplines.Curves {
    /// <summary>
    /// None keeps the identity orientation; TangentAndNormal looks along the tangent with the normal up.
    /// </summary>
    public enum CircleRotationMode {
        None,
        TangentAndNormal
    }

    /// <summary>
    /// Where a Circle's normal points: along NormalUniform, towards or away from NormalPoint, or tilted by the
    /// NormalRotationPhase and NormalRotationFrequency.
    /// </summary>
    public enum CircleNormalMode {
        Uniform,
        TowardsPoint,
        AwayFromPoint,
        Parameterized
    }
}
