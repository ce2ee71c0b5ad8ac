/*
 * Draws points, lines and triangles immediately through the Direct3D device. A caller sets View,
 * Projection, Color and PointSize, calls Begin with a primitive type and feeds vertices through
 * AddVertex; End then uploads the vertices and issues one draw call. Each vertex takes the Color
 * that is current when it is added. Points and Lines are queues that RenderBuffer flushes with
 * depth testing off. The box, sphere, frustum and circle helpers each run their own Begin/End
 * batch with the camera's matrices, and they leave PointSize at 2 and Color at their argument for
 * later batches.
 */
using System;
using System.Collections.Generic;
using Microsoft.DirectX.Direct3D;

namespace RXEngine
{
    public class RXImmediateRenderer
    {
        #region Vars

        /// <summary>
        /// Applied to the device in every End; it starts at 10, and each shape helper sets it to 2.
        /// </summary>
        float mPointSize = 10.0f;
        /// <summary>
        /// Queued points and lines, which callers fill through the Points and Lines getters;
        /// RenderBuffer draws them and then empties them.
        /// </summary>
        List<RXVector3> mPoints = new List<RXVector3>();
        List<RXLine> mLines = new List<RXLine>();
        /// <summary>
        /// Parallel per-vertex lists: entry k of mColors is the color of position k. Begin replaces
        /// both lists.
        /// </summary>
        List<RXColor> mColors;
        List<RXPosition> mPositions;
        /// <summary>
        /// Set by Begin and read by End, which uses it to choose the Direct3D primitive type and
        /// the primitive count.
        /// </summary>
        RXPrimitveType mType;
        RXColor mColor;
        RXMatrix mView;
        RXMatrix mProjection;
        #endregion

        public RXImmediateRenderer()
        {

        }

        #region Properties

        public RXColor Color
        {
            get { return mColor; }
            set { mColor = value; }
        }

        public RXMatrix View
        {
            get { return mView; }
            set { mView = value; }
        }

        public RXMatrix Projection
        {
            get { return mProjection; }
            set { mProjection = value; }
        }

        public float PointSize
        {
            get { return mPointSize; }
            set { mPointSize = value; }
        }

        public List<RXVector3> Points
        {
            get { return mPoints; }
        }

        public List<RXLine> Lines
        {
            get { return mLines; }
        }

        #endregion

        #region Render

        /// <summary>
        /// The vertex lists are made even with no device, so AddVertex always has a fresh batch.
        /// </summary>
        public void Begin(RXPrimitveType type)
        {
            mType = type;
            mPositions = new List<RXPosition>();
            mColors = new List<RXColor>();
            if(RXCore.RXDevice == null)
                return;

            // Lighting is switched off so the per-vertex colors show unshaded; End switches it
            // back on after drawing.
            RXCore.RXDevice.RenderState.Lighting = false;
        }
        public void AddVertex(RXVector3 pos)
        {
            RXPosition refPos = new RXPosition();
            refPos.Set(pos);
            mPositions.Add(refPos);
            // Adding the color here keeps mColors the same length as mPositions, which End relies
            // on when it fills the two streams.
            mColors.Add(mColor);
        }

        public void AddVertex(float x, float y, float z)
        {
            AddVertex(new RXVector3(x, y, z));
        }

        public void End()
        {
            // With no device the batch is dropped, and the next Begin discards its lists.
            if (RXCore.RXDevice == null)
                return;

            RXCore.RXDevice.Transform.View = DXMath.ToDXMatrix(mView);
            RXCore.RXDevice.Transform.Projection = DXMath.ToDXMatrix(mProjection);

            RXCore.RXDevice.RenderState.PointSize = mPointSize;
            RXCore.RXDevice.RenderState.PointSpriteEnable = true;
            // count is a number of primitives, not vertices. For example, 24 vertices give 24
            // points, 12 lines or 8 triangles. With Lines, an odd last vertex is lost to the
            // integer division, and a type with no case leaves count at 0 with a point list.
            int count = 0;
            PrimitiveType t = PrimitiveType.PointList;
            switch (mType)
            {
                case RXPrimitveType.Points:
                    count = mPositions.Count;
                    t = PrimitiveType.PointList;
                    break;

                case RXPrimitveType.Lines:
                    count = mPositions.Count/2;
                    t = PrimitiveType.LineList;
                    break;

                case RXPrimitveType.Triangles:
                    count = mPositions.Count / 3;
                    t = PrimitiveType.TriangleList;
                    break;
            }


            // Positions go to stream 0 and colors to stream 1, each in its own buffer. desc lists
            // their descriptions in stream order so the declaration built below matches the
            // SetStreamSource indices.
            List<RXVertexDescription> desc = new List<RXVertexDescription>();
            
            RXPosition[] pos = mPositions.ToArray();
            RXColor[] col = mColors.ToArray();
            RXVertexBuffer Buffer1 = new RXVertexBuffer(RXPosition.GetVertexDescription(), pos.Length, typeof(RXVector3), Pool.Default);
            Buffer1.Copy(pos);
            desc.Add(RXPosition.GetVertexDescription());

            RXVertexBuffer Buffer2 = new RXVertexBuffer(RXColor.GetVertexDescription(), col.Length, typeof(RXColor), Pool.Default);
            Buffer2.Copy(col);
            desc.Add(RXColor.GetVertexDescription());

            Buffer1.SetStreamSource(0); //Warning! have to be placed right after allocation
            Buffer2.SetStreamSource(1); //Warning! have to be placed right after allocation
            VertexDeclaration VtxDecl = RXVertexDescription.CreateMultiStreamDecl(desc);
            RXCore.RXDevice.VertexDeclaration = VtxDecl;
            // Draws from vertex 0. The two buffers and the declaration exist only for this batch
            // and are released right after the draw.
            RXCore.RXDevice.DrawPrimitives(t, 0, count);

            Buffer1.Dispose();
            Buffer2.Dispose();
            VtxDecl.Dispose();
            desc.Clear();
            RXCore.RXDevice.RenderState.Lighting = true;
            
        }

        public void RenderBuffer()
        {
            // Depth testing stays off while the queued points and lines draw, so they show through
            // scene geometry; it is turned back on at the end.
            RXCore.RXDevice.RenderState.ZBufferEnable = false;

            View = RXCore.Camera.View;
            Projection = RXCore.Camera.Projection;

            if (mPoints.Count > 0)
            {
                // Each non-empty queue becomes its own batch and is cleared after End. Each queued
                // line adds Pos1 then Pos2, which form one line-list segment.
                Begin(RXPrimitveType.Points);
                foreach (RXVector3 p in mPoints)
                {
                    AddVertex(p);
                }
                End();
                mPoints.Clear();
            }
            if (mLines.Count > 0)
            {
                Begin(RXPrimitveType.Lines);
                foreach (RXLine l in mLines)
                {
                    AddVertex(l.Pos1);
                    AddVertex(l.Pos2);
                }
                End();
                mLines.Clear();
            }

            RXCore.RXDevice.RenderState.ZBufferEnable = true;
        }

        /// <summary>
        /// Draws the wireframe of the axis-aligned box with opposite corners p1 and p2 as 12
        /// segments, which is 24 vertices.
        /// </summary>
        public void RenderAABox(RXVector3 p1, RXVector3 p2, RXColor color)
        {
            View = RXCore.Camera.View;
            Projection = RXCore.Camera.Projection;
            PointSize = 2;
            Color = color;
            Begin(RXPrimitveType.Lines);
            // The first six pairs are the three edges leaving p1 and the three leaving p2, each
            // changing one coordinate. The last six pairs join the remaining corners.
            AddVertex(p1);
            AddVertex(new RXVector3(p2.X, p1.Y, p1.Z));
            AddVertex(p1);
            AddVertex(new RXVector3(p1.X, p2.Y, p1.Z));
            AddVertex(p1);
            AddVertex(new RXVector3(p1.X, p1.Y, p2.Z));
            AddVertex(p2);
            AddVertex(new RXVector3(p1.X, p2.Y, p2.Z));
            AddVertex(p2);
            AddVertex(new RXVector3(p2.X, p1.Y, p2.Z));
            AddVertex(p2);
            AddVertex(new RXVector3(p2.X, p2.Y, p1.Z));

            AddVertex(new RXVector3(p2.X, p1.Y, p1.Z));
            AddVertex(new RXVector3(p2.X, p1.Y, p2.Z));
            AddVertex(new RXVector3(p1.X, p1.Y, p2.Z));
            AddVertex(new RXVector3(p2.X, p1.Y, p2.Z));
            AddVertex(new RXVector3(p1.X, p1.Y, p2.Z));
            AddVertex(new RXVector3(p1.X, p2.Y, p2.Z));
            AddVertex(new RXVector3(p2.X, p1.Y, p1.Z));
            AddVertex(new RXVector3(p2.X, p2.Y, p1.Z));
            AddVertex(new RXVector3(p1.X, p2.Y, p1.Z));
            AddVertex(new RXVector3(p2.X, p2.Y, p1.Z));
            AddVertex(new RXVector3(p1.X, p2.Y, p1.Z));
            AddVertex(new RXVector3(p1.X, p2.Y, p2.Z));
            End();
        }

        /// <summary>
        /// Draws a wire sphere as two rings of the given radius around p1, one in the plane x =
        /// p1.X and one in the plane z = p1.Z.
        /// </summary>
        public void RenderSphere(RXVector3 p1, float radius, RXColor color)
        {
            View = RXCore.Camera.View;
            Projection = RXCore.Camera.Projection;
            PointSize = 2;
            Color = color;
            Begin(RXPrimitveType.Lines);
            // Each loop step adds one chord from angle t to t+step, so a ring is built from π/8
            // segments, 16 per full turn; t accumulates in float.
            float step = (float)Math.PI / 8;
            for (float t = 0; t <= 2 * Math.PI; t += step)
            {
                AddVertex(new RXVector3(p1.X, (float)Math.Sin(t) * radius + p1.Y, (float)Math.Cos(t) * radius + p1.Z));
                AddVertex(new RXVector3(p1.X, (float)Math.Sin(t+step) * radius + p1.Y, (float)Math.Cos(t+step) * radius + p1.Z));
            }
            for (float t = 0; t <= 2 * Math.PI; t += step)
            {
                AddVertex(new RXVector3((float)Math.Sin(t) * radius + p1.X,(float)Math.Cos(t) * radius + p1.Y, p1.Z));
                AddVertex(new RXVector3((float)Math.Sin(t + step) * radius + p1.X, (float)Math.Cos(t+step) * radius + p1.Y, p1.Z));
            }
            End();
        }

        /// <summary>
        /// Draws the edges of the volume that viewproj maps onto the clip-space box, but displays
        /// them with the camera's matrices, so another camera's frustum can be shown.
        /// </summary>
        public void RenderFrustum(RXMatrix viewproj, RXColor color)
        {
            View = RXCore.Camera.View;
            Projection = RXCore.Camera.Projection;
            PointSize = 2;

            RXMatrix inv = viewproj.Clone();
            inv.Invert();

            Color = color;
            Begin(RXPrimitveType.Lines);

            RXVector4[] vertices = new RXVector4[8];
            //bottom left
            vertices[0] = new RXVector4(-1, -1, 0) * inv;
            //bottom right
            vertices[1] = new RXVector4(1, -1, 0) * inv;
            // The index bits encode the corner: bit 0 means x = 1, bit 1 means y = 1 and bit 2
            // means z = 1. Corners 0–3 lie at depth 0 and corners 4–7 at depth 1.
            vertices[2] = new RXVector4(-1, 1, 0) * inv;
            vertices[3] = new RXVector4(1, 1, 0) * inv;

            vertices[4] = new RXVector4(-1, -1, 1) * inv;
            vertices[5] = new RXVector4(1, -1, 1) * inv;
            vertices[6] = new RXVector4(-1, 1, 1) * inv;
            vertices[7] = new RXVector4(1, 1, 1) * inv;

            RXVector3[] final = new RXVector3[8];

            // Dividing by W undoes the perspective divide and turns each homogeneous result into a
            // 3D point.
            for (int i = 0; i < 8; i++) final[i] = new RXVector3(vertices[i] * (1 / vertices[i].W));

            // The twelve pairs are the cube's 12 edges: three from corner 0, three from corner 7,
            // and six joining the other corners.
            AddVertex(final[0]);
            AddVertex(final[1]);
            AddVertex(final[0]);
            AddVertex(final[2]);
            AddVertex(final[0]);
            AddVertex(final[4]);
            AddVertex(final[7]);
            AddVertex(final[6]);
            AddVertex(final[7]);
            AddVertex(final[5]);
            AddVertex(final[7]);
            AddVertex(final[3]);
            AddVertex(final[2]);
            AddVertex(final[3]);
            AddVertex(final[1]);
            AddVertex(final[3]);
            AddVertex(final[4]);
            AddVertex(final[6]);
            AddVertex(final[6]);
            AddVertex(final[2]);
            AddVertex(final[1]);
            AddVertex(final[5]);
            AddVertex(final[4]);
            AddVertex(final[5]);
            End();
        }

        public void RenderCircle(RXCircle circle, RXColor color)
        {
            RenderCircle(circle.Position, circle.Radius, color);
        }
        /// <summary>
        /// Draws a ring of the given radius around p1 in the plane z = p1.Z, using π/32 steps,
        /// which gives 64 chords per full turn.
        /// </summary>
        public void RenderCircle(RXVector3 p1, float radius, RXColor color)
        {
            View = RXCore.Camera.View;
            Projection = RXCore.Camera.Projection;
            PointSize = 2;
            Color = color;
            Begin(RXPrimitveType.Lines);
            float step = (float)Math.PI / 32;
            for (float t = 0; t <= 2 * Math.PI; t += step)
            {
                RXVector3 pos1 = new RXVector3((float)Math.Sin(t) * radius + p1.X, (float)Math.Cos(t) * radius + p1.Y, p1.Z);
                AddVertex(pos1);
                RXVector3 pos2 = new RXVector3((float)Math.Sin(t + step) * radius + p1.X, (float)Math.Cos(t + step) * radius + p1.Y, p1.Z);
                AddVertex(pos2);
            }
            End();
        }

        #endregion

    }
}
