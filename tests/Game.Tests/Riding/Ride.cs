using System.Collections.Generic;
using MIVATOR;
using Teldalix.SuperSplines;
using UnityEngine;

namespace Game.Tests.Riding
{
    using Physics = UnityEngine.Physics;

    /// <summary>
    /// The host's part of a ride: a level as a scene would hold it (GameplaySetup, a straight track along +z with the
    /// ground under it, Checkpoints with a Start gate) and the physics engine that moves the rider.
    /// </summary>
    public static class Ride
    {
        /// <summary>Builds the level, starts it and turns the controls on, as the tap-to-start button would.</summary>
        public static CharacterLookup Level()
        {
            GamePrefabs.Register();
            new GameObject("Level", typeof(GameplaySetup));
            var path = new GameObject("Track").AddComponent<PathComponent>();
            var spline = Child(path.gameObject, "Spline").AddComponent<Spline>();
            foreach (var z in new[] { -10f, 50f, 100f })
            {
                var node = Child(spline.gameObject, "Node").AddComponent<SplineNode>();
                node.transform.position = new Vector3(0f, 0f, z);
                spline.Nodes.Add(node);
            }
            path.splines.Add(spline);
            Box("Ground", new Vector3(0f, -0.5f, 45f), new Vector3(4f, 1f, 110f)).layer = LayerMask.NameToLayer("Ground");
            var checkpoints = new GameObject("Checkpoints");
            checkpoints.SetActive(false);
            checkpoints.AddComponent<Checkpoints>().checkpointsConfig = new List<Checkpoints.CheckpointsConfig>();
            checkpoints.SetActive(true);
            Gate(Checkpoints.CheckpointTypes.Start, 0f);
            new GameObject("Physics", typeof(RiderPhysics));
            EngineHost.Step();
            InputComponent.Instance.EnableGameplayControls(true);
            return CharacterLookup.Instance;
        }

        public static GameObject Box(string name, Vector3 center, Vector3 size, bool trigger = false)
        {
            var box = new GameObject(name).AddComponent<BoxCollider>();
            box.transform.position = center;
            box.size = size;
            box.isTrigger = trigger;
            return box.gameObject;
        }

        /// <summary>A gate across the track at z, its respawn point on the ground.</summary>
        public static Checkpoint Gate(Checkpoints.CheckpointTypes type, float z)
        {
            var gate = Box(type + "Gate", new Vector3(0f, 1f, z), new Vector3(4f, 2f, 0.5f), true).AddComponent<Checkpoint>();
            gate.CheckpointType = type;
            gate.DefaultStartDirection = true;
            gate.animator = gate.gameObject.AddComponent<Animator>();
            gate.resetPosition = Child(gate.gameObject, "Reset");
            gate.resetPosition.transform.position = new Vector3(0f, 0.35f, z);
            gate.extremeEntrance = Child(gate.gameObject, "Xtreme");
            gate.displayGeo = Child(gate.gameObject, "Display");
            gate.poleDefault = Child(gate.gameObject, "Pole");
            gate.poleRed = Child(gate.gameObject, "RedPole");
            gate.particles = new List<ParticleSystem>();
            return gate;
        }

        public static GameObject Child(GameObject parent, string name)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            return child;
        }

        public static ETCButton Go => InputComponent.Instance.GoButton.GetComponent<ETCButton>();
        public static ETCButton Stop => InputComponent.Instance.StopButton.GetComponent<ETCButton>();
        public static ETCJoystick Stick => InputComponent.Instance.Joystick.GetComponent<ETCJoystick>();

        /// <summary>Steps frames of one physics step (0.02 s) for the given seconds.</summary>
        public static void For(float seconds) => EngineHost.Run(seconds, 0.02f);

        /// <summary>Pulls the stick down and lets it go: the rider jumps on the release.</summary>
        public static void Jump()
        {
            Stick.Move(new Vector2(0f, -1f));
            For(0.3f);
            Stick.Release();
            For(0.1f);
        }
    }

    /// <summary>
    /// The physics engine for the rider, run each physics step after the scripts (it is the last behaviour made).
    /// The rig under PathCenter moves as one frame: its bodies share their momentum (the joints), gravity pulls,
    /// and the track holds it on its line (no sideways speed). A grounded wheel rolls with the frame: its spin
    /// (unit inertia) and the frame's forward speed share momentum; a wheel with its rotation frozen (a locked
    /// brake) stops turning and skids instead, taking up to μ·g/2 of the speed per second. LeanCenter turns by its angular velocity.
    /// A wheel that sinks below the top of a "Ground" collider is lifted onto it: with both wheels down the frame is
    /// laid on the ground and stops turning; on one wheel it turns about that wheel and gravity tips it toward the
    /// other. A contact stops the fall. Nothing moves while crashed.
    /// </summary>
    public class RiderPhysics : MonoBehaviour
    {
        const float Friction = 0.8f;

        void FixedUpdate()
        {
            var c = CharacterLookup.Instance;
            if (c == null || c.GetCrashState()) return;
            float dt = Time.fixedDeltaTime;
            var frame = c.PathCenter.transform;
            var bodies = c.PathCenter.GetComponentsInChildren<Rigidbody>();
            Vector3 momentum = Vector3.zero;
            float mass = 0f;
            foreach (var body in bodies)
            {
                momentum += body.velocity * body.mass;
                mass += body.mass;
            }
            var v = momentum / mass + Physics.gravity * dt;
            PathComponent.Instance.GetQuaternion(out var path);
            v -= path * Vector3.right * Vector3.Dot(v, path * Vector3.right);

            float along = Vector3.Dot(v, frame.forward), spin = 0f, inertia = 0f;
            var rolling = new List<Rigidbody>();
            foreach (var wheel in new[] { c.RearWheel, c.FrontWheel })
            {
                var body = c.GetRigidBody(wheel);
                float r = c.GetIsWheelOnGround(wheel).radius;
                if (!c.GetIsWheelOnGround(wheel).GetState()) continue;
                if ((body.constraints & RigidbodyConstraints.FreezeRotationX) != 0)
                {
                    along -= Mathf.Sign(along) * Mathf.Min(Mathf.Abs(along), Friction * 9.81f * dt / 2f);
                    body.angularVelocity -= frame.right * Vector3.Dot(body.angularVelocity, frame.right);
                    continue;
                }
                spin += Vector3.Dot(body.angularVelocity, frame.right) / r;
                inertia += 1f / (r * r);
                rolling.Add(body);
            }
            var rolled = (mass * along + spin) / (mass + inertia);
            foreach (var body in rolling)
            {
                body.angularVelocity = frame.right * rolled / c.GetIsWheelOnGround(body.gameObject).radius;
            }
            v += frame.forward * (rolled - Vector3.Dot(v, frame.forward));

            frame.position += v * dt;
            var lean = c.GetRigidBody(c.LeanCenter);
            if (lean.angularVelocity.magnitude > 0f)
            {
                c.LeanCenter.transform.rotation = Quaternion.AngleAxis(lean.angularVelocity.magnitude * dt * Mathf.Rad2Deg, lean.angularVelocity.normalized) * c.LeanCenter.transform.rotation;
            }
            float rear = Depth(c.RearWheel), front = Depth(c.FrontWheel);
            if (rear > 0f || front > 0f)
            {
                v.y = Mathf.Max(v.y, 0f);
            }
            if (rear > 0f && front > 0f)
            {
                frame.position += Vector3.up * (rear + front) / 2f;
                c.LeanCenter.transform.rotation = Quaternion.AngleAxis(-Mathf.Atan2(front - rear, c.GetBikeLength()) * Mathf.Rad2Deg, frame.right) * c.LeanCenter.transform.rotation;
                lean.angularVelocity = Vector3.zero;
            }
            else if (rear > 0f || front > 0f)
            {
                frame.position += Vector3.up * Mathf.Max(rear, front);
                float tip = 2f * 9.81f / c.GetBikeLength() * Vector3.Dot(c.LeanCenter.transform.forward, frame.forward) * dt;
                lean.angularVelocity += frame.right * (rear > 0f ? tip : -tip);
            }
            foreach (var body in bodies)
            {
                body.velocity = v;
            }
        }

        /// <summary>How far the wheel's rim is below the top of the ground under it (negative: above it).</summary>
        static float Depth(GameObject wheel)
        {
            float radius = wheel.GetComponent<IsWheelOnGround>().radius, top = float.NegativeInfinity;
            foreach (var hit in Physics.RaycastAll(wheel.transform.position + Vector3.up * 2f, Vector3.down, 2f + radius, 1 << LayerMask.NameToLayer("Ground")))
            {
                top = Mathf.Max(top, hit.point.y);
            }
            return top + radius - wheel.transform.position.y;
        }
    }
}
