/*
 * Copies a pose once, at Start. For each pair, it copies local rotation and position from every
 * source descendant to the target transform at the same index in GetComponentsInChildren order.
 * Index 0, the root itself, is skipped, so the roots keep their own placement. The target needs at
 * least as many transforms as the source.
 */
using UnityEngine;


namespace MIVATOR {
public class IKMatchPose: MonoBehaviour {
    
    [System.Serializable]
    public class MatchPair {
        public GameObject SourceRoot;
        public GameObject TargetRoot; 

        Transform [] sourceChildren;
        Transform [] targetChildren; 


        public void Update () {
            /// dangerous, worried about order of transforms... 
            sourceChildren = this.SourceRoot.GetComponentsInChildren<Transform>();
            targetChildren = this.TargetRoot.GetComponentsInChildren<Transform>();

            for (int i = 1; i < sourceChildren.Length; i++) {
                targetChildren[i].localRotation = sourceChildren[i].localRotation ;
                targetChildren[i].localPosition = sourceChildren[i].localPosition;
            }

 
        }
    }

    public MatchPair [] matchPairs;  


    // Use this for initialization
    void Start () {
        foreach(var pair in matchPairs){
            pair.Update();
        }   

    }
}
}
