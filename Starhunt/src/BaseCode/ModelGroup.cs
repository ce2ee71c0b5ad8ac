/*
 * Loads the meshes listed in an XML file into entities that share one position and orientation.
 * Each entity is registered with the given quadtree. Each shader effect the entities name is
 * loaded into the engine's effect cache if it is not there yet. Setting the group's Position or
 * Orientation pushes the value to every entity loaded so far.
 */
using System;
using System.Collections.Generic;
using RXEngine;
using System.Xml;

namespace Starhunt.BaseCode
{
    public class ModelGroup
    {
        /// <summary>
        /// Filled by Load; the Position and Orientation setters walk this list.
        /// </summary>
        private List<RXStandartEntity> mObjects = new List<RXStandartEntity>();
        private RXMatrix mOrientation;
        private RXVector3 mPos;

        public ModelGroup()
        {
            mOrientation = RXMatrix.Identity;
            mPos = new RXVector3(0, 0, 0);
        }

        public void Load(string fileName, float scale, RXQuadTree quadtree)
        {
            List<string> usedEffects = new List<string>();



            XmlDocument doc = new XmlDocument();
            doc.Load(fileName);
            XmlNode root = doc.DocumentElement;

            // Each Model child of the root element becomes one entity. Its File attribute is
            // resolved under the meshes/ folder, and a missing attribute throws
            // NullReferenceException.
            XmlNodeList objs = root.SelectNodes("Model");
            foreach (XmlNode obj in objs)
            {
                string file = "";

                RXStandartEntity actObject = new RXStandartEntity();

                XmlAttributeCollection attribs = obj.Attributes;
                file = "meshes/" + attribs["File"].Value;
                actObject.Position = mPos;
                actObject.Orientation = mOrientation;
                // The mesh is loaded and stored on every pass, replacing any cached entry for the
                // same file, so a file listed twice is loaded twice.
                RXCore.MeshCache[file] = RXColladaLoader.Load(file, RXCore.RXDevice, scale);
                actObject.Mesh = RXCore.MeshCache[file];
                // Collects each distinct effect name, so each effect is loaded at most once after
                // the loop.
                if (!usedEffects.Contains(actObject.Effect))
                {
                    usedEffects.Add(actObject.Effect);
                }
                actObject.Update();
                quadtree.AddObject(actObject);
                mObjects.Add(actObject);
                actObject.Position = mPos;
                actObject.Update();
            }
            foreach (string effectName in usedEffects)
            {
                // Effects already in the cache are kept. New ones are loaded from the shader/
                // folder and stored under their bare name.
                if (!RXCore.EffectCache.ContainsKey(effectName))
                {
                    RXEffect actEffect = new RXEffect();

                    actEffect.Load("shader/" + effectName);
                    RXCore.EffectCache.Add(effectName, actEffect);
                }
            }
        }

        public RXVector3 Position
        {
            get { return mPos; }
            // Setting the position copies the new value to every loaded entity. Entities added by
            // a later Load start at the group position.
            set
            {
                mPos = value;
                foreach (RXStandartEntity obj in mObjects)
                {
                    obj.Position = mPos;
                }
            }
        }

        public RXMatrix Orientation
        {
            get { return mOrientation; }
            set
            {
                mOrientation = value;
                foreach (RXStandartEntity obj in mObjects)
                {
                    obj.Orientation = mOrientation;
                }
            }
        }
    }
}
