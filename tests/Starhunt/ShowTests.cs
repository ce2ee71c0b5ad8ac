/*
 * Runs the Starhunt show end to end. Each test starts AppCode in a fresh working folder, then
 * moves the show's clock by writing RXTimer's private fields and pumping the engine's action
 * queue. Start, Clock and Play are the shared steps, and Play must be given rising times. Through
 * EngineProbe.Field the tests read private state to check the map's scheduled changes, camera and
 * object paths, fire particles, render passes, fonts, music commands and the end of the show. The
 * last test builds a ModelGroup and a Starfield directly, without AppCode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.DirectX.Direct3D;
using RXEngine;
using Starhunt;
using Starhunt.BaseCode;
using Starhunt.GameObjects;
using Starhunt.Gamestates;
using Xunit;

/// <summary>
/// The show as AppCode starts it, in a working folder holding Starhunt's data. The clock is
/// set in RXTimer's fields, so 92 s of show take no 92 s of test.
/// </summary>
public class ShowTests
{
    /// <summary>
    /// Enters a new working folder holding the listed entries, then initialises the engine, window
    /// and first gamestate; a false result from Initialize fails the test at once.
    /// </summary>
    private static AppCode Start()
    {
        TestEngine.EnterNewFolder(Path.Combine(TestEngine.Root, "Starhunt"),
            "settings.xml", "maps", "meshes", "shader", "texture", "music");
        AppCode app = new AppCode();
        Assert.True(app.Initialize());
        return app;
    }

    /// <summary>
    /// The level of whichever gamestate is current; after Start that is the PlayGamestate.
    /// </summary>
    private static Level Level
    {
        get { return AppCode.GamestateManager.ActualGamestate.Level; }
    }

    /// <summary>
    /// Sets the show's time and the length of the last frame.
    /// </summary>
    private static void Clock(double seconds, double elapsed)
    {
        // Both timer fields are private instance fields, so the lookups need NonPublic | Instance;
        // if a field is renamed, GetField returns null and SetValue throws.
        BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
        typeof(RXTimer).GetField("mCurrentSeconds", flags).SetValue(RXCore.Timer, seconds);
        typeof(RXTimer).GetField("mElapsedSeconds", flags).SetValue(RXCore.Timer, elapsed);
    }

    /// <summary>
    /// Sets the time and runs the main loop's engine updates; each runs one queued action (timer
    /// and input, Render, Update, or a change that fell due). The actions queue themselves again
    /// at the time they ran, so the time must not go back.
    /// </summary>
    private static void Play(double seconds)
    {
        // Elapsed is 0, so updates run at this time move nothing by frame length; only the
        // absolute time decides which queued actions are due.
        Clock(seconds, 0);
        // The clock does not advance on its own, so a fixed count of updates is used. Sixty steps
        // give the recurring actions and the changes due together at this time their turns.
        for (int i = 0; i < 60; i++)
        {
            AppCode.Core.Update();
        }
    }

    private static void AssertNear(RXVector3 expected, RXVector3 actual)
    {
        // Compares by distance with a 0.01 tolerance because spline positions are floats; on
        // failure the message prints both vectors.
        Assert.True((expected - actual).Length < 0.01f, expected.X + " " + expected.Y + " " + expected.Z
            + " != " + actual.X + " " + actual.Y + " " + actual.Z);
    }

    [Fact]
    public void StartsTheLevelInTheWindowTheSettingsDescribe()
    {
        AppCode app = Start();
        Form window = EngineProbe.Field<Form>(app, "mWindow");
        // The 800×600 client size and the title come from settings.xml, and the backbuffer is
        // sized to match.
        Assert.Equal(new Size(800, 600), window.ClientSize);
        Assert.Equal("Starhunt", window.Text);
        Assert.True(window.Visible);
        Assert.Equal(800, RXCore.BackbufferWidth);
        Assert.Equal(600, RXCore.BackbufferHeight);
        Gamestate level = AppCode.GamestateManager.ActualGamestate;
        Assert.IsType<PlayGamestate>(level);

        // Switching to a gamestate that is not registered leaves the current one in place and only
        // logs the refusal.
        AppCode.GamestateManager.SwitchGamestate("Menu");
        Assert.Same(level, AppCode.GamestateManager.ActualGamestate);
        Assert.Contains("Couldn't change Gamestate", TestEngine.Log());

        // A decimal in the settings reads with its point wherever the program runs.
        System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
        // German culture writes decimals with a comma, so a culture-dependent parse would not read
        // "1.5" as 1.5; the setting must still come out as 1.5.
        System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        try
        {
            File.WriteAllText("decimal.xml", "<Settings><Display><gamma>1.5</gamma></Display></Settings>");
            Settings settings = new Settings();
            settings.Load("decimal.xml");
            Assert.Equal(1.5f, settings["Display"]["gamma"]);
        }
        finally
        {
            // Restored in finally so a failed assertion does not leave the thread in German
            // culture for later tests.
            System.Threading.Thread.CurrentThread.CurrentCulture = culture;
        }
    }

    [Fact]
    public void LoadingTheMapSchedulesEveryChangeAndSetsUpTheScene()
    {
        Start();
        List<string> changes = new List<string>();
        // The queue also holds the recurring engine update, Render and Update actions; they are
        // dropped by method name so only the map's timed changes remain.
        foreach (RXAction action in EngineProbe.Field<List<RXAction>>(RXCore.ActionQueue, "mQueue"))
        {
            string name = action.Action.Method.DeclaringType.Name + "." + action.Action.Method.Name;
            if (name != "RXCore.RXUpdate" && name != "AppCode.Render" && name != "AppCode.Update")
            {
                // Each change is recorded as Type.Method(parameter type)@time, so a change in
                // timing or in the parameter passed shows up in the comparison.
                changes.Add(name + "(" + (action.Param == null ? "" : action.Param.GetType().Name) + ")@" + action.Time);
            }
        }
        // Compared in the queue's own order, so the map's changes are checked for both content and
        // sequence.
        Assert.Equal(new[]
        {
            "Player.SetCamPath(CameraPath)@0", "Player.SetCamPath(CameraProperties)@0", "RXLight.SetPath(RXLightPath)@0",
            "DemoEntity.SetPath(ObjectPath)@0", "RXFont.FadeIn(Single)@2", "RXFont.FadeOut(Single)@4",
            "Fire.Activate()@10", "Fire.SetPath(ObjectPath)@10", "RXMp3.FadeIn(Double)@45", "RXMp3.FadeOut(Single)@60",
            "RXMp3.Play(String)@65", "RXFont.FadeIn(Single)@80", "RXFont.FadeOut(Single)@82", "RXFont.FadeIn(Single)@84",
            "RXFont.FadeOut(Single)@86", "RXFont.FadeIn(Single)@88", "RXMp3.FadeOut(Single)@89", "RXFont.FadeOut(Single)@90",
            "AppCode.QuitDemo()@92",
        }, changes);

        // The map places two models in the quad tree, both drawn with standard.fx, and two lights,
        // one of which casts a shadow map.
        RXQuadTree tree = EngineProbe.Field<RXQuadTree>(Level, "mQuadTree");
        Assert.Equal(2, tree.Objects.Count);
        Assert.All(tree.Objects, o => Assert.Equal("standard.fx", o.Effect));
        List<RXShadowmapLight> shadowLights = EngineProbe.Field<List<RXShadowmapLight>>(Level, "mShadowmapLights");
        Assert.Equal(2, tree.Lights.Count);
        Assert.Contains(Assert.Single(shadowLights), tree.Lights);
        // The fire's activation is queued for 10 s, so right after loading it is still off.
        Assert.False(EngineProbe.Field<bool>(EngineProbe.Field<IList>(Level, "mFires")[0], "mActivated"));
        // An ordinal sort puts the upper-case DOF.fx before the lower-case names, which gives a
        // fixed order to compare.
        Assert.Equal(new[] { "DOF.fx", "blur.fx", "depth.fx", "particle.fx", "particledepth.fx", "shadow.fx", "standard.fx" },
            RXCore.EffectCache.Keys.OrderBy(k => k, StringComparer.Ordinal));
        foreach (string target in new[] { "mRenderTarget", "mSecondRenderTarget", "mDepthTarget" })
        {
            // Each of the three render targets is created at the 800×600 backbuffer size.
            SurfaceDescription size = EngineProbe.Field<Texture>(Level, target).GetSurfaceLevel(0).Description;
            Assert.Equal(800, size.Width);
            Assert.Equal(600, size.Height);
        }
        Assert.Equal(4, EngineProbe.Field<IList>(Level, "mFonts").Count);
        Assert.NotNull(EngineProbe.Field<object>(Level, "mMp3player"));

        // The clock counts from the end of loading.
        for (int i = 0; i < 30; i++)
        {
            AppCode.Core.Update();
        }
        // Thirty real updates take little time, so a reading under one second shows that the
        // loading time was not added to show time.
        Assert.InRange(RXCore.Timer.CurrentSeconds, 0, 1);
    }

    [Fact]
    public void CameraFollowsItsSplinesAndHoldsTheirEnd()
    {
        Start();
        // Play(0) runs the changes due at 0, which give the player its camera paths.
        Play(0);
        Player player = EngineProbe.Field<Player>(Level, "mPlayer");
        // 46 s is half of the 0..92 window: the middle keys.
        Clock(46, 0);
        Level.Update();
        AssertNear(new RXVector3(0, 35, 70), player.Position);
        AssertNear(new RXVector3(0, 5, 0), player.LookAt);
        AssertNear(new RXVector3(0, 1, 0), player.UpVector);
        Assert.Equal(45, player.FOV, 3);
        Assert.Equal(75, player.Focus, 3);
        Assert.Equal(150, player.Aperture, 3);
        // After Level.Update the engine camera takes its view position from the player.
        AssertNear(player.Position, RXCore.Camera.ViewPos);

        // At 100 s, past the end of the splines, each one holds its last key: the final position,
        // a FOV of 60 and a brightness of −1.
        Clock(100, 0);
        Level.Update();
        AssertNear(new RXVector3(0, 15, -70), player.Position);
        Assert.Equal(60, player.FOV, 3);
        Assert.Equal(-1, player.Brightness, 3);

        // Setting a path from a file that holds no camera path fails and logs, and the earlier
        // paths stay, so 46 s still gives the same position.
        player.SetCamPath("maps/demo.map");
        Assert.Contains("CamPathSet Failed!", TestEngine.Log());
        Clock(46, 0);
        Level.Update();
        AssertNear(new RXVector3(0, 35, 70), player.Position);
    }

    [Fact]
    public void ObjectsAndLightsMoveAlongTheirPathsInTheQuadTree()
    {
        Start();
        // Play(0) runs the path assignments that fall due at 0 for the demo entity and the light.
        Play(0);
        Clock(46, 0);
        Level.Update();
        RXQuadTree tree = EngineProbe.Field<RXQuadTree>(Level, "mQuadTree");
        Assert.Equal(2, tree.Objects.Count);
        // The moving object is picked out as the only one above ground at 46 s.
        RXRenderableElement rising = tree.Objects.Single(o => o.Position.Y > 0);
        AssertNear(new RXVector3(0, 8, 0), rising.Position);
        // The bounding box moves with the object, so its centre matches the position.
        AssertNear(new RXVector3(0, 8, 0), rising.BoundingBox.Center);
        // Turned half round: yaw 180.
        Assert.Equal(-1, rising.Orientation.M11, 3);
        // A yaw of π puts cos π = −1 on both the X and the Z diagonal entries.
        Assert.Equal(-1, rising.Orientation.M33, 3);
        AssertNear(new RXVector3(25, -5, 20), tree.Objects.Single(o => o != rising).Position);

        Assert.Equal(2, tree.Lights.Count);
        RXLight light = EngineProbe.Field<List<RXShadowmapLight>>(Level, "mShadowmapLights")[0];
        // At 46 s the shadow light is halfway along its path.
        AssertNear(new RXVector3(30, 45, 30), light.Position);
        // The light is listed in each tree node its sphere reaches, and none of those nodes lies
        // wholly outside it.
        Assert.All(light.Nodes, n => Assert.NotEqual(RXIntersection.Outside, n.mBoundingBox.ContainsBSphere(light.Position, light.Radius)));
        // At this time each object is lit by both lights.
        Assert.All(tree.Objects, o => Assert.Equal(2, o.Lights.Count));
    }

    [Fact]
    public void FireLightsAtItsTimeThenItsParticlesAgeRespawnAndFade()
    {
        Start();
        // At 9 s the activation queued for 10 s is not yet due.
        Play(9);
        object fire = EngineProbe.Field<IList>(Level, "mFires")[0];
        Assert.False(EngineProbe.Field<bool>(fire, "mActivated"));
        Play(10);
        Assert.True(EngineProbe.Field<bool>(fire, "mActivated"));
        // Half way along its path, which runs from 10 to 92.
        Clock(51, 0);
        Level.Update();
        // At 51 s, (51 − 10) / (92 − 10) = 0.5 of the fire's path.
        AssertNear(new RXVector3(-20, 10, -15), EngineProbe.Field<RXVector3>(fire, "mPos"));

        // Twelve updates of 1 s drain every first lifetime (at most 1, at 0.1 a second).
        for (int i = 0; i < 12; i++)
        {
            // The clock stays at 86 while each update reports 1 s elapsed, so only the particles
            // age. 86 s lies inside the closing brightness fade, so the fade factor is between its
            // ends.
            Clock(86, 1);
            Level.Update();
        }
        float fade = (EngineProbe.Field<Player>(Level, "mPlayer").Brightness + 1) / 2;
        Assert.InRange(fade, 0.1f, 0.9f);
        foreach (RXParticle p in EngineProbe.Field<RXParticle[]>(fire, "mParticles"))
        {
            // Respawned particles start near the fire's axis: Y² + Z² stays within 0.7² (0.49 plus
            // a small tolerance), and X stays between 0 and 15.
            Assert.InRange(p.Postion.Y * p.Postion.Y + p.Postion.Z * p.Postion.Z, 0, 0.4901f);
            Assert.InRange(p.Postion.X, 0, 15);
            // Red and green are 1020 * lifetime, alpha 240 * lifetime * fade.
            Assert.Equal(p.Color.X * 240 / 1020 * fade, p.Color.W, 2);
        }
    }

    [Fact]
    public void AFrameDrawsShadowsDepthSceneDepthOfFieldAndFire()
    {
        AppCode app = Start();
        // At 20 s the fire is active and every path is running, so each pass has something to
        // draw.
        Play(20);
        Device device = RXCore.RXDevice;
        Surface backBuffer = device.GetRenderTarget(0);
        int lists = device.PrimitiveCount[PrimitiveType.TriangleList];
        int strips = device.PrimitiveCount[PrimitiveType.TriangleStrip];
        app.Render(null);
        // Each box is 12 triangles, drawn into all six faces of the shadow cube map (every face's
        // frustum reaches both), then in the depth pass and the scene; the fire is 250 quads.
        Assert.Equal(12 * (6 * 2 + 2 + 2) + 250 * 2, device.PrimitiveCount[PrimitiveType.TriangleList] - lists);
        // Two depth of field passes, each a full-screen strip of two triangles.
        Assert.Equal(2 * 2, device.PrimitiveCount[PrimitiveType.TriangleStrip] - strips);
        // The depth-of-field shader reads the scene from the second render target and depth from
        // the depth target, and its brightness equals the player's.
        Effect dof = EngineProbe.Field<Effect>(RXCore.EffectCache["DOF.fx"], "mEffect");
        Assert.Same(EngineProbe.Field<object>(Level, "mSecondRenderTarget"), dof.GetValue("ImageTexture"));
        Assert.Same(EngineProbe.Field<object>(Level, "mDepthTarget"), dof.GetValue("DepthTexture"));
        Assert.Equal(EngineProbe.Field<Player>(Level, "mPlayer").Brightness, dof.GetValue("Brightness"));
        // The models' shader got the shadow light's cube map, and no effect missed a value.
        Effect standard = EngineProbe.Field<Effect>(RXCore.EffectCache["standard.fx"], "mEffect");
        Assert.Same(EngineProbe.Field<List<RXShadowmapLight>>(Level, "mShadowmapLights")[0].Shadowmap, standard.GetValue("ShadowTexture0"));
        Assert.DoesNotContain("Error", TestEngine.Log());
        // After the frame the back buffer is bound again, depth writes are on and blending is off,
        // so the next frame starts from the same states.
        Assert.Same(backBuffer, device.GetRenderTarget(0));
        Assert.True(device.RenderState.ZBufferWriteEnable);
        Assert.False(device.RenderState.AlphaBlendEnable);
    }

    [Fact]
    public void CreditsFadeInAndOutAtTheirTimes()
    {
        Start();
        Play(0);
        List<RXFont> fonts = EngineProbe.Field<IList>(Level, "mFonts").Cast<RXFont>().ToList();
        // Font 0 carries the opening title, and every font starts fully transparent.
        Assert.Equal("\"SHOWCASE\"", fonts[0].Text);
        Assert.All(fonts, f => Assert.Equal(0, f.Color.A));
        // Each fade lasts 1 s from the time its action runs.
        Play(2);
        // Halfway through a 1 s fade-in, alpha lies between a quarter and three quarters of 255.
        Clock(2.5, 0);
        Level.Update();
        Assert.InRange(fonts[0].Color.A, 64, 192);
        // Past 3 s the fade-in that began at 2 s is complete.
        Play(3.1);
        Assert.Equal(255, fonts[0].Color.A);
        Play(4);
        Clock(4.5, 0);
        Level.Update();
        Assert.InRange(fonts[0].Color.A, 64, 192);
        Play(5.1);
        Assert.Equal(0, fonts[0].Color.A);

        // The closing credits, one after the other.
        for (int i = 1; i < 4; i++)
        {
            // Credit i fades in at 76 + 4i (80, 84 and 88) and fades out two seconds later,
            // matching the queued times; each check comes 1.1 s after its fade starts.
            Play(76 + 4 * i);
            Play(77.1 + 4 * i);
            Assert.Equal(Enumerable.Range(0, 4).Select(n => n == i ? 255 : 0), fonts.Select(f => (int)f.Color.A));
            Play(78 + 4 * i);
            Play(79.1 + 4 * i);
            Assert.All(fonts, f => Assert.Equal(0, f.Color.A));
        }
    }

    [Fact]
    public void MusicPlaysFadesAndChangesAtItsTimes()
    {
        // The winmm stand-in writes each MCI command to the process's standard error.
        string output = TestEngine.StandardError(() =>
        {
            Start();
            // Several steps between 60 and 65 and after 89 let each fade send volume commands at
            // more than one level.
            foreach (double seconds in new[] { 30, 60, 61.5, 62.5, 64, 65, 80, 89, 90, 91 })
            {
                Play(seconds);
            }
            // 93 s is past the quit time; one more level update lets the second track's fade reach
            // its end.
            Clock(93, 0);
            Level.Update();
        });
        List<string> mci = output.Split('\n')
            .Where(l => l.StartsWith("mci: ")).Select(l => l.Substring(5)).ToList();
        // Lines before the first track is opened are skipped, so the comparison starts at the
        // music.
        mci = mci.Skip(mci.IndexOf("open music/GrumpyAcid.mp3 type MPEGVideo alias RXMP3")).ToList();
        // Volume commands are filtered out here and checked separately below.
        Assert.Equal(new[]
        {
            "open music/GrumpyAcid.mp3 type MPEGVideo alias RXMP3", "play RXMP3 from 0",
            "stop RXMP3", "close RXMP3", "open music/Kill.mp3 type MPEGVideo alias RXMP3", "play RXMP3 from 0",
        }, mci.Where(l => !l.StartsWith("setaudio RXMP3 output volume to ")));
        // Full volume from the start, then a fade to silence before each change of track and at
        // the end.
        int kill = mci.IndexOf("open music/Kill.mp3 type MPEGVideo alias RXMP3");
        // Splits the volume levels at the second track's open command: the first track's fade
        // before it, the second's after.
        foreach (List<int> fade in new[] { mci.Take(kill), mci.Skip(kill) }.Select(part => part
            .Where(l => l.StartsWith("setaudio")).Select(l => int.Parse(l.Substring(l.LastIndexOf(' ') + 1))).ToList()))
        {
            // More than two distinct levels shows a gradual fade, not a jump; descending order and
            // a final 0 show the volume only falls and ends silent.
            Assert.True(fade.Distinct().Count() > 2);
            Assert.Equal(fade.OrderByDescending(v => v), fade);
            Assert.Equal(0, fade.Last());
        }
    }

    [Fact]
    public void PSavesTheSceneAndEscapeEndsTheShow()
    {
        AppCode app = Start();
        Form window = EngineProbe.Field<Form>(app, "mWindow");
        Play(1);
        // The key is pressed and released across separate Play calls, so the input pass in the
        // queue sees P held down.
        TestEngine.Key(window, Keys.P, true);
        Play(2);
        TestEngine.Key(window, Keys.P, false);
        // save.jpg is written to the working folder at the backbuffer size.
        using (Image saved = Image.FromFile("save.jpg"))
        {
            Assert.Equal(new Size(800, 600), saved.Size);
        }
        Assert.True(window.Created);
        // Escape is acted on during the next input pass, which closes the window.
        TestEngine.Key(window, Keys.Escape, true);
        Play(3);
        Assert.False(window.Created);
        // The main loop ends once the window is gone.
        app.Run();
    }

    [Fact]
    public void TheShowEndsItselfAt92Seconds()
    {
        AppCode app = Start();
        Form window = EngineProbe.Field<Form>(app, "mWindow");
        Play(91);
        Assert.True(window.Created);
        Play(92);
        Assert.False(window.Created);
        // Run returns instead of looping because the window is already gone.
        app.Run();
    }

    [Fact]
    public void ModelGroupPlacesAndMovesItsModelsAndStarfieldFollowsThePlayer()
    {
        // Only meshes, shaders and textures are needed here; a plain form takes the place of
        // AppCode's window.
        TestEngine.EnterNewFolder(Path.Combine(TestEngine.Root, "Starhunt"), "meshes", "shader", "texture");
        Form window = new Form();
        window.ClientSize = new Size(800, 600);
        TestEngine.Start(window);
        File.WriteAllText("group.xml", "<Models><Model File=\"box.dae\"/><Model File=\"box.dae\"/></Models>");
        RXQuadTree tree = new RXQuadTree(5, 1500, RXAxis.YAxis, 300);
        ModelGroup group = new ModelGroup();
        // Each Model entry loads box.dae into the tree, and both models share the one cached
        // standard.fx effect.
        group.Load("group.xml", 5, tree);
        Assert.Equal(2, tree.Objects.Count);
        Assert.Equal(new[] { "standard.fx" }, RXCore.EffectCache.Keys);
        // Setting the group's position and orientation moves every model in it.
        group.Position = new RXVector3(100, 0, 50);
        group.Orientation = RXMatrix.FromYPR(new RXVector3((float)Math.PI, 0, 0));
        Assert.All(tree.Objects, o => AssertNear(new RXVector3(100, 0, 50), o.Position));
        Assert.All(tree.Objects, o => Assert.Equal(-1, o.Orientation.M11, 3));

        // The player starts at (0, 5, -100) looking along +Z; the field is a 600 cube around it.
        Player player = new Player();
        Starfield stars = new Starfield(3, 1, player);
        stars.Init();
        RXParticle[] field = EngineProbe.Field<RXParticle[]>(stars, "mParticles");
        // Star 0 is 10 ahead of the player; star 1 is 400 and star 2 is 350 behind, both beyond
        // 300.
        field[0].Postion = new RXVector3(0, 5, -90);
        field[1].Postion = new RXVector3(0, 5, -500);
        field[2].Postion = new RXVector3(10, 5, -450);
        stars.Update();
        AssertNear(new RXVector3(0, 5, -90), field[0].Postion);
        // Stars more than 300 behind are moved to the front face of the cube.
        for (int i = 1; i < 3; i++)
        {
            RXVector3 offset = field[i].Postion - player.Position;
            // Moved stars land exactly 300 ahead on the cube's front face, with X and Y anywhere
            // across that face.
            Assert.Equal(300, offset.Z, 2);
            Assert.InRange(offset.X, -300, 300);
            Assert.InRange(offset.Y, -300, 300);
        }
    }
}
