/*
 * Adds rendering state to an entity: a mesh, an effect name, lights, quadtree membership, and a
 * parameter dictionary that shaders read. Assigning Mesh fills texture and skinning entries and
 * copies the mesh's bounding volumes. Update then moves those volumes to the current position and
 * orientation, re-inserts the element into its quadtree, and writes the light lists into the
 * element's parameters and each geometry's parameters. Mesh must be set before Update, because
 * Update reads mMesh, mBBox and mBShere.
 */
using System;
using System.Collections.Generic;
using Microsoft.DirectX.Direct3D;


namespace RXEngine
{
    public abstract class RXRenderableElement : RXEntity
    {
        protected RXQuadTree mQuadTree;
        protected String mEffect;
        protected List<RXQuadNode> mNodes = new List<RXQuadNode>();
        /// <summary>
        /// Keyed by shader parameter name, with entries such as DiffuseMap, SkinnedMatrices,
        /// LightArray and NumLights.
        /// </summary>
        protected Dictionary<String, Object> mParamList = new Dictionary<string, object>();
        protected float mScale = 1.0f;
        protected List<RXLight> mLights = new List<RXLight>();
        protected String mTechnique;

        protected RXMesh mMesh;
        public abstract void Render();

        public RXMesh Mesh 
        {
            get { return mMesh; }
            // Texture entries are set by key, so a second mesh replaces those of the first. A null
            // mesh throws here.
            set 
            { 
             mMesh = value;
                if(mMesh.SurfaceTexture != "")
                    mParamList["SurfaceMap"] = RXCore.TextureCache[mMesh.SurfaceTexture];
                if(mMesh.NormalTexture != "")
                    mParamList["NormalMap"] = RXCore.TextureCache[mMesh.NormalTexture];
                mParamList["DiffuseMap"] = RXCore.TextureCache[mMesh.DiffuseTexture];
                if (mMesh.NumberOfAnimations > 0)
                    mParamList["SkinnedMatrices"] = mMesh.GetBoneMatrices(World);
                // Each element gets its own new volume objects, so Update can set their Center
                // without touching the mesh's box and sphere.
                mBBox = new RXAABoundingBox(mMesh.BoundingBox);
                mBShere = new RXBoundingSphere(mMesh.BoundingSphere);
                mEffect = mMesh.Effect;
                mUpdateNeeded = true;
            }
        }

        public List<RXQuadNode> Nodes
        {
            get { return mNodes; }
        }

        public List<RXLight> Lights
        {
            get { return mLights; }
        }

        public RXQuadTree QuadTree 
        {
            get { return mQuadTree; }
            set { mQuadTree = value; }
        }

        public String Technique 
        {
            get { return mTechnique; }
        }

        public Dictionary<String, Object> ParamList 
        {
            get { return mParamList; }
        }

        /// <summary>
        /// Hides RXEntity.World with the same computation; a call made through an RXEntity
        /// reference uses the base version.
        /// </summary>
        public new RXMatrix World
        {
            get
            {
                RXMatrix tempMatrix = Orientation.Clone();
                tempMatrix.M41 = tempMatrix.M41 + Position.X;
                tempMatrix.M42 = tempMatrix.M42 + Position.Y;
                tempMatrix.M43 = tempMatrix.M43 + Position.Z;
                return tempMatrix;
            }
        }

        public new RXMatrix WorldInverseTranspose
        {
            get
            {
                RXMatrix tempMatrix = Orientation.Clone();
                tempMatrix.M41 = tempMatrix.M41 + Position.X;
                tempMatrix.M42 = tempMatrix.M42 + Position.Y;
                tempMatrix.M43 = tempMatrix.M43 + Position.Z;
                tempMatrix.Invert();
                RXMatrix.TransposeMatrix(tempMatrix);
                return tempMatrix;
            }
        }

        public String Effect
        {
            get { return mEffect; }
            set { mEffect = value; }
        }

        public float Scale
        {
            get { return mScale; }
            set { mScale = value; }
        }

        public override void Update()
        {
            // Centers are recomputed from the unchanged offsets on each call, so repeated updates
            // do not add up movement.
            mBShere.Center = RXVector3.Move3D(mPosition, mOrientation, mBShere.Offset);
            mBBox.Center = RXVector3.Move3D(mPosition, mOrientation, mBBox.Offset);
            mBBox.Transform(mOrientation);
            if (mQuadTree != null)
            {
                // Removing and then adding re-inserts the element after its bounds have changed.
                mQuadTree.RemoveObject(this);
                mQuadTree.AddObject(this);
            }
            List<RXShadowmapLight> shadowmapLightArray = new List<RXShadowmapLight>();
            List<RXLight> lightArray = new List<RXLight>();
            int numLights = 0;
            int numShadowmap = 0;
            foreach (RXLight light in mLights)
            {
                // The exact type test puts any class derived from RXShadowmapLight into the
                // ordinary light list.
                if (light.GetType() == typeof(RXShadowmapLight))
                {
                    numShadowmap++;
                    shadowmapLightArray.Add((RXShadowmapLight)light);
                }
                else
                {
                    numLights++;
                    lightArray.Add(light);
                }
            }

            // Each geometry gets references to the same two list objects as mParamList, and these
            // lists are rebuilt on every Update.
            foreach (String res in mMesh.Geometries.Keys)
            {
                mMesh.Geometries[res].ParamList["LightArray"] = lightArray;
                mMesh.Geometries[res].ParamList["ShadowMapLightArray"] = shadowmapLightArray;
                mMesh.Geometries[res].ParamList["NumLights"] = numLights;
                mMesh.Geometries[res].ParamList["NumShadowmap"] = numShadowmap;
            }

            mParamList["LightArray"] = lightArray;
            mParamList["ShadowMapLightArray"] = shadowmapLightArray;
            mParamList["NumLights"] = numLights;
            mParamList["NumShadowmap"] = numShadowmap;

            // Bone matrices are recomputed from the current World, so skinning follows the latest
            // placement.
            if (mMesh.NumberOfAnimations > 0)
                mParamList["SkinnedMatrices"] = mMesh.GetBoneMatrices(World);

            // mUpdateNeeded is cleared last, after all bounds and parameters are current.
            base.Update();
        }
    }
}
