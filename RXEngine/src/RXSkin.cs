namespace RXEngine
{
    /// <summary>
    /// skining influences
    /// </summary>
    public class RXSkin
    {
        /// <summary>
        /// Per vertex, three joint indices are stored as floats, in step with vertexSkinWeights.
        /// </summary>
        public RXVector3[] vertexSkinJoints;
        public RXVector3[] vertexSkinWeights;
    }
}
