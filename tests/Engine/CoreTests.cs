/*
 * Runs the engine core in a 640×480 window. It checks device and subsystem setup, the update loop
 * that drains the action queue, the queue's ordering rules, the failing stereo setup and how the
 * timer sums time. Input and time change only inside core.Update, when the queued RXUpdate runs
 * and then queues itself again. Each test rebuilds the engine in a fresh data folder through
 * EngineProbe.StartWith.
 */
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX.DirectInput;
using RXEngine;
using Xunit;

namespace Tests.Engine
{
    public class CoreTests
    {
        [Fact]
        public void InitializeGraphicsMakesTheDevicesAndUpdateRunsTheQueue()
        {
            RXCore core = EngineProbe.StartWith();
            // The input's parent is the test's own window, so key events can be sent to it.
            Form window = (Form)RXCore.Input.Parent;

            Assert.Equal(640, RXCore.BackbufferWidth);
            Assert.Equal(480, RXCore.BackbufferHeight);
            Assert.Equal(Compare.LessEqual, RXCore.RXDevice.RenderState.ZBufferFunction);
            Assert.NotNull(RXCore.FontRenderer);
            Assert.NotNull(RXCore.SoundDevice);
            Assert.NotNull(RXCore.MP3Player);
            // The camera's aspect comes from the back buffer: (1 / tan 45°) / (640 / 480).
            Assert.Equal(0.75, RXCore.Camera.Projection.M11, 4);

            // A key pressed on the window shows only once an update has run the queued RXUpdate.
            TestEngine.Key(window, Keys.W, true);
            Assert.False(RXCore.Input.KeyPressed(Key.W));
            Assert.Equal(0, RXCore.Timer.CurrentSeconds);
            core.Update();
            Assert.True(RXCore.Input.KeyPressed(Key.W));
            double first = RXCore.Timer.CurrentSeconds;
            // Time stands at 0 until the first update moves it.
            Assert.True(first > 0);

            // RXUpdate queued itself again, so the next update advances the timer once more.
            core.Update();
            Assert.True(RXCore.Timer.CurrentSeconds > first);

            Assert.Contains("DirectX Initialized", TestEngine.Log());
        }

        [Fact]
        public void QueueFiresOnePerUpdateInTimeOrderAndThreadActionsOnTheirOwnThread()
        {
            EngineProbe.StartWith();
            RXActionQueue queue = new RXActionQueue();
            string fired = "";
            RXAction.RXActionDelegate record = delegate(object p) { fired += (string)p; };
            int thread = Thread.CurrentThread.ManagedThreadId;
            ManualResetEvent ran = new ManualResetEvent(false);
            RXAction.RXActionDelegate elsewhere = delegate(object p) { thread = Thread.CurrentThread.ManagedThreadId; ran.Set(); };

            // The timer stands at 0, so every action at or before 0 is due.
            queue.Add(new RXAction(record, "a", 0.0));
            queue.Add(new RXAction(record, "late", 1000000.0));
            queue.Add(new RXAction(elsewhere, "t", -2.0, true));
            queue.Add(new RXAction(record, "b", -1.0));
            queue.Add(new RXAction(record, "c", -1.0));

            // Each update fires at most one due action, the earliest first. The first update fires
            // the thread action at -2, and it runs elsewhere, so nothing is recorded yet.
            queue.Update();
            Assert.Equal("", fired);
            Assert.True(ran.WaitOne(5000));
            // The delegate recorded another thread's id, so thread actions do not run on the
            // caller's thread.
            Assert.NotEqual(Thread.CurrentThread.ManagedThreadId, thread);
            queue.Update();
            Assert.Equal("b", fired);
            queue.Update();
            queue.Update();
            queue.Update();
            // b and c tie at -1 and fire in the order they were added, then a at 0. The fifth
            // update finds nothing due, because "late" is far in the future.
            Assert.Equal("bca", fired);

            // Clear drops the pending "late" action. An action added with no time is due on the
            // very next update.
            queue.Clear();
            queue.Add(new RXAction(record, "x"));
            queue.Update();
            Assert.Equal("bcax", fired);
        }

        [Fact]
        public void StereoOnAGroupOfOneAdapterFailsWithAMessage()
        {
            EngineProbe.StartWith();
            Form window = (Form)RXCore.Input.Parent;
            TestEngine.EnterNewFolder(TestEngine.Data(""));
            // A second core on the same window, this time with stereo asked for.
            RXCore core = new RXCore(window, window, false, 640, 480, true, false, false);
            // The message box is closed as soon as it shows.
            System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer();
            closer.Interval = 100;
            closer.Tick += delegate
            {
                // The open forms are copied to a list first, because closing a form changes
                // Application.OpenForms while it is being enumerated.
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                    if (f != window)
                        f.Close();
            };
            closer.Start();
            try
            {
                Assert.False(core.InitializeGraphics());
            }
            finally
            {
                // Disposing the timer stops it from closing forms that later tests open.
                closer.Dispose();
            }
        }

        [Fact]
        public void TimerSumsTheElapsedSecondsUntilReset()
        {
            EngineProbe.StartWith();
            RXTimer timer = RXCore.Timer;
            timer.Start();
            Thread.Sleep(50);
            timer.Update();
            double elapsed = timer.ElapsedSeconds;
            // The lower bound sits a little under 50 ms to allow for the sleep's and the clock's
            // granularity.
            Assert.InRange(elapsed, 0.045, 1.0);
            Thread.Sleep(20);
            timer.Update();
            Assert.InRange(timer.ElapsedSeconds, 0.015, 1.0);
            // CurrentSeconds is the running sum of every ElapsedSeconds since Start.
            Assert.Equal(elapsed + timer.ElapsedSeconds, timer.CurrentSeconds, 9);

            timer.Reset();
            Assert.Equal(0, timer.CurrentSeconds);
        }
    }
}
