/*
 * Enumerates the three coordinate axes X, Y and Z.
 */
namespace RXEngine
{
	public enum RXAxis
	{
		XAxis,
		YAxis,
		ZAxis
	}
}
