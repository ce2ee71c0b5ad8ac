using System.Collections.Generic;
using Microsoft.DirectX.Direct3D;

namespace RXEngine
{
    /// <summary>
    /// Subclasses fill mScreen and mRenderTargets. Nothing here creates them, so both stay null
    /// until a subclass assigns them.
    /// </summary>
    public abstract class RXPostProcess
    {
        /// <summary>
        /// original render target|back buffer
        /// </summary>
        protected Surface mScreen;

        /// <summary>
        /// list of all textures which will be rendered to
        /// </summary>
        protected List<Texture> mRenderTargets;

        /// <summary>
        /// set all render targets for this post process
        /// </summary>
        public abstract void SetRenderContext();

        /// <summary>
        /// execute the post process rendering pass
        /// </summary>
        public abstract void Execute();


        protected RXPostProcess()
        {

        }
    }
}
