/*
 * Holds a mesh's named geometry parts, its bone skeleton, its texture and effect names and its
 * bounds, and turns the bones' sampled animation into skinning matrices. GetBoneMatrices first
 * runs UpdateAnimation, which picks a frame from the timer and chains each bone to its parent. It
 * then multiplies each bone's inverse skin matrix by that result.
 */
using System;
using System.Collections.Generic;
using Microsoft.DirectX.Direct3D;

namespace RXEngine
{
    public class RXMesh
    {
        #region Vars

        Dictionary<string, RXGeometry> mGeometries;

        List<RXBone> mBones = new List<RXBone>();

        string mDiffuseTexture;
        string mSurfaceTexture;
        string mNormalTexture;

        RXBoundingSphere mBSphere;
        RXAABoundingBox mBBox;

        int mNumLOD;
        int mNumOfAnims;

        float mFramerate;

        string mEffect;

        string mName;

        #endregion
        public RXMesh()
        {
            mGeometries = new Dictionary<string, RXGeometry>();
        }

        #region Render
        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException for an unknown key; Activate runs
        /// before Render.
        /// </summary>
        public void Render(string key)
        {
            mGeometries[key].Activate();
            mGeometries[key].Render();
        }
        #endregion

        #region Animation


        public void UpdateAnimation() 
        {
            // Example: 2.5 s at 30 frames per second gives 75, and with 60 frames 75 % 60 = 15. A
            // NumberOfAnimations of 0 makes the integer modulo throw DivideByZeroException.
            int animFrame = (int)(RXCore.Timer.CurrentSeconds * mFramerate) % mNumOfAnims;
            // Bones are processed in list order, and a child reads whatever finalMatrix its parent
            // holds at that moment, so parents must come before their children in Bones.
            foreach (RXBone bone in mBones)
            {
                bone.finalMatrix = bone.animationMatrices[animFrame];
                if (bone.parent != null)
                {
                    bone.finalMatrix *= bone.parent.finalMatrix;
                }
            }
        }

        public RXMatrix[] GetBoneMatrices(RXMatrix renderMatrix)
        {
            UpdateAnimation();

            // At most 80 matrices are returned; bones past index 79 get none.
            RXMatrix[] matrices = new RXMatrix[Math.Min(80, mBones.Count)];

            for (int i = 0; i < matrices.Length; i++)
            {
                // The inverse skin matrix comes first, then the animated final matrix, the same
                // child-then-parent order UpdateAnimation uses.
                matrices[i] = mBones[i].invBoneSkinMatrix * mBones[i].finalMatrix;
            }

            return matrices;
        }
        #endregion

        #region Properties

        public int TotalNumberOfBones { get { return mBones.Count; } }

        public List<RXBone> Bones
        {
            get { return mBones; }
            set { mBones = value; }
        }

        public float Framerate
        {
            get { return mFramerate; }
            set { mFramerate = value; }
        }

        public int NumberOfAnimations
        {
            get { return mNumOfAnims; }
            set { mNumOfAnims = value; }
        }

        public Dictionary<string, RXGeometry> Geometries
        {
            get { return mGeometries; }
        }

        public string DiffuseTexture
        {
            get { return mDiffuseTexture; }
            set { mDiffuseTexture = value; }
        }

        public string SurfaceTexture
        {
            get { return mSurfaceTexture; }
            set { mSurfaceTexture = value; }
        }

        public string NormalTexture
        {
            get { return mNormalTexture; }
            set { mNormalTexture = value; }
        }

        public RXBoundingSphere BoundingSphere
        {
            get { return mBSphere; }
            set { mBSphere = value; }
        }

        public RXAABoundingBox BoundingBox
        {
            get { return mBBox; }
            set { mBBox = value; }
        }

        public int NumLOD
        {
            get { return mNumLOD; }
            set { mNumLOD = value; }
        }

        public string Effect
        {
            get { return mEffect; }
            set { mEffect = value; }
        }

        public string Name
        {
            get { return mName; }
            set { mName = value; }
        }

        #endregion
    }
}
