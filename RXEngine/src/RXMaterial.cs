/*
 * Holds the names of three textures, diffuse, surface and normal, as plain strings that can be
 * read and replaced after construction. No texture is loaded and no name is checked here, so null
 * or empty names are stored as given.
 */
using Microsoft.DirectX.Direct3D;


namespace RXEngine
{
    public class RXMaterial
    {
        string mDiffuseTexture;
        string mSurfaceTexture;
        string mNormalTexture;

        /// <summary>
        /// Arguments are stored in the order diffuse, surface, normal.
        /// </summary>
        public RXMaterial(string diffuseTexture,string surfaceTexture,string normalTexture)
        {
            mDiffuseTexture = diffuseTexture;
            mSurfaceTexture = surfaceTexture;
            mNormalTexture = normalTexture;
        }

        public string DiffuseTexture
        {
            get
            {
                return mDiffuseTexture;
            }
            set
            {
                mDiffuseTexture = value;
            }
        }
        public string SurfaceTexture
        {
            get
            {
                return mSurfaceTexture;
            }
            set
            {
                mSurfaceTexture = value;
            }
        }
        public string NormalTexture
        {
            get
            {
                return mNormalTexture;
            }
            set
            {
                mNormalTexture = value;
            }
        }
    }
}
