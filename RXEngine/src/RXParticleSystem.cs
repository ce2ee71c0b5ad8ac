/*
 * Draws a fixed number of particles as quads, each made of two triangles over six vertices spread
 * across five vertex streams. Init builds the quad corner, texture coordinate, center, color and
 * size arrays, uploads each into its own buffer and builds one multi-stream declaration. Render
 * binds those buffers to streams 0 to 4 in that order and draws. The Particles setter rewrites
 * only the center and color streams, repeating each particle's value across its six vertices. Init
 * must complete with a device present before Render, Particles or Dispose, which use the buffers
 * it creates.
 */
using System;
using System.Collections.Generic;
using Microsoft.DirectX.Direct3D;

namespace RXEngine
{
    public class RXParticleSystem
    {
        #region Vars

        private VertexDeclaration mVertexDecl;
        /// <summary>
        /// The index is the stream number: 0 for quad corners, 1 for texture coordinates, 2 for
        /// particle centers, 3 for colors and 4 for sizes.
        /// </summary>
        private RXVertexBuffer[] mBuffers = new RXVertexBuffer[5];
        RXPosition[] mposarray;
        RXTexCoord2[] mtexArray;
        RXTexCoord3[] mworldposarray;
        RXTexCoord4[] mcolorArray;
        RXTexCoord1[] msizeArray;

        /// <summary>
        /// Fixed at construction; it sets the vertex count (6 per particle) and the triangle count
        /// Render draws (2 per particle).
        /// </summary>
        private int mNumOfPart = 1;

        #endregion
        public RXParticleSystem(int number)
        {
            mNumOfPart = number;
        }

        #region init
        public void Init()
        {
            
            if (RXCore.RXDevice == null)
                return;

            // Every array holds 6 vertices per particle, so particle i owns indices 6i to 6i+5.
            mposarray = new RXPosition[6*mNumOfPart];
            mtexArray = new RXTexCoord2[6 * mNumOfPart];
            mworldposarray = new RXTexCoord3[6 * mNumOfPart];

            mcolorArray = new RXTexCoord4[6 * mNumOfPart];
            msizeArray = new RXTexCoord1[6 * mNumOfPart];

            for (int i = 0; i < mNumOfPart; i++)
            {


                // Two triangles cover the square from -1 to 1: (-1,-1),(1,-1),(-1,1) and
                // (-1,1),(1,-1),(1,1). They share the diagonal from (1,-1) to (-1,1).
                mposarray[i*6 + 0] = new RXPosition(-1, -1, 0);
                mposarray[i*6 + 1] = new RXPosition(1, -1, 0);
                mposarray[i*6 + 2] = new RXPosition(-1, 1, 0);
                mposarray[i*6 + 3] = new RXPosition(-1, 1, 0);
                mposarray[i*6 + 4] = new RXPosition(1, -1, 0);
                mposarray[i*6 + 5] = new RXPosition(1, 1, 0);

                // Texture coordinates follow the corners: (-1,-1) gets (0,0) and (1,1) gets (1,1),
                // while (1,-1) gets (0,1) and (-1,1) gets (1,0).
                mtexArray[i*6 + 0] = new RXTexCoord2(0, 0);
                mtexArray[i*6 + 1] = new RXTexCoord2(0, 1);
                mtexArray[i*6 + 2] = new RXTexCoord2(1, 0);
                mtexArray[i*6 + 3] = new RXTexCoord2(1, 0);
                mtexArray[i*6 + 4] = new RXTexCoord2(0, 1);
                mtexArray[i*6 + 5] = new RXTexCoord2(1, 1);

                // Centers stay at the origin until the Particles setter writes them.
                mworldposarray[i*6 + 0] = new RXTexCoord3(0, 0, 0);
                mworldposarray[i* 6 + 1] = new RXTexCoord3(0, 0, 0);
                mworldposarray[i*6 + 2] = new RXTexCoord3(0, 0, 0);
                mworldposarray[i*6 + 3] = new RXTexCoord3(0, 0, 0);
                mworldposarray[i*6 + 4] = new RXTexCoord3(0, 0, 0);
                mworldposarray[i*6 + 5] = new RXTexCoord3(0, 0, 0);

                // Colors start at 255 in all four channels and sizes at 1; the Particles setter
                // never changes the sizes.
                mcolorArray[i*6 + 0] = new RXTexCoord4(255, 255, 255, 255);
                mcolorArray[i*6 + 1] = new RXTexCoord4(255, 255, 255, 255);
                mcolorArray[i*6 + 2] = new RXTexCoord4(255, 255, 255, 255);
                mcolorArray[i*6 + 3] = new RXTexCoord4(255, 255, 255, 255);
                mcolorArray[i*6 + 4] = new RXTexCoord4(255, 255, 255, 255);
                mcolorArray[i*6 + 5] = new RXTexCoord4(255, 255, 255, 255);

                msizeArray[i * 6 + 0] = new RXTexCoord1(1);
                msizeArray[i * 6 + 1] = new RXTexCoord1(1);
                msizeArray[i * 6 + 2] = new RXTexCoord1(1);
                msizeArray[i * 6 + 3] = new RXTexCoord1(1);
                msizeArray[i * 6 + 4] = new RXTexCoord1(1);
                msizeArray[i * 6 + 5] = new RXTexCoord1(1);

            }
            List<RXVertexDescription> desc = new List<RXVertexDescription>();

            // Corners and texture coordinates use the default pool, while the center, color and
            // size streams use system memory.
            mBuffers[0] = new RXVertexBuffer(RXPosition.GetVertexDescription(), mposarray.Length, typeof(RXVector3), Pool.Default);
            mBuffers[0].Copy(mposarray);
            desc.Add(RXPosition.GetVertexDescription());

            mBuffers[1] = new RXVertexBuffer(RXTexCoord2.GetVertexDescription(), mtexArray.Length, typeof(RXVector2), Pool.Default);
            mBuffers[1].Copy(mtexArray);
            desc.Add(RXTexCoord2.GetVertexDescription());

            mBuffers[2] = new RXVertexBuffer(RXTexCoord3.GetVertexDescription(), mworldposarray.Length, typeof(RXVector3), Pool.SystemMemory);
            mBuffers[2].Copy(mworldposarray);
            desc.Add(RXTexCoord3.GetVertexDescription());

            mBuffers[3] = new RXVertexBuffer(RXTexCoord4.GetVertexDescription(), mcolorArray.Length, typeof(RXVector4), Pool.SystemMemory);
            mBuffers[3].Copy(mcolorArray);
            desc.Add(RXTexCoord4.GetVertexDescription());

            mBuffers[4] = new RXVertexBuffer(RXTexCoord1.GetVertexDescription(), msizeArray.Length, typeof(RXTexCoord1), Pool.SystemMemory);
            mBuffers[4].Copy(msizeArray);
            desc.Add(RXTexCoord1.GetVertexDescription());

            // desc was filled in the same order as mBuffers, so the declaration's stream numbers
            // match the indices Render passes to SetStreamSource.
            mVertexDecl = RXVertexDescription.CreateMultiStreamDecl(desc);
        }

        #endregion

        #region Render
        public void Render()
        {
            int i = 0;
            // i advances with the array, so buffer k is bound to stream k.
            foreach (RXVertexBuffer buf in mBuffers)
            {
                buf.SetStreamSource(i);
                i++;
            }

            if (mVertexDecl != null)
            {
                RXCore.RXDevice.VertexDeclaration = mVertexDecl;
            }
            RXCore.RXDevice.DrawPrimitives(PrimitiveType.TriangleList, 0, 2*mNumOfPart);
        }

        #endregion

        public RXParticle[] Particles
        {
            set
            {
                // Both arrays hold 6 entries per given particle, and particle n's value fills
                // indices 6n to 6n+5, matching the vertex layout Init built.
                RXVector3[] newPos = new RXVector3[value.Length*6];
                
                int n = 0;
                foreach (RXParticle p in value)
                {
                    for (int i = 0; i < 6; i++)
                    {
                        newPos[n*6 + i] = p.Postion;
                    }
                    n++;
                }

                // The centers are written as RXVector3 data and the colors as RXVector4, the
                // element types those two buffers were created with.
                mBuffers[2].Copy(newPos);


                RXVector4[] newCol = new RXVector4[value.Length*6];

                n = 0;
                foreach (RXParticle p in value)
                {
                    for (int i = 0; i < 6; i++)
                    {
                        newCol[n * 6 + i] = p.Color;
                    }
                    n++;
                }

                mBuffers[3].Copy(newCol);
            }
        }

        /// <summary>
        /// Releases the five buffers and the declaration.
        /// </summary>
        public void Dispose()
        {
            foreach (RXVertexBuffer buf in mBuffers)
            {
                buf.Dispose();
            }
            mVertexDecl.Dispose();
        }
    }
}
