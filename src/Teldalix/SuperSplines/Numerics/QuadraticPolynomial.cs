using System;

namespace Teldalix.SuperSplines.Numerics
{
    /// <summary>
    /// The parabola y = a x² + b x + c through three points.
    /// </summary>
    public struct QuadraticPolynomial
    {
        private readonly double _a;
        private readonly double _b;
        private readonly double _c;
        private readonly double _min;
        private readonly double _max;

        public QuadraticPolynomial(float x0, float x1, float x2, float y0, float y1, float y2)
        {
            double slope01 = (y1 - y0) / ((double) x1 - x0);
            double slope12 = (y2 - y1) / ((double) x2 - x1);
            _a = (slope12 - slope01) / ((double) x2 - x0);
            _b = slope01 - _a * ((double) x0 + x1);
            _c = y0 - (_a * x0 + _b) * x0;
            _min = Math.Min(x0, x2);
            _max = Math.Max(x0, x2);
        }

        /// <summary>
        /// The x of the parabola's lowest point between the outer points: its vertex when it opens upwards,
        /// otherwise the lower end.
        /// </summary>
        public double ClampedMinimum
        {
            get
            {
                if (_a > 0)
                    return Math.Min(Math.Max(-_b / (2 * _a), _min), _max);
                return Evaluate(_min) <= Evaluate(_max) ? _min : _max;
            }
        }

        private double Evaluate(double x)
        {
            return (_a * x + _b) * x + _c;
        }
    }
}
