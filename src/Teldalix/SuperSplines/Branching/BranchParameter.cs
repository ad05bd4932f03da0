using System;
using System.Collections.Generic;
using Teldalix.SuperSplines.Branching;
using UnityEngine;
using UnityEngine.Serialization;

namespace Teldalix.SuperSplines.Branching {
    /// <summary>
    /// A Parameter provides information about a particular position on a Spline.
    /// It stores the current Spline the OrientedPoint is located at, the parameter between 0 and 1
    /// and the direction the Parameter is moving.
    /// </summary>
    [Serializable]
    public class BranchParameter {
        /// <summary>
        /// Kept as an alias of SplineParameter, so reading or writing it goes through the direction
        /// transform.
        /// </summary>
        [Obsolete("Use Parameter instead.")]
        public float parameter {
            get { return SplineParameter; }
            set { SplineParameter = value; }
        }
        
        /// <summary>
        /// FormerlySerializedAs keeps values saved under the old lowercase field name when assets
        /// are loaded.
        /// </summary>
        [FormerlySerializedAs("spline")]
        public Spline Spline;

        [FormerlySerializedAs("direction")]
        public BranchDirection Direction;

        /// <summary>
        /// Raw value in the direction of travel; for a backwards parameter 0 is the spline's end,
        /// so 0.25 here is spline position 0.75.
        /// </summary>
        public float Parameter;

        public BranchParameter() {
        }

        public BranchParameter(Spline spline) {
            Spline = spline;
        }

        /// <summary>
        /// Copies the spline, raw parameter, direction and previous spline; the private buffers
        /// stay separate per instance.
        /// </summary>
        public BranchParameter(BranchParameter bParam) {
            Spline = bParam.Spline;
            Parameter = bParam.Parameter;
            Direction = bParam.Direction;
            PreviousSpline = bParam.PreviousSpline;
        }
        
        /// <summary>
        /// The position on the assigned Spline. 
        /// When the Parameter is backwards the parameter is inverted!
        /// </summary>
        public float SplineParameter {
            // The transform is its own inverse (1 - (1 - p) = p), so the getter and setter share
            // it.
            get { return TransformParameter(Parameter); }
            set { Parameter = TransformParameter(value); }
        }
        
        /// <summary>
        /// The spline this parameter moved 
        /// </summary>
        public Spline PreviousSpline { get; private set; }

        /// <summary>
        /// TRUE when the parameter processes from start (0-1)
        /// </summary>
        public bool IsForward {
            get { return Direction == BranchDirection.Forwards; }
        }

        /// <summary>
        /// TRUE when the parameter processes from end (1-0)
        /// </summary>
        public bool IsBackward {
            get { return Direction == BranchDirection.Backwards; }
        }

        /// <summary>
        /// Returns all reachable splines from the current. Note: This property allocates memory.
        /// Do NOT call this from a script executed more than once per frame or place this in some OnUpdate()
        /// method.
        /// </summary>
        public List<Spline> ReachableSplines {
            get {
                // The shared set is cleared first because GetReachableSplines skips any spline
                // already in it and would otherwise stop early.
                _reachableSplines.Clear();
                GetReachableSplines(Spline, _reachableSplines);
                // A new list is returned so callers cannot change the cached set through the
                // result.
                return new List<Spline>(_reachableSplines);
            }
        }

        /// <summary>
        /// Returns -1 when IsBackwards returns TRUE, otherwise 1.
        /// </summary>
        private float DirectionSign {
            get { return IsForward ? 1f : -1f; }
        }


        /// <summary>
        /// Returns the current position
        /// </summary>
        /// <returns></returns>
        public Vector3 GetPosition() {
            return Spline ? Spline.GetPosition(SplineParameter) : Vector3.zero;
        }

        /// <summary>
        /// Returns the current orientation at the given Parameter.
        /// </summary>
        /// <returns></returns>
        public Quaternion GetOrientation() {
            return Spline ? Spline.GetOrientation(SplineParameter) : Quaternion.identity;
        }

        /// <summary>
        /// Returns the tangent at the current position. The tangent is not flipped when moving
        /// backwards; use GetOrientedTangent for the flipped tangent.
        /// </summary>
        /// <returns>The tangent vector</returns>
        public Vector3 GetTangent() {
            return Spline ? Spline.GetTangent(SplineParameter) : Vector3.forward;
        }

        /// <summary>
        /// Returns the oriented tangent at the current position. When iterating the spline backwards the tangent is flipped. (multiplied by -1)
        /// The original tangent can be obtained by calling Spline.GetTangent with the Parameter parameter.
        /// </summary>
        /// <returns>The (oriented) tangent vector</returns>
        public Vector3 GetOrientedTangent() {
            return GetTangent() * DirectionSign;
        }

        /// <summary>
        /// The custom value of the assigned spline at the current Parameter /position on the spline.
        /// </summary>
        /// <returns></returns>
        public float GetCustomValue() {
            return Spline ? Spline.GetCustomValue(SplineParameter) : 0f;
        }

        /// <summary>
        /// Returns the normal for the current position and orientation.
        /// </summary>
        /// <returns></returns>
        public Vector3 GetNormal() {
            return Spline ? Spline.GetNormal(SplineParameter) : Vector3.up;
        }


        /// <summary>
        /// Moves the parameter along the spline by the given world distance. The parameter will automatically
        /// switch the spline when it hits a spline node and update all properties(when branching).
        /// </summary>
        /// <param name="distanceOffset">The distance offset in meters.</param>
        /// <param name="controller">A delegate method that controls the movement when 3+ possible branches are reachable</param>
        public void Advance(float distanceOffset, BranchSelector controller) {
            // Offsets below 0.0001 are ignored, which also ends the recursive carry-over once the
            // remainder is tiny.
            if (Mathf.Abs(distanceOffset) < 0.0001f) return;
            if (Spline == null) {
                Debug.LogWarning("BranchParameter doesnt specifiy a spline.");
                return;
            }
            // Advance and AdvanceInternal call each other once per node crossed, so more than 50
            // crossings in one call give up with a warning instead of recursing without end.
            if (++_recursionCounter > 50) {
                Debug.LogWarning("BranchingSpline.Advance: Too much recursion.");
                _recursionCounter = 0;
                return;
            }
            // Clamping first keeps a position pushed outside [0, 1] from being read as lying in
            // another segment.
            SplineParameter = Mathf.Clamp01(SplineParameter);
            AdvanceInternal(distanceOffset, controller);
            // Reset only after the whole chain has unwound, so the count covers every nested call.
            _recursionCounter = 0;
        }
        
        private void AdvanceInternal(float distanceOffset, BranchSelector controller) {
            // World distance becomes parameter units; for example 5 m on a 20 m spline is 0.25,
            // negated when moving backwards because SplineParameter runs the other way.
            var param = distanceOffset / Spline.Length * DirectionSign;
            var paramBefore = SplineParameter;
            var nextParameter = SplineParameter + param;
            SplineParameter = nextParameter;
            
            // The segment is taken at the old position so the test below catches the step leaving
            // it.
            var segment = Spline.GetSplineSegment(paramBefore, false);
            if (segment.IsParameterInRange(nextParameter)) {
                return;
            }

            var node = nextParameter < segment.StartParameter ? segment.StartNode : segment.EndNode;
            var nodeParameters = nextParameter < segment.StartParameter ? segment.StartNodeParameters : segment.EndNodeParameters;

            // Clamp to the node being crossed; the overshoot kept below is what is carried on to
            // the next spline.
            SplineParameter = nextParameter < segment.StartParameter ? segment.StartParameter : segment.EndParameter;
            // For example overshooting by 0.1 on a 20 m spline keeps 2 m to carry on.
            var distanceMargin = Mathf.Abs(nextParameter - SplineParameter) * Spline.Length;

            
            GetSplineChoices(node, nodeParameters, GetDirection(distanceOffset));
            var switched = SwitchSpline(controller);

            // Add a small bias in the move direction to account for floating point errors
            SplineParameter += Mathf.Sign(distanceOffset) * segment.NormalizedLength / 100f * DirectionSign;
            // Only closed splines wrap past 0 or 1; open ones stay clamped at their ends.
            SplineParameter = !Spline.IsClosed ? Mathf.Clamp01(SplineParameter) : Mathf.Repeat(SplineParameter, 1f);

            // Apply remaining offset to next Spline if we switched
            if (!switched) {
                return;
            }
            // The remainder keeps the sign of the original offset and is applied to the new spline
            // and direction.
            Advance(Mathf.Sign(distanceOffset) * distanceMargin, controller);
        }
        

        /// <summary>
        /// Returns false when the node offers no branch, leaving the parameter stopped at the node.
        /// The selector is only asked when there is more than one choice.
        /// </summary>
        private bool SwitchSpline(BranchSelector controller) {
            if (_branchChoiceBuffer.Count == 0) {
                return false;
            }
            
            var branch = _branchChoiceBuffer[0];
            if (_branchChoiceBuffer.Count > 1) {
                branch = controller.Invoke(this, _branchChoiceBuffer);
            }

            PreviousSpline = Spline;
            Spline = branch.Spline;
            Direction = branch.Direction;
            // Branch.Parameters.Position is written through SplineParameter, so it counts as a
            // spline position and is converted for the new direction.
            SplineParameter = branch.Parameters.Position;
            return true;
        }

        /// <summary>
        /// Fills the buffer with every way out of the node: each occurrence of each spline that
        /// holds it.
        /// </summary>
        private void GetSplineChoices(SplineNode node, NodeParameters nodeParameters, BranchDirection moveDirection) {
            _branchChoiceBuffer.Clear();
            
            foreach (var spline in node.HostSplines) {
                for (int o = 0; o < node.GetOccurrenceCount(spline); o++)
                {
                    var occurrence = node[spline, o];
                    // This is the exact spline and occurrence just reached; carrying on along it
                    // keeps the current direction.
                    var isMatchingSpline = spline == nodeParameters.Spline && o == nodeParameters.OccurrenceIndex;
                    var hasPreviousSegment = !occurrence.IsFirstSplineNode;
                    var hasNextSegment = !occurrence.IsLastSplineNode;

                    if (isMatchingSpline)
                    {
                        // Going straight on needs segments on both sides of the node, unless the
                        // spline is closed and wraps around.
                        if (hasNextSegment && hasPreviousSegment || spline.IsClosed) {
                            _branchChoiceBuffer.Add(new Branch(occurrence, Direction));
                        }
                        continue;
                    }
                    
                    // A node that is not a spline's first node has a segment before it, so leaving
                    // along that spline means moving against the direction of travel.
                    if (hasPreviousSegment) {
                        _branchChoiceBuffer.Add(new Branch(occurrence, InvertDirection(moveDirection)));
                    }

                    // A node that is not the last node has a segment after it, so the spline can
                    // be followed in the direction of travel.
                    if (hasNextSegment) {
                        _branchChoiceBuffer.Add(new Branch(occurrence, moveDirection));
                    }
                }
            }
        }

        /// <summary>
        /// Returns all splines that are reachable from the given spline. Note: This method allocates memory.
        /// </summary>
        /// <param name="startSpline"></param>
        /// <returns></returns>
        public static HashSet<Spline> GetReachableSplines(Spline startSpline) {
            var reachable = new HashSet<Spline>();
            GetReachableSplines(startSpline, reachable);
            return reachable;
        }


        private readonly HashSet<Spline> _reachableSplines = new HashSet<Spline>();
        private readonly List<Branch> _branchChoiceBuffer = new List<Branch>();
        private int _recursionCounter;
        
        /// <summary>
        /// Recursively determines all reachable splines from the given spline.
        /// </summary>
        /// <param name="startSpline">The spline to start the search from.</param>
        /// <param name="reachable">A HashSet containing all reachable splines.</param>
        public static void GetReachableSplines(Spline startSpline, HashSet<Spline> reachable) {
            // A spline already in the set ends the branch of the search, which stops cycles
            // between connected splines from recursing forever.
            if (!startSpline || !reachable.Add(startSpline)) return;
            
            for (int i = 0; i < startSpline.InternalNodeCount; i++) {
                var node = startSpline.GetNode(i);
                foreach (var spline in node.HostSplines) {
                    GetReachableSplines(spline, reachable);
                }
            }
        }

        private float TransformParameter(float p) {
            return IsForward ? p : 1 - p;
        }

        

        private static BranchDirection GetDirection(float input) {
            return input < 0f ? BranchDirection.Backwards : BranchDirection.Forwards;
        }

        private static BranchDirection InvertDirection(BranchDirection direction) {
            return direction == BranchDirection.Forwards ? BranchDirection.Backwards : BranchDirection.Forwards;
        }
    }
}
