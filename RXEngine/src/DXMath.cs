using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace RXEngine
{
    /// <summary>
    /// DirectX math helper class. Contains conversion utilities.
    /// </summary>
    public class DXMath
    {
        /// <summary>
        /// Converts and RXMatrix to a Microsoft Matrix class
        /// </summary>
        /// <param name="m">Matrix to be converted</param>
        public static Matrix ToDXMatrix(RXMatrix m)
        {
            return new Matrix {
                M11 = m.M11, M12 = m.M12, M13 = m.M13, M14 = m.M14,
                M21 = m.M21, M22 = m.M22, M23 = m.M23, M24 = m.M24,
                M31 = m.M31, M32 = m.M32, M33 = m.M33, M34 = m.M34,
                M41 = m.M41, M42 = m.M42, M43 = m.M43, M44 = m.M44
            };
        }

        /// <summary>
        /// Converts a Microsoft Matrix to and RXMatrix
        /// </summary>
        /// <param name="m">Matrix to be converted</param>
        public static RXMatrix FromDXMatrix(Matrix m)
        {
            RXMatrix ret = new RXMatrix();
            ret.M11 = m.M11; ret.M12 = m.M12; ret.M13 = m.M13; ret.M14 = m.M14;
            ret.M21 = m.M21; ret.M22 = m.M22; ret.M23 = m.M23; ret.M24 = m.M24;
            ret.M31 = m.M31; ret.M32 = m.M32; ret.M33 = m.M33; ret.M34 = m.M34;
            ret.M41 = m.M41; ret.M42 = m.M42; ret.M43 = m.M43; ret.M44 = m.M44;
            return ret;
        }

        /// <summary>
        /// Converts an RXMatrixArray  to a D3D compatible variation
        /// </summary>
        /// <param name="matrices">Matrix Array to be converted</param>
        public static Vector4[] ToDXMatrixArray(RXMatrix[] matrices)
        {
            // Each matrix becomes three Vector4 rows holding its first three columns, transposed,
            // so the fourth column is dropped; n matrices give 3n entries.
            Vector4[] ret = new Vector4[matrices.Length * 3];

            for (int i = 0; i < matrices.Length; i++)
            {
                ret[i * 3 + 0] = new Vector4(matrices[i].M11, matrices[i].M21, matrices[i].M31, matrices[i].M41);
                ret[i * 3 + 1] = new Vector4(matrices[i].M12, matrices[i].M22, matrices[i].M32, matrices[i].M42);
                ret[i * 3 + 2] = new Vector4(matrices[i].M13, matrices[i].M23, matrices[i].M33, matrices[i].M43);
            }

            return ret;
        }

        /// <summary>
        /// Converts an RXVector3 into a DirectX Vector3
        /// </summary>
        public static Vector3 ToDXVector3(RXVector3 v)
        {
            return new Vector3(v.X, v.Y, v.Z);
        }

        /// <summary>
        /// Converts an RXVector2 into a DirectX Vector4
        /// </summary>
        public static Vector4 ToDXVector4(RXVector2 v)
        {
            // Missing components become z 0 and w 1, so the result is a point in homogeneous form.
            return new Vector4(v.X, v.Y, 0, 1);
        }

        /// <summary>
        /// Converts an RXVector3 into a DirectX Vector4
        /// </summary>
        public static Vector4 ToDXVector4(RXVector3 v)
        {
            return new Vector4(v.X, v.Y, v.Z, 1);
        }

        /// <summary>
        /// Converts an RXVector4 into a DirectX Vector4
        /// </summary>
        public static Vector4 ToDXVector4(RXVector4 v)
        {
            return new Vector4(v.X, v.Y, v.Z, v.W);
        }

        /// <summary>
        /// Converts a RXColor into a DirectX Vector4
        /// </summary>
        public static Vector4 ToDXVector4(RXColor c)
        {
            // Channels are divided by 255, so a channel of 255 maps to 1.
            return new Vector4(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
        }

        /// <summary>
        /// Converts a DirectX Vector3 to an RXVector3
        /// </summary>
        public static RXVector3 FromDXVector3(Vector3 v)
        {
            return new RXVector3(v.X, v.Y, v.Z);
        }
    }
}
