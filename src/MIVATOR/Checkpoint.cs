/*
 * A trigger gate placed along a course. On Start it registers with the Checkpoints singleton, sets
 * up its visuals and collider according to its type, and subscribes to the story manager's
 * click-to-play event. When any collider enters its trigger, it stores its reset point with
 * Checkpoints and then acts by type, with most effects limited to the first crossing through
 * hasBeenCrossed. Checkpoints.Awake may overwrite its type and start direction from the level
 * configuration before this Start reads them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MIVATOR
{
    /// <summary>
    /// Physical Game Logic for a checkpoint
    /// </summary>
    [RequireComponent(typeof(BoxCollider))]
    [RequireComponent(typeof(Animator))]
    public class Checkpoint : MonoBehaviour
    {

        public Checkpoints.CheckpointTypes CheckpointType;

        public bool DefaultStartDirection;

        public bool bonusGate;

        public Animator animator;
        
        public GameObject resetPosition;
        
        public GameObject extremeEntrance;

        public GameObject displayGeo;
        
        public List<ParticleSystem> particles;
        
        public GameObject poleDefault;
        
        public GameObject poleRed;
        
        /// <summary>
        /// Set on every trigger entry of any type; only Awake clears it.
        /// </summary>
        bool hasBeenCrossed;

        void Awake()
        {
            hasBeenCrossed = false; 
        }

        void Start()
        {

            // Child animators that are not yet initialised are rebound before any of them is
            // driven.
            var animators = this.GetComponentsInChildren<Animator>();
            foreach(var anim in animators)
            {
                if (!anim.isInitialized)
                {
                    anim.Rebind();
                }
            }

            UnitySingleton<Checkpoints>.Instance.RegisterCheckpoint(this);

            // Start-type gates keep their collider but hide their display geometry.
            if (CheckpointType == Checkpoints.CheckpointTypes.Start ||
                CheckpointType == Checkpoints.CheckpointTypes.ReverseStart)
            {
                displayGeo.SetActive(false);
            }

            
            
            
            // Gates of type Checkpoint, Finish or Entry get a box height of 200 with x and z
            // unchanged. The center stays where it is, so the box reaches 100 above and 100 below
            // it.
            var boxcollider = GetComponent<BoxCollider>();
            if (CheckpointType == Checkpoints.CheckpointTypes.Checkpoint ||
                CheckpointType == Checkpoints.CheckpointTypes.Finish || 
                CheckpointType == Checkpoints.CheckpointTypes.Entry)
            {
                var boxsize = boxcollider.size; 
                boxsize.y = 200;
                boxcollider.size = boxsize;
            }

            if (bonusGate)
            {
                poleDefault.SetActive(false);
            }
            else
            {
                poleRed.SetActive(false);
            }
            
            extremeEntrance.SetActive(false);

            // Paired with the unsubscribe in OnDisable.
            UnitySingleton<StoryManager>.Instance.onClickToPlay += this.SetChallengeBasedDisplay;
            
        }

        public void OnDisable()
        {
            // Unsubscribing is skipped when the singleton reports null.
            if (UnitySingleton<StoryManager>.Instance != null)
            {
                UnitySingleton<StoryManager>.Instance.onClickToPlay -= this.SetChallengeBasedDisplay;

            }
        }
        
        /// <summary>
        /// Only ever turns the extreme entrance on; nothing in this class turns it off again.
        /// </summary>
        public void SetChallengeBasedDisplay()
        {
            if (UnitySingleton<StoryManager>.Instance.getActiveChallenge().challengeType == StoryManagerCoreClasses.ChallengeTypes.Xtreme)
            {
                extremeEntrance.SetActive(true);
            }
        }
        
        /// <summary>
        /// Fires for any collider entering, with no filtering by tag or layer. Every gate type,
        /// Start included, overwrites the stored reset position.
        /// </summary>
        void OnTriggerEnter(Collider other)
        {
            UnitySingleton<Checkpoints>.Instance.StoreResetTransforms(GetPosition());
            if (CheckpointType == Checkpoints.CheckpointTypes.Start)
            { 
                if(UnitySingleton<PathComponent>.Instance != null)
                    UnitySingleton<PathComponent>.Instance.SetParameterRanges();
            }

            if (CheckpointType == Checkpoints.CheckpointTypes.Entry)
            {
                // Runs on every Entry crossing, not just the first, so re-entering switches a
                // stopped timer back on.
                UnitySingleton<Checkpoints>.Instance.enableTimer(true); // start timer

                
                if (!hasBeenCrossed && UnitySingleton<StoryManager>.Instance)
                {
                    UnitySingleton<StoryManager>.Instance.gameplayStart();
                }
                
            }


            if (CheckpointType == Checkpoints.CheckpointTypes.Checkpoint)
            {
                if (!hasBeenCrossed)
                {
                    UnitySingleton<Checkpoints>.Instance.CountCheckpointCrossing();
                    

                    if (UnitySingleton<StoryManager>.Instance)
                        UnitySingleton<StoryManager>.Instance.gameplayCheckpoint();
                    
                }
            }


            if (CheckpointType == Checkpoints.CheckpointTypes.Finish)
            {
                if (!hasBeenCrossed)
                {                    
                    // Only the first Finish crossing stops the timer, calls gameplayEnd and plays
                    // the particles.
                    UnitySingleton<Checkpoints>.Instance.enableTimer(false); 

                    Debug.Log("Finish, " + (UnitySingleton<StoryManager>.Instance != null));
                    if (UnitySingleton<StoryManager>.Instance != null)
                    {
                        UnitySingleton<StoryManager>.Instance.gameplayEnd();
                    }

                    for(int i = 0; i < particles.Count; i++)
                        particles[i].Play();
                }


 
            }
            
            

            if(animator.isActiveAndEnabled)
                animator.SetBool("isCrossed", true);

            
            hasBeenCrossed = true;
        }


        

        

        public Checkpoints.CheckpointTypes GetCheckpointType()
        {
            return CheckpointType;
        }

        public Vector3 GetPosition()
        {
            return resetPosition.transform.position;
        }

        /// <summary>
        /// DefaultStartDirection true gives (0,0,0) and false gives (0,180,0).
        /// RetrieveReverseStartDirection in Checkpoints returns the opposite pair.
        /// </summary>
        public Vector3 GetStartDirection()
        {
            if (DefaultStartDirection)
            {
                return new Vector3(0, 0, 0);
            }
            else
            {
                return new Vector3(0, 180, 0);
            }
        }
       
    }
}
