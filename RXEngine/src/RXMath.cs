/*
 * Converts between radians and degrees, which are named grad here. RtG and GtR are the per-unit
 * factors, about 57.2958 and 0.0174533, for callers that multiply directly.
 */
using System;

namespace RXEngine
{
    public class RXMath
    {
        public static float RadToGrad(float rad)
        {
            return rad * 180 / (float)Math.PI;
        }

        public static float GradToRad(float grad)
        {
            return grad * (float)Math.PI / 180;
        }

        public static float RtG
        {
            get { return 360 / (2 * (float)Math.PI); }

        }

        public static float GtR
        {
            get { return 2 * (float)Math.PI / 360; }

        }
    }
}
