/*
 * Loads small effect files through RXEffect and reads the raw Direct3D values back with
 * EngineProbe. It checks how parameters split into object, world and camera groups, and how
 * SetEffect, SetParam and SetGlobalParam convert engine types. It also checks how the static Lock
 * stops the passes of every effect. The last test covers the rule that the texture and effect
 * caches load each file once and keep no entry for a file that failed.
 */
using System.Collections.Generic;
using System.IO;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using RXEngine;
using Xunit;

public class EffectTests
{
    [Fact]
    public void LoadSortsParametersBySemantic()
    {
        EngineProbe.StartWith("effect.fx");
        // LoadEffect also registers the effect in RXCore.EffectCache under the given name.
        RXEffect effect = EngineProbe.LoadEffect("effect.fx", "effect.fx");
        RXCore.World = RXMatrix.TranslationMatrix(new RXVector3(1, 2, 3));

        // Object semantics are the ones SetEffect asks for: a short list names each missing one
        // and sets nothing, not even the world matrices.
        effect.SetEffect(new Dictionary<string, object> { { "Count", 3 } });
        string log = TestEngine.Log();
        foreach (string name in new string[] { "DiffuseMap", "Color", "Direction", "Bone", "Glow", "Size" })
            Assert.Contains("Missing Parameter:" + name + "\n", log);
        Assert.DoesNotContain("Missing Parameter:Count", log);
        Assert.DoesNotContain("Missing Parameter:View", log);
        Assert.DoesNotContain("Missing Parameter:World", log);
        Assert.DoesNotContain("Missing Parameter:Unused", log);
        // Count was supplied, yet even it stays unset when the list is short.
        Assert.Null(EngineProbe.Value(effect, "Count"));
        Assert.Null(EngineProbe.Value(effect, "World"));

        // World semantics follow RXCore.World; camera semantics are set only by SetGlobalParam.
        effect.SetEffect();
        Assert.Equal(DXMath.ToDXMatrix(RXCore.World), EngineProbe.Value(effect, "World"));
        // The world matrix comes first, multiplied by the camera's combined view and projection.
        Assert.Equal(DXMath.ToDXMatrix(RXCore.World * RXCore.Camera.ViewProjection), EngineProbe.Value(effect, "WorldViewProjection"));
        Assert.Null(EngineProbe.Value(effect, "View"));

        RXCore.Camera.SetCamView(new RXVector3(4, 5, 6), new RXVector3(0, 0, 0), new RXVector3(0, 1, 0));
        effect.SetGlobalParam();
        Assert.Equal(DXMath.ToDXMatrix(RXCore.Camera.View), EngineProbe.Value(effect, "View"));
        // The camera position becomes a Vector4 with w set to 1.
        Assert.Equal(new Vector4(4, 5, 6, 1), EngineProbe.Value(effect, "ViewPos"));
        // The back buffer's 640×480 fills x and y, and the rest is zero.
        Assert.Equal(new Vector4(640, 480, 0, 0), EngineProbe.Value(effect, "RenderTargetDimensions"));
        // The world's inverse transpose: the inverse translation in the fourth column.
        Matrix wit = (Matrix)EngineProbe.Value(effect, "WorldIT");
        // The world translation (1, 2, 3) is inverted to (-1, -2, -3) in the last row, and
        // transposing moves it into the fourth column, leaving M41 at 0.
        Assert.Equal(new float[] { -1, -2, -3, 0 }, new float[] { wit.M14, wit.M24, wit.M34, wit.M41 });
        Assert.Equal("Main", EngineProbe.Field<Effect>(effect, "mEffect").Technique.Path);
        // Main is both the first technique listed and the one set on the Direct3D effect.
        Assert.Equal(new string[] { "Main", "Simple" }, EngineProbe.Field<string[]>(effect, "mTechnique"));
    }

    [Fact]
    public void SetEffectAndSetParamWriteEachValueByItsType()
    {
        EngineProbe.StartWith("effect.fx", "cube.tga");
        RXEffect effect = EngineProbe.LoadEffect("effect.fx", "effect.fx");
        Texture texture = RXCore.TextureCache["cube.tga"];
        RXMatrix bone = RXMatrix.TranslationMatrix(new RXVector3(7, 8, 9));

        Dictionary<string, object> list = new Dictionary<string, object>();
        list["DiffuseMap"] = texture;
        list["Color"] = new RXColor(128, 64, 0);
        list["Direction"] = new RXVector3(1, 2, 3);
        list["Bone"] = bone;
        list["Glow"] = true;
        list["Size"] = 2.5f;
        list["Count"] = 4;
        effect.SetEffect(list);
        Assert.Same(texture, EngineProbe.Value(effect, "DiffuseMap"));
        // An RXVector3 is widened to a Vector4 with w set to 1.
        Assert.Equal(new Vector4(1, 2, 3, 1), EngineProbe.Value(effect, "Direction"));
        Assert.Equal(DXMath.ToDXMatrix(bone), EngineProbe.Value(effect, "Bone"));
        Assert.Equal(2.5f, EngineProbe.Value(effect, "Size"));
        // An int is written as an int, not converted to float.
        Assert.Equal(4, EngineProbe.Value(effect, "Count"));
        // SetEffect takes no colours or bools.
        Assert.Null(EngineProbe.Value(effect, "Color"));
        Assert.Null(EngineProbe.Value(effect, "Glow"));

        effect.SetParam("Color", new RXColor(128, 64, 0));
        effect.SetParam("Glow", true);
        effect.SetParam("Direction", new RXVector2(5, 6));
        effect.SetParam("World", bone);
        effect.SetParam("WorldViewProjection", bone);
        // SetParam scales the 0–255 colour to 0–1 and sets alpha to 1: 128 becomes 128/255.
        Assert.Equal(new Vector4(128 / 255f, 64 / 255f, 0, 1), EngineProbe.Value(effect, "Color"));
        Assert.Equal(true, EngineProbe.Value(effect, "Glow"));
        // An RXVector2 becomes (x, y, 0, 1).
        Assert.Equal(new Vector4(5, 6, 0, 1), EngineProbe.Value(effect, "Direction"));
        Assert.Equal(DXMath.ToDXMatrix(bone), EngineProbe.Value(effect, "World"));
        // SetParam also writes the world parameters, which SetEffect otherwise fills from
        // RXCore.World.
        Assert.Equal(DXMath.ToDXMatrix(bone), EngineProbe.Value(effect, "WorldViewProjection"));
        Assert.DoesNotContain("Param set Error!", TestEngine.Log());

        // An unknown name is logged with its name rather than thrown, so the test runs on.
        effect.SetParam("Missing", 1.0f);
        Assert.Contains("Param set Error!", TestEngine.Log());
        Assert.Contains("Missing\n", TestEngine.Log());
    }

    [Fact]
    public void LockStopsThePassesOfEveryEffect()
    {
        EngineProbe.StartWith("effect.fx", "standard.fx");
        RXEffect effect = EngineProbe.LoadEffect("effect.fx", "effect.fx");
        RXEffect other = EngineProbe.LoadEffect("standard.fx", "standard.fx");
        // Begin returns the active technique's pass count: 2 here and 1 for standard.fx.
        Assert.Equal(2, effect.Begin(0));
        try
        {
            RXEffect.Lock();
            Assert.Equal(0, effect.Begin(0));
            Assert.Equal(0, other.Begin(0));
        }
        finally
        {
            // Unlocking in finally keeps a failed assertion from leaving every effect locked for
            // later tests.
            RXEffect.Unlock();
        }
        Assert.Equal(1, other.Begin(0));
    }

    [Fact]
    public void CachesLoadEachFileOnceAndKeepNothingThatFailed()
    {
        EngineProbe.StartWith("effect.fx", "cube.tga");
        RXCore.TextureCache.Clear();
        Assert.Same(RXCore.TextureCache["cube.tga"], RXCore.TextureCache["cube.tga"]);
        // A separate cache, not RXCore.EffectCache, so effect.fx is loaded here afresh.
        RXEffectCache effects = new RXEffectCache();
        Assert.Same(effects["effect.fx"], effects["effect.fx"]);
        string log = TestEngine.Log();
        Assert.Equal(1, log.Split(new string[] { "Loading :cube.tga" }, 0).Length - 1);
        Assert.Equal(1, log.Split(new string[] { "Loading :effect.fx" }, 0).Length - 1);

        // The second round still throws, so a failed load leaves no entry behind.
        for (int i = 0; i < 2; i++)
        {
            Assert.Throws<FileNotFoundException>(() => RXCore.TextureCache["missing.tga"]);
            Assert.Throws<FileNotFoundException>(() => effects["missing.fx"]);
        }
        // GetEffect only looks names up and never loads, so a name that was never loaded throws
        // KeyNotFoundException.
        Assert.Throws<KeyNotFoundException>(() => effects.GetEffect("missing.fx"));
    }
}
