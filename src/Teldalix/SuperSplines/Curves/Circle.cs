using System;
using UnityEngine;
using UnityEngine.Serialization;

namespace Teldalix.SuperSplines.Curves {
    /// <summary>
    /// A simple circle with handy configuration properties.
    /// </summary> 
    [AddComponentMenu("SuperSplines/Curves/Circle", -10)]
    public class Circle : OrientedCurve, IDynamicCurve {
        /// <summary>
        /// The Circle's radius.
        /// </summary>
        public float Radius = 10f;

        /// <summary>
        /// The Circle will be generated always parallel to the XY plane. 
        /// </summary>
        public CircleRotationMode RotationMode = CircleRotationMode.TangentAndNormal;

        /// <summary>
        /// The customization mode for the normal.
        /// </summary>
        public CircleNormalMode NormalMode;

        /// <summary>
        /// The rotational phase for the normal.
        /// </summary>
        public float NormalRotationPhase;

        /// <summary>
        /// The rotational frequency for the normal. Higher values mean faster rotation.
        /// </summary>
        public float NormalRotationFrequency;

        /// <summary>
        /// The uniform normal vector: Points always to this direction at all times. Used when
        /// CircleNormalMode.Uniform is selected.
        /// </summary>
        public Vector3 NormalUniform = Vector3.forward;

        /// <summary>
        /// The point towards or away from which the circle normal will point to in world space.
        /// Used when CircleNormalMode.TowardsPoint or CircleNormalMode.AwayFromPoint is selected.
        /// </summary>
        public Vector3 NormalPoint = Vector3.zero;

        /// <summary>
        /// Raised on inspector validation and on RequestUpdate, so subscribers can rebuild data
        /// that depends on the circle.
        /// </summary>
        public event EventHandler CurveUpdated;
        
        protected virtual void OnValidate() {
            OnCurveUpdated();
        }
        
        /// <summary>
        /// Calculates the circle's circumference, 2 * Pi * Radius
        /// </summary>
        public override float Length {
            // For example a radius of 10 gives about 62.83.
            get { return Mathf.PI * 2f * Radius; }
        }

        /// <summary>
        /// Returns always true. A cirlce is a closed spline..
        /// </summary>
        public override bool IsClosed {
            get { return true; }
        }

        /// <summary>
        /// Returns the world position of a circle spline at the given parameter.
        /// </summary>
        public override Vector3 GetPosition(float parameter) {
            // Parameter 0 to 1 maps to one full turn in the local XY plane, with 0 at local +X,
            // and the point is then taken to world space.
            parameter *= Mathf.PI * 2f;
            return transform.TransformPoint(
                new Vector3(Mathf.Cos(parameter), Mathf.Sin(parameter)) * Radius);
        }

        /// <summary>
        /// Returns the tangent of a circle spline at the given parameter. (corresponds
        /// to the derivative of the position)
        /// </summary>
        public override Vector3 GetTangent(float parameter) {
            // The exact derivative would also carry the factor 2π; only the direction and the
            // Radius scaling are kept.
            parameter *= Mathf.PI * 2f;
            return transform.TransformDirection(
                new Vector3(-Mathf.Sin(parameter), Mathf.Cos(parameter)) * Radius);
        }
        
        /// <summary>
        /// Returns the curvature of a spline at the given parameter. (corresponds
        /// to the second derivative of the position)
        /// </summary>
        public override Vector3 GetCurvature(float parameter) {
            // Points toward the centre, scaled by Radius without the (2π)² factor of a true second
            // derivative.
            parameter *= Mathf.PI * 2f;
            return transform.TransformDirection(new Vector3(
                -Mathf.Cos(parameter), -Mathf.Sin(parameter)) * Radius);
        }

        /// <summary>
        /// Converts a position on the spline in world space to a spline parameter.
        /// </summary>
        public override float ConvertDistanceToParameter(float distance) {
            // Linear because a circle has constant speed; for example 31.4 on a radius 10 circle
            // gives about 0.5.
            return distance / Length;
        }

        /// <summary>
        /// Converts a spline parameter on the [0, 1] domain to a position in world space.
        /// </summary>
        public override float ConvertParameterToDistance(float parameter) {
            return parameter * Length;
        }

        /// <summary>
        /// Returns the normal of a circle spline at the given parameter.
        /// </summary>
        public override Vector3 GetNormal(float parameter) {
            var normal = Vector3.zero;
            var u = parameter * 2 * Mathf.PI;
            // The point modes compare NormalPoint with the world position on the circle, in the
            // circle's local axes so that the rotation below gives the world direction back.
            var pos = GetPosition(parameter);
            switch (NormalMode) {
                case CircleNormalMode.Uniform:
                    normal = NormalUniform;
                    break;
                case CircleNormalMode.TowardsPoint:
                    normal = transform.InverseTransformDirection(NormalPoint - pos);
                    break;
                case CircleNormalMode.AwayFromPoint:
                    normal = transform.InverseTransformDirection(pos - NormalPoint);
                    break;
                case CircleNormalMode.Parameterized:
                    // The normal turns NormalRotationFrequency times per lap, offset by
                    // NormalRotationPhase in whole turns.
                    var r = (parameter * NormalRotationFrequency + NormalRotationPhase) * 2 * Mathf.PI;
                    var sin1 = Mathf.Sin(r);
                    var cos1 = Mathf.Cos(r);
                    var sin2 = Mathf.Sin(u);
                    var cos2 = Mathf.Cos(u);
                    // Unit vector tilted out of the circle's plane by angle r, toward the radial
                    // direction at u.
                    normal = new Vector3(cos1*cos2, cos1*sin2, sin1);
                    break;
            }
            
            // rotate normal by local->world rotation
            return transform.TransformDirection(normal).normalized;
        }

        /// <summary>
        /// Returns the orientation of the spline as a quaternion orientation.
        /// </summary>
        public override Quaternion GetOrientation(float parameter) {
            switch (RotationMode) {
                case CircleRotationMode.None: 
                    return Quaternion.identity;
                case CircleRotationMode.TangentAndNormal: 
                    var tangent = GetTangent(parameter);
                    var normal = GetNormal(parameter);
                    // Near zero tangent or normal vectors would make LookRotation fail, so
                    // identity is used instead.
                    if (Mathf.Abs(tangent.sqrMagnitude) < 1e-4f || Mathf.Abs(normal.sqrMagnitude) < 1e-4f) {
                        return Quaternion.identity;
                    }
                    return Quaternion.LookRotation(tangent, normal);
            }
            return Quaternion.identity;
        }

        /// <summary>
        /// Requests the spline to regenerate it's points.
        /// </summary>
        public bool RequestUpdate() {
            UpdateCircle();
            return true;
        }

        /// <summary>
        /// Updates the Circle spline <br />
        /// </summary>
        public void UpdateCircle() {
            OnCurveUpdated();
        }

        protected virtual void OnCurveUpdated() {
            CurveUpdated?.Invoke(this, EventArgs.Empty);
        }
    }
}
