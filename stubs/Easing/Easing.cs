// Stand-in for the Penner-style easing snippet (namespace Utilities) that GameplayAnimation calls: an ease in and
// out of the given power over a step from 0 to 1.
using System;

namespace Utilities
{
    public enum EasingType
    {
        Quadratic = 2
    }

    public static class Easing
    {
        public static float EaseInOut(double linearStep, EasingType type)
        {
            var power = (double)type;
            var eased = linearStep < 0.5
                ? 0.5 * Math.Pow(2 * linearStep, power)
                : 1 - 0.5 * Math.Pow(2 * (1 - linearStep), power);
            return (float)eased;
        }
    }
}
