/*
 * Holds an ID and a list of RXColladaMesh objects; the constructor creates the list, so it starts
 * out non-null.
 */
using System.Collections.Generic;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX.Direct3DX;

namespace RXEngine
{
    /// <summary>
    /// A list of Models
    /// </summary>
    public class RXColladaMeshList : HaveID
    {
        public List<RXColladaMesh> models;

        public RXColladaMeshList()
        {
            models = new List<RXColladaMesh>();
        }
    }

}
