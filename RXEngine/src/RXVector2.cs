/*
 * A two-component float vector with component-wise addition and subtraction, scalar add, subtract
 * and multiply, a dot product, a length and in-place normalization. It can also be built from the
 * X and Y of an RXVector3.
 */
using System;

namespace RXEngine
{
    public struct RXVector2
    {
        private float x;
        private float y;

        public RXVector2(float _x, float _y)
        {
            x = _x;
            y = _y;
        }

        public RXVector2(RXVector3 vec)
        {
            x = vec.X;
            y = vec.Y;
        }

        /// <summary>
        /// Divides both components by the length; a zero vector gives 0/0, which leaves both
        /// components NaN.
        /// </summary>
        public void Normalize()
        {
            float l = (float)Math.Sqrt(x*x+y*y);
            x /= l;
            y /= l;
        }

        public static float Dot(RXVector2 v1, RXVector2 v2)
        {
            return v1.X*v2.X + v1.Y*v2.Y;
        }

        public static RXVector2 operator +(RXVector2 v1, RXVector2 v2)
        {
            return new RXVector2 { X = (v1.X + v2.X), Y = (v1.Y + v2.Y)};
        }

        public static RXVector2 operator -(RXVector2 v1, RXVector2 v2)
        {
            return new RXVector2 { X = (v1.X - v2.X), Y = (v1.Y - v2.Y) };
        }

        /// <summary>
        /// Adds f to each component, so (1,2) + 3 gives (4,5).
        /// </summary>
        public static RXVector2 operator +(RXVector2 v1, float f)
        {
            return new RXVector2(v1.x + f, v1.y + f);
        }

        public static RXVector2 operator -(RXVector2 v1, float f)
        {
            return new RXVector2(v1.x - f, v1.y - f);
        }

        public static RXVector2 operator *(RXVector2 v1, float f)
        {
            return new RXVector2(v1.x * f, v1.y * f);
        }

        public static RXVector2 operator *(float f, RXVector2 v1)
        {
            return new RXVector2(v1.x * f, v1.y * f);
        }

        public float Length {
            get { return (float)Math.Sqrt(x * x + y * y); }
        }

        public float X
        {
            set { x = value;}
            get { return x; }
        }

        public float Y
        {
            set { y = value; }
            get { return y; }
        }

    }
}
