using UnityEngine;

namespace Teldalix.SuperSplines {
    /// <summary>
    /// A spline describes a geometric curve embedded in space and provides direction
    /// information only.
    /// </summary>
    public abstract class OrientedCurve : Curve, IOrientedCurve {
        /// <summary>
        /// Returns the normal vector at the given parameter. Note that the normal
        /// may be not orthogonal to the tangent. Use the GetMatrix method to receive
        /// an orthogonal matrix of the normal and tangent.
        /// </summary>
        public abstract Vector3 GetNormal(float parameter);

        
        /// <summary>
        /// Returns the orientation quaternion describing the orientation at the local position on the
        /// spline at the given parameter.
        /// </summary>
        public abstract Quaternion GetOrientation(float parameter);
    }
}
