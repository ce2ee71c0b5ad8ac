/*
 * Caches meshes by resource name. The indexer loads a missing name through RXColladaLoader on
 * RXCore.RXDevice, stores it, and returns the same instance on later reads. Clear disposes every
 * cached vertex buffer before emptying the cache.
 */
using System;
using System.Collections.Generic;

namespace RXEngine
{
    public class RXMeshCache
    {
        Dictionary<String, RXMesh> Cache = new Dictionary<string, RXMesh>();

        public RXMesh this[String res]
        {

            get
            {  
                RXMesh mesh = null;
                if(!Cache.TryGetValue(res, out mesh))
                {
                    // If loading throws, the log keeps the half-written line and nothing is
                    // stored, so the next read tries the load again.
                    RXCore.Log.Write("Loading :" + res + "... ");
                    mesh = LoadAsset(res);
                    RXCore.Log.WriteLine("Successful");
                    Cache.Add(res, mesh);
                }
                return mesh;
            }
            set
            {
                RXMesh mesh = null;
                // A name that is already present keeps its mesh, and the assigned value is
                // dropped.
                if (!Cache.TryGetValue(res, out mesh))
                {
                    Cache.Add(res, value);
                }
            }
        }

        public RXMeshCache()
        {
        }

        public RXMesh LoadAsset(String res)
        {
            return RXColladaLoader.Load(res, RXCore.RXDevice);
        }

        public RXMesh GetMesh(String res)
        {
            // No loading happens here: a name that is not yet cached throws KeyNotFoundException.
            return Cache[res];
        }

        public void Clear()
        {
            foreach (RXMesh mesh in Cache.Values)
            {
                foreach (RXGeometry geometry in mesh.Geometries.Values)
                {
                    foreach (RXVertexBuffer vBuffer in geometry.VertexBuffer)
                    {
                        vBuffer.Dispose();
                    }
                }
               
            }
            Cache.Clear();
        }
    }
}
