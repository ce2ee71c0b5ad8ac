/*
 * Holds an ID, a count and a float array; no code here ties count to floats.Length.
 */
namespace RXEngine
{
    public class FloatArray : HaveID
    {
        public int count;
        public float[] floats;
    }
}
