/*
 * Minimizes a metric of curve position with a cascade of QuadraticMinimizer stages, then quadratic
 * refinement. Stage 0 searches each given segment whole, and each later stage searches narrower
 * windows around the first minima kept by the stage before. The first minimum of the last stage
 * seeds Refine, which repeatedly fits a parabola through three samples on a shrinking window.
 * Metric and curve are kept in fields so the bound GetDistance delegate can reach them, which
 * makes an instance unusable by two overlapping calls.
 */
using System;
using System.Collections.Generic;
using Teldalix.SuperSplines.Numerics;
using UnityEngine;

namespace Teldalix.SuperSplines.DistanceMinimization
{
    public class QuadraticDistanceMinimizer : ICurveDistanceMinimizer
    {
        private readonly QuadraticMinimizer[] _minimizers;
        private readonly int[] _searchBranches;
        private readonly int _refineSteps;
        private readonly Func<float, float> _metric;
        private CurveMetric _currentMetric;
        private ICurve _currentCurve;
    
        /// <summary>
        /// One stage per samples entry; branches needs at least as many entries, and at least one
        /// stage must exist because stage 0 is always used.
        /// </summary>
        public QuadraticDistanceMinimizer(int[] samples, int[] branches, int refineSteps)
        {
            _minimizers = new QuadraticMinimizer[samples.Length];
            for (var i = 0; i < _minimizers.Length; i++)
            {
                _minimizers[i] = new QuadraticMinimizer(samples[i], branches[i]);
            }

            _searchBranches = branches;
            _refineSteps = refineSteps;
            // The delegate is bound once here instead of on every stage call.
            _metric = GetDistance;
        }
    
        public float Minimize(ICurve curve, CurveMetric metric, float startParam, float endParam)
        {
            return Minimize(curve, metric, new[] {startParam}, new[] {endParam});
        }

        public float Minimize(ICurve curve, CurveMetric metric, IList<float> segmentStarts, IList<float> segmentEnds)
        {
            _currentMetric = metric;
            _currentCurve = curve;
            Reset();
        
            for (var s = 0; s < segmentStarts.Count; s++)
            {
                var segmentStart = segmentStarts[s];
                var segmentEnd = segmentEnds[s];
                var segmentLength = segmentEnd - segmentStart;
                // Example: segment [0, 1] with 4 branches at stage 0 gives an AggregationRange of
                // 0.25.
                _minimizers[0].AggregationRange = segmentLength / _searchBranches[0];
                _minimizers[0].Minimize(segmentStart, segmentEnd, _metric, segmentLength);
            }
        
            _minimizers[0].Sort();
        
            for (var i = 1; i < _minimizers.Length; i++)
            {
                var previousMinima = _minimizers[i - 1].Minima;
                // Only the first min(branches[i - 1], Minima.Count) entries of the previous stage,
                // in the order left by Sort, are searched again.
                for (var j = 0; j < Mathf.Min(_searchBranches[i - 1], previousMinima.Count); j++)
                {
                    var min = previousMinima[j];
                    // Each window narrows by a power of two per stage: a z of 0.5 gives 0.25 at
                    // stage 1, and the window is centred on x and clamped to [0, 1].
                    var minWidth = (min.z) * Mathf.Pow(2f, -i);
                    var start = Mathf.Clamp01(previousMinima[j].x - minWidth / 2f);
                    var end = Mathf.Clamp01(previousMinima[j].x + minWidth / 2f);
                    _minimizers[i].AggregationRange = minWidth / _searchBranches[i];
                    _minimizers[i].Minimize(start, end, _metric, previousMinima[j].z);
                }
            
                _minimizers[i].Sort();
            }
        
            var minParamTotal = _minimizers[_minimizers.Length - 1].Minima[0].x;
            // The refine width uses 2^-stageCount, one halving past the last stage's window.
            var minWidthTotal = _minimizers[_minimizers.Length - 1].Minima[0].z * Mathf.Pow(2, -_minimizers.Length);
            return Refine(curve, metric, minParamTotal, minWidthTotal);
        }

    
        private float Refine(ICurve spline, CurveMetric metric, float min, float width)
        {
            for (var i = 0; i < _refineSteps; i++)
            {
                // Example: width 0.01 with 3 steps gives half-widths 0.01, 0.005 and 0.0025, each
                // centred on the previous step's result.
                var stepWidth = width * Mathf.Pow(2, -i);
                var start = min - stepWidth;
                var end = min + stepWidth;
                var mid = (start + end) / 2;
                var p = new QuadraticPolynomial(start, mid, end,
                    metric(spline.GetPosition(start)),
                    metric(spline.GetPosition(mid)),
                    metric(spline.GetPosition(end)));
                min = (float) p.ClampedMinimum;
            }
            return min;
        }
    
        private void Reset()
        {
            for (var j = 0; j < _minimizers.Length; j++)
            {
                _minimizers[j].Reset();
            }
        }
    
        private float GetDistance(float parameter)
        {
            // Reads the fields set at the start of Minimize, so it is only valid while a Minimize
            // call is running.
            return _currentMetric(_currentCurve.GetPosition(parameter));
        }
    }
}
