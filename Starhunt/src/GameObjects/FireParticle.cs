/*
 * Per-particle state that Fire updates every frame and copies into its render buffer.
 */
using RXEngine;

namespace Starhunt.GameObjects
{
    internal class FireParticle
    {
        public RXVector3 Pos;
        public RXVector3 Velocity;
        public float Lifetime;
        public RXVector4 Color;
        public float Depth;
        public float Size;
        public bool Activated;
    }
}
