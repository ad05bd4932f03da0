/*
 * Runs a bike rider's physics each fixed step. It reads joystick, go, stop and swipe input, then
 * applies pedalling torque, braking, lean forces, tuck and jump impulses and airborne spin. It
 * then snaps the path root onto a path and raises trick and sound events. FixedUpdate resolves
 * singleton links and initial state first, then calls the step methods in a fixed order, because
 * later steps read fields that earlier ones set. The last joystick and jump-timer values are
 * buffered at the end of each step so the next step can detect a stick release. Every event is
 * raised only when it has subscribers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MIVATOR;

using Random = UnityEngine.Random;
using System.Collections;


namespace MIVATOR
{

    public class GameplayPhysics : UnitySingleton<GameplayPhysics>
    {
        
        /// <summary>
        /// Serializable so each named curve shows in the inspector through the public debugCurves
        /// list. debugCurveAddKey creates one per key.
        /// </summary>
        [System.Serializable]
        public class DebugCurveData
        {
            public string description;
            public AnimationCurve curve;

            public DebugCurveData()
            {
                this.description = "not set";
                this.curve = new AnimationCurve();
            }
        }




        // trick events
        public delegate void OnTrickSpin(int concurrentTimesVar);
        /// <summary>
        /// Raised by TrickDetection with the number of spins counted in the current airborne
        /// stretch, starting at 1.
        /// </summary>
        public event OnTrickSpin onTrickSpin;

        public delegate void OnTrickBigAir(float deltaVar, float totalVar);
        /// <summary>
        /// Raised every step once continuous airtime passes bigAirThreshold, with this step's time
        /// and the total airtime.
        /// </summary>
        public event OnTrickBigAir onTrickBigAir;

        public delegate void OnTrickFlip(int concurrentTimesVar);
        /// <summary>
        /// Raised by TrickDetection with the number of flips counted in the current airborne
        /// stretch, starting at 1.
        /// </summary>
        public event OnTrickFlip onTrickFlip;

        public delegate void OnTrickWheelieFront(float deltaVar, float totalVar);
        /// <summary>
        /// Raised every step while front-wheel-only distance is above wheelieThreshold, with this
        /// step's distance and the running total.
        /// </summary>
        public event OnTrickWheelieFront onTrickWheelieFront;

        public delegate void OnTrickWheelieRear(float deltaVar, float totalVar);
        /// <summary>
        /// Raised every step while rear-wheel-only distance is above wheelieThreshold, with this
        /// step's distance and the running total.
        /// </summary>
        public event OnTrickWheelieRear onTrickWheelieRear;


        /// <summary>
        /// False until SetupLinks has found every link and SetupStates has run without throwing.
        /// FixedUpdate skips all rider work while it is false and retries setup on the next step.
        /// </summary>
        private bool verifySetup = false;
        Checkpoints cp;
        CharacterLookup c;

        /// <summary>
        /// The input state objects come from InputComponent's static members and are read every
        /// step. UpdateFacingAngle also writes flipH on leftJoystick.
        /// </summary>
        InputComponent inputComponent;
        InputComponent.JoystickState leftJoystick;
        InputComponent.ButtonState goButton;
        InputComponent.ButtonState stopButton;
        InputComponent.SwipeState swipeState;

        PathComponent pathComponent;


        /// <summary>
        /// Trick detection
        /// </summary>
        private float wheelieThreshold = 5f;
        /// <summary>
        /// bigAirThreshold is seconds of continuous airtime. wheelieThreshold above is distance
        /// travelled on a single wheel.
        /// </summary>
        private float bigAirThreshold = 1.5f;


        public delegate void OnBrakeSound(float level);
        /// <summary>
        /// Raised with a level from 0 to 1 when braking sharply cuts wheel spin.
        /// </summary>
        public event OnBrakeSound onBrakeSound;

        public delegate void OnWheelImpact(float intensity);
        /// <summary>
        /// Raised with the summed landing intensity of both wheels.
        /// </summary>
        public event OnWheelImpact onWheelImpact;

        public delegate void OnWheelsRolling(float level);
        /// <summary>
        /// Raised every step with the larger wheel rolling level, or zero when neither wheel is on
        /// the ground.
        /// </summary>
        public event OnWheelsRolling onWheelsRolling;




        /*
        * Setup
        */

        Vector3 pathPosition;
        Vector3 pathRotation;
        Quaternion pathQuaternion;



        /// <summary>
        /// Stays true until the first go or stop press, or a stick push beyond 0.1. While it is
        /// true, Stop locks the brakes and SnapToPath does not restore the lean rotation.
        /// </summary>
        [HideInInspector]
        public bool firstRun = true;

        private float jumpRelease_timer = 999999f;


        private float leanDirection;
        private float leanDirectionMagnitude;
        private float leanRadius;
        /// <summary>
        /// Its y holds the spin offset passed to GetNearestTransformOnPath. Spin changes it while
        /// airborne and snaps it on landing, and TrickDetection measures spins from it.
        /// </summary>
        private Vector3 pathRotationOffset;

        /// <summary>
        /// Zero marks a fresh path search. SnapToPath sets it to a tenth of the bike length after
        /// each search run at zero.
        /// </summary>
        private float searchDiameter;


        Vector3 sideLeanVector;
        private bool onGroundStates;
        private Vector3 cameraVector;

        /// <summary>
        /// Jump sets this to 0.2 seconds. While it is positive, braking is released and
        /// UpdateStates does not end the jump state.
        /// </summary>
        private float brakeOffTimer;


        private float jumpRelease_joystick_x;
        private float jumpRelease_joystick_y;
        private float jumpRelease_joystick_angle;
        private float jumpRelease_joystick_magnitude;

        /// <summary>
        /// Jump needs more than 0.1 seconds since the last launch.
        /// </summary>
        private float timeSinceLastJump = 0f;

        private float spinButton_timer;
        private float spinButton_waitTime = 1f;

        private float goTimer;
        private float pedalForce;

        private bool inBrakeMode;
        private float facingAngleCheck;

        /// <summary>
        /// spin_fadeMeasure counts down the post-swipe easing. spin_previousSplineTrackAngle is
        /// where the easing starts and spin_projectedRotationOffset_snap is where it ends.
        /// </summary>
        private float spin_velocity;
        private float spin_speed = 2f;
        private float spin_projectedRotationOffset;
        private float spin_projectedRotationOffset_snap;
        private float spin_rawSpinProjection;
        private float spin_fadeMeasure;
        private float spin_previousSplineTrackAngle;

        /// <summary>
        /// Total mass of the rigidbodies under LeanCenter, set by SetCOG. delayedJump uses it to
        /// turn path speed into momentum.
        /// </summary>
        private float combinedMass = 0f;

        private bool _onSwipe = false;

        /// <summary>
        /// Delay value passed to every GetStateLazy ground check in the jump code.
        /// </summary>
        private float lazyDelay = 0.15f;

        /// <summary>
        /// Private, so no other code can construct the component with new.
        /// </summary>
        private GameplayPhysics()
        {
        }

        protected override void Init()
        {
            Persist = false;
        }

        void Start()
        {
            // Debug curves are recorded only when running inside the editor.
            debuggingMode = Application.isEditor;
            debugCurvesLookup = new Dictionary<string, int>();
            debugCurves = new List<DebugCurveData>();
        }

        /*
         * Update functions
         */
        void FixedUpdate()
        {
            // are links setup?
            if (!verifySetup) { SetupLinks(); if (verifySetup) SetupStates(); }


            // The whole rider step needs both links and initial state, so nothing below runs until
            // setup has succeeded.
            if (verifySetup)
            {

                // While crashed, no rider control runs. Only the crash buffer, the input buffers
                // and the sound events update.
                if (!c.GetCrashState())
                {

                    // firstRun ends on the first go or stop press, or on a stick push with
                    // magnitude above 0.1.
                    if (firstRun)
                    {
                        if (stopButton.isDown || goButton.isDown)
                        {
                            firstRun = false;
                        }
                        else if (leftJoystick.magnitude > 0.1f)
                        {
                            firstRun = false;
                        }
                    }


                    // Order matters. UpdateStates caches speeds and may end a jump. JumpPower sets
                    // potentialJumpPower, which Jump consumes in the same step. Stop runs before
                    // Jump, so a launch's brakeOffTimer takes effect from the next step.
                    UpdateStates();

                    JumpPower();
                    // Passing firstRun keeps the brakes locked until the first input.
                    Stop(firstRun);
                    Jump();
                    TuckForces();
                    Lean();

                    Go();

                    EnableTorsoPhysics();

                    // Spin updates pathRotationOffset before SnapToPath samples the path with it
                    // and before TrickDetection measures it.
                    Spin();
                    UpdateFacingAngle(false);

                    SnapToPath();

                    TrickDetection();
                }
                else
                {
                    // While crashed, the path root is parked 100 units below the world origin.
                    c.PathCenter.transform.position = new Vector3(0f, -100f, 0f);
                }


                // Stored at the end of the step, so SnapToPath can spot the first step after a
                // crash ends by comparing against it.
                BufferCrashStates();

                // Buffered last, so the next step's JumpPower and TuckForces compare against this
                // step's stick and timer values.
                jumpTouchTimerPrevious = jumpTouchTimer;
                jumpYPrevious = leftJoystick.y;
                jumpMagnitudePrevious = leftJoystick.magnitude;

            }


            // Sound events run even while crashed. MiscEventHandler then reads the ragdoll's rear
            // wheel for coasting.
            if (verifySetup) MiscEventHandler();

        }

        /*
         * Physics Helpers
         */

        FilterValues.FloatValues groundAngleSmooth = new FilterValues.FloatValues();
        /// <summary>
        /// Slope multiplier for Go's pedal torque. It stays 1 unless the smoothed ground angle is
        /// positive.
        /// </summary>
        float groundAngleRatio = 1f;
        float groundAngleMultiplier;
        float groundAngle;
        /// <summary>
        /// Zeroes the flip and spin tracking before any step runs.
        /// </summary>
        void Awake()
        {
            searchDiameter = 0f;
            flipTrackingLeanAnglePrevious = 0f;
            flipTrackingLeanAngle = 0f;
            flipTrackingAngle = 0f;

            spinTrackingLeanAnglePrevious = 0f;
            spinTrackingLeanAngle = 0f;
            spinTrackingAngle = 0f;
        }



        /// <summary>
        /// Crash state from the end of the previous step.
        /// </summary>
        private bool crashStatePrevious;

        private Vector3 previousPositionDelta;
        private Vector3 previousPosition;

        private Vector3 previousPositionDeltaFrontWheel;
        private Vector3 previousPositionFrontWheel;

        private Vector3 previousPositionDeltaRearWheel;
        private Vector3 previousPositionRearWheel;

        private float speed;

        private bool anyOnGroundState;
        /// <summary>
        /// Starts true, so the rider counts as grounded before the first step is measured.
        /// </summary>
        private bool previousAnyOnGroundState = true;
        private bool previousRearWheelOnGroundState = true;
        private bool previousFrontWheelOnGroundState = true;

        private Vector3 previousRearWheelVelocity = Vector3.zero;
        private Vector3 previousRearWheelPosition;
        private float highestMagnitude;
        private Vector3 previousPathCenterPosition;
        private void BufferCrashStates()
        {
            crashStatePrevious = c.GetCrashState();
        }

        /// <summary>
        /// Ends a jump once the rear wheel, front wheel or bash guard touches down, but only after
        /// brakeOffTimer has run out. Contacts still touching at launch therefore cannot cancel the
        /// jump at once. While the jump lasts, it also reports the wheels' ground state to
        /// pathComponent each step.
        /// </summary>
        private void UpdateStates()
        {

            UpdateInteralSpeedCaching();

            timeSinceLastJump += Time.fixedDeltaTime;
            if (c.GetJumpState() && brakeOffTimer <= 0f)
            {
                if (c.GetIsWheelOnGround(c.RearWheel).GetState() || c.GetIsWheelOnGround(c.FrontWheel).GetState() || c.GetIsWheelOnGround(c.BashGuard).GetState())
                {
                    c.SetJumpState(false);
                    pathComponent.setWheelsOnGroundState(true);
                }
                else
                {
                    pathComponent.setWheelsOnGroundState(false);
                }
            }

        }


        float groundAnglePrevious;

        /*
         * Flip Trick
         */

        float potentialJumpPower = 0f;
        float potentialJumpPowerSimple = 0f;

        private float flipTrackingLeanAnglePrevious;
        float wheelieDistance;
        float wheelieDistanceDelta;

        StoryManagerCoreClasses.WheelContacts groundContacts;
        StoryManagerCoreClasses.WheelContacts groundContactsPrev;

        private float flipTrackingLeanAngle;

        private float flipTrackingAngle;
        private float flipTrackingAngleDiff;
        private float flipTrackingAngleDiffPrevious;

        private bool flipped = false;
        float timeSinceGroundContactChange = 0f;

        private float bigAirTime = 0f;

        int concurrentSpins = 0;
        int concurrentFlips = 0;

        private float spinTrackingLeanAngle;
        private float spinTrackingAngle;
        private float spinTrackingAngleDiff;
        private float spinTrackingAngleDiffPrevious;
        private float spinTrackingLeanAnglePrevious;
        private bool hasSpun;

        /// <summary>
        /// Classifies ground contact each step and raises flip, wheelie, spin and big-air events.
        /// Flips and spins accumulate only while the rider was airborne both this step and last. A
        /// step grounded both times resets the counters, so counts are per airtime.
        /// </summary>
        void TrickDetection()
        {


            if (c.GetIsWheelOnGround(c.RearWheel).GetState() || c.GetIsWheelOnGround(c.FrontWheel).GetState() || c.GetIsWheelOnGround(c.BashGuard).GetState())
            {
                anyOnGroundState = true;
            }
            else
            {
                anyOnGroundState = false;
            }

            // timeSinceGroundContactChange restarts whenever the any-contact state changes between
            // steps.
            if (anyOnGroundState != previousAnyOnGroundState)
            {
                timeSinceGroundContactChange = 0f;
            }
            else
            {
                timeSinceGroundContactChange += Time.deltaTime;
            }



            // Pitch of LeanCenter in its parent's frame, as a signed angle about the x axis.
            flipTrackingLeanAngle = Vector3.SignedAngle(Vector3.forward, c.LeanCenter.transform.localRotation * Vector3.forward, Vector3.right);

            if (anyOnGroundState == false && previousAnyOnGroundState == false)
            {
                // This adds up the signed pitch change each airborne step. DeltaAngle handles the
                // ±180 wrap of the pitch, so a rotation that crosses the wrap doesn't register as
                // a near-full turn.
                flipTrackingAngleDiff += Mathf.DeltaAngle(flipTrackingLeanAnglePrevious, flipTrackingLeanAngle);
            }

            // Grounded for two steps running, so flip tracking and the flip count start over.
            if (anyOnGroundState == true && previousAnyOnGroundState == true)
            {
                flipTrackingAngle = flipTrackingLeanAngle;
                flipTrackingAngleDiff = 0f;

                flipped = false;
                concurrentFlips = 0;
            }
            else if (anyOnGroundState == false && previousAnyOnGroundState == false)
            {

                // A flip fires once 150 degrees of pitch has accumulated. The tally resets only at
                // 360, so one loop cannot fire twice. For two loops (720 degrees), the event fires
                // at 150 with count 1, the tally resets at 360, and the event fires again at 510
                // with count 2.
                if (Mathf.Abs(flipTrackingAngleDiff) >= 150f && !flipped)
                {
                    concurrentFlips++;
                    onTrickFlipEvent(concurrentFlips);
                    flipped = true;
                }
                else if (Mathf.Abs(flipTrackingAngleDiff) >= 360f && flipped)
                {
                    flipTrackingAngleDiff = 0f;
                    flipped = false;
                }
            }




            // groundContacts keeps its previous value when no pattern matches, for example when
            // fully airborne or when only the bash guard is down.
            groundContactsPrev = groundContacts;
            if (c.GetIsWheelOnGround(c.RearWheel).GetState() && !c.GetIsWheelOnGround(c.FrontWheel).GetState() && !c.GetIsWheelOnGround(c.BashGuard).GetState())
            {
                groundContacts = StoryManagerCoreClasses.WheelContacts.Rear;
            }
            else if (!c.GetIsWheelOnGround(c.RearWheel).GetState() && c.GetIsWheelOnGround(c.FrontWheel).GetState() && !c.GetIsWheelOnGround(c.BashGuard).GetState())
            {
                groundContacts = StoryManagerCoreClasses.WheelContacts.Front;
            }
            else if (c.GetIsWheelOnGround(c.RearWheel).GetState() && c.GetIsWheelOnGround(c.FrontWheel).GetState())
            {
                groundContacts = StoryManagerCoreClasses.WheelContacts.Multi;
            }
            // Any change of contact pattern restarts the wheelie distance.
            if (groundContactsPrev != groundContacts)
            {
                wheelieDistance = 0f;
            }

            /*
             * Wheelie tricks
             */


            wheelieDistanceDelta = 0f;
            // Distance grows only when the same one-wheel pattern held last step and this step.
            // Each such step adds that step's wheel displacement cached by
            // UpdateInteralSpeedCaching.
            if (groundContacts == StoryManagerCoreClasses.WheelContacts.Rear && groundContactsPrev == StoryManagerCoreClasses.WheelContacts.Rear && c.GetIsWheelOnGround(c.RearWheel).GetState())
            {
                wheelieDistanceDelta = previousPositionDeltaRearWheel.magnitude;
                wheelieDistance += wheelieDistanceDelta;
            }
            else if (groundContacts == StoryManagerCoreClasses.WheelContacts.Front && groundContactsPrev == StoryManagerCoreClasses.WheelContacts.Front && c.GetIsWheelOnGround(c.FrontWheel).GetState())
            {
                wheelieDistanceDelta = previousPositionDeltaRearWheel.magnitude;
                wheelieDistance += wheelieDistanceDelta;
            }


            // Above the threshold an event fires every step. The rear wheel takes precedence when
            // deciding which event fires.
            if (wheelieDistance > wheelieThreshold)
            {
                if (c.GetIsWheelOnGround(c.RearWheel).GetState())
                {
                    onTrickWheelieRearEvent(wheelieDistanceDelta, wheelieDistance);
                }
                else if (c.GetIsWheelOnGround(c.FrontWheel).GetState())
                {
                    onTrickWheelieFrontEvent(wheelieDistanceDelta, wheelieDistance);
                }
            }


            // Spins are measured from the offset that Spin sets, not from the body's rotation.
            spinTrackingLeanAngle = pathRotationOffset.y;

            if (anyOnGroundState == true && previousAnyOnGroundState == true)
            {
                spinTrackingAngle = spinTrackingLeanAngle;
                spinTrackingAngleDiff = 0f;
                hasSpun = false;
                concurrentSpins = 0;
            }
            else if (anyOnGroundState == false && previousAnyOnGroundState == false)
            {

                spinTrackingAngleDiff += Mathf.DeltaAngle(spinTrackingLeanAnglePrevious, spinTrackingLeanAngle);
                // Spins fire at 150 degrees and the tally resets to zero at 180. Turning steadily
                // one way therefore fires at about 150, 330 and 510 degrees, with counts 1, 2 and
                // 3.
                if (Mathf.Abs(spinTrackingAngleDiff) >= 150f && !hasSpun)
                {
                    concurrentSpins++;
                    onTrickSpinEvent(concurrentSpins);
                    hasSpun = true;
                }
                else if (Mathf.Abs(spinTrackingAngleDiff) >= 180f && hasSpun)
                {
                    spinTrackingAngleDiff = 0f;
                    hasSpun = false;
                }

            }


            // bigAirTime counts every airborne step. Past 1.5 seconds the event fires every step;
            // with 0.02-second steps, the first one fires at about 1.52 seconds.
            if (anyOnGroundState == false)
            {
                bigAirTime += Time.deltaTime;

                if (bigAirTime > bigAirThreshold)
                {

                    onTrickBigAirEvent(Time.deltaTime, bigAirTime);

                }
            }
            else if (anyOnGroundState == true)
            {
                bigAirTime = 0f;
            }





            // Previous values are stored last, so the next step's DeltaAngle sums cover exactly
            // one step of change.
            flipTrackingLeanAnglePrevious = flipTrackingLeanAngle;
            spinTrackingLeanAnglePrevious = spinTrackingLeanAngle;


            previousAnyOnGroundState = anyOnGroundState;
            previousRearWheelOnGroundState = c.GetIsWheelOnGround(c.RearWheel).GetState();
            previousFrontWheelOnGroundState = c.GetIsWheelOnGround(c.FrontWheel).GetState();

        }


        /*
         * Trick Triggers
         */

        private void onTrickBigAirEvent(float deltaVar, float totalVar)
        {
            // Each raiser below checks for subscribers before invoking its event.
            if (onTrickBigAir != null) { onTrickBigAir(deltaVar, totalVar); }
        }

        private void onTrickSpinEvent(int concurrentTimesVar)
        {
            Debug.Log("Observer: Spin!");

            if (onTrickSpin != null) { onTrickSpin(concurrentTimesVar); }
        }

        private void onTrickFlipEvent(int concurrentTimesVar)
        {
            if (onTrickFlip != null) { onTrickFlip(concurrentTimesVar); }
        }
        private void onTrickWheelieFrontEvent(float deltaVar, float totalVar)
        {
            if (onTrickWheelieFront != null) { onTrickWheelieFront(deltaVar, totalVar); }
        }

        private void onTrickWheelieRearEvent(float deltaVar, float totalVar)
        {
            if (onTrickWheelieRear != null) { onTrickWheelieRear(deltaVar, totalVar); }
        }


        /*
         * Core Physics Directives
         */

        void UpdateInteralSpeedCaching()
        {
            // Per-step displacement of the path root and both wheels. The wheel deltas feed the
            // wheelie distance.
            previousPositionDelta = c.PathCenter.transform.position - previousPosition;
            previousPositionDeltaRearWheel = c.RearWheel.transform.position - previousPositionRearWheel;
            previousPositionDeltaFrontWheel = c.FrontWheel.transform.position - previousPositionFrontWheel;


            // For example, 0.1 units moved in a 0.02-second step gives a speed of 5 units per
            // second.
            speed = previousPositionDelta.magnitude / Time.fixedDeltaTime;

            previousPosition = c.PathCenter.transform.position;
            previousPositionRearWheel = c.RearWheel.transform.position;
            previousPositionFrontWheel = c.FrontWheel.transform.position;


        }

        Vector3 perp;
        float dir;

        float spinFriction;
        float spinDuration;

        /// <summary>
        /// Sets the joystick's horizontal flip from the side of the camera's forward on which the
        /// path root's forward lies. It runs only with ground contact unless forceUpdate is set. It
        /// leaves flipH unchanged when there is no main camera or when the path root tilts more
        /// than 60 degrees from world up.
        /// </summary>
        private void UpdateFacingAngle(bool forceUpdate)
        {
            if (c.GetIsWheelOnGround(c.RearWheel).GetState() || c.GetIsWheelOnGround(c.FrontWheel).GetState() || c.GetIsWheelOnGround(c.BashGuard).GetState() || forceUpdate)
            {

                if (Camera.main == null)
                {
                    return;
                }

                cameraVector = Camera.main.transform.forward;

                if (Vector3.Angle(Vector3.up, c.PathCenter.transform.up) > 60f)
                {
                    return;
                }

                facingAngleCheck = AngleDir(cameraVector, c.PathCenter.transform.forward, Vector3.up);


                // AngleDir yields -1, 0 or 1. Anything but -1, including 0 for parallel
                // directions, sets flipH to 1.
                if (Mathf.Approximately(facingAngleCheck, -1f))
                {
                    leftJoystick.flipH = -1;
                }
                else
                {
                    leftJoystick.flipH = 1;
                }
            }
        }

        /// <summary>
        /// Returns the sign of Dot(Cross(fwd, targetDir), up). The intermediate results are also
        /// kept in the perp and dir fields.
        /// </summary>
        float AngleDir(Vector3 fwd, Vector3 targetDir, Vector3 up)
        {
            perp = Vector3.Cross(fwd, targetDir);
            dir = Vector3.Dot(perp, up);

            if (dir > 0.0f)
            {
                return 1.0f;
            }
            else if (dir < 0.0f)
            {
                return -1.0f;
            }
            else
            {
                return 0.0f;
            }
        }


        /// <summary>
        /// While airborne, swipes rotate pathRotationOffset.y directly and project where the spin
        /// would end. Once the swipe stops, the offset eases to that projection, snapped to a
        /// multiple of 180, over spinDuration. On any ground contact the offset snaps to 0, 180 or
        /// -180.
        /// </summary>
        private void Spin()
        {

            spinFriction = c.Phys.Spin.SpinFriction.value();
            spinDuration = c.Phys.Spin.SpinDuration.value();


            // _onSwipe records whether a swipe drove the rotation this step, which decides whether
            // the easing below runs.
            _onSwipe = false;

            if (swipeState.isInBounds)
            {
                if (!c.GetIsWheelOnGround(c.RearWheel).GetState() && !c.GetIsWheelOnGround(c.FrontWheel).GetState() && !c.GetIsWheelOnGround(c.BashGuard).GetState())
                {

                    if (swipeState.onSwipe)
                    {

                        _onSwipe = true;


                        // A swipe delta x of 3 with spin_speed 2 turns 6 degrees this step. A
                        // delta of 8 would give 16, clamped to 10.
                        spin_velocity = Mathf.Clamp(swipeState.deltaPosition.x * spin_speed, -10f, 10f);

                        pathRotationOffset.y -= spin_velocity;

                        spin_previousSplineTrackAngle = pathRotationOffset.y;

                        /*
                         * Exponent fades based on time rather than rotation (i.e. there will a rotation set being worked out,
                         * however this doesn't detect it being hit)
                         */


                        spin_fadeMeasure = spinDuration;

                        // The per-step velocity becomes per-second, is multiplied by spinDuration,
                        // is damped by spinFriction raised to spinDuration, and is subtracted like
                        // the swipe step. The snap then rounds to the nearest 180: 250 becomes 180
                        // and 280 becomes 360.
                        spin_rawSpinProjection = spin_velocity / Time.fixedDeltaTime * spinDuration;
                        spin_projectedRotationOffset = spin_previousSplineTrackAngle - (spin_rawSpinProjection * Mathf.Pow(spinFriction, spinDuration));
                        spin_projectedRotationOffset_snap = Mathf.Round(spin_projectedRotationOffset / 180f) * 180f;
                    }

                }
            }

            // Spin - de-acceleration
            if (!_onSwipe)
            {
                if (!c.GetIsWheelOnGround(c.RearWheel).GetState() && !c.GetIsWheelOnGround(c.FrontWheel).GetState() && !c.GetIsWheelOnGround(c.BashGuard).GetState())
                {
                    if (spin_fadeMeasure > 0)
                    {

                        // Ease-out: with half of spinDuration left, the ratio 0.5 gives 1 - 0.25 =
                        // 0.75 of the way from the last swiped angle to the snapped target.
                        float smoothLerp = 1f - Mathf.Pow((spin_fadeMeasure / spinDuration), 2f);
                        pathRotationOffset.y = Mathf.Lerp(spin_previousSplineTrackAngle, spin_projectedRotationOffset_snap, smoothLerp);

                        /*
                         * Correct the direction that the rider is facing based on the remainder of the euler difference
                         */

                        UpdateFacingAngle(true);

                    }
                    else
                    {

                        // Once the fade is used up, the offset holds the snapped target.
                        pathRotationOffset.y = spin_projectedRotationOffset_snap;

                        UpdateFacingAngle(false);
                    }


                    // The fade counts down by the fixed step and is held within 0 to 1.
                    spin_fadeMeasure = Mathf.Clamp(spin_fadeMeasure - Time.fixedDeltaTime, 0f, 1f);
                }

            }


            if (c.GetIsWheelOnGround(c.RearWheel).GetState() || c.GetIsWheelOnGround(c.FrontWheel).GetState() || c.GetIsWheelOnGround(c.BashGuard).GetState())
            {


                // isSpinning is true for a landing step that cuts off a running fade, and false
                // otherwise.
                if (!Mathf.Approximately(spin_fadeMeasure, 0f))
                {
                    c.isSpinning = true;
                }
                else
                {
                    c.isSpinning = false;
                }


                spin_fadeMeasure = 0f;

                // Round to the nearest 180, then wrap by subtracting whole turns. 400 becomes 360
                // and wraps to 0, 540 wraps to 180, and -190 becomes -180 and stays there. The
                // result is always 0, 180 or -180.
                pathRotationOffset.y = Mathf.Round(pathRotationOffset.y / 180f) * 180f;
                pathRotationOffset.y = (pathRotationOffset.y / 360f - (int)(pathRotationOffset.y / 360f)) * 360f;
                // Both spin references take the landed value, so the next airborne easing starts
                // from it.
                spin_projectedRotationOffset_snap = spin_previousSplineTrackAngle = pathRotationOffset.y;

            }

        }



        /// <summary>
        /// Also resets Spin's snap target, so the easing and landing snap continue from the given
        /// offset.
        /// </summary>
        public void setPathRotationOffset(Vector3 offset)
        {
            pathRotationOffset = offset;
            spin_projectedRotationOffset_snap = offset.y;
        }

        /// <summary>
        /// Hands the offset to pathComponent. SnapToPath calls this every step.
        /// </summary>
        public void storePathRotationOffsetToPath(Vector3 offset)
        {
            pathComponent.SetPathRotationOffset(offset);

        }

        public Vector3 getPathRotationOffset()
        {
            return pathRotationOffset;
        }


        #region SNAPTOPATH

        /*
         *   Snap To Path
         */

        public void setPathPosition(Vector3 p)
        {
            pathPosition = p;
        }

        Quaternion currentLeanAngle;
        Vector3 localAngularVelocity;
        float localAngularVelocityMagnitude;
        /// <summary>
        /// Each step, moves the path root onto the nearest path transform through both its
        /// transform and its rigidbody. It then sets the root's rotation constraints from the
        /// path's align mode.
        /// </summary>
        private void SnapToPath()
        {

            // First physics frame after a crash we run a snap reset, need to set another snap to ensure the position is nearest to the 
            // rider rather than flipping 180 degrees around the corner.
            if ( !c.GetCrashState() && c.GetCrashState() != crashStatePrevious )
            {
                searchDiameter = 0f;
                applyCheckpointResetDirection();
                applyCheckpointResetPosition();
            }

            pathComponent.GetNearestTransformOnPath(searchDiameter, c.PathCenter, pathRotationOffset.y, out pathPosition, out pathQuaternion, out pathRotation);




            // Captured before the path root moves, so the lean rotation can be written back below.
            currentLeanAngle = c.LeanCenter.transform.rotation;
            localAngularVelocity = c.LeanCenter.transform.InverseTransformDirection(c.GetRigidBody(c.LeanCenter).angularVelocity);
            localAngularVelocityMagnitude = localAngularVelocity.magnitude;
            localAngularVelocity = localAngularVelocity.normalized;



            // directly adjust world position / rotation

            c.PathCenter.transform.position = pathPosition;
            // Setting the transform moves the root at once. MovePosition and MoveRotation also
            // give the rigidbody the same target for the physics step.
            c.GetRigidBody(c.PathCenter).MovePosition(pathPosition);

            c.PathCenter.transform.rotation = pathQuaternion;
            c.GetRigidBody(c.PathCenter).MoveRotation(pathQuaternion);

            // store the rotation reference for lean smoothing
            storePathRotationOffsetToPath(pathRotationOffset);


            // Outside a crash, the step after one and firstRun, the saved lean rotation is
            // restored while the special align mode is on and on the step it switches.
            if (!c.GetCrashState() && !crashStatePrevious && !firstRun)
            {

                if (pathComponent.specialPathAlignMode != pathComponent.specialPathAlignModePrevious ||  pathComponent.specialPathAlignMode)
                {
                    c.LeanCenter.transform.rotation = currentLeanAngle;
                    c.GetRigidBody(c.LeanCenter).MoveRotation(currentLeanAngle);
                }

            }



            if (pathComponent.specialPathAlignMode)
            {

                // Special align mode leaves every axis of the path root free.
                c.GetRigidBody(c.PathCenter).constraints = RigidbodyConstraints.None;
            }
            else
            {

                c.GetRigidBody(c.PathCenter).constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;	// fix the pitch/roll axises to the spline
            }

            // After a fresh search, later searches use a tenth of the bike length; a length of 2
            // gives 0.2.
            if (Mathf.Approximately(searchDiameter, 0f))
            {
                searchDiameter = c.GetBikeLength() / 10f;
            }


        }


        #endregion


        #region GO

        float force;
        float initialForce;
        float accelTime;
        float topSpeed;

        private float goMaxClampAngle = 45f;
        private float goMinClampAngle = 5f;
        /// <summary>
        /// Applies pedal torque to the rear wheel. The torque is ramped over AccelTime while go is
        /// held with the rear wheel down and stop released, reduced on positive ground angles and
        /// withheld at or above TopSpeed.
        /// </summary>
        private void Go()
        {

            // Pressing go clears sticky brakes at once.
            if ( goButton.isDown)
            {
                setStickyBrakes(false);
            }


            if ( !stopButton.isDown && goButton.isDown && c.GetIsWheelOnGround(c.RearWheel).GetState() )
            {
                goTimer += Time.deltaTime;
            }
            else
            {
                goTimer = 0f;
            }


            force = c.Phys.Go.Force.value();
            initialForce = c.Phys.Go.InitialForceMultiplier.value();
            accelTime = c.Phys.Go.AccelTime.value();
            topSpeed = c.Phys.Go.TopSpeed.value();


            if (!stopButton.isDown && goButton.isDown && c.GetIsWheelOnGround(c.RearWheel).GetState())
            {
                // Hold ratio: goTimer 0.25 with AccelTime 0.5 gives 0.5, and any hold longer than
                // AccelTime gives 1. Remap places the ratio between InitialForceMultiplier and
                // Force, and the result is scaled by the fixed step.
                pedalForce = Mathf.Clamp(goTimer, 0f, accelTime);
                pedalForce = pedalForce / accelTime;
                pedalForce = ComponentExtensions.Remap(pedalForce, 0f, 1f, initialForce, force);
                pedalForce = pedalForce * Time.fixedDeltaTime;
            }
            else
            {
                // A fixed 1% of Force. It is used when go is held but the rear wheel is off the
                // ground, since the torque below does not check contact.
                pedalForce = force * 0.01f;
            }


            if (c.GetIsWheelOnGround(c.RearWheel).GetState())
            {
                // Averages the rear wheel's ground angle over half a second of steps, which is 25
                // samples at a 0.02-second step. Leaving the ground clears the average, and
                // groundAngle keeps its last value.
                groundAngleSmooth.setCount((int)(0.5f / Time.fixedDeltaTime));
                groundAngleSmooth.addValue(c.GetIsWheelOnGround(c.RearWheel).GetGroundAngle());
                groundAngle = groundAngleSmooth.getValue();

            }
            else
            {
                groundAngleSmooth.clear();
            }


            if (!stopButton.isDown && goButton.isDown && pathComponent.GetSpeed() < topSpeed)
            {
                // Only positive angles scale the torque. The angle is clamped to 5 to 45, remapped
                // from that range onto 1 to 0.4, and clamped to 0 to 1. Zero or negative angles
                // keep a multiplier of 1.
                groundAngleRatio = Mathf.Clamp(groundAngle, goMinClampAngle, goMaxClampAngle);
                groundAngleMultiplier = 1f;

                if (groundAngle > 0f)
                {
                    groundAngleRatio = ComponentExtensions.Remap(groundAngleRatio, goMinClampAngle, goMaxClampAngle, 1f, 0.4f);
                    groundAngleRatio = Mathf.Clamp(groundAngleRatio, 0f, 1f);

                    groundAngleMultiplier = groundAngleRatio;

                }

                c.GetRigidBody(c.RearWheel).AddRelativeTorque(Vector3.right * pedalForce * groundAngleMultiplier);
            }

        }

        /*
         * Active torso when not in mid air
         * ensure rolling is angular
         * and braking is a locked backwards direction
         */
        private void EnableTorsoPhysics()
        {
            // The torso joint may move vertically within limits only while grounded and not
            // pressing go. Airborne or pedalling, it is locked.
            if ((c.GetIsWheelOnGround(c.RearWheel).GetState() || c.GetIsWheelOnGround(c.FrontWheel).GetState() || c.GetIsWheelOnGround(c.BashGuard).GetState()) && !goButton.isDown)
            {
                c.GetConfigurableJoint(c.PhysicsTorso).yMotion = ConfigurableJointMotion.Limited;
            }
            else
            {
                c.GetConfigurableJoint(c.PhysicsTorso).yMotion = ConfigurableJointMotion.Locked;
            }



        }


        bool stickyBrakes = false;
        float stickyBrakesOnChangeTime;
        /// <summary>
        /// Sticky brakes lapse 0.25 seconds of unscaled time after the last setStickyBrakes call.
        /// Stop refreshes them every step that stop is held on the ground below a horizontal speed
        /// of 1, so they hold for up to 0.25 seconds after release.
        /// </summary>
        public bool getStickyBrakes()
        {

            if ( (Time.unscaledTime - stickyBrakesOnChangeTime) > 0.25 )
            {
                stickyBrakes = false;
            }


            return stickyBrakes;
        }


        public void setStickyBrakes(bool state)
        {
            stickyBrakes = state;
            stickyBrakesOnChangeTime = Time.unscaledTime;
        }


        float brakeCoefficient;
        float pinchThreshold;
        float ditheredBraking;
        bool releaseBrakes;
        public delegate void OnBrakePress();
        public event OnBrakePress onBrakePress;

        public void onBrakePressEvent()
        {
            if (onBrakePress != null) { onBrakePress(); }
        }

        /// <summary>
        /// Applies or releases the brakes. Braking needs stop held, forceLockUp or sticky brakes,
        /// plus ground contact and an expired brakeOffTimer. It damps both wheels' spin, and when
        /// DitheredLockBraking is exactly 1 it also damps rear velocity and locks rotation on
        /// grounded wheels. Every other path frees both wheels' constraints.
        /// </summary>
        private void Stop(bool forceLockUp)
        {
            // brakeOffTimer counts down from 0.2 after a jump and may end slightly below zero.
            if (brakeOffTimer >= 0f)
            {
                brakeOffTimer -= Time.deltaTime;
            }


            brakeCoefficient = c.Phys.Stop.BrakeCoefficient.value();
            pinchThreshold = c.Phys.Stop.PinchThreshold.value();
            ditheredBraking = c.Phys.Stop.DitheredLockBraking.value();
            releaseBrakes = false;



            // Brakemode coef
            if (c.GetIsWheelOnGround(c.RearWheel).GetState() || c.GetIsWheelOnGround(c.FrontWheel).GetState() || c.GetIsWheelOnGround(c.BashGuard).GetState())
            {
                // Stop held on the ground at a horizontal speed below 1 turns sticky brakes on.
                // Leaving the ground, or the post-jump window, turns them off.
                if ( stopButton.isDown && pathComponent.GetHorizontalSpeed() < 1f)
                {
                    setStickyBrakes(true);
                }

            }
            else
            {
                setStickyBrakes(false);
            }


            if (brakeOffTimer > 0f)
            {
                setStickyBrakes(false);
            }



            /*
             * Setup forces when braking,
             * Everything should be braking at this point
             * Pinch is the limit before it starts sliding
             */

            if (stopButton.isDown || forceLockUp || getStickyBrakes())
            {
                inBrakeMode = true;
            }
            else
            {
                inBrakeMode = false;

            }


            if (stopButton.isDown || forceLockUp || getStickyBrakes())
            {
                if (c.GetIsWheelOnGround(c.RearWheel).GetState() || c.GetIsWheelOnGround(c.FrontWheel).GetState() || c.GetIsWheelOnGround(c.BashGuard).GetState())
                {

                    if (brakeOffTimer <= 0f)
                    {

                        // braking
                        if (stopButton.isDown)
                        {
                            // The brake-press event fires on each braking step while stop is held,
                            // but not for sticky or forced braking.
                            onBrakePressEvent();
                        }

                        // With BrakeCoefficient 5 at a 0.02-second step, 0.9 of the spin is kept
                        // each step. A coefficient of 50 or more stops it in a single step.
                        c.GetRigidBody(c.FrontWheel).angularVelocity *= 1f - Mathf.Clamp01(brakeCoefficient * Time.fixedDeltaTime); // front wheel rotation speed
                        c.GetRigidBody(c.RearWheel).angularVelocity *= 1f - Mathf.Clamp01(brakeCoefficient * Time.fixedDeltaTime);


                        // Any value other than exactly 1 releases the constraints after the spin
                        // has been damped.
                        if (ditheredBraking == 1f)
                        {
                            if (c.GetIsWheelOnGround(c.RearWheel).GetState())
                            {
                                c.GetRigidBody(c.RearWheel).velocity *= 1f - Mathf.Clamp01(brakeCoefficient * Time.fixedDeltaTime); // rear wheel translation speed

                                c.GetRigidBody(c.RearWheel).constraints = RigidbodyConstraints.FreezeRotationX; //rear lock
                            }

                            if (c.GetIsWheelOnGround(c.FrontWheel).GetState())
                            {
                                c.GetRigidBody(c.FrontWheel).constraints = RigidbodyConstraints.FreezeRotationX; // front lock
                            }
                        }
                        else
                        {
                            releaseBrakes = true;
                        }
                    }
                    else
                    {
                        releaseBrakes = true;
                    }

                }
                else
                {
                    releaseBrakes = true;
                }

            }
            else
            {
                releaseBrakes = true;
            }




            /*
             * Release
             * we are on the floor and not pinched, so we just release all the constraints and move
             */
            if (releaseBrakes)
            {
                c.GetRigidBody(c.FrontWheel).constraints = RigidbodyConstraints.None;
                c.GetRigidBody(c.RearWheel).constraints = RigidbodyConstraints.None;
            }
        }


        float tuckEnergy;
        float applyTuckForce;
        float tuckForcesYPrevious;

        /// <summary>
        /// While airborne, each step's change in stick y, clamped to 0 to 1, is added to
        /// tuckEnergy. Each change is applied as an upward impulse on LeanCenter at the COG until
        /// the total reaches 1, and ground contact resets the total. With changes of 0.4 per step,
        /// impulses apply on the first two steps (0.4, 0.8) but not the third (1.2).
        /// </summary>
        private void TuckForces()
        {
            if (c.GetIsWheelOnGround(c.FrontWheel).GetState() || c.GetIsWheelOnGround(c.RearWheel).GetState() || c.GetIsWheelOnGround(c.BashGuard).GetState())
            {
                tuckEnergy = 0f;
            }
            else
            {

                // Half of JumpPowerRolling per unit of stick change.
                float tuckForceMultiplier = c.Phys.Jump.JumpPowerRolling.value() * 0.5f;

                applyTuckForce = Mathf.Clamp(Mathf.Abs(leftJoystick.y - jumpYPrevious), 0f, 1f);

                tuckEnergy += applyTuckForce;

                if (tuckEnergy < 1f)
                {

                    c.GetRigidBody(c.LeanCenter).AddForceAtPosition(Vector3.up * tuckForceMultiplier * applyTuckForce, c.COGReference.transform.position, ForceMode.Impulse);

                }

            }
        }


        #endregion


        #region LEAN

        /* Set up up our variables for leaning
         * for lean sets up our variables because we need to 
         * do some calculation on the joystick
         */
        bool previousJumpButtonState = false;

        float leanX;
        float leanPressTime;
        float leanTouchUpTime;

        float leanXPrevious;
        bool leanPressPrevious;
        float leanTouchUpTimePrevious;

        float jumpX;
        float jumpPressTime;
        float jumpTouchUpTime;

        float jumpXPrevious;
        float jumpYPrevious;
        float jumpMagnitudePrevious;
        bool jumpPressPrevious;
        float jumpTouchUpTimePrevious;


        /// <summary>
        /// Pushes LeanCenter with opposing forces along its up axis at the rear and front wheel
        /// positions, scaled by stick x, which pitches the bike. Ground and air use separate
        /// strengths and angular velocity caps.
        /// </summary>
        void Lean()
        {

            float leanXGround = c.Phys.Lean.LeanGround.valueNormalized();
            float leanXAir = c.Phys.Lean.LeanAir.valueNormalized();
            float maxAngularVelocityGround = c.Phys.Lean.MaxAngularVelGround.value();
            float maxAngularVelocityAir = c.Phys.Lean.MaxAngularVelAir.value();

            float leanXBrakingFront = 0f;
            float leanXBrakingRear = 0f;

            // Pushing the stick up past 0.5 clears sticky brakes.
            if (leftJoystick.y > 0.5)
            {
                setStickyBrakes(false);
            }

            if (c.GetIsWheelOnGround(c.FrontWheel).GetState() || c.GetIsWheelOnGround(c.RearWheel).GetState() || c.GetIsWheelOnGround(c.BashGuard).GetState())
            {
                leanXBrakingFront = leanXGround;
                leanXBrakingRear = leanXGround;

                // With the stick near rest, the cap is raised to 99999, so the lean settings do
                // not limit rotation.
                if (leftJoystick.magnitude > 0.1f)
                {
                    c.GetRigidBody(c.LeanCenter).maxAngularVelocity = maxAngularVelocityGround;
                }
                else
                {
                    c.GetRigidBody(c.LeanCenter).maxAngularVelocity = 99999f;
                }

            }
            else
            {
                leanXBrakingFront = leanXAir;
                leanXBrakingRear = leanXAir;

                if (leftJoystick.magnitude > 0.1f)
                {
                    c.GetRigidBody(c.LeanCenter).maxAngularVelocity = maxAngularVelocityAir;
                }
                else
                {
                    c.GetRigidBody(c.LeanCenter).maxAngularVelocity = 99999f;
                }
            }

            // Braking with only the rear wheel down applies only the front-position force. Braking
            // with only the front wheel down applies the full rear force and half the front force.
            // All other cases apply both forces equally.
            if (stopButton.isDown && c.GetIsWheelOnGround(c.RearWheel).GetState() && !c.GetIsWheelOnGround(c.FrontWheel).GetState() && !c.GetIsWheelOnGround(c.BashGuard).GetState())
            {
                c.GetRigidBody(c.LeanCenter).AddForceAtPosition(c.LeanCenter.transform.up * leftJoystick.x * -leanXBrakingFront, c.FrontWheel.transform.position, ForceMode.Force);
            }
            else if (stopButton.isDown && !c.GetIsWheelOnGround(c.RearWheel).GetState() && c.GetIsWheelOnGround(c.FrontWheel).GetState() && !c.GetIsWheelOnGround(c.BashGuard).GetState())
            {
                c.GetRigidBody(c.LeanCenter).AddForceAtPosition(c.LeanCenter.transform.up * leftJoystick.x * leanXBrakingRear, c.RearWheel.transform.position, ForceMode.Force);
                c.GetRigidBody(c.LeanCenter).AddForceAtPosition(c.LeanCenter.transform.up * leftJoystick.x * -leanXBrakingFront * 0.5f, c.FrontWheel.transform.position, ForceMode.Force);
            }
            else
            {
                c.GetRigidBody(c.LeanCenter).AddForceAtPosition(c.LeanCenter.transform.up * leftJoystick.x * leanXBrakingRear, c.RearWheel.transform.position, ForceMode.Force); // forces
                c.GetRigidBody(c.LeanCenter).AddForceAtPosition(c.LeanCenter.transform.up * leftJoystick.x * -leanXBrakingFront, c.FrontWheel.transform.position, ForceMode.Force);
            }

        }


        #endregion


        #region JUMP

        /// <summary>
        /// The jump area is any stick y below -0.05.
        /// </summary>
        private bool controlCheckJumpArea(float controlYValue)
        {
            if (controlYValue < -0.05f)
            {
                return true;
            }
            return false;
        }

        float jump_minTime = 0f;
        /// <summary>
        /// Grows while touchUpTime is zero and the stick is in the jump area. It resets to zero
        /// when touchUpTime is nonzero and otherwise holds its value.
        /// </summary>
        float jumpTouchTimer = 0f;
        float jumpTouchTimerPrevious = 0f;
        bool doJump;


        private float jump_maxTime = 0.35f;
        private float jump_minPower = 0.6f;
        private float jump_maxPower = 1f;

        /// <summary>
        /// Finds the step on which a jump release happens and sends its power to c. A release needs
        /// no jump in progress, a nonzero touchUpTime, a timer that was nonzero last step and is
        /// zero now, last step's y in the jump area, and lazy ground contact.
        /// </summary>
        private void JumpPower()
        {

            if (Mathf.Approximately(leftJoystick.touchUpTime, 0f))
            {

                if (controlCheckJumpArea(leftJoystick.y))
                {
                    jumpTouchTimer += Time.deltaTime;
                }

            }
            else
            {
                jumpTouchTimer = 0f;
            }


            // Reset every step, so a nonzero power exists only on the release step itself.
            potentialJumpPower = 0f;


            if (!c.GetJumpState())
            {

                // Option #1 - Touching, and testing following a release


                /*
                 * Detect an area of the screen to start a jump from
                 */
                if (Mathf.Approximately(potentialJumpPower, 0f))
                {
                    if (!Mathf.Approximately(leftJoystick.touchUpTime, 0f))
                    {
                        if (!Mathf.Approximately(jumpTouchTimerPrevious, jumpTouchTimer))
                        {
                            if (Mathf.Approximately(jumpTouchTimer, 0f))
                            {

                                if (controlCheckJumpArea(jumpYPrevious))
                                {
                                    // All three contacts are checked with GetStateLazy and
                                    // lazyDelay.
                                    if (c.GetIsWheelOnGround(c.RearWheel).GetStateLazy(lazyDelay) || c.GetIsWheelOnGround(c.FrontWheel).GetStateLazy(lazyDelay) || c.GetIsWheelOnGround(c.BashGuard).GetStateLazy(lazyDelay))
                                    {

                                        float jumpMultiplier = 1f;

                                        // Multipliers: both wheels 0.9, rear only 1, front only
                                        // 0.6, bash guard only 1.
                                        if (c.GetIsWheelOnGround(c.FrontWheel).GetStateLazy(lazyDelay) && c.GetIsWheelOnGround(c.RearWheel).GetStateLazy(lazyDelay))
                                        {

                                            jumpMultiplier = jumpMultiplier * 0.9f;

                                        }
                                        else if (c.GetIsWheelOnGround(c.RearWheel).GetStateLazy(lazyDelay))
                                        {

                                            jumpMultiplier = jumpMultiplier * 1f;

                                        }
                                        else if (c.GetIsWheelOnGround(c.FrontWheel).GetStateLazy(lazyDelay))
                                        {

                                            jumpMultiplier = jumpMultiplier * 0.6f;

                                        }
                                        else if (c.GetIsWheelOnGround(c.BashGuard).GetStateLazy(lazyDelay))
                                        {

                                            jumpMultiplier = jumpMultiplier * 1f;

                                        }
                                        else
                                        {

                                            jumpMultiplier = jumpMultiplier * 1f;

                                        }

                                        // Uses last step's stick magnitude squared. A magnitude of
                                        // 0.8 on both wheels gives 0.9 × 0.64 = 0.576, which is
                                        // remapped from 0.1–0.8 onto jump_minPower–jump_maxPower
                                        // and clamped to 0 to 1.
                                        potentialJumpPower = jumpMultiplier * Mathf.Pow(jumpMagnitudePrevious, 2f);

                                        potentialJumpPower = ComponentExtensions.Remap(potentialJumpPower, 0.1f, 0.8f, jump_minPower, jump_maxPower);
                                        potentialJumpPower = Mathf.Clamp(potentialJumpPower, 0f, 1f);

                                    }
                                }

                            }
                        }
                    }
                }

            }

            // Written every step, so c sees zero except on a release step.
            c.SetJumpPower(potentialJumpPower);
        }


        /// <summary>
        /// Returns true under the release conditions JumpPower uses, reading last y from
        /// leftJoystick.PreviousJoystickState. It returns false while potentialJumpPower is
        /// nonzero.
        /// </summary>
        bool isJumpingPossible()
        {

            if (!c.GetJumpState())
            {

                // Option #1 - Touching, and testing following a release


                /*
                 * Detect an area of the screen to start a jump from
                 */
                if (Mathf.Approximately(potentialJumpPower, 0f))
                {
                    if (!Mathf.Approximately(leftJoystick.touchUpTime, 0f))
                    {
                        if (!Mathf.Approximately(jumpTouchTimerPrevious, jumpTouchTimer))
                        {
                            if (Mathf.Approximately(jumpTouchTimer, 0f))
                            {

                                if (controlCheckJumpArea(leftJoystick.PreviousJoystickState.y))
                                {
                                    if (c.GetIsWheelOnGround(c.RearWheel).GetStateLazy(lazyDelay) || c.GetIsWheelOnGround(c.FrontWheel).GetStateLazy(lazyDelay) || c.GetIsWheelOnGround(c.BashGuard).GetStateLazy(lazyDelay))
                                    {
                                        return true;

                                    }
                                }

                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// After the delay, splits the impulse into horizontal and vertical parts and reduces each
        /// by the rider's momentum along the path. Each part is kept between KickerBoost times
        /// itself and its full size, then applied.
        /// </summary>
        IEnumerator delayedJump(Vector3 jumpVar, GameObject positionReference, float delay)
        {

            yield return new WaitForSeconds(delay);

            float jumpMagnitude = jumpVar.magnitude;
            Vector3 jumpVectorHorizontal = new Vector3(jumpVar.x, 0f, jumpVar.z);
            Vector3 jumpVectorVertical = new Vector3(0f, jumpVar.y, 0f);

            float jumpMagnitudeHorizontal = jumpVectorHorizontal.magnitude;
            float jumpMagnitudeVertical = jumpVectorVertical.magnitude;

            // Momentum is combinedMass times path speed; the fixedDeltaTime factors cancel.
            float kickerMagnitudeHorizontal = this.combinedMass * ((pathComponent.GetHorizontalSpeed() * Time.fixedDeltaTime) / Time.fixedDeltaTime);
            float kickerMagnitudeVertical = this.combinedMass * ((pathComponent.GetVerticalSpeed() * Time.fixedDeltaTime) / Time.fixedDeltaTime);

            // Downward vertical speed never adds to the vertical part.
            if ( kickerMagnitudeVertical < 0f)
            {
                kickerMagnitudeVertical = 0f;
            }

            float minJumpMultiplierHorizontal = c.Phys.Jump.KickerBoost.value();
            float minJumpMultiplierVertical = c.Phys.Jump.KickerBoost.value();

            float minJumpMagnitudeHorizontal = jumpMagnitudeHorizontal * minJumpMultiplierHorizontal;
            float minJumpMagnitudeVertical = jumpMagnitudeVertical * minJumpMultiplierVertical;
            
            // With a horizontal part of 10, momentum 8 and KickerBoost 0.5, 10 − 8 = 2 is raised
            // to the minimum of 5. With momentum 3 the part stays at 7.
            float clampedJumpMagnitudeHorizontal = Mathf.Clamp((jumpMagnitudeHorizontal - kickerMagnitudeHorizontal), minJumpMagnitudeHorizontal, jumpMagnitudeHorizontal);
            float clampedJumpMagnitudeVertical = Mathf.Clamp((jumpMagnitudeVertical - kickerMagnitudeVertical), minJumpMagnitudeVertical, jumpMagnitudeVertical);
            

            // Zero-length parts are skipped, which avoids dividing by zero. Other parts keep their
            // direction at the new length.
            if (jumpVectorHorizontal.magnitude > 0f)
            {
                jumpVectorHorizontal /= jumpVectorHorizontal.magnitude;
                jumpVectorHorizontal *= clampedJumpMagnitudeHorizontal;
            }


            if (jumpVectorVertical.magnitude > 0f)
            {
                jumpVectorVertical /= jumpVectorVertical.magnitude;
                jumpVectorVertical *= clampedJumpMagnitudeVertical;
            }


            jumpVar = jumpVectorHorizontal + jumpVectorVertical;


            // A front-wheel jump splits the impulse: 20% at the front wheel and 80% on LeanCenter
            // at the COG. Otherwise the whole impulse goes to LeanCenter at the reference
            // position.
            if (positionReference == c.FrontWheel)
            {

                c.GetRigidBody(c.FrontWheel).AddForceAtPosition(jumpVar * 0.2f, c.FrontWheel.transform.position, ForceMode.Impulse);
                c.GetRigidBody(c.LeanCenter).AddForceAtPosition(jumpVar * 0.8f, c.COGReference.transform.position, ForceMode.Impulse);
            }
            else
            {

                c.GetRigidBody(c.LeanCenter).AddForceAtPosition(jumpVar, positionReference.transform.position, ForceMode.Impulse);
            }

            // Launching clears sticky brakes.
            setStickyBrakes(false);

        }

        Vector3 jumpVector;
        bool isFrontWheelJump;
        CharacterLookup.JumpFromStateList jumpFromState = CharacterLookup.JumpFromStateList.None;

        /// <summary>
        /// Picks a launch direction from contacts and buttons. With stop or sticky brakes it blends
        /// forward and up by contact. Otherwise it points straight up, or tilts forward when go is
        /// held with the rear wheel lazily grounded. Normalising at the end means the weights set
        /// only the direction, and Jump scales the length.
        /// </summary>
        Vector3 JumpVector()
        {


            this.jumpVector = new Vector3();

            if (stopButton.isDown || getStickyBrakes())
            {

                Vector3 cFwd = c.LeanCenter.transform.forward;

                if (c.GetIsWheelOnGround(c.FrontWheel).GetState() && c.GetIsWheelOnGround(c.RearWheel).GetState())
                {

                    jumpVector = ((cFwd * 0.6f) + (Vector3.up * 0.4f));
                    this.jumpFromState = CharacterLookup.JumpFromStateList.Both;
                }
                else if (c.GetIsWheelOnGround(c.RearWheel).GetState() && !c.GetIsWheelOnGround(c.FrontWheel).GetState())
                {

                    jumpVector = ((cFwd * 0.7f) + (Vector3.up * 0.3f));
                    this.jumpFromState = CharacterLookup.JumpFromStateList.Rear;

                }
                else if (c.GetIsWheelOnGround(c.FrontWheel).GetState() && !c.GetIsWheelOnGround(c.RearWheel).GetState())
                {
                    cFwd = c.LeanCenter.transform.forward;
                    // Clamping forward y to 0 to 1 means a downward-pointing forward adds no
                    // downward part to the blend.
                    cFwd = new Vector3(cFwd.x, Mathf.Clamp01(cFwd.y), cFwd.z);
                    cFwd = cFwd.normalized;

                    jumpVector = ((cFwd * 0.5f) + (Vector3.up * 0.5f));
                    this.jumpFromState = CharacterLookup.JumpFromStateList.Front;

                }
                else if (c.GetIsWheelOnGround(c.BashGuard).GetState())
                {
                    jumpVector = ((cFwd * 0.2f) + (Vector3.up * 0.8f));
                    this.jumpFromState = CharacterLookup.JumpFromStateList.Both;
                }


                else
                {
                    jumpVector = ((cFwd * 0.6f) + (Vector3.up * 0.4f));
                    this.jumpFromState = CharacterLookup.JumpFromStateList.Both;
                }

            }
            else
            {

                // On a straight-up launch, jumpFromState keeps whatever value it had before.
                jumpVector = Vector3.up;

                if (goButton.isDown && c.GetIsWheelOnGround(c.RearWheel).GetStateLazy(lazyDelay))
                {

                    Vector3 cFwd = c.LeanCenter.transform.forward;
                    jumpVector = (cFwd * 0.3f) + (Vector3.up * 0.7f);
                    this.jumpFromState = CharacterLookup.JumpFromStateList.Rear;

                }

            }


            jumpVector = jumpVector.normalized;


            return jumpVector;
        }


        /// <summary>
        /// The front wheel takes the impulse only for a braking jump with just the front wheel
        /// down. Every other jump uses the COG reference.
        /// </summary>
        GameObject JumpApplyTo()
        {
            if (stopButton.isDown && c.GetIsWheelOnGround(c.FrontWheel).GetState() && !c.GetIsWheelOnGround(c.RearWheel).GetState())
            {
                return c.FrontWheel;
            }

            return c.COGReference;

        }

        Vector3 jumpVector_frontSwap;
        Vector3 applyJumpForceTo_frontSwap;

        Vector3 applyJumpForceTo;

        /// <summary>
        /// Launches when JumpPower found a release this step and more than 0.1 seconds has passed
        /// since the last launch. The normalised direction is scaled by potentialJumpPower times
        /// JumpPowerBraking or JumpPowerRolling, and the impulse is applied by the delayedJump
        /// coroutine.
        /// </summary>
        void Jump()
        {

            if ( potentialJumpPower != 0 && timeSinceLastJump > 0.1f )
            {

                float jumpMultiplier = 0f;
                if ( stopButton.isDown || getStickyBrakes() )
                {
                    jumpMultiplier = c.Phys.Jump.JumpPowerBraking.value();
                }
                else
                {
                    jumpMultiplier = c.Phys.Jump.JumpPowerRolling.value();
                }

                float jumpPower = potentialJumpPower * jumpMultiplier;

                jumpVector = this.JumpVector();
                jumpVector *= jumpPower;

                c.GetRigidBody(c.FrontWheel).freezeRotation = false;
                c.GetRigidBody(c.RearWheel).freezeRotation = false;

                float jumpDelay = 0f;
                StartCoroutine(delayedJump(jumpVector, JumpApplyTo(), jumpDelay));

                // Jump state and the 0.2-second brakeOffTimer are set before the coroutine applies
                // force. The timer holds off braking and stops UpdateStates from ending the jump
                // while the wheels still touch.
                c.SetJumpState(true);
                c.SetJumpFromState(this.jumpFromState);

                potentialJumpPower = 0f;

                brakeOffTimer = 0.2f;
                timeSinceLastJump = 0f;

            }

        }

        #endregion




        #region EVENTHANDLER


        /// <summary>
        /// Raises sound events each step after setup: coasting, brake squeal, landing impact and
        /// rolling level. Wheel angular velocity is converted with Rad2Deg and divided by 1500, so
        /// 30 gives about 1719 and a level of about 1.15, with no clamp.
        /// </summary>
        public void MiscEventHandler()
        {

            freewheelCoastingSpeed = 0f;
            // Coasting is zero while paused, pedalling or braking. While crashed, it reads the
            // ragdoll's rear wheel instead.
            if ( Time.timeScale > 0f && !goButton.isDown && !stopButton.isDown )
            {
                if (!c.GetCrashState())
                {
                    freewheelCoastingSpeed = (c.GetIsWheelOnGround(c.RearWheel).GetAngularVelocity() * Mathf.Rad2Deg) / 1500;
                }
                else
                {
                    freewheelCoastingSpeed = (c.getRagDollRigidbodyFromKeyword("RearWheel").angularVelocity.magnitude * Mathf.Rad2Deg) / 1500;
                }
            }
            onFreewheelCoastEvent();


            // Brake sound plays while stop is held and the two wheels' angular velocity deltas sum
            // to less than −4. The level is the absolute sum over 10, clamped to 1, so −6 gives
            // 0.6.
            if (stopButton.isDown && c.GetIsWheelOnGround(c.RearWheel).GetAngularVelocityDelta() + c.GetIsWheelOnGround(c.FrontWheel).GetAngularVelocityDelta() < -4f)
            {
                float magnitudeNormalized = Mathf.Clamp01(Mathf.Abs(c.GetIsWheelOnGround(c.RearWheel).GetAngularVelocityDelta() + c.GetIsWheelOnGround(c.FrontWheel).GetAngularVelocityDelta()) / 10f);

                onBrakeSoundEvent(magnitudeNormalized);
            }

            // Impact intensity is the sum of both wheels' landing intensities.
            if (c.GetIsWheelOnGround(c.RearWheel).IsLanding() || c.GetIsWheelOnGround(c.FrontWheel).IsLanding())
            {
                onWheelImpactEvent(c.GetIsWheelOnGround(c.FrontWheel).landingIntensity() + c.GetIsWheelOnGround(c.RearWheel).landingIntensity());
            }



            // The rolling level is the larger of the two wheels' levels.
            if (c.GetIsWheelOnGround(c.RearWheel).onGround || c.GetIsWheelOnGround(c.FrontWheel).onGround)
            {
                onWheelsRollingEvent(Mathf.Max((c.GetIsWheelOnGround(c.RearWheel).GetAngularVelocity() * Mathf.Rad2Deg) / 1500, (c.GetIsWheelOnGround(c.FrontWheel).GetAngularVelocity() * Mathf.Rad2Deg) / 1500));

            }
            else
            {
                onWheelsRollingEvent(0f);
            }

        }

        private void onBrakeSoundEvent(float level)
        {
            if (onBrakeSound != null) { onBrakeSound(level); }
        }

        private void onWheelImpactEvent(float intensity)
        {

            if (onWheelImpact != null) { onWheelImpact(intensity); }
        }

        private void onWheelsRollingEvent(float level)
        {
            if (onWheelsRolling != null) { onWheelsRolling(level); }

        }

        /// <summary>
        /// Last coasting level computed by MiscEventHandler, also passed to onFreewheelCoast.
        /// </summary>
        public float freewheelCoastingSpeed = 0f;

        public delegate void OnFreewheelCoast(float speedVar);
        public event OnFreewheelCoast onFreewheelCoast;

        public void onFreewheelCoastEvent()
        {

            if (onFreewheelCoast != null) { onFreewheelCoast(freewheelCoastingSpeed); }
        }



        #endregion


        #region HELPERS


        /// <summary>
        /// Assumes success and clears verifySetup if any lookup throws. Only links still null are
        /// retried, so links found earlier are kept.
        /// </summary>
        private void SetupLinks()
        {
            verifySetup = true;


            if (inputComponent == null) { try { inputComponent = InputComponent.Instance; } catch (Exception e) { Debug.Log(e); verifySetup = false; } }

            if (cp == null) { try { cp = Checkpoints.Instance; } catch (Exception e) { Debug.Log(e); verifySetup = false; } }

            if (pathComponent == null) { try { pathComponent = PathComponent.Instance; } catch (Exception e) { Debug.Log(e); verifySetup = false; } }

            if (swipeState == null) { try { swipeState = InputComponent.swipeState; } catch (Exception e) { Debug.Log(e); verifySetup = false; } }

            if (leftJoystick == null) { try { leftJoystick = InputComponent.leftJoystickState; } catch (Exception e) { Debug.Log(e); verifySetup = false; } }
            if (goButton == null) { try { goButton = InputComponent.goButtonState; } catch (Exception e) { Debug.Log(e); verifySetup = false; } }
            if (stopButton == null) { try { stopButton = InputComponent.stopButtonState; } catch (Exception e) { Debug.Log(e); verifySetup = false; } }


            if (c == null) { try { c = CharacterLookup.Instance; } catch (Exception e) { Debug.Log(e); verifySetup = false; } }

        }

        /// <summary>
        /// Runs right after the links are found. It clears jump and go state, caps wheel spin at 50
        /// and depenetration speed at 2, computes the COG and places the rider at the checkpoint
        /// reset point. An exception clears verifySetup, so links and states are retried on the
        /// next step.
        /// </summary>
        private void SetupStates()
        {
            verifySetup = true;
            firstRun = true;

            try
            {
                c.SetJumpState(false);

                inBrakeMode = false;
                potentialJumpPower = 0f;
                jumpTouchTimerPrevious = 0f;

                goTimer = 0f;
            
                c.GetRigidBody(c.RearWheel).maxAngularVelocity = 50f;
                c.GetRigidBody(c.FrontWheel).maxAngularVelocity = 50f;

                c.GetRigidBody(c.RearWheel).maxDepenetrationVelocity = 2f;
                c.GetRigidBody(c.FrontWheel).maxDepenetrationVelocity = 2f;


                previousJumpButtonState = false;
                jumpTouchTimer = 0f;
                doJump = false;
                jumpYPrevious = 0f;


                SetCOG();

                applyCheckpointResetDirection();
                applyCheckpointResetPosition();
            }
            catch (Exception e) { Debug.Log(e); verifySetup = false; }

        }

        /// <summary>
        /// Sets the spin offset from cp's reset direction, which also resets Spin's snap target.
        /// </summary>
        public void applyCheckpointResetDirection()
        {
            setPathRotationOffset(cp.RetrieveResetDirection());
        }

        public void applyCheckpointResetPosition()
        {
            c.PathCenter.transform.position = cp.RetrieveResetPosition();
        }

        /// <summary>
        /// Places the rider at cp's reverse start and sets firstRun, so the brakes stay locked
        /// until the next input.
        /// </summary>
        public void snapToReverseStart()
        {
            firstRun = true;
            c.PathCenter.transform.position = cp.RetrieveReverseStartPosition();
            setPathRotationOffset(cp.RetrieveReverseStartDirection());
        }

        /// <summary>
        /// Places COGReference at the mass-weighted average of the world centres of mass of the
        /// rigidbodies under LeanCenter, and stores their total mass. For example, masses 1 at x =
        /// 0 and 3 at x = 4 give x = 12 / 4 = 3.
        /// </summary>
        void SetCOG()
        {
             Rigidbody[] bodies = c.LeanCenter.GetComponentsInChildren<Rigidbody>();

            bodies[bodies.Length - 1] = this.c.LeanCenter.GetComponent<Rigidbody>();
            Vector3 position;

            position = Vector3.zero;
            combinedMass = 0f;
            foreach (Rigidbody body in bodies)
            {
                float mass = body.GetComponent<Rigidbody>().mass;
                position += body.worldCenterOfMass * mass;
                combinedMass += mass;
            }

            position /= combinedMass;

            c.COGReference.transform.position = position;

            // Draws a 50-unit upward ray at the COG in the scene view for one frame.
            Debug.DrawRay(c.COGReference.transform.position, new Vector3(0f,50f,0f), Color.blue);
        }



        #endregion




        #region DEBUGTOOL
        /// <summary>
        /// Maps each key to its curve's index in debugCurves.
        /// </summary>
        public Dictionary<string, int> debugCurvesLookup;
        public List<DebugCurveData> debugCurves;
        public bool debuggingMode;
        /// <summary>
        /// Records value against Time.time on a per-key curve, only in the editor and only on
        /// Windows or macOS editor or player platforms. A new key gets a curve appended and its
        /// index stored.
        /// </summary>
        public void debugCurveAddKey(string key, float value)
        {
            if (!debuggingMode)
            {
                return;
            }

            if (!Application.platform.Equals(RuntimePlatform.WindowsEditor) && !Application.platform.Equals(RuntimePlatform.OSXEditor) && !Application.platform.Equals(RuntimePlatform.WindowsPlayer) && !Application.platform.Equals(RuntimePlatform.OSXPlayer))
            {
                return;
            }

            if (!debugCurvesLookup.ContainsKey(key))
            {
                DebugCurveData debugCurveData = new DebugCurveData();
                debugCurveData.description = key;
                debugCurveData.curve = new AnimationCurve();
                debugCurveData.curve.keys = null;

                debugCurves.Add(debugCurveData);
                debugCurvesLookup[key] = debugCurves.Count - 1;
            }

            debugCurves[debugCurvesLookup[key]].curve.AddKey(Time.time, value);
            // AnimationCurve.keys returns a copy, so the newest key's tangent mode is changed on
            // the copy and the array is written back.
            Keyframe[] curveKeys = debugCurves[debugCurvesLookup[key]].curve.keys;
            curveKeys[curveKeys.Length - 1].tangentMode = 21;
            debugCurves[debugCurvesLookup[key]].curve.keys = curveKeys;
        }

        #endregion
    }
}
