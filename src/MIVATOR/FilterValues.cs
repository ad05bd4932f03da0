using System;
using System.Collections.Generic;
using UnityEngine;

namespace MIVATOR
{
    /// <summary>
    /// Moving averages over the last samples added. The window is set by setCount, which keeps the samples
    /// (callers set it every step); the oldest samples drop out once it is full. An empty filter reads zero.
    /// </summary>
    public class FilterValues
    {
        [Serializable]
        public class FloatValues
        {
            private int count = 1;
            private List<float> values = new List<float>();

            public void setCount(int n)
            {
                count = n;
            }

            public void addValue(float value)
            {
                values.Add(value);
                values.RemoveRange(0, Mathf.Max(values.Count - Mathf.Max(count, 1), 0));
            }

            public float getValue()
            {
                float sum = 0f;
                foreach (float value in values)
                {
                    sum += value;
                }
                return values.Count == 0 ? 0f : sum / values.Count;
            }

            public void clear()
            {
                values.Clear();
            }
        }

        [Serializable]
        public class VectorValues
        {
            private int count = 1;
            private List<Vector3> values = new List<Vector3>();

            public void setCount(int n)
            {
                count = n;
            }

            public void addValue(Vector3 value)
            {
                values.Add(value);
                values.RemoveRange(0, Mathf.Max(values.Count - Mathf.Max(count, 1), 0));
            }

            public Vector3 getValue()
            {
                Vector3 sum = Vector3.zero;
                foreach (Vector3 value in values)
                {
                    sum += value;
                }
                return values.Count == 0 ? Vector3.zero : sum / values.Count;
            }

            public void clear()
            {
                values.Clear();
            }
        }
    }
}
