using System.Collections.Generic;
using MIVATOR;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The physics engine for the rider, run each physics step after the scripts (it is the last behaviour made).
    /// The rig under PathCenter moves as one frame: its bodies share their momentum (the joints), gravity pulls,
    /// and the track holds it on its line (no sideways speed). A grounded wheel rolls with the frame: its spin
    /// (unit inertia) and the frame's forward speed share momentum; a wheel with its rotation frozen (a locked
    /// brake) stops turning and skids instead, taking up to μ·g/2 of the speed per second. LeanCenter turns by its
    /// angular velocity.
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
