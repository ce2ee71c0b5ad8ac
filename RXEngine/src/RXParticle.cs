/*
 * A particle's position, four-component color and size; RXParticleSystem's Particles setter copies
 * the position and color into vertex streams.
 */
namespace RXEngine
{
    public struct RXParticle
    {
        RXVector3 mPos;
        RXVector4 mCol;
        float mSize;

        public RXVector3 Postion{
            get{return mPos;}
            set{mPos = value;}
        }

        public RXVector4 Color
        {
            get { return mCol; }
            set { mCol = value; }
        }
        public float Size
        {
            get { return mSize; }
            set { mSize = value; }
        }
    }
}
