/*
 * Wraps a Direct3D index buffer of int indices in the managed pool, created from RXCore's device
 * by the sized constructor; Copy writes an index array into it starting at offset 0.
 */
using System;
using Microsoft.DirectX.Direct3D;

namespace RXEngine
{
    public class RXIndexBuffer
    {
        #region Vars
        private IndexBuffer mIndexBuffer = null;
        #endregion

        #region Properties

        public IndexBuffer IndexBuffer
        {
            get { return mIndexBuffer; }
        }
        #endregion

        public RXIndexBuffer()
        {
            mIndexBuffer = null;
        }

        public RXIndexBuffer(int Size)
        {
            mIndexBuffer = null;
            Init(Size);
        }

        /// <summary>
        /// Returns false and leaves the buffer null when there is no device; the sized constructor
        /// ignores the result.
        /// </summary>
        private bool Init(int size)
        {
            Device device = RXCore.RXDevice;
            if (device == null)
            {
                return false;
            }
            // Create the buffers
            mIndexBuffer = new IndexBuffer(typeof(int), size, device, Usage.WriteOnly, Pool.Managed);
            return true;
        }

        /// <summary>
        /// Copy index data into the index buffer
        /// </summary>
        public bool Copy(System.Array data)
        {
            mIndexBuffer.SetData(data, 0, LockFlags.None);
            return true;
        }
    }
}
