using System.Collections.Generic;
using UnityEngine;

namespace Teldalix.SuperSplines {
    /// <summary>
    /// An oriented curve through its Nodes: a Catmull-Rom segment between each pair of neighbouring nodes, and
    /// from the last node back to the first when closed. The parameter runs in proportion to the distance along
    /// the spline, so a segment covers as much of [0, 1] as of the length. Normals and custom values blend
    /// between the nodes.
    /// </summary>
    [AddComponentMenu("SuperSplines/Spline")]
    public class Spline : OrientedCurve {
        public List<SplineNode> Nodes = new List<SplineNode>();
        public bool Closed;

        private readonly List<SplineSegment> _segments = new List<SplineSegment>();
        private readonly List<SplineNode> _builtNodes = new List<SplineNode>();
        private readonly List<Vector3> _builtPositions = new List<Vector3>();
        private float _length;
        private bool _stale;

        public override float Length {
            get {
                Refresh();
                return _length;
            }
        }

        public override bool IsClosed {
            get { return Closed; }
        }

        public int InternalNodeCount {
            get { return Nodes.Count; }
        }

        public SplineNode GetNode(int index) {
            return Nodes[index];
        }

        /// <summary>
        /// The segment that holds the parameter. With loop, a closed spline's parameter wraps into [0, 1];
        /// otherwise it is clamped. Null while the spline has fewer than two nodes.
        /// </summary>
        public SplineSegment GetSplineSegment(float parameter, bool loop) {
            Refresh();
            return FindSegment(Limit(parameter, loop));
        }

        public override Vector3 GetPosition(float parameter) {
            var segment = Locate(parameter, out var fraction);
            return segment == null ? (Nodes.Count > 0 ? Nodes[0].transform.position : Vector3.zero) : segment.GetPosition(segment.GetT(fraction));
        }

        /// <summary>
        /// The direction of travel, as long as the spline.
        /// </summary>
        public override Vector3 GetTangent(float parameter) {
            var segment = Locate(parameter, out var fraction);
            return segment == null ? Vector3.zero : segment.GetDerivative(segment.GetT(fraction)).normalized * _length;
        }

        public override Vector3 GetCurvature(float parameter) {
            var segment = Locate(parameter, out var fraction);
            if (segment == null) return Vector3.zero;
            var t = segment.GetT(fraction);
            var first = segment.GetDerivative(t);
            var second = segment.GetSecondDerivative(t);
            var squaredSpeed = first.sqrMagnitude;
            if (squaredSpeed < 1e-10f) return Vector3.zero;
            // The part of the acceleration across the direction of travel, over the squared speed.
            return (second - first * (Vector3.Dot(second, first) / squaredSpeed)) / squaredSpeed;
        }

        public override Vector3 GetNormal(float parameter) {
            var segment = Locate(parameter, out var fraction);
            if (segment == null) return Vector3.up;
            return Vector3.Lerp(segment.StartNode.transform.up, segment.EndNode.transform.up, fraction).normalized;
        }

        public override Quaternion GetOrientation(float parameter) {
            var tangent = GetTangent(parameter);
            return tangent.sqrMagnitude < 1e-10f ? Quaternion.identity : Quaternion.LookRotation(tangent, GetNormal(parameter));
        }

        public float GetCustomValue(float parameter) {
            var segment = Locate(parameter, out var fraction);
            if (segment == null) return Nodes.Count > 0 ? Nodes[0].CustomValue : 0f;
            return Mathf.Lerp(segment.StartNode.CustomValue, segment.EndNode.CustomValue, fraction);
        }

        public override float ConvertDistanceToParameter(float distance) {
            return distance / Length;
        }

        public override float ConvertParameterToDistance(float parameter) {
            return parameter * Length;
        }

        /// <summary>
        /// Rebuilds the segments now; queries also rebuild them by themselves once a node moves or the node
        /// list changes.
        /// </summary>
        public void UpdateSpline() {
            _stale = true;
            Refresh();
        }

        private void OnEnable() {
            UpdateSpline();
        }

        private void OnDestroy() {
            foreach (var node in _builtNodes) {
                if (node) node.RemoveOccurrences(this);
            }
        }

        /// <summary>
        /// The segment at the parameter, and the share of its length covered there.
        /// </summary>
        private SplineSegment Locate(float parameter, out float fraction) {
            Refresh();
            parameter = Limit(parameter, true);
            var segment = FindSegment(parameter);
            fraction = segment != null && segment.NormalizedLength > 0f
                ? Mathf.Clamp01((parameter - segment.StartParameter) / segment.NormalizedLength)
                : 0f;
            return segment;
        }

        private float Limit(float parameter, bool loop) {
            return loop && IsClosed ? Mathf.Repeat(parameter, 1f) : Mathf.Clamp01(parameter);
        }

        private SplineSegment FindSegment(float parameter) {
            if (_segments.Count == 0) return null;
            foreach (var segment in _segments) {
                if (parameter <= segment.EndParameter) return segment;
            }
            return _segments[_segments.Count - 1];
        }

        private void Refresh() {
            if (IsBuilt()) return;
            _stale = false;

            foreach (var node in _builtNodes) {
                if (node) node.RemoveOccurrences(this);
            }
            _builtNodes.Clear();
            _builtPositions.Clear();
            _segments.Clear();
            foreach (var node in Nodes) {
                _builtNodes.Add(node);
                _builtPositions.Add(node.transform.position);
            }

            var count = Nodes.Count;
            var segmentCount = count < 2 ? 0 : IsClosed ? count : count - 1;
            _length = 0f;
            for (var i = 0; i < segmentCount; i++) {
                var segment = new SplineSegment(Nodes[i], Nodes[(i + 1) % count],
                    ControlPoint(i - 1), _builtPositions[i], _builtPositions[(i + 1) % count], ControlPoint(i + 2));
                _segments.Add(segment);
                _length += segment.Length;
            }

            var distance = 0f;
            for (var i = 0; i < segmentCount; i++) {
                var segment = _segments[i];
                segment.StartParameter = distance / _length;
                distance += segment.Length;
                segment.EndParameter = i == segmentCount - 1 ? 1f : distance / _length;
            }

            // Each occurrence of a node stands at the start of its segment; the last node of an open spline
            // stands at 1.
            var occurrences = new Dictionary<SplineNode, List<NodeParameters>>();
            var byIndex = new NodeParameters[count];
            for (var i = 0; i < count; i++) {
                if (!occurrences.TryGetValue(Nodes[i], out var list)) {
                    occurrences[Nodes[i]] = list = new List<NodeParameters>();
                }
                byIndex[i] = new NodeParameters(this, list.Count, !IsClosed && i == 0, !IsClosed && i == count - 1,
                    i < segmentCount ? _segments[i].StartParameter : 1f);
                list.Add(byIndex[i]);
            }
            for (var i = 0; i < segmentCount; i++) {
                _segments[i].StartNodeParameters = byIndex[i];
                _segments[i].EndNodeParameters = byIndex[(i + 1) % count];
            }

            foreach (var pair in occurrences) {
                pair.Key.SetOccurrences(this, pair.Value);
            }
        }

        /// <summary>
        /// The node position at the index, wrapped on a closed spline; past the ends of an open spline it is
        /// mirrored through the end node.
        /// </summary>
        private Vector3 ControlPoint(int index) {
            var count = _builtPositions.Count;
            if (IsClosed) return _builtPositions[(index % count + count) % count];
            if (index < 0) return 2f * _builtPositions[0] - _builtPositions[1];
            if (index >= count) return 2f * _builtPositions[count - 1] - _builtPositions[count - 2];
            return _builtPositions[index];
        }

        private bool IsBuilt() {
            if (_stale || _builtNodes.Count != Nodes.Count || _builtNodes.Count == 0) return false;
            for (var i = 0; i < Nodes.Count; i++) {
                if (Nodes[i] != _builtNodes[i] || Nodes[i].transform.position != _builtPositions[i]) return false;
            }
            return true;
        }
    }

    /// <summary>
    /// The piece of a spline between two neighbouring nodes.
    /// </summary>
    public class SplineSegment {
        private const int Samples = 16;

        private readonly Vector3 _p0, _p1, _p2, _p3;
        private readonly float[] _arcLengths = new float[Samples + 1];

        internal SplineSegment(SplineNode startNode, SplineNode endNode, Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3) {
            StartNode = startNode;
            EndNode = endNode;
            _p0 = p0;
            _p1 = p1;
            _p2 = p2;
            _p3 = p3;
            for (var i = 1; i <= Samples; i++) {
                _arcLengths[i] = _arcLengths[i - 1] + Vector3.Distance(GetPosition((i - 1f) / Samples), GetPosition((float)i / Samples));
            }
        }

        public SplineNode StartNode { get; }
        public SplineNode EndNode { get; }
        public NodeParameters StartNodeParameters { get; internal set; }
        public NodeParameters EndNodeParameters { get; internal set; }
        public float StartParameter { get; internal set; }
        public float EndParameter { get; internal set; }

        /// <summary>
        /// The share of the spline's parameter range, and of its length, that this segment covers.
        /// </summary>
        public float NormalizedLength {
            get { return EndParameter - StartParameter; }
        }

        internal float Length {
            get { return _arcLengths[Samples]; }
        }

        public bool IsParameterInRange(float parameter) {
            return parameter >= StartParameter && parameter <= EndParameter;
        }

        internal Vector3 GetPosition(float t) {
            var t2 = t * t;
            var t3 = t2 * t;
            return 0.5f * (2f * _p1 + (_p2 - _p0) * t + (2f * _p0 - 5f * _p1 + 4f * _p2 - _p3) * t2 + (3f * _p1 - _p0 - 3f * _p2 + _p3) * t3);
        }

        internal Vector3 GetDerivative(float t) {
            return 0.5f * ((_p2 - _p0) + 2f * (2f * _p0 - 5f * _p1 + 4f * _p2 - _p3) * t + 3f * (3f * _p1 - _p0 - 3f * _p2 + _p3) * t * t);
        }

        internal Vector3 GetSecondDerivative(float t) {
            return (2f * _p0 - 5f * _p1 + 4f * _p2 - _p3) + 3f * (3f * _p1 - _p0 - 3f * _p2 + _p3) * t;
        }

        /// <summary>
        /// The curve parameter t at which the given share of the segment's length has been covered.
        /// </summary>
        internal float GetT(float fraction) {
            var target = fraction * Length;
            for (var i = 1; i <= Samples; i++) {
                if (_arcLengths[i] < target && i < Samples) continue;
                var span = _arcLengths[i] - _arcLengths[i - 1];
                var within = span > 0f ? (target - _arcLengths[i - 1]) / span : 0f;
                return (i - 1 + Mathf.Clamp01(within)) / Samples;
            }
            return 1f;
        }
    }
}
