/*
 * Interpolates a 2D path through key points, each tied to a parameter value in percent. With more
 * than two points and a nonzero t it uses a cardinal cubic with tension term mS = (1 - t) / 2 and
 * pads the point list with mirrored end points. Otherwise it blends linearly between neighboring
 * points. GetPointAt finds the key range that holds u, rescales u to 0..1 inside it and weights
 * the surrounding points.
 */
using System;
using System.Collections.Generic;

namespace RXEngine
{
    public class RXSpline2
    {
        List<RXVector2> mPoints;
        float mS;
        List<float> mPercent;
        bool mLinear;

        public RXSpline2(List<RXVector2> splinePoints, List<float> percent, float t)
        {
            if(splinePoints.Count > 2 && t != 0)
            {
                mPoints = new List<RXVector2>(splinePoints);
                // Each mirrored end point lies one step beyond the outer point, for example 2·p0 −
                // p1, so the outer segments have a neighbor on each side.
                RXVector2 first = mPoints[0] + (mPoints[0] - mPoints[1]);
                RXVector2 last = mPoints[mPoints.Count-1] + (mPoints[mPoints.Count-1] - mPoints[mPoints.Count-2]);
                // The copy gains two points, so original point k becomes index k+1.
                mPoints.Add(last);
                mPoints.Insert(0, first);
                // For example, t = 0.5 gives mS = 0.25.
                mS = (1 - t) / 2;
                mPercent = percent;

                float prev = 0;
                foreach (float current in percent)
                {
                    // Keys are expected to rise and stay at most 1. At the first key that breaks
                    // this the constructor simply returns, keeping the fields already assigned.
                    if (current < prev || current > 1)
                        return;

                    prev = current;
                }
            }
            else
            {
                mLinear = true;
                // The linear case keeps a reference to the caller's list instead of copying it.
                mPoints = splinePoints;
                mPercent = percent;
                float prev = 0;
                foreach (float current in percent)
                {
                    if (current < prev || current > 1)
                        return;

                    prev = current;
                }
            }
        }

        /// <summary>
        /// u should lie between the first and last key; above the last the scan runs past the list.
        /// </summary>
        public RXVector2 GetPointAt(float u)
        {
            if(!mLinear){
                int i = 0;
                while (mPercent[i] < u) i++;
                if (i > 0) i--;
                float scaledU = (u - mPercent[i]) / (mPercent[i + 1] - mPercent[i]);

                // Padded indices i to i+3 are original points i-1 to i+2. At scaledU 0 the weights
                // are 0,1,0,0, which gives original point i; at 1 they give original point i+1.
                // The four weights always sum to 1.
                return (mPoints[i] * CAR0(scaledU) + mPoints[i + 1] * CAR1(scaledU) + mPoints[i + 2] * CAR2(scaledU) + mPoints[i + 3] * CAR3(scaledU));
            }
            else
            {
                int i = 0;
                while (mPercent[i] < u) i++;
                if (i > 0) i--;
                u = (u - mPercent[i]) / (mPercent[i + 1] - mPercent[i]);
                // Plain linear blend from point i at u = 0 to point i+1 at u = 1.
                return (u * mPoints[i + 1] + (1 - u) * mPoints[i]);
            
            }
        }

        /// <summary>
        /// Cardinal basis weight for the point before the segment; with the next three functions it
        /// forms cubics in u scaled by mS.
        /// </summary>
        float CAR0(float u)
        {
            return -mS * (float)Math.Pow(u, 3) + 2 * mS * (float)Math.Pow(u, 2) - mS * u;
        }

        float CAR1(float u)
        {
            return (2 - mS) * (float)Math.Pow(u, 3) + (mS - 3) * (float)Math.Pow(u, 2) + 1;
        }

        float CAR2(float u)
        {
            return (mS - 2) * (float)Math.Pow(u, 3) + (3 - 2 * mS) * (float)Math.Pow(u, 2) + mS * u;
        }

        float CAR3(float u)
        {
            return mS * (float)Math.Pow(u, 3) - mS * (float)Math.Pow(u, 2);
        }


    }
}
