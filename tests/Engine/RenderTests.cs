/*
 * Checks what the engine hands the Direct3D device when it draws: primitive counts per type,
 * vertex declarations, bound streams and strides, effect parameters and device state afterward.
 * EngineProbe starts the engine and reads counters and device state back. Usages turns a
 * declaration into stream:offset:usage strings, so whole layouts compare as one string. Counters
 * accumulate across draws, so each check reads a count before drawing and compares the difference.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using RXEngine;
using Xunit;

public class RenderTests
{
    private static string Usages(VertexElement[] elements)
    {
        // Elements on stream 255 are skipped. The multi-stream test shows the last element carries
        // that stream number, marking the end of the list.
        return string.Join(" ", elements.Where(e => e.Stream != 255)
            .Select(e => e.Stream + ":" + e.Offset + ":" + e.DeclarationUsage + e.UsageIndex));
    }

    [Fact]
    public void ImmediateRendererDrawsOneLinePerVertexPair()
    {
        EngineProbe.StartWith();
        RXImmediateRenderer renderer = RXCore.IMRenderer;
        RXColor red = new RXColor(255, 0, 0);
        int lines = EngineProbe.Drawn(PrimitiveType.LineList);
        renderer.RenderAABox(new RXVector3(0, 0, 0), new RXVector3(1, 2, 3), red);
        // A box has 12 edges, each drawn as one line.
        Assert.Equal(lines += 12, EngineProbe.Drawn(PrimitiveType.LineList));
        renderer.RenderFrustum(RXCore.Camera.ViewProjection, red);
        // A frustum also has 12 edges.
        Assert.Equal(lines += 12, EngineProbe.Drawn(PrimitiveType.LineList));
        // 64 segments to a circle, two circles of 16 to a sphere; stepping the angle in floats
        // may add an overlapping one.
        renderer.RenderCircle(new RXCircle(new RXVector3(0, 0, 0), 1), red);
        Assert.InRange(EngineProbe.Drawn(PrimitiveType.LineList) - lines, 64, 65);
        lines = EngineProbe.Drawn(PrimitiveType.LineList);
        renderer.RenderSphere(new RXVector3(0, 0, 0), 1, red);
        Assert.InRange(EngineProbe.Drawn(PrimitiveType.LineList) - lines, 2 * 16, 2 * 17);
        lines = EngineProbe.Drawn(PrimitiveType.LineList);
        // Positions on stream 0 and colours on stream 1; lighting is back on after each batch.
        Assert.Equal("0:0:Position0 1:0:Color0", Usages(EngineProbe.Declaration()));
        Assert.True(RXCore.RXDevice.RenderState.Lighting);

        // Queued points and lines are drawn once, with depth testing off until they are done.
        int points = EngineProbe.Drawn(PrimitiveType.PointList);
        renderer.Points.Add(new RXVector3(1, 0, 0));
        renderer.Points.Add(new RXVector3(2, 0, 0));
        renderer.Lines.Add(new RXLine(new RXVector3(0, 0, 0), new RXVector3(1, 1, 1)));
        renderer.RenderBuffer();
        // The second call adds nothing to the counts, so the first call must empty Points and
        // Lines.
        renderer.RenderBuffer();
        // Two queued points give two points, and one queued line gives one line.
        Assert.Equal(points + 2, EngineProbe.Drawn(PrimitiveType.PointList));
        Assert.Equal(lines + 1, EngineProbe.Drawn(PrimitiveType.LineList));
        Assert.True(RXCore.RXDevice.RenderState.ZBufferEnable);

        // Without a device a helper still has its vertex lists, so it draws nothing and does not throw.
        System.Reflection.FieldInfo device = typeof(RXCore).GetField("mDevice", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
        object current = device.GetValue(null);
        device.SetValue(null, null);
        try
        {
            new RXImmediateRenderer().RenderCircle(new RXCircle(new RXVector3(0, 0, 0), 1), red);
        }
        finally
        {
            device.SetValue(null, current);
        }
    }

    [Fact]
    public void DeclarationsLayOutComponentsPerStream()
    {
        EngineProbe.StartWith();
        RXVertexDescription vertex = new RXVertexDescription();
        vertex.PushComponent(RXNormal.GetComponentDescription());
        vertex.PushComponent(RXTexCoord2.GetComponentDescription());
        vertex.PushComponent(RXTangent.GetComponentDescription());
        // The normal takes 12 bytes, the two-float texture coordinate 8 and the tangent 16,
        // totalling 36. The same sizes give the offsets 0, 12 and 20.
        Assert.Equal(36, vertex.VertexSize);
        Assert.Equal("0:0:Normal0 0:12:TextureCoordinate0 0:20:Tangent0", Usages(vertex.CreateDeclaration().Elements));

        // Texture coordinates are numbered across streams; offsets start again in each stream
        // unless the streams are interleaved.
        List<RXVertexDescription> streams = new List<RXVertexDescription>
        {
            RXTexCoord2.GetVertexDescription(), RXPosition.GetVertexDescription(), RXTexCoord3.GetVertexDescription()
        };
        // Each description gets its own stream with offsets from 0, and the second texture
        // coordinate is numbered 1.
        Assert.Equal("0:0:TextureCoordinate0 1:0:Position0 2:0:TextureCoordinate1",
            Usages(RXVertexDescription.CreateMultiStreamDecl(streams).Elements));
        // Interleaved offsets run on: 8 after the two-float coordinate and 20 after the 12-byte
        // position.
        Assert.Equal("0:0:TextureCoordinate0 0:8:Position0 0:20:TextureCoordinate1",
            Usages(RXVertexDescription.CreateSingleStreamDecl(streams).Elements));
        // 8 + 12 + 12 = 32 bytes for the combined vertex.
        Assert.Equal(32, RXVertexDescription.CreateCompoundDesc(streams).VertexSize);
        Assert.Equal(255, RXVertexDescription.CreateMultiStreamDecl(streams).Elements.Last().Stream);
    }

    [Fact]
    public void VertexBufferDrawsWhatItsVertexCountMakes()
    {
        EngineProbe.StartWith();
        // Twelve positions of 12 bytes each, and Copy fills all twelve.
        RXVertexBuffer buffer = new RXVertexBuffer(RXPosition.GetVertexDescription(), 12, typeof(RXVector3), Pool.Default);
        buffer.Copy(new RXVector3[12]);
        Assert.True(buffer.CreateVertexDecl());
        buffer.Activate();
        int stride;
        // Stream 0 holds the twelve vertices with a stride of 12, the size of one RXVector3.
        Assert.Equal(12, EngineProbe.Stream(0, out stride).Length);
        Assert.Equal(12, stride);
        Assert.Equal("0:0:Position0", Usages(EngineProbe.Declaration()));

        int[] before = new int[] { EngineProbe.Drawn(PrimitiveType.TriangleList), EngineProbe.Drawn(PrimitiveType.TriangleStrip),
            EngineProbe.Drawn(PrimitiveType.LineList), EngineProbe.Drawn(PrimitiveType.LineStrip), EngineProbe.Drawn(PrimitiveType.PointList) };
        buffer.Render(PrimitiveType.TriangleList);
        buffer.Render(PrimitiveType.TriangleStrip);
        buffer.Render(PrimitiveType.LineList);
        buffer.Render(PrimitiveType.LineStrip);
        buffer.Render(PrimitiveType.PointList);
        // From 12 vertices, a triangle list gives 12/3 = 4 and a strip 12 - 2 = 10. A line list
        // gives 12/2 = 6 and a strip 12 - 1 = 11. The point count is asserted to stay as before.
        Assert.Equal(new int[] { before[0] + 4, before[1] + 10, before[2] + 6, before[3] + 11, before[4] },
            new int[] { EngineProbe.Drawn(PrimitiveType.TriangleList), EngineProbe.Drawn(PrimitiveType.TriangleStrip),
                EngineProbe.Drawn(PrimitiveType.LineList), EngineProbe.Drawn(PrimitiveType.LineStrip), EngineProbe.Drawn(PrimitiveType.PointList) });
    }

    [Fact]
    public void GeometryBindsOneStreamPerArrayAndDrawsListsOrIndexedStrips()
    {
        EngineProbe.StartWith();
        RXGeometry geometry = new RXGeometry(new RXMesh());
        geometry.Positions = new RXVector3[] { new RXVector3(0, 0, 0), new RXVector3(1, 0, 0), new RXVector3(0, 1, 0),
            new RXVector3(1, 1, 0), new RXVector3(2, 0, 0), new RXVector3(2, 1, 0) };
        geometry.Normals = new RXVector3[6];
        // Tangents and Indices are empty arrays, and the declaration below has no stream for them.
        geometry.Tangents = new RXVector4[0];
        geometry.TexCoords = new RXVector2[6];
        geometry.SkinIndices = new RXVector3[6];
        geometry.SkinWeights = new RXVector3[6];
        geometry.Indices = new int[0];
        Assert.True(geometry.Init(false));
        geometry.Activate();
        Assert.Equal("0:0:Position0 1:0:Normal0 2:0:TextureCoordinate0 3:0:BlendWeight0 4:0:BlendIndices0",
            Usages(EngineProbe.Declaration()));
        int stride;
        Assert.Equal(geometry.Positions, (RXVector3[])EngineProbe.Stream(0, out stride));
        Assert.Equal(12, stride);
        EngineProbe.Stream(2, out stride);
        // Texture coordinates sit on stream 2 with a stride of 8, two floats.
        Assert.Equal(8, stride);
        int triangles = EngineProbe.Drawn(PrimitiveType.TriangleList);
        geometry.Render();
        // Six positions without indices make 6/3 = 2 triangles.
        Assert.Equal(triangles + 2, EngineProbe.Drawn(PrimitiveType.TriangleList));

        RXGeometry strip = new RXGeometry(new RXMesh());
        strip.Positions = geometry.Positions;
        strip.Indices = new int[] { 0, 1, 2, 3, 4, 5 };
        strip.RenderIndexed = true;
        Assert.True(strip.Init(false));
        strip.Activate();
        Assert.NotNull(RXCore.RXDevice.Indices);
        // Only positions were set, so only Position0 is declared.
        Assert.Equal("0:0:Position0", Usages(EngineProbe.Declaration()));
        int strips = EngineProbe.Drawn(PrimitiveType.TriangleStrip);
        strip.Render();
        // Six indices drawn as a strip give 6 - 2 = 4 triangles.
        Assert.Equal(strips + 4, EngineProbe.Drawn(PrimitiveType.TriangleStrip));
    }

    [Fact]
    public void QuadsDrawTwoTrianglesFromPositionAndTexcoordStreams()
    {
        EngineProbe.StartWith();
        foreach (RXRenderableElement quad in new RXRenderableElement[] { new RXFSQuad(), new RXSAQuad(4) })
        {
            int strips = EngineProbe.Drawn(PrimitiveType.TriangleStrip);
            quad.Render();
            Assert.Equal(strips + 2, EngineProbe.Drawn(PrimitiveType.TriangleStrip));
            Assert.Equal("0:0:Position0 1:0:TextureCoordinate0", Usages(EngineProbe.Declaration()));
            int stride;
            RXVector3[] positions = (RXVector3[])EngineProbe.Stream(0, out stride);
            RXVector2[] texcoords = (RXVector2[])EngineProbe.Stream(1, out stride);
            // The full-screen quad spans -1 to 1, and RXSAQuad(4) spans -2 to 2.
            float edge = quad is RXFSQuad ? 1 : 2;
            Assert.Equal(new RXVector3(-edge, -edge, 0), positions[0]);
            Assert.Equal(new RXVector3(edge, edge, 0), positions[3]);
            // The lower-left corner gets texture coordinate (0, 1) and the upper-right corner (1,
            // 0).
            Assert.Equal(new RXVector2(0, 1), texcoords[0]);
            Assert.Equal(new RXVector2(1, 0), texcoords[3]);
        }
    }

    [Fact]
    public void ParticleSystemDrawsTwoTrianglesPerParticle()
    {
        EngineProbe.StartWith();
        RXParticleSystem system = new RXParticleSystem(3);
        system.Init();
        RXParticle[] particles = new RXParticle[3];
        for (int i = 0; i < 3; i++)
        {
            particles[i].Postion = new RXVector3(i, 0, 0);
            particles[i].Color = new RXVector4(1, 0, 0, i);
        }
        system.Particles = particles;
        int triangles = EngineProbe.Drawn(PrimitiveType.TriangleList);
        system.Render();
        // Three particles at two triangles each give 6.
        Assert.Equal(triangles + 6, EngineProbe.Drawn(PrimitiveType.TriangleList));
        Assert.Equal("0:0:Position0 1:0:TextureCoordinate0 2:0:TextureCoordinate1 3:0:TextureCoordinate2 4:0:TextureCoordinate3",
            Usages(EngineProbe.Declaration()));
        // Each particle's position and colour fill its six vertices.
        int stride;
        RXVector3[] positions = (RXVector3[])EngineProbe.Stream(2, out stride);
        RXVector4[] colors = (RXVector4[])EngineProbe.Stream(3, out stride);
        // Each particle fills six vertices: 0 to 5 carry particle 0, 6 to 11 particle 1 and 12 to
        // 17 particle 2. So colors[17] is particle 2's last vertex, with alpha 2.
        Assert.Equal(new RXVector3(1, 0, 0), positions[6]);
        Assert.Equal(new RXVector3(1, 0, 0), positions[11]);
        Assert.Equal(new RXVector3(2, 0, 0), positions[12]);
        Assert.Equal(new RXVector4(1, 0, 0, 2), colors[17]);
        // The colour stream holds RXVector4 values of 16 bytes each.
        Assert.Equal(16, stride);
    }

    private static RXStandartEntity Cube(RXVector3 position)
    {
        RXStandartEntity entity = new RXStandartEntity();
        entity.Orientation = RXMatrix.Identity;
        entity.Position = position;
        // The mesh is looked up in MeshCache under the file name handed to EngineProbe.StartWith.
        entity.Mesh = RXCore.MeshCache["cube.dae"];
        return entity;
    }

    [Fact]
    public void EntityHandsPlainAndShadowmapLightsToTheEffectApart()
    {
        EngineProbe.StartWith("cube.dae", "cube.tga", "standard.fx");
        RXCore.MeshCache.Clear();
        RXEffect effect = EngineProbe.LoadEffect("standard.fx", "standard.fx");
        RXStandartEntity entity = Cube(new RXVector3(1, 0, 0));
        RXShadowmapLight shadow = new RXShadowmapLight("lamp", new RXVector3(0, 9, 0), 20, Color.White, 1, 0, 64);
        entity.Lights.Add(new RXLight("fire", new RXVector3(3, 4, 5), 10, Color.Red, 1, 0.5f));
        entity.Lights.Add(shadow);
        int triangles = EngineProbe.Drawn(PrimitiveType.TriangleList);
        entity.Render();
        // The cube draws 12 triangles, two per face.
        Assert.Equal(triangles + 12, EngineProbe.Drawn(PrimitiveType.TriangleList));

        // The plain light and the shadowmap light are counted apart, one each, and each fills its
        // own array.
        Assert.Equal(1, EngineProbe.Value(effect, "NumLights"));
        Assert.Equal(1, EngineProbe.Value(effect, "NumShadowmap"));
        // Positions go out as points with w = 1.
        Assert.Equal(new Vector4(3, 4, 5, 1), EngineProbe.Value(effect, "LightArray[0].Pos"));
        Assert.Equal(0.5f, EngineProbe.Value(effect, "LightArray[0].Ambient"));
        // There is only one plain light, so slot 1 stays unset.
        Assert.Null(EngineProbe.Value(effect, "LightArray[1].Pos"));
        Assert.Equal(new Vector4(0, 9, 0, 1), EngineProbe.Value(effect, "ShadowMapLightArray[0].Pos"));
        Assert.Same(shadow.Shadowmap, EngineProbe.Value(effect, "Shadowmap0"));
        // World is the geometry's offset (5, 2, -3) then the entity's place.
        Assert.Equal(6, ((Matrix)EngineProbe.Value(effect, "World")).M41);
        // The offset x of 5 plus the entity's x of 1 gives 6, and the same World is left on
        // RXCore.
        Assert.Equal(6, RXCore.World.M41);
    }

    [Fact]
    public void ShadowmapLightDrawsTheSceneIntoSixCubeFacesAndRestoresTheDevice()
    {
        EngineProbe.StartWith("cube.dae", "cube.tga", "shadow.fx");
        RXCore.MeshCache.Clear();
        RXEffect effect = EngineProbe.LoadEffect("shadow.fx", "shadow.fx");
        RXQuadTree tree = new RXQuadTree(2, 100, RXAxis.YAxis, 100);
        tree.VFC = false;
        tree.AddObject(Cube(new RXVector3(0, 0, 0)));
        tree.AddObject(Cube(new RXVector3(10, 0, 0)));
        RXShadowmapLight light = new RXShadowmapLight("lamp", new RXVector3(1, 2, 3), 20, Color.White, 1, 0, 64);
        Surface target = RXCore.RXDevice.GetRenderTarget(0);
        Surface depth = RXCore.RXDevice.DepthStencilSurface;
        // A non-default cull mode is set before rendering so the last assertion can show the light
        // puts it back.
        RXCore.RXDevice.RenderState.CullMode = Cull.None;

        int triangles = EngineProbe.Drawn(PrimitiveType.TriangleList);
        light.RenderShadowmap(tree);
        // Six cube faces, times two cubes, times 12 triangles per cube.
        Assert.Equal(triangles + 6 * 2 * 12, EngineProbe.Drawn(PrimitiveType.TriangleList));
        Assert.Equal(new Vector4(1, 2, 3, 1), EngineProbe.Value(effect, "LightPos"));
        // The original render target and depth surface are the same objects after rendering.
        Assert.Same(target, RXCore.RXDevice.GetRenderTarget(0));
        Assert.Same(depth, RXCore.RXDevice.DepthStencilSurface);
        Assert.Equal(Cull.None, RXCore.RXDevice.RenderState.CullMode);
    }
}
