/*
 * Holds an ID and a list of FloatArray entries; the list starts empty, so callers can add to it at
 * once.
 */
using System.Collections.Generic;

namespace RXEngine
{
    public class ColladaSource : HaveID
    {
        public List<FloatArray> floatArrays;

        public ColladaSource()
        {
            floatArrays = new List<FloatArray>();
        }
    }
}
