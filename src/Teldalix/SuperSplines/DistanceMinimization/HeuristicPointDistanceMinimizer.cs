/*
 * Finds the curve parameter that minimizes a caller-supplied metric of curve position, in two
 * phases. StartMinimize samples evenly spaced interior points of each [start, end] segment and
 * seeds one bracketing state per segment around its best sample. RefineMinimize then halves every
 * bracket toward its lower-valued end for a fixed number of iterations, optionally pruning the
 * worst states. Minimize sorts the surviving states by Distance and returns the midpoint of the
 * best bracket. The state list is a shared field, cleared at the end of each call, so one instance
 * cannot run two minimizations at once.
 */
using System.Collections.Generic;
using Teldalix.SuperSplines.Extensions;
using UnityEngine;

namespace Teldalix.SuperSplines.DistanceMinimization
{
    public class HeuristicPointDistanceMinimizer : ICurveDistanceMinimizer
    {
        /// <summary>
        /// Interior samples per segment; the setter keeps it at least 1.
        /// </summary>
        private int _metricStartSamples = 12;
        private int _metricMaxIterations = 15;
        /// <summary>
        /// Pruning divisor: each refine iteration drops Count / rate of the worst states; 0 or 1
        /// disables pruning.
        /// </summary>
        private int _metricEarlyOutRate = 3;
        /// <summary>
        /// A bracket stops halving once its two end values differ by no more than this; 0 stops
        /// only on exactly equal values.
        /// </summary>
        private float _tolerance = 0f;

        public int MetricMaxIterations
        {
            get { return _metricMaxIterations; }
            set { _metricMaxIterations = value; }
        }

        public int MetricStartSamples
        {
            get { return _metricStartSamples; }
            set { _metricStartSamples = Mathf.Max(value, 1); }
        }

        public int MetricEarlyOutRate
        {
            get { return _metricEarlyOutRate; }
            set { _metricEarlyOutRate = Mathf.Max(value, 0); }
        } 
    
        public float Tolerance
        {
            get { return _tolerance; }
            set { _tolerance = value; }
        } 

        private readonly PooledList<MetricIterationState> _closestPointStates =
            new PooledList<MetricIterationState>(() => new MetricIterationState());

        public float Minimize(ICurve curve, CurveMetric metric, float startParam, float endParam)
        {
            return Minimize(curve, metric, new[] { startParam }, new[] { endParam });
        }

        public float Minimize(ICurve curve, CurveMetric metric, IList<float> segmentStarts, IList<float> segmentEnds)
        {
            StartMinimize(curve, metric, segmentStarts, segmentEnds);
            RefineMinimize(curve, metric, _metricMaxIterations, _metricEarlyOutRate, _tolerance);
            // Ascending order puts the lowest Distance first; its bracket midpoint, not the
            // sampled best parameter, is the result.
            _closestPointStates.Sort((a, b) => a.Distance.CompareTo(b.Distance));
            var min = _closestPointStates.First.Mid;
            // Emptying the reused list here leaves it ready for the next call.
            _closestPointStates.Clear();
            return min;
        } 

        private void StartMinimize(ICurve curve, CurveMetric metric, IList<float> segmentStarts, IList<float> segmentEnds)
        {
            var samples = _metricStartSamples;
        
            for (var s = 0; s < segmentStarts.Count; s++)
            {
                var segmentStart = segmentStarts[s];
                var segmentEnd = segmentEnds[s];
            
                // Spacing between samples, so the seed bracket reaches one sample to each side of
                // the best one; segment [0, 1] with 12 samples gives 1/13, about 0.077.
                var interval = (segmentEnd - segmentStart) / (samples + 1);
            
                var curMin = float.PositiveInfinity;
                var bestParam = -1f;
                for (var i = 0; i < samples; i++)
                {
                    // (i + 1) / (samples + 1) skips both segment ends: with 12 samples the
                    // fractions run from 1/13 to 12/13.
                    var param = (i + 1) / (samples + 1f);
                    param = Mathf.Lerp(segmentStart, segmentEnd, param);

                    var d  = metric(curve.GetPosition(param));
                    // Strict comparison keeps the first of equal values; if every value is
                    // positive infinity, bestParam stays at -1.
                    if (d >= curMin) continue;
                
                    curMin = d;
                    bestParam = param;
                } 
            
                var state = _closestPointStates.Add();
                // The bracket is not clamped to the segment, so Min or Max can lie outside
                // [segmentStart, segmentEnd], and the curve is evaluated there.
                state.Min = bestParam - interval;
                state.Max = bestParam + interval;
                state.DLower = metric(curve.GetPosition(state.Min));
                state.DUpper = metric(curve.GetPosition(state.Max));
                state.Distance = curMin;
            }
        }
    
        private void RefineMinimize(ICurve curve, CurveMetric metric, int iterations, int invRemoveRate = 0, float tolerance = 0f)
        {
            var list = _closestPointStates;
            for (int iteration = 0; iteration < iterations; iteration++)
            {
                int i = 0;
                while (i < list.Count)
                {
                    var state = list[i++];
                    state.Update(curve, metric, tolerance);
                }
            
                // Remove worst elements at a fixed rate
                if (invRemoveRate <= 1 || list.Count < invRemoveRate) continue;
                // Example with rate 3: 12 states drop 4, then 8 drop 2, 6 drop 2, 4 drop 1, 3 drop
                // 1, and 2 remain, since 2 < 3 skips pruning.
                var removeCount = list.Count / invRemoveRate;
                list.Sort((a, b) => a.Distance.CompareTo(b.Distance));
                list.RemoveRange(list.Count - removeCount, removeCount);
            }
        }
    
        /// <summary>
        /// One bracket [Min, Max] with cached metric values at both ends; Distance is the lower end
        /// value seen at the last halving.
        /// </summary>
        private class MetricIterationState
        {
            public float Min;
            public float Max;
            public float DLower;
            public float DUpper;

            public float Distance;

            public float Mid => (Min + Max) / 2f;

            public void Update(ICurve curve, CurveMetric metric, float tolerance)
            {
                if (Mathf.Abs(DLower - DUpper) <= tolerance)
                    return;
            
                var mid = Mid;
                var dcMid = metric(curve.GetPosition(mid));
                // Keeps the half next to the lower end value: DLower 2 and DUpper 5 on [0.2, 0.4]
                // give Distance 2 and bracket [0.2, 0.3], with DUpper replaced by the metric at
                // 0.3.
                if (DLower < DUpper)
                {
                    Distance = DLower;
                    DUpper = dcMid;
                    Max = mid;
                }
                else
                {
                    Distance = DUpper;
                    DLower = dcMid;
                    Min = mid;
                }
            }
        }
    }
}
