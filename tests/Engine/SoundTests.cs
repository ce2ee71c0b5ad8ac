/*
 * Checks the MP3 player and the wave sound through their outputs. For the player, these are the
 * MCI command strings TestEngine captures from standard error. For the sound, they are the
 * DirectSound buffer read from its private field. Fades run on the engine timer and core updates,
 * so the test sleeps between updates to let time pass.
 */
using System;
using System.IO;
using System.Threading;
using Microsoft.DirectX.DirectSound;
using RXEngine;
using Xunit;

public class SoundTests
{
    [Fact]
    public void Mp3PlaysStopsAndSetsALogVolume()
    {
        RXCore core = EngineProbe.StartWith();
        // The file must exist for Play to send an open command. The missing file below sends none.
        File.WriteAllBytes("music.mp3", new byte[0]);
        RXMp3 player = RXCore.MP3Player;

        Assert.Contains("mci: open music.mp3 type MPEGVideo alias RXMP3\nmci: play RXMP3 from 0\n", TestEngine.StandardError(() => player.Play("music.mp3")));
        // Stop returns true only while something is playing, so a second Stop returns false.
        Assert.True(player.Stop());
        Assert.False(player.Stop());
        Assert.DoesNotContain("open", TestEngine.StandardError(() => player.Play("missing.mp3")));
        Assert.False(player.Stop());

        Assert.Equal("mci: setaudio RXMP3 output volume to 346\n", TestEngine.StandardError(() => player.SetVolume(0.5f)));
        Assert.Equal("mci: setaudio RXMP3 output volume to 1000\n", TestEngine.StandardError(() => player.SetVolume(1.0f)));
        // The overload taking a double writes nothing.
        Assert.Equal("", TestEngine.StandardError(() => player.SetVolume(0.5)));

        // A fade sets the volume of its elapsed part on each update, and the end volume once.
        string fade = TestEngine.StandardError(() =>
        {
            RXCore.Timer.Start();
            player.FadeIn(0.4f);
            player.FadeOut(0.4f);
            Thread.Sleep(100);
            core.Update();
            Thread.Sleep(400);
            core.Update();
            core.Update();
            player.FadeOut(0.0f);
            core.Update();
        });
        string[] volumes = fade.Replace("mci: setaudio RXMP3 output volume to ", "").Trim().Split('\n');
        Assert.Equal(3, volumes.Length);
        // The first update comes 100 ms in, giving a partial volume between 1 and 345.
        Assert.InRange(int.Parse(volumes[0]), 1, 345);
        // Once the fade time has passed, one update writes 1000 and the next writes nothing. A
        // zero-length fade-out then writes 0 on its next update.
        Assert.Equal(new string[] { "1000", "0" }, new string[] { volumes[1], volumes[2] });
    }

    [Fact]
    public void SoundPlaysFromItsFileAtAVolumeBetweenSilenceAndFull()
    {
        EngineProbe.StartWith();
        File.WriteAllBytes("shot.wav", new byte[0]);
        RXSound sound = new RXSound("shot.wav");
        SecondaryBuffer buffer = EngineProbe.Field<SecondaryBuffer>(sound, "mBuffer");
        Assert.Equal(0, sound.Volume);
        sound.Volume = -0.25f;
        // Volume runs from -1 to 0, and -0.25 maps to -2500 on the buffer.
        Assert.Equal(-2500, buffer.Volume);
        Assert.Equal(-0.25f, sound.Volume);
        // Values above 0 are rejected.
        Assert.Throws<ArgumentException>(() => sound.Volume = 0.5f);

        sound.Play(null);
        Assert.True(buffer.Playing);
        sound.Stop(null);
        Assert.False(buffer.Playing);
        // A missing file throws at construction.
        Assert.Throws<FileNotFoundException>(() => new RXSound("missing.wav"));
    }
}
