/*
 * Wraps a dynamic Direct3D vertex buffer together with the vertex declaration built from an
 * RXVertexDescription. Typical use: construct, call CreateVertexDecl, fill through Copy or
 * Lock/Unlock, then call Activate before either Render overload. Activate binds stream 0 and the
 * declaration, and the draw calls rely on that binding. Dispose releases both the buffer and the
 * declaration.
 */
using Microsoft.DirectX.Direct3D;

namespace RXEngine {
        
        /// summary>
        /// class for a Directx vertex buffer
        /// /summary>
        public class RXVertexBuffer {
                
                private VertexBuffer mVertexBuffer;
                private VertexDeclaration mVertexDecl;
                
                private int mNumVertices;
                
                /// <summary>
                /// Supplies the stride for SetStreamSource and builds the vertex declaration.
                /// </summary>
                private RXVertexDescription mVertexDescription;
                
                private System.Type mType;
                
                /// summary> Returns the number of vertices in the buffer</summary>
                public int NumVertices {
                        get {
                                return mNumVertices;
                        }
                }
                
                public RXVertexBuffer(RXVertexDescription desc, int numVertices, System.Type type, Pool pool) {
                        mVertexBuffer = null;
                        mVertexDecl = null;
                        mNumVertices = numVertices;
                        mVertexDescription = desc;
                        mType = type;
                        Device device = RXCore.RXDevice;
                        // Created with VertexFormats.None, so the buffer has no fixed-function
                        // format and the declaration from CreateVertexDecl describes its layout.
                        mVertexBuffer = new VertexBuffer(mType,numVertices,device, Usage.Dynamic,VertexFormats.None, pool);
                }
                
                ///summary> Binds the buffer to the given stream of the device</summary>
                public void SetStreamSource(int streamNumber) {
                        Microsoft.DirectX.Direct3D.Device device = RXCore.RXDevice;
                        int offsetInBytes = 0;
                        // Binds from byte offset 0 with the description's vertex size as the
                        // stride.
                        device.SetStreamSource(streamNumber,mVertexBuffer,offsetInBytes,mVertexDescription.VertexSize);
                }
                
                public bool CreateVertexDecl() {
                        // Any earlier declaration is disposed before being replaced.
                        if(mVertexDecl != null) { mVertexDecl.Dispose(); }
                        mVertexDecl = mVertexDescription.CreateDeclaration();
                        // Returns false when the description gives no declaration.
                        if(mVertexDecl == null) { return false; }
                        return true;
                }
                
                public void Activate() {
                        Device device = RXCore.RXDevice;
                        SetStreamSource(0);
                        // Sets whatever CreateVertexDecl last produced, or null if it was never
                        // called.
                        device.VertexDeclaration = mVertexDecl;
                }
                
                public bool Copy(System.Array Data) {
                        // Writes the whole array from offset 0. Discard lets the driver hand over
                        // fresh memory instead of waiting on the old contents.
                        mVertexBuffer.SetData(Data,0,LockFlags.Discard);
                        return true;
                }
                
                /// summary> Render begins with the starting vertex and draws the indicated 
                /// number of primitives.</summary>
                public void Render(PrimitiveType pt, int numPrimitives) {
                        Microsoft.DirectX.Direct3D.Device device = RXCore.RXDevice;
                        // Always starts drawing at vertex 0 of the stream currently bound.
                        device.DrawPrimitives(pt,0,numPrimitives);
                }
                
                /// <summary>
                /// Derives the primitive count from NumVertices. With 9 vertices: TriangleList
                /// gives 3, TriangleStrip 7, LineList 4 (integer division drops the leftover
                /// vertex) and LineStrip 8. Any other type leaves 0, and nothing is drawn.
                /// </summary>
                public void Render(PrimitiveType pt) {
                        int numPrimitives = 0;
                        switch(pt) {
                                case PrimitiveType.TriangleList:
                                        numPrimitives = NumVertices/3;
                                        break;
                                case PrimitiveType.TriangleStrip:
                                        numPrimitives = NumVertices-2;
                                        break;
                                case PrimitiveType.LineList:
                                        numPrimitives = NumVertices/2;
                                        break;
                                case PrimitiveType.LineStrip:
                                        numPrimitives = NumVertices-1;
                                        break;
                        }
                        if(numPrimitives != 0) {
                                Render(pt,numPrimitives);
                        }
                }
                
                public System.Array Lock(int offset) {
                        // Discard lock: earlier contents are not kept. Each Lock must be paired
                        // with Unlock before drawing.
                        return mVertexBuffer.Lock(offset,LockFlags.Discard);
                }
                
                public void Unlock() {
                        mVertexBuffer.Unlock();
                }

                public void Dispose() {
                        mVertexBuffer.Dispose();
                        if(mVertexDecl != null) { mVertexDecl.Dispose(); }
                }
        }
}
