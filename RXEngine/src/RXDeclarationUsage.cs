/*
 * Lists the vertex element roles, from position to blend weight.
 */
namespace RXEngine
{
	public enum RXDeclarationUsage
	{
		Position,
		Normal,
		TextureCoordinate,
		Tangent,
		Color,
		BlendIndices,
		BlendWeight
	}
}
