/*
 * Draws a mesh entity geometry by geometry, giving each geometry both the current world matrix and
 * the one from the previous Render call. Lights are split into shadow-map and ordinary lists on
 * every draw.
 */
using System;
using System.Collections.Generic;


namespace RXEngine
{
    public class RXStandartEntity : RXRenderableElement
    {
        RXMatrix mOldWorld = RXMatrix.Identity;
        private String mTestField = ""; 

        public override void Render()
        {
             // RXCore.OldWorld is set to the previous call's world; on the first call that is the
             // identity from the field initializer.
             RXCore.OldWorld = mOldWorld; 
         RXMatrix world = Orientation.Clone();
            world.M41 = world.M41 + Position.X;
            world.M42 = world.M42 + Position.Y;
            world.M43 = world.M43 + Position.Z;


            List< RXShadowmapLight > shadowmapLightArray = new List<RXShadowmapLight>();
            List< RXLight > lightArray = new List<RXLight>();
            int numLights = 0;
            int numShadowmap = 0;
            foreach(RXLight light in mLights )
            {
                if(light.GetType() == typeof(RXShadowmapLight))
                {
                    numShadowmap++;
                    shadowmapLightArray.Add((RXShadowmapLight)light);
                }else
                {
                    numLights++;
                    lightArray.Add(light);
                }
            }

            // Each geometry is activated before it renders, in the order Geometries enumerates its
            // keys.
            foreach (String res in mMesh.Geometries.Keys)
            {
                mMesh.Geometries[res].Activate();
                mMesh.Geometries[res].Render(world, 
                    mOldWorld, 
                    numLights,
                    lightArray, 
                    numShadowmap,
                    shadowmapLightArray
                    );
            }
            // Saved after all geometries render, so the next call sees this frame's world as the
            // old one.
            mOldWorld = Orientation.Clone();
            mOldWorld.M41 = mOldWorld.M41 + Position.X;
            mOldWorld.M42 = mOldWorld.M42 + Position.Y;
            mOldWorld.M43 = mOldWorld.M43 + Position.Z;
        }

        public String TestField
        {
            get { return mTestField; }
            set { mTestField = value; }
        }
    }
}
