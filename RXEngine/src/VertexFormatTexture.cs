/*
 * Pairs a vertex position with one 2D texture coordinate; as a struct, its two fields are laid out
 * in declaration order.
 */
namespace RXEngine
{
    public struct VertexFormatTexture
    {
        public Microsoft.DirectX.Vector3 Pos;
        public Microsoft.DirectX.Vector2 TextureCoordiante;

        public VertexFormatTexture(Microsoft.DirectX.Vector3 _Pos, Microsoft.DirectX.Vector2 _TextureCoordiante)
        {
            Pos = _Pos;
            TextureCoordiante = _TextureCoordiante;
        }
    }
}
