namespace RXEngine
{
    /// <summary>
    /// A four-byte colour; a value type, so changing a copy leaves the original as it was.
    /// </summary>
    public struct RXColor
    {
        public byte r;
        public byte g;
        public byte b;
        public byte a;

        /// <summary>
        /// An opaque colour: a is 255.
        /// </summary>
        public RXColor(byte r, byte g, byte b)
        {
            this.r = r; this.g = g; this.b = b; this.a = 255;
        }

        public RXColor(byte r, byte g, byte b, byte a)
        {
            this.r = r; this.g = g; this.b = b; this.a = a;
        }

        static public RXVertexDescription GetVertexDescription()
        {
            RXVertexDescription ret = new RXVertexDescription();
            ret.PushComponent(new RXVertexComponentDesc("Color", RXDeclarationType.Color, RXDeclarationUsage.Color));
            return ret;
        }
    }
}
