using System.Collections.Generic;
using System.Collections;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX.Direct3DX;

namespace RXEngine
{
    /// <summary>
    ///		A direct access to ModelList, a container for objects in a collada.
    /// </summary>
    public class RXColladaObject
    {
		/// <summary>
		/// A container for link_id -> ColladaGeometry mapping.
		/// </summary>
        public Hashtable colladaGeometries;
		
		/// <summary>
		/// A container for link_id -> image path mapping.
		/// </summary>
        public Hashtable colladaImages;
		
		/// <summary>
		/// A container for material id -> effect id mapping.
		/// </summary>
        public Hashtable colladaMaterials;
		
		/// <summary>
		/// A container for effect id -> ColladaEffect mapping.
		/// </summary>
        public Hashtable colladaEffects;
		
		/// <summary>
		/// Not created by this class; all Hashtables here start as null.
		/// </summary>
		public Hashtable colladaVisualScene;

        public Hashtable colladaObjectEffects;

        /// <summary>
		/// bones
		/// </summary>
        public List<RXBone> bones;

		/// <summary>
		/// The number of animations captured in the whole animation folder.
		/// </summary>
		public int numOfAnims;
		
		/// <summary>
		/// The framerate the animations were recorded
		/// </summary>
		public float framerate;

        /// <summary>
        /// Plain string with no set format.
        /// </summary>
        public string effect;
    }
}
