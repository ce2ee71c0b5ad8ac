using System;
using System.Linq;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace RXEngine
{
    /// <summary>
    /// A value type, so assigning one or passing it as an argument copies x, y and z.
    /// </summary>
    public struct RXVector3
    {

		private float x,y,z;
		/// <summary>
		/// Constructor
		/// </summary>
		public RXVector3 ( float _x, float _y, float _z )
		{
			x = _x; y = _y; z = _z;
		}
		
		public RXVector3 ( RXVector2 vec )
		{
			x = vec.X; y = vec.Y; z = 0;
		}

		public RXVector3 ( RXVector3 vec )
		{
			x = vec.X; y = vec.Y; z = vec.Z;
		}

		public RXVector3 ( RXVector4 vec )
		{
			x = vec.X; y = vec.Y; z = vec.Z;
		}

		/// <summary>
		/// <code>
		/// = Length
		/// </code>
		/// </summary>
		public float Length
		{
			get	{ return ( float )Math.Sqrt( x * x + y * y + z * z ); }
		}

		/// <summary>
		/// Normalizes itself to a vector with length 1.0f
		/// </summary>
		public void Normalize()
		{
			float len = ( float )Math.Sqrt( x * x + y * y + z * z );
			x /= len;
			y /= len;
			z /= len;
		}

		/// <summary>
		/// Inverts the vector
		/// </summary>
		public void Invert()
		{
			x = -x;
			y = -y;
			z = -z;
		}

		/// <summary>
		/// Calculates the angle between this and the standard (up) vector.
		/// </summary>
		/// <returns>Angle in radians</returns>
		public float Angle()
		{
			RXVector3 v1 = new RXVector3(0.0f, 1.0f, 0.0f);

			RXVector3 v = new RXVector3(this);
			v.Normalize();

			RXVector3 v3 = RXVector3.Cross(v1, v);
			float angle = (float)Math.Acos(RXVector3.Dot(v1, v));
			if (v3.z > 0)
				angle = (float)Math.PI - angle + (float)Math.PI;
			return angle;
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

		/// <summary>
		/// Returns the dot product of two vectors.
		/// </summary>
		public static float Dot( RXVector3 v1, RXVector3 v2 )
		{
			return v1.X*v2.X + v1.Y*v2.Y + v1.Z*v2.Z;
		}

		/// <summary>
		/// Returns the cross product of two vectors.
		/// </summary>
		public static RXVector3 Cross( RXVector3 v1, RXVector3 v2 )
		{
			return new RXVector3 ()
			{
				x = v1.y * v2.z - v1.z * v2.y,
				y = v1.z * v2.x - v1.x * v2.z,
				z = v1.x * v2.y - v1.y * v2.x
			};
		}

		/// <summary>
		/// Returns a Vector3 with the highest of each coordinate.
		/// </summary>
		/// <param name="Vec1">First vector to compare with.</param>
		/// <param name="Vec2">Second vector to compare with.</param>
		/// <returns>A Vector3 with the highest of each coordinate.</returns>
		public static RXVector3 Maximum(RXVector3 Vec1, RXVector3 Vec2)
		{
			RXVector3 retVec = new RXVector3();

			if (Vec1.X > Vec2.X)
				retVec.X = Vec1.X;
			else
				retVec.X = Vec2.X;

			if (Vec1.Y > Vec2.Y)
				retVec.Y = Vec1.Y;
			else
				retVec.Y = Vec2.Y;

			if (Vec1.Z > Vec2.Z)
				retVec.Z = Vec1.Z;
			else
				retVec.Z = Vec2.Z;

			return retVec;
		}

		/// <summary>
		/// Returns a Vector3 with the lowest of each coordinate.
		/// </summary>
		/// <param name="Vec1">First vector to compare with.</param>
		/// <param name="Vec2">Second vector to compare with.</param>
		/// <returns>A Vector3 with the lowest of each coordinate.</returns>
		public static RXVector3 Minimum(RXVector3 Vec1, RXVector3 Vec2)
		{
			RXVector3 retVec = new RXVector3();

			if (Vec1.X < Vec2.X)
				retVec.X = Vec1.X;
			else
				retVec.X = Vec2.X;

			if (Vec1.Y < Vec2.Y)
				retVec.Y = Vec1.Y;
			else
				retVec.Y = Vec2.Y;

			if (Vec1.Z < Vec2.Z)
				retVec.Z = Vec1.Z;
			else
				retVec.Z = Vec2.Z;

			return retVec;
		}

        /// <summary>
        /// Returns absolute values, so the result is never negative even when both inputs are.
        /// </summary>
        public static RXVector3 AbsMax(RXVector3 Vec1, RXVector3 Vec2)
        {
            RXVector3 retVec = new RXVector3();

            if (Math.Abs(Vec1.X) > Math.Abs(Vec2.X))
                retVec.X = Math.Abs(Vec1.X);
            else
                retVec.X = Math.Abs(Vec2.X);

            if (Math.Abs(Vec1.Y) > Math.Abs(Vec2.Y))
                retVec.Y = Math.Abs(Vec1.Y);
            else
                retVec.Y = Math.Abs(Vec2.Y);

            if (Math.Abs(Vec1.Z) > Math.Abs(Vec2.Z))
                retVec.Z = Math.Abs(Vec1.Z);
            else
                retVec.Z = Math.Abs(Vec2.Z);

            return retVec;
        }

		/// <summary>
		/// Returns the sum of an vektors matrix and three-dimensionel movement.
		/// </summary>
		/// <param name="oldPoint">The old position.</param>
		/// <param name="Orientation">The matrix to multiplicate with the movement vector.</param>
		/// <param name="Movement">The 3D movement as Vector.</param>
		/// <returns>The new position.</returns>
        public static RXVector3 Move3D(RXVector3 oldPoint, RXMatrix Orientation, RXVector3 Movement)
		{
			return oldPoint + Movement * Orientation;
		}

		/// <summary>
		/// Adds two RXVector3-vectors.
		/// </summary>
		/// <returns>The sum of v1 and v2</returns>
		public static RXVector3 operator +( RXVector3 v1, RXVector3 v2 )
		{
			return new RXVector3 ()
			{
				X = v1.X + v2.X,
				Y = v1.Y + v2.Y,
				Z = v1.Z + v2.Z
			};
		}

		/// <summary>
		/// Subtracts two RXVector3-vectors.
		/// </summary>
		/// <returns>The difference between v1 and v2</returns>
		public static RXVector3 operator -( RXVector3 v1, RXVector3 v2 )
		{
			return new RXVector3 ()
			{
				X = v1.X - v2.X,
				Y = v1.Y - v2.Y,
				Z = v1.Z - v2.Z
			};
		}


		/// <summary>
		/// Adds a quantum to the vector
		/// </summary>
		public static RXVector3 operator +( RXVector3 v1, float f )
		{
			return new RXVector3 ( v1.x + f, v1.y + f, v1.z + f );
		}

		/// <summary>
		/// Subtracts a quantum from the vector
		/// </summary>
		public static RXVector3 operator -( RXVector3 v1, float f )
		{
			return new RXVector3 ( v1.x - f, v1.y - f, v1.z - f );
		}

		/// <summary>
		/// Returns the dot product of two vectors.
		/// </summary>
		public static float operator *( RXVector3 v1, RXVector3 v2 )
		{
			return v1.X*v2.X + v1.Y*v2.Y + v1.Z*v2.Z;
		}

		/// <summary>
		/// Multiplicates a quantum with the vector
		/// </summary>
		public static RXVector3 operator *( RXVector3 v1, float f )
		{
			return new RXVector3 ( v1.x * f, v1.y * f, v1.z * f );
		}

		/// <summary>
		/// Multiplicates a quantum with the vector
		/// </summary>
		public static RXVector3 operator *( float f, RXVector3 v1 )
		{
			return new RXVector3 ( v1.x * f, v1.y * f, v1.z * f );
		}

		/// <summary>
		/// Multiplicates a matrix with the vector, including the translation row
		/// </summary>
		public static RXVector3 operator *( RXVector3 v, RXMatrix m )
		{
			return new RXVector3 ()
			{
				x = v.x * m.M11 + v.y * m.M21 + v.z * m.M31 + m.M41,
				y = v.x * m.M12 + v.y * m.M22 + v.z * m.M32 + m.M42,
				z = v.x * m.M13 + v.y * m.M23 + v.z * m.M33 + m.M43
			};
		}
    }
}
