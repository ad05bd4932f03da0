using System.Collections.Generic;
using UnityEngine;

namespace MIVATOR
{
    /// <summary>
    /// The pivots of a customization part that the rig's matching pivots snap to.
    /// </summary>
    public class PivotRef : MonoBehaviour
    {
        [System.Serializable]
        public class Pivot
        {
            public GameObject pivot;
        }

        [System.Serializable]
        public class MatchPivots
        {
            public List<GameObject> pivots = new List<GameObject>();
        }

        public List<Pivot> pivots = new List<Pivot>();
    }
}
