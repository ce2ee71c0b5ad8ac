/*
 * Exercises the engine's vector and matrix types against hand-worked numbers: products, inversion,
 * Direct3D-style view and projection matrices, yaw-pitch-roll order and conversion to and from
 * DirectX types. Eq and IsIdentity compare to four decimal places to absorb float rounding. Near
 * serves as the element comparer where whole float arrays are checked at once. Vectors are rows
 * multiplied on the left of a matrix, so translation sits in M41 to M43.
 */
using System;
using Microsoft.DirectX;
using RXEngine;
using Xunit;

namespace Tests.Engine
{
    public class MathTests
    {
        /// <summary>
        /// Shared with the spline and quad tree tests. It compares each component to four decimal
        /// places.
        /// </summary>
        internal static void Eq(float x, float y, float z, RXVector3 v)
        {
            Assert.Equal(x, v.X, 4);
            Assert.Equal(y, v.Y, 4);
            Assert.Equal(z, v.Z, 4);
        }

        private static void IsIdentity(RXMatrix m)
        {
            // Lists the entries row by row, so the diagonal falls at indices 0, 5, 10 and 15,
            // exactly where i % 5 == 0.
            float[] e = { m.M11, m.M12, m.M13, m.M14, m.M21, m.M22, m.M23, m.M24,
                          m.M31, m.M32, m.M33, m.M34, m.M41, m.M42, m.M43, m.M44 };
            for (int i = 0; i < 16; i++)
                Assert.Equal(i % 5 == 0 ? 1 : 0, e[i], 4);
        }

        [Fact]
        public void VectorOperations()
        {
            RXVector3 a = new RXVector3(1, 2, 3);
            RXVector3 b = new RXVector3(-4, 5, -6);
            // (2*-6 - 3*5, 3*-4 - 1*-6, 1*5 - 2*-4) = (-27, -6, 13).
            Eq(-27, -6, 13, RXVector3.Cross(a, b));
            Assert.Equal(-12, RXVector3.Dot(a, b));
            // The * operator between two vectors is the dot product: -4 + 10 - 18 = -12.
            Assert.Equal(-12, a * b);
            Eq(1, 5, 3, RXVector3.Maximum(a, b));
            Eq(-4, 2, -6, RXVector3.Minimum(a, b));
            // Each component takes the larger magnitude of the two inputs, returned positive.
            Eq(4, 5, 6, RXVector3.AbsMax(a, new RXVector3(-4, -5, -6)));
            Eq(-3, 7, -3, a + b);
            // Adding a scalar adds it to each component.
            Eq(2, 3, 4, a + 1);
            Eq(2, 4, 6, 2 * a);

            RXVector3 n = new RXVector3(0, 3, 4);
            n.Normalize();
            // The length of (0, 3, 4) is 5, so normalizing divides each component by 5.
            Eq(0, 0.6f, 0.8f, n);
            Assert.Equal(5, new RXVector3(0, 3, 4).Length, 5);
            // Angle runs clockwise from up through the whole circle.
            Assert.Equal(Math.PI / 2, new RXVector3(1, 0, 0).Angle(), 4);
            // (-1, 0, 0) gives 3π/2 rather than -π/2.
            Assert.Equal(3 * Math.PI / 2, new RXVector3(-1, 0, 0).Angle(), 4);
            // Move3D turns the movement by the orientation's rotation only.
            Eq(0, 2, 3, RXVector3.Move3D(a, RXMatrix.FromYPR(new RXVector3((float)Math.PI / 2, 0, 0)), new RXVector3(0, 0, -1)));

            // (3,4) - (1,1) = (2,3), and adding 1 gives (3,4).
            RXVector2 v2 = new RXVector2(3, 4) - new RXVector2(1, 1) + 1;
            Assert.Equal(3, v2.X);
            Assert.Equal(4, v2.Y);
            Assert.Equal(5, new RXVector2(3, 4).Length);
            // 1*3 + 2*4 = 11.
            Assert.Equal(11, RXVector2.Dot(new RXVector2(1, 2), new RXVector2(3, 4)));
        }

        [Fact]
        public void MatrixProductsAndInverse()
        {
            RXMatrix s = RXMatrix.Scale(new RXVector3(2, 3, 4));
            RXMatrix t = RXMatrix.TranslationMatrix(new RXVector3(1, 2, 3));
            // a * b applies a first.
            RXMatrix st = s * t;
            // Scaling then translating leaves the scale on the diagonal and the translation (1, 2,
            // 3) unscaled in the fourth row.
            Assert.Equal(new float[] { 2, 3, 4, 1, 2, 3 }, new float[] { st.M11, st.M22, st.M33, st.M41, st.M42, st.M43 });
            RXMatrix ts = t * s;
            // Translating first makes the scale apply to the translation too: (1*2, 2*3, 3*4) =
            // (2, 6, 12).
            Assert.Equal(new float[] { 2, 6, 12 }, new float[] { ts.M41, ts.M42, ts.M43 });
            // A three-component vector acts as a point with w = 1. (1,1,1) is scaled to (2,3,4)
            // and then moved by (1,2,3), giving (3,5,7).
            Eq(3, 5, 7, new RXVector3(1, 1, 1) * st);
            RXVector4 w0 = new RXVector4(1, 1, 1, 0) * st;
            // With w = 0 the translation row drops out, leaving only the scale.
            Assert.Equal(new float[] { 2, 3, 4, 0 }, new float[] { w0.X, w0.Y, w0.Z, w0.W });
            // A three-argument RXVector4 gets w = 1, and scaling by 0.5 halves w as well.
            RXVector4 half = new RXVector4(2, 4, 6) * 0.5f;
            Assert.Equal(new float[] { 1, 2, 3, 0.5f }, new float[] { half.X, half.Y, half.Z, half.W });

            // Invert × original is the identity, also where the first pivot is 0 and where M44 is 0.
            RXMatrix general = RXMatrix.FromYPR(new RXVector3(0.3f, -0.2f, 0.1f)) * st;
            // new RXMatrix() starts as the identity, as the DXMath checks below confirm. The edits
            // make an X/Y swap with translation (5, 6) and a zero first pivot.
            RXMatrix swap = new RXMatrix();
            swap.M11 = 0; swap.M12 = 1; swap.M21 = 1; swap.M22 = 0; swap.M41 = 5; swap.M42 = 6;
            // PerspectiveFOVLH has M44 = 0, as the projection test asserts.
            foreach (RXMatrix m in new RXMatrix[] { general, swap, RXMatrix.PerspectiveFOVLH(1, 1.5f, 1, 100) })
            {
                RXMatrix inv = m.Clone();
                inv.Invert();
                // Checking both orders confirms the inverse works from either side.
                IsIdentity(inv * m);
                IsIdentity(m * inv);
            }

            // Clone and Identity hand out matrices of their own; TransposeMatrix works in place.
            RXMatrix id = RXMatrix.Identity;
            // Editing this matrix must not alter the next RXMatrix.Identity.
            id.M12 = 7;
            IsIdentity(RXMatrix.Identity);
            RXMatrix copy = st.Clone();
            // TransposeMatrix returns the instance it was given, so the transpose lands in copy.
            Assert.Same(copy, RXMatrix.TransposeMatrix(copy));
            // The translation (1, 2, 3) moves from the fourth row to the fourth column.
            Assert.Equal(new float[] { 1, 2, 3, 0, 0, 0 }, new float[] { copy.M14, copy.M24, copy.M34, copy.M41, copy.M42, copy.M43 });
            // st is untouched, so Clone made a separate matrix.
            Assert.Equal(1, st.M41);
        }

        [Fact]
        public void ViewAndProjectionFollowDirect3D()
        {
            // Looking along +X from (1,0,0): world +X is view depth, world -Z is view right.
            RXMatrix view = RXMatrix.LookAtLH(new RXVector3(1, 0, 0), new RXVector3(2, 0, 0), new RXVector3(0, 1, 0));
            // The point lies 5 along the view direction from x = 1 and 3 up. Because world -Z is
            // right, z = -2 becomes 2 to the right, giving (2, 3, 5).
            Eq(2, 3, 5, new RXVector3(6, 3, -2) * view);

            // With a 90° field of view, aspect 2, near 1 and far 11, M22 = 1/tan(45°) = 1 and M11
            // = M22 / 2 = 0.5. Likewise M33 = 11 / (11 - 1) = 1.1 and M43 = -1 * 1.1.
            RXMatrix p = RXMatrix.PerspectiveFOVLH((float)Math.PI / 2, 2, 1, 11);
            Assert.Equal(new float[] { 0.5f, 1, 1.1f, 1, 0 }, new float[] { p.M11, p.M22, p.M33, p.M34, p.M44 }, new Near());
            Assert.Equal(-1.1, p.M43, 5);
            // Depth over w: 0 on the near plane and 1 on the far plane.
            RXVector4 near = new RXVector4(0, 0, 1) * p;
            RXVector4 far = new RXVector4(0, 0, 11) * p;
            // At the near plane, z = 1.1 - 1.1 = 0 with w = 1. At the far plane, z = 12.1 - 1.1 =
            // 11 with w = 11, and 11 / 11 = 1.
            Assert.Equal(0, near.Z / near.W, 5);
            Assert.Equal(1, far.Z / far.W, 5);

            // Width 4 and height 2 give 2/4 = 0.5 and 2/2 = 1. Depth from 1 to 5 gives M33 = 1/4
            // and M43 = -1/4.
            RXMatrix o = RXMatrix.OrthoLH(4, 2, 1, 5);
            Assert.Equal(new float[] { 0.5f, 1, 0.25f, -0.25f, 1 }, new float[] { o.M11, o.M22, o.M33, o.M43, o.M44 }, new Near());
        }

        [Fact]
        public void FromYPRAppliesRollThenPitchThenYaw()
        {
            float q = (float)Math.PI / 2;
            // Yaw alone turns +X to -Z.
            Eq(0, 0, -1, new RXVector3(1, 0, 0) * RXMatrix.FromYPR(new RXVector3(q, 0, 0)));
            // Pitch alone turns +Y to +Z.
            Eq(0, 0, 1, new RXVector3(0, 1, 0) * RXMatrix.FromYPR(new RXVector3(0, q, 0)));
            // Roll alone turns +X to +Y.
            Eq(0, 1, 0, new RXVector3(1, 0, 0) * RXMatrix.FromYPR(new RXVector3(0, 0, q)));
            // Roll before pitch, pitch before yaw.
            Eq(0, 0, 1, new RXVector3(1, 0, 0) * RXMatrix.FromYPR(new RXVector3(0, q, q)));
            // Pitch sends +Y to +Z, and yaw then sends +Z to +X.
            Eq(1, 0, 0, new RXVector3(0, 1, 0) * RXMatrix.FromYPR(new RXVector3(q, q, 0)));
        }

        [Fact]
        public void DXMathConversionsAndRXMath()
        {
            RXMatrix m = new RXMatrix();
            m.M12 = 2; m.M21 = 3; m.M34 = 4; m.M41 = 5; m.M43 = 6;
            // Each entry stays in place, with no transpose.
            Matrix dx = DXMath.ToDXMatrix(m);
            Assert.Equal(new float[] { 2, 3, 4, 5, 6 }, new float[] { dx.M12, dx.M21, dx.M34, dx.M41, dx.M43 });
            RXMatrix back = DXMath.FromDXMatrix(dx);
            Assert.Equal(new float[] { 2, 3, 4, 5, 6 }, new float[] { back.M12, back.M21, back.M34, back.M41, back.M43 });

            // Three transposed rows per matrix; the fourth column is dropped.
            Vector4[] rows = DXMath.ToDXMatrixArray(new RXMatrix[] { new RXMatrix(), m });
            // Two matrices give six rows.
            Assert.Equal(6, rows.Length);
            // This is m's first column: M11 = 1, M21 = 3, M31 = 0 and M41 = 5.
            Assert.Equal(new float[] { 1, 3, 0, 5 }, new float[] { rows[3].X, rows[3].Y, rows[3].Z, rows[3].W });
            // This is m's third column: M13, M23, M33 and M43. The fourth column, holding M34 = 4,
            // does not appear.
            Assert.Equal(new float[] { 0, 0, 1, 6 }, new float[] { rows[5].X, rows[5].Y, rows[5].Z, rows[5].W });

            // Colour bytes are scaled by 1/255, and a three-argument colour gets W = 1.
            Vector4 c = DXMath.ToDXVector4(new RXColor(255, 128, 0));
            Assert.Equal(new float[] { 1, 128 / 255f, 0, 1 }, new float[] { c.X, c.Y, c.Z, c.W });
            // Two components get Z = 0 and W = 1, three components get W = 1, and an RXVector4
            // keeps its own W.
            Vector4 v2 = DXMath.ToDXVector4(new RXVector2(1, 2));
            Assert.Equal(new float[] { 1, 2, 0, 1 }, new float[] { v2.X, v2.Y, v2.Z, v2.W });
            Vector4 v3 = DXMath.ToDXVector4(new RXVector3(1, 2, 3));
            Assert.Equal(1, v3.W);
            Vector4 v4 = DXMath.ToDXVector4(new RXVector4(1, 2, 3, 4));
            Assert.Equal(4, v4.W);
            Eq(1, 2, 3, DXMath.FromDXVector3(DXMath.ToDXVector3(new RXVector3(1, 2, 3))));

            Assert.Equal(90, RXMath.RadToGrad((float)Math.PI / 2), 4);
            Assert.Equal(Math.PI, RXMath.GradToRad(180), 5);
            // RtG is degrees per radian, 180/π, and its product with GtR is 1.
            Assert.Equal(57.29578, RXMath.RtG, 4);
            Assert.Equal(1, RXMath.RtG * RXMath.GtR, 5);
        }
    }

    /// <summary>
    /// Treats floats within 1e-5 as equal. GetHashCode returns a constant, so values that Equals
    /// treats as equal never hash apart.
    /// </summary>
    internal class Near : System.Collections.Generic.IEqualityComparer<float>
    {
        public bool Equals(float a, float b) { return Math.Abs(a - b) < 1e-5f; }
        public int GetHashCode(float f) { return 0; }
    }
}
