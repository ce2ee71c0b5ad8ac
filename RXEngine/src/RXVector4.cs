namespace RXEngine
{
    /// <summary>
    /// Four floats x, y, z, w in that order, so arrays of it fill vertex buffers directly.
    /// </summary>
    public struct RXVector4
    {
        private float x, y, z, w;

        /// <summary>
        /// A point: w is 1.
        /// </summary>
        public RXVector4(float _x, float _y, float _z)
        {
            x = _x; y = _y; z = _z; w = 1;
        }

        public RXVector4(float _x, float _y, float _z, float _w)
        {
            x = _x; y = _y; z = _z; w = _w;
        }

        public float X
        {
            get { return x; }
            set { x = value; }
        }

        public float Y
        {
            get { return y; }
            set { y = value; }
        }

        public float Z
        {
            get { return z; }
            set { z = value; }
        }

        public float W
        {
            get { return w; }
            set { w = value; }
        }

        /// <summary>
        /// Row vector times matrix, all four components.
        /// </summary>
        public static RXVector4 operator *(RXVector4 v, RXMatrix m)
        {
            return new RXVector4(
                v.x * m.M11 + v.y * m.M21 + v.z * m.M31 + v.w * m.M41,
                v.x * m.M12 + v.y * m.M22 + v.z * m.M32 + v.w * m.M42,
                v.x * m.M13 + v.y * m.M23 + v.z * m.M33 + v.w * m.M43,
                v.x * m.M14 + v.y * m.M24 + v.z * m.M34 + v.w * m.M44);
        }

        public static RXVector4 operator *(RXVector4 v, float f)
        {
            return new RXVector4(v.x * f, v.y * f, v.z * f, v.w * f);
        }
    }
}
