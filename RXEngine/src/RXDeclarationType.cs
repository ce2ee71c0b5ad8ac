/*
 * Lists the element data formats a vertex declaration entry may use.
 */
namespace RXEngine
{
	public enum RXDeclarationType
	{
		Float1,
		Float2,
		Float3,
		Float4,
		Color,
		Short2,
		Short4
	}
}
