/*
 * Names the six cube map faces, one per axis direction.
 */
namespace RXEngine
{
    public enum RXCubemapSide
    {
        POSITIVE_X,
        NEGATIVE_X,
        POSITIVE_Y,
        NEGATIVE_Y,
        POSITIVE_Z,
        NEGATIVE_Z,
    }
}
