/*
 * A line given by two points, tested against bounding spheres and axis-aligned boxes. Both box
 * methods find where the segment crosses each face plane with GetIntersection and keep that point
 * only if InBox places it within the face.
 */
using System;
namespace RXEngine
{
	public struct RXLine
	{
		public RXLine(RXVector3 pos1,RXVector3 pos2)
		{
			mPos1 = pos1;
			mPos2 = pos2;
		}
		private RXVector3 mPos1;
		public RXVector3 Pos1
		{
			get
			{
				return mPos1;
			}
			set
			{
				mPos1 = value;
			}
		}
		private RXVector3 mPos2;
		public RXVector3 Pos2
		{
			get
			{
				return mPos2;
			}
			set
			{
				mPos2 = value;
			}
		}
		/// <summary>
		/// Builds the normalized direction from Pos1 to Pos2 and the offset of Pos1 from the sphere
		/// centre. It reports Intersect when (dir*diff)^2 minus (diff*diff - Radius^2) is zero or
		/// more.
		/// </summary>
		public RXIntersection Intersect(RXBoundingSphere sphere)
		{
			RXVector3 dir = Pos2 - Pos1;
			dir.Normalize();
			RXVector3 diff = Pos1 - sphere.Center;
			float Diff = diff*diff;
			float RadiusSq = (float) Math.Pow(sphere.Radius,2);
			float DdotDiff = (float) Math.Pow(dir*diff,2);
			float Test = Diff-RadiusSq;
			DdotDiff-=Test;
			if(DdotDiff>=0)
				return RXIntersection.Intersect;
			return RXIntersection.Outside;
		}
		public RXIntersection Intersect(RXAABoundingBox box)
		{


			RXVector3 Hit = new RXVector3();
			RXVector3 b1 = box.Center - box.Extend; //Castmin
			RXVector3 b2 = box.Center + box.Extend;	//Castmax


			// If both endpoints lie past the same side of one slab, the segment cannot reach the
			// box.
			if ((Pos2.X < b1.X) && (Pos1.X < b1.X)) return RXIntersection.Outside;
			if ((Pos2.X > b2.X) && (Pos1.X > b2.X)) return RXIntersection.Outside;
			if ((Pos2.Y < b1.Y) && (Pos1.Y < b1.Y)) return RXIntersection.Outside;
			if ((Pos2.Y > b2.Y) && (Pos1.Y > b2.Y)) return RXIntersection.Outside;
			if ((Pos2.Z < b1.Z) && (Pos1.Z < b1.Z)) return RXIntersection.Outside;
			if ((Pos2.Z > b2.Z) && (Pos1.Z > b2.Z)) return RXIntersection.Outside;
			// An endpoint strictly inside the box counts as a hit without any face test.
			if (Pos1.X > b1.X && Pos1.X < b2.X &&
				Pos1.Y > b1.Y && Pos1.Y < b2.Y &&
				Pos1.Z > b1.Z && Pos1.Z < b2.Z)
			{Hit = Pos1;return RXIntersection.Intersect;}
			// Faces are tried in the order min X, Y, Z, then max X, Y, Z. Each attempt overwrites
			// Hit, and || stops at the first crossing that lies inside its face.
			if ((GetIntersection( Pos1.X-b1.X, Pos2.X-b1.X, Pos1, Pos2, ref Hit) && InBox( Hit, b1, b2, 1 ))
				|| (GetIntersection( Pos1.Y-b1.Y, Pos2.Y-b1.Y, Pos1, Pos2, ref Hit) && InBox( Hit, b1, b2, 2 ))
				|| (GetIntersection( Pos1.Z-b1.Z, Pos2.Z-b1.Z, Pos1, Pos2, ref Hit) && InBox( Hit, b1, b2, 3 ))
				|| (GetIntersection( Pos1.X-b2.X, Pos2.X-b2.X, Pos1, Pos2, ref Hit) && InBox( Hit, b1, b2, 1 ))
				|| (GetIntersection( Pos1.Y-b2.Y, Pos2.Y-b2.Y, Pos1, Pos2, ref Hit) && InBox( Hit, b1, b2, 2 ))
				|| (GetIntersection( Pos1.Z-b2.Z, Pos2.Z-b2.Z, Pos1, Pos2, ref Hit) && InBox( Hit, b1, b2, 3 ))) 
			{
				return RXIntersection.Intersect;
			}
			return RXIntersection.Outside;
		}
		/// <summary>
		/// Returns the crossing on the first face found in that order, which need not be nearest to
		/// Pos1. It returns (0,0,0) when no face is crossed, for example when both ends are inside.
		/// </summary>
		public RXVector3 IntersectPos(RXAABoundingBox box)
		{


			RXVector3 Hit = new RXVector3();
			RXVector3 b1 = box.Center - box.Extend; //Castmin
			RXVector3 b2 = box.Center + box.Extend;	//Castmax


			if ((GetIntersection( Pos1.X-b1.X, Pos2.X-b1.X, Pos1, Pos2, ref Hit) && InBox( Hit, b1, b2, 1 ))
				|| (GetIntersection( Pos1.Y-b1.Y, Pos2.Y-b1.Y, Pos1, Pos2, ref Hit) && InBox( Hit, b1, b2, 2 ))
				|| (GetIntersection( Pos1.Z-b1.Z, Pos2.Z-b1.Z, Pos1, Pos2, ref Hit) && InBox( Hit, b1, b2, 3 ))
				|| (GetIntersection( Pos1.X-b2.X, Pos2.X-b2.X, Pos1, Pos2, ref Hit) && InBox( Hit, b1, b2, 1 ))
				|| (GetIntersection( Pos1.Y-b2.Y, Pos2.Y-b2.Y, Pos1, Pos2, ref Hit) && InBox( Hit, b1, b2, 2 ))
				|| (GetIntersection( Pos1.Z-b2.Z, Pos2.Z-b2.Z, Pos1, Pos2, ref Hit) && InBox( Hit, b1, b2, 3 ))) 
			{
				return Hit;
			}
			return new RXVector3(0,0,0);
		}
		/// <summary>
		/// The two values are signed distances of the endpoints from a face plane, and a product of
		/// zero or more means no strict crossing. For example, -2 and 6 give 2/8 = 0.25, a quarter
		/// of the way from P1.
		/// </summary>
		private bool GetIntersection( float fDst1, float fDst2, RXVector3 P1, RXVector3 P2, ref RXVector3 Hit) 
		{
			if ((fDst1 * fDst2) >= 0.0f) return false;
			if (fDst1 == fDst2) return false;
			Hit = P1 + (P2-P1) * (-fDst1/(fDst2-fDst1));
			return true;
		}
		/// <summary>
		/// Axis 1, 2 and 3 mean the X, Y and Z faces. The hit must lie strictly between the bounds
		/// on the other two axes.
		/// </summary>
		private bool InBox( RXVector3 Hit, RXVector3 B1, RXVector3 B2, int Axis )
		{
			if ( Axis==1 && Hit.Z > B1.Z && Hit.Z < B2.Z && Hit.Y > B1.Y && Hit.Y < B2.Y) return true;
			if ( Axis==2 && Hit.Z > B1.Z && Hit.Z < B2.Z && Hit.X > B1.X && Hit.X < B2.X) return true;
			if ( Axis==3 && Hit.X > B1.X && Hit.X < B2.X && Hit.Y > B1.Y && Hit.Y < B2.Y) return true;
			return false;
		}
	}
}
