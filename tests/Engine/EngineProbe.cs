using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.DirectX.Direct3D;
using RXEngine;

/// <summary>
/// Starts the engine among copies of test data, and reads back what the engine keeps to itself:
/// its log, the Direct3D effect inside an RXEffect, and the data bound to a vertex stream.
/// </summary>
public static class EngineProbe
{
    public static RXCore StartWith(params string[] dataFiles)
    {
        return StartWith(new Form(), dataFiles);
    }

    public static RXCore StartWith(Form window, params string[] dataFiles)
    {
        TestEngine.EnterNewFolder(TestEngine.Data(""), dataFiles);
        window.ClientSize = new Size(640, 480);
        return TestEngine.Start(window);
    }

    /// <summary>
    /// An RXEffect loaded from the file and kept in RXCore.EffectCache under the name, as the
    /// programs do.
    /// </summary>
    public static RXEffect LoadEffect(string name, string file)
    {
        RXEffect effect = new RXEffect();
        effect.Load(file);
        RXCore.EffectCache.Add(name, effect);
        return effect;
    }

    public static T Field<T>(object owner, string name)
    {
        return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
    }

    public static object Value(RXEffect effect, string path)
    {
        return Field<Effect>(effect, "mEffect").GetValue(path);
    }

    public static int Drawn(PrimitiveType type)
    {
        return RXCore.RXDevice.PrimitiveCount[type];
    }

    /// <summary>
    /// The data in the vertex buffer bound to the stream, and its stride.
    /// </summary>
    public static Array Stream(int stream, out int stride)
    {
        int offset;
        VertexBuffer buffer = RXCore.RXDevice.GetStreamSource(stream, out offset, out stride);
        Array data = buffer.Lock(0, LockFlags.None);
        buffer.Unlock();
        return data;
    }

    public static VertexElement[] Declaration()
    {
        return RXCore.RXDevice.VertexDeclaration.Elements;
    }
}
