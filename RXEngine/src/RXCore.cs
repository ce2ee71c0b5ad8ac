/*
 * Holds the engine's shared services in static fields, so any code can reach the Direct3D device,
 * sound device, caches, input, timer, action queue, logger, lights and world matrices through
 * static properties. The constructor resets the services that don't need a device and stores the
 * window and display settings. InitializeGraphics must then succeed before the device, font,
 * camera, sound device and MP3 player exist, and before Update can run. InitializeGraphics also
 * puts RXUpdate on the action queue; RXUpdate queues itself again on each run, so the timer and
 * input are refreshed on every queue pass. When the device is reset, every cached effect is
 * reloaded from its key.
 */
using System;
using System.Collections.Generic;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX.DirectSound;
using System.Windows.Forms;

namespace RXEngine
{
    public class RXCore
    {
        static private Microsoft.DirectX.Direct3D.Device mDevice = null;
        static private Microsoft.DirectX.DirectSound.Device mSoundDevice = null;
        static private RXMp3 mMP3Player;
        static private RXCamera mCamera;
        /// <summary>
        /// These are created once when the type is initialised and the constructor does not replace
        /// them, so they outlive any later RXCore, unlike the effect cache.
        /// </summary>
        static private RXTextureCache mTextureCache = new RXTextureCache();
        /// <summary>
        /// Keyed by the name passed to RXEffect.Load; OnResetDevice reloads each entry from its
        /// key.
        /// </summary>
        static private Dictionary<string,RXEffect> mEffectCache = new Dictionary<string,RXEffect>();
        static private RXMeshCache mMeshCache = new RXMeshCache();
        static private RXInput mInput;
        static private RXTimer mTimer;
        static private RXImmediateRenderer mIMRenderer = new RXImmediateRenderer();
        private Control mRenderPlane = null;
        private Control mWindow;
        static private RXActionQueue mQueue;
        static private RXLogger mLog;
        static private List<RXLight> mLights;
        private bool mFullScreen;
        private int mWidth;
        private int mHeight;
        static private Microsoft.DirectX.Direct3D.Font mFontRenderer;
        private bool mVR;
        private bool mVSync;
        private bool mNVPerf;
        static private RXMatrix mOldWorld = RXMatrix.Identity;
        static private RXMatrix mWorld;
        static private RXPostProcess mPost;

        /// <summary>
        /// Because the services are static, each new instance replaces the logger, timer, input,
        /// action queue, lights and effect cache for all code; the device is left alone until
        /// InitializeGraphics.
        /// </summary>
        public RXCore(Control RenderPlane, Control Window, bool FullScreen, int Width, int Height,bool VR, bool VSync, bool NVPerf)
        {
            // Replaces the cache created by the field initialiser, dropping any effects added
            // before this instance was built.
            mEffectCache = new Dictionary<string, RXEffect>();
            mLog = new RXLogger();            
            mRenderPlane = RenderPlane;
            mTimer = new RXTimer();
            mInput = new RXInput(Window);
            mQueue = new RXActionQueue();
            mLights = new List<RXLight>();
            mWorld = RXMatrix.Identity;

            mWindow = Window;
            mFullScreen = FullScreen;
            mWidth = Width;
            mHeight = Height;
            mVR = VR;
            mVSync = VSync;
            mNVPerf = NVPerf;
            // In full screen mode the mouse cursor is hidden as soon as the core is built, before
            // any device exists.
            if (mFullScreen)
                Cursor.Hide();

            RXXML.Init();
        }
       
        
        /// <summary>
        /// Creates the device and the services that depend on it, and returns true on success. A
        /// DirectXException at any step, including the sound setup, shows its message in a box and
        /// returns false; fields already assigned keep their values. Other exception types
        /// propagate to the caller.
        /// </summary>
        public bool InitializeGraphics()
        {
            AdapterInformation adapter = Manager.Adapters.Default;

            DeviceType deviceType = DeviceType.Hardware;

            // Every adapter is scanned and the last one whose WHQL description matches is chosen;
            // the device type becomes Reference whether or not a match was found.
            if (mNVPerf)
            {
                foreach (AdapterInformation ad in Manager.Adapters)
                {
                    WhqlInformation WHQLInfo = ad.GetWhqlInformation();
                    string description = WHQLInfo.Description;
                    if (description == "NVIDIA PerfHUD")
                    {
                        adapter = ad;
                    }
                }
                deviceType = DeviceType.Reference;
            }

            try
            {
                if (!mVR)
                {
                    PresentParameters presentParams = new PresentParameters();
                    presentParams.BackBufferCount = 1;
                    // The back buffer takes the format of the adapter's current display mode and
                    // the size given to the constructor.
                    presentParams.BackBufferFormat = adapter.CurrentDisplayMode.Format;
                    presentParams.BackBufferWidth = mWidth;
                    presentParams.BackBufferHeight = mHeight;
                    // Immediate presents without waiting for the vertical retrace; One waits for
                    // it, which caps the frame rate at the refresh rate.
                    if (!mVSync)
                        presentParams.PresentationInterval = PresentInterval.Immediate;
                    else
                        presentParams.PresentationInterval = PresentInterval.One;
                    presentParams.AutoDepthStencilFormat = DepthFormat.D16;
                    presentParams.EnableAutoDepthStencil = true;
                    presentParams.SwapEffect = SwapEffect.Discard;
                    presentParams.Windowed = !mFullScreen;
                    mDevice = new Microsoft.DirectX.Direct3D.Device(adapter.Adapter, deviceType, mRenderPlane, CreateFlags.HardwareVertexProcessing, presentParams);
                }
                else
                {
                    // The stereo path builds one adapter-group device on adapter 0 with hardware
                    // processing; the PerfHUD adapter and device type chosen above are not used
                    // here.
                    PresentParameters[] presentParams = null;
                    Caps device_caps = Manager.GetDeviceCaps(0, DeviceType.Hardware);
                    // A card with fewer than two heads in the group raises a DirectXException,
                    // which the catch below turns into a message box and a false result.
                    if (device_caps.NumberOfAdaptersInGroup < 2)
                        throw new DirectXException("Stereo needs a graphics card with two heads.");
                    presentParams = new PresentParameters[device_caps.NumberOfAdaptersInGroup];
                    presentParams[0] = new PresentParameters();
                    presentParams[1] = new PresentParameters();

                    Format format = Manager.Adapters[0].CurrentDisplayMode.Format;

                    // Checks that adapter 0 supports the current format as both display and back
                    // buffer format in full screen; only then are both heads set up full screen.
                    if (Manager.CheckDeviceType(0, DeviceType.Hardware, format, format, false))
                    {
                        presentParams[0].Windowed = false;
                        presentParams[0].BackBufferFormat = format;
                        presentParams[0].BackBufferCount = 1;
                        presentParams[0].BackBufferWidth = mWidth;
                        presentParams[0].BackBufferHeight = mHeight;
                        presentParams[0].SwapEffect = SwapEffect.Discard;
                        presentParams[0].DeviceWindow = mRenderPlane;
                        presentParams[0].AutoDepthStencilFormat = DepthFormat.D16;
                        presentParams[0].EnableAutoDepthStencil = true;

                        if (!mVSync)
                            presentParams[0].PresentationInterval = PresentInterval.Immediate;
                        else
                            presentParams[0].PresentationInterval = PresentInterval.One;
                        // Each head of a group device needs its own device window, so the second
                        // head gets a new form that is never shown here.
                        Form dummy = new Form();

                        presentParams[1].Windowed = false;
                        presentParams[1].BackBufferFormat = format;
                        presentParams[1].BackBufferCount = 1;
                        presentParams[1].BackBufferWidth = mWidth;
                        presentParams[1].BackBufferHeight = mHeight;
                        presentParams[1].SwapEffect = SwapEffect.Discard;
                        presentParams[1].DeviceWindow = dummy;
                        presentParams[1].AutoDepthStencilFormat = DepthFormat.D16;
                        presentParams[1].EnableAutoDepthStencil = true;

                        if (!mVSync)
                            presentParams[1].PresentationInterval = PresentInterval.Immediate;
                        else
                            presentParams[1].PresentationInterval = PresentInterval.One;
                    }
                    else
                        presentParams[device_caps.AdapterOrdinalInGroup].Windowed = true;
                                        
                    // AdapterGroupDevice makes one device that drives every head described in the
                    // array.
                    mDevice = new Microsoft.DirectX.Direct3D.Device(0, DeviceType.Hardware, mRenderPlane, CreateFlags.HardwareVertexProcessing | CreateFlags.AdapterGroupDevice, presentParams);                    
                }
                                                
                // LessEqual lets a pixel at exactly the stored depth pass, so geometry drawn again
                // at the same depth is not rejected.
                mDevice.RenderState.ZBufferEnable = true;
                mDevice.RenderState.ZBufferWriteEnable = true;
                mDevice.RenderState.ZBufferFunction = Compare.LessEqual;

                // Init Font Renderer
                mDevice.DeviceReset += new EventHandler(this.OnResetDevice);
                mFontRenderer = new Microsoft.DirectX.Direct3D.Font(mDevice, 12, 0, FontWeight.Bold, 1, false, CharacterSet.Default, Precision.Default, FontQuality.Default, PitchAndFamily.DefaultPitch | PitchAndFamily.FamilyDoNotCare, "Arial");

                // Init camera
                mCamera = new RXCamera(new RXVector3(0,0,0),new RXVector3(1,0,0),1,500,(float)Math.PI / 2.0f,(float)mDevice.PresentationParameters.BackBufferWidth / (float)mDevice.PresentationParameters.BackBufferHeight);

                // Queues the first RXUpdate; each run of RXUpdate queues the next, so this single
                // call keeps the timer and input updating. The camera built just above takes its
                // aspect ratio from the real back buffer; for example, 800 by 600 gives 1.333.
                mQueue.Add(new RXAction(this.RXUpdate));

                Log.WriteLine("DirectX Initialized");

                // Init Sounds
                Log.Write("Initialize DirectSound... ");
                // DirectSound needs a cooperative level set against the window before its buffers
                // are used; Priority level is requested here.
                mSoundDevice = new Microsoft.DirectX.DirectSound.Device();
                mSoundDevice.SetCooperativeLevel( mWindow, CooperativeLevel.Priority );
                mMP3Player = new RXMp3();
                Log.WriteLine("Sucessful");
            }
            catch (DirectXException exp)
            {
                MessageBox.Show(exp.Message);
                return false;
            }

            return true;
        }
        /// <summary>
        /// Runs one pass of the action queue and then the MP3 player; mMP3Player is only assigned
        /// in InitializeGraphics, so this must not run before that call succeeds.
        /// </summary>
        public void Update()
        {
            mQueue.Update();
            mMP3Player.Update();
        }

        /// <summary>
        /// The parameter is unused. The timer is advanced before input is read, and the method then
        /// queues itself again; without that line the timer and input would update only once.
        /// </summary>
        public void RXUpdate(object param)
        {
            mTimer.Update();
            mInput.Update();

            mQueue.Add(new RXAction(this.RXUpdate));
        }

        #region Properties


        /// <summary>
        /// Each cached effect is replaced by a new RXEffect loaded from its key. The keys are
        /// copied first because assigning to the dictionary while enumerating its Keys collection
        /// throws InvalidOperationException.
        /// </summary>
        private void OnResetDevice(object sender, EventArgs e)
        {
            List<string> keys = new List<string>();                       
            foreach(string str in mEffectCache.Keys)
            {
                keys.Add(str);
            }

            foreach (string str in keys)
            {
                RXEffect fx = new RXEffect();
                fx.Load(str);
                mEffectCache[str] = fx;
            }
        }

        static public Microsoft.DirectX.Direct3D.Device RXDevice
        {
            get
            {
                return mDevice;
            }
        }
        static public Microsoft.DirectX.DirectSound.Device SoundDevice
        {
            get
            {
                return mSoundDevice;
            }
        }
        static public RXMp3 MP3Player
        {
            get
            {
                return mMP3Player;
            }
        }
        static public Microsoft.DirectX.Direct3D.Font FontRenderer
        {
            get
            {
                return mFontRenderer;
            }
        }
        static public RXCamera Camera 
        {
            get
            {
                return mCamera;
            }
            set
            {
                mCamera = value;
            }
        }
        static public RXTextureCache TextureCache
        {
            get
            {
                return mTextureCache;
            }
        }
        static public RXImmediateRenderer IMRenderer
        {
            get
            {
                return mIMRenderer;
            }
        }
        /// <summary>
        /// The live dictionary is returned, so effects that callers add are also reloaded on device
        /// reset.
        /// </summary>
        static public Dictionary<string, RXEffect> EffectCache
        {
            get
            {
                return mEffectCache;
            }
        }
        static public RXMeshCache MeshCache
        {
            get
            {
                return mMeshCache;
            }
        }
        static public RXInput Input
        {
            get
            {
                return mInput;
            }
        }
        static public RXTimer Timer
        {
            get
            {
                return mTimer;
            }
        }
        static public RXLogger Log
        {
            get
            {
                return mLog;
            }
        }
        static public RXActionQueue ActionQueue
        {
            get
            {
                return mQueue;
            }
        }
        /// <summary>
        /// The live list is returned; a new RXCore replaces it with an empty one.
        /// </summary>
        static public List<RXLight> Lights
        {
            get { return mLights; }
        }

        /// <summary>
        /// Plain shared storage: setting World does not touch OldWorld.
        /// </summary>
        static public RXMatrix World
        {
            get
            {
                return mWorld;
            }
            set
            {
                 mWorld = value;
            }
        }

        static public RXMatrix OldWorld
        {
            get
            {
                return mOldWorld;
            }
            set
            {
                 mOldWorld = value;
            }
        }

        static public RXPostProcess Post
        {
            get { return mPost; }
            set { mPost = value; }
        }

        /// <summary>
        /// Read from the device's current presentation parameters rather than the constructor's
        /// width, so it follows the real back buffer; it throws NullReferenceException before the
        /// device exists.
        /// </summary>
        static public int BackbufferWidth
        {
            get { return RXCore.RXDevice.PresentationParameters.BackBufferWidth; }
        }
        static public int BackbufferHeight
        {
            get { return RXCore.RXDevice.PresentationParameters.BackBufferHeight; }
        }
        #endregion
    }
}
