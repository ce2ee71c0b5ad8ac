using System;
using System.Collections.Generic;

namespace RXEngine
{
    /// <summary>
    /// A path through points, keyed by percent values. It uses a cardinal spline when there are
    /// more than two points and t is not zero, and linear steps otherwise.
    /// </summary>
    public class RXSpline3
    {
        private List<RXVector3> mPoints;	// Points i the spline.
        /// <summary>
        /// Tension used by the CAR weights; t=0 gives 0.5, which is standard Catmull-Rom.
        /// </summary>
        private float mS;					// Endpoints of width 0.
        private List<float> mPercent;		// Position of PointAt.
        private bool mLinear;				// Use Linear interpolation?
        
        // splinePoints: The points in spline.
        // percent : PointAt-Position (0..1)
        // t       : Open Width of spline (0..1)
        public RXSpline3(List<RXVector3> splinePoints, List<float> percent, float t)
        {
            // A copy of the caller's list gets one mirrored control point at each end.
            if (splinePoints.Count > 2 && t != 0)
            {	// Normal 3D Spline.
                // Copy Points, add Controlvektors in Start and End-Point.
                // That is needet to fit exact trough Start and End.
                mPoints = new List<RXVector3>(splinePoints);

                // st is points[0] reflected away from points[1], so the curve starts exactly at
                // the first real point.
                RXVector3 st = mPoints[0] + (mPoints[0] - mPoints[1]);
                RXVector3 ed = mPoints[mPoints.Count - 1] + (mPoints[mPoints.Count - 1] - mPoints[mPoints.Count - 2]);
                mPoints.Add(ed);
                mPoints.Insert(0, st);

                mS = (1-t) / 2;
                mPercent = percent;

                // Percent-Check
                float p = 0;
                // The check only returns early from the constructor. A bad percent list is still
                // kept and nothing reports the error.
                foreach (float _p in percent)
                {
                    if (_p < p || _p > 1)
                        return;	// Percent not OK.
                    p = _p;
                }
            }
            else
            {	// Linear.
                mLinear = true;
                mPoints = splinePoints;

                mPercent = percent;

                // Percent-Check
                float p = 0;
                foreach (float _p in percent)
                {
                    if (_p < p || _p > 1)
                        return;	// Percent not OK.
                    p = _p;
                }
            }
        }

        /// <summary>
        /// u should lie between the first and last percent. A u above the last percent runs past
        /// the end of the list and throws.
        /// </summary>
        public RXVector3 GetPointAt(float u)
        {   // Operates on Localspace of spline::::
            if (!mLinear)
            {
                // get dataset
                int li = 0;
                // Finds the first key that is not less than u, then steps back one so u falls
                // between li and li+1.
                while (mPercent[li] < u) { li++; }
                if (li > 0)
                    li -= 1;

                // Example: keys 0.2 and 0.6 with u=0.4 give lu=0.5.
                float lu = (u - mPercent[li]) / (mPercent[li + 1] - mPercent[li]);

                // Points li..li+3 are used because of the control point added at index 0, so the
                // segment runs between original points li and li+1.
                return mPoints[li] * CAR0(lu) + mPoints[li+1] * CAR1(lu) + mPoints[li+2] * CAR2(lu) + mPoints[li+3] * CAR3(lu);
            }
            else
            {   // Linear interpolation...
                int li = 0;
                while (mPercent[li] < u) { li++; }
                if (li > 0)
                    li -= 1;

                u = (u - mPercent[li]) / (mPercent[li + 1] - mPercent[li]);

                return u * mPoints[li+1] + (1 - u) * mPoints[li];
            }


        }
		
	/// <summary>
	/// The four CAR weights add up to 1 for any u, and at u=0 only CAR1 is non-zero.
	/// </summary>
	private float CAR0 ( float u )
	{
		return -mS * (float)System.Math.Pow(u, 3) + 2 * mS * (float)System.Math.Pow(u, 2) - mS * u;
	}
	private float CAR1 ( float u )
	{
		return ( 2 - mS ) * (float)System.Math.Pow(u, 3) + ( mS - 3 ) * (float)System.Math.Pow(u, 2) + 1;
	}
	private float CAR2 ( float u )
	{
		return ( mS - 2 ) * (float)System.Math.Pow(u, 3) + ( 3 - 2 * mS ) * (float)System.Math.Pow(u, 2) + mS * u;
	}
	private float CAR3 ( float u )
	{
		return mS * (float)System.Math.Pow(u, 3) - mS * (float)System.Math.Pow(u, 2);
	}
}
}
