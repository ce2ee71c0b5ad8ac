/*
 * Holds an inherited ID and one file name string, with no behaviour.
 */
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX.Direct3DX;

namespace RXEngine
{
    public class ColladaImage : HaveID
    {
        public string filename;
    }
}
