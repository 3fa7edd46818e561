using System;

namespace Dravetix
{
    public static class MathUtility
    {
        /// <summary>
        /// Whether a and b differ by no more than tolerance.
        /// </summary>
        public static bool Approximately(float a, float b, float tolerance)
        {
            return Math.Abs(a - b) <= tolerance;
        }
    }
}
