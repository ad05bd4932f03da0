using UnityEngine;

namespace Teldalix.SuperSplines.Animators
{
    /// <summary>
    /// Moves its object along Curve, Offset along it at first and then Speed units of distance a second; it
    /// laps a closed curve and stops at the ends of an open one. On an oriented curve the object also takes the
    /// curve's orientation, otherwise it faces along the tangent.
    /// </summary>
    public class CurveAnimator : MonoBehaviour
    {
        public Curve Curve;
        public float Speed;
        public float Offset;

        private float _travelled;

        private void Update()
        {
            if (!Curve) return;
            _travelled += Speed * Time.deltaTime;
            var distance = Offset + _travelled;
            distance = Curve.IsClosed ? Mathf.Repeat(distance, Curve.Length) : Mathf.Clamp(distance, 0f, Curve.Length);
            var parameter = Curve.ConvertDistanceToParameter(distance);
            transform.position = Curve.GetPosition(parameter);
            transform.rotation = Curve is IOrientedCurve oriented
                ? oriented.GetOrientation(parameter)
                : Quaternion.LookRotation(Curve.GetTangent(parameter));
        }
    }
}
