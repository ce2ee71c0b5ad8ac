/*
 * Checks the engine's bounding volumes (axis-aligned boxes, spheres, planes, lines and the camera
 * frustum) by placing small volumes at known positions and asserting either the intersection class
 * or the derived centre and half-size. The Box and Sphere helpers build each volume with a zero
 * offset and then move it by setting Center, so every test reads in world coordinates. Only the
 * frustum test starts the engine, because it reads RXCore.Camera.
 */
using System;
using System.Collections.Generic;
using RXEngine;
using Xunit;

namespace Tests.Engine
{
    public class BoundsTests
    {
        /// <summary>
        /// Extend is the half-size on each axis. Box(0, 0, 0, 10) spans -10 to 10, which is why a
        /// box centred at 12 with half-size 1 (11 to 13) is Outside below.
        /// </summary>
        private static RXAABoundingBox Box(float x, float y, float z, float extend)
        {
            RXAABoundingBox box = new RXAABoundingBox(new RXVector3(extend, extend, extend), new RXVector3());
            box.Center = new RXVector3(x, y, z);
            return box;
        }

        /// <summary>
        /// The geometry offset is zero, so the sphere's centre is exactly the point given.
        /// </summary>
        private static RXBoundingSphere Sphere(float x, float y, float z, float radius)
        {
            RXBoundingSphere sphere = new RXBoundingSphere(radius, new RXVector3());
            sphere.Center = new RXVector3(x, y, z);
            return sphere;
        }

        [Fact]
        public void BoxTransformStartsFromTheGeometryEveryTime()
        {
            // The second Transform, with new RXMatrix(), gives back the geometry extent (1, 2, 3)
            // and not the yawed one, so each Transform works from the untransformed geometry
            // rather than compounding.
            RXAABoundingBox box = new RXAABoundingBox(new RXVector3(1, 2, 3), new RXVector3());
            // Yaw 90° swaps X and Z; the translation widens the box centred on the origin.
            box.Transform(RXMatrix.FromYPR(new RXVector3((float)Math.PI / 2, 0, 0)) * RXMatrix.TranslationMatrix(new RXVector3(5, 0, 0)));
            // The yaw turns (1, 2, 3) into (3, 2, 1), and the 5-unit shift adds to X only: 3 + 5 =
            // 8.
            MathTests.Eq(8, 2, 1, box.Extend);
            box.Transform(new RXMatrix());
            MathTests.Eq(1, 2, 3, box.Extend);
        }

        [Fact]
        public void BoxContainsBoxesAndSpheresAxisByAxis()
        {
            RXAABoundingBox big = Box(0, 0, 0, 10);
            // The small box spans 1 to 3, wholly inside -10 to 10. The reversed call is also not
            // Outside, so swapping the two boxes can change Inside to Intersect but not to
            // Outside.
            Assert.NotEqual(RXIntersection.Outside, big.ContainsAABox(Box(2, 0, 0, 1)));
            Assert.NotEqual(RXIntersection.Outside, Box(2, 0, 0, 1).ContainsAABox(big));
            // The box spans 9.5 to 11.5, which overlaps the big box by 0.5.
            Assert.NotEqual(RXIntersection.Outside, big.ContainsAABox(Box(10.5f, 0, 0, 1)));
            Assert.Equal(RXIntersection.Outside, big.ContainsAABox(Box(12, 0, 0, 1)));
            // The box spans -12.5 to -10.5 on Z, so a gap on that one axis is enough to make it
            // Outside.
            Assert.Equal(RXIntersection.Outside, big.ContainsAABox(Box(0, 0, -11.5f, 1)));
            // Inside means the given box or sphere lies within this box.
            Assert.Equal(RXIntersection.Inside, big.ContainsAABox(Box(0, 0, 0, 1)));
            // Containment is not symmetric: the small box asked about the big one gets Intersect,
            // not Inside.
            Assert.Equal(RXIntersection.Intersect, Box(0, 0, 0, 1).ContainsAABox(big));

            RXAABoundingBox unit = Box(0, 0, 0, 1);
            // The sphere spans -2 to 8 on X, within -10 to 10.
            Assert.Equal(RXIntersection.Inside, big.ContainsBSphere(new RXVector3(3, 0, 0), 5));
            // A sphere that encloses the whole unit box counts as Intersect, not Inside.
            Assert.Equal(RXIntersection.Intersect, unit.ContainsBSphere(new RXVector3(3, 0, 0), 5));
            // The sphere reaches down to 2 - 1.5 = 0.5, which is inside the box's face at 1.
            Assert.Equal(RXIntersection.Intersect, unit.ContainsBSphere(new RXVector3(2, 0, 0), 1.5f));
            // The sphere reaches down to 3 - 1.5 = 1.5, which is past the face at 1.
            Assert.Equal(RXIntersection.Outside, unit.ContainsBSphere(new RXVector3(3, 0, 0), 1.5f));
            Assert.Equal(RXIntersection.Outside, unit.ContainsBSphere(new RXVector3(0, -3, 0), 1.5f));
        }

        [Fact]
        public void BoxesAndSpheresGrowAroundPoints()
        {
            // The minimum is (1, 1, -1) and the maximum (3, 5, 1), so the half-size is (1, 2, 1)
            // and the midpoint (2, 3, 0).
            RXAABoundingBox box = RXAABoundingBox.FromPoints(new List<RXVector3> { new RXVector3(1, 1, 1), new RXVector3(3, 5, -1) });
            MathTests.Eq(1, 2, 1, box.Extend);
            MathTests.Eq(2, 3, 0, box.Offset);

            // MaxSizeBox starts empty, so the first Add takes the points' bounds alone.
            box = RXAABoundingBox.MaxSizeBox();
            // The points span (0, 0, 0) to (2, 4, 6), which gives both a half-size and a centre of
            // (1, 2, 3).
            box.Add(new RXVector3[] { new RXVector3(0, 0, 0), new RXVector3(2, 4, 6) }, new RXMatrix());
            MathTests.Eq(1, 2, 3, box.GeomExtend);
            MathTests.Eq(1, 2, 3, box.Offset);
            // A later Add only grows the box, with its points moved by the offset matrix first.
            box.Add(new List<RXVector3> { new RXVector3(-1, 0, 0) }, RXMatrix.TranslationMatrix(new RXVector3(0, 0, 10)));
            MathTests.Eq(1.5f, 2, 5, box.Extend);
            MathTests.Eq(0.5f, 2, 5, box.Offset);

            // The centre is the midpoint, and the radius is the half-diagonal of the 2-unit cube,
            // √3.
            RXBoundingSphere sphere = RXBoundingSphere.FromPoints(new RXVector3[] { new RXVector3(0, 0, 0), new RXVector3(2, 2, 2) });
            MathTests.Eq(1, 1, 1, sphere.Offset);
            Assert.Equal(Math.Sqrt(3), sphere.Radius, 4);

            sphere = RXBoundingSphere.MaxSphere();
            List<RXVector3> points = new List<RXVector3> { new RXVector3(0, 0, 0), new RXVector3(2, 2, 2) };
            RXMatrix right = RXMatrix.TranslationMatrix(new RXVector3(10, 0, 0));
            // The translation moves the points to (10, 0, 0) and (12, 2, 2), so the centre becomes
            // (11, 1, 1).
            sphere.Add(points, right);
            MathTests.Eq(11, 1, 1, sphere.Offset);
            Assert.Equal(Math.Sqrt(3), sphere.Radius, 4);
            // A later Add grows from the cube around the sphere itself: same centre, half-diagonal radius.
            sphere.Add(points.ToArray(), right);
            MathTests.Eq(11, 1, 1, sphere.Offset);
            // The cube around the sphere has half-side √3, so its half-diagonal is √3 · √3 = 3.
            // The moved points already lie inside it.
            Assert.Equal(3, sphere.Radius, 4);
        }

        [Fact]
        public void PlaneNormalizesAndSplitsPoints()
        {
            // The normal (0, 3, 4) has length 5, so normalising gives (0, 0.6, 0.8) and a distance
            // of 10 / 5 = 2.
            RXPlane plane = new RXPlane(0, 3, 4, 10);
            plane.Normalize();
            MathTests.Eq(0, 0.6f, 0.8f, plane.Normal);
            Assert.Equal(2, plane.Distance, 5);
            // 0.8 · -3 + 2 = -0.4, which is below zero, so the point is behind the plane.
            Assert.True(plane.IsPointBehindPlane(new RXVector3(0, 0, -3)));
            // 0.8 · -2.5 + 2 = 0. A point exactly on the plane does not count as behind it.
            Assert.False(plane.IsPointBehindPlane(new RXVector3(0, 0, -2.5f)));
            Assert.False(plane.IsPointBehindPlane(new RXVector3(0, 0, 0)));

            // A zero normal cannot be scaled to unit length. The assertion only pins that a point
            // is not reported behind such a plane.
            RXPlane flat = new RXPlane(0, 0, 0, -5);
            flat.Normalize();
            Assert.False(flat.IsPointBehindPlane(new RXVector3(1, 2, 3)));
        }

        [Fact]
        public void LinesHitSpheresAndBoxes()
        {
            // Against a sphere the line is endless, so a sphere past Pos2 is still hit.
            RXBoundingSphere sphere = Sphere(0, 0.5f, 0, 1);
            // The line y = 0 passes 0.5 from the sphere's centre, within its radius of 1, even
            // though both endpoints lie well before it.
            Assert.Equal(RXIntersection.Intersect, new RXLine(new RXVector3(-10, 0, 0), new RXVector3(-5, 0, 0)).Intersect(sphere));
            // The line at y = 2 passes 1.5 from the centre, beyond the radius of 1.
            Assert.Equal(RXIntersection.Outside, new RXLine(new RXVector3(-10, 2, 0), new RXVector3(10, 2, 0)).Intersect(sphere));

            // Against a box the segment is bounded.
            RXAABoundingBox box = Box(0, 0, 0, 1);
            RXLine through = new RXLine(new RXVector3(-5, 0.5f, 0), new RXVector3(5, 0.5f, 0));
            Assert.Equal(RXIntersection.Intersect, through.Intersect(box));
            // The position is where the segment enters the box, the face at x = -1 nearest Pos1.
            MathTests.Eq(-1, 0.5f, 0, through.IntersectPos(box));
            // A segment lying wholly inside the box counts as Intersect.
            Assert.Equal(RXIntersection.Intersect, new RXLine(new RXVector3(0, 0, 0), new RXVector3(0.5f, 0, 0)).Intersect(box));
            // The segment stops at x = -2, short of the face at -1. The endless line would hit the
            // box, but the bounded segment does not.
            Assert.Equal(RXIntersection.Outside, new RXLine(new RXVector3(-5, 0, 0), new RXVector3(-2, 0, 0)).Intersect(box));
            // Crosses the planes of two faces, but beside the box.
            RXLine beside = new RXLine(new RXVector3(-3, 0, 0.5f), new RXVector3(0.5f, 0, -3));
            Assert.Equal(RXIntersection.Outside, beside.Intersect(box));
            // A miss gives the zero vector.
            MathTests.Eq(0, 0, 0, beside.IntersectPos(box));
        }

        [Fact]
        public void FrustumFromTheCameraSortsSpheresAndBoxes()
        {
            EngineProbe.StartWith();
            // 90° high, 4:3 wide, near 1, far 500, looking along +X.
            RXCore.Camera.SetCamView(new RXVector3(0, 0, 0), new RXVector3(1, 0, 0), new RXVector3(0, 1, 0));
            RXFrustum frustum = RXCore.Camera.Frustum;

            // A 45° half-angle allows |y| up to 10 at x = 10, and 8 + 1 = 9 fits. The horizontal
            // limit is 10 · 4/3 ≈ 13.3, and 12 + 1 = 13 fits.
            Assert.Equal(RXIntersection.Inside, frustum.ContainsSphere(Sphere(10, 8, 12, 1)));
            // This sphere spans x from 0.5 to 1.5, across the near plane at 1, and is still
            // reported Inside. Only a sphere lying wholly before the near plane, like the one from
            // 0.4 to 0.6 below, is Outside.
            Assert.Equal(RXIntersection.Inside, frustum.ContainsSphere(Sphere(1, 0, 0, 0.5f)));
            foreach (RXBoundingSphere outside in new RXBoundingSphere[] { Sphere(-10, 0, 0, 1), Sphere(0.5f, 0, 0, 0.1f),
                Sphere(600, 0, 0, 1), Sphere(10, 15, 0, 1), Sphere(10, -15, 0, 1), Sphere(10, 0, 20, 1), Sphere(10, 0, -20, 1) })
                Assert.Equal(RXIntersection.Outside, frustum.ContainsSphere(outside));

            Assert.Equal(RXIntersection.Inside, frustum.ContainsAABox(Box(10, 0, 0, 1)));
            // Half-size 20 spans X from -10 to 30, across both the camera and the near plane.
            Assert.Equal(RXIntersection.Intersect, frustum.ContainsAABox(Box(10, 0, 0, 20)));
            Assert.Equal(RXIntersection.Outside, frustum.ContainsAABox(Box(-10, 0, 0, 1)));
            // The box spans Z from 19 to 21, past the horizontal limit of about 13.3 at x = 10.
            Assert.Equal(RXIntersection.Outside, frustum.ContainsAABox(Box(10, 0, 20, 1)));
        }
    }
}
