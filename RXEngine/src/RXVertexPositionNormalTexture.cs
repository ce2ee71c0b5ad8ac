/*
 * Two vertex layouts: one keeps parallel arrays of positions, normals and texture coordinates, the
 * other holds one vertex in DirectX vector types.
 */
using Microsoft.DirectX;

namespace RXEngine
{
	public struct RXVertexPositionNormalTexture
	{
		public RXVector3[] Position;
		public RXVector3[] Normal;
		public RXVector2[] TextureCoordinate;
	}

	#region VertexPositionNormalTexture
	public struct VertexPositionNormalTexture
	{
		public Vector3 Position;
		public Vector3 Normal;
		public Vector2 TextureCoordinate;

	}
	#endregion
}
