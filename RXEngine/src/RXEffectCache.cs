/*
 * Caches Direct3D effects by file path. The indexer loads each one on first request, and Clear
 * disposes all of them. Entries stay until Clear is called.
 */
using System.Collections.Generic;

namespace RXEngine
{
    public class RXEffectCache
    {
        private Dictionary<string, Microsoft.DirectX.Direct3D.Effect> Cache = new Dictionary<string, Microsoft.DirectX.Direct3D.Effect>();

        public Microsoft.DirectX.Direct3D.Effect this[string res]
        {
            get
            {
                Microsoft.DirectX.Direct3D.Effect eff;
                // On a miss the effect is loaded, logged and added, so each path loads once per
                // cache lifetime. If LoadAsset throws, Add is never reached and nothing is cached
                // for that key.
                if (!Cache.TryGetValue(res, out eff))
                {
                    RXCore.Log.Write("Loading :" + res+ "... ");
                    eff = LoadAsset(res);
                    RXCore.Log.WriteLine("Successful");
                    Cache.Add(res, eff);
                }
                return eff;
            }
        }

        public Microsoft.DirectX.Direct3D.Effect LoadAsset(string res)
        {            
            // RXEffect.Load runs on the same path before Effect.FromFile compiles it on RXCore's
            // device. The RXEffect instance is not kept.
            RXEffect eff = new RXEffect();
            eff.Load(res);            
            return Microsoft.DirectX.Direct3D.Effect.FromFile(RXCore.RXDevice, res, (Microsoft.DirectX.Direct3D.Include)null, (string)null, Microsoft.DirectX.Direct3D.ShaderFlags.None, (Microsoft.DirectX.Direct3D.EffectPool)null);
        }

        public Microsoft.DirectX.Direct3D.Effect GetEffect(string res)
        {
            
            // This reads the dictionary directly, so unlike the indexer it does not load on a miss
            // and throws KeyNotFoundException instead.
            return Cache[res];
        }

        public void Clear()
        {
            foreach (Microsoft.DirectX.Direct3D.Effect eff in Cache.Values)
            {
                eff.Dispose();
            }
            // Effects are disposed before the dictionary is emptied, so no live effect is dropped
            // without disposal.
            Cache.Clear();
        }
    }
}
