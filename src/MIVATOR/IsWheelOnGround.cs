using UnityEngine;

namespace MIVATOR
{
    /// <summary>
    /// Ground contact of a wheel (or the bash guard): each physics step a ray goes down from its centre, and a
    /// collider of another object within radius + skin is the ground. The spin, the landing and the slope come
    /// from the wheel's Rigidbody.
    /// </summary>
    public class IsWheelOnGround : MonoBehaviour
    {
        public float radius = 0.35f;
        public float skin = 0.05f;

        public bool onGround;
        bool isLanding;
        float landing;
        float groundAngle;
        float angularVelocity;
        float angularVelocityDelta;
        float timeOfChange;
        float timeLeftGround = -1f;
        Vector3 velocityBefore;
        Rigidbody body;

        void Start()
        {
            body = GetComponent<Rigidbody>();
        }

        void FixedUpdate()
        {
            bool state = false;
            foreach (var hit in Physics.RaycastAll(transform.position, Vector3.down, radius + skin))
            {
                if (hit.transform.root != transform.root)
                {
                    state = true;
                }
            }

            Vector3 velocity = body != null ? body.velocity : Vector3.zero;
            isLanding = state && !onGround;
            // The impact is the fall speed of the step before: by the touchdown step the ground has stopped it.
            landing = isLanding ? Mathf.Max(0f, -velocityBefore.y) : 0f;
            velocityBefore = velocity;
            if (state != onGround)
            {
                timeOfChange = Time.time;
                if (!state)
                {
                    timeLeftGround = Time.time;
                }
            }
            onGround = state;

            Vector3 forward = new Vector3(transform.forward.x, 0f, transform.forward.z).normalized;
            float along = Vector3.Dot(velocity, forward);
            if (onGround && Mathf.Abs(along) > 0.01f)
            {
                groundAngle = Mathf.Atan2(velocity.y * Mathf.Sign(along), Mathf.Abs(along)) * Mathf.Rad2Deg;
            }

            float spin = body != null ? transform.InverseTransformDirection(body.angularVelocity).x : 0f;
            angularVelocityDelta = spin - angularVelocity;
            angularVelocity = spin;
        }

        public bool GetState()
        {
            return onGround;
        }

        /// <summary>
        /// On the ground, or left it less than delay seconds ago.
        /// </summary>
        public bool GetStateLazy(float delay)
        {
            return onGround || (timeLeftGround >= 0f && Time.time - timeLeftGround < delay);
        }

        public float GetGroundAngle()
        {
            return groundAngle;
        }

        public float GetAngularVelocity()
        {
            return angularVelocity;
        }

        public float GetAngularVelocityDelta()
        {
            return angularVelocityDelta;
        }

        public bool IsLanding()
        {
            return isLanding;
        }

        public float landingIntensity()
        {
            return landing;
        }

        public float GetTimeSinceStateChange()
        {
            return Time.time - timeOfChange;
        }

        public void Reset()
        {
            onGround = false;
            isLanding = false;
            landing = 0f;
            groundAngle = 0f;
            angularVelocity = 0f;
            angularVelocityDelta = 0f;
            timeOfChange = Time.time;
            timeLeftGround = -1f;
        }
    }
}
