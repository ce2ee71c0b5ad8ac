using System;
using System.Collections.Generic;
using System.Drawing;

using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace RXEngine
{
    /// <summary>
    /// Representative class that contains properties of light.
    /// </summary>
    public class RXLight
    {
        #region Protected Properties

        /// <summary>
        /// Type of light, information that differentiates lamp, bonfire and other lights.
        /// </summary>
        protected string mType;

        /// <summary>
        /// Position of light
        /// </summary>
        protected RXVector3 mPos;

        /// <summary>
        /// Color of light
        /// </summary>
        protected Color mColor;

        /// <summary>
        /// Final multiplier parameter of Diffuse color light
        /// </summary>
        protected float mDiffuse;

        /// <summary>
        /// Final multiplier parameter of Ambient color light
        /// </summary>
        protected float mAmbient;
        
        /// <summary>
        /// Goes up to quad tree, node, binds with objects it contain
        /// </summary>
        protected RXQuadTree mQuadTree;
        /// <summary>
        /// Quadnodes included this light.
        /// </summary>
        protected List<RXQuadNode> mNodes;
        /// <summary>
        /// Gameobjects included this light.
        /// </summary>
        protected List<RXRenderableElement> mObjects;
        /// <summary>
        /// light radius
        /// </summary>
        protected float mRadius;

        /// <summary>
        /// instance of class inherited with RXLightPath
        /// </summary>
        protected RXLightPath mPath;

        #endregion

        #region Constructor

        /// <summary>
        /// Default constructor
        /// </summary>
        public RXLight()
        {
            // Type stays null and position and radius keep their default values until set through
            // the properties.
            mQuadTree = null;
            mNodes = new List<RXQuadNode>();
            mObjects = new List<RXRenderableElement>();
        }

        /// <summary>
        /// Create complete attribute parameter light object
        /// </summary>
        /// <param name="_type">Type of light</param>
        /// <param name="_pos">Position of light</param>
        /// <param name="_radius">Radius of light</param>
        /// <param name="_col">Color of light</param>
        /// <param name="_diffuse">Final multiplier parameter of Diffuse color light</param>
        /// <param name="_ambient">Final multiplier parameter of Ambient color light</param>
        public RXLight(string _type, RXVector3 _pos, float _radius, Color _col, float _diffuse, float _ambient)
        {
            mType = _type;
            mPos = _pos;
            mColor = _col;
            mDiffuse = _diffuse;
            mAmbient = _ambient;
            mRadius = _radius;
            mQuadTree = null;
            mNodes = new List<RXQuadNode>();
            mObjects = new List<RXRenderableElement>();
        }

        #endregion

        #region Other Functions

        /// <summary>
        /// Assign light path inherited with RXLightPath. If you assign it, light object updated position according to key data.
        /// </summary>
        /// <param name="Param">light path inherited with RXLightPath</param>
        public void SetPath(object Param)
        {
            // Only an RXLightPath, or an object of a class derived from it, is stored; any other
            // object is ignored and the previous path kept.
            if (!(Param is RXLightPath)) return;
            mPath = (RXLightPath)Param;
        }

        /// <summary>
        /// Update this light
        /// </summary>
        public void Update()
        {
            if (mPath != null)
            {
                // Fraction of the path elapsed: with StartTime 2, EndTime 6 and the clock at 3,
                // rate is 0.25. It is capped at 1 but not raised to 0, so before StartTime a
                // negative rate is passed on.
                float rate = (((float)RXCore.Timer.CurrentSeconds) - mPath.StartTime) / (mPath.EndTime - mPath.StartTime);
                if (rate > 1.0f) rate = 1.0f;
                // Assigning through Position rather than mPos re-registers the light in the quad
                // tree on every update while a path is set, even after the path has ended.
                Position = mPath.PosSpline.GetPointAt(rate);
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Returns the live list, not a copy.
        /// </summary>
        public List<RXQuadNode> Nodes
        { get { return mNodes; } }
        public List<RXRenderableElement> Objects
        { get { return mObjects; } }
        public RXQuadTree QuadTree
        {
            // Setting the tree does not register the light in it; only a later change of Position
            // or Radius calls AddLight.
            get { return mQuadTree; }
            set { mQuadTree = value; }
        }
        public string Type
        {
            get { return mType; }
            set {  mType = value;  }
        }
        public RXVector3 Position 
        {
            get { return mPos; }
            set { 
                mPos = value;
                //after position changed, reset quad tree
                if (mQuadTree != null)
                {
                    // Moving the light can change which nodes and objects it reaches, so it is
                    // taken out of the tree and added back at the new position.
                    mQuadTree.RemoveLight(this);
                    mQuadTree.AddLight(this);
                }
            }
        }
        public float Radius
        {
            get { return mRadius;}
            set {
                mRadius = value;
                //after Radius changed, reset quad tree
                if (mQuadTree != null)
                {
                    // A new radius changes the area the light reaches, so it is re-registered just
                    // as when it moves.
                    mQuadTree.RemoveLight(this);
                    mQuadTree.AddLight(this);
                }
            }
        }
        public Color Color
        {
            get { return mColor; }
            set { mColor = value;  }
        }
        public float Diffuse
        {
            get { return mDiffuse; }
            set {mDiffuse = value;}
        }
        public float Ambient
        {
            get { return mAmbient; }
            set {mAmbient = value;}
        }

        #endregion
    }
}
