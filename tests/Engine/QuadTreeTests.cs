/*
 * Drives RXQuadTree through adding and removing objects and lights, moving a light, and culling
 * against the camera frustum. A minimal renderable with a bounding box centred on (x, 0, z) lets
 * the test place objects on chosen leaves. The assertions read back which nodes hold each object,
 * which lights and objects link to each other in both directions, and what GetRenderObjects
 * returns. The test ends by moving a light along a spline through a path class.
 */
using System.Collections.Generic;
using System.Drawing;
using RXEngine;
using Xunit;

namespace Tests.Engine
{
    public class QuadTreeTests
    {
        private class Thing : RXRenderableElement
        {
            public Thing(float x, float z, float extend)
            {
                // The box is built from extend on all three axes and then centred at (x, 0, z).
                mBBox = new RXAABoundingBox(new RXVector3(extend, extend, extend), new RXVector3());
                mBBox.Center = new RXVector3(x, 0, z);
            }

            public override void Render()
            {
            }
        }

        [Fact]
        public void TreeLinksObjectsAndLightsInItsLeavesAndCullsByTheFrustum()
        {
            EngineProbe.StartWith();
            // Depth 2 over 100 x 100: sixteen leaves of 25 x 25.
            RXQuadTree tree = new RXQuadTree(2, 100, RXAxis.YAxis, 20);
            Thing a = new Thing(30, 30, 1);
            Thing middle = new Thing(0, 0, 1);
            Thing far = new Thing(-30, -30, 1);
            tree.AddObject(a);
            tree.AddObject(middle);
            tree.AddObject(far);
            // At (30, 30) with extent 1, the box lies inside the single leaf spanning 25 to 50 on
            // both axes.
            Assert.Single(a.Nodes);
            Assert.True(a.Nodes[0].mLeaf);
            // At the origin the box straddles the corner where four leaves meet, so it is linked
            // into all four.
            Assert.Equal(4, middle.Nodes.Count);

            // A light links both ways with the objects of the leaves it reaches.
            RXLight light = new RXLight("point", new RXVector3(30, 0, 30), 2, Color.White, 1, 0);
            tree.AddLight(light);
            // The light at (30, 30) with range 2 reaches only a's leaf, so middle gets no light.
            Assert.Equal(new RXRenderableElement[] { a }, light.Objects);
            Assert.Equal(new RXLight[] { light }, a.Lights);
            Assert.Empty(middle.Lights);
            // An object added later finds the light already there.
            Thing b = new Thing(32, 32, 1);
            tree.AddObject(b);
            Assert.Equal(new RXLight[] { light }, b.Lights);
            Assert.Contains(b, light.Objects);

            // Moving the light registers it again at its new place.
            light.Position = new RXVector3(-30, 0, -30);
            // Setting Position removes the old links as well as adding new ones, and the tree
            // holds the light only once.
            Assert.Empty(a.Lights);
            Assert.Empty(b.Lights);
            Assert.Equal(new RXRenderableElement[] { far }, light.Objects);
            Assert.Equal(new RXLight[] { light }, far.Lights);
            Assert.Single(tree.Lights);

            tree.RemoveObject(far);
            Assert.Empty(far.Nodes);
            Assert.Empty(far.Lights);
            Assert.Empty(light.Objects);
            // a, middle and b remain.
            Assert.Equal(3, tree.NumberOfObjects);
            tree.AddObject(far);

            // Looking along +Z from (30,0,-10): the leaves behind the camera are culled.
            RXCore.Camera.SetCamView(new RXVector3(30, 0, -10), new RXVector3(30, 0, 30), new RXVector3(0, 1, 0));
            // With the camera at z = -10 facing +Z, far at (-30, -30) is culled while a, b and
            // middle are returned.
            var seen = tree.GetRenderObjects();
            Assert.Equal(3, seen.Count);
            Assert.DoesNotContain(far, seen);
            // With VFC off, every object is returned.
            tree.VFC = false;
            Assert.Equal(4, tree.GetRenderObjects().Count);

            tree.RemoveLight(light);
            Assert.Empty(tree.Lights);
            Assert.Empty(far.Lights);

            // A path of a class derived from RXLightPath moves the light too.
            light.SetPath(new EndedPath(new RXSpline3(new List<RXVector3> { new RXVector3(0, 0, 0), new RXVector3(10, 20, 30) }, new List<float> { 0, 1 }, 0)));
            // One update moves the light to (10, 20, 30), the spline's last point.
            light.Update();
            MathTests.Eq(10, 20, 30, light.Position);
        }

        private class EndedPath : RXLightPath
        {
            public EndedPath(RXSpline3 spline)
                : base(-1, 0, spline)
            {
            }
        }
    }
}
