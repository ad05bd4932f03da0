/*
 * Level-wide checkpoint state. Each Checkpoint registers itself here from its Start, and this
 * class keeps the reset position and direction handed out by the Retrieve methods. Awake first
 * pushes type and start-direction settings from checkpointsConfig onto the listed checkpoints.
 * Registering a Start checkpoint seeds the reset point, and each later trigger entry overwrites
 * it. Gates also count their first Checkpoint crossings here and switch a scaled-time timer on and
 * off.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MIVATOR
{
    /// <summary>
    /// Level logic for checkpoints
    /// </summary>
    public class Checkpoints : UnitySingleton<Checkpoints>
    {
        
        Checkpoints() { }

        protected override void Init()
        {
            Persist = false;
        }


        /// <summary>
        /// Kept in registration order; the first-match searches below depend on that order.
        /// </summary>
        private List<Checkpoint> activeCheckpoints = new List<Checkpoint>();

        
        [Serializable]
        public class CheckpointsConfig
        {
            public Checkpoint checkpoint;
            public bool DefaultStartDirection;
            public CheckpointTypes CheckpointType;
            
        }

        public List<CheckpointsConfig> checkpointsConfig;

        public enum CheckpointTypes
        {
            Start,
            Entry,
            Checkpoint,
            Finish,
            ReverseStart,
            None
        }


        


        float _timer;
        private bool _enableTimer = false;
        private float _postCrashResetTimer;


        int checkpointCrossingCount;

        Vector3 resetPosition;
        Vector3 resetDirection = Vector3.zero;
        private float startDirection;

        void Awake()
        {
            checkpointCrossingCount = 0; 
            _timer = 0;
            _enableTimer = false;
            _postCrashResetTimer = 0;

            // Each config entry needs a non-null checkpoint. The overwrite happens here so that
            // the values are in place before the checkpoints' own Start methods run.
            for (int i = 0; i < checkpointsConfig.Count; i++)
            {
                var cc = checkpointsConfig[i];
                cc.checkpoint.DefaultStartDirection = cc.DefaultStartDirection;
                cc.checkpoint.CheckpointType = cc.CheckpointType;
            }
        }

        /// <summary>
        /// Returns the reset position of the first registered checkpoint of that type, or
        /// Vector3.zero when none exists. The zero cannot be told apart from a checkpoint that
        /// really sits at the origin.
        /// </summary>
        public Vector3 GetCheckpointPositionOfType(CheckpointTypes checkpointType)
        {
            foreach (var p in this.activeCheckpoints)
            {
                if (p.CheckpointType == checkpointType)
                {
                    return p.resetPosition.transform.position;
                }
            }
            return Vector3.zero;
        }
        
        public Vector3 RetrieveResetPosition()
        {
            return resetPosition;
        }

        public Vector3 RetrieveReverseStartPosition()
        {
            return GetCheckpointPositionOfType(CheckpointTypes.ReverseStart);
        }
        
        
        /// <summary>
        /// Returns (0,0,0) if any Start checkpoint has DefaultStartDirection false; otherwise,
        /// including when no Start is registered, it returns (0,180,0). For example, a Start with
        /// the default direction faces (0,0,0), so the reverse is (0,180,0).
        /// </summary>
        public Vector3 RetrieveReverseStartDirection()
        {
            foreach (var p in this.activeCheckpoints)
            {
                if (p.CheckpointType == CheckpointTypes.Start)
                {
                    if (!p.DefaultStartDirection) // start direction
                    {
                        return Vector3.zero;
                    }
                }
            }

            return new Vector3(0, 180, 0);
        }


        
        public Vector3 RetrieveResetDirection()
        {
            return resetDirection;
        }

        /// <summary>
        /// If GameplayPhysics has no instance, only the position changes and the previous direction
        /// is kept.
        /// </summary>
        public void StoreResetTransforms(Vector3 p)
        {
            resetPosition = p;
            
            if (UnitySingleton<GameplayPhysics>.Instance != null)
            {
                resetDirection = UnitySingleton<GameplayPhysics>.Instance.getPathRotationOffset();
            }
        }

        public void CountCheckpointCrossing()
        {
            this.checkpointCrossingCount += 1;
        }

        /// <summary>
        /// Registering a Start checkpoint seeds the reset point before any gate has been crossed; a
        /// later Start registration replaces it.
        /// </summary>
        public void RegisterCheckpoint(Checkpoint c)
        {
            activeCheckpoints.Add(c);
            if (c.GetCheckpointType() == CheckpointTypes.Start)
            {
                resetPosition = c.GetPosition();
                resetDirection = c.GetStartDirection();
            }
        }

        public void enableTimer(bool state)
        {
            _enableTimer = state;
        }

        public float timer()
        {
            return _timer;
        }

        void Start()
        {
            // No null check here, so a StoryManager instance is required when this Start runs.
            UnitySingleton<StoryManager>.Instance.gameplayLoad(); // SPRT Hook #1
        }


        /// <summary>
        /// Uses scaled deltaTime, so the timer does not advance while timeScale is 0. Only Awake
        /// resets it to zero.
        /// </summary>
        void Update()
        {
            if (_enableTimer)
            {
                _timer += Time.deltaTime;
            }
        }
        
        
        /// <summary>
        /// Swaps Entry and Finish in place and leaves Start, ReverseStart and Checkpoint gates
        /// unchanged. A gate's hasBeenCrossed flag is not cleared, so a gate already crossed skips
        /// its first-crossing actions under its new type.
        /// </summary>
        public void ReverseCheckpoints()
        {
            foreach (var p in this.activeCheckpoints)
            {
                if (p.CheckpointType == CheckpointTypes.Entry)
                {
                    p.CheckpointType = CheckpointTypes.Finish;
                }
                else if (p.CheckpointType == CheckpointTypes.Finish)
                {
                    p.CheckpointType = CheckpointTypes.Entry;
                }
            }
        }
    }
}
