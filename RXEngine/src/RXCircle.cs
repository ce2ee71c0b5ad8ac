/*
 * Stores a position and a radius for a circle; both can be replaced after construction, and
 * neither value is checked or constrained.
 */
namespace RXEngine {
    public class RXCircle {
        private RXVector3 mPos;
        private float mRadius;

        public RXCircle(RXVector3 pos, float radius) {
            mPos = pos;
            mRadius = radius;
        }

        public RXVector3 Position {
            get { return mPos; }
            set { mPos = value; }
        }

        public float Radius { 
            get { return mRadius; } 
            set { mRadius = value; }
        }
    }

}
