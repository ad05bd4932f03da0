/*
 * Drives one scene camera from a stack of camera rig objects, blending from the oldest rig to the
 * next one as the newer rig's transition timer runs, then destroying the old rig. Once
 * PathComponent and CharacterLookup instances are found, each FixedUpdate samples path and rider
 * data into one SharedVars instance that every rig in the stack references, moves the camera, and
 * then decides whether a new rig is needed. New rigs are cloned from templates keyed by
 * CameraTypes. Path-driven rigs follow the CameraDirector collection for the current path
 * parameter, a crash rig is pushed when the crash state turns on, and an orbit rig is pushed at
 * the end of a section. Setup must finish before FixedUpdate does anything, and the template
 * dictionary must be built before any rig is added.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
namespace MIVATOR
{
    public class CameraMan : UnitySingleton<CameraMan>
    {
        /// <summary>
        /// Gates FixedUpdate and stays false until SetupLinks finds both instances. Start and then
        /// Update retry setup until it turns true, and SetupStates runs once, at that moment.
        /// </summary>
        private bool verifySetup = false;
        [Serializable]
        public class CameraRigObjects
        {
            public GameObject pathCenter;
            public GameObject cameraRoot;
            public GameObject cameraRootSmooth;
            public GameObject blendLookAtTarget;
            public GameObject swingRoot;
        }

        //Internal Vars -- populated on runtime
        [Serializable]
        public class CameraRigInternalVars
        {
            public FilterValues.FloatValues rotationYSmooth = new FilterValues.FloatValues();
            public FilterValues.VectorValues positionDeltaSmooth = new FilterValues.VectorValues();
            public Vector3 cameraOffsetRuntime;
            public float centerGroupRotationOffsetY = 0f;
            public Vector3 positionDelta;
            public Vector3 preCrashPositionDelta;
            public Vector3 positionFuture;
            public Quaternion rotation;
            public Vector3 cameraLookAtResultPosition;
            public bool preSwap = false;
            public Vector3 refVelocity;
            public float transitionTime = 1f;
            public float transitionCountDownTimer = 0f;
            public RaycastHit cameraCollisionCheckHit;
            public Vector3 cameraRigPositionAtNearClipPlane;
            public Vector3 cameraCollisionCheckPositionHigh;
            public Vector3 cameraCollisionCheckPositionLow;
            public FilterValues.VectorValues cameraCollisionOffsetSmooth = new FilterValues.VectorValues();
        }
        private PathComponent p;
        private CharacterLookup c;
        public GameObject cameraGameObject;
        public Camera cameraComponent;
        public Transform sunLight;
        public bool endGameplayState;
        public CameraShake cameraShakeNode;
        /// <summary>
        /// Upper bound in m/s for the clamp on raw camera velocity and the top end of its remap to
        /// 0..1 in UpdateSharedVars. At 15, a speed of 7.5 m/s maps to 0.5 before smoothing.
        /// </summary>
        private float cameraVelocityNormalizationMaxSpeed = 15f; //m/s
        /// <summary>
        /// Index 0 is the rig being shown and index 1 is the rig being blended in.
        /// UpdateCameraToTarget reads only these two, so any further rigs wait until the front one
        /// is removed.
        /// </summary>
        public List<CameraMan_BaseClass> CameraRigStack = new List<CameraMan_BaseClass>(); //stack of camera rigs -- use cameraRigStack[0] because List has slow API trade off for some GC savings
        /// <summary>
        /// Template rigs set in the inspector. CreateRigLookupDict keys them by settings.rigType,
        /// so each CameraTypes value may appear only once, because Dictionary.Add throws on a
        /// duplicate key.
        /// </summary>
        public List<CameraMan_BaseClass> cameraRigLookupList = new List<CameraMan_BaseClass>();
        public Dictionary<CameraTypes, CameraMan_BaseClass> cameraRigLookup = new Dictionary<CameraTypes, CameraMan_BaseClass>();
        [Serializable]
        public class SharedVars
        {
            public FilterValues.FloatValues cameraVelocitySmooth = new FilterValues.FloatValues();
            public float cameraVelocity = 0f;
            public float facingRatio = 0f;
            public bool crashState; // i.e rider state/bike lock
            public bool previousCrashState;
            public bool pauseUpdates = false;
            public float cameraVelocityNormalized;
            public Vector3 currentPathPosition;
            public Vector3 positionPathPrevious;
            public Quaternion currentPathQuaternion;
            public FilterValues.VectorValues positionDeltaSmooth = new FilterValues.VectorValues();
            public Vector3 deltaAtCrash;
            public Vector3 pathPositionAtCrash;
            public Quaternion pathRotationAtCrash;
            public float timeSinceCrash;
            public float timeSinceReset;
            public FilterValues.VectorValues forwardVector = new FilterValues.VectorValues(); //GAMEOBJECT cameras forward vector
            public float currentPathParameter; //local parameter
            public float nearClipPlaneValue = 1f; 
            public bool reset;
            public Vector3 cameraVector; //raw unsmoothed player direction vector for info about faceingRatio back to the camera
        }

        private CameraDirectorCollection cameraDirectorCollection; //stores a reference to the current settings object derived from the parametric path value. This is use to check against when a new cameraRig needs to be created in FixedUpdate.
        public enum CameraTypes
        {
            Default,
            Crash,
            Static,
            FixedDirection,
            Nodal,
            Orbit
        }

        public SharedVars shared;

        [Serializable]
        public class CameraRigSettings
        {
            [Header("Type of Camera Rig")]
            public CameraTypes rigType;

            [Header("Options:States")]
            public bool flipPathOrientation;

            [Space(10)]
            [Header("Transform Reference")]
            public GameObject TransformReferenceObject;

            [Header("Options:Camera")]
            public float fieldOfView = 60;
            public bool enableCollisionChecking = true;

            [Space(10)]
            [Header("Options:Swing")]
            public float swing = 15f;
            public float positionDampening = 3f;
            public float rotationDampening = 20f;
            public float centerRotationDampening = 15f;

            [Space(10)]
            [Header("Near/Far Settings")]       
            public Vector3 cameraOffsetNear = new Vector3(0, 0.5f, 3.5f);
            public Vector3 cameraOffsetFar = new Vector3(0, 0.25f, 9.0f);

            public CameraRigSettings()
            {
                rigType = CameraTypes.Default;
                fieldOfView = 60f;
                flipPathOrientation = false;
                enableCollisionChecking = true;
                swing = 15f;
                cameraOffsetNear = new Vector3(0, 0.5f, 3.5f);
                cameraOffsetFar = new Vector3(0, 0.25f, 9.0f);
                TransformReferenceObject = null;
            }
        }

        [Serializable]
        public class CameraDirectorCollection
        {
            [Space(10)]
            [Header("In/Out/Transition ...")]
            [Range(0f, 1f)]
            public float inParameter;
            [Range(0f, 1f)]
            public float outParameter;
            public string description = "Default";
            [Range(0f, 3f)]
            public float transitionTime = 0.5f; //in seconds maximum.

            [Space(10)]
            public CameraMan.CameraRigSettings cameraVars = new CameraRigSettings();

            public CameraDirectorCollection()
            {
                description = "Default";
                inParameter = 0f;
                outParameter = 1f;
                transitionTime = 0.5f;
                cameraVars = new CameraRigSettings();
            }
        }

        [Serializable]
        public class CameraShakeVars
        {
            public bool enabled;
            public float cameraShakeDuration;
            public float intensity;
            public Vector3 rotationAmount;
        }

        /// <summary>
        /// Only enabled is read here; when it is false, onCameraShakeEvent ignores every event.
        /// </summary>
        public CameraShakeVars cameraShakeVars;

        private CameraMan()
        {
        }

        protected override void Init()
        {
            Persist = false;
        }

		/// <summary>
		/// Order matters. Shared values are sampled first so that the camera pose and the rig
		/// choice both use this step's data. The reset flag is cleared last, so a reset raised
		/// before this step is seen by UpdateSharedVars for one step only.
		/// </summary>
		void FixedUpdate()
        {
            if(verifySetup)
            {
                //cache the raw values for use by the cameraManController
                UpdateSharedVars();

                int i = 0, j = CameraRigStack.Count;
                for (i = 0; i < j; i++)
                {
                    // Rigs pushed by the crash and finish paths do not set shared themselves, so
                    // this per-step assignment is what links them to the sampled data.
                    CameraRigStack[i].shared = shared;
                    CameraRigStack[i].isActiveRig = true;
                }

                //  Update camera position
                UpdateCameraToTarget();

                //  perform rest -- all camera rigs automatically perform their updates from their own scripts
                if (endGameplayState == false)     CameraBehaviourDispatch();

                shared.reset = false;
            }
        }


        //--------------------------------------------------------------------------------
        // Update camera based on active camera rigs
        private void UpdateCameraToTarget()
        {

            // With a single rig, the camera copies that rig's smoothed root position and looks at
            // its blend target. The Slerp of a position with itself at t = 1 returns that position
            // unchanged.
            if (CameraRigStack.Count == 1)  //only one rig
            {
                cameraGameObject.transform.position = CameraRigStack[0].nodes.cameraRootSmooth.transform.position;

                cameraGameObject.transform.rotation = Quaternion.LookRotation(Vector3.Slerp(CameraRigStack[0].nodes.blendLookAtTarget.transform.position, CameraRigStack[0].nodes.blendLookAtTarget.transform.position, 1f) -
                                                                     cameraGameObject.transform.position);

                cameraComponent.fieldOfView = CameraRigStack[0].settings.fieldOfView;
            }
            else if (CameraRigStack.Count >= 2)  //if there are more thatn one rigs, use the most recent
            {

                // Only the incoming rig's timer is advanced, and its eased normalized time drives
                // position, look target and field of view alike. Vector3.Slerp treats both
                // positions as vectors from the world origin, so the move between rigs follows an
                // arc about the origin. Example: at a normalized time of 0.25 the eased weight is
                // 0.125, so the pose is still mostly the old rig's.
                CameraRigStack[1].transitionTimerUpdate();//only call transitition timer update on this newest rig (has highest index)

                //MOVE CAMERa -- LERP FROM ALL PREV TO LATEST CAMERA
                cameraGameObject.transform.position = Vector3.Slerp(CameraRigStack[0].nodes.cameraRootSmooth.transform.position,
                                                                    CameraRigStack[1].nodes.cameraRootSmooth.transform.position,
                                                                    QuadraticInOut(CameraRigStack[1].getTransitionTimeNormalized()));
                //ROTATE CAMERA
                cameraGameObject.transform.rotation = Quaternion.LookRotation(Vector3.Slerp(CameraRigStack[0].nodes.blendLookAtTarget.transform.position, 
                                                                                            CameraRigStack[1].nodes.blendLookAtTarget.transform.position,
                                                                     QuadraticInOut(CameraRigStack[1].getTransitionTimeNormalized()))
                                                                     - cameraGameObject.transform.position);
                //ANIMATE FIELD OF VIEW -- LERP FROM ALL PREV TO LATEST CAMERA
                cameraComponent.fieldOfView = Mathf.Lerp(CameraRigStack[0].settings.fieldOfView, CameraRigStack[1].settings.fieldOfView, QuadraticInOut(CameraRigStack[1].getTransitionTimeNormalized()));
                //DESTROY INITIAL CAMERA IF DONE TRANSITION
                if (CameraRigStack[1].getTransitionTimeNormalized() == 1f)
                {
                    // Removal happens only when the normalized time equals exactly 1. After that,
                    // the incoming rig becomes index 0 and any third rig moves up to be blended
                    // next. Unity defers Destroy to the end of the frame, while RemoveAt takes
                    // effect at once.
                    Destroy(CameraRigStack[0].gameObject);
                    CameraRigStack.RemoveAt(0);
                };
            }
            //CAMERA SHAKE CALCULATIONS
            if (cameraShakeNode.isActive)
            {
                // Shake is applied after the blend, so it offsets whatever pose the rigs produced.
                // Multiplying onto the rotation applies the shake in the camera's local space.
                cameraGameObject.transform.rotation *= cameraShakeNode.OutRot;
                cameraGameObject.transform.position += cameraShakeNode.OutPos;
            }
        }

        //add a new camera rig based on the on the behaviour desired bassed on the current state of the bike
        //---------------------------------------------------------------------------------
        // Control behaviour of camera -- difference cameraTransitions are executed on states 
        private void CameraBehaviourDispatch()
        {
            // Compares the crash state sampled this step with the previous step's, so each crash
            // or recovery triggers one rig change. In steady non-crashed play it asks the path for
            // a rig every step, and AddCameraRigFromPath skips the request when the collection is
            // unchanged.
            if (shared.previousCrashState != shared.crashState)
            {
                // This flag is cleared at the end of the same FixedUpdate, after UpdateSharedVars
                // has already run, so it is set only for the rest of this step.
                shared.reset = true; 
                if (shared.crashState == true)
                {
                    Debug.Log("JUST CRASHED");
                    AddCrashCameraRig();
                } else if (shared.crashState == false)
                {
                    Debug.Log("JUST RESET");
                    // Recovery passes reset as true, which empties the whole stack and starts a
                    // path rig with no blend.
                    AddCameraRigFromPath(true);
                } 
            }
            else if (shared.crashState == false && shared.pauseUpdates == false)
            {
                AddCameraRigFromPath(false);
            }
        }

        public void onPressReset()
        {
            // Example: with a fixed step of 0.02 s, the pause lasts 0.06 s, about three fixed
            // steps, before the reset is raised.
            StartCoroutine(onPressResetDelayed(Time.fixedDeltaTime * 3f));
        }

        IEnumerator onPressResetDelayed(float delay)
        {
            // While paused, no new path rigs are pushed. The reset set afterwards is picked up by
            // the next UpdateSharedVars, which zeroes and reseeds the velocity filter.
            shared.pauseUpdates = true; //CLAMP
            yield return new WaitForSeconds(delay);
            shared.reset = true;
            shared.pauseUpdates = false;
        }

        //create easing transition function from lerp value
        //slow in, slow out
        public static float QuadraticInOut(float k)
        {
            // Doubles k to split the curve at its midpoint: the first half is 0.5k² and the second
            // half mirrors it. Trace: k = 0.25 becomes 0.5 and returns 0.125. k = 0.75 becomes
            // 1.5, then 0.5 after k--, giving −0.5·(0.5·−1.5 − 1) = 0.875. k = 0 gives 0 and k = 1
            // gives 1; inputs outside 0..1 are not clamped.
            if ((k *= 2f) < 1f)
            {
                return 0.5f * k * k;
            }

            k--;
            return -0.5f * ((k) * (k - 2) - 1);
        }

        /// <summary>
        /// Returns the component of fwd × targetDir along up, which for unit vectors is the sine of
        /// the signed angle between them about up, and 0 when they are parallel or opposite.
        /// Example in Unity's left-handed axes: fwd (0,0,1) and targetDir (1,0,0) give a cross of
        /// (0,1,0) and a result of 1. A positive value means targetDir lies to the right of fwd
        /// seen from above.
        /// </summary>
        float getFacingRatio(Vector3 fwd, Vector3 targetDir, Vector3 up)
        {
            //dot product defined as 1=matching, -1=opposite and 0=perpendicular.  The cross product gives a vector as a result.
            //A useful feature of the cross product[a x b] is that the direction by which vectors are multiplied is perpendicular to the two input vectors.

            Vector3 perp = Vector3.Cross(fwd, targetDir);
            float dir = Vector3.Dot(perp, up); //tells us the direction that the targetDir is on the other object
            return dir;
        }

        private void Update()
        {
            // Retries setup each frame until the lookups succeed. Once verifySetup is true this
            // does nothing.
            if(!verifySetup)
            {
                SetupLinks();
                if (verifySetup) SetupStates(); 
            }
        }

        private void SetupLinks()
        {
            // Starts true and is cleared by any failed or null lookup, so both must succeed in the
            // same call. A value already found on an earlier try is kept and not looked up again.
            verifySetup = true; //SETUP CHECK
            if (p == null)
            {
                try
                {
                    p = PathComponent.Instance;
                }
                catch (Exception e)
                {
                    Debug.Log(e);
                    verifySetup = false;
                }
            }

            if (c == null)
            {
                try
                {
                    c = CharacterLookup.Instance;
                }
                catch (Exception e)
                {
                    Debug.Log(e);
                    verifySetup = false;
                }
            }

            // A lookup that finds no instance fails too.
            if (p == null || c == null) verifySetup = false;
        }

        /// <summary>
        /// Subscribes to the section-end and camera-shake events when those singletons exist. It
        /// then raises reset so that the first UpdateSharedVars starts velocity smoothing from
        /// zero, and attempts setup; if setup fails here, Update keeps retrying.
        /// </summary>
        private void Start()
        {
            if(StoryManager.Instance != null)
            {
                StoryManager.Instance.onEndSectionImmediate += crossFinishLine;
            }

            if (PlayerObserver.Instance != null)
            {
                PlayerObserver.Instance.onCameraShake += onCameraShakeEvent;
            }

            shared.reset = true;

            SetupLinks();
            if (verifySetup) SetupStates();
        }

        public void OnDisable()
        {
            if (StoryManager.Instance != null)
            {
                StoryManager.Instance.onEndSectionImmediate -= crossFinishLine;
            }
        }

        /// <summary>
        /// Stops CameraBehaviourDispatch for the rest of play and pushes the orbit rig, which then
        /// blends in through UpdateCameraToTarget.
        /// </summary>
        public void crossFinishLine(float t)
        {
            endGameplayState = true;

            AddFinishLevelCameraRig();
        }

        private void AddFinishLevelCameraRig()
        {
            // The orbit template is cloned under this object, and its name gets a Time.time suffix
            // so the clones can be told apart.
            GameObject rig = Instantiate(GetCameraRigTemplate(CameraTypes.Orbit).gameObject, transform);
            rig.name = rig.name + "_" + Time.time;
            CameraMan_BaseClass cameraRig = rig.GetComponent<CameraMan_BaseClass>();
            CameraRigStack.Add(cameraRig);

            //set the default position to the current camera
            cameraRig.settings.TransformReferenceObject.transform.position = cameraGameObject.transform.position;
            // The rig's reference object takes the camera's current pose and is then turned to
            // face the opposite way, so the new rig starts from where the camera already is.
            cameraRig.settings.TransformReferenceObject.transform.rotation = cameraGameObject.transform.rotation;
            //invert -- so nodal starts behind?
            cameraRig.settings.TransformReferenceObject.transform.forward = -cameraRig.settings.TransformReferenceObject.transform.forward;

            //test - account for collison offset
            cameraRig.settings.cameraOffsetNear = new Vector3(0, 0, Vector3.Distance(cameraGameObject.transform.position, shared.currentPathPosition) + 2f);
            // Near and far offsets are the same pure back-offset: the camera's current distance to
            // the path position plus 2 m. Example: a camera 6 m away gives (0, 0, 8) for both.
            cameraRig.settings.cameraOffsetFar = cameraRig.settings.cameraOffsetNear;


            // The orbit rig narrows to a 20° field of view and blends over 2 s. shared is not set
            // here; it is assigned on the next FixedUpdate.
            cameraRig.setFieldOfView(20f);

            cameraRig.setTransitionTime(2f);

            cameraRig.setActiveRig();
        }

        /// <summary>
        /// The dictionary must exist before any template lookup. UpdateSharedVars must run before
        /// AddCameraRigFromPath because it fills currentPathParameter, which selects the director
        /// collection. Because Start raised reset, the first sample starts from zero velocity.
        /// </summary>
        void SetupStates()
        {
            CreateRigLookupDict();

            UpdateSharedVars();

            AddCameraRigFromPath(true);

            shared.nearClipPlaneValue = cameraComponent.nearClipPlane;
        }

        /// <summary>
        /// Asks the active spline's CameraDirector for the collection at the current path
        /// parameter, and with none it leaves the stack as it is. Without reset, a different
        /// collection is pushed with its own transitionTime and blends in. With reset, the stack is
        /// emptied and the new rig becomes the only entry.
        /// </summary>
        void AddCameraRigFromPath(bool reset)
        {
            if( p.getActiveSplineGameObject().GetComponent<CameraDirector>().getCameraVarsCollectionForParameter(shared.currentPathParameter) == null)
            {
                return;
            }

            // Compares references, not contents, so the same collection object means the camera is
            // already on that rig. Two distinct collections with equal settings still count as
            // different.
            if (reset == false && cameraDirectorCollection == p.getActiveSplineGameObject().GetComponent<CameraDirector>().getCameraVarsCollectionForParameter(shared.currentPathParameter))
            {
                return;
            }

            cameraDirectorCollection = p.getActiveSplineGameObject().GetComponent<CameraDirector>().getCameraVarsCollectionForParameter(shared.currentPathParameter);

            if (cameraDirectorCollection == null)
            {
                cameraDirectorCollection = new CameraDirectorCollection();
                reset = true;
            }

            if (reset)
            {
                // ClearCameraRigStack replaces the list, so the new rig is the only entry and
                // UpdateCameraToTarget takes the single-rig branch.
                ClearCameraRigStack();
                AddCameraRig(cameraDirectorCollection.cameraVars, 0f);
            }
            else
            {
                AddCameraRig(cameraDirectorCollection.cameraVars, cameraDirectorCollection.transitionTime);
            }
        }

        private void ClearCameraRigStack()
        {
            // The rig objects still exist until the end of the frame because Destroy is deferred.
            // The old list is emptied and then replaced by a new instance, so any outside
            // reference to it sees an empty list.
            for(int i = 0 ; i < CameraRigStack.Count ; i++)
            {
                Destroy(CameraRigStack[i].gameObject);
            }
            CameraRigStack.Clear();
            CameraRigStack = new List<CameraMan_BaseClass>();
        }

        //create dictionary using the camerarig types
        private void CreateRigLookupDict()
        {
            foreach (CameraMan_BaseClass rig in cameraRigLookupList)
            {
                cameraRigLookup.Add(rig.settings.rigType, rig);
            }
        }

        public CameraMan_BaseClass GetCameraRigTemplate(CameraTypes key)
        {
            CameraMan_BaseClass rig = null;

            // Falls back to the Default template and logs the missing key. If Default is absent
            // too, TryGetValue leaves rig null and null is returned.
            if (cameraRigLookup.TryGetValue(key, out rig))
            {
                return rig;
            }
            else
            {
                //default
                cameraRigLookup.TryGetValue(CameraTypes.Default, out rig);
                Debug.Log("warning, cant find rig, " + key);
                return rig;
            }
        }

        //cache to a struct because scriptableObjects are shared and we don't want to introduce parameter mutation problems
        private void UpdateSharedVars()
        {
            // Moves last step's crash state into previousCrashState before reading the new one;
            // CameraBehaviourDispatch compares the two to detect a change.
            shared.previousCrashState = shared.crashState;
            shared.crashState = c.GetCrashState();

            if (shared.reset)
            {
                // On reset, the velocity filter is emptied, sized to 0.75 s of fixed steps and
                // seeded with 0. Example: at 0.02 s per step the count is (int)37.5 = 37 samples.
                shared.cameraVelocity = 0;
                //set to zero forwardness
                shared.facingRatio = 0;
                shared.cameraVelocitySmooth.clear();
                shared.cameraVelocitySmooth.setCount((int)(0.75f/ Time.fixedDeltaTime));
                shared.cameraVelocitySmooth.addValue(0);
            }
            else
            {
                // Speed is the distance between the last two sampled path positions per fixed
                // step, so it lags one step. Example: 0.2 m over 0.02 s is 10 m/s; anything above
                // 15 is clamped to 15 before entering the filter.
                shared.cameraVelocity = Vector3.Distance(shared.currentPathPosition, shared.positionPathPrevious) / Time.fixedDeltaTime;
                shared.cameraVelocity = Mathf.Clamp(shared.cameraVelocity, 0, cameraVelocityNormalizationMaxSpeed);
                shared.cameraVelocitySmooth.addValue(shared.cameraVelocity);
            }

            // timeSinceCrash restarts at 0 on every non-crashed step and counts up only while
            // crashed. Time.deltaTime read inside FixedUpdate returns the fixed step, so both
            // timers advance by that amount.
            if (shared.crashState == false)
            {
                shared.timeSinceCrash = 0f;
            }
            else
            {
                shared.timeSinceCrash += Time.deltaTime;
            }

            if (shared.reset)
            {
                shared.timeSinceReset = 0f;
            }
            else
            {
                shared.timeSinceReset += Time.deltaTime;
            }


            // The previous position is stored before the new sample is written, pairing with the
            // distance computed above on the next step.
            shared.positionPathPrevious = shared.currentPathPosition;

            //gets the left and right boundaries for camera rig based on rider state
            if (shared.crashState == false)
            { //use the paths data when not crashed
                // Path position, orientation and parameter are refreshed only while not crashed.
                // During a crash, the quaternion and parameter keep their last pre-crash values
                // while the position follows the ragdoll root.
                shared.currentPathPosition = c.PathCenter.transform.position;
                //get the orientation from the path
                p.GetQuaternion(out shared.currentPathQuaternion);
                //store the parametric from the path
                p.GetParameter(out shared.currentPathParameter);

                //cache raw player direction used in facing ratio calculations
                shared.cameraVector = cameraGameObject.transform.forward;

                //forward ratio
                if (c.GetIsWheelOnGround(c.RearWheel).GetState() || c.GetIsWheelOnGround(c.FrontWheel).GetState() || c.GetIsWheelOnGround(c.BashGuard).GetState())
                {
                    // Updated only while the rear wheel, front wheel or bash guard reports ground
                    // contact; in the air it keeps its last value.
                    shared.facingRatio = getFacingRatio(shared.cameraVector, c.PathCenter.transform.forward, Vector3.up);
                }
            }
            else //use the rider position when crashed
            {
                shared.currentPathPosition = c.RagdollRootRider.transform.position;
            }

            //reset smoothing for smooth transitions when crash state changes to avoid jumps from crash to uncrash. 
            if (shared.crashState != shared.previousCrashState && shared.previousCrashState == true)
            {
                // Cleared only on the step where the state goes from crashed to not crashed.
                shared.positionDeltaSmooth.clear();
            }

            //deltatime = 0.02f update frequency for fixedUpdate
            if (shared.crashState == false)
            { //calculate these only whilst not crashed as we don't need them otherwise
                // Horizontal velocity in m/s over the last step, with y dropped. Because it is
                // written only while not crashed, deltaAtCrash and pathPositionAtCrash hold the
                // last pre-crash values once a crash starts.
                shared.deltaAtCrash = (shared.currentPathPosition - shared.positionPathPrevious) / Time.fixedDeltaTime;
                shared.deltaAtCrash = new Vector3(shared.deltaAtCrash.x, 0, shared.deltaAtCrash.z);
                shared.pathPositionAtCrash = shared.currentPathPosition;
            }

            //filtered velocity normalized values using the elapsed time
            if (shared.crashState == false)
            {
                // Remaps the filtered speed from 0..15 to 0..1, then applies SmoothStep. Example:
                // 3.75 m/s gives 0.25, then 0.25²·(3 − 2·0.25) = 0.15625. While crashed, the last
                // value is kept.
                shared.cameraVelocityNormalized = ComponentExtensions.Remap(shared.cameraVelocitySmooth.getValue(), 0, cameraVelocityNormalizationMaxSpeed, 0, 1);
                shared.cameraVelocityNormalized = Mathf.SmoothStep(0, 1, shared.cameraVelocityNormalized);
            }

            if (c.GetIsWheelOnGround(c.RearWheel).GetState() || c.GetIsWheelOnGround(c.FrontWheel).GetState() || c.GetIsWheelOnGround(c.BashGuard).GetState())
            {
                // The forward filter is sized to 1 s of fixed steps, 50 at 0.02 s. It is fed the
                // path forward vector scaled by 2, only while a wheel or the bash guard touches
                // ground.
                shared.forwardVector.setCount((int)(1f / Time.fixedDeltaTime));
                shared.forwardVector.addValue(c.PathCenter.transform.forward * 2f);
            }
        }

        /// <summary>
        /// Requires at least one rig in the stack, since index 0 is read, and pushes a crash rig
        /// only when the front rig is not already of Crash type. Unlike AddCameraRig, it keeps the
        /// settings the cloned rig came with and edits them to start from the current camera pose.
        /// It leaves shared to the next FixedUpdate.
        /// </summary>
        private void AddCrashCameraRig()
        {
            if (CameraRigStack[0].settings.rigType != CameraTypes.Crash)
            {
                GameObject rig = Instantiate(GetCameraRigTemplate(CameraTypes.Crash).gameObject, transform);
                rig.name = rig.name + "_" + Time.time;
                CameraMan_BaseClass cameraRig = rig.GetComponent<CameraMan_BaseClass>();
                CameraRigStack.Add(cameraRig);

                //set the default position to the current camera
                cameraRig.settings.TransformReferenceObject.transform.position = cameraGameObject.transform.position;
                cameraRig.settings.TransformReferenceObject.transform.rotation = cameraGameObject.transform.rotation;
                //invert -- so nodal starts behind?
                cameraRig.settings.TransformReferenceObject.transform.forward = -cameraRig.settings.TransformReferenceObject.transform.forward;

                //test - account for collison offset
                cameraRig.settings.cameraOffsetNear = new Vector3(0, 0, Vector3.Distance(cameraGameObject.transform.position, shared.currentPathPosition) + 2f);
                // Same pure back-offset as the finish rig. Because this runs on a crashed step,
                // the path position here is the ragdoll root.
                cameraRig.settings.cameraOffsetFar = cameraRig.settings.cameraOffsetNear;

                // The crash rig blends in over 2 s from whatever rig is in front.
                cameraRig.setTransitionTime(2f);

                cameraRig.setActiveRig();
            }
        }

        /// <summary>
        /// Assigns the director's CameraRigSettings by reference, since it is a class, so the rig
        /// and the director collection share one object and changes through either are seen by
        /// both. The given transitionTime replaces the rig's own value.
        /// </summary>
        private void AddCameraRig(CameraRigSettings settings, float transitionTime)
        {
            GameObject rig = Instantiate(GetCameraRigTemplate(settings.rigType).gameObject, transform);
            rig.name = rig.name + "_" + Time.time;
            CameraMan_BaseClass cameraRig = rig.GetComponent<CameraMan_BaseClass>();
            CameraRigStack.Add(cameraRig);
            cameraRig.settings = settings;
            cameraRig.setTransitionTime(transitionTime); //effectively overrides the default setting in the objects settings for non-immediate transitions
            cameraRig.shared = shared;
            cameraRig.setActiveRig();
        }

        /// <summary>
        /// Ignored when shake is disabled, during the first second of Time.time, or while a shake
        /// is already running. A magnitude of 1 or more shakes for 1.5 s at that strength. Between
        /// 0.5 and 1, the duration equals the magnitude capped at 0.75 s, so 0.6 gives 0.6 s and
        /// 0.9 gives 0.75 s. At 0.5 or below the multiplier is 0 and the duration keeps its last
        /// value; both test flags are set in every case that passes the first checks.
        /// </summary>
        public void onCameraShakeEvent(float magnitude)
        {
            if (cameraShakeVars.enabled == false)
                return;

            if (Time.time > 1f && cameraShakeNode.isActive == false)
            {
                if (magnitude >= 1f)
                {
                    cameraShakeNode.magnitudeMult = magnitude;
                    cameraShakeNode.duration = 1.5f;
                }
                else if (magnitude > 0.5f)
                {
                    cameraShakeNode.duration = Mathf.Clamp(magnitude, 0, .75f);
                    cameraShakeNode.magnitudeMult = magnitude;
                }
                else
                {
                    cameraShakeNode.magnitudeMult = 0f;
                }

                cameraShakeNode.testRotation = true;
                cameraShakeNode.testPosition = true;
            }
        }
    }
}
