/*
 * Builds the rider and frame prefabs and registers them as factories under resource paths. rider()
 * assembles three branches under one root: a gameplay rig of Rigidbodies that physics drives, an
 * animated bike-and-rider hierarchy holding all the geometry and the frame slot, and an inactive
 * ragdoll rig mapped part by part onto the gameplay rig. It then fills the CharacterLookup with
 * animation and handling data. frame() builds the part that the frame slot swaps in, with its
 * pivots in the same order as the slot's. Small helpers each create and configure one object and
 * return it, so their calls can be nested.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MIVATOR
{
    public static partial class GamePrefabs
    {
        /// <summary>
        /// The rider rig (Characters/...) and the bike parts (Customization/...).
        /// </summary>
        static partial void registerRider()
        {
            // The methods are passed as factory delegates rather than called here.
            EngineHost.RegisterResource("Characters/Max2_CharacterGroup", rider);
            EngineHost.RegisterResource("Customization/Frame", frame);
        }

        /// <summary>
        /// Ben on his bike. The gameplay rig is what the physics moves: PathCenter, snapped to the track each step,
        /// carries LeanCenter, the frame that pitches, with the wheels (0.35 m radius, 1 m apart, on layer "Bike"),
        /// the bash guard, the centre of gravity and the torso on its joint. Under AnimBikeSideLean are the animated
        /// bike and rider with their geometry and the frame slot; the air trail rides on the rear wheel; the ragdoll
        /// (inactive) takes over in a crash. Handling: about 80 kg, 3 m/s² of pedalling up to 10 m/s, a 4 m/s jump.
        /// </summary>
        static GameObject rider()
        {
            var root = new GameObject("Max2_CharacterGroup");
            var c = root.AddComponent<CharacterLookup>();
            // This one material is shared by every geometry object below and listed again in
            // geometryMaterialGroups, so a change to it reaches the whole bike and rider.
            var material = xray("Rider");

            c.GamePlayRigGroup = child(root, "GameplayRig");
            // The gameplay masses are PathCenter 1 + LeanCenter 70 + two wheels at 2 each +
            // PhysicsTorso 5, which totals 80 kg.
            c.PathCenter = body(c.GamePlayRigGroup, "PathCenter", Vector3.zero, 1f);
            c.LeanCenter = body(c.PathCenter, "LeanCenter", Vector3.zero, 70f);
            // The wheels sit at z -0.5 and 0.5, so the axles are 1 m apart and centred on
            // LeanCenter.
            c.RearWheel = wheel(c.LeanCenter, "RearWheel", -0.5f);
            c.FrontWheel = wheel(c.LeanCenter, "FrontWheel", 0.5f);
            // The bash guard reuses the ground-contact component with a 0.25 radius, but it gets
            // no Rigidbody or collider of its own.
            c.BashGuard = child(c.LeanCenter, "BashGuard", typeof(IsWheelOnGround));
            c.BashGuard.GetComponent<IsWheelOnGround>().radius = 0.25f;
            c.COGReference = child(c.LeanCenter, "COGReference");
            // The torso body and the Root marker share the 0.9 m height, which matches AnimTorso
            // and the ragdoll rider root further down.
            c.PhysicsTorso = body(c.LeanCenter, "PhysicsTorso", new Vector3(0f, 0.9f, 0f), 5f);
            c.PhysicsTorso.AddComponent<ConfigurableJoint>();
            c.Root = place(child(c.LeanCenter, "Root"), new Vector3(0f, 0.9f, 0f));
            child(c.RearWheel, "AirTrail", typeof(TrailRenderer), typeof(GameplayTrails));

            // Everything visual hangs under AnimBikeSideLean, which is the only entry of
            // geometryGroups.
            c.AnimBikeSideLean = child(c.LeanCenter, "AnimBikeSideLean");
            var slot = child(c.AnimBikeSideLean, "FrameSlot").AddComponent<CustomizationPartsSwapper>();
            slot.customizationType = CustomizationManager.CustomizationType.Frame;
            slot.removePlaceholderObject = geometry(slot.gameObject, "FramePlaceholder", material);
            c.AnimForks = place(child(c.AnimBikeSideLean, "AnimForks"), new Vector3(0f, 0.35f, 0.4f));
            // The front wheel geometry sits under the forks at (0, -0.35, 0.1), so relative to
            // AnimBikeSideLean it lands at (0, 0, 0.5), over the physics front wheel. The rear
            // geometry at z -0.5 likewise matches the rear wheel.
            c.AnimFrontWheelGeo = place(geometry(c.AnimForks, "AnimFrontWheelGeo", material), new Vector3(0f, -0.35f, 0.1f));
            c.AnimCranks = place(child(c.AnimBikeSideLean, "AnimCranks"), new Vector3(0f, 0.05f, 0f));
            c.AnimRearWheelGeo = place(geometry(c.AnimBikeSideLean, "AnimRearWheelGeo", material), new Vector3(0f, 0f, -0.5f));
            c.AnimRiderSideLean = child(c.AnimBikeSideLean, "AnimRiderSideLean");
            c.PhysicsTorsoAnim = child(c.AnimRiderSideLean, "PhysicsTorsoAnim");
            c.AnimTorso = place(child(c.AnimRiderSideLean, "AnimTorso"), new Vector3(0f, 0.9f, 0f));
            c.AnimBody = child(c.AnimTorso, "AnimBody");
            geometry(c.AnimBody, "RiderGeo", material);
            // The neck sits 0.5 above the torso, which puts it 1.4 above LeanCenter.
            c.AnimNeck = place(child(c.AnimTorso, "AnimNeck"), new Vector3(0f, 0.5f, 0f));
            c.AnimLeftArmBendGoal = child(c.AnimTorso, "AnimLeftArmBendGoal");
            c.AnimRightArmBendGoal = child(c.AnimTorso, "AnimRightArmBendGoal");
            // The pivot groups are listed forks first and cranks second, the same order as the
            // frame's HeadTube and BottomBracket pivots.
            slot.matchPivots = new List<PivotRef.MatchPivots>
            {
                new PivotRef.MatchPivots { pivots = { c.AnimForks } },
                new PivotRef.MatchPivots { pivots = { c.AnimCranks } }
            };
            // All four geometry objects (FramePlaceholder, both wheel geos and RiderGeo) lie under
            // AnimBikeSideLean, so this single transform covers them.
            c.geometryGroups = new List<Transform> { c.AnimBikeSideLean.transform };
            c.geometryMaterialGroups = new List<Material> { material };

            c.RagDollRigGroup = child(root, "RagdollRig");
            // Each ragdoll part copies the local position of its gameplay counterpart (rider root
            // at 0.9, bike root at the origin, wheels at z ±0.5). Their masses differ, totalling
            // 50 + 10 + 2 + 2 = 64 kg.
            c.RagdollRootRider = body(c.RagDollRigGroup, "RagdollRootRider", new Vector3(0f, 0.9f, 0f), 50f);
            c.RagdollRootBike = body(c.RagDollRigGroup, "RagdollRootBike", Vector3.zero, 10f);
            // Each entry pairs a gameplay transform with a ragdoll body. The bike entry maps
            // LeanCenter rather than PathCenter, and the rider entry maps Root.
            c.animPhysicsRigLookup = new List<CharacterLookup.AnimPhysicsRigLookup>
            {
                ragdoll("RearWheel", c.RearWheel, body(c.RagDollRigGroup, "RagdollRearWheel", new Vector3(0f, 0f, -0.5f), 2f)),
                ragdoll("FrontWheel", c.FrontWheel, body(c.RagDollRigGroup, "RagdollFrontWheel", new Vector3(0f, 0f, 0.5f), 2f)),
                ragdoll("Bike", c.LeanCenter, c.RagdollRootBike),
                ragdoll("Rider", c.Root, c.RagdollRootRider)
            };
            // The ragdoll group starts inactive. It is a separate branch of the root, so the
            // replay list below, even though it includes inactive children, collects only the five
            // gameplay bodies: PathCenter, LeanCenter, both wheels and PhysicsTorso.
            c.RagDollRigGroup.SetActive(false);
            // The gameplay rig records its bodies to replay them while paused.
            c.GamePlayRigGroup.AddComponent<PauseReplayRigidBodyHandler>().rigidBodyList = new List<Rigidbody>(c.GamePlayRigGroup.GetComponentsInChildren<Rigidbody>(true));

            // The rotation curve runs 20, -20, 20 at keys 0, 180 and 360, so its two ends agree.
            // The position curve is a flat 0.3 over the same range, and the two bend goals mirror
            // each other in x.
            c.Anim = new CharacterLookup.AnimData
            {
                bodyPositionNeutral = new Vector3(0f, 0.9f, 0f),
                bodyPositionLookup = new AnimationCurve(new Keyframe(0f, 0.3f), new Keyframe(360f, 0.3f)),
                bodyRotationLookup = new AnimationCurve(new Keyframe(0f, 20f), new Keyframe(180f, -20f), new Keyframe(360f, 20f)),
                bendGoalLeftOffset = new Vector3(-0.25f, 0.3f, 0.3f),
                bendGoalRightOffset = new Vector3(0.25f, 0.3f, 0.3f),
                spineShapeMultiplier = new Vector3(0.1f, 0.1f, 0f),
                pedalBobOffset = new Vector3(0f, 0.05f, 0f)
            };
            // Each handling value is a min..max pair made by blend. Lean ranges are the same on
            // the ground and in the air, while the air's angular velocity limits are double the
            // ground's. DitheredLockBraking alone uses a DitherBlendFloat.
            c.Phys = new CharacterLookup.PhysData
            {
                Stop = new CharacterLookup.StopData { BrakeCoefficient = blend(4f, 8f), PinchThreshold = blend(0.5f, 1f), DitheredLockBraking = new BlendedValues.DitherBlendFloat { min = 0f, max = 1f } },
                Go = new CharacterLookup.GoData { TopSpeed = blend(8f, 12f), Force = blend(4000f, 6000f), InitialForceMultiplier = blend(2000f, 4000f), AccelTime = blend(0.5f, 1.5f) },
                Lean = new CharacterLookup.LeanData { LeanGround = blend(30f, 70f), LeanAir = blend(30f, 70f), MaxAngularVelGround = blend(2f, 4f), MaxAngularVelAir = blend(4f, 8f) },
                Spin = new CharacterLookup.SpinData { SpinFriction = blend(0.3f, 0.7f), SpinDuration = blend(0.3f, 0.7f) },
                Jump = new CharacterLookup.JumpData { JumpPowerRolling = blend(300f, 500f), JumpPowerBraking = blend(300f, 500f), KickerBoost = blend(0.3f, 0.5f) }
            };
            return root;
        }

        /// <summary>
        /// The frame part: its geometry and the pivots that the rig's forks (head tube) and cranks (bottom bracket)
        /// snap to.
        /// </summary>
        static GameObject frame()
        {
            var root = new GameObject("Frame");
            var pivotRef = root.AddComponent<PivotRef>();
            // The frame gets its own material instance, separate from the rider's. Its HeadTube
            // and BottomBracket pivots are added in the order the rider's matchPivots expects.
            geometry(root, "FrameGeo", xray("Frame"));
            pivotRef.pivots.Add(new PivotRef.Pivot { pivot = place(child(root, "HeadTube"), new Vector3(0f, 0.4f, 0.45f)) });
            pivotRef.pivots.Add(new PivotRef.Pivot { pivot = place(child(root, "BottomBracket"), new Vector3(0f, 0.1f, 0f)) });
            return root;
        }

        static BlendedValues.BlendFloat blend(float min, float max)
        {
            return new BlendedValues.BlendFloat { min = min, max = max };
        }

        /// <summary>
        /// A material of the rider's shader, which declares the x-ray opacity.
        /// </summary>
        static Material xray(string name)
        {
            // Each call creates a fresh material with x-ray opacity starting at 0, so the rider
            // and the frame never share one.
            var material = new Material { name = name };
            material.SetFloat("_xrayOpacity", 0f);
            return material;
        }

        static GameObject place(GameObject go, Vector3 localPosition)
        {
            // Because child() parents with worldPositionStays false, this position is relative to
            // the parent. Returning go lets the call wrap child() inline.
            go.transform.localPosition = localPosition;
            return go;
        }

        static GameObject body(GameObject parent, string name, Vector3 localPosition, float mass)
        {
            // Every Rigidbody in both rigs is made here, so mass is the only physics setting that
            // differs per part.
            var go = place(child(parent, name, typeof(Rigidbody)), localPosition);
            go.GetComponent<Rigidbody>().mass = mass;
            return go;
        }

        static GameObject wheel(GameObject frame, string name, float z)
        {
            var go = body(frame, name, new Vector3(0f, 0f, z), 2f);
            go.layer = LayerMask.NameToLayer("Bike");
            // The box is 0.7 m tall and long, giving the 0.35 m wheel radius, and only 0.1 m wide.
            go.AddComponent<BoxCollider>().size = new Vector3(0.1f, 0.7f, 0.7f);
            go.AddComponent<IsWheelOnGround>();
            return go;
        }

        static GameObject geometry(GameObject parent, string name, Material material)
        {
            var go = child(parent, name, typeof(Renderer));
            // The renderer gets a one-element array holding the shared material.
            go.GetComponent<Renderer>().sharedMaterials = new[] { material };
            return go;
        }

        static CharacterLookup.AnimPhysicsRigLookup ragdoll(string description, GameObject gameplay, GameObject part)
        {
            // RagdollRigidBody is read from the part itself, so part must come from body();
            // otherwise GetComponent gives null.
            return new CharacterLookup.AnimPhysicsRigLookup { Description = description, GameplayTransform = gameplay.transform, RagdollTransform = part.transform, RagdollRigidBody = part.GetComponent<Rigidbody>() };
        }
    }
}
