/*
 * Maps each of the six cube sides to the look direction, up vector and Direct3D face a caller
 * needs to build a view for rendering that face, using a single static switch with no state.
 */
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX;

namespace RXEngine
{    
    public class RXCubemap
    {
        
        /// <summary>
        /// Up is +Y for the four horizontal faces. The +Y and -Y faces use -Z and +Z as up, because
        /// +Y would be parallel to their look direction.
        /// </summary>
        public static void GetViewingVectorsForCubeSide(RXCubemapSide side, out RXVector3 dir, out RXVector3 up, out CubeMapFace face)
        {
            switch (side)
            {
                case RXCubemapSide.POSITIVE_X:
                     dir = new RXVector3(1.0f, 0.0f, 0.0f);
                     up = new RXVector3(0.0f, 1.0f, 0.0f);
                     face = CubeMapFace.PositiveX;
                     break;
                case RXCubemapSide.NEGATIVE_X:
                     dir = new RXVector3(-1.0f, 0.0f, 0.0f);
                     up = new RXVector3(0.0f, 1.0f, 0.0f);
                     face = CubeMapFace.NegativeX;
                     break;
                case RXCubemapSide.POSITIVE_Y:
                     dir = new RXVector3(0.0f, 1.0f, 0.0f);
                     up = new RXVector3(0.0f, 0.0f, -1.0f);
                    face = CubeMapFace.PositiveY;
                    break;
                case RXCubemapSide.NEGATIVE_Y:
                     dir = new RXVector3(0.0f, -1.0f, 0.0f);
                     up = new RXVector3(0.0f, 0.0f,  1.0f);
                    face = CubeMapFace.NegativeY;
                    break;
                case RXCubemapSide.POSITIVE_Z:
                     dir = new RXVector3(0.0f, 0.0f, 1.0f);
                     up = new RXVector3(0.0f, 1.0f, 0.0f);
                     face = CubeMapFace.PositiveZ;
                    break;
                case RXCubemapSide.NEGATIVE_Z:
                     dir = new RXVector3(0.0f, 0.0f, -1.0f);
                     up = new RXVector3(0.0f, 1.0f, 0.0f);
                     face = CubeMapFace.NegativeZ;
                    break;
                // Any value outside the six sides yields zero vectors and NegativeZ, so all out
                // parameters are still assigned.
                default:
                    dir = new RXVector3(0, 0, 0);
                    up = new RXVector3(0, 0, 0);
                    face = CubeMapFace.NegativeZ;
                    break;
            }            
        }
    }
}
