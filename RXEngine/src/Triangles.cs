/*
 * Plain record for one triangle list: vertex, normal and texcoord strings each paired with an
 * offset, an index list, a primitive count and a material string.
 */
using System.Collections.Generic;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX.Direct3DX;

namespace RXEngine
{
    public class Triangles
    {
        public string vertices;
        public int voffset;
        public string normals;
        public int noffset;
        public string texcoords;
        public int toffset;
        public List<int> indices;
        public int numPrimitives;
        public string material;

        public Triangles()
        {   
            // Only the index list is created here; the strings stay null until assigned.
            indices = new List<int>();
        }
    }
}
