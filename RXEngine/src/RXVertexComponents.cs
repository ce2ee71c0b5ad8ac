/*
 * Defines vertex components as structs of one to four floats, whose fields lie in memory in
 * declaration order, plus static methods that describe that layout to the engine's vertex
 * declaration types. Each call to GetVertexDescription builds a new RXVertexDescription holding
 * exactly one component. The structs that also offer GetComponentDescription return a bare
 * descriptor with the same name, type and usage as that one entry. The constructors and Set
 * methods only copy values into the fields; they do no normalization or range checks.
 */
using Microsoft.DirectX.Direct3D;

namespace RXEngine
{
    /// <summary>
    /// Vertex position stored as three floats, laid out as one Float3.
    /// </summary>
    public struct RXPosition
    {
        /// <summary>
        /// The fields are declared in x, y, z order, and a C# struct keeps sequential layout by
        /// default, so reordering them would change which value the Float3 declaration reads as
        /// each coordinate.
        /// </summary>
        private float x;
        private float y;
        private float z;

        public RXPosition(float x, float y, float z)
        {
            this.x = x; this.y = y; this.z = z;
        }

        public void Set(RXVector3 vec)
        {
            this.x = vec.X;
            this.y = vec.Y;
            this.z = vec.Z;
        }

        /// <summary>
        /// A new description is created on every call, so a caller can push more components onto
        /// the result without changing what later calls return.
        /// </summary>
        static public RXVertexDescription GetVertexDescription()
        {
            RXVertexDescription ret = new RXVertexDescription();
            // Float3 with Position usage declares 12 bytes, three 4-byte floats, as the vertex
            // position, matching the three fields above.
            ret.PushComponent(new RXVertexComponentDesc("3D Position", RXDeclarationType.Float3, RXDeclarationUsage.Position));
            return ret;
        }
    }

    /// <summary>
    /// Up to three skinning weights per vertex, laid out as one Float3.
    /// </summary>
    public struct RXSkinWeight
    {
        /// <summary>
        /// The Float3 declaration reads these floats in field order, so weight slot one is x, slot
        /// two is y and slot three is z.
        /// </summary>
        private float x;
        private float y;
        private float z;

        static public RXVertexDescription GetVertexDescription()
        {
            RXVertexDescription ret = new RXVertexDescription();
            ret.PushComponent(new RXVertexComponentDesc("Skin Weight", RXDeclarationType.Float3, RXDeclarationUsage.BlendWeight));
            return ret;
        }
    }

    /// <summary>
    /// Up to three bone indices per vertex, stored as floats and laid out as one Float3.
    /// </summary>
    public struct RXSkinIndex
    {
        /// <summary>
        /// The bone indices occupy float slots under BlendIndices usage and are read in the field
        /// order x, y, z.
        /// </summary>
        private float x;
        private float y;
        private float z;

        static public RXVertexDescription GetVertexDescription()
        {
            RXVertexDescription ret = new RXVertexDescription();
            ret.PushComponent(new RXVertexComponentDesc("Skin Index", RXDeclarationType.Float3, RXDeclarationUsage.BlendIndices));
            return ret;
        }
    }

    /// <summary>
    /// Vertex normal stored as three floats; the field order must match the Float3 layout.
    /// </summary>
    public struct RXNormal
    {
        private float x;
        private float y;
        private float z;

        public void Set(RXVector3 vec)
        {
            this.x = vec.X;
            this.y = vec.Y;
            this.z = vec.Z;
        }

        public void Set(float x,float y, float z)
        {
            this.x = x; this.y = y; this.z = z;
        }
        
        /// <summary>
        /// The name and usage here must stay equal to those pushed by GetVertexDescription.
        /// </summary>
        static public RXVertexComponentDesc GetComponentDescription()
        {
            return  new RXVertexComponentDesc("3D Normal",RXDeclarationType.Float3,RXDeclarationUsage.Normal);
        }

        /// <summary>
        /// This pushes a component equal to the one GetComponentDescription returns, so a normal
        /// declared either way gets the same layout.
        /// </summary>
        static public RXVertexDescription GetVertexDescription()
        {
            RXVertexDescription ret = new RXVertexDescription();
            ret.PushComponent(new RXVertexComponentDesc("3D Normal", RXDeclarationType.Float3, RXDeclarationUsage.Normal));
            return ret;
        }
    }

    /// <summary>
    /// The tangent holds four floats, so it is declared Float4 and not Float3.
    /// </summary>
    public struct RXTangent
    {
        /// <summary>
        /// The four floats take 16 bytes, in the order x, y, z, w, which is the order the Float4
        /// tangent declaration reads them.
        /// </summary>
        private float x;
        private float y;
        private float z;
        private float w;

        /// <summary>
        /// W is copied into the fourth field as well, so the whole four-component vector reaches
        /// the vertex.
        /// </summary>
        public void Set(RXVector4 vec)
        {
            this.x = vec.X;
            this.y = vec.Y;
            this.z = vec.Z;
            this.w = vec.W;
        }
        public void Set(float x, float y, float z, float w)
        {
            this.x = x; this.y = y; this.z = z; this.w = w;
        }
        
        static public RXVertexComponentDesc GetComponentDescription()
        {
            return new RXVertexComponentDesc("3D Tangent", RXDeclarationType.Float4, RXDeclarationUsage.Tangent);
        }

        static public RXVertexDescription GetVertexDescription()
        {
            RXVertexDescription ret = new RXVertexDescription();
            ret.PushComponent(new RXVertexComponentDesc("3D Tangent", RXDeclarationType.Float4, RXDeclarationUsage.Tangent));
            return ret;
        }
    }

    /// <summary>
    /// Holds one texture coordinate float; its layout must match the Float1 declaration.
    /// </summary>
    public struct RXTexCoord1
    {
        /// <summary>
        /// This single float adds 4 bytes to the vertex, which is the size of the Float1
        /// declaration.
        /// </summary>
        private float s;

        public RXTexCoord1(float s)
        {
            this.s = s;
        }

        public void Set(float s)
        {
            this.s = s;
        }

        static public RXVertexComponentDesc GetComponentDescription()
        {
            // The name strings here and in GetVertexDescription are spelled the same way, and they
            // must stay identical so the two descriptors match.
            return new RXVertexComponentDesc("1D TextureCoordiante", RXDeclarationType.Float1, RXDeclarationUsage.TextureCoordinate);
        }

        static public RXVertexDescription GetVertexDescription()
        {
            RXVertexDescription ret = new RXVertexDescription();
            ret.PushComponent(new RXVertexComponentDesc("1D TextureCoordiante", RXDeclarationType.Float1, RXDeclarationUsage.TextureCoordinate));
            return ret;
        }
    }

    /// <summary>
    /// Holds the two texture coordinates u then v, laid out as one Float2.
    /// </summary>
    public struct RXTexCoord2
    {
        private float u;
        private float v;

        public RXTexCoord2(float _u,float _v)
        {
            u = _u;
            v = _v;
        }

        /// <summary>
        /// The vector's X becomes u and its Y becomes v, so (0.25, 0.75) stores u 0.25 and v 0.75.
        /// </summary>
        public void Set(RXVector2 vec)
        {
            this.u = vec.X;
            this.v = vec.Y;
        }
        public void Set(float u, float v)
        {
            this.u = u; this.v = v;
        }

        static public RXVertexComponentDesc GetComponentDescription()
        {
            return new RXVertexComponentDesc("2D Texture Coordinate", RXDeclarationType.Float2, RXDeclarationUsage.TextureCoordinate);
        }

        static public RXVertexDescription GetVertexDescription() 
        {
            RXVertexDescription ret = new RXVertexDescription();
            // Float2 covers 8 bytes, which matches the two fields u and v in that order.
            ret.PushComponent(new RXVertexComponentDesc("2D Texture Coordinate", RXDeclarationType.Float2, RXDeclarationUsage.TextureCoordinate));
            return ret;
        }
    }

    /// <summary>
    /// Holds three texture coordinate floats, laid out as one Float3.
    /// </summary>
    public struct RXTexCoord3
    {
        private float u;
        private float v;
        private float w;

        /// <summary>
        /// X, Y and Z map to u, v and w in that order, the same mapping that Set(RXVector3) uses.
        /// </summary>
        public RXTexCoord3(RXVector3 vec)
        {
            u = vec.X;
            v = vec.Y;
            w = vec.Z;
        }

        public RXTexCoord3(float x, float y, float z)
        {
            u = x;v = y;w = z;
        }

        public void Set(RXVector3 vec)
        {
            u = vec.X;
            v = vec.Y;
            w = vec.Z;
        }

        public void Set(float u,float v, float w)
        {
            this.u = u; this.v = v;this.w = w;
        }

        static public RXVertexComponentDesc GetComponentDescription()
        {
            return new RXVertexComponentDesc("3D Texture Coordinate", RXDeclarationType.Float3, RXDeclarationUsage.TextureCoordinate);
        }

        static public RXVertexDescription GetVertexDescription()
        {
            RXVertexDescription ret = new RXVertexDescription();
            ret.PushComponent(new RXVertexComponentDesc("3D Texture Coordinate", RXDeclarationType.Float3, RXDeclarationUsage.TextureCoordinate));
            return ret;
        }
    }

    /// <summary>
    /// Holds four texture coordinate floats, laid out as one Float4.
    /// </summary>
    public struct RXTexCoord4
    {
        private float u;
        private float v;
        private float w;
        /// <summary>
        /// s is the fourth float and receives the vector's W component, so the Float4 declaration
        /// reads u, v, w, s.
        /// </summary>
        private float s;

        public RXTexCoord4(RXVector4 vec)
        {
            u = vec.X;
            v = vec.Y;
            w = vec.Z;
            s = vec.W;
        }

        /// <summary>
        /// The parameter s shadows the field, so that assignment needs this; the other three
        /// parameter names differ from their fields and are assigned directly.
        /// </summary>
        public RXTexCoord4(float x, float y, float z, float s)
        {
            u = x; v = y; w = z; this.s = s;
        }

        public void Set(RXVector4 vec)
        {
            u = vec.X;
            v = vec.Y;
            w = vec.Z;
            s = vec.W;
        }

        public void Set(float u, float v, float w, float s)
        {
            this.u = u; this.v = v; this.w = w; this.s = s;
        }
        static public RXVertexComponentDesc GetComponentDescription()
        {
            return new RXVertexComponentDesc("4D Texture Coordinate", RXDeclarationType.Float4, RXDeclarationUsage.TextureCoordinate);
        }

        static public RXVertexDescription GetVertexDescription()
        {
            RXVertexDescription ret = new RXVertexDescription();
            ret.PushComponent(new RXVertexComponentDesc("4D Texture Coordinate", RXDeclarationType.Float4, RXDeclarationUsage.TextureCoordinate));
            return ret;
        }
    }
}
