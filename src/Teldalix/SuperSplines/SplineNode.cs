using System.Collections.Generic;
using UnityEngine;

namespace Teldalix.SuperSplines {
    /// <summary>
    /// A point that splines pass through. Its position and up direction come from its transform; one node can
    /// stand in several splines, and more than once in one spline, which is how splines branch.
    /// </summary>
    [AddComponentMenu("SuperSplines/Spline Node")]
    public class SplineNode : MonoBehaviour {
        /// <summary>
        /// A free value that the spline blends between its nodes (GetCustomValue).
        /// </summary>
        public float CustomValue;

        private readonly Dictionary<Spline, List<NodeParameters>> _occurrences = new Dictionary<Spline, List<NodeParameters>>();

        /// <summary>
        /// The splines that pass through this node.
        /// </summary>
        public IEnumerable<Spline> HostSplines {
            get { return _occurrences.Keys; }
        }

        public int GetOccurrenceCount(Spline spline) {
            return _occurrences.TryGetValue(spline, out var occurrences) ? occurrences.Count : 0;
        }

        /// <summary>
        /// Where the given occurrence of this node stands on the spline.
        /// </summary>
        public NodeParameters this[Spline spline, int occurrence] {
            get { return _occurrences[spline][occurrence]; }
        }

        internal void SetOccurrences(Spline spline, List<NodeParameters> occurrences) {
            _occurrences[spline] = occurrences;
        }

        internal void RemoveOccurrences(Spline spline) {
            _occurrences.Remove(spline);
        }
    }

    /// <summary>
    /// One occurrence of a node on a spline.
    /// </summary>
    public class NodeParameters {
        internal NodeParameters(Spline spline, int occurrenceIndex, bool isFirst, bool isLast, float position) {
            Spline = spline;
            OccurrenceIndex = occurrenceIndex;
            IsFirstSplineNode = isFirst;
            IsLastSplineNode = isLast;
            Position = position;
        }

        public Spline Spline { get; }

        /// <summary>
        /// Which of the node's occurrences on the spline this is, counted from the spline's start.
        /// </summary>
        public int OccurrenceIndex { get; }

        /// <summary>
        /// TRUE when no segment comes before the node: the start of an open spline.
        /// </summary>
        public bool IsFirstSplineNode { get; }

        /// <summary>
        /// TRUE when no segment comes after the node: the end of an open spline.
        /// </summary>
        public bool IsLastSplineNode { get; }

        /// <summary>
        /// The spline parameter of the node.
        /// </summary>
        public float Position { get; }
    }
}
