// Stands in for Managed DirectX's Direct3D device, its adapter list and presentation settings
// (namespace Microsoft.DirectX.Direct3D). The device draws nothing: it keeps the state the code
// sets so it can be read back, and counts the primitives drawn by primitive type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Microsoft.DirectX.Direct3D
{
    public class Device
    {
        private PresentParameters mPresentParameters;
        private RenderStates mRenderState = new RenderStates();
        private Transforms mTransform = new Transforms();
        private Surface[] mRenderTargets = new Surface[4];
        private Surface mDepthStencilSurface;
        private VertexDeclaration mVertexDeclaration;
        private IndexBuffer mIndices;
        private VertexBuffer[] mStreams = new VertexBuffer[16];
        private int[] mStreamOffsets = new int[16];
        private int[] mStreamStrides = new int[16];
        private Dictionary<PrimitiveType, int> mPrimitiveCount = new Dictionary<PrimitiveType, int>();

        /// <summary>
        /// The stand-in device is never lost, so it is never reset and handlers are not kept.
        /// </summary>
        public event EventHandler DeviceReset
        {
            // Handlers are dropped here, whereas in Managed DirectX the event keeps them and
            // raises them after the device is reset.
            add { }
            remove { }
        }

        /// <summary>
        /// Keeps the first presentation parameters (the only swap chain the stand-in models) and
        /// makes the back buffer and, if asked for, the depth buffer at their size.
        /// </summary>
        public Device(int adapter, DeviceType deviceType, Control renderWindow, CreateFlags behaviorFlags, params PresentParameters[] presentationParameters)
        {
            // Only the first entry is read and nothing is validated, whereas Managed DirectX
            // checks the parameters and throws if the device cannot be created.
            mPresentParameters = presentationParameters[0];
            mRenderTargets[0] = new Surface(mPresentParameters.BackBufferWidth, mPresentParameters.BackBufferHeight);
            if (mPresentParameters.EnableAutoDepthStencil)
            {
                mDepthStencilSurface = new Surface(mPresentParameters.BackBufferWidth, mPresentParameters.BackBufferHeight);
            }
            foreach (PrimitiveType type in Enum.GetValues(typeof(PrimitiveType)))
            {
                mPrimitiveCount[type] = 0;
            }
        }

        public RenderStates RenderState
        {
            get { return mRenderState; }
        }

        public Transforms Transform
        {
            get { return mTransform; }
        }

        public PresentParameters PresentationParameters
        {
            get { return mPresentParameters; }
        }

        public VertexDeclaration VertexDeclaration
        {
            get { return mVertexDeclaration; }
            set { mVertexDeclaration = value; }
        }

        public IndexBuffer Indices
        {
            get { return mIndices; }
            set { mIndices = value; }
        }

        public Surface DepthStencilSurface
        {
            get { return mDepthStencilSurface; }
            set { mDepthStencilSurface = value; }
        }

        /// <summary>
        /// Primitives drawn since the device was made, by primitive type (every type has an entry).
        /// </summary>
        public Dictionary<PrimitiveType, int> PrimitiveCount
        {
            get { return mPrimitiveCount; }
        }

        /// <summary>
        /// Clear, BeginScene, EndScene and Present do nothing in this stub, whereas in Managed
        /// DirectX they clear the buffers, bracket the drawing calls and show the back buffer.
        /// </summary>
        public void Clear(ClearFlags flags, System.Drawing.Color color, float zdepth, int stencil)
        {
        }

        public void Clear(ClearFlags flags, int color, float zdepth, int stencil)
        {
        }

        public void BeginScene()
        {
        }

        public void EndScene()
        {
        }

        public void Present()
        {
        }

        public void DrawPrimitives(PrimitiveType primitiveType, int startVertex, int primitiveCount)
        {
            // Nothing is drawn here: only the type and count are used, and the other arguments are
            // ignored.
            mPrimitiveCount[primitiveType] += primitiveCount;
        }

        public void DrawIndexedPrimitives(PrimitiveType primitiveType, int baseVertex, int minVertexIndex, int numVertices, int startIndex, int primCount)
        {
            mPrimitiveCount[primitiveType] += primCount;
        }

        public void SetStreamSource(int streamNumber, VertexBuffer streamData, int offsetInBytes, int stride)
        {
            mStreams[streamNumber] = streamData;
            mStreamOffsets[streamNumber] = offsetInBytes;
            mStreamStrides[streamNumber] = stride;
        }

        /// <summary>
        /// Reads back what SetStreamSource set for the stream (null when nothing was set).
        /// </summary>
        public VertexBuffer GetStreamSource(int streamNumber, out int offsetInBytes, out int stride)
        {
            offsetInBytes = mStreamOffsets[streamNumber];
            stride = mStreamStrides[streamNumber];
            return mStreams[streamNumber];
        }

        public Surface GetRenderTarget(int renderTargetIndex)
        {
            return mRenderTargets[renderTargetIndex];
        }

        public void SetRenderTarget(int renderTargetIndex, Surface renderTarget)
        {
            mRenderTargets[renderTargetIndex] = renderTarget;
        }
    }

    /// <summary>
    /// The device's render states; each keeps the value last set.
    /// </summary>
    public class RenderStates
    {
        private bool mZBufferEnable;
        /// <summary>
        /// This starts false here, whereas Direct3D starts with depth writes on.
        /// </summary>
        private bool mZBufferWriteEnable;
        private bool mAlphaBlendEnable;
        private bool mAlphaTestEnable;
        private bool mPointSpriteEnable;
        private bool mLighting = true;
        /// <summary>
        /// The depth function, both blends and the point size start at their type's default here,
        /// whereas Direct3D starts them at less-or-equal, one, zero and 1.
        /// </summary>
        private Compare mZBufferFunction;
        private Blend mSourceBlend;
        private Blend mDestinationBlend;
        private float mPointSize;
        private ColorWriteEnable mColorWriteEnable = ColorWriteEnable.RedGreenBlueAlpha;
        private Cull mCullMode = Cull.CounterClockwise;

        public bool ZBufferEnable
        {
            get { return mZBufferEnable; }
            set { mZBufferEnable = value; }
        }

        public bool ZBufferWriteEnable
        {
            get { return mZBufferWriteEnable; }
            set { mZBufferWriteEnable = value; }
        }

        public bool AlphaBlendEnable
        {
            get { return mAlphaBlendEnable; }
            set { mAlphaBlendEnable = value; }
        }

        public bool AlphaTestEnable
        {
            get { return mAlphaTestEnable; }
            set { mAlphaTestEnable = value; }
        }

        public bool PointSpriteEnable
        {
            get { return mPointSpriteEnable; }
            set { mPointSpriteEnable = value; }
        }

        public bool Lighting
        {
            get { return mLighting; }
            set { mLighting = value; }
        }

        public Compare ZBufferFunction
        {
            get { return mZBufferFunction; }
            set { mZBufferFunction = value; }
        }

        public Blend SourceBlend
        {
            get { return mSourceBlend; }
            set { mSourceBlend = value; }
        }

        public Blend DestinationBlend
        {
            get { return mDestinationBlend; }
            set { mDestinationBlend = value; }
        }

        public float PointSize
        {
            get { return mPointSize; }
            set { mPointSize = value; }
        }

        public ColorWriteEnable ColorWriteEnable
        {
            get { return mColorWriteEnable; }
            set { mColorWriteEnable = value; }
        }

        public Cull CullMode
        {
            get { return mCullMode; }
            set { mCullMode = value; }
        }
    }

    /// <summary>
    /// The device's fixed-function transforms; each keeps the matrix last set.
    /// </summary>
    public class Transforms
    {
        private Matrix mView;
        private Matrix mProjection;

        public Matrix View
        {
            get { return mView; }
            set { mView = value; }
        }

        public Matrix Projection
        {
            get { return mProjection; }
            set { mProjection = value; }
        }
    }

    public class PresentParameters
    {
        private int mBackBufferCount;
        private Format mBackBufferFormat;
        private int mBackBufferWidth;
        private int mBackBufferHeight;
        private PresentInterval mPresentationInterval;
        private DepthFormat mAutoDepthStencilFormat;
        private bool mEnableAutoDepthStencil;
        private SwapEffect mSwapEffect;
        private bool mWindowed;
        private Control mDeviceWindow;

        public int BackBufferCount
        {
            get { return mBackBufferCount; }
            set { mBackBufferCount = value; }
        }

        public Format BackBufferFormat
        {
            get { return mBackBufferFormat; }
            set { mBackBufferFormat = value; }
        }

        public int BackBufferWidth
        {
            get { return mBackBufferWidth; }
            set { mBackBufferWidth = value; }
        }

        public int BackBufferHeight
        {
            get { return mBackBufferHeight; }
            set { mBackBufferHeight = value; }
        }

        public PresentInterval PresentationInterval
        {
            get { return mPresentationInterval; }
            set { mPresentationInterval = value; }
        }

        public DepthFormat AutoDepthStencilFormat
        {
            get { return mAutoDepthStencilFormat; }
            set { mAutoDepthStencilFormat = value; }
        }

        public bool EnableAutoDepthStencil
        {
            get { return mEnableAutoDepthStencil; }
            set { mEnableAutoDepthStencil = value; }
        }

        public SwapEffect SwapEffect
        {
            get { return mSwapEffect; }
            set { mSwapEffect = value; }
        }

        public bool Windowed
        {
            get { return mWindowed; }
            set { mWindowed = value; }
        }

        public Control DeviceWindow
        {
            get { return mDeviceWindow; }
            set { mDeviceWindow = value; }
        }
    }

    /// <summary>
    /// The machine's display adapters: here always one, adapter 0, showing 32-bit colour.
    /// </summary>
    public static class Manager
    {
        private static AdapterListCollection mAdapters = new AdapterListCollection();

        public static AdapterListCollection Adapters
        {
            get { return mAdapters; }
        }

        public static Caps GetDeviceCaps(int adapter, DeviceType deviceType)
        {
            // Only the two adapter-group fields are filled here, whereas the real call reports the
            // device's full capabilities.
            Caps caps = new Caps();
            caps.NumberOfAdaptersInGroup = 1;
            caps.AdapterOrdinalInGroup = 0;
            return caps;
        }

        public static bool CheckDeviceType(int adapter, DeviceType checkType, Format displayFormat, Format backBufferFormat, bool windowed)
        {
            // Any formats and window mode are accepted for adapter 0 here, whereas Managed DirectX
            // asks the driver whether it supports that combination.
            return adapter == 0;
        }
    }

    public class AdapterListCollection
    {
        private List<AdapterInformation> mAdapters = new List<AdapterInformation>();

        public AdapterListCollection()
        {
            mAdapters.Add(new AdapterInformation(0));
        }

        public AdapterInformation Default
        {
            get { return mAdapters[0]; }
        }

        public AdapterInformation this[int index]
        {
            get { return mAdapters[index]; }
        }

        public IEnumerator GetEnumerator()
        {
            return mAdapters.GetEnumerator();
        }
    }

    public class AdapterInformation
    {
        private int mAdapter;

        public AdapterInformation(int adapter)
        {
            mAdapter = adapter;
        }

        public int Adapter
        {
            get { return mAdapter; }
        }

        public DisplayMode CurrentDisplayMode
        {
            get
            {
                DisplayMode mode = new DisplayMode();
                mode.Format = Format.A8R8G8B8;
                return mode;
            }
        }

        public WhqlInformation GetWhqlInformation()
        {
            WhqlInformation info = new WhqlInformation();
            info.Description = "Direct3D stand-in adapter";
            return info;
        }
    }

    public struct DisplayMode
    {
        public Format Format;
    }

    public class WhqlInformation
    {
        public string Description;
    }

    public struct Caps
    {
        public int NumberOfAdaptersInGroup;
        public int AdapterOrdinalInGroup;
    }
}
