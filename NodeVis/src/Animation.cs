/*
 * Two ways an animation can progress: linear or arctangent-shaped.
 */
namespace NodeVis
{
    public enum Animation
    {
        Linear = 0,
        ArcTan = 1
    }
}
