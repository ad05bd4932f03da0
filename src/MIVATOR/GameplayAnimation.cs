/*
 * Drives the rider and bike animation procedurally each physics step, reading joystick and button
 * state from InputComponent and writing local positions and rotations onto animation transforms
 * reached through c. FixedUpdate runs a fixed chain once SetupLinks has found every link. Wheel
 * spin feeds Pedaling, whose crank angle and pedal height feed body bob, pedal kick and pedal
 * leaning. BodyPosition's result feeds BodyPositionJump, and BodyPositionApply blends both onto
 * the torso. Side lean and fork steering run only while gameplay is active and uncrashed.
 * StateTracking records jump and crash state last for the next step, and a crash-reset event
 * zeroes the lean and fork.
 */
using UnityEngine;
using Utilities;

namespace MIVATOR
{
    public class GameplayAnimation : UnitySingleton<GameplayAnimation>
    {
        /// <summary>
        /// Set by SetupLinks and false if any lookup threw; FixedUpdate does nothing at all while
        /// it is false.
        /// </summary>
        private bool verifySetup;

        /// <summary>
        /// Resolved once in SetupLinks and read by nearly every step method below.
        /// </summary>
        private CharacterLookup c;
        private InputComponent inputComponent;
        private PathComponent pathComponent;
        /// <summary>
        /// Shared input state objects fetched from InputComponent; they are read live each step,
        /// not copied.
        /// </summary>
        private InputComponent.JoystickState leftJoystick = null;
        private InputComponent.ButtonState goButton = null;
        private InputComponent.ButtonState stopButton = null;
        private InputComponent.SwipeState swipeState = null;

        /// <summary>
        /// Exposed in the Inspector so the mirrored joystick values from SetProxyJoystick can be
        /// watched while playing.
        /// </summary>
        [SerializeField]
        public JoystickProxy joystickProxy;

        //Animation states
        private bool previousJumpState;
        /// <summary>
        /// Crash state from the end of the previous step; FixedUpdate's lean gate checks it so
        /// leaning stays off for one step after a crash clears.
        /// </summary>
        private bool previousCrashState;

        //Body position
        private Vector3 bodyPosition;
        private Vector3 bodyPositionMax;
        private Quaternion bodyRotation;
        private Quaternion bodyRotationNeutralQuaternion;
        /// <summary>
        /// Evaluated from c.Anim.bodyPositionLookup in BodyPosition, then overwritten from
        /// c.Anim.bodyRotationLookup in BodyRotation.
        /// </summary>
        private float curveValue;
        private float curveValueMin;
        private float curveValueMax;
        /// <summary>
        /// Stick direction in degrees as produced by GetAngle; BodyPositionJump animates it in the
        /// air and BodyRotation consumes it.
        /// </summary>
        private float angle = 0;
        private float angleMin = 0;
        private float angleMax = 0;

        /// <summary>
        /// Smoothed stick values written by SmoothInput; BodyPosition may scale y further before
        /// using it.
        /// </summary>
        private float x;
        private float y;

        /// <summary>
        /// Stick offset captured while charging a jump; BodyPositionJump builds its takeoff targets
        /// from these.
        /// </summary>
        private float yCharge;
        private float xCharge;

        private float xPrevious;
        private float yPrevious;
        /// <summary>
        /// SineEase of stick magnitude at the last downward pull; scales the proportional jump
        /// peak.
        /// </summary>
        private float potentialJumpPowerPrevious;

        private float magnitude = 0;
        private float magnitudeSmoothPrevious = 0;
        private float magnitudeSmooth = 0;

        private float jumpAnimMultiplier;
        private float magnitudeMin;
        private float magnitudeMax;

        //Body position jump
        private Vector3 bodyPositionJump;
        /// <summary>
        /// Torso position the airborne blend starts from, kept so switching between stick-held and
        /// released air poses does not pop.
        /// </summary>
        private Vector3 bodyPositionJumpBuffer;
        /// <summary>
        /// Last torso position while airborne; the landing blend starts here.
        /// </summary>
        private Vector3 bodyPositionLandBuffer;
        private Vector3 bodyPositionJumpMaxProportional;
        private Vector3 bodyPositionJumpMax;
        private Vector3 bodyPositionJumpMin;

        private float xJump;
        private float yJump;
        /// <summary>
        /// Jump timers and blend, all reset to zero by BodyPosition whenever the character is not
        /// jumping.
        /// </summary>
        private float jumpDelayTimer = 0f;
        private float jumpBodyTimer = 0f;
        private float jumpSettleTimer = 0f;
        private float jumpAnimBlend = 0f;

        /// <summary>
        /// Seconds since the grounded/air-idle torso state last flipped, with the flag it was
        /// compared against.
        /// </summary>
        private float BodyPositionAnimStateChangeTime;
        private bool BodyPositionAnimStatePrevious;
        /// <summary>
        /// Same as above but only for the held/released stick state while airborne.
        /// </summary>
        private float BodyPositionAirAnimStateChangeTime;
        private bool BodyPositionAirAnimStatePrevious;

        // SpineShape
        private Vector3 spineShapeVector;

        //Wheel Spin
        private Vector3 rearWheel_cachedAngularVelocity;
        private Transform rearWheel_cachedTransform;
        private Rigidbody rearWheel_cachedRigidBody;
        private Vector3 frontWheel_cachedAngularVelocity;
        private Transform frontWheel_cachedTransform;
        private Rigidbody frontWheel_cachedRigidBody;
        /// <summary>
        /// Assigned in SetupStates and not read by the code here.
        /// </summary>
        private Vector3 rotation_calculated_vector;
        /// <summary>
        /// Per-step cap on the rear wheel's local x spin, recomputed from fixedDeltaTime in
        /// WheelRotations.
        /// </summary>
        private float maxAngularChange;

        //Crank Wheel Spins
        private float crankPedalHeight = 0f;
        private float crankOffsetAnglePrevious = 0f;
        private float crankVelocity = 0f;
        /// <summary>
        /// Angle the cranks coast to after pedaling stops, snapped to a whole turn.
        /// </summary>
        private float crankSpinProjection = 0f;
        /// <summary>
        /// Counts down from crankSpinDuration to 0 after pedaling stops and drives the coast blend.
        /// </summary>
        private float crankTransitionFade = 0f;
        private float crankTransitionLerp = 0f;
        private Vector3 resetCrankAngle = Vector3.zero;
        private Vector3 pedalKickCrankOffsetAngle = Vector3.zero;
        private Vector3 crankOffsetAngle = Vector3.zero;
        /// <summary>
        /// Crank angle wrapped to 0–360, read by SetPedalLeaning for the pedal sway.
        /// </summary>
        private float crankAngleTracking = 0f;
        private float crankSpinDuration = 0.2f;
        private float crankSpinFriction = 0.2f;
        
        //NeckOffsets
        private Transform neckTransformCache;
        /// <summary>
        /// Neck rest pose captured once in SetupStates; NeckOffsets adds offsets to it so they
        /// never accumulate.
        /// </summary>
        private Vector3 neckPositionCache;
        private Vector3 neckRotationCache;
        
        //Leaning
        private Vector3 sideLeanVector;
        /// <summary>
        /// Euler angles in degrees, summed by ApplyLeaning onto the bike and rider side-lean
        /// transforms.
        /// </summary>
        private Vector3 pedalLeanVector;
        private float leanRadius;
        private Vector3 leanRadiusCenter;
        private float frontWheelBlend;
        private float horizontalSpeed;
        /// <summary>
        /// Fork yaw target in degrees, clamped to ±45 in SetForkAnim.
        /// </summary>
        private float targetFrontWheelAngle;
        
        /// <summary>
        /// Inspector-visible copy of the live joystick plus its values from the previous step in
        /// the p-prefixed fields.
        /// </summary>
        [System.Serializable]
        public class JoystickProxy
        {
            public float x = 0f;
            public float y = 0f;
            public float magnitude = 0f;
            public float angle = 0f;
            public float px = 0f;
            public float py = 0f;
            public float pmagnitude = 0f;
            public float pangle = 0f;

            public int flipH = 1;
            public int flipV = 1;
            public int pflipH = 1;
            public int pflipV = 1;
        }

        //Inputs smoothing
        private float smoothInputThreshold = 0.1f;
        private float smoothInputBlendTime = 0.1f;

        private GameplayAnimation() { }

        protected override void Init()
        {
            Persist = false;
        }

        void Start()
        {
            yCharge = 0f;
            xCharge = 0f;
            SetupLinks();
            SetupStates();
        }

        void OnEnable()
        {
            // Subscribes only if the crash handler exists at enable time; a handler created later
            // gets no subscription from here.
            if (CrashHandler.Instance != null)
            {
                CrashHandler.Instance.onCrashResetEvent += onCrashReset;
            }
        }

        void OnDisable()
        {
            if (CrashHandler.Instance != null)
            {
                CrashHandler.Instance.onCrashResetEvent -= onCrashReset;
            }
        }

        void FixedUpdate()
        {
            // The order below matters: later methods read fields earlier ones wrote this step, and
            // PedalKick reads jumpAnimBlend as left by the previous step's BodyPositionJump.
            if (verifySetup)
            {
                SetProxyJoystick();
                SmoothInput();
                WheelRotations();
                Pedaling();
                PedalKick();
                BodyPosition();
                BodyPositionJump();
                BodyPositionApply();
                BodyRotation();
                SpineShape();
                BendGoals();
                NeckOffsets();
                BodyPhysics();

                // Leaning waits for three fixed steps after the path first runs and for one clean
                // step after a crash, so path values such as lean radius are not used on their
                // first steps.
                if (c.GameplayState == CharacterLookup.GameplayStates.Gameplay
                    && !c.GetCrashState()
                    && !previousCrashState
                    && pathComponent.getTimeSinceFirstRun() > Time.fixedDeltaTime*3)
                {
                    SetLeaning();
                    SetPedalLeaning();
                    SetForkAnim();
                    ApplyLeaning();
                }

                // Must stay last so previousCrashState means the previous step when the next
                // FixedUpdate checks it.
                StateTracking();
            }

        }

        public void onCrashReset()
        {
            postCrashReset();
        }

        public void postCrashReset()
        {
            // Clears lean and fork so they do not carry pre-crash values into the respawn;
            // SetLeaning rebuilds them once the FixedUpdate gate opens again.
            sideLeanVector = Vector3.zero;
            pedalLeanVector = Vector3.zero;
            targetFrontWheelAngle = 0f;
            c.AnimForks.transform.localEulerAngles = Vector3.zero;
            c.AnimBikeSideLean.transform.localEulerAngles = Vector3.zero;
            c.AnimRiderSideLean.transform.localEulerAngles = Vector3.zero;
        }

        private void SetLeaning()
        {
            // Braking or special path alignment removes side lean entirely for this step.
            if (stopButton.isDown || pathComponent.specialPathAlignMode)
            {
                sideLeanVector = Vector3.zero;
                return;
            }
            
            leanRadius = pathComponent.GetLeanRadius();
            horizontalSpeed = pathComponent.GetHorizontalSpeed();
            sideLeanVector.z = 0f;
            // In the air or with an almost-zero radius the lean stays 0, which also avoids
            // dividing by zero.
            if (!c.GetJumpState() 
                && !Mathf.Approximately(leanRadius, 0)
                )
            {
                // Lean grows with speed over radius and takes its sign from Physics.gravity.y,
                // flipped when the path has a y rotation offset; e.g. speed 10, radius 50,
                // gravity.y -9.81 gives -1.962 degrees.
                sideLeanVector.z = horizontalSpeed / leanRadius * Physics.gravity.y * (pathComponent.GetPathRotationOffset().y != 0 ? -1 : 1);
                
            }
        }

        private void SetForkAnim()
        {
            // Moves the turn center to fork height, takes it into the fork parent's space, and
            // mirrors it onto the positive-x side so left and right turns give the same kind of
            // vector.
            leanRadiusCenter = pathComponent.GetLeanRadiusCenter();
            leanRadiusCenter.y = c.AnimForks.transform.position.y;
            var radiusDirection = c.AnimForks.transform.parent.transform.InverseTransformPoint(leanRadiusCenter);
            radiusDirection = (radiusDirection.x > 0 ? 1 : -1) * radiusDirection;
            radiusDirection.y = 0;

            // Converted back to world space only for the debug ray and the gizmo sphere.
            leanRadiusCenter = c.AnimForks.transform.parent.transform.TransformPoint(radiusDirection);

            Debug.DrawRay(leanRadiusCenter, Vector3.up*200, Color.red); 

            // Eases 0→1 over the first 0.3 s after the front wheel's ground state changes, in
            // either direction.
            frontWheelBlend = SineEase(Mathf.Clamp(c.GetIsWheelOnGround(c.FrontWheel).GetTimeSinceStateChange(), 0, 0.3f) / 0.3f);
                        
            // Steers only with the front wheel grounded, not spinning, and a turn tighter than
            // radius 200.
            if (c.GetIsWheelOnGround(c.FrontWheel).GetState() && !c.isSpinning && leanRadius != 0
                && !pathComponent.specialPathAlignMode && Mathf.Abs(leanRadius) < 200) 
            {
                Debug.DrawRay(c.AnimForks.transform.position, c.AnimForks.transform.right*200, Color.green);
                Debug.DrawRay(c.AnimForks.transform.position, (leanRadiusCenter - c.AnimForks.transform.parent.transform.position).normalized*200, Color.blue);

                // A local center direction of (1,0,1) gives SignedAngle 45, so the target is -45;
                // results are clamped to ±45.
                targetFrontWheelAngle = Mathf.Clamp(-Vector3.SignedAngle(radiusDirection, Vector3.right, Vector3.up) * 1, -45, 45);
                // After touchdown the fork eases from straight to the target over the 0.3 s blend.
                c.AnimForks.transform.localRotation = Quaternion.Lerp(Quaternion.Euler(new Vector3(0, 0, 0)), Quaternion.Euler(new Vector3(0, targetFrontWheelAngle, 0)), frontWheelBlend);
            } else
            {
                // Guards against a NaN target before building a rotation from it.
                if (float.IsNaN(targetFrontWheelAngle))
                {
                    targetFrontWheelAngle = 0;
                }
                
                // Off the ground or out of range, the fork eases back from the last target to
                // straight.
                c.AnimForks.transform.localRotation = Quaternion.Lerp(Quaternion.Euler(new Vector3(0, targetFrontWheelAngle, 0)), Quaternion.Euler(new Vector3(0, 0, 0)), frontWheelBlend);

            }
            
            // Once fully blended the stored target is cleared, so a later ungrounded blend starts
            // from straight.
            if (frontWheelBlend >= 1)
            {
                targetFrontWheelAngle = 0;
            }
            
        }

        /// <summary>
        /// Returns the side of targetDir relative to fwd around up: Cross(up, fwd) points to fwd's
        /// right, so 1 means right, -1 left and 0 in line.
        /// </summary>
        private float AngleDir(Vector3 fwd, Vector3 targetDir, Vector3 up)
        {
            Vector3 perp = Vector3.Cross(up, fwd);
            float dir = Vector3.Dot(perp, targetDir);
         
            if (dir > 0f) {
                return 1f;
            } else if (dir < 0f) {
                return -1f;
            } else {
                return 0f;
            }
        }

        /// <summary>
        /// Draws the mirrored turn center in blue and the path's raw center in orange; the null
        /// check covers edit mode before Start has linked the path.
        /// </summary>
        public void OnDrawGizmos()
        {
            Gizmos.color = new Color(100f / 255f, 149f / 255f, 237f / 255f, 0.75f);
            Gizmos.DrawSphere(leanRadiusCenter, 0.5f);

            Gizmos.color = new Color(237f / 255f, 149f / 255f, 100f / 255f, 0.75f);
            if (pathComponent != null) Gizmos.DrawSphere(pathComponent.GetLeanRadiusCenter(), 0.5f);
        }

        /// <summary>
        /// Smooth 0→1 ease: s=0 gives 0, s=0.5 gives 0.5, s=1 gives 1, with zero slope at both
        /// ends.
        /// </summary>
        public float SineEase(float s)
        {
            return (Mathf.Sin(s*Mathf.PI-(Mathf.PI/2))+1)/2;
        }

        private void SetPedalLeaning()
        {
            if (stopButton.isDown || pathComponent.specialPathAlignMode)
            {
                pedalLeanVector = Vector3.zero;
                return;
            }
            
            // With go released and no brake the previous pedal lean is kept, not reset.
            if (goButton.isDown)
            {
                // Sways up to ±1 degree as the crank turns, peaking at crank angles 90 and 270.
                pedalLeanVector = Mathf.Sin(crankAngleTracking * Mathf.Deg2Rad) * new Vector3(0, 0, 1);
            }
        }
        
        /// <summary>
        /// Maps any angle into 0–360, e.g. -90 becomes 270 and 725 becomes 5.
        /// </summary>
        public float WrapAngle(float v)
        {
            return Mathf.Repeat(v, 360f);
        }

        private void ApplyLeaning()
        {
            // An infinite lean, possible when the radius is tiny but not near zero, resets both
            // lean transforms instead of applying.
            if (float.IsInfinity(sideLeanVector.magnitude) || pathComponent.specialPathAlignMode)
            {
                c.AnimBikeSideLean.transform.localEulerAngles = Vector3.zero;
                c.AnimRiderSideLean.transform.localEulerAngles = Vector3.zero;
            }
            else
            {
                c.AnimBikeSideLean.transform.localEulerAngles = sideLeanVector + pedalLeanVector;
                // The rider takes 70% of the side lean and the pedal sway in the opposite
                // direction to the bike.
                c.AnimRiderSideLean.transform.localEulerAngles = sideLeanVector*0.7f - pedalLeanVector;
            }
        }

        private void BodyPhysics()
        {
            // Mirrors the physics torso's local pose onto its animation counterpart each step.
            c.PhysicsTorsoAnim.transform.localPosition = c.PhysicsTorso.transform.localPosition;
            c.PhysicsTorsoAnim.transform.localRotation = c.PhysicsTorso.transform.localRotation;
        }

        /// <summary>
        /// Shifts the current proxy values into the p-prefixed fields before overwriting them, so
        /// each proxy holds this step and the previous one.
        /// </summary>
        private void SetProxyJoystick()
        {
            joystickProxy.px = joystickProxy.x;
            joystickProxy.py = joystickProxy.y;
            joystickProxy.pangle = joystickProxy.angle;
            joystickProxy.pmagnitude = joystickProxy.magnitude;
            joystickProxy.pflipH = joystickProxy.flipH;

            joystickProxy.x = leftJoystick.x;
            joystickProxy.y = leftJoystick.y;
            joystickProxy.angle = leftJoystick.angle;
            joystickProxy.magnitude = leftJoystick.magnitude;
            joystickProxy.flipH = leftJoystick.flipH;
        }

        private void SmoothInput()
        {
            xPrevious = x;
            yPrevious = y;
            // Magnitudes come from the smoothed x and y, not from the joystick's own magnitude.
            magnitudeSmoothPrevious = new Vector2(x, y).magnitude;

            x = leftJoystick.x;
            y = leftJoystick.y;
            magnitudeSmooth = new Vector2(x, y).magnitude;

            // Only large jumps are eased; xPrevious holds the last smoothed value, so the value
            // converges over several steps. With a 0.02 s step, Lerp moves 0.2 of the way, so a
            // jump from 0 to 1 gives 0.2.
            if(Mathf.Abs(x - xPrevious) > smoothInputThreshold || Mathf.Abs(y - yPrevious) > smoothInputThreshold)
            {
                x = Mathf.Lerp(xPrevious, x, Time.fixedDeltaTime / smoothInputBlendTime);
                y = Mathf.Lerp(yPrevious, y, Time.fixedDeltaTime / smoothInputBlendTime);
                magnitudeSmooth = new Vector2(x, y).magnitude;
            }
        }

        private void StateTracking()
        {
            // The jump state is stored but not read elsewhere here; the crash state gates leaning
            // next step.
            previousJumpState = c.GetJumpState();
            previousCrashState = c.GetCrashState();
        }

        // Offsets on neck
        private void NeckOffsets()
        {
            c.AnimNeck.transform.localEulerAngles = neckRotationCache + c.Anim.neckRotationOffset;
            c.AnimNeck.transform.localPosition = neckPositionCache + c.Anim.neckPositionOffset;
        }

        /// <summary>
        /// Uses the raw joystick: stick y moves the body's local x, and stick x in either direction
        /// pulls its local z down by the same amount.
        /// </summary>
        private void SpineShape()
        {
            spineShapeVector = new Vector3(
                                    leftJoystick.y * c.Anim.spineShapeMultiplier.y + c.Anim.spineShapeOffset.y,
                                    0,
                                    Mathf.Abs(leftJoystick.x * c.Anim.spineShapeMultiplier.x) * -1 + c.Anim.spineShapeOffset.x
                                );

            c.AnimBody.transform.localPosition = spineShapeVector;
        }

        private void BendGoals()
        {
            // Reapplied every step, so edits to the offsets in c.Anim show up immediately.
            c.AnimLeftArmBendGoal.transform.localPosition = c.Anim.bendGoalLeftOffset;
            c.AnimRightArmBendGoal.transform.localPosition = c.Anim.bendGoalRightOffset;
        }

        /// <summary>
        /// Returns 0–360 measured clockwise from fromVector2: from right, (0,-1) gives 90 and (0,1)
        /// gives 270, because a positive cross z flips the unsigned angle to 360 minus it.
        /// </summary>
        private float GetAngle(Vector2 fromVector2, Vector2 toVector2)
        {
            float ang = Vector2.Angle(fromVector2, toVector2);
            Vector3 cross = Vector3.Cross(fromVector2, toVector2);

            if (cross.z > 0f)
            {
                ang = 360f - ang;
            }

            return ang;
        }

        private void BodyPosition()
        {
            // Every grounded step resets the jump timeline, so each jump starts its animation from
            // zero.
            if (c.GetJumpState() == false)
            {
                jumpAnimBlend = 0;
                jumpDelayTimer = 0;
                jumpBodyTimer = 0;
                jumpSettleTimer = 0;

                // A downward pull is scaled by SineEase of the stick magnitude, e.g. magnitude 0.5
                // halves y, and the result is stored as the jump charge.
                if (joystickProxy.magnitude > 0 && y < 0)
                {
                    potentialJumpPowerPrevious = SineEase(joystickProxy.magnitude);
                    y = Mathf.Lerp(0, y * 1, potentialJumpPowerPrevious);
                    if (c.GetJumpState() == false)
                    {
                        yCharge = y;
                        xCharge = x;
                    }
                }
            }

            // Neutral pose unless the block below applies, which happens when grounded or when the
            // stick is moved in the air.
            bodyPosition = c.Anim.bodyPositionNeutral;

            if (c.GetJumpState() == false || leftJoystick.magnitude > 0.0f)
            {
                yCharge = y;
                xCharge = x;
                // The angle picks a distance from c.Anim.bodyPositionLookup; the direction comes
                // from the normalized (x, y), with stick y on local y and stick x on local z.
                angle = GetAngle(Vector2.right, new Vector2(x, y));
                magnitude = Mathf.Clamp(new Vector2(x, y).magnitude, 0f, 1f);
                curveValue = c.Anim.bodyPositionLookup.Evaluate(angle);
                bodyPositionMax = new Vector3(0.0f, y, x);

                // A centered stick gives a zero vector, so normalizing is skipped to avoid
                // dividing by zero.
                if (bodyPositionMax.magnitude == 0)
                {
                    bodyPositionMax = Vector3.zero;
                }
                else
                {
                    bodyPositionMax = bodyPositionMax / bodyPositionMax.magnitude;
                }

                bodyPositionMax = bodyPositionMax * curveValue;

                // Adds the neutral offsets: neutral y goes onto y and neutral x onto z.
                bodyPositionMax.y = bodyPositionMax.y + c.Anim.bodyPositionNeutral.y;
                bodyPositionMax.z = bodyPositionMax.z + c.Anim.bodyPositionNeutral.x;


                // Blends from neutral toward the shaped pose by stick magnitude, then subtracts
                // pedal bob by crank height.
                bodyPosition = Vector3.Lerp(c.Anim.bodyPositionNeutral, bodyPositionMax, magnitude);

                bodyPosition = bodyPosition - (c.Anim.pedalBobOffset * crankPedalHeight);
            }
        }

        private void BodyPositionJump()
        {
            if (c.GetJumpState() == false)
            {
                jumpAnimBlend = 0f;
            }
            // Jump targets are rebuilt only while a wheel or the BashGuard touches the ground, so
            // they freeze at takeoff and the airborne timeline animates between the frozen values.
            if (c.GetIsWheelOnGround(c.RearWheel).GetState() || c.GetIsWheelOnGround(c.FrontWheel).GetState() || c.GetIsWheelOnGround(c.BashGuard).GetState())
            {
                yJump = Mathf.Abs(yCharge);
                xJump = xCharge;

                // Braking replaces the peak with a fixed direction (0, 0.3, 1) instead of one
                // mirrored from the charge.
                if (stopButton.isDown)
                {
                    angleMax = GetAngle(Vector2.right, new Vector2(Mathf.Abs(1), 0.3f));
                    angleMin = GetAngle(Vector2.right, new Vector3(xJump, -yJump, 0));

                    bodyPositionJumpMax = new Vector3(0, 0.3f, Mathf.Abs(1));
                    bodyPositionJumpMaxProportional = bodyPositionJumpMax;
                    bodyPositionJumpMin = new Vector3(0, -yJump, xJump);

                    curveValueMax = c.Anim.bodyPositionLookup.Evaluate(angleMax);
                    curveValueMin = c.Anim.bodyPositionLookup.Evaluate(angleMin);
                }
                else
                {
                    // The peak mirrors the charge upward and forward, (0, |y|, |x|); the low pose
                    // keeps the crouch direction (0, -|y|, x).
                    angleMax = GetAngle(Vector2.right, new Vector2(Mathf.Abs(xJump), yJump));
                    angleMin = GetAngle(Vector2.right, new Vector3(xJump, -yJump, 0));

                    bodyPositionJumpMax = new Vector3(0, yJump, Mathf.Abs(xJump));
                    bodyPositionJumpMaxProportional = bodyPositionJumpMax;
                    bodyPositionJumpMin = new Vector3(0, -yJump, xJump);

                    curveValueMax = c.Anim.bodyPositionLookup.Evaluate(angleMax);
                    curveValueMin = c.Anim.bodyPositionLookup.Evaluate(angleMin);
                }

                if (float.IsNaN(potentialJumpPowerPrevious))
                {
                    potentialJumpPowerPrevious = 0f;
                }

                // Each target is normalized, then the proportional peak is scaled by the held
                // charge and the low pose to 0.6, before curve lookups scale them; a zero charge
                // leaves them at the neutral offsets.
                if (bodyPositionJumpMax.magnitude != 0)
                {
                    bodyPositionJumpMax = bodyPositionJumpMax / Mathf.Abs(bodyPositionJumpMax.magnitude); // max is now a vector roughly normalized
                    bodyPositionJumpMaxProportional = bodyPositionJumpMax * potentialJumpPowerPrevious; // factored into the normalized vector based off held charge value
                }

                if (bodyPositionJumpMin.magnitude != 0)
                {
                    bodyPositionJumpMin = (bodyPositionJumpMin / Mathf.Abs(bodyPositionJumpMin.magnitude)) * 0.6f;
                }

                bodyPositionJumpMax = bodyPositionJumpMax * curveValueMax;
                bodyPositionJumpMaxProportional = bodyPositionJumpMaxProportional * curveValueMax;
                bodyPositionJumpMin = bodyPositionJumpMin * curveValueMin;

                bodyPositionJumpMax.y = bodyPositionJumpMax.y + c.Anim.bodyPositionNeutral.y;
                bodyPositionJumpMax.z = bodyPositionJumpMax.z + c.Anim.bodyPositionNeutral.x;

                bodyPositionJumpMaxProportional.y = bodyPositionJumpMaxProportional.y + c.Anim.bodyPositionNeutral.y;
                bodyPositionJumpMaxProportional.z = bodyPositionJumpMaxProportional.z + c.Anim.bodyPositionNeutral.x;

                bodyPositionJumpMin.y = bodyPositionJumpMin.y + c.Anim.bodyPositionNeutral.y;
                bodyPositionJumpMin.z = bodyPositionJumpMin.z + c.Anim.bodyPositionNeutral.x;
            }

            // Airborne timeline with the stick released; stick input in the air skips it and the
            // torso follows BodyPosition instead.
            if (c.GetJumpState() == true && leftJoystick.magnitude == 0f)
            {
                jumpBodyTimer = jumpBodyTimer + Time.fixedDeltaTime;
                jumpAnimBlend = 0.4f;
                // Limits the body timer to jumpDelayTimer, which is incremented only below, so the
                // body timer trails it by one step and the first airborne step starts at 0.
                jumpBodyTimer = Mathf.Clamp(jumpDelayTimer, 0, jumpBodyTimer);

                float jumpLerpBlend = 0f;

                // Phases: 0–0.15 s rises from the current pose to the proportional peak, 0.15–0.35
                // s dips to the low pose, 0.35–0.9 s rises to the full peak, after which the last
                // pose holds.
                if (jumpBodyTimer < 0.15f)
                {
                    jumpLerpBlend = Mathf.Clamp(jumpBodyTimer / 0.15f, 0f, 1f);
                    jumpLerpBlend = Utilities.Easing.EaseInOut(jumpLerpBlend, EasingType.Quadratic);

                    bodyPositionJump = Vector3.Lerp(bodyPosition, bodyPositionJumpMaxProportional, jumpLerpBlend);
                    angle = Mathf.Lerp(angle, angleMax, jumpLerpBlend);

                }
                else if (jumpBodyTimer < 0.35f)
                {
                    jumpLerpBlend = Mathf.Clamp((jumpBodyTimer - 0.15f) / 0.2f, 0f, 1f);
                    jumpLerpBlend = Utilities.Easing.EaseInOut(jumpLerpBlend, EasingType.Quadratic);

                    bodyPositionJump = Vector3.Lerp(bodyPositionJumpMaxProportional, bodyPositionJumpMin, jumpLerpBlend);

                    angle = Mathf.Lerp(angleMax, angleMin, jumpLerpBlend);

                }
                else if (jumpBodyTimer < (0.15f + 0.75f))
                {
                    // Dividing by 0.55 makes the blend reach 1 exactly at 0.9 s.
                    jumpLerpBlend = Mathf.Clamp((jumpBodyTimer - 0.35f) / (0.75f - 0.2f), 0f, 1f);
                    jumpLerpBlend = Utilities.Easing.EaseInOut(jumpLerpBlend, EasingType.Quadratic);

                    bodyPositionJump = Vector3.Lerp(bodyPositionJumpMin, bodyPositionJumpMax, jumpLerpBlend);

                    angle = Mathf.Lerp(angleMin, angleMax, jumpLerpBlend);

                }


                jumpDelayTimer = jumpDelayTimer + Time.fixedDeltaTime;

                var jumpBlendInTime = 0.05f;
                var jumpBlendOutTime = 0.2f;

                // Blend rises 0→1 over 0.05 s, then falls 1→0 over 0.2 s; e.g. at 0.03 s the blend
                // is 0.6.
                if (jumpDelayTimer <= jumpBlendInTime)
                {
                    jumpAnimBlend = ComponentExtensions.Remap(Mathf.Clamp(jumpDelayTimer, 0.0f, jumpBlendInTime), 0, jumpBlendInTime, 0.0f, 1f);
                }
                else
                {
                    jumpSettleTimer = jumpSettleTimer + Time.fixedDeltaTime;

                    jumpAnimBlend = ComponentExtensions.Remap(Mathf.Clamp(jumpSettleTimer, 0.0f, jumpBlendOutTime), 0, jumpBlendOutTime, 1f, 0.0f);
                }
            }
        }

        private void BodyPositionApply()
        {
            if (float.IsNaN(BodyPositionAnimStateChangeTime))
            {
                BodyPositionAnimStateChangeTime = 0f;
            }

            BodyPositionAnimStateChangeTime = BodyPositionAnimStateChangeTime + Time.fixedDeltaTime;

            // The timer restarts whenever air-idle (jumping with the stick released) starts or
            // stops, timing the landing blend.
            if ((c.GetJumpState() && leftJoystick.magnitude == 0) != BodyPositionAnimStatePrevious)
            {
                BodyPositionAnimStateChangeTime = 0f;
            }

            if (float.IsNaN(BodyPositionAirAnimStateChangeTime))
            {
                BodyPositionAirAnimStateChangeTime = 0f;
            }

            BodyPositionAirAnimStateChangeTime = BodyPositionAirAnimStateChangeTime + Time.fixedDeltaTime;

            // Restarts only while jumping, when the stick goes between held and released.
            if (c.GetJumpState() && (leftJoystick.magnitude == 0) != BodyPositionAirAnimStatePrevious)
            {
                BodyPositionAirAnimStateChangeTime = 0f;
            }

            if (c.GetJumpState())
            {
                if (leftJoystick.magnitude == 0)
                {
                    // Eases from the stored buffer to the jump pose over 0.1 s after the stick is
                    // released in the air.
                    c.AnimTorso.transform.localPosition = Vector3.Lerp(bodyPositionJumpBuffer, bodyPositionJump, Mathf.Clamp01(BodyPositionAirAnimStateChangeTime / 0.1f));
                    BodyPositionAirAnimStatePrevious = true;
                }
                else if (leftJoystick.magnitude != 0)
                {
                    // While the stick is held, the buffer tracks where a release blend should
                    // start, and the torso follows the ground-style pose directly.
                    bodyPositionJumpBuffer = Vector3.Lerp(bodyPositionJump, bodyPosition, Mathf.Clamp01(BodyPositionAirAnimStateChangeTime / 0.1f));
                    c.AnimTorso.transform.localPosition = bodyPosition;
                    BodyPositionAirAnimStatePrevious = false;
                }

                bodyPositionLandBuffer = c.AnimTorso.transform.localPosition;
                BodyPositionAnimStatePrevious = true;
            }
            else
            {
                // Before any jump the land buffer is still zero, so the jump pose is used as the
                // start instead.
                if (bodyPositionLandBuffer == Vector3.zero)
                {
                    bodyPositionLandBuffer = bodyPositionJump;
                }

                // After landing, the torso eases from the last air position to the ground pose
                // over 0.2 s; the buffer keeps that blend as the start for the next takeoff.
                bodyPositionJumpBuffer = Vector3.Lerp(bodyPositionLandBuffer, bodyPosition, Mathf.Clamp01(BodyPositionAnimStateChangeTime / 0.2f));
                c.AnimTorso.transform.localPosition = bodyPositionJumpBuffer;
                BodyPositionAnimStatePrevious = false;
            }
        }

        private void BodyRotation()
        {
            // Grounded, the angle comes from the raw joystick; in the air it keeps the value
            // animated by BodyPositionJump.
            if (c.GetJumpState() == false)
            {
                angle = leftJoystick.angle;
            }

            curveValue = c.Anim.bodyRotationLookup.Evaluate(angle);
            bodyRotation = Quaternion.Euler(curveValue, c.Anim.bodyRotationNeutral.y, c.Anim.bodyRotationNeutral.z);
            bodyRotationNeutralQuaternion = Quaternion.Euler(c.Anim.bodyRotationNeutral.x, c.Anim.bodyRotationNeutral.y, c.Anim.bodyRotationNeutral.z);
            // The curve sets only the pitch, and raw stick magnitude blends it in, so a released
            // stick always gives the neutral rotation.
            c.AnimTorso.transform.localRotation = Quaternion.Lerp(bodyRotationNeutralQuaternion, bodyRotation, leftJoystick.magnitude);
        }

        private void Pedaling()
        {
            // Cranks follow the rear wheel while go is held, or while the grounded rear wheel has
            // a negative local x spin; dividing by the positive step does not change the sign.
            if (goButton.isDown || (rearWheel_cachedAngularVelocity.x / Time.fixedDeltaTime < 0 && c.GetIsWheelOnGround(c.RearWheel).GetState()))
            {
                crankOffsetAngle.x += rearWheel_cachedAngularVelocity.x * 0.85f;
                crankOffsetAnglePrevious = crankOffsetAngle.x;

                // Projects a resting angle by subtracting a friction-damped spin from the current
                // angle, then snaps it to the nearest whole turn, e.g. 500 snaps to 360 and 560 to
                // 720.
                crankSpinProjection = crankVelocity / (Time.fixedDeltaTime) * crankSpinDuration;
                crankSpinProjection = crankOffsetAnglePrevious - (crankSpinProjection * Mathf.Pow(crankSpinFriction, crankSpinDuration));
                crankSpinProjection = Mathf.Round(crankSpinProjection / 360) * 360;

                crankTransitionFade = crankSpinDuration;
            }
            else
            {
                if (crankTransitionFade >= 0)
                {
                    // Square-root ease over the coast: fade 0.2 gives 0, 0.1 gives about 0.71, and
                    // 0 gives 1, landing exactly on the projected angle.
                    crankTransitionLerp = Mathf.Pow((1 - (crankTransitionFade / crankSpinDuration)), 0.5f);
                    crankOffsetAngle.x = Mathf.Lerp(crankOffsetAnglePrevious, crankSpinProjection, crankTransitionLerp);
                }
                else
                {
                    crankOffsetAngle.x = crankSpinProjection;
                }

                // Clamped to 0–1, so the fade never drops below zero.
                crankTransitionFade = Mathf.Clamp(crankTransitionFade - Time.fixedDeltaTime, 0, 1);
            }

            resetCrankAngle.x = (c.ChocolateFoot == CharacterLookup.ChocolateFootList.Left ? 1 : 0) * 180; // offset chocolate foot
            crankAngleTracking = WrapAngle(((resetCrankAngle + crankOffsetAngle)).x);
            c.AnimCranks.transform.localEulerAngles = resetCrankAngle + crankOffsetAngle;
            // 0 at crank angles 0 and 180 and 1 at 90 and 270, driving pedal bob in BodyPosition.
            crankPedalHeight = Mathf.Abs(Mathf.Sin(c.AnimCranks.transform.localEulerAngles.x * Mathf.Deg2Rad));
        }

        private void PedalKick()
        {
            if (c.GetJumpState())
            {
                // Jumps from the rear or both wheels kick the cranks up to 45 degrees by
                // jumpAnimBlend, overriding Pedaling's angle for this step.
                if (c.GetJumpFromState() == CharacterLookup.JumpFromStateList.Rear || c.GetJumpFromState() == CharacterLookup.JumpFromStateList.Both)
                {
                    pedalKickCrankOffsetAngle.x = Mathf.Lerp(0f,45f, jumpAnimBlend);
                    crankAngleTracking = WrapAngle(((resetCrankAngle + pedalKickCrankOffsetAngle)).x);
                    c.AnimCranks.transform.localEulerAngles = resetCrankAngle + pedalKickCrankOffsetAngle;
                }
            }
        }

        private void WheelRotations()
        {
            // Rear wheel spin in the wheel's local space; only x is clamped and used by Pedaling.
            rearWheel_cachedAngularVelocity = rearWheel_cachedTransform.InverseTransformDirection(rearWheel_cachedRigidBody.angularVelocity);
            // Cap of three full turns per second expressed per step, e.g. 21.6 with a 0.02 s step.
            maxAngularChange = 360 * 3 * Time.fixedDeltaTime;
            rearWheel_cachedAngularVelocity.x = Mathf.Clamp(
                                            rearWheel_cachedAngularVelocity.x,
                                            -1 * maxAngularChange,
                                            maxAngularChange
                                        );
            // Visual wheel meshes copy the physics wheels' local rotations.
            c.AnimRearWheelGeo.transform.localRotation = c.RearWheel.transform.localRotation;
            c.AnimFrontWheelGeo.transform.localRotation = c.FrontWheel.transform.localRotation;
        }

        private void SetupLinks()
        {
            // Assumed true and cleared by any failed lookup; each link is fetched only if still
            // null, and Start is the only caller here.
            verifySetup = true;

            if (pathComponent == null)
            {
                try
                {
                    pathComponent = UnitySingleton<PathComponent>.Instance;
                }
                catch (System.Exception e)
                {
                    Debug.Log(e);
                    verifySetup = false;
                }
            }

            if (inputComponent == null)
            {
                try
                {
                    inputComponent = UnitySingleton<InputComponent>.Instance;
                }
                catch (System.Exception e)
                {
                    Debug.Log(e);
                    verifySetup = false;
                }
            }

            if (swipeState == null)
            {
                try
                {
                    swipeState = InputComponent.swipeState;
                }
                catch (System.Exception e)
                {
                    Debug.Log(e);
                    verifySetup = false;
                }
            }

            if (leftJoystick == null)
            {
                try
                {
                    leftJoystick = InputComponent.leftJoystickState;
                }
                catch (System.Exception e)
                {
                    Debug.Log(e);
                    verifySetup = false;
                }
            }

            if (goButton == null)
            {
                try
                {
                    goButton = InputComponent.goButtonState;
                }
                catch (System.Exception e)
                {
                    Debug.Log(e);
                    verifySetup = false;
                }
            }

            if (stopButton == null)
            {
                try
                {
                    stopButton = InputComponent.stopButtonState;
                }
                catch (System.Exception e)
                {
                    Debug.Log(e);
                    verifySetup = false;
                }
            }

            // A failure here still lets Start call SetupStates, which reads c.
            if (c == null)
            {
                try
                {
                    c = UnitySingleton<CharacterLookup>.Instance;
                }
                catch (System.Exception e)
                {
                    Debug.Log(e);
                    verifySetup = false;
                }
            }
        }

        /// <summary>
        /// Caches the wheel transforms and rigidbodies used each step, and the neck's rest pose
        /// that NeckOffsets builds on.
        /// </summary>
        private void SetupStates()
        {
            xPrevious = 0f;
            yPrevious = 0f;
            rotation_calculated_vector = new Vector2();
            rearWheel_cachedTransform = c.RearWheel.transform;
            rearWheel_cachedRigidBody = c.GetRigidBody(c.RearWheel);
            frontWheel_cachedTransform = c.FrontWheel.transform;
            frontWheel_cachedRigidBody = c.GetRigidBody(c.FrontWheel);
            neckTransformCache = c.AnimNeck.transform;
            neckPositionCache = c.AnimNeck.transform.localPosition;
            neckRotationCache = c.AnimNeck.transform.localEulerAngles;
            previousJumpState = false;
        }
    }
}
