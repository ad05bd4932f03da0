using System;
using UnityEngine;

namespace MIVATOR
{
    /// <summary>
    /// Handling values tuned in the inspector at two ends, min at blend 0 and max at blend 1; the blend
    /// comes from the player's physics prefs.
    /// </summary>
    public class BlendedValues
    {
        [Serializable]
        public class BlendFloat
        {
            public float min;
            public float max;
            private float blend;

            public void setBlend(float b)
            {
                blend = b;
            }

            public float value()
            {
                return Mathf.Lerp(min, max, blend);
            }

            /// <summary>
            /// The blended value for a normalized input: the callers scale it by the stick (-1..1).
            /// </summary>
            public float valueNormalized()
            {
                return value();
            }
        }

        /// <summary>
        /// Returns one of its two ends, never a value between: max on a share of the calls equal to the
        /// blend, spread evenly (error diffusion), min on the rest.
        /// </summary>
        [Serializable]
        public class DitherBlendFloat
        {
            public float min;
            public float max;
            private float blend;
            private float error;

            public void setBlend(float b)
            {
                blend = Mathf.Clamp01(b);
            }

            public float value()
            {
                error += blend;
                if (error >= 1f)
                {
                    error -= 1f;
                    return max;
                }
                return min;
            }
        }
    }
}
