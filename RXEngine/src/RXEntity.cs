/*
 * Base for placed objects: it stores position, orientation and bounding volumes, and derives world
 * matrices on each read. Setting Position or Orientation sets mUpdateNeeded, which Update clears;
 * subclasses extend Update.
 */
namespace RXEngine
{
    public abstract class RXEntity
    {
        protected RXAABoundingBox mBBox;
        protected RXBoundingSphere mBShere;
        protected RXVector3 mPosition;
        protected RXMatrix mOrientation;
        protected bool mUpdateNeeded;

        public RXAABoundingBox BoundingBox
        {
            get { return mBBox; }
        }

        public RXBoundingSphere BoundingSphere
        {
            get { return mBShere; }
        }

        public virtual RXVector3 Position
        {
            get { return mPosition; }
            set { mPosition = value; mUpdateNeeded  = true; }
        }

        public virtual RXMatrix Orientation
        {
            get { return mOrientation; }
            set { mOrientation = value; mUpdateNeeded = true; }
        }

        public RXMatrix World
        {
            get
            {
                // Cloning keeps Orientation unchanged. The position is added into the fourth row,
                // so an identity orientation with position (1,2,3) gives M41..M43 = 1,2,3.
                RXMatrix tempMatrix = Orientation.Clone();
                tempMatrix.M41 = tempMatrix.M41 + Position.X;
                tempMatrix.M42 = tempMatrix.M42 + Position.Y;
                tempMatrix.M43 = tempMatrix.M43 + Position.Z;
                return tempMatrix;
            }
        }

        public RXMatrix WorldInverseTranspose
        {
            get
            {
                RXMatrix tempMatrix = Orientation.Clone();
                tempMatrix.M41 = tempMatrix.M41 + Position.X;
                tempMatrix.M42 = tempMatrix.M42 + Position.Y;
                tempMatrix.M43 = tempMatrix.M43 + Position.Z;
                // The same world matrix as World, built again here, is inverted before it is
                // handed to RXMatrix.TransposeMatrix.
                tempMatrix.Invert();
                RXMatrix.TransposeMatrix(tempMatrix);
                return tempMatrix;
            }
        }

        public virtual void Update()
        {
            mUpdateNeeded = false;
        }
    }
}
