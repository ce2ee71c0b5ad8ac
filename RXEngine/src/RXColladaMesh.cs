/*
 * Plain mesh data: vertex, normal, tangent and texture coordinate arrays, an index array, counts,
 * optional skin data, material and name strings, and a bone list. No code here checks the counts
 * against the array lengths.
 */
using System.Collections.Generic;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX.Direct3DX;

namespace RXEngine
{
    public class RXColladaMesh
    {
        public RXVector3[] Vertices;
        public RXVector3[] Normals;
		public RXVector4[] Tangents;
		public RXVector2[] TexCoords;
        public int[] Indices;
		public int numVertices;
		public int numPrimitives;

		/// <summary>
		/// skining influences
		/// </summary>
		public RXSkin skin;

        public string Material;
		public string Name;
        /// <summary>
        /// Created empty per instance, while the arrays and skin stay null until assigned.
        /// </summary>
        public List<RXBone> mBones = new List<RXBone>();
    }
}
