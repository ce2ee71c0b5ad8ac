/*
 * Loads Direct3D textures from file on first request and keeps them in a dictionary keyed by the
 * exact path string. Later requests with the same string return the same Texture instance.
 */
using System.Collections.Generic;

namespace RXEngine {
        ///summary> cache for textures loaded from file
        public class RXTextureCache {
                
                /// <summary>
                /// A differently spelled path to the same file gets its own entry and its own
                /// loaded texture.
                /// </summary>
                private  Dictionary<string,Microsoft.DirectX.Direct3D.Texture> Cache =
                      new Dictionary<string,Microsoft.DirectX.Direct3D.Texture>();

                public  Microsoft.DirectX.Direct3D.Texture this[string res] {
                        get {
                                Microsoft.DirectX.Direct3D.Texture texture;
                                 // On a miss the texture is loaded, logged and stored. If loading
                                 // throws, nothing is added and the exception reaches the caller.
                                 if(!Cache.TryGetValue(res,out texture)) {
                                        RXCore.Log.Write("Loading :" + res + "... ");
                                        texture = LoadAsset(res);
                                        RXCore.Log.WriteLine("Successful");
                                        Cache.Add(res,texture);
                                }
                                return texture;
                        }
                }
                
                /// <summary>
                /// Disposes every cached texture and empties the dictionary. Textures handed out
                /// earlier are disposed too, and the next request reloads from file.
                /// </summary>
                public  void Clear() {
                        foreach(Microsoft.DirectX.Direct3D.Texture tex in Cache.Values)
                                tex.Dispose();
                        Cache.Clear();
                }
                
                /// <summary>
                /// Loads without touching the cache, so the caller owns the returned texture.
                /// </summary>
                public   Microsoft.DirectX.Direct3D.Texture LoadAsset(string res) {
                        return Microsoft.DirectX.Direct3D.TextureLoader.FromFile(RXCore.RXDevice,res);
                }

                public Microsoft.DirectX.Direct3D.Texture GetTexture(string res) {
                        return Cache[res];           
                }
        }
}
