using UnityEngine;

namespace Teldalix.SuperSplines {
    /// <summary>
    /// Curves describe geometric forms without looking at their embedded orientation.
    /// </summary>
    public abstract class Curve : MonoBehaviour, ICurve {
        /// <summary>
        /// Gets the length of the spline in world space.
        /// </summary>
        public abstract float Length { get; }
        
        /// <summary>
        /// Gets the local space position at a given spline parameter.
        /// </summary>
        /// <param name="parameter">Spline parameter on the [0, 1] domain.</param>
        public abstract Vector3 GetPosition(float parameter);

        /// <summary>
        /// Returns the tangent at the given parameter in local space.
        /// </summary>
        public abstract Vector3 GetTangent(float parameter);
        

        /// <summary>
        /// Returns the curvature at the given parameter in local space.
        /// </summary>
        public abstract Vector3 GetCurvature(float parameter);
        
        /// <summary>
        /// Converts a position on the spline in world space to a spline parameter.
        /// </summary>
        public abstract float ConvertDistanceToParameter(float distance);

        /// <summary>
        /// Converts a spline parameter on the [0, 1] domain to a position in world space.
        /// </summary>
        public abstract float ConvertParameterToDistance(float parameter);


        /// <summary>
        /// Returns TRUE when the spline is closed (start and end point are the same)
        /// </summary>
        public abstract bool IsClosed { get; }
    }
}
