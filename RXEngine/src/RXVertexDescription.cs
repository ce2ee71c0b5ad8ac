using System.Collections.Generic;

using Microsoft.DirectX.Direct3D;

namespace RXEngine
{
    /// <summary>
    /// List of vertex attributes
    /// </summary>
    public class RXVertexDescription
    {
        private List<RXVertexComponentDesc> mComponentList;
        /// <summary>
        /// Sum of the Size of every pushed component, in bytes per vertex.
        /// </summary>
        private short mVertexSize;
        
        /// <summary>
        /// Gets the vertex component at index i of the component list.
        /// </summary>
        public RXVertexComponentDesc this[int i]
        {
            // Components come back in the order they were pushed.
            get{ return mComponentList[i]; }
        }

        /// <summary>
        /// Gets vertex size.
        /// </summary>
        public short VertexSize
        {
            get { return mVertexSize; }
        }

        /// <summary>
        /// Get vertex Component count.
        /// </summary>
        public int ComponentCount
        {
            get { return mComponentList.Count; }
        }

        /// <summary>
        /// Create RXVertexDescription instance.
        /// </summary>
        public RXVertexDescription()
        { 
            mComponentList = new List<RXVertexComponentDesc>();
        }

        /// <summary>
        /// Insert vertex attributes I want to list.
        /// </summary>
        /// <param name="compDesc">Vertex attributes I want to list.</param>
        public void PushComponent(RXVertexComponentDesc compDesc)
        {
            mComponentList.Add(compDesc);
            // Components are never removed, so the size only grows: components of 12, 12 and 8
            // bytes give 32.
            mVertexSize += compDesc.Size;
        }

        /// <summary>
        /// Insert VertexDeclaration with Vertex Component in Vertex Description.
        /// </summary>
        /// <returns>Vertex declaration</returns>
        public VertexDeclaration CreateDeclaration()
        {
            // With one description in stream 0 and offsets from 0, the multi-stream path gives the
            // same layout as a single stream.
            List<RXVertexDescription> descs = new List<RXVertexDescription>();
	        descs.Add(this);
            return CreateMultiStreamDecl(descs);
        }

        /// <summary>
        /// Insert various Vertex streams and Vertex component information as VertexDeclaration. 
        /// If interleaved is true it makes list of Vertex streams with one list, if interleaved is false it makes various independent lists.
        /// Vertex streams include all information including position, normal vector, octant point etc.
        /// </summary>
        /// <param name="streams">Vertex streams.</param>
        /// <param name="interleaved">true makes one vertex list, false makes various vertex lists.</param>
        /// <returns>Vertex declaration</returns>
        public static VertexDeclaration CreateStreamDecl(List<RXVertexDescription> streams, bool interleaved)
        {
	        // RXCore.RXDevice must already exist; the declaration is created on it.
	        Device device = RXCore.RXDevice;
	        List<VertexElement> list = new List<VertexElement>();
	        short offset = 0;
            Dictionary<DeclarationUsage, byte> usages = new Dictionary<DeclarationUsage, byte>();

	        //스트림을 순회하며
	        for(short j = 0; j < streams.Count; j++)
	        {
                // Without interleaving every description is its own stream and its offsets restart
                // at 0; with interleaving all go to stream 0 and offsets keep growing across
                // descriptions.
                if (!interleaved)
                {
                    offset = 0;
                }
		        RXVertexDescription stream = streams[j];

		        //버텍스 스트림 안의 정보들을 뽑아 낸다.
                for (int k = 0; k < stream.ComponentCount; k++)
		        {                    
                    VertexElement element;
			        if (!interleaved)
			        {
                        element = stream[k].SetVertexElement(j, offset);
			        }
			        else
			        {
                        element = stream[k].SetVertexElement(0, offset);
			        }
			        // Usage indices are counted per DeclarationUsage over all streams, so two
			        // streams that each carry a texture coordinate get indices 0 and 1.
			        if( usages.ContainsKey(element.DeclarationUsage) == false)
			        {
				        usages.Add(element.DeclarationUsage, 0);
			        }
			        element.UsageIndex = usages[element.DeclarationUsage];
			        usages[element.DeclarationUsage]++;
			        
			        //정점당 바이트 수만큼 오프셋을 늘린다. 
			        offset += stream[k].Size;

                    list.Add(element);
		        }
	        }

	        //마지막은 VertexElement End로 끝난다.
            VertexElement vertexElementEnd = VertexElement.VertexDeclarationEnd;
            // Direct3D reads the element array up to this end marker, so it must be last.
            list.Add(vertexElementEnd);
            VertexElement[] elements = list.ToArray();
            VertexDeclaration decl = new VertexDeclaration(device, elements); 
	        return decl;
        }

        /// <summary>
        /// Create one interleaved vertex list with VertexDeclaration. Calls CreateStreamDecl with interleaved set to true.
        /// </summary>
        /// <param name="streams">Vertex streams.</param>
        /// <returns>Returns information filled with Vertex declaration.</returns>
        public static VertexDeclaration CreateSingleStreamDecl(List<RXVertexDescription> streams)
        {
	        return CreateStreamDecl(streams, true);
        }

        /// <summary>
        /// Create various independent vertex list with vertex declaration. Calls CreateStreamDecl with interleaved set to false.
        /// </summary>
        /// <param name="streams">Vertex streams.</param>
        /// <returns>Vertex declaration</returns>
        public static VertexDeclaration CreateMultiStreamDecl(List<RXVertexDescription> streams)
        {
	        return CreateStreamDecl(streams, false);
        }

        /// <summary>
        ///  Create various independent vertex lists with vertex declaration. 
        /// </summary>
        /// <param name="desc1">Vertex list.</param>
        /// <param name="desc2">Vertex list.</param>
        /// <returns>Vertex declaration</returns>
        public static VertexDeclaration CreateMultiStreamDecl(RXVertexDescription desc1, RXVertexDescription desc2)
        {
	        List<RXVertexDescription> descs = new List<RXVertexDescription>();
	        descs.Add(desc1);
	        descs.Add(desc2);
	        return CreateMultiStreamDecl(descs);
        }

        /// <summary>
        /// Creates a vertex list with vertex description.
        /// </summary>
        /// <param name="streams">Vertex streams.</param>
        /// <returns>Returns created vertex description.</returns>
        public static RXVertexDescription CreateCompoundDesc(List<RXVertexDescription> streams)
        {
	        // Concatenates the components of all streams in order into one description whose
	        // VertexSize is their total, matching the interleaved layout.
	        RXVertexDescription combinedDesc = new RXVertexDescription();

	        for(short j = 0; j < streams.Count; j++)
	        {
		        RXVertexDescription stream = streams[j];
		        for(int k = 0; k < stream.ComponentCount; k++)
		        {
			        combinedDesc.PushComponent(stream[k]);
		        }
	        }

	        return combinedDesc;
        }
    }
}
