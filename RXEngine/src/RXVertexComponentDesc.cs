/*
 * Describes one vertex component by name, engine data type and usage. The constructor translates
 * those engine enums into Direct3D DeclarationType and DeclarationUsage values and a byte size.
 * SetVertexElement turns the description into a Direct3D VertexElement for a given stream and byte
 * offset. A caller laying out a vertex can therefore sum Size values to find each component's
 * offset. All fields are set only in the constructor and exposed through getters alone.
 */
namespace RXEngine
{
    public class RXVertexComponentDesc
    {
        string mName;
        Microsoft.DirectX.Direct3D.DeclarationType mType;
        Microsoft.DirectX.Direct3D.DeclarationUsage mSemantic;
        short mSize;

        public string Name
        {
            get { return mName; }
        }

        public Microsoft.DirectX.Direct3D.DeclarationType Type
        {
            get { return mType; }
        }

        public Microsoft.DirectX.Direct3D.DeclarationUsage Semantic
        {
            get { return mSemantic; }
        }

        public short Size
        {
            get { return mSize; }
        }

        public RXVertexComponentDesc(string desc, RXDeclarationType type, RXDeclarationUsage semantic)
        {
            mName = desc;
            // Size comes from the engine type, so it is 0 for any type GetFieldTypeSize does not
            // list.
            mSize = GetFieldTypeSize(type);
            // A type with no matching case leaves mType at the default value of its enum, which is
            // its zero member. The same holds for mSemantic in the semantic switch below.
            switch (type)
            {
                case RXDeclarationType.Float1:
                    mType = Microsoft.DirectX.Direct3D.DeclarationType.Float1;
                    break;
                case RXDeclarationType.Float2:
                    mType = Microsoft.DirectX.Direct3D.DeclarationType.Float2;
                    break;
                case RXDeclarationType.Float3:
                    mType = Microsoft.DirectX.Direct3D.DeclarationType.Float3;
                    break;
                case RXDeclarationType.Float4:
                    mType = Microsoft.DirectX.Direct3D.DeclarationType.Float4;
                    break;
                case RXDeclarationType.Color:
                    mType = Microsoft.DirectX.Direct3D.DeclarationType.Color;
                    break;
                case RXDeclarationType.Short2:
                    mType = Microsoft.DirectX.Direct3D.DeclarationType.Short2;
                    break;
                case RXDeclarationType.Short4:
                    mType = Microsoft.DirectX.Direct3D.DeclarationType.Short4;
                    break;
            }

            switch (semantic)
            {
                case RXDeclarationUsage.BlendIndices:
                    mSemantic = Microsoft.DirectX.Direct3D.DeclarationUsage.BlendIndices;
                    break;
                case RXDeclarationUsage.BlendWeight:
                    mSemantic = Microsoft.DirectX.Direct3D.DeclarationUsage.BlendWeight;
                    break;
                case RXDeclarationUsage.Normal:
                    mSemantic = Microsoft.DirectX.Direct3D.DeclarationUsage.Normal;
                    break;
                case RXDeclarationUsage.Position:
                    mSemantic = Microsoft.DirectX.Direct3D.DeclarationUsage.Position;
                    break;
                case RXDeclarationUsage.Color:
                    mSemantic = Microsoft.DirectX.Direct3D.DeclarationUsage.Color;
                    break;
                case RXDeclarationUsage.TextureCoordinate:
                    mSemantic = Microsoft.DirectX.Direct3D.DeclarationUsage.TextureCoordinate;
                    break;
                case RXDeclarationUsage.Tangent:
                    mSemantic = Microsoft.DirectX.Direct3D.DeclarationUsage.Tangent;
                    break;
            }

        }

        /// <summary>
        /// Sizes are in bytes: four per float, four for a packed Color and two per short. For
        /// example, Float3 is 3*4 = 12 and Short4 is 4*2 = 8. Unlisted types return 0.
        /// </summary>
        static public short GetFieldTypeSize(RXDeclarationType type)
        {
            switch (type)
            {
                case RXDeclarationType.Float1:
                    return 4;
                case RXDeclarationType.Float2:
                    return 8;
                case RXDeclarationType.Float3:
                    return 12;
                case RXDeclarationType.Float4:
                    return 16;
                case RXDeclarationType.Color:
                    return 4;
                case RXDeclarationType.Short2:
                    return 4;
                case RXDeclarationType.Short4:
                    return 8;
            }
            return 0;
        }

        public Microsoft.DirectX.Direct3D.VertexElement SetVertexElement(short streamIndex, short fieldOffset)
        {
            Microsoft.DirectX.Direct3D.VertexElement x =
                new Microsoft.DirectX.Direct3D.VertexElement();

            x.Stream = streamIndex;
            // Offset is the byte position within one vertex of the stream. For example, a Float3
            // position at 0 is followed by a Float2 coordinate at 12 in the same stream.
            x.Offset = fieldOffset;
            x.DeclarationType = mType;
            x.DeclarationMethod = Microsoft.DirectX.Direct3D.DeclarationMethod.Default;
            x.DeclarationUsage = mSemantic;
            // The usage index is fixed at 0 and the method at Default for every element built
            // here.
            x.UsageIndex = 0;
            return x;
        }
    }
}
