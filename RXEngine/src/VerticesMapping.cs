/*
 * Holds an ID and one string, positionSource, with no behaviour.
 */
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace RXEngine
{
    public class VerticesMapping : HaveID
    {
        public string positionSource;
    }
}
