/*
 * Keeps obsolete entry points compiling: an empty subclass of BranchParameter, and a MonoBehaviour
 * whose methods forward straight to the matching BranchParameter method without adding any state
 * or logic of their own.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Teldalix.SuperSplines.Branching {
    [Obsolete("Use BranchParameter instead.")]
    [Serializable]
    public class BranchingSplineParameter : BranchParameter { }

    /// <summary>
    /// An empty AddComponentMenu name hides this component from Unity's Add Component menu, so
    /// scenes that already hold it keep it, but it cannot be picked there for new objects.
    /// </summary>
    [Obsolete("The BranchingSpline System has been redesigned. The branching functionality is available through the BranchParameter class. Please refer to the documentation for more information.")]
    [AddComponentMenu("")]
    public class BranchingSpline : MonoBehaviour {
        [Obsolete("Use Splines instead.")] 
        public List<Spline> splines { get; set; }
        
        [Obsolete("Use BranchParameter.Advance instead.")]
        public void Advance(BranchParameter bParam, float distanceOffset, BranchSelector controller) {
            bParam.Advance(distanceOffset, controller);
        }

        [Obsolete("Use BranchParameter.GetPosition instead.")]
        public Vector3 GetPosition(BranchParameter bParam) { return bParam.GetPosition(); }

        [Obsolete("Use BranchParameter.GetOrientation instead.")]
        public Quaternion GetOrientation(BranchParameter bParam) { return bParam.GetOrientation(); }

        [Obsolete("Use BranchParameter.GetTangent instead.")]
        public Vector3 GetTangent(BranchParameter bParam) { return bParam.GetTangent(); }

        [Obsolete("Use BranchParameter.GetCustomValue instead.")]
        public float GetCustomValue(BranchParameter bParam) { return bParam.GetCustomValue(); }

        [Obsolete("Use BranchParameter.GetNormal instead.")]
        public Vector3 GetNormal(BranchParameter bParam) { return bParam.GetNormal(); }
    }
}
