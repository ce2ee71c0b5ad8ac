/*
 * Keeps a cloud of star particles around the player. The constructor scatters the stars uniformly
 * in a 600-unit cube centred on the origin. Init loads the particle shader into the effect cache
 * and hands the array to the particle system. Render draws the stars additively with depth writes
 * off. Update moves any star more than 300 units behind the viewer onto a random point of a plane
 * 300 units ahead. Init must succeed before Render, because Render looks up the effect that Init
 * stores.
 */
using System;
using RXEngine;

namespace Starhunt.GameObjects
{
    public class Starfield
    {
        private RXParticle[] mParticles;
        private RXParticleSystem mParticleSystem;
        private string mEffect;
        private string mTexture;
        private Player mPlayer;

        /// <summary>
        /// This default is replaced by the constructor argument.
        /// </summary>
        private int mNumOfParticles = 5000;
        private float mPartSize = 1.0f;
        /// <summary>
        /// Edge of the star cube. Half of it, 300, is both the recycling distance and how far ahead
        /// recycled stars are placed.
        /// </summary>
        private float mSize;

        Random mRandom;

        public Starfield(int numOfParticles, float partSize, Player player)
        {

            mNumOfParticles = numOfParticles;
            mPartSize = partSize;

            mParticles = new RXParticle[mNumOfParticles];
            mParticleSystem = new RXParticleSystem(numOfParticles);
            // Seeded from the current millisecond (0 to 999), so at most 1000 distinct starting
            // layouts can occur.
            mRandom = new Random(DateTime.Now.Millisecond);
            mPlayer = player;

            mSize = 600;


            for (int i = 0; i < mParticles.Length; i++)
            {
                // Each coordinate is NextDouble × 600 − 300, a value in [−300, 300).
                mParticles[i].Postion = new RXVector3(
                    (float)mRandom.NextDouble() * mSize - (mSize / 2),
                    (float)mRandom.NextDouble() * mSize - (mSize / 2),
                    (float)mRandom.NextDouble() * mSize - (mSize / 2));

            }

        }

        public void Init()
        {
            // With no device, Init returns without loading anything, and mEffect stays null.
            if(RXCore.RXDevice == null)
            {
                return;
            }

            mParticleSystem.Init();
            mParticleSystem.Particles = mParticles;
            mEffect = "particle.fx";
            RXEffect effect = new RXEffect();
            effect.Load("shader/" + mEffect);
            RXCore.EffectCache.Add(mEffect, effect);
            mTexture = "texture/particle.tga";
        }

        public void Render()
        {

            // Blend factors One and One add each star's colour to what is already there, so
            // overlaps brighten and draw order does not matter. With depth writes off, stars do
            // not hide one another.
            RXCore.RXDevice.RenderState.AlphaTestEnable = false;
            RXCore.RXDevice.RenderState.ZBufferWriteEnable = false;
            RXCore.RXDevice.RenderState.AlphaBlendEnable = true;
            RXCore.RXDevice.RenderState.SourceBlend = Microsoft.DirectX.Direct3D.Blend.One;
            RXCore.RXDevice.RenderState.DestinationBlend = Microsoft.DirectX.Direct3D.Blend.One;

            RXCore.RXDevice.RenderState.CullMode = Microsoft.DirectX.Direct3D.Cull.None;

            RXCore.EffectCache[mEffect].SetParam("WorldViewProjection", RXCore.Camera.ViewProjection);
            RXCore.EffectCache[mEffect].SetParam("ParticleSize", mPartSize);
            RXCore.EffectCache[mEffect].SetParam("World", RXMatrix.Identity);
            RXCore.EffectCache[mEffect].SetGlobalParam();
            RXCore.EffectCache[mEffect].SetParam("DiffuseMap", RXCore.TextureCache[mTexture]);
            // Begin returns the number of passes, and the particle system is drawn once per pass.
            int passCount = RXCore.EffectCache[mEffect].Begin(0);

            for (int pass = 0; pass < passCount; pass++)
            {
                RXCore.EffectCache[mEffect].BeginPass(pass);
                mParticleSystem.Render();
                RXCore.EffectCache[mEffect].EndPass();
            }
            RXCore.EffectCache[mEffect].End();
            // Only blending and depth writes are restored afterwards. Alpha test and cull mode
            // keep the values set above for whatever draws next.
            RXCore.RXDevice.RenderState.AlphaBlendEnable = false;
            RXCore.RXDevice.RenderState.ZBufferWriteEnable = true;

        }

        public void Update()
        {

            bool changed = false;

            // LookAt is a point, so subtracting the position gives the view direction, normalized
            // once before the loop.
            RXVector3 viewVector = mPlayer.LookAt - mPlayer.Position;
            viewVector.Normalize();

            for (int i = 0; i < mParticles.Length; i++)
            {
                // The distance is measured along the reversed view vector, which is then turned
                // back.
                viewVector.Invert();
                // With * as the scalar product of the two vectors, a star 400 units straight
                // behind the player gives 400, which is past the 300 threshold.
                float distance = (mParticles[i].Postion - mPlayer.Position) * viewVector;
                viewVector.Invert();

                if (distance > mSize / 2)
                {
                    RXVector3 Vec1;
                    RXVector3 Vec2;

                    // Builds two vectors perpendicular to the view direction to span the plane the
                    // star is placed on; when Z is 0 the Z axis is one of them.
                    if (viewVector.Z == 0)
                    {

                        Vec1 = new RXVector3(0, 0, 1);
                        Vec2 = RXVector3.Cross(Vec1, viewVector);
                        Vec2.Normalize();
                    }
                    else
                    {

                        float x2;
                        // Choosing Vec1 = (1, 0, −x/z) makes its scalar product with the view
                        // vector x − x = 0. For example, view (0.6, 0, 0.8) gives x2 = −0.75, and
                        // Vec1 normalizes to (0.8, 0, −0.6).
                        x2 = -viewVector.X / viewVector.Z;
                        Vec1 = new RXVector3(1, 0, x2);
                        Vec1.Normalize();
                        // Crossing with the view vector gives a second vector perpendicular to
                        // both, so Vec1 and Vec2 span the plane the star is placed on.
                        Vec2 = RXVector3.Cross(Vec1, viewVector);
                        Vec2.Normalize();
                    }


                    // Uniform in [−300, 300) along each of the two plane vectors.
                    float xFactor = ((float)mRandom.NextDouble() * 2 - 1) * (mSize / 2);
                    float yFactor = ((float)mRandom.NextDouble() * 2 - 1) * (mSize / 2);

                    Vec1 *= xFactor;

                    Vec2 *= yFactor;

                    // New position: a random point up to ±300 along each in-plane vector, offset
                    // 300 units from the player along the view direction.
                    RXVector3 NewPoint = mPlayer.Position + Vec1 + Vec2 + (viewVector * (mSize / 2));
                    mParticles[i].Postion = NewPoint;
                    changed = true;

                }
            }
            // The array is handed back to the particle system only on frames where at least one
            // star moved.
            if (changed)
            {
                mParticleSystem.Particles = mParticles;
            }

        }

    }
}
