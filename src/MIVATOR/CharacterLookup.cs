/*
 * Holds scene references to a rider-and-bike character's gameplay, ragdoll and animation rigs, and
 * acts as the shared lookup that other components query for those objects, for jump, crash and
 * position flags, and for physics tuning groups. On Start it reads the user's physics preferences
 * and passes one blend value into each tuning group, which forwards it to every blended value in
 * that group. Component lookups by GameObject, Transform or description are filled into
 * dictionaries on the first request and answered from them afterwards. Each fixed step compares
 * the crash flag with its previous value to toggle renderers, and each frame a camera raycast
 * drives an x-ray opacity on the registered materials.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using static MIVATOR.StoryManagerCoreClasses;
using UnityEngine.Serialization;


namespace MIVATOR
{
    public class CharacterLookup : UnitySingleton<CharacterLookup>
    {
        public Riders who;
        public enum CharacterStates
        {
            Playable,
            NonPlayable 
        }
        public enum GameplayStates
        {
            NotGameplay,
            Gameplay 
        }
        
        /// <summary>
        /// Awake sets this to NotGameplay, and nothing else in this class writes it afterwards.
        /// </summary>
        public GameplayStates GameplayState;
        public enum ChocolateFootList
        {
            Right,
            Left
        }
        
        
        public enum JumpFromStateList
        {
            Front,
            Rear,
            Both,
            None
        }
        
        #region variables
        /// <summary>
        /// Starts as NonPlayable and changes only through SetState.
        /// </summary>
        CharacterStates characterState = CharacterStates.NonPlayable;
        
        [HideInInspector]
        public bool isSpinning;
        
        /////////////////  Locatation Field Meshes and rigidbody containers //////////////////////

        public GameObject GamePlayRigGroup;
        public GameObject RagDollRigGroup;
        
        public GameObject LeanCenter;
        public GameObject PathCenter;
        
        public GameObject RearWheel;
        public GameObject FrontWheel;
        
        public GameObject BashGuard;
        public GameObject CounterWeight;
        
        public GameObject COGReference;

        public GameObject PhysicsTorso;
        public GameObject PhysicsTorsoAnim;
        public GameObject Root;
        
        public GameObject RagdollRootRider;
        public GameObject RagdollRootBike;

        public GameObject AnimBody;
        public GameObject AnimRiderSideLean;
        public GameObject AnimBikeSideLean;
        public GameObject AnimForks;
        public GameObject AnimCranks;
        public GameObject AnimLeftArmBendGoal;
        public GameObject AnimRightArmBendGoal;
        public GameObject AnimRearWheelGeo;
        public GameObject AnimFrontWheelGeo;
        public GameObject AnimTorso;

        public GameObject RagDollAnimLeftCalf;
        public GameObject RagDollAnimRightCalf;
        public GameObject RagDollAnimLeftForearm;
        public GameObject RagDollAnimRightForearm;

        public GameObject AnimNeck;
        
        /// <summary>
        /// Both lookup curves default to two keys, at 0 and 360, each with value 0, so sampling
        /// anywhere in that span returns 0 until the curves are edited.
        /// </summary>
        [System.Serializable]
        public class AnimData
        {
            public Vector3 bodyPositionNeutral;
            public Vector3 bodyRotationNeutral;
            public AnimationCurve bodyPositionLookup = new AnimationCurve(new Keyframe(0, 0), new Keyframe(360, 0));
            public AnimationCurve bodyRotationLookup = new AnimationCurve(new Keyframe(0, 0), new Keyframe(360, 0));

            public Vector3 neckPositionOffset;
            public Vector3 neckRotationOffset;

            public Vector3 bendGoalLeftOffset;
            public Vector3 bendGoalRightOffset;

            public Vector3 spineShapeOffset;
            public Vector3 spineShapeMultiplier;
            public Vector3 pedalBobOffset;

        }
        public AnimData Anim;
        /// <summary>
        /// Start calls setBlend once on each of these five groups, using the matching field of the
        /// saved physics preferences.
        /// </summary>
        [System.Serializable]
        public class PhysData
        {
            [Header("Physics Groups")]
            public StopData Stop;
            public GoData Go;
            public LeanData Lean;
            public SpinData Spin;
            public JumpData Jump;
        }

        public PhysData Phys;
        
        [System.Serializable]
        public class StopData
        {
            public float blend;
            public BlendedValues.BlendFloat BrakeCoefficient;
            public BlendedValues.BlendFloat PinchThreshold;
            public BlendedValues.DitherBlendFloat DitheredLockBraking;

            /// <summary>
            /// blend keeps the last value passed in. The same value goes to every blended member,
            /// so all values in the group move together; the Go, Lean, Spin and Jump groups follow
            /// the same pattern.
            /// </summary>
            public void setBlend(float b)
            {
                this.blend             = b;
                this.BrakeCoefficient.setBlend(b);
                this.PinchThreshold.setBlend(b);
                this.DitheredLockBraking.setBlend(b);
            }
            
        }
        
        [System.Serializable]
        public class GoData
        {
            public float blend;
            public BlendedValues.BlendFloat TopSpeed;
            public BlendedValues.BlendFloat Force; 
            public BlendedValues.BlendFloat InitialForceMultiplier; 
            public BlendedValues.BlendFloat AccelTime;
            public void setBlend(float b)
            {
                this.blend                     = b;
                this.TopSpeed.setBlend(b);
                this.Force.setBlend(b); 
                this.InitialForceMultiplier.setBlend(b); 
                this.AccelTime.setBlend(b);
            }
        }
        
        [System.Serializable]
        public class LeanData
        {
            public float blend;
            public BlendedValues.BlendFloat LeanGround;
            public BlendedValues.BlendFloat LeanAir;
            public BlendedValues.BlendFloat MaxAngularVelGround;
            public BlendedValues.BlendFloat MaxAngularVelAir;
            public void setBlend(float b)
            {
                this.blend                     = b;
                this.LeanGround.setBlend(b);
                this.LeanAir.setBlend(b);
                this.MaxAngularVelGround.setBlend(b);
                this.MaxAngularVelAir.setBlend(b);
            }
        }
        
        [System.Serializable]
        public class SpinData
        {
            public float blend;
            public BlendedValues.BlendFloat SpinFriction;
            public BlendedValues.BlendFloat SpinDuration; 
            public void setBlend(float b)
            {
                this.blend                     = b;
                this.SpinFriction.setBlend(b);
                this.SpinDuration.setBlend(b);
            }
        }

        [System.Serializable]
        public class JumpData
        {
            public float blend;
            
            public BlendedValues.BlendFloat JumpPowerRolling;
            public BlendedValues.BlendFloat JumpPowerBraking;
            public BlendedValues.BlendFloat KickerBoost;
            
            public void setBlend(float b)
            {
                this.blend                     = b;
                this.JumpPowerRolling.setBlend(b);
                this.JumpPowerBraking.setBlend(b);
                this.KickerBoost.setBlend(b);
            }
        }

        
        
        public ChocolateFootList ChocolateFoot;
        /// <summary>
        /// Left uninitialised, so until SetJumpFromState is called it holds Front, the enum's first
        /// member.
        /// </summary>
        JumpFromStateList JumpFromState;

        /// <summary>
        /// Plain storage that is read and written only through the Get/Set pairs below.
        /// </summary>
        bool jumpState;
        float jumpPower;

        Vector3 PlayerPositionBuffer;

        /// <summary>
        /// Starts at 0, which GetBikeLength treats as not yet measured.
        /// </summary>
        float BikeLength;

        /////////////////  Rigid bodies  ///////////////////////
        
        [System.Serializable]
        public class RigidBodyInfo
        {   public Rigidbody RigidbodyNode; }
        
        /// <summary>
        /// copyDataHelper reads only Description, GamplayTransform and RagdollRigidBody from each
        /// entry.
        /// </summary>
        [System.Serializable]
        public class GameplayRagdollLookup
        {
            public string Description;
            public Transform GamplayTransform;
            public Rigidbody RagdollRigidBody;
            public bool MatchVelocity;
            public bool MatchAngularVelocity;
            public bool enable;
            public bool forGhosting;
            public bool forRagdollSwap;
        }

        /// <summary>
        /// getRagDollRigidbodyFromKeyword searches these entries by Description, in list order.
        /// </summary>
        [System.Serializable]
        public class AnimPhysicsRigLookup
        {
            public string Description;
            public Transform GameplayTransform;
            public Transform RagdollTransform;
            public Rigidbody RagdollRigidBody;
        }
        
        
        
        public List<RigidBodyInfo> GameplayRigRigidbodies;
        public List<GameplayRagdollLookup> gameplayRagdollLookup;
        
        public Transform ghostAnimRoot;
        public List<AnimPhysicsRigLookup> animPhysicsRigLookup;
        
        
        /// <summary>
        /// A shared out-variable that is overwritten on every lookup, so its value only means
        /// something inside the call that just set it.
        /// </summary>
        Rigidbody RagdollRigidbodyPlaceholder;
        bool crashState;
        bool crashStatePrevious;
        

        /// <summary>
        /// Holds only descriptions that matched an entry in animPhysicsRigLookup; keys that were
        /// not found are never stored.
        /// </summary>
        Dictionary<string, Rigidbody> RagdollRigidbodyDict = new Dictionary<string, Rigidbody>();

        /////////////////  Game object lookup dictionaries  ///////////////////////
        
        Rigidbody RigidbodyPlaceholder;
        IsWheelOnGround IsWheelOnGroundPlaceholder;
        ConfigurableJoint ConfigurableJointPlaceholder;
        
        
        /// <summary>
        /// Each map stores whatever GetComponent returned on the first request for that GameObject,
        /// null included, and keeps it for the life of this object.
        /// </summary>
        Dictionary<GameObject, Rigidbody> RigidBodyDict = new Dictionary<GameObject, Rigidbody>();
        Dictionary<GameObject, IsWheelOnGround> IsWheelOnGroundDict = new Dictionary<GameObject, IsWheelOnGround>();
        Dictionary<GameObject, ConfigurableJoint> ConfigurableJointDict = new Dictionary<GameObject, ConfigurableJoint>();
        
        public List<Transform> geometryGroups;
        public List<Material> geometryMaterialGroups;

        Dictionary<GameObject, float> TimeSinceLastOnGroundStateChange = new Dictionary<GameObject, float>();
        /// <summary>
        /// Rebuilt from scratch by refreshRenderComponents.
        /// </summary>
        List<Renderer> rendererComponents = new List<Renderer>();

        #endregion variables

        #region constructors

        CharacterLookup() { }

        protected override void Init()
        {
            Persist = false;
        }

        #endregion constructors
        
        #region get/set
        public JumpFromStateList GetJumpFromState()
        {
            return JumpFromState;
        }

        public void SetJumpFromState(JumpFromStateList state)
        {
            JumpFromState = state;
        }

        public bool GetJumpState()
        {
            return jumpState;
        }
        
        public void SetJumpState(bool state)
        {
            jumpState = state;
        }

        public float GetJumpPower()
        {
            return jumpPower;
        }
        
        public void SetJumpPower(float value)
        {
            jumpPower = value;
        }

        public Vector3 GetPlayerPositionBuffer()
        {
            return PlayerPositionBuffer;
        }

        public void SetPlayerPositionBuffer(Vector3 value)
        {
            PlayerPositionBuffer = value;
        }

        /// <summary>
        /// Measured once and then cached. With wheels at (0,0,0) and (0,0,1.2), the first call
        /// stores 1.2 and later calls return 1.2 even if the wheels move. A measured distance of
        /// exactly 0 leaves the field at 0, so the next call measures again.
        /// </summary>
        public float GetBikeLength()
        {
            if (Single.IsNaN(BikeLength) || BikeLength == 0) //if uninitialized or some error arises, get dist between wheels directly
            {BikeLength = Vector3.Distance(RearWheel.transform.position, FrontWheel.transform.position);}

            return BikeLength;
        }

        /// <summary>
        /// Checks the cache first, then scans animPhysicsRigLookup in order and caches the first
        /// entry whose Description equals key under ordinal, case-sensitive comparison. A key with
        /// no match returns null and is not cached, so every later call with that key scans the
        /// whole list again.
        /// </summary>
        public Rigidbody getRagDollRigidbodyFromKeyword(string key)
        {
            RagdollRigidbodyPlaceholder = null;
            if (RagdollRigidbodyDict.TryGetValue(key, out RagdollRigidbodyPlaceholder))
            {
                return RagdollRigidbodyPlaceholder;
            }

            for (int i = 0; i < animPhysicsRigLookup.Count; i++)
            {
                AnimPhysicsRigLookup node = animPhysicsRigLookup[i];
                
                if (node.Description == key)
                {
                    // Add cannot hit a duplicate key here, because TryGetValue has just failed for
                    // this key.
                    RagdollRigidbodyDict.Add(key, node.RagdollRigidBody);
                    return RagdollRigidbodyDict[key];
                }
            }    
            
            return null;
        } 
        
        
        public bool GetCrashState()
        {
            return crashState;
        } 
        
        public bool GetCrashStatePrevious()
        {
            return crashStatePrevious;
        }
        
        public void SetCrashState(bool state)
        {
            crashState = state;
        }
        
        /// <summary>
        /// Fills the cache lazily: the first call stores GetComponent's result, null included, and
        /// later calls return that stored value without looking again. A joint added to the object
        /// after the first call is therefore not returned. A null key throws from the dictionary.
        /// </summary>
        public ConfigurableJoint GetConfigurableJoint(GameObject key)
        {
            ConfigurableJointPlaceholder = null;
            if (ConfigurableJointDict.TryGetValue(key, out ConfigurableJointPlaceholder))
            {
                return ConfigurableJointPlaceholder;
            }

            ConfigurableJointDict.Add(key, key.GetComponent<ConfigurableJoint>());
            return ConfigurableJointDict[key];
        } 
        
      
        
        /// <summary>
        /// Shares RigidBodyDict with the GameObject overload, so a transform and its gameObject
        /// resolve to the same cached entry.
        /// </summary>
        public Rigidbody GetRigidBody(Transform t)
        {
            GameObject key = t.gameObject;
            
            RigidbodyPlaceholder = null;
            if (RigidBodyDict.TryGetValue(key, out RigidbodyPlaceholder))
            {
                return RigidbodyPlaceholder;
            }

            RigidBodyDict.Add(key, key.GetComponent<Rigidbody>());
            return RigidBodyDict[key];
        }
        
        public Rigidbody GetRigidBody(GameObject key)
        {
            RigidbodyPlaceholder = null;
            if (RigidBodyDict.TryGetValue(key, out RigidbodyPlaceholder))
            {
                return RigidbodyPlaceholder;
            }

            RigidBodyDict.Add(key, key.GetComponent<Rigidbody>());
            return RigidBodyDict[key];
        }

        /// <summary>
        /// Follows the same lazy caching as GetConfigurableJoint, so a missing component is cached
        /// as null.
        /// </summary>
        public IsWheelOnGround GetIsWheelOnGround(GameObject key)
        {
            IsWheelOnGroundPlaceholder = null;
            if (IsWheelOnGroundDict.TryGetValue(key, out IsWheelOnGroundPlaceholder))
            {
                return IsWheelOnGroundPlaceholder;
            }
            
            IsWheelOnGroundDict.Add(key, key.GetComponent<IsWheelOnGround>());
            return IsWheelOnGroundDict[key];
        }


        /// <summary>
        /// Goes through the cache. If the object has no IsWheelOnGround, the cached null makes the
        /// Reset call throw NullReferenceException.
        /// </summary>
        public void ResetIsWheelOnGround(GameObject key)
        {
            IsWheelOnGroundPlaceholder = GetIsWheelOnGround(key);
            IsWheelOnGroundPlaceholder.Reset();
        }

        public CharacterStates GetState()
        {
            return characterState;
        }

        public void SetState(CharacterStates value)
        {
            characterState = value;
        }

        /// <summary>
        /// Rescans the geometry groups first, so renderers created under them since the last call
        /// are also switched on or off.
        /// </summary>
        public void setGeometryDisplay(bool state)
        {
            refreshRenderComponents();
            
            for (int i = 0; i < rendererComponents.Count; i++)
            {
                rendererComponents[i].enabled = state;
            }
        }
        #endregion get/set

        public void Awake()
        {
            GameplayState = GameplayStates.NotGameplay;
        }
        /// <summary>
        /// Runs once per load after Awake. Preference changes made later are not applied by this
        /// method.
        /// </summary>
        public void Start()
        {
            PhysicsPrefs.PhysicsPrefsData prefs = UserPrefs.GetPhysicsPrefsData("PhysicsPrefs");

            this.Phys.Stop.setBlend(prefs.stop);
            this.Phys.Go.setBlend(prefs.go);
            this.Phys.Lean.setBlend(prefs.lean);
            this.Phys.Spin.setBlend(prefs.spin);
            this.Phys.Jump.setBlend(prefs.jump); 

            refreshRenderComponents();
        }

        /// <summary>
        /// Union removes duplicates, so a renderer under a group nested inside another listed group
        /// appears once. GetComponentsInChildren includes the group's own object and skips inactive
        /// children.
        /// </summary>
        public void refreshRenderComponents()
        {
            rendererComponents = new List<Renderer>();
            for (int i = 0; i < geometryGroups.Count; i++)
            {
                rendererComponents = rendererComponents.Union(geometryGroups[i].gameObject.GetComponentsInChildren<Renderer>()).ToList();
            }
        }
        
        #region helpers

        /// <summary>
        /// Editor context-menu action. It appends to animPhysicsRigLookup without clearing it, so
        /// running it twice doubles the entries. Each source entry needs a RagdollRigidBody,
        /// because its gameObject is read.
        /// </summary>
        [ContextMenu("Copy Data To AnimPhysicsLookup")]
        public void copyDataHelper()
        {
            for (int x = 0; x < gameplayRagdollLookup.Count; x++)
            {
                AnimPhysicsRigLookup node = new AnimPhysicsRigLookup();
                node.Description          = gameplayRagdollLookup[x].Description;
                node.GameplayTransform    = gameplayRagdollLookup[x].GamplayTransform;
                node.RagdollTransform     = gameplayRagdollLookup[x].RagdollRigidBody.gameObject.transform;
                node.RagdollRigidBody     = gameplayRagdollLookup[x].RagdollRigidBody;
                
                animPhysicsRigLookup.Add(node);
            }
        }

        [ContextMenu("Fix AttrName")]
        public void fixHelper()
        {
            for (int x = 0; x < animPhysicsRigLookup.Count; x++)
            {
                animPhysicsRigLookup[x].GameplayTransform = animPhysicsRigLookup[x].GameplayTransform;
            }
        }
        #endregion helpers
        
        int frames;
        /// <summary>
        /// Renderers are hidden only on the fixed step where crashState has just changed from true
        /// to false. On every other unpaused step they are shown. For example: previous true and
        /// current false hides them; on the next step previous is false, so they are shown again.
        /// crashStatePrevious is also updated while paused, so a crash that ends during a pause
        /// never triggers the hide.
        /// </summary>
        public void FixedUpdate()
        {
           
            if (Time.timeScale > 0) // don't let turn off visibility on pause
            {
                
                if (crashState != crashStatePrevious && crashStatePrevious)
                {
                   UnitySingleton<CharacterLookup>.Instance.setGeometryDisplay(false);
                }
            
                else
                {
                  UnitySingleton<CharacterLookup>.Instance.setGeometryDisplay(true);
                }
            }
            
            crashStatePrevious = crashState;

        }

        /// <summary>
        /// xrayCharacterVis is the last visibility result, and xrayVisTimeSinceChange counts
        /// unscaled seconds since that result last changed.
        /// </summary>
        bool xrayCharacterVis;
        float xrayVisTimeSinceChange;
        
        /// <summary>
        /// frames is never advanced, so the modulo test passes every frame.
        /// </summary>
        public void Update()
        {
            if (frames % 3 == 0)
            {
                SetXrayVisibility();
            }
        }

        public void AddXrayMaterial(Material materialVar)
        {
            geometryMaterialGroups.Add(materialVar);
        }
        /// <summary>
        /// Resets the clock whenever visibility flips, then turns the elapsed time into an opacity
        /// from 0 to 1 and writes it to every registered material that has the _xrayOpacity
        /// property.
        /// </summary>
        public void SetXrayVisibility()
        {
            bool isCharVisible = isCharacterViewable();
            if (xrayCharacterVis != isCharVisible)
            {
                xrayVisTimeSinceChange = 0;
                xrayCharacterVis = isCharVisible;
            }

            // Unscaled time, so the fade keeps advancing while timeScale is 0.
            xrayVisTimeSinceChange += Time.unscaledDeltaTime;

            float xrayVal = 0;
            if (!xrayCharacterVis)
            {
                // When hidden, opacity stays 0 for the first 0.5 s, then rises to 1 over 0.2 s. At
                // 0.6 s it is (0.6 - 0.5) / 0.2 = 0.5, and from 0.7 s on it is 1.
                xrayVal = Mathf.Clamp01((xrayVisTimeSinceChange - 0.5f) / 0.2f);
            }
            else
            {
                // When visible again, opacity jumps to 1 and falls to 0 over 0.2 s. At 0.1 s it is
                // 1 - 0.5 = 0.5.
                xrayVal = 1 - Mathf.Clamp01(xrayVisTimeSinceChange / 0.2f);
            }
            
            for (int i = 0; i < geometryMaterialGroups.Count; i++)
            {
                Material mat = geometryMaterialGroups[i];
                // Materials without the property are skipped rather than given a new value.
                if (mat.HasProperty("_xrayOpacity"))
                {
                    mat.SetFloat("_xrayOpacity", xrayVal);
                }
            }
     

     
        }

        /// <summary>
        /// Reports visible when the game is paused or there is no main camera. Otherwise it casts
        /// from the camera toward the character and reports hidden if anything on the masked layer
        /// lies in between.
        /// </summary>
        public bool isCharacterViewable()
        {
            if (Time.timeScale == 0)
            {
                return true;
            }
            Vector3 testPos;
            // While crash state is set, the ragdoll rider's position is tested instead of the
            // gameplay Root.
            if (!GetCrashState())
            {
                testPos = Root.transform.position;
            }
            else
            {
                testPos = RagdollRootRider.transform.position;
            }

            if (Camera.main == null)
            {
                return true;
            }
            
            Vector3 dirToCharacter = testPos - Camera.main.transform.position;
            // The ray stops 0.5 short of the target, so colliders right at the character are not
            // counted. At a distance of 10 the ray is 9.5 long.
            float distToCharacter = dirToCharacter.magnitude - 0.5f; // margin

            Debug.DrawRay(Camera.main.transform.position, dirToCharacter.normalized * distToCharacter, Color.green);
            
            // 1 << 3 is 8, so only layer index 3 takes part in the test.
            LayerMask mask = (LayerMask) (1 << 3);
            //if there are any collisions, character is obscurred
            if (Physics.RaycastAll(Camera.main.transform.position, dirToCharacter.normalized, distToCharacter, mask).Length>0)
            {
                return false;
            }
            
            return true;
        }
    }

}
