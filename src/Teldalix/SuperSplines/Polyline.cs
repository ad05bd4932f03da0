/*
 * Update must run before the queries: until then, or after an Update with no curve, GetPosition
 * and the other getters return zero, up or identity. Update rebuilds four arrays with one entry
 * per sample and then raises CurveUpdated. Each getter finds its line through Locate, which walks
 * the cumulative distances. Unless linearized, a getter maps the line and fraction back to the
 * curve's own parameter, (i + t) / Resolution, and asks the curve.
 */
using System;
using UnityEngine;

namespace Teldalix.SuperSplines
{
    /// <summary>
    /// A straight-line copy of a curve: Update samples the curve at Resolution + 1 evenly spaced parameters,
    /// and positions are read along the lines between the samples. The parameter runs in proportion to the
    /// distance along the lines. Tangents, normals and orientations come from the curve at the matching
    /// parameter, or, when linearized, from the lines and the samples.
    /// </summary>
    [Serializable]
    public class Polyline
    {
        [SerializeField] private int _resolution = 32;
        [SerializeField] private bool _linearizeOrientation;
        [SerializeField] private bool _linearizeTangents;
        [SerializeField] private bool _linearizeNormals;

        private Vector3[] _positions;
        private Vector3[] _normals;
        private Quaternion[] _orientations;
        /// <summary>
        /// Cumulative length of the lines up to each sample; entry 0 is 0 and the last entry is
        /// Length.
        /// </summary>
        private float[] _distances;

        public Curve Curve { get; set; }

        public bool LinearizeOrientation
        {
            get => _linearizeOrientation;
            set => _linearizeOrientation = value;
        }

        public bool LinearizeTangents
        {
            get => _linearizeTangents;
            set => _linearizeTangents = value;
        }

        public bool LinearizeNormals
        {
            get => _linearizeNormals;
            set => _linearizeNormals = value;
        }

        /// <summary>
        /// The number of lines; at least one.
        /// </summary>
        public int Resolution
        {
            get => _resolution;
            set => _resolution = Mathf.Max(value, 1);
        }

        public Vector3[] Positions => _positions;

        /// <summary>
        /// Zero before the first Update and after an Update without a curve.
        /// </summary>
        public float Length => _distances == null ? 0f : _distances[_distances.Length - 1];

        public bool IsClosed => Curve != null && Curve.IsClosed;

        public event EventHandler CurveUpdated;

        public void Update()
        {
            if (Curve == null)
            {
                _positions = null;
                _distances = null;
            }
            else
            {
                // A curve that is not an IOrientedCurve gets up as every normal and an orientation
                // looking along its tangent.
                var oriented = Curve as IOrientedCurve;
                _positions = new Vector3[_resolution + 1];
                _normals = new Vector3[_resolution + 1];
                _orientations = new Quaternion[_resolution + 1];
                _distances = new float[_resolution + 1];
                for (var i = 0; i <= _resolution; i++)
                {
                    // With Resolution 4 the samples sit at 0, 0.25, 0.5, 0.75 and 1.
                    var parameter = (float) i / _resolution;
                    _positions[i] = Curve.GetPosition(parameter);
                    _normals[i] = oriented != null ? oriented.GetNormal(parameter) : Vector3.up;
                    _orientations[i] = oriented != null
                        ? oriented.GetOrientation(parameter)
                        : Quaternion.LookRotation(Curve.GetTangent(parameter), _normals[i]);
                    // Entry 0 keeps the 0 that a new float array starts with.
                    if (i > 0)
                        _distances[i] = _distances[i - 1] + Vector3.Distance(_positions[i - 1], _positions[i]);
                }
            }
            // Raised even when the curve is null, after the arrays are dropped.
            CurveUpdated?.Invoke(this, EventArgs.Empty);
        }

        public Vector3 GetPosition(float parameter)
        {
            if (_positions == null) return Vector3.zero;
            var i = Locate(parameter, out var t);
            return Vector3.Lerp(_positions[i], _positions[i + 1], t);
        }

        /// <summary>
        /// As long as the polyline when linearized.
        /// </summary>
        public Vector3 GetTangent(float parameter)
        {
            if (_positions == null) return Vector3.zero;
            var i = Locate(parameter, out var t);
            return _linearizeTangents
                ? (_positions[i + 1] - _positions[i]).normalized * Length
                : Curve.GetTangent((i + t) / _resolution);
        }

        public Vector3 GetCurvature(float parameter)
        {
            if (_positions == null) return Vector3.zero;
            var i = Locate(parameter, out var t);
            return Curve.GetCurvature((i + t) / _resolution);
        }

        public Vector3 GetNormal(float parameter)
        {
            if (_positions == null) return Vector3.up;
            var i = Locate(parameter, out var t);
            // The stored sample normals are blended and renormalized, so the result is unit length
            // unless the two normals cancel.
            return _linearizeNormals || !(Curve is IOrientedCurve oriented)
                ? Vector3.Lerp(_normals[i], _normals[i + 1], t).normalized
                : oriented.GetNormal((i + t) / _resolution);
        }

        public Quaternion GetOrientation(float parameter)
        {
            if (_positions == null) return Quaternion.identity;
            var i = Locate(parameter, out var t);
            return _linearizeOrientation || !(Curve is IOrientedCurve oriented)
                ? Quaternion.Slerp(_orientations[i], _orientations[i + 1], t)
                : oriented.GetOrientation((i + t) / _resolution);
        }

        /// <summary>
        /// A zero length maps every distance to 0 rather than dividing by zero.
        /// </summary>
        public float ConvertDistanceToParameter(float distance) => Length > 0f ? distance / Length : 0f;

        public float ConvertParameterToDistance(float parameter) => parameter * Length;

        /// <summary>
        /// The line that holds the parameter, and how far along it (0 to 1) the parameter lies.
        /// </summary>
        private int Locate(float parameter, out float t)
        {
            // For example, with distances [0, 1, 3], parameter 0.5 gives distance 1.5. The loop
            // stops at i = 1 because 3 is not below 1.5, so span is 2 and t is (1.5 - 1) / 2 =
            // 0.25.
            var distance = Mathf.Clamp01(parameter) * Length;
            var i = 0;
            while (i < _resolution - 1 && _distances[i + 1] < distance) i++;
            var span = _distances[i + 1] - _distances[i];
            // Two equal neighbouring samples make a zero-length line, and t falls back to 0.
            t = span > 0f ? Mathf.Clamp01((distance - _distances[i]) / span) : 0f;
            return i;
        }
    }
}
