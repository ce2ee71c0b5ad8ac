using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using RXEngine;
using Xunit;

/// <summary>
/// Starts the engine as the programs do: an RXCore on a window, with InitializeGraphics run on
/// the stand-in device.
/// </summary>
public static class TestEngine
{
    /// <summary>
    /// The folder that holds Games.sln.
    /// </summary>
    public static string Root
    {
        get
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "Games.sln")))
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            return dir;
        }
    }

    public static string Data(string name)
    {
        return Path.Combine(Root, "tests", "data", name);
    }

    /// <summary>
    /// Makes a new empty working folder and enters it, after copying into it the named files and
    /// folders of the given folder. Each RXCore opens RX.log in the working folder and keeps it
    /// open, so every core needs a folder of its own.
    /// </summary>
    public static void EnterNewFolder(string from, params string[] names)
    {
        string dir = Path.Combine(Path.GetTempPath(), "rxtests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        foreach (string name in names)
            Copy(Path.Combine(from, name), Path.Combine(dir, name));
        Environment.CurrentDirectory = dir;
    }

    private static void Copy(string from, string to)
    {
        if (File.Exists(from))
        {
            File.Copy(from, to);
            return;
        }
        Directory.CreateDirectory(to);
        foreach (string entry in Directory.GetFileSystemEntries(from))
            Copy(entry, Path.Combine(to, Path.GetFileName(entry)));
    }

    /// <summary>
    /// RX.log of the working folder so far (the logger keeps it open).
    /// </summary>
    public static string Log()
    {
        using (StreamReader reader = new StreamReader(new FileStream("RX.log", FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            return reader.ReadToEnd();
    }

    /// <summary>
    /// Calls a control's protected On… method, as Windows Forms does for a real event.
    /// </summary>
    public static void Raise(Control control, string method, EventArgs e)
    {
        typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] { e.GetType() }, null)
            .Invoke(control, new object[] { e });
    }

    /// <summary>
    /// Raises a key's KeyDown or KeyUp on the control, as the user's key would.
    /// </summary>
    public static void Key(Control control, Keys key, bool down)
    {
        Raise(control, down ? "OnKeyDown" : "OnKeyUp", new KeyEventArgs(key));
    }

    [DllImport("libc")]
    private static extern int dup(int fd);

    [DllImport("libc")]
    private static extern int dup2(int fd, int fd2);

    [DllImport("libc")]
    private static extern int close(int fd);

    /// <summary>
    /// What the action writes to the process's standard error, where the winmm stand-in writes
    /// each MCI command.
    /// </summary>
    public static string StandardError(Action action)
    {
        string output = Path.GetTempFileName();
        int saved = dup(2);
        using (FileStream file = new FileStream(output, FileMode.Create))
        {
            dup2((int)file.SafeFileHandle.DangerousGetHandle(), 2);
            try
            {
                action();
            }
            finally
            {
                dup2(saved, 2);
                close(saved);
            }
        }
        return File.ReadAllText(output);
    }

    public static RXCore Start(Form window)
    {
        RXCore core = new RXCore(window, window, false, window.ClientSize.Width, window.ClientSize.Height, false, false, false);
        Assert.True(core.InitializeGraphics());
        return core;
    }
}
