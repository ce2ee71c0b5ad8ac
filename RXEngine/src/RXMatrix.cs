using System;

namespace RXEngine
{
    /// <summary>
    /// 4x4 matrix in Direct3D's row-vector convention: a vector is multiplied from the left and
    /// the translation sits in M41..M43. A class, so Clone before changing a shared matrix.
    /// </summary>
    public class RXMatrix
    {
        private float[,] m = new float[4, 4];

        /// <summary>
        /// Creates an identity matrix.
        /// </summary>
        public RXMatrix()
        {
            for (int i = 0; i < 4; i++)
                m[i, i] = 1;
        }

        public float M11 { get { return m[0, 0]; } set { m[0, 0] = value; } }
        public float M12 { get { return m[0, 1]; } set { m[0, 1] = value; } }
        public float M13 { get { return m[0, 2]; } set { m[0, 2] = value; } }
        public float M14 { get { return m[0, 3]; } set { m[0, 3] = value; } }
        public float M21 { get { return m[1, 0]; } set { m[1, 0] = value; } }
        public float M22 { get { return m[1, 1]; } set { m[1, 1] = value; } }
        public float M23 { get { return m[1, 2]; } set { m[1, 2] = value; } }
        public float M24 { get { return m[1, 3]; } set { m[1, 3] = value; } }
        public float M31 { get { return m[2, 0]; } set { m[2, 0] = value; } }
        public float M32 { get { return m[2, 1]; } set { m[2, 1] = value; } }
        public float M33 { get { return m[2, 2]; } set { m[2, 2] = value; } }
        public float M34 { get { return m[2, 3]; } set { m[2, 3] = value; } }
        public float M41 { get { return m[3, 0]; } set { m[3, 0] = value; } }
        public float M42 { get { return m[3, 1]; } set { m[3, 1] = value; } }
        public float M43 { get { return m[3, 2]; } set { m[3, 2] = value; } }
        public float M44 { get { return m[3, 3]; } set { m[3, 3] = value; } }

        /// <summary>
        /// A new identity matrix on every call, so the caller may change it.
        /// </summary>
        public static RXMatrix Identity
        {
            get { return new RXMatrix(); }
        }

        public RXMatrix Clone()
        {
            RXMatrix ret = new RXMatrix();
            ret.m = (float[,])m.Clone();
            return ret;
        }

        /// <summary>
        /// Inverts the matrix in place (Gauss-Jordan with partial pivoting).
        /// </summary>
        public void Invert()
        {
            float[,] a = (float[,])m.Clone();
            float[,] inv = new RXMatrix().m;
            for (int col = 0; col < 4; col++)
            {
                int pivot = col;
                for (int row = col + 1; row < 4; row++)
                    if (Math.Abs(a[row, col]) > Math.Abs(a[pivot, col]))
                        pivot = row;
                for (int k = 0; k < 4; k++)
                {
                    float t = a[col, k]; a[col, k] = a[pivot, k]; a[pivot, k] = t;
                    t = inv[col, k]; inv[col, k] = inv[pivot, k]; inv[pivot, k] = t;
                }
                float d = a[col, col];
                for (int k = 0; k < 4; k++)
                {
                    a[col, k] /= d;
                    inv[col, k] /= d;
                }
                for (int row = 0; row < 4; row++)
                {
                    if (row == col)
                        continue;
                    float f = a[row, col];
                    for (int k = 0; k < 4; k++)
                    {
                        a[row, k] -= f * a[col, k];
                        inv[row, k] -= f * inv[col, k];
                    }
                }
            }
            m = inv;
        }

        /// <summary>
        /// Transposes the given matrix in place and returns it.
        /// </summary>
        public static RXMatrix TransposeMatrix(RXMatrix mat)
        {
            for (int i = 0; i < 4; i++)
                for (int j = i + 1; j < 4; j++)
                {
                    float t = mat.m[i, j];
                    mat.m[i, j] = mat.m[j, i];
                    mat.m[j, i] = t;
                }
            return mat;
        }

        /// <summary>
        /// The product a * b: a vector is transformed by a, then by b.
        /// </summary>
        public static RXMatrix operator *(RXMatrix a, RXMatrix b)
        {
            RXMatrix ret = new RXMatrix();
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                {
                    float sum = 0;
                    for (int k = 0; k < 4; k++)
                        sum += a.m[i, k] * b.m[k, j];
                    ret.m[i, j] = sum;
                }
            return ret;
        }

        /// <summary>
        /// Left-handed view matrix looking from eye at target.
        /// </summary>
        public static RXMatrix LookAtLH(RXVector3 eye, RXVector3 at, RXVector3 up)
        {
            RXVector3 zaxis = at - eye;
            zaxis.Normalize();
            RXVector3 xaxis = RXVector3.Cross(up, zaxis);
            xaxis.Normalize();
            RXVector3 yaxis = RXVector3.Cross(zaxis, xaxis);

            RXMatrix ret = new RXMatrix();
            ret.M11 = xaxis.X; ret.M12 = yaxis.X; ret.M13 = zaxis.X;
            ret.M21 = xaxis.Y; ret.M22 = yaxis.Y; ret.M23 = zaxis.Y;
            ret.M31 = xaxis.Z; ret.M32 = yaxis.Z; ret.M33 = zaxis.Z;
            ret.M41 = -RXVector3.Dot(xaxis, eye);
            ret.M42 = -RXVector3.Dot(yaxis, eye);
            ret.M43 = -RXVector3.Dot(zaxis, eye);
            return ret;
        }

        /// <summary>
        /// Left-handed perspective projection; fovY in radians.
        /// </summary>
        public static RXMatrix PerspectiveFOVLH(float fovY, float aspect, float near, float far)
        {
            float yScale = 1.0f / (float)Math.Tan(fovY / 2);
            RXMatrix ret = new RXMatrix();
            ret.M11 = yScale / aspect;
            ret.M22 = yScale;
            ret.M33 = far / (far - near);
            ret.M34 = 1;
            ret.M43 = -near * far / (far - near);
            ret.M44 = 0;
            return ret;
        }

        /// <summary>
        /// Left-handed orthographic projection of a width x height view volume.
        /// </summary>
        public static RXMatrix OrthoLH(float width, float height, float near, float far)
        {
            RXMatrix ret = new RXMatrix();
            ret.M11 = 2 / width;
            ret.M22 = 2 / height;
            ret.M33 = 1 / (far - near);
            ret.M43 = near / (near - far);
            return ret;
        }

        public static RXMatrix Scale(RXVector3 scale)
        {
            RXMatrix ret = new RXMatrix();
            ret.M11 = scale.X;
            ret.M22 = scale.Y;
            ret.M33 = scale.Z;
            return ret;
        }

        public static RXMatrix TranslationMatrix(RXVector3 pos)
        {
            RXMatrix ret = new RXMatrix();
            ret.M41 = pos.X;
            ret.M42 = pos.Y;
            ret.M43 = pos.Z;
            return ret;
        }

        /// <summary>
        /// Rotation from yaw (X, about Y), pitch (Y, about X) and roll (Z, about Z) in radians,
        /// applied roll first, then pitch, then yaw.
        /// </summary>
        public static RXMatrix FromYPR(RXVector3 ypr)
        {
            float cy = (float)Math.Cos(ypr.X), sy = (float)Math.Sin(ypr.X);
            float cp = (float)Math.Cos(ypr.Y), sp = (float)Math.Sin(ypr.Y);
            float cr = (float)Math.Cos(ypr.Z), sr = (float)Math.Sin(ypr.Z);

            RXMatrix roll = new RXMatrix();
            roll.M11 = cr; roll.M12 = sr;
            roll.M21 = -sr; roll.M22 = cr;

            RXMatrix pitch = new RXMatrix();
            pitch.M22 = cp; pitch.M23 = sp;
            pitch.M32 = -sp; pitch.M33 = cp;

            RXMatrix yaw = new RXMatrix();
            yaw.M11 = cy; yaw.M13 = -sy;
            yaw.M31 = sy; yaw.M33 = cy;

            return roll * pitch * yaw;
        }
    }
}
