using System.Drawing;
using System.Threading;
using Microsoft.DirectX.Direct3D;
using RXEngine;
using Xunit;

public class FontTests
{
    [Fact]
    public void FadesRunInTurnWithTheAlphaFollowingTheTimer()
    {
        EngineProbe.StartWith();
        RXTimer timer = RXCore.Timer;
        RXFont font = new RXFont("Showcase", 45, "Arial", Color.White, new RXVector2(320, 240), DrawTextFormat.Center);
        Assert.Equal(0, font.Color.A);
        // Fading out waits for a finished fade-in, and a fade-in for a finished fade-out.
        font.FadeOut(0.4f);
        timer.Start();
        font.FadeIn(0.4f);
        font.FadeOut(0.4f);
        Thread.Sleep(100);
        timer.Update();
        font.Update();
        Assert.InRange(font.Color.A, (int)((float)timer.CurrentSeconds / 0.4f * 255) - 1, (int)((float)timer.CurrentSeconds / 0.4f * 255) + 1);
        Assert.InRange(font.Color.A, 1, 254);
        Thread.Sleep(400);
        timer.Update();
        font.Update();
        Assert.Equal(255, font.Color.A);
        // A colour set while the text shows keeps it showing.
        font.Color = Color.Red;
        Assert.Equal(Color.FromArgb(255, Color.Red), font.Color);
        // The centred path measures the text (the stand-in font keeps nothing it draws).
        font.Render();

        float start = (float)timer.CurrentSeconds;
        font.FadeOut(0.4f);
        Thread.Sleep(100);
        timer.Update();
        font.Update();
        float left = (start + 0.4f - (float)timer.CurrentSeconds) / 0.4f * 255;
        Assert.InRange(font.Color.A, (int)left - 1, (int)left + 1);
        Assert.InRange(font.Color.A, 1, 254);
        Thread.Sleep(400);
        timer.Update();
        font.Update();
        Assert.Equal(0, font.Color.A);

        font.FadeIn(0.0f);
        timer.Update();
        font.Update();
        Assert.Equal(255, font.Color.A);
    }
}
