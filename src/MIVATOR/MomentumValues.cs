using System;
using System.Collections;
using UnityEngine;

namespace MIVATOR
{
    public class MomentumValues
    {
        /// <summary>
        /// A value set from a drag that keeps going after it and dies away: each frame while it is not zero,
        /// updateValues raises onValueChange with it, then shrinks it by decayRate per second of real time (so it
        /// keeps ticking while the game is paused) and drops it to zero once it is tiny.
        /// </summary>
        [Serializable]
        public class FloatDecay
        {
            public float decayRate = 5f;
            float value;

            public delegate void OnValueChange(float value);
            public event OnValueChange onValueChange;

            public void setValue(float valueVar)
            {
                value = valueVar;
            }

            public IEnumerator updateValues()
            {
                while (true)
                {
                    if (value != 0f)
                    {
                        if (onValueChange != null)
                        {
                            onValueChange(value);
                        }
                        value *= Mathf.Exp(-decayRate * Time.unscaledDeltaTime);
                        if (Mathf.Abs(value) < 0.0001f)
                        {
                            value = 0f;
                        }
                    }
                    yield return null;
                }
            }
        }
    }
}
