/*
 * One vertex holding a position, a normal and a texture coordinate.
 */
using Microsoft.DirectX;

namespace RXEngine
{
	public struct RXIVertexPositionNormalTexture
	{
		public RXVector3 Position;
		public RXVector3 Normal;
		public RXVector2 TextureCoordinate;

	}
}
