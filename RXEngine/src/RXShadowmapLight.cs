/*
 * A light that renders a cube shadow map. RenderShadowmap draws the objects the quadtree returns
 * into each cube face, viewed from the light's position with shadow.fx. DisplayShadowmap draws the
 * result on a small quad with FPTRender.fx. GPU resources exist only if RXCore.RXDevice was set
 * when the light was built, so both methods need that device first.
 */
using System;
using System.Collections.Generic;
using Microsoft.DirectX.Direct3D;

namespace RXEngine
{
    public class RXShadowmapLight : RXLight
    {
       CubeTexture mShadowmap;
       Microsoft.DirectX.Direct3D.Texture mDepthTexture;
       int mShadowmapSize;
       RXFSQuad mFSQuad;
       Surface mBackbuffer;
       Surface mOldDepthSurface;
       Surface mDepthSurface;
       Surface mShadowSurface;

       public RXShadowmapLight(String _type, RXVector3 _pos, float _radius,  System.Drawing.Color _col, float _diffuse, float _ambient, int _mapsize)
        {
            mType = _type;
            mPos = _pos;
            mColor = _col;
            mDiffuse = _diffuse;
            mAmbient = _ambient;
            mRadius = _radius;
            mShadowmapSize = _mapsize;
            mQuadTree = null;
            mNodes = new List<RXQuadNode>();
            mObjects = new List<RXRenderableElement>();
            if (RXCore.RXDevice != null )
            {
                // One R32F cube render target plus one D24S8 depth texture of the same edge size,
                // shared by every face.
                mShadowmap = new CubeTexture(RXCore.RXDevice, _mapsize, 0, Usage.RenderTarget, Format.R32F, Pool.Default);
                mDepthTexture = new Texture(RXCore.RXDevice, _mapsize, _mapsize, 0, Usage.DepthStencil, Format.D24S8, Pool.Default);
                mFSQuad = new RXFSQuad(-1, -1, -0.5f, -0.5f);
            }
        }

       public void RenderShadowmap(RXQuadTree tree) 
       {

           // Render target 0, the depth surface and the cull mode are saved here and restored at
           // the end. RXCore.Camera is changed but not restored.
           mBackbuffer = RXCore.RXDevice.GetRenderTarget(0);
           mOldDepthSurface = RXCore.RXDevice.DepthStencilSurface;
           Cull oldCullMode = RXCore.RXDevice.RenderState.CullMode;
               RXCore.RXDevice.RenderState.CullMode = Cull.Clockwise;
            mDepthSurface = mDepthTexture.GetSurfaceLevel(0);
            RXCore.RXDevice.DepthStencilSurface = mDepthSurface;

           mDepthSurface.Dispose();
           
           // Depth is cleared once here and again for each face below.
           RXCore.RXDevice.Clear(ClearFlags.ZBuffer, System.Drawing.Color.Black.ToArgb(), 1.0f, 0);

           RXVector3 centerVector;
           RXVector3 upVector;
           CubeMapFace cubeFaceFlag;

           // Each side supplies a view direction, an up vector and the cube face to draw into.
           foreach (RXCubemapSide cubemapSide in System.Enum.GetValues(typeof(RXCubemapSide)))
           {
               RXCubemap.GetViewingVectorsForCubeSide(cubemapSide, out centerVector, out upVector, out cubeFaceFlag);

               mShadowSurface = mShadowmap.GetCubeMapSurface(cubeFaceFlag, 0);
               RXCore.RXDevice.SetRenderTarget(0, mShadowSurface);

               mShadowSurface.Dispose();
               // Each face starts fully cleared, so texels that no object covers keep the white
               // clear value.
               RXCore.RXDevice.Clear(ClearFlags.ZBuffer | ClearFlags.Target, System.Drawing.Color.White.ToArgb(), 1.0f, 0);

               // A 90 degree field of view with aspect 1 makes each face's frustum meet its
               // neighbours, so the views together cover every direction around mPos out to a far
               // distance of 300.
               RXCore.Camera.Projection = RXMatrix.PerspectiveFOVLH((float)Math.PI / 2, 1.0f, 1, 300);
               RXCore.Camera.SetCamView(mPos, mPos + centerVector, upVector);

               List<RXRenderableElement> objList = tree.GetRenderObjects();
               Dictionary<String, Object> paramList = new Dictionary<string,object>();
                   foreach (RXRenderableElement element in objList)
                   {
                       foreach (String res in element.Mesh.Geometries.Keys)
                       {

                           // The world matrix for this draw is the geometry's offset followed by
                           // the element's world matrix.
                           RXCore.World = element.Mesh.Geometries[res].Offset * element.World;
                           RXCore.EffectCache["shadow.fx"].SetGlobalParam();
                           // paramList.Clear below is required, because Add throws if LightPos is
                           // still present from the previous geometry.
                           paramList.Add("LightPos", mPos);
                           RXCore.EffectCache["shadow.fx"].SetEffect(paramList);
                           // Begin returns the pass count, and each geometry is drawn once per
                           // pass.
                           int numPasses = RXCore.EffectCache["shadow.fx"].Begin(0);
                           for (int pass = 0; pass < numPasses; pass++)
                           {
                               RXCore.EffectCache["shadow.fx"].BeginPass(pass);
                               element.Mesh.Render(res);
                               RXCore.EffectCache["shadow.fx"].EndPass();
                           }
                           RXCore.EffectCache["shadow.fx"].End();
                           paramList.Clear();
                       }

                   }
           }


           RXCore.RXDevice.SetRenderTarget(0, mBackbuffer);
           RXCore.RXDevice.DepthStencilSurface = mOldDepthSurface;
           RXCore.RXDevice.RenderState.CullMode = oldCullMode;
           mBackbuffer.Dispose();
           mOldDepthSurface.Dispose();

       }

       public void DisplayShadowmap() 
       {

           // The whole cube texture is handed to the effect, with a fixed Scale of 300.
           RXCore.EffectCache["FPTRender.fx"].SetParam("ImageMap", mShadowmap);
           RXCore.EffectCache["FPTRender.fx"].SetParam("Scale", 300.0f);

           int numPasses = RXCore.EffectCache["FPTRender.fx"].Begin(0);

           for (int passes = 0; passes < numPasses; passes++)
           {
               RXCore.EffectCache["FPTRender.fx"].BeginPass(passes);
               mFSQuad.Render();
               RXCore.EffectCache["FPTRender.fx"].EndPass();
           }

           RXCore.EffectCache["FPTRender.fx"].End();
       }

       public CubeTexture Shadowmap
       {
           get { return mShadowmap; }
       }
   }
}
