/*
 * Bootstraps and runs the program. The constructor loads settings.xml, sizes a rendering window
 * from its Display section, and creates the engine core and the gamestate manager. Initialize sets
 * up graphics, enters the configured gamestate and queues the first Render and Update actions. Run
 * then pumps the engine and Windows messages until the window closes. Render and Update each add a
 * new copy of themselves to the core's action queue at the end, so each call schedules the next
 * one. Settings, Core and GamestateManager are static fields that the constructor assigns, so they
 * stay null until an AppCode has been built.
 */
using System;
using System.Windows.Forms;
using Microsoft.DirectX.Direct3D;
using RXEngine;
using RXEngine.Rendering;
using Starhunt.GameObjects;
using Starhunt.BaseCode;

					

namespace Starhunt
{
	public class AppCode
	{
        private Font mFont;
        private static RXCore mCore;

        private RenderingWindow mWindow;
        private static Settings mSettings;
        private static GamestateManager mGamestateManager;
        
        /// <summary>
        /// Ring of the last 20 frame times in seconds, averaged into mFPS each time the ring fills.
        /// </summary>
        private float[] mFPSArray = new float[20];
        /// <summary>
        /// Rounded frames per second, recomputed once every 20 frames.
        /// </summary>
        private float mFPS;
        private int mFPSCounter;


        #region Properties
        public static Settings Settings
        {
            get { return mSettings; }
        }

        public static RXCore Core
        {
            get { return mCore; }
        }

        public static GamestateManager GamestateManager
        {
            get { return mGamestateManager; }
            set { mGamestateManager = value; }
        }

        

        #endregion

        public AppCode()
        {
            mSettings = new Settings();
            mSettings.Load("settings.xml");

            // These unboxing casts need Settings to have parsed each value as int or bool; a value
            // stored with any other type makes the cast throw InvalidCastException.
            int width = (int)mSettings["Display"]["width"];
            int height = (int)mSettings["Display"]["height"];
            bool fullscreen = (bool)mSettings["Display"]["fullScreen"];
            bool nPerfHUD = (bool)mSettings["Display"]["nPerfHUD"];

            mWindow = new RenderingWindow();
            mWindow.ClientSize = new System.Drawing.Size(width, height);
            mWindow.Text = "Starhunt";

            mCore = new RXCore(mWindow, mWindow, fullscreen, width, height, false, false ,nPerfHUD );

            mGamestateManager = new GamestateManager();

            RXAction QuitDemoAction = new RXAction(QuitDemo, 92);
            RXCore.ActionQueue.Add(QuitDemoAction);
        }

        public bool Initialize()
        {
            // If graphics setup fails, nothing else is initialized, and Main shows a message box
            // and returns without entering the loop.
            if(!mCore.InitializeGraphics())
            {
                return false;
            }

            Application.ApplicationExit += new EventHandler(Quit);

            // SwitchGamestate maps only "Level" to a state; any other name logs a message and
            // leaves no gamestate set.
            mGamestateManager.SwitchGamestate((string)mSettings["Application"]["Gamestate"]);
            mFont = new Microsoft.DirectX.Direct3D.Font(RXCore.RXDevice, 12, 0, FontWeight.Bold, 1, false, CharacterSet.Default, Precision.Default, FontQuality.Default, PitchAndFamily.DefaultPitch, "Arial");

            // The timer starts just before the first frames are queued, so the first frame-time
            // readings are measured from this point.
            RXCore.Timer.Start();
            RXAction renderAction = new RXAction(Render);
            RXCore.ActionQueue.Add(renderAction);
            RXAction updateAction = new RXAction(Update);
            RXCore.ActionQueue.Add(updateAction);
            
            mWindow.Show();
            
            return true;
        }

        /// <summary>
        /// Advances the active gamestate, exits on Escape, then queues itself again so updating
        /// continues on later core updates.
        /// </summary>
        public void Update(object param)
        {
            mGamestateManager.Update();
            
            if (RXCore.Input.KeyPressed(Microsoft.DirectX.DirectInput.Key.Escape))
            {
                Application.Exit();
            }

            RXAction action = new RXAction(Update);
            RXCore.ActionQueue.Add(action);

        }

        /// <summary>
        /// Clears colour and depth, lets the active gamestate draw, records the frame time, flushes
        /// RXCore.IMRenderer's buffer, presents the frame, and queues itself again.
        /// </summary>
        public void Render(object param)
        {
            RXCore.RXDevice.Clear(Microsoft.DirectX.Direct3D.ClearFlags.Target | Microsoft.DirectX.Direct3D.ClearFlags.ZBuffer, System.Drawing.Color.Black, 1.0f, 0);
            RXCore.RXDevice.BeginScene();

            //Render things here
            mGamestateManager.Render();


            #region profiling
            // The counter is incremented before the write, so it stays in 0..19. On reaching 20 it
            // wraps to 0 and the whole ring is averaged.
            mFPSCounter++;
            if (mFPSCounter == mFPSArray.Length)
            {
                mFPSCounter = 0;
                mFPS = 0;
                foreach (float deltaTime in mFPSArray)
                {
                    mFPS += deltaTime;
                }
                // Frames divided by their total time: 20 frames of 0.016 s sum to 0.32 s, giving
                // 20 / 0.32 = 62.5. Math.Round rounds half to even, so this becomes 62.
                mFPS = mFPSArray.Length / mFPS;
                mFPS = (float)Math.Round((double)mFPS);
            }
            mFPSArray[mFPSCounter] = (float)RXCore.Timer.ElapsedSeconds;
            #endregion

            RXCore.IMRenderer.RenderBuffer();
            RXCore.RXDevice.EndScene();
            RXCore.RXDevice.Present();
            
            // A full garbage collection and finalizer wait run after every presented frame, so
            // their cost is counted in the next frame time.
            GC.Collect();
            GC.WaitForPendingFinalizers();

            RXAction action = new RXAction(Render);
            RXCore.ActionQueue.Add(action);
        }

        /// <summary>
        /// Windows Forms needs the main thread in a single-threaded apartment.
        /// </summary>
        [STAThread]
        static void Main()
        {
            AppCode app = new AppCode();
            if (!app.Initialize())
            {
                MessageBox.Show("Could not initialize Direct3D.");
                return;
            }
            app.Run();
        }

        /// <summary>
        /// Each pass calls mCore.Update and then processes pending window messages. The loop ends
        /// once the window is no longer created, for example after Application.Exit closes it.
        /// </summary>
        public void Run()
        {
            while (mWindow.Created)
            {
                mCore.Update();
                Application.DoEvents();
            }
        }

        public void QuitDemo(Object Param)
        {
            Application.Exit();
        }

        /// <summary>
        /// Attached to Application.ApplicationExit in Initialize.
        /// </summary>
        private void Quit(object sender, EventArgs e)
        {
            Application.Exit();
        }
	}
}
