using System;
using System.Collections.Generic;
using UnityEngine;

namespace Teldalix.SuperSplines.Numerics
{
    /// <summary>
    /// Collects the local minima of a function over ranges. Each range is sampled evenly; a sample no higher
    /// than its neighbours is refined by the parabola through it and them. A minimum is kept as
    /// (x: parameter, y: value, z: the width of the range searched), and one found within AggregationRange of a
    /// kept minimum merges with it, the lower one staying.
    /// </summary>
    public class QuadraticMinimizer
    {
        private readonly int _samples;
        private readonly int _branches;

        public QuadraticMinimizer(int samples, int branches)
        {
            _samples = Mathf.Max(samples, 2);
            _branches = branches;
        }

        public float AggregationRange { get; set; }

        public List<Vector3> Minima { get; } = new List<Vector3>();

        public void Minimize(float start, float end, Func<float, float> metric, float range)
        {
            var step = (end - start) / (_samples - 1);
            var values = new float[_samples];
            for (var i = 0; i < _samples; i++)
                values[i] = metric(start + step * i);

            for (var i = 0; i < _samples; i++)
            {
                if (i > 0 && values[i - 1] < values[i] || i < _samples - 1 && values[i + 1] < values[i])
                    continue;
                var x = start + step * i;
                var y = values[i];
                if (i > 0 && i < _samples - 1)
                {
                    var fit = new QuadraticPolynomial(x - step, x, x + step, values[i - 1], y, values[i + 1]);
                    x = (float) fit.ClampedMinimum;
                    y = metric(x);
                }
                Add(new Vector3(x, y, range));
            }
        }

        /// <summary>
        /// Orders the minima from the lowest value up and keeps the best branches of them.
        /// </summary>
        public void Sort()
        {
            Minima.Sort((a, b) => a.y.CompareTo(b.y));
            if (Minima.Count > _branches)
                Minima.RemoveRange(_branches, Minima.Count - _branches);
        }

        public void Reset()
        {
            Minima.Clear();
        }

        private void Add(Vector3 minimum)
        {
            for (var i = 0; i < Minima.Count; i++)
            {
                if (Mathf.Abs(Minima[i].x - minimum.x) > AggregationRange) continue;
                if (minimum.y < Minima[i].y)
                    Minima[i] = minimum;
                return;
            }
            Minima.Add(minimum);
        }
    }
}
