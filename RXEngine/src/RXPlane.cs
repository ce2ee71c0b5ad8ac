/*
 * Holds a plane as the coefficients of ax+by+cz+d=0 and tests points against it by the sign of
 * that expression.
 */
using System;

namespace RXEngine
{
    public class RXPlane
    {        
        public float mA;
        public float mB;
        public float mC;
        public float mD;
		
		public RXPlane(float A, float B, float C, float D)
		{
            mA = A;
            mB = B;
            mC = C;
            mD = D;
		}

        // Normal vector calculated from ax+by+cz+d=0
        public RXVector3 Normal
        {
            get
            {
                return new RXVector3(mA, mB, mC);
            }  
        }

        // returns the distance of the Plane's position along the vector Normal
        public float Distance
        {
            get
            {
                return mD;
            }
            
        }

        public bool IsPointBehindPlane(RXVector3 point)
        {
            RXVector3 pos = Normal;            
            // A negative result counts as behind. A point exactly on the plane gives 0 and does
            // not count as behind.
            float res = RXVector3.Dot(pos, point) + mD;
            if( res < 0)
                return true;
            return false;
        }

        /// Normalises the plane's normal and the plane's distance accordingly.
        public void Normalize()
        {
            // After scaling, Dot(Normal, p)+mD is the signed distance. For example, (0,0,2,4) has
            // length 2 and becomes (0,0,1,2). A zero-length normal sets all four coefficients to
            // 0, so every point then gives 0 and none is behind.
            float fLength = (float)Math.Sqrt((mA * mA) + (mB * mB) + (mC * mC));

		    if (fLength > 0.0f)
            {
                fLength = 1.0f / fLength;
            }
            else
            {
                fLength = 0.0f;
            }

            
            mA *= fLength;
            mB *= fLength;
            mC *= fLength;
            mD *= fLength;									
        }
    }
}
