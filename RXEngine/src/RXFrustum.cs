using System;

namespace RXEngine
{
	public class RXFrustum
	{    	    

        // Distance to camera origin
        public float mNear;
        public float mFar;        
               
        public RXPlane[] Planes { get { return mPlanes; } }
        
        /// <summary>
        /// Plane order is fixed: left, right, bottom, top, near, far.
        /// </summary>
        RXPlane[] mPlanes = new RXPlane[6];

        public RXFrustum(float NearPlane, float FarPlane)
        {            
            mNear = NearPlane;
            mFar = FarPlane;            
        }

        /// <summary>
        /// Construct the frustum from a viewing matrix [view*projection], normally.
        /// </summary>
        public void Update(RXMatrix View)
        {
            // Left plane            
            mPlanes[0] = new RXPlane(View.M14 + View.M11,
                                     View.M24 + View.M21,
                                     View.M34 + View.M31,                                     
                                     View.M44 + View.M41 );
            mPlanes[0].Normalize();

            // Right Plane
            mPlanes[1] = new RXPlane(View.M14 - View.M11,
                                     View.M24 - View.M21,
                                     View.M34 - View.M31, 
                                     View.M44 - View.M41);
            mPlanes[1].Normalize();

            // Bottom Plane
            mPlanes[2] = new RXPlane(View.M14 + View.M12,
                                     View.M24 + View.M22,
                                     View.M34 + View.M32,
                                     View.M44 + View.M42);
            mPlanes[2].Normalize();

            // Top                                     
            mPlanes[3] = new RXPlane(View.M14 - View.M12,
                                     View.M24 - View.M22,
                                     View.M34 - View.M32,
                                     View.M44 - View.M42);
            mPlanes[3].Normalize();

            // Near
            mPlanes[4] = new RXPlane(View.M13, View.M23, View.M33, View.M43);
            mPlanes[4].Normalize();

            // Far            
            mPlanes[5] = new RXPlane(View.M14 - View.M13,
                                     View.M24 - View.M23,
                                     View.M34 - View.M33,
                                     View.M44 - View.M43);
            mPlanes[5].Normalize();
        }

        /// <summary>
        /// Never returns Intersect; a sphere crossing a plane counts as Inside, and a sphere
        /// outside only near a corner is also kept.
        /// </summary>
        public RXIntersection ContainsSphere(RXBoundingSphere sphere)
        {         
            for (int i = 0; i < 6; i++)
            {         	        
                RXVector3 planeNormal = mPlanes[i].Normal;
                float centerDistance = RXVector3.Dot(planeNormal, sphere.Center) + mPlanes[i].Distance;
                                
                // Only valid because the planes are normalised, so centerDistance is a true
                // distance that can be compared with the radius.
                if (centerDistance < -sphere.Radius)
                {
                    // Outside
                    return RXIntersection.Outside;
                    
                }
            }
            
            return RXIntersection.Inside;                        
        }       

        public RXIntersection ContainsAABox(RXAABoundingBox box)
    	{
            RXVector3[] corners = box.Corners;

            
		    int iTotalIn = 0;

		    // test all 8 corners against the 6 sides
		    // if all points are behind 1 specified plane, the box
		    // is not in the view frustum
		    for(int iPlane = 0; iPlane < 6; ++iPlane)
		    {
			    int iInCount = 8;
			    // Becomes 0 if any corner lies behind this plane; summed over planes, it reaches 6
			    // only when every corner is inside every plane.
			    int iPtIn = 1;

                for (int iCorner = 0; iCorner < 8; ++iCorner)
                {                    
				    // test a point against the planes
				    if(mPlanes[iPlane].IsPointBehindPlane(corners[iCorner]))
				    {
					    iPtIn = 0;
					    --iInCount;
				    }
                }

			    // were all the points outside of one plane?
			    if(iInCount == 0)
			    {
				    return RXIntersection.Outside;
			    }

			    // check if they were all on the right side of the plane
			    iTotalIn += iPtIn;
		    }

		    // so if iTotalIn is 6, then all are inside the view
		    if(iTotalIn == 6)
			    return RXIntersection.Inside;


		    // we must be partly in then otherwise
		    return RXIntersection.Intersect;
    	}
        		
	}
}
