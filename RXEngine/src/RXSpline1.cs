/*
 * Interpolates a single float value along a sequence of points, each point tied to a parameter in
 * the percent list. With more than two points and a non-zero t, it uses a four-point cubic whose
 * tension term mS is (1 - t) / 2, and it pads the ends with mirrored points; otherwise it blends
 * the two neighbouring points linearly. The constructor adds to the caller's point list rather
 * than copying it.
 */
using System;
using System.Collections.Generic;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace RXEngine
{
    public class RXSpline1
    {
        private List<float> mPoints;
        private float mS;
        private List<float> mPercent;
        private bool mLinear;

        public RXSpline1 (List<float> splinePoints, List<float> percent, float t)
        {
			if (splinePoints.Count > 2 && t != 0)
			{
                mPoints = splinePoints;

                float first, last;
                // The end points are mirrored outward: points 0, 2, 5 gain -2 before and 8 after,
                // giving -2, 0, 2, 5, 8, so segment i reads mPoints[i] through mPoints[i + 3].
                first = mPoints[0] + (mPoints[0] - mPoints[1]);
                last = mPoints[mPoints.Count - 1] + (mPoints[mPoints.Count - 1] - mPoints[mPoints.Count - 2]);
                mPoints.Add(last);
                mPoints.Insert(0,first);

                // For example, t = 0.5 gives mS = 0.25.
                mS = (1 - t) / 2;
            
			    mPercent = percent;
                float previous = 0;
                foreach (float pct in percent)
                {
                    if (pct < previous || pct > 1) 
                        return;
                    previous = pct;
                }
			}
			else
            {
                mLinear = true;
                mPoints = splinePoints;
                mPercent = percent;
                float previous = 0;
                foreach (float pct in percent)
                {
                    if (pct < previous || pct > 1) 
                        return;
                    previous = pct;
                }
			}
        }

        public float GetPointAt(float u)
        {
            if (!mLinear)
            {
                int i = 0;
                while (mPercent[i] < u) i++;
                if (i > 0) i--;

                // This is the local fraction within the segment: parameters 0, 0.5, 1 and u = 0.75
                // give i = 1 and P = 0.5.
                float P = (u - mPercent[i]) / (mPercent[i + 1] - mPercent[i]);

                // At P = 0 the weights are 0, 1, 0, 0 and at P = 1 they are 0, 0, 1, 0, so the
                // curve passes through mPoints[i + 1] and mPoints[i + 2], which are the original
                // points i and i + 1.
                return (mPoints[i] * CAR0(P) +
                                mPoints[i + 1] * CAR1(P) +
                                mPoints[i + 2] * CAR2(P) +
                                mPoints[i + 3] * CAR3(P));
            }
            else
            {
                int i = 0;
                while (mPercent[i] < u) i++;
                if (i > 0) i--;

                u = (u - mPercent[i]) / (mPercent[i + 1] - mPercent[i]);

                // Linear blend: u = 0 gives point i and u = 1 gives point i + 1.
                return (u * mPoints[i + 1] + (1 - u) * mPoints[i]);
            }
        }

        private float CAR0(float u)
        {
            return -mS * (float)Math.Pow(u, 3) + 2 * mS * (float)Math.Pow(u, 2) - mS * u;
        }

        private float CAR1(float u)
        {
            return (2 - mS) * (float)Math.Pow(u, 3) + (mS - 3) * (float)Math.Pow(u, 2) + 1;
        }

        private float CAR2(float u)
        {
            return (mS - 2) * (float)Math.Pow(u, 3) + (3 - 2 * mS) * (float)Math.Pow(u, 2) + mS * u;
        }

        private float CAR3(float u)
        {
            return mS * (float)Math.Pow(u, 3) - mS * (float)Math.Pow(u, 2);
        }
    }
}
