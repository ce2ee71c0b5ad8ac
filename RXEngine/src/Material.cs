/*
 * Plain data holding four Vector3 values and one float, with no behaviour; all of them start at
 * zero.
 */
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX.Direct3DX;

namespace RXEngine
{
    public class Material
    {
        public Vector3 Ambient;
        public Vector3 Diffuse;
        public Vector3 Emissive;
        public Vector3 Specular;
        public float SpecularSharpness;
    }

    
}
