/*
 * Keeps an axis-aligned box as half-sizes around a point and answers containment queries against
 * other boxes and spheres. GeomExtend holds the untransformed half-sizes. Extend holds the
 * half-sizes the tests use, which Transform rebuilds from the GeomExtend corners. Center places
 * the box for the tests, while Offset records the midpoint of the points given to FromPoints or
 * Add. Neither the (extend, offset) constructor nor FromPoints sets Center, so it stays zero until
 * a caller assigns it.
 */
using System;
using System.Collections.Generic;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;


namespace RXEngine
{
    /// <summary>
    ///     Axis Aligned Bounding Boxes (AABB)
    /// </summary>
    public class RXAABoundingBox
    {
        /// <summary>
        /// Half-sizes read by Corners, ContainsAABox and ContainsBSphere; Transform and Add
        /// overwrite them.
        /// </summary>
        private RXVector3 mExtend;
        /// <summary>
        /// The test position. It starts at zero unless the copy constructor or the setter gives it
        /// a value.
        /// </summary>
        private RXVector3 mCenter;
        /// <summary>
        /// Untransformed half-sizes, centred on the origin. Transform reads them but never writes
        /// them, so repeated Transform calls do not compound.
        /// </summary>
        private RXVector3 mGeomExtend;
        /// <summary>
        /// Midpoint of the point set. The Contains tests do not read it, but Add does.
        /// </summary>
        private RXVector3 mOffset;

        public RXVector3 Extend
        {
            get { return mExtend; }
            set { mExtend = value; }
        }

        public RXVector3 Offset
        {
            get { return mOffset; }
            set { mOffset = value; }
        }

        public RXVector3 Center
        {
            get { return mCenter; }
            set { mCenter = value; }
        }

        public RXVector3 GeomExtend
        {
            get { return mGeomExtend; }
            set { mGeomExtend = value; }
        }

        /// <summary>
        /// Builds a new array on each call. In index i, bit 2 set means -X, bit 1 means -Y and bit
        /// 0 means -Z; for example, index 5 is (Center.X-Extend.X, Center.Y+Extend.Y,
        /// Center.Z-Extend.Z). Offset is not included.
        /// </summary>
        public RXVector3[] Corners
        {
            get
            {
                RXVector3[] corners = new RXVector3[8];
                corners[0] = new RXVector3 (mCenter.X + mExtend.X, mCenter.Y + mExtend.Y, mCenter.Z + mExtend.Z);
                corners[1] = new RXVector3 (mCenter.X + mExtend.X, mCenter.Y + mExtend.Y, mCenter.Z - mExtend.Z);
                corners[2] = new RXVector3 (mCenter.X + mExtend.X, mCenter.Y - mExtend.Y, mCenter.Z + mExtend.Z);
                corners[3] = new RXVector3 (mCenter.X + mExtend.X, mCenter.Y - mExtend.Y, mCenter.Z - mExtend.Z);
                corners[4] = new RXVector3 (mCenter.X - mExtend.X, mCenter.Y + mExtend.Y, mCenter.Z + mExtend.Z);
                corners[5] = new RXVector3 (mCenter.X - mExtend.X, mCenter.Y + mExtend.Y, mCenter.Z - mExtend.Z);
                corners[6] = new RXVector3 (mCenter.X - mExtend.X, mCenter.Y - mExtend.Y, mCenter.Z + mExtend.Z);
                corners[7] = new RXVector3 (mCenter.X - mExtend.X, mCenter.Y - mExtend.Y, mCenter.Z - mExtend.Z);
                return corners;
            }
        }

        /// <summary>
        /// Uses the same corner order as Corners, but around the origin with GeomExtend and no
        /// Center or Offset.
        /// </summary>
        public RXVector3[] GeomCorners
        {
            get
            {
                RXVector3[] corners = new RXVector3[8];
                corners[0] = new RXVector3(mGeomExtend.X, mGeomExtend.Y, mGeomExtend.Z);
                corners[1] = new RXVector3 (mGeomExtend.X, mGeomExtend.Y, -mGeomExtend.Z);
                corners[2] = new RXVector3 (mGeomExtend.X, -mGeomExtend.Y, mGeomExtend.Z);
                corners[3] = new RXVector3 (mGeomExtend.X, -mGeomExtend.Y, -mGeomExtend.Z);
                corners[4] = new RXVector3 (-mGeomExtend.X, mGeomExtend.Y, mGeomExtend.Z);
                corners[5] = new RXVector3 (-mGeomExtend.X, mGeomExtend.Y, -mGeomExtend.Z);
                corners[6] = new RXVector3 (-mGeomExtend.X, -mGeomExtend.Y, mGeomExtend.Z);
                corners[7] = new RXVector3 (-mGeomExtend.X, -mGeomExtend.Y, -mGeomExtend.Z);
                return corners;
            }
        }

        /// <summary>
        /// Extend and GeomExtend start out equal, and Center is left at zero.
        /// </summary>
        public RXAABoundingBox(RXVector3 extend, RXVector3 offset)
        {
            mGeomExtend = extend;
            mExtend = extend;
            mOffset = offset;
        }

        /// <summary>
        /// RXVector3 is a struct, so each field is copied by value and the two boxes share no
        /// state.
        /// </summary>
        public RXAABoundingBox(RXAABoundingBox box)
        {
            mGeomExtend = box.GeomExtend;
            mExtend = box.Extend;
            mCenter = box.Center;
            mOffset = box.Offset;
        }

        /// <summary>
        /// Each axis of Extend becomes the largest absolute coordinate among the eight transformed
        /// GeomCorners. The vector-times-matrix operator also adds the translation row. Example:
        /// GeomExtend (1,2,3) with a matrix that swaps X and Y (M12=1, M21=1, M33=1, no
        /// translation) gives Extend (2,1,3).
        /// </summary>
        public void Transform(RXMatrix transform)
        {
            // transform the geometric corners first
            // this guarantees that the AABB will be recalculated correctly
            RXVector3[] xCorners = new RXVector3[8];
            // Starts at zero so that AbsMax keeps only magnitudes.
            RXVector3 _maxSize = new RXVector3(0, 0, 0);
            RXVector3[] cg = this.GeomCorners;
            for (int i = 0; i < 8; i++)
            {
                xCorners[i] = cg[i] * transform;
                _maxSize = RXVector3.AbsMax(_maxSize, xCorners[i]);
            }
            // Only Extend changes; Center, Offset and GeomExtend stay as they were.
            this.Extend = _maxSize;
        }

        /// <summary>
        /// This boxes test wheather another box is inside us or not.
        /// </summary>
        /// <param name="box">The box to be tested</param>
        /// <returns>The position of the box</returns>
        public RXIntersection ContainsAABox(RXAABoundingBox box)
        {
            // Each axis scores as within (the other box fits inside), overlapping (the gap is
            // below the summed half-sizes) or separated. Inside needs three within scores, and
            // Intersect needs every axis within or overlapping. The comparisons are strict, so
            // faces that just touch (gap equal to the sum) count as separated. Example: Extend.X
            // 10, other Extend.X 2, centres 9 apart gives 11 not below 10 but 9 below 12, so X
            // counts as overlapping.
            int inside = 0,
                intersect = 0;

            // Uses Center only, not Offset. Math.Abs below drops the sign on each axis.
            RXVector3 _centerDist = mCenter - box.Center;
            
            // check x-axis
            if (System.Math.Abs(_centerDist.X) + box.Extend.X < mExtend.X)
                inside++;
            else if (System.Math.Abs(_centerDist.X) < (mExtend.X + box.Extend.X))
                intersect++;
            
            // check y-axis
            if ((System.Math.Abs(_centerDist.Y) + box.Extend.Y) < mExtend.Y)
                inside++;
            else if (System.Math.Abs(_centerDist.Y) < (mExtend.Y + box.Extend.Y))
                intersect++;

            // check z-axis
            if ((System.Math.Abs(_centerDist.Z) + box.Extend.Z) < mExtend.Z)
                inside++;
            else if (System.Math.Abs(_centerDist.Z) < mExtend.Z + box.Extend.Z)
                intersect++;

            // return results
            if (inside == 3)
                return RXIntersection.Inside;
            else if ((intersect + inside) == 3)
                return RXIntersection.Intersect;
            else
                return RXIntersection.Outside;
        }

        /// <summary>
        /// Same per-axis rule as ContainsAABox, with the sphere taken as a cube of half-size
        /// radius. Example: centres 3 apart on X, Extend.X 10 and radius 5 gives 3+5 &lt; 10, so
        /// that axis counts as within.
        /// </summary>
        public RXIntersection ContainsBSphere(RXVector3 pos, float radius)
        {
            int inside = 0,
                intersect = 0;

            // Measured from Center only, without Offset, as in ContainsAABox.
            RXVector3 _centerDist = mCenter - pos;
            // check x-axis
            if (System.Math.Abs(_centerDist.X) + radius < mExtend.X)
                inside++;
            else if (System.Math.Abs(_centerDist.X) < mExtend.X + radius)
                intersect++;


            // check y-axis
            if (System.Math.Abs(_centerDist.Y) + radius < mExtend.Y)
                inside++;
            else if (System.Math.Abs(_centerDist.Y) < mExtend.Y + radius)
                intersect++;

            // check z-axis
            if (System.Math.Abs(_centerDist.Z) + radius < mExtend.Z)
                inside++;
            else if (System.Math.Abs(_centerDist.Z) < mExtend.Z + radius)
                intersect++;

            // return results
            if (inside == 3)
                return RXIntersection.Inside;
            else if ((intersect + inside) == 3)
                return RXIntersection.Intersect;
            else
                return RXIntersection.Outside;
        }

        // Adds points to box, and recalculates mGeomExtend, mExtend and mOffset, requires mOffset and mGeomExtend to exist!
        public void Add(List<RXVector3> points, RXMatrix geoOffset)
        {
            // Bounds start from the current box, so the added points can only widen it. Passing
            // MaxSizeBox makes max start at float.MinValue and min at float.MaxValue, so the first
            // point sets both.
            RXVector3 max = new RXVector3(Center + Offset + GeomExtend);
            RXVector3 min = new RXVector3(Center + Offset - GeomExtend);

            RXVector3 offPoint;

            // Add points on mesh
            foreach (RXVector3 point in points)
            {
                // Each point passes through geoOffset, including its translation row, before the
                // comparisons.
                offPoint = point * geoOffset;
                if (offPoint.X > max.X)
                    max.X = offPoint.X;
                if (offPoint.Y > max.Y)
                    max.Y = offPoint.Y;
                if (offPoint.Z > max.Z)
                    max.Z = offPoint.Z;
                if (offPoint.X < min.X)
                    min.X = offPoint.X;
                if (offPoint.Y < min.Y)
                    min.Y = offPoint.Y;
                if (offPoint.Z < min.Z)
                    min.Z = offPoint.Z;
            }
            // Both half-size fields are set to half the span, which replaces any Extend from an
            // earlier Transform. Example: GeomExtend (1,1,1) with Center and Offset zero, after
            // adding (3,0,0) with identity, gives max (3,1,1), min (-1,-1,-1) and half-sizes
            // (2,1,1).
            mGeomExtend = (max - min) * .5f;
            mExtend = (max - min) * .5f;
            // Max minus the half-span is the midpoint, which is stored in Offset while Center is
            // unchanged. In the example above, Offset becomes (1,0,0).
            mOffset = max - mExtend;
        }

        /// <summary>
        /// Array overload with the same steps and results as the list version above.
        /// </summary>
        public void Add(RXVector3[] points, RXMatrix geoOffset)
        {
            RXVector3 max = new RXVector3(Center + Offset + GeomExtend);
            RXVector3 min = new RXVector3(Center + Offset - GeomExtend);

            RXVector3 offPoint;

            // Add points on mesh
            foreach (RXVector3 point in points)
            {
                offPoint = point * geoOffset;
                if (offPoint.X > max.X)
                    max.X = offPoint.X;
                if (offPoint.Y > max.Y)
                    max.Y = offPoint.Y;
                if (offPoint.Z > max.Z)
                    max.Z = offPoint.Z;
                if (offPoint.X < min.X)
                    min.X = offPoint.X;
                if (offPoint.Y < min.Y)
                    min.Y = offPoint.Y;
                if (offPoint.Z < min.Z)
                    min.Z = offPoint.Z;
            }

            mGeomExtend = (max - min) * .5f;
            mExtend = (max - min) * .5f;
            mOffset = max - mExtend;
        }

        public static RXAABoundingBox FromPoints(List<RXVector3> points)
        {
            // The sentinels make the first point set both bounds. With no points the sentinels
            // remain, max - min overflows, Extend becomes negative infinity and Offset positive
            // infinity.
            RXVector3 max = new RXVector3(float.MinValue,float.MinValue,float.MinValue);
            RXVector3 min = new RXVector3(float.MaxValue, float.MaxValue, float.MaxValue);

            // Add points on mesh
            foreach (RXVector3 point in points)
            {
                if (point.X > max.X)
                    max.X = point.X;
                if (point.Y > max.Y)
                    max.Y = point.Y;
                if (point.Z > max.Z)
                    max.Z = point.Z;
                if (point.X < min.X)
                    min.X = point.X;
                if (point.Y < min.Y)
                    min.Y = point.Y;
                if (point.Z < min.Z)
                    min.Z = point.Z;
            }

            // Example: points (0,0,0) and (4,2,-2) give max (4,2,0), min (0,0,-2), extend (2,1,1)
            // and offset (2,1,-1); Center of the new box stays zero.
            RXVector3 extend = (max - min) * .5f;
            RXVector3 offset = max - extend;
            return new RXAABoundingBox(extend, offset);
        }

        /// <summary>
        /// Array overload with the same steps and results as the list version above.
        /// </summary>
        public static RXAABoundingBox FromPoints(RXVector3[] points)
        {
            RXVector3 max = new RXVector3(float.MinValue, float.MinValue, float.MinValue);
            RXVector3 min = new RXVector3(float.MaxValue, float.MaxValue, float.MaxValue);

            // Add points on mesh
            foreach (RXVector3 point in points)
            {
                if (point.X > max.X)
                    max.X = point.X;
                if (point.Y > max.Y)
                    max.Y = point.Y;
                if (point.Z > max.Z)
                    max.Z = point.Z;
                if (point.X < min.X)
                    min.X = point.X;
                if (point.Y < min.Y)
                    min.Y = point.Y;
                if (point.Z < min.Z)
                    min.Z = point.Z;
            }

            RXVector3 extend = (max - min) * .5f;
            RXVector3 offset = max - extend;
            return new RXAABoundingBox(extend, offset);
        }

        public static RXAABoundingBox MaxSizeBox()
        {
            // Every half-size is float.MinValue, the most negative float, and offset is zero,
            // which makes this box an empty starting point for Add.
            return new RXAABoundingBox(new RXVector3(float.MinValue, float.MinValue, float.MinValue),new RXVector3(0,0,0));
        }
    }
}
