/*
 * Builds and grows bounding spheres from vertex sets in two steps. It first takes the axis-aligned
 * min/max box of the vertices, then uses the sphere that circumscribes that box: the box midpoint
 * becomes Offset and the length of half the box diagonal becomes Radius. FromPoints starts from
 * empty extremes. Add starts from the box already spanned by Center+Offset±Radius and widens it
 * with vertices transformed by a matrix. Apart from Add, Center is the one member that can be
 * changed after construction.
 */
using System.Collections.Generic;

namespace RXEngine
{
    public class RXBoundingSphere
    {
        private float mRadius;
        /// <summary>
        /// The owner sets this position from outside; Add folds it, with Offset, into its starting
        /// box.
        /// </summary>
        private RXVector3 mCenter;
        private RXVector3 mOffset;

        public float Radius
        {
            get { return mRadius; }
        }
        public RXVector3 Center
        {
            get { return mCenter; }
            set { mCenter = value; }
        }
        public RXVector3 Offset
        {
            get { return mOffset; }
        }

        public RXBoundingSphere(float radius, RXVector3 offset)
        {
            mRadius = radius;
            mOffset = offset;
            mCenter = new RXVector3(0, 0, 0);
        }
        
        /// <summary>
        /// Copies each value of another sphere into a new instance, so assigning Center on one
        /// object later does not change the other object's field.
        /// </summary>
        public RXBoundingSphere(RXBoundingSphere sphere)
        {
            mRadius = sphere.Radius;
            mOffset = sphere.Offset;
            mCenter = sphere.Center;
        }

        public void Add(List<RXVector3> points, RXMatrix geoOffset)
        {
            // The starting box spans the current sphere, so the result encloses both the old
            // sphere's box and the new vertices. The resulting Offset includes Center because both
            // corners do.
            RXVector3 maxPos = Center + Offset + Radius;
            RXVector3 minPos = Center + Offset - Radius;
            RXVector3 currentVertex;
            foreach (RXVector3 vertex in points)
            {
                // Each vertex is transformed by geoOffset before it is compared, so the box is
                // measured where the matrix places the points.
                currentVertex = vertex * geoOffset;
                if (currentVertex.X > maxPos.X)
                    maxPos.X = currentVertex.X;
                if (currentVertex.Y > maxPos.Y)
                    maxPos.Y = currentVertex.Y;
                if (currentVertex.Z > maxPos.Z)
                    maxPos.Z = currentVertex.Z;
                if (currentVertex.X < minPos.X)
                    minPos.X = currentVertex.X;
                if (currentVertex.Y < minPos.Y)
                    minPos.Y = currentVertex.Y;
                if (currentVertex.Z < minPos.Z)
                    minPos.Z = currentVertex.Z;
            }

            {
                // Half the box diagonal is the distance from the box middle to any corner, so the
                // sphere reaches all eight corners and therefore every vertex.
                RXVector3 diagonal = (maxPos - minPos) * 0.5f;
                {
                    RXVector3 offset = maxPos - diagonal;
                    mRadius = diagonal.Length;
                    mOffset = offset;
                }
            }
        }

        /// <summary>
        /// Same computation as the list overload, for an array.
        /// </summary>
        public void Add(RXVector3[] points, RXMatrix geoOffset)
        {
            RXVector3 maxPos = Center + Offset + Radius;
            RXVector3 minPos = Center + Offset - Radius;
            RXVector3 currentVertex;
            foreach (RXVector3 vertex in points)
            {
                currentVertex = vertex * geoOffset;
                if (currentVertex.X > maxPos.X)
                    maxPos.X = currentVertex.X;
                if (currentVertex.Y > maxPos.Y)
                    maxPos.Y = currentVertex.Y;
                if (currentVertex.Z > maxPos.Z)
                    maxPos.Z = currentVertex.Z;
                if (currentVertex.X < minPos.X)
                    minPos.X = currentVertex.X;
                if (currentVertex.Y < minPos.Y)
                    minPos.Y = currentVertex.Y;
                if (currentVertex.Z < minPos.Z)
                    minPos.Z = currentVertex.Z;
            }

            {
                RXVector3 diagonal = (maxPos - minPos) * 0.5f;
                {
                    RXVector3 offset = maxPos - diagonal;
                    mRadius = diagonal.Length;
                    mOffset = offset;
                }
            }
        }

        public static RXBoundingSphere FromPoints(List<RXVector3> points)
        {
            // Starting at the float extremes lets the first vertex set both corners. An empty
            // input leaves the corners at these values.
            RXVector3 maxPos = new RXVector3(float.MinValue, float.MinValue, float.MinValue);
            RXVector3 minPos = new RXVector3(float.MaxValue, float.MaxValue, float.MaxValue);

            foreach (RXVector3 vertex in points)
            {
                if (vertex.X > maxPos.X)
                    maxPos.X = vertex.X;
                if (vertex.Y > maxPos.Y)
                    maxPos.Y = vertex.Y;
                if (vertex.Z > maxPos.Z)
                    maxPos.Z = vertex.Z;
                if (vertex.X < minPos.X)
                    minPos.X = vertex.X;
                if (vertex.Y < minPos.Y)
                    minPos.Y = vertex.Y;
                if (vertex.Z < minPos.Z)
                    minPos.Z = vertex.Z;
            }

            {
                // Example: points (0,0,0) and (2,2,0) give corners (2,2,0) and (0,0,0), a half
                // diagonal of (1,1,0), an offset of (1,1,0) and a radius of about 1.414.
                RXVector3 diagonal = (maxPos - minPos) * 0.5f;
                {
                    RXVector3 offset = maxPos - diagonal;
                    float radius = diagonal.Length;
                    return new RXBoundingSphere(radius, offset);
                }
            }

        }

        /// <summary>
        /// Array form of the list overload above, with the same results.
        /// </summary>
        public static RXBoundingSphere FromPoints(RXVector3[] points)
        {
            RXVector3 maxPos = new RXVector3(float.MinValue, float.MinValue, float.MinValue);
            RXVector3 minPos = new RXVector3(float.MaxValue, float.MaxValue, float.MaxValue);

            foreach (RXVector3 vertex in points)
            {
                if (vertex.X > maxPos.X)
                    maxPos.X = vertex.X;
                if (vertex.Y > maxPos.Y)
                    maxPos.Y = vertex.Y;
                if (vertex.Z > maxPos.Z)
                    maxPos.Z = vertex.Z;
                if (vertex.X < minPos.X)
                    minPos.X = vertex.X;
                if (vertex.Y < minPos.Y)
                    minPos.Y = vertex.Y;
                if (vertex.Z < minPos.Z)
                    minPos.Z = vertex.Z;
            }

            {
                RXVector3 diagonal = (maxPos - minPos) * 0.5f;
                {
                    RXVector3 offset = maxPos - diagonal;
                    float radius = diagonal.Length;
                    return new RXBoundingSphere(radius, offset);
                }
            }

        }

        public static RXBoundingSphere MaxSphere()
        {
            return new RXBoundingSphere(float.MinValue, new RXVector3(0, 0, 0));
        }
    }
}
