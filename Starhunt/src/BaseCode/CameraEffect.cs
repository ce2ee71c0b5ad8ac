/*
 * A post-process step that, in SetRenderContext, keeps the device's current render target and
 * redirects drawing into an A8R8G8B8 render-target texture the size of the back buffer.
 */
using System;

using RXEngine;
using Microsoft.DirectX.Direct3D;

namespace Starhunt.BaseCode
{
    class CameraEffect : RXPostProcess
    {
        private RXFSQuad mScreenQuad;
        private Texture mScreenBuffer;

        public CameraEffect()
        {

            mScreenQuad = new RXFSQuad();
            int width = RXCore.RXDevice.PresentationParameters.BackBufferWidth;
            int height = RXCore.RXDevice.PresentationParameters.BackBufferHeight;
            // Colour render target matching the back buffer size.
            mScreenBuffer = new Texture(RXCore.RXDevice, width, height, 0, Usage.RenderTarget, Format.A8R8G8B8, Pool.Default);
        }

        public override void SetRenderContext()
        {
            // The current render target 0 is stored in the inherited mScreen field before it is
            // replaced, so the previous target stays reachable.
            mScreen = RXCore.RXDevice.GetRenderTarget(0);
            RXCore.RXDevice.SetRenderTarget(0, mScreenBuffer.GetSurfaceLevel(0));
        }

        


        public override void Execute()
        {
            throw new Exception("The method or operation is not implemented.");
        }
    }
}
