namespace RXEngine
{
    /// <summary>
    /// One joint of a skinned mesh: its baked local matrices per frame, the inverse bind matrix,
    /// and the matrix of the current frame composed with its parent's.
    /// </summary>
    public class RXBone
    {
        public RXBone parent;
        public RXMatrix finalMatrix;
        public RXMatrix invBoneSkinMatrix;
        public RXMatrix[] animationMatrices;
    }
}
