using UnityEngine;

namespace MIVATOR
{
    /// <summary>
    /// Camera shake. testRotation and testPosition start a shake of the rotation and of the position that lasts
    /// duration seconds, magnitudeMult times the full size, fading out to nothing. Each physics step OutRot and
    /// OutPos hold that step's offsets (identity and zero while still); isActive is true while a shake runs.
    /// </summary>
    public class CameraShake : MonoBehaviour
    {
        static readonly Vector3 rotationAmount = new Vector3(2f, 2f, 1f); // degrees about x, y and z
        const float positionAmount = 0.1f;

        public bool testRotation;
        public bool testPosition;
        public float duration = 1f;
        public float magnitudeMult = 1f;
        public bool isActive;
        public Quaternion OutRot = Quaternion.identity;
        public Vector3 OutPos;

        float elapsed;
        bool shakeRotation;
        bool shakePosition;

        void FixedUpdate()
        {
            if (testRotation || testPosition)
            {
                shakeRotation = testRotation;
                shakePosition = testPosition;
                testRotation = false;
                testPosition = false;
                elapsed = 0f;
                isActive = true;
            }

            OutRot = Quaternion.identity;
            OutPos = Vector3.zero;
            if (!isActive)
            {
                return;
            }

            elapsed += Time.fixedDeltaTime;
            if (elapsed >= duration)
            {
                isActive = false;
                return;
            }

            float size = magnitudeMult * (1f - elapsed / duration);
            if (shakeRotation)
            {
                OutRot = Quaternion.Euler(Vector3.Scale(rotationAmount, noise()) * size);
            }
            if (shakePosition)
            {
                OutPos = noise() * (positionAmount * size);
            }
        }

        static Vector3 noise()
        {
            return new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f));
        }
    }
}
