/*
 * Result of an intersection test: inside, outside or intersecting.
 */
namespace RXEngine
{
	public enum RXIntersection
	{
		Inside,
		Outside,
		Intersect
	}
}
