using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace RXEngine.RenderElements
{
    #region End of addition operator (&!)
    
    /// <summary>
    /// Marks the end of a composed vertex component list; it is used as the V bound of
    /// RXVertexComposer.
    /// </summary>
    internal class RXEndComponentList
    {
        private static void CheckPacking() { }

        private static void PushComponentDescription(RXVertexDescription desc) { }
    }

    #endregion

    /// <summary>
    /// RXEngine dynamic vertex class.
    /// </summary>
    /// <remarks>
    /// The vertex description of a composed vertex class is obtained calling
    /// the static member GetVertexDescription().
    /// </remarks>
    internal class RXVertexComposer<C, V> where V : RXEndComponentList
    {
        private static void CheckPacking() { }        

        #region VertexDescription retrieval 

        /// <summary>
        /// Builds a fresh description and fills it only when it starts with no components.
        /// </summary>
        static public RXVertexDescription  GetVertexDescription() 
        {
            RXVertexDescription desc = new RXVertexDescription();
            if (desc.ComponentCount == 0)
                PushComponentDescription(desc);
            return desc;
        }
          
        #endregion

        #region Component description builder
       
        public static void PushComponentDescription(RXVertexDescription desc) { }
        
        #endregion      
    }
}
