/*
 * Builds a screen-aligned quad for full-screen passes. Positions and texture coordinates are
 * stored in two separate vertex buffers and joined by a multi-stream vertex declaration. Render
 * binds each buffer to the stream matching its list index, sets the declaration, and draws two
 * triangles as a strip. The default constructor spans -1 to 1 on both axes at z 0.
 */
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX;
using System.Collections.Generic;

namespace RXEngine
{
    public class RXFSQuad : RXRenderableElement
    {
        public RXFSQuad()
            : this(-1, -1, 1, 1)
        {
                                
        }

        private List<RXVertexBuffer> mBuffers = new List<RXVertexBuffer>();
        private VertexDeclaration mVertexDecl;

        public RXFSQuad(float left, float top, float right, float bottom)
        {                                 
            List<RXVertexDescription> vDescs = new List<RXVertexDescription>();

            // Position buffer
            RXVertexDescription PositionVertex = RXPosition.GetVertexDescription();
            RXVertexBuffer PositionBuffer = new RXVertexBuffer(PositionVertex, 4, typeof(RXVector3), Pool.Default);
            // Corners are ordered left-top, left-bottom, right-top, right-bottom. A triangle strip
            // turns them into triangles (0,1,2) and (1,2,3), which cover the rectangle.
            RXVector3[] data = new RXVector3[4]
            {
                new RXVector3(left, top, 0),
                new RXVector3(left, bottom, 0),
                new RXVector3(right, top, 0),
                new RXVector3(right, bottom, 0),
            };
            // If a copy fails, the constructor returns early with fewer buffers and no
            // declaration. Render still binds whatever buffers exist and draws with the
            // declaration already on the device.
            if (!PositionBuffer.Copy(data))
                return;

            vDescs.Add(PositionVertex);

            mBuffers.Add(PositionBuffer);

            // TexCoord buffer
            RXVertexDescription TexCoordVertex = RXTexCoord2.GetVertexDescription();
            RXVertexBuffer TexBuffer = new RXVertexBuffer(TexCoordVertex, 4, typeof(RXVector2), Pool.Default);                       
            
            RXVector2[] tdata = new RXVector2[4]
            {
                new RXVector2(0.0f, 1.0f),
                new RXVector2(0.0f, 0.0f),
                new RXVector2(1.0f, 1.0f),
                new RXVector2(1.0f, 0.0f),
                
            };
            if (!TexBuffer.Copy(tdata))
                return;

            // The description list and the buffer list grow in the same order, which Render relies
            // on when it binds mBuffers[i] to stream i.
            vDescs.Add(TexCoordVertex);

            mBuffers.Add(TexBuffer);

            // Create declaration
            mVertexDecl = RXVertexDescription.CreateMultiStreamDecl(vDescs);
            if (mVertexDecl == null)
            {
                return;
            }
        }        

        public override void Render()
        {
            int count = 0;
            foreach (RXVertexBuffer vb in mBuffers)
            {
                vb.SetStreamSource(count);
                count++;
            }

            if (mVertexDecl != null)
                RXCore.RXDevice.VertexDeclaration = mVertexDecl;

            // Starting at vertex 0, two strip primitives consume exactly the four vertices of each
            // stream.
            RXCore.RXDevice.DrawPrimitives(PrimitiveType.TriangleStrip, 0, 2);
        }
    }
}
