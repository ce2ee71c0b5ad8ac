/*
 * Loads a plain cube and a skinned, scaled strip from COLLADA files, then checks the geometry the
 * loader unpacks: positions, texcoords, offsets, bounds, material names, skin weights, bones and
 * bone animation. Each test starts the engine in a fresh folder holding only its named data files.
 * It then registers, in RXCore.EffectCache, an effect under the name the geometry asks for,
 * renders the mesh through an entity and counts the triangles the device drew. The last part of
 * the first test checks how a COLLADA colour element becomes a Color.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using Microsoft.DirectX.Direct3D;
using RXEngine;
using Xunit;

public class ColladaLoaderTests
{
    /// <summary>
    /// Compares component by component to four decimal places, because results that come out of
    /// matrix math are not exact floats.
    /// </summary>
    private static void Near(RXVector3 expected, RXVector3 actual)
    {
        Assert.Equal(expected.X, actual.X, 4);
        Assert.Equal(expected.Y, actual.Y, 4);
        Assert.Equal(expected.Z, actual.Z, 4);
    }

    /// <summary>
    /// An identity orientation at the origin leaves the mesh where the loader put it.
    /// </summary>
    private static RXStandartEntity Entity(RXMesh mesh)
    {
        RXStandartEntity entity = new RXStandartEntity();
        entity.Orientation = RXMatrix.Identity;
        entity.Position = new RXVector3(0, 0, 0);
        entity.Mesh = mesh;
        return entity;
    }

    [Fact]
    public void MeshCacheLoadsTheCubeOnceAndAnEntityRendersIt()
    {
        EngineProbe.StartWith("cube.dae", "cube.tga", "standard.fx");
        // RXCore's caches are static, so clearing them makes the first lookup below a real load,
        // which the log count relies on.
        RXCore.MeshCache.Clear();
        RXCore.TextureCache.Clear();
        RXMesh mesh = RXCore.MeshCache["cube.dae"];
        Assert.Same(mesh, RXCore.MeshCache["cube.dae"]);
        // Splitting the log on the message gives one more part than there are occurrences. A count
        // of 1 shows the second lookup came from the cache.
        Assert.Equal(1, TestEngine.Log().Split(new string[] { "Loading :cube.dae" }, 0).Length - 1);
        Assert.Throws<FileNotFoundException>(() => RXCore.MeshCache["missing.dae"]);

        Assert.Equal("cube", mesh.Name);
        Assert.Equal(new string[] { "cube-geometry" }, mesh.Geometries.Keys.ToArray());
        RXGeometry geometry = mesh.Geometries["cube-geometry"];
        // 36 corners are 6 faces × 2 triangles × 3. The Indices array is empty, so the triangles
        // are stored unindexed.
        Assert.Equal(36, geometry.Positions.Length);
        Assert.Empty(geometry.Indices);
        Assert.Null(geometry.SkinIndices);
        Assert.Empty(mesh.Bones);
        Assert.Equal(0, mesh.NumberOfAnimations);
        // The first triangle's corners in p order, texcoords as (s, 1 - t).
        Near(new RXVector3(-1, -1, 1), geometry.Positions[0]);
        Near(new RXVector3(1, 1, 1), geometry.Positions[2]);
        Near(new RXVector3(0, 0, 1), geometry.Normals[0]);
        Assert.Equal(new RXVector2(0, 1), geometry.TexCoords[0]);
        Assert.Equal(new RXVector2(1, 0), geometry.TexCoords[2]);
        // The node matrix is written for column vectors; the offset carries it in the last row.
        Near(new RXVector3(5, 2, -3), new RXVector3(geometry.Offset.M41, geometry.Offset.M42, geometry.Offset.M43));
        Near(new RXVector3(0, 0, 0), new RXVector3(geometry.Offset.M14, geometry.Offset.M24, geometry.Offset.M34));
        // The box centre carries the node's translation, and the half-size (1, 1, 1) fits a cube
        // spanning -1 to 1.
        Near(new RXVector3(5, 2, -3), mesh.BoundingBox.Offset);
        Near(new RXVector3(1, 1, 1), mesh.BoundingBox.Extend);
        Near(new RXVector3(5, 2, -3), mesh.BoundingSphere.Offset);
        // 1.7321 ≈ √3, the half-diagonal of that 2-unit cube.
        Assert.Equal(1.7321f, mesh.BoundingSphere.Radius, 4);

        Assert.Equal("standard.fx", geometry.Effect);
        Assert.Equal("cube.tga", geometry.DiffuseTexture);
        // Texture slots the file leaves unset come back as empty strings, not null.
        Assert.Equal("", geometry.SurfaceTexture);
        Assert.Equal("", geometry.NormalTexture);
        // The parameter holds the same Texture object the cache hands out.
        Assert.Same(RXCore.TextureCache["cube.tga"], geometry.ParamList["DiffuseMap"]);
        Assert.Equal(new string[] { "standard.fx", "cube.tga", "", "" },
            new string[] { mesh.Effect, mesh.DiffuseTexture, mesh.SurfaceTexture, mesh.NormalTexture });

        // The effect is registered under "standard.fx", the name the geometry's Effect gives.
        RXEffect effect = EngineProbe.LoadEffect("standard.fx", "standard.fx");
        int drawn = EngineProbe.Drawn(PrimitiveType.TriangleList);
        RXStandartEntity entity = Entity(mesh);
        // A mesh set again replaces its texture entries.
        entity.Mesh = mesh;
        entity.Render();
        // 36 corners make 12 triangles.
        Assert.Equal(drawn + 12, EngineProbe.Drawn(PrimitiveType.TriangleList));
        Assert.Same(RXCore.TextureCache["cube.tga"], EngineProbe.Value(effect, "DiffuseMap"));

        // An effect's colour is RGBA from 0 to 1.
        XmlDocument doc = new XmlDocument();
        doc.LoadXml("<specular xmlns='http://www.collada.org/2005/11/COLLADASchema'><color>0.2 0.4 0.6 0.8</color></specular>");
        XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
        nsmgr.AddNamespace("colladans", "http://www.collada.org/2005/11/COLLADASchema");
        // Each channel is multiplied by 255: alpha 0.8 gives 204, red 0.2 gives 51, green 0.4
        // gives 102 and blue 0.6 gives 153.
        Assert.Equal(Color.FromArgb(204, 51, 102, 153), new ColladaEffectProp(doc.DocumentElement, nsmgr).color);
    }

    [Fact]
    public void ScaledStripKeepsItsSkinBonesAndAnimation()
    {
        EngineProbe.StartWith("strip.dae", "strip.tga", "strip_gloss.tga", "standard.fx");
        // The loader is called directly with a scale of 2, bypassing the mesh cache.
        RXMesh mesh = RXColladaLoader.Load("strip.dae", RXCore.RXDevice, 2);
        RXGeometry geometry = mesh.Geometries["strip-geometry"];
        Assert.Equal(12, geometry.Positions.Length);
        // Through the bind shape (0.5 along Z), then scaled by 2.
        Near(new RXVector3(0, 0, 1), geometry.Positions[0]);
        Near(new RXVector3(2, 4, 1), geometry.Positions[8]);
        Near(new RXVector3(1, 2, 1), mesh.BoundingBox.Offset);
        // All positions end at z = 1 and span x 0 to 2 and y 0 to 4. That gives a centre of (1, 2,
        // 1) and a Z half-size of 0.
        Near(new RXVector3(1, 2, 0), mesh.BoundingBox.Extend);
        // Three texcoord values per vertex; vertex 3 at corner 2, vertex 5 at corner 8.
        Assert.Equal(new RXVector2(1, 0.5f), geometry.TexCoords[2]);
        Assert.Equal(new RXVector2(1, 0), geometry.TexCoords[8]);

        // Vertex 3 has four influences and keeps three; vertex 2 two; vertex 5 one.
        Near(new RXVector3(0, 1, 0), geometry.SkinIndices[2]);
        // The kept weights sum to 0.9, so the dropped fourth influence is not spread over the
        // others.
        Near(new RXVector3(0.4f, 0.3f, 0.2f), geometry.SkinWeights[2]);
        Near(new RXVector3(0, 1, 0), geometry.SkinIndices[5]);
        // Unused slots are zero in both the index and the weight.
        Near(new RXVector3(0.5f, 0.5f, 0), geometry.SkinWeights[5]);
        Near(new RXVector3(1, 0, 0), geometry.SkinIndices[8]);
        Near(new RXVector3(1, 0, 0), geometry.SkinWeights[8]);

        Assert.Equal("skinned.fx", geometry.Effect);
        Assert.Equal("strip_gloss.tga", mesh.SurfaceTexture);
        Assert.Same(RXCore.TextureCache["strip_gloss.tga"], geometry.ParamList["SurfaceMap"]);

        Assert.Equal(2, mesh.Bones.Count);
        Assert.Null(mesh.Bones[0].parent);
        Assert.Same(mesh.Bones[0], mesh.Bones[1].parent);
        Assert.Equal(3, mesh.NumberOfAnimations);
        // At 2 frames per second, key 1 falls at 0.5 s.
        Assert.Equal(2, mesh.Framerate);

        // bone2 turns 90 degrees about Z at key 1 (0.5 s): the strip's top corner (0, 4, 1)
        // bends over to (-2, 2, 1); bone1 stays put.
        RXCore.Timer.Start();
        RXMatrix[] key0 = mesh.GetBoneMatrices(RXMatrix.Identity);
        Near(new RXVector3(0, 4, 1), new RXVector3(0, 4, 1) * key0[1]);
        // The 700 ms sleep carries the timer past key 1 before the update.
        Thread.Sleep(700);
        RXCore.Timer.Update();
        RXMatrix[] key1 = mesh.GetBoneMatrices(RXMatrix.Identity);
        // Bone 1 turns about (0, 2): the top corner's offset (0, 2) turns 90° to (-2, 0), which
        // lands at (-2, 2).
        Near(new RXVector3(-2, 2, 1), new RXVector3(0, 4, 1) * key1[1]);
        Near(new RXVector3(0, 4, 1), new RXVector3(0, 4, 1) * key1[0]);

        // The stand-in compiles no shader, so standard.fx serves as the strip's skinned.fx.
        EngineProbe.LoadEffect("skinned.fx", "standard.fx");
        int drawn = EngineProbe.Drawn(PrimitiveType.TriangleList);
        RXStandartEntity entity = Entity(mesh);
        entity.Render();
        // The strip's 12 corners make 4 triangles.
        Assert.Equal(drawn + 4, EngineProbe.Drawn(PrimitiveType.TriangleList));
        // There is one skinning matrix for each of the two bones.
        Assert.Equal(2, ((RXMatrix[])entity.ParamList["SkinnedMatrices"]).Length);
    }
}
