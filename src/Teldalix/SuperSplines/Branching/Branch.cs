using System.Collections.Generic;

namespace Teldalix.SuperSplines.Branching {
    public enum BranchDirection {
        Forwards,
        Backwards
    }

    /// <summary>
    /// Picks the branch to follow when a BranchParameter reaches a node with more than one way on.
    /// </summary>
    public delegate Branch BranchSelector(BranchParameter parameter, List<Branch> branches);

    /// <summary>
    /// A way out of a node: the spline occurrence to follow and the direction to take on it.
    /// </summary>
    public class Branch {
        public Branch(NodeParameters parameters, BranchDirection direction) {
            Parameters = parameters;
            Direction = direction;
        }

        public NodeParameters Parameters { get; }

        public BranchDirection Direction { get; }

        public Spline Spline {
            get { return Parameters.Spline; }
        }
    }
}
