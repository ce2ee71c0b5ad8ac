// Stands in for the math types and the exception base of Managed DirectX (namespace
// Microsoft.DirectX), which exists only on Windows. Only the members the sources use.
using System;

namespace Microsoft.DirectX
{
    public struct Matrix
    {
        public float M11, M12, M13, M14;
        public float M21, M22, M23, M24;
        public float M31, M32, M33, M34;
        public float M41, M42, M43, M44;
    }

    public struct Vector2
    {
        public float X, Y;
    }

    public struct Vector3
    {
        public float X, Y, Z;

        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }
    }

    public struct Vector4
    {
        public float X, Y, Z, W;

        public Vector4(float x, float y, float z, float w)
        {
            X = x;
            Y = y;
            Z = z;
            W = w;
        }
    }

    public class DirectXException : Exception
    {
        public DirectXException(string message)
            : base(message)
        {
        }
    }
}
