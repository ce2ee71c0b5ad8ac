/*
 * Animates and draws a fire of 250 particles that stream along the local X axis from a disk of
 * radius 0.7 in the local YZ plane, placed at a position that can follow a timed spline path.
 * Activate resets the particles and turns the effect on; before that, Render and RenderDepth
 * return at once, and Update only moves the object along its path. Update simulates each
 * FireParticle, then copies it into the parallel RXParticle array that the particle system draws.
 */
using System;
using System.Collections.Generic;
using RXEngine;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace Starhunt.GameObjects
{
    internal class Fire
    {
        private RXParticleSystem mParticleSystem;
        private RXVector3 mPos;
        /// <summary>
        /// Index-parallel with mFireParticles: Update copies simulation element i into element i
        /// here, so both arrays must keep the same length.
        /// </summary>
        private RXParticle[] mParticles = new RXParticle[250];
        private FireParticle[] mFireParticles = new FireParticle[250];
        /// <summary>
        /// Scales both lifetime decay and movement in Update, so it sets the pace of the whole
        /// effect; at 0.1 a respawned lifetime of 0.25 lasts 2.5 seconds.
        /// </summary>
        private float mSpeed = 0.1f;
        private Random mRandom;
        /// <summary>
        /// Multiplies every particle's alpha when colors are built on activation, on respawn and on
        /// each Update.
        /// </summary>
        private float mFade = 1;

        public Fire()
        {
            // A fixed seed makes the particle pattern repeat identically from run to run.
            mRandom = new Random(200);

            mParticleSystem = new RXParticleSystem(mParticles.Length);
            mParticleSystem.Init();

            for (int i = 0; i < mParticles.Length; i++)
            {
                mParticles[i].Postion = new RXVector3(0, 0, 0);
                mParticles[i].Color = new RXVector4(255, 255, 255, 60 * mFade);
                mParticles[i].Size = 0.7f;

                mFireParticles[i] = new FireParticle();
                mFireParticles[i].Activated = false;
                // Random starting lifetimes in [0, 1) stagger the first respawns in Update, so the
                // particles do not all appear at once.
                mFireParticles[i].Lifetime = (float)mRandom.NextDouble();
            }
            mParticleSystem.Particles = mParticles;

        }

        /// <summary>
        /// Draws with alpha blending on, depth writes off and culling off. Culling is put back to
        /// its saved value, but blending and depth writes are left off and on, not restored.
        /// </summary>
        public void Render(Texture depthMap)
        {
            if (!mActivated)
                return;

            RXCore.RXDevice.RenderState.AlphaBlendEnable = true;
            RXCore.RXDevice.RenderState.SourceBlend = Blend.SourceAlpha;
            RXCore.RXDevice.RenderState.DestinationBlend = Blend.InvSourceAlpha;
            RXCore.RXDevice.RenderState.ZBufferWriteEnable = false;

            Cull cullMode = RXCore.RXDevice.RenderState.CullMode;
            RXCore.RXDevice.RenderState.CullMode = Cull.None;

            // Translation-only world matrix; the position goes in the fourth row (M41 to M43),
            // following Direct3D's row-vector convention.
            RXMatrix worldMatrix = RXMatrix.Identity;
            worldMatrix.M41 = mPos.X;
            worldMatrix.M42 = mPos.Y;
            worldMatrix.M43 = mPos.Z;
            RXCore.World = worldMatrix;

            RXCore.EffectCache["particle.fx"].SetParam("WorldViewProjection", RXCore.Camera.ViewProjection);
            RXCore.EffectCache["particle.fx"].SetParam("ParticleSize", 1.0f);
            RXCore.EffectCache["particle.fx"].SetParam("World", worldMatrix);
            RXCore.EffectCache["particle.fx"].SetGlobalParam();
            RXCore.EffectCache["particle.fx"].SetParam("DiffuseMap", RXCore.TextureCache["texture/particle.tga"]);
            RXCore.EffectCache["particle.fx"].SetParam("DepthMap", depthMap);

            int totalPasses = RXCore.EffectCache["particle.fx"].Begin(0);
            for (int passCount = 0; passCount < totalPasses; passCount++)
            {

                RXCore.EffectCache["particle.fx"].BeginPass(passCount);
                mParticleSystem.Render();
                RXCore.EffectCache["particle.fx"].EndPass();
            }

            RXCore.EffectCache["particle.fx"].End();

            RXCore.RXDevice.RenderState.CullMode = cullMode;

            RXCore.RXDevice.RenderState.AlphaBlendEnable = false;
            RXCore.RXDevice.RenderState.ZBufferWriteEnable = true;
        }

        /// <summary>
        /// Draws with particledepth.fx into the red channel only, with depth writes and culling
        /// off; afterwards all four channels and depth writes are enabled again.
        /// </summary>
        public void RenderDepth(RXVector4 DOFParams)
        {
            if (!mActivated)
                return;

            RXCore.RXDevice.RenderState.ZBufferWriteEnable = false;
            RXCore.RXDevice.RenderState.ColorWriteEnable = ColorWriteEnable.Red;

            Cull cullMode = RXCore.RXDevice.RenderState.CullMode;
            RXCore.RXDevice.RenderState.CullMode = Cull.None;

            RXMatrix worldMatrix = RXMatrix.Identity;
            worldMatrix.M41 = mPos.X;
            worldMatrix.M42 = mPos.Y;
            worldMatrix.M43 = mPos.Z;
            RXCore.World = worldMatrix;

            RXCore.EffectCache["particledepth.fx"].SetParam("WorldViewProjection", RXCore.Camera.ViewProjection);
            RXCore.EffectCache["particledepth.fx"].SetParam("DOFParams", DOFParams);
            RXCore.EffectCache["particledepth.fx"].SetParam("ParticleSize", 1.0f);
            RXCore.EffectCache["particledepth.fx"].SetParam("World", worldMatrix);
            RXCore.EffectCache["particledepth.fx"].SetGlobalParam();
            RXCore.EffectCache["particledepth.fx"].SetParam("DiffuseMap", RXCore.TextureCache["texture/particle.tga"]);

            int totalPasses = RXCore.EffectCache["particledepth.fx"].Begin(0);
            for (int passCount = 0; passCount < totalPasses; passCount++)
            {

                RXCore.EffectCache["particledepth.fx"].BeginPass(passCount);
                mParticleSystem.Render();
                RXCore.EffectCache["particledepth.fx"].EndPass();
            }

            RXCore.EffectCache["particledepth.fx"].End();

            RXCore.RXDevice.RenderState.CullMode = cullMode;


            RXCore.RXDevice.RenderState.ZBufferWriteEnable = true;
            RXCore.RXDevice.RenderState.ColorWriteEnable = ColorWriteEnable.RedGreenBlueAlpha;
        }

        /// <summary>
        /// Resets every particle to white at alpha 60 * mFade, scatters it over the disk and draws
        /// a new random lifetime, then enables simulation and drawing; Pos.X is set to 0 only when
        /// Update respawns a particle.
        /// </summary>
        public void Activate(object Param)
        {
            for (int i = 0; i < mParticles.Length; i++)
            {
                mParticles[i].Postion = new RXVector3(0, 0, 0);
                mParticles[i].Color = new RXVector4(255, 255, 255, 60 * mFade);
                mParticles[i].Size = 1.0f;

                // phi is a random angle and r a random fraction of the 0.7 radius, giving a point
                // on the disk in the YZ plane.
                float phi = (float)mRandom.NextDouble() * 2 * (float)Math.PI;
                float r = (float)mRandom.NextDouble();
                mFireParticles[i].Pos.Y = (float)Math.Sin(phi) * r * 0.7f;
                mFireParticles[i].Pos.Z = (float)Math.Cos(phi) * r * 0.7f;

                mFireParticles[i].Color = new RXVector4(255, 255, 255, 60 * mFade);
                // A particle stays inactive until its lifetime first runs out in Update; until
                // then it is drawn with the values set here.
                mFireParticles[i].Activated = false;
                mFireParticles[i].Lifetime = (float)mRandom.NextDouble();
            }
            mParticleSystem.Particles = mParticles;
            mActivated = true;
        }

        /// <summary>
        /// Returns a new list in descending Depth order by insertion: each element goes before the
        /// first one with a smaller Depth, so equal depths keep input order, and the input list is
        /// emptied. Depths 2, 5, 3 yield 5, 3, 2.
        /// </summary>
        private static List<FireParticle> BackToFront(List<FireParticle> particles)
        {
            List<FireParticle> result = new List<FireParticle>();
            bool inserted = false;

            while (particles.Count > 0)
            {
                FireParticle p = particles[0];

                for (int i = 0; i < result.Count; i++)
                {
                    if (result[i].Depth < p.Depth)
                    {
                        result.Insert(i, p);
                        inserted = true;
                        break;
                    }
                }

                if (!inserted)
                    result.Add(p);

                particles.RemoveAt(0);
                inserted = false;
            }

            return result;
        }

        public void Update()
        {
            if (mPath != null)
            {
                // Fraction of the path's time span that has elapsed; capping it at 1 holds the
                // object at the path end, but times before StartTime give a negative value.
                float delta = ((float)RXCore.Timer.CurrentSeconds - mPath.StartTime) / (mPath.EndTime - mPath.StartTime);
                if (delta > 1)
                    delta = 1;

                Position = mPath.PosSpline.GetPointAt(delta);
            }
            // The path moves the object even before Activate; only the particle simulation needs
            // activation.
            if (!mActivated)
                return;

            foreach (FireParticle p in mFireParticles)
            {
                // FireParticle is a class, so changes made through p persist in the array.
                p.Lifetime -= (float)RXCore.Timer.ElapsedSeconds * mSpeed;

                if (p.Lifetime <= 0)
                {
                    float phi = (float)mRandom.NextDouble() * 2 * (float)Math.PI;
                    float r = (float)mRandom.NextDouble();

                    // The new lifetime lies in (0.075, 0.25]; the color formula below maps 0.25 to
                    // full red and green at alpha 60 * mFade.
                    p.Lifetime = 0.25f * (1 - (float)mRandom.NextDouble() * 0.7f);
                    // Speed along X is 50 at the disk centre (r = 0) and 25 at the rim (r = 1),
                    // before scaling by mSpeed.
                    p.Velocity = new RXVector3((1 - r / 2) * 50, 0, 0);
                    p.Pos.Y = (float)Math.Sin(phi) * r * 0.7f;
                    p.Pos.Z = (float)Math.Cos(phi) * r * 0.7f;
                    p.Pos.X = 0;

                    p.Color = new RXVector4(255, 255, 255, 60 * mFade);
                    p.Size = 1.0f;
                    p.Activated = true;
                }

                if (p.Activated)
                {
                    p.Pos = p.Pos + p.Velocity * (float)RXCore.Timer.ElapsedSeconds * mSpeed;

                    // View-space Z of the particle's world position, stored as Depth, the key that
                    // BackToFront sorts on.
                    RXVector3 pos = (p.Pos + mPos) * RXCore.Camera.View;
                    p.Depth = pos.Z;

                    // Red and green fall with lifetime while blue stays at 255: at lifetime 0.25
                    // this gives 255, 255, 255, 60 * mFade, and at 0.125 it gives 127.5, 127.5,
                    // 255, 30 * mFade.
                    p.Color = new RXVector4(1020 * p.Lifetime, 1020 * p.Lifetime, 255, 240 * p.Lifetime * mFade);
                }
            }

            int i = 0;
            foreach (FireParticle p in mFireParticles)
            {
                mParticles[i].Postion = p.Pos;
                mParticles[i].Color = p.Color;
                mParticles[i].Size = p.Size;
                i++;
            }
            mParticleSystem.Particles = mParticles;
        }

        private ObjectPath mPath;

        public RXVector3 Position
        {
            get { return mPos; }
            set { mPos = value; }
        }

        /// <summary>
        /// Accepts only an object whose exact type is ObjectPath and ignores anything else; a null
        /// Param throws from GetType.
        /// </summary>
        public void SetPath(object Param)
        {
            if (Param.GetType() != typeof(ObjectPath))
                return;
            mPath = (ObjectPath)Param;
        }

        private bool mActivated;

        /// <summary>
        /// Gets or sets the fade.
        /// </summary>
        /// <value>The fade.</value>
        public float Fade
        {
            get { return mFade; }
            set { mFade = value; }
        }

    }
}
