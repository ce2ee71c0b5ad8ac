/*
 * Holds an inherited ID and one string, effectInstance, with no behaviour.
 */
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX.Direct3DX;

namespace RXEngine
{
    public class ColladaMaterial : HaveID
    {
        public string effectInstance;
    }
}
