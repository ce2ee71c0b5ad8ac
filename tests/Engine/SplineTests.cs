/*
 * Checks the one-, two- and three-dimensional cardinal splines. Each passes through its points at
 * its keys, and the three agree component by component. Values between keys match a hand-worked
 * blend. Keys are parameter values in [0, 1], one per point, and a tension of 0 or only two points
 * give straight lines.
 */
using System.Collections.Generic;
using RXEngine;
using Xunit;

namespace Tests.Engine
{
    public class SplineTests
    {
        /// <summary>
        /// Uneven spacing, with segments of 0.2, 0.4 and 0.4.
        /// </summary>
        private static readonly float[] Keys = { 0, 0.2f, 0.6f, 1 };

        [Fact]
        public void CardinalSplinesPassThroughTheirPointsAtTheirKeys()
        {
            float[] xs = { 2, 5, 3, 8 };
            RXSpline1 s1 = new RXSpline1(new List<float>(xs), new List<float>(Keys), 0.5f);
            List<RXVector2> p2 = new List<RXVector2>();
            List<RXVector3> p3 = new List<RXVector3>();
            for (int i = 0; i < 4; i++)
            {
                p2.Add(new RXVector2(xs[i], i));
                p3.Add(new RXVector3(xs[i], i, 1));
            }
            RXSpline2 s2 = new RXSpline2(p2, new List<float>(Keys), 0.5f);
            RXSpline3 s3 = new RXSpline3(p3, new List<float>(Keys), 0.5f);

            for (int i = 0; i < 4; i++)
            {
                Assert.Equal(xs[i], s1.GetPointAt(Keys[i]), 4);
                Assert.Equal(xs[i], s2.GetPointAt(Keys[i]).X, 4);
                Assert.Equal(i, s2.GetPointAt(Keys[i]).Y, 4);
                MathTests.Eq(xs[i], i, 1, s3.GetPointAt(Keys[i]));
            }

            // Halfway from 5 to 3 with tension 0.5 (s = 0.25): 0.53125 * (5 + 3) - 0.03125 * (2 + 8).
            Assert.Equal(3.9375, s1.GetPointAt(0.4f), 4);
            // 0.53125 * 8 = 4.25 and 0.03125 * 10 = 0.3125, giving 3.9375. Y is halfway between 1
            // and 2.
            MathTests.Eq(3.9375f, 1.5f, 1, s3.GetPointAt(0.4f));
            // The three splines agree, and with mirrored end points halfway through an end segment
            // of evenly spaced points is their midpoint too.
            foreach (float u in new float[] { 0.1f, 0.4f, 0.9f })
            {
                Assert.Equal(s1.GetPointAt(u), s2.GetPointAt(u).X, 4);
                Assert.Equal(s3.GetPointAt(u).Y, s2.GetPointAt(u).Y, 4);
            }
            // 0.1 is halfway through the first segment, where Y runs from 0 to 1.
            Assert.Equal(0.5, s2.GetPointAt(0.1f).Y, 4);
            // 0.8 is halfway through the last segment, where Y runs from 2 to 3.
            Assert.Equal(2.5, s3.GetPointAt(0.8f).Y, 4);
        }

        [Fact]
        public void TwoPointsOrZeroTensionGoStraight()
        {
            RXSpline1 two = new RXSpline1(new List<float> { 2, 6 }, new List<float> { 0, 1 }, 0.5f);
            Assert.Equal(2, two.GetPointAt(0));
            // With two points the curve is the straight line from 2 to 6, so a quarter of the way
            // gives 3.
            Assert.Equal(3, two.GetPointAt(0.25f), 5);
            RXSpline1 flat = new RXSpline1(new List<float> { 0, 10, 0 }, new List<float> { 0, 0.5f, 1 }, 0);
            // Halfway from 10 back to 0 is 5.
            Assert.Equal(5, flat.GetPointAt(0.75f), 5);

            RXSpline2 two2 = new RXSpline2(new List<RXVector2> { new RXVector2(0, 4), new RXVector2(2, 0) }, new List<float> { 0, 1 }, 0.5f);
            Assert.Equal(4, two2.GetPointAt(0).Y);
            // X runs from 0 to 2, so halfway is 1.
            Assert.Equal(1, two2.GetPointAt(0.5f).X, 5);
            RXSpline2 flat2 = new RXSpline2(new List<RXVector2> { new RXVector2(0, 0), new RXVector2(10, 0), new RXVector2(0, 0) }, new List<float> { 0, 0.5f, 1 }, 0);
            Assert.Equal(5, flat2.GetPointAt(0.75f).X, 5);

            RXSpline3 flat3 = new RXSpline3(new List<RXVector3> { new RXVector3(0, 0, 0), new RXVector3(10, 0, 10), new RXVector3(0, 0, 0) }, new List<float> { 0, 0.5f, 1 }, 0);
            // Halfway from (10, 0, 10) back to the origin.
            MathTests.Eq(5, 0, 5, flat3.GetPointAt(0.75f));
            MathTests.Eq(0, 0, 0, flat3.GetPointAt(0));
        }
    }
}
