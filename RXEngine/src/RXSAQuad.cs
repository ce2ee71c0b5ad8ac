/*
 * Builds a quad whose positions and texture coordinates live in two separate vertex buffers,
 * joined by a multi-stream vertex declaration. Render binds each buffer to the stream that matches
 * its list position and draws the four vertices as a two-triangle strip.
 */
using System.Collections.Generic;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX;

namespace RXEngine
{
    public class RXSAQuad : RXRenderableElement
    {
        List<RXVertexBuffer> mBuffers = new List<RXVertexBuffer>();
        VertexDeclaration mVertexDecl;

        /// <summary>
        /// Centres the quad on the origin: a size of 2 gives corners from -1,-1 to 1,1.
        /// </summary>
        public RXSAQuad(float size):this(-size/2,-size/2,size/2,size/2)
        {            
        }

        public RXSAQuad(float left,float top,float right,float bottom)
        {
            List<RXVertexDescription> descriptions = new List<RXVertexDescription>();

            RXVertexBuffer pos = new RXVertexBuffer(RXPosition.GetVertexDescription(), 4, typeof(RXVector3), Pool.Default);

            // The order left-top, left-bottom, right-top, right-bottom makes the strip triangles
            // 0-1-2 and 1-2-3.
            RXVector3[] positions = new RXVector3[4]{
				new RXVector3(left,top,0),
				new RXVector3(left,bottom,0),
				new RXVector3(right,top,0),
				new RXVector3(right,bottom,0)};

            // A failed copy ends the constructor early and leaves mVertexDecl null, so Render then
            // sets no declaration.
            if (!pos.Copy(positions))
                return;

            descriptions.Add(RXPosition.GetVertexDescription());

            mBuffers.Add(pos);

            RXVertexBuffer uvs = new RXVertexBuffer(RXTexCoord2.GetVertexDescription(), 4, typeof(RXVector2), Pool.Default);

            // The top edge gets v = 1 and the bottom edge gets v = 0.
            RXVector2[] textureCoords = new RXVector2[4] { 
                new RXVector2(0,1), new RXVector2(0,0), new RXVector2(1,1), new RXVector2(1,0)
            };

            if (!uvs.Copy(textureCoords))
                return;

            descriptions.Add(RXTexCoord2.GetVertexDescription());
            mBuffers.Add(uvs);

            mVertexDecl = RXVertexDescription.CreateMultiStreamDecl(descriptions);
        }
        public override void Render()
        {
            int i = 0;
            foreach (RXVertexBuffer buffer in mBuffers)
            {
                // Stream numbers follow list order, positions on 0 and UVs on 1, which matches the
                // order their descriptions went into the declaration.
                buffer.SetStreamSource(i);
                i++;
            }

            if (mVertexDecl != null)
            {
                RXCore.RXDevice.VertexDeclaration = mVertexDecl;
            }
            RXCore.RXDevice.DrawPrimitives(PrimitiveType.TriangleStrip, 0, 2);
        }
    }
}
