/*
 * Turns one part of a mesh into GPU data and draws it. Each non-empty vertex array (positions,
 * normals, tangents, texture coordinates, skin data) gets its own vertex buffer, and Init builds
 * one multi-stream vertex declaration in that same order. The calls must come in order: fill the
 * arrays, call Init once, call Activate to bind streams, indices and declaration to
 * RXCore.RXDevice, then call Render. The full Render fills ParamList with the light data, sets
 * RXCore.World and OldWorld, and draws once per effect pass. The parameterless Render only issues
 * the draw call.
 */
using System.Collections.Generic;
using Microsoft.DirectX.Direct3D;

namespace RXEngine {       
        ///summary>
        ///geometry data (positions, normals, tangents, uv, skin) with its vertex and index buffers
    /// </summary>
        public class RXGeometry {
        
         /// <summary>
         /// Effect parameters for this geometry. Render overwrites the light and shadow entries on
         /// every call, so callers must not rely on values they set there themselves.
         /// </summary>
         protected Dictionary<string,object> mParamList = new Dictionary<string,object>();

                /// <summary>
                /// Each array is uploaded to its own buffer, sized by that array's own Length, so
                /// the counts are not checked against each other here.
                /// </summary>
                private RXVector3[] mPositions; 
                private RXVector3[] mNormals; 
                private RXVector4[] mTangents;
                private RXVector2[] mTexCoords; 
                private RXVector3[] mSkinWeights; 
                private RXVector3[] mSkinIndices; 
                /// <summary>
                /// Holds one buffer per stream that was present, in the order Init adds them; a
                /// buffer's place in this list is the stream number Activate binds it to.
                /// </summary>
                private List<RXVertexBuffer> mBuffers;
                /// <summary>
                /// Read by InitIndices for upload and by Render for the strip primitive count when
                /// mRenderIndexed is set.
                /// </summary>
                private int[] mIndices; 
                private RXIndexBuffer mIBuffer; 
                /// <summary>
                /// Multiplied onto both the current and the previous world matrix in Render, as
                /// mOffset * world.
                /// </summary>
                private RXMatrix mOffset;

                private string mDiffuseTexture;
                private string mSurfaceTexture;
                private string mNormalTexture;
                /// <summary>
                /// Used as the key into RXCore.EffectCache in Render, so an effect must be cached
                /// under this name before drawing.
                /// </summary>
                private string mEffect;
                private RXMesh mParent = null;
                
                /// <summary>
                /// Chooses between the indexed triangle-strip draw and the unindexed triangle-list
                /// draw in both Render overloads.
                /// </summary>
                private bool mRenderIndexed = false;
                private int mNumVertices;
                private int mMinIndex;
                
                /// <summary>
                /// Stays null until Init builds it from the descriptions collected in buffer order;
                /// Activate only sets it on the device when it is not null.
                /// </summary>
                private VertexDeclaration mVertexDecl = null;
                
                ///summary>
                ///gets/set positions 
                ///summary>
                public RXVector3[] Positions {
                        get {
                                return mPositions;
                        }
                        // Only the reference is stored. Buffers that Init already filled keep the
                        // old data, while Render reads the new Length for its counts.
                        set {
                                mPositions = value;
                        }
                }

                ///summary>
                ///gets/set tangents 
                ///summary>
                public RXVector4[] Tangents {
                        get {
                                return mTangents;
                        }
                        set {
                                mTangents = value;
                        }
                }

                ///summary>
                ///gets/set skinWeights 
                ///summary>
                public RXVector3[] SkinWeights {
                        get {
                                return mSkinWeights;
                        }
                        set {
                                mSkinWeights = value;
                        }
                }
                
                ///summary>
                ///gets/set skinIndices 
                ///summary>
                public RXVector3[] SkinIndices {
                        get {
                                return mSkinIndices;
                        }
                        set {
                                mSkinIndices = value;
                        }
                }                

                ///summary>
                ///gets/set normals 
                ///summary>
                public RXVector3 [] Normals {
                        get {
                                return mNormals;
                        }
                        set {
                                mNormals = value;
                        }
                }
                
                /// <summary>
                /// Uploaded as the two-component RXTexCoord2 stream.
                /// </summary>
                public RXVector2 [] TexCoords {
                        get {
                                return mTexCoords;
                        }
                        set {
                                mTexCoords = value;
                        }
                }
                
                /// <summary>
                /// Must be set before Init for an index buffer to be created, and whenever
                /// RenderIndexed is true, because Render reads its Length.
                /// </summary>
                public int[] Indices {
                        get {
                                return mIndices;
                        }
                        set {
                                mIndices = value;
                        }
                }                
                ///summary>
                ///gets/set Texture 
                ///summary>
                public string DiffuseTexture {
                        get {
                                return mDiffuseTexture;
                        }
                        set {
                                mDiffuseTexture = value;
                        }
                }

                ///summary>
                ///gets/set Texture 
                ///summary>
                public string SurfaceTexture {
                        get {
                                return mSurfaceTexture;
                        }
                        set {
                                mSurfaceTexture = value;
                        }
                }
                
                ///summary>
                ///gets/set Texture 
                ///summary>
                public string NormalTexture {
                        get {
                                return mNormalTexture;
                        }
                        set {
                                mNormalTexture = value;
                        }
                }
                

                ///summary>
                ///gets/set Effect
                ///summary>
                public string Effect {
                        get {
                                return mEffect;
                        }
                        set {
                                mEffect = value;
                        }
                }
                
                /// <summary>
                /// When true, Render reads mIndices.Length and draws an indexed strip, so Indices
                /// must be set; the index buffer is bound only if Init created one.
                /// </summary>
                public bool RenderIndexed {
                        get {
                                return mRenderIndexed;
                        }
                        set {
                                mRenderIndexed = value;
                        }
                }
                
                ///summary>
                ///gets/set offset matrix
                ///summary>
                public RXMatrix Offset {
                        get {
                                return mOffset;
                        }
                        set {
                                mOffset = value;
                        }
                }
                
                /// <summary>
                /// Returns the live dictionary, so entries a caller adds reach SetEffect on each
                /// Render, except the four light keys that Render overwrites.
                /// </summary>
                public Dictionary<string,object> ParamList {
                        get {
                                return mParamList;
                        }
                }
                
                ///summary>
                ///gets the object vertex buffer
                ///summary>
                public List<RXVertexBuffer> VertexBuffer {
                        // The live list that Init appends to; its order is the stream order.
                        get {
                                return mBuffers;
                        }
                }
                
                /// <summary>
                /// Stores the parent and creates an empty buffer list; no GPU resources exist until
                /// Init runs.
                /// </summary>
                public RXGeometry(RXMesh parent) {
                        mParent = parent;
                        mBuffers = new List<RXVertexBuffer>();
                }
                
                /// <summary>
                /// An array that is not set counts as empty, so its stream is skipped.
                /// </summary>
                private bool HasPositions() {
                        return mPositions != null && mPositions.Length > 0;
                }
                
                private bool HasNormals() {
                        return mNormals != null && mNormals.Length > 0;
                }
                
                private bool HasTangents() {
                        return mTangents != null && mTangents.Length > 0;
                }
                
                private bool HasTexCoords() {
                        return mTexCoords != null && mTexCoords.Length > 0;
                }
                
                private bool HasIndices() {
                        return mIndices != null && mIndices.Length > 0;
                }
                
                /// <summary>
                /// Unlike the other checks, this one tests only for null, so a non-null but empty
                /// SkinIndices array still enters the skin branch of Init.
                /// </summary>
                private bool HasSkin() {
                        if(mSkinIndices != null)
                                return true;
                         return false;
                }
                
                ///summary>
                ///inits buffers and converts the vertex data
                ///return>true if successful
                ///summary>
                public bool Init(bool Interleaved) {
                        // Each present stream is copied into a Pool.Default buffer, and its
                        // description is added to vDescs just as its buffer is added to mBuffers.
                        // Element i of the declaration therefore matches the stream i that
                        // Activate binds. An early false return leaves the buffers added so far in
                        // mBuffers.
                        List<RXVertexDescription> vDescs = new List<RXVertexDescription>();
                        if(HasPositions()) {
                                RXVertexBuffer vbpos = new RXVertexBuffer(
                                          RXPosition.GetVertexDescription(),mPositions.Length,typeof(RXVector3),Pool.Default);
                                if(vbpos.Copy(mPositions) == false) { return false; }
                                vDescs.Add(RXPosition.GetVertexDescription());
                                mBuffers.Add(vbpos);
                        }
                        if(HasNormals()) {
                                RXVertexBuffer vbnormal = new RXVertexBuffer(
                                          RXNormal.GetVertexDescription(),mNormals.Length,typeof(RXVector3),Pool.Default);
                                if(vbnormal.Copy(mNormals) == false) { return false; }
                                vDescs.Add(RXNormal.GetVertexDescription());
                                mBuffers.Add(vbnormal);
                        }
                        if(HasTangents()) {
                                RXVertexBuffer vbtangent = new RXVertexBuffer(
                                          RXTangent.GetVertexDescription(),mTangents.Length,typeof(RXVector4),Pool.Default);
                                if(vbtangent.Copy(mTangents) == false) { return false; }
                                vDescs.Add(RXTangent.GetVertexDescription());
                                mBuffers.Add(vbtangent);
                        }
                        
                        if(HasTexCoords()) {
                                RXVertexBuffer vbtexcoord = new RXVertexBuffer(
                                          RXTexCoord2.GetVertexDescription(),mTexCoords.Length,typeof(RXVector2),Pool.Default);
                                if(vbtexcoord.Copy(mTexCoords) == false) { return false; }
                                vDescs.Add(RXTexCoord2.GetVertexDescription());
                                mBuffers.Add(vbtexcoord);
                        }
                        // Skin weights go in before skin indices, so they take the lower of the
                        // two stream numbers.
                        if(HasSkin()) {
                                // Skin data is only tested through SkinIndices, so SkinWeights
                                // must be set whenever SkinIndices is.
                                RXVertexBuffer vbskinweight = new RXVertexBuffer(
                                          RXSkinWeight.GetVertexDescription(),mSkinWeights.Length,typeof(RXVector3),Pool.Default);
                                if(vbskinweight.Copy(mSkinWeights) == false) { return false; }
                                vDescs.Add(RXSkinWeight.GetVertexDescription());
                                mBuffers.Add(vbskinweight);
                                
                                RXVertexBuffer vbskinindex = new RXVertexBuffer(
                                          RXSkinIndex.GetVertexDescription(),mSkinIndices.Length,typeof(RXVector3),Pool.Default);
                                if(vbskinindex.Copy(mSkinIndices) == false) { return false; }
                                vDescs.Add(RXSkinIndex.GetVertexDescription());
                                mBuffers.Add(vbskinindex);
                        }
                        // Geometry without indices still passes this step, with mIBuffer left
                        // null. Only a failed declaration after it makes Init return false.
                        if(!InitIndices()) { return false; }
                        // The descriptions are passed in stream order, which must stay in step
                        // with the order of mBuffers.
                        mVertexDecl = RXVertexDescription.CreateMultiStreamDecl(vDescs);
                        if(mVertexDecl == null) { return false; }
                        return true;
                }
                
                /// <summary>
                /// Uploads the indices and records the smallest and largest index used. Example:
                /// indices {4, 7, 5} give mMinIndex 4 and mNumVertices 4.
                /// </summary>
                private bool InitIndices() {
                        if(HasIndices()) {
                                mIBuffer = new RXIndexBuffer(mIndices.Length);
                                if(mIBuffer.Copy(mIndices) == false) { return false; }
                                // The minimum starts at the position count and the maximum at 0,
                                // so the first index below or above these replaces them. With 10
                                // positions and indices {4, 7, 5}, the minimum goes from 10 to 4
                                // and the maximum from 0 to 7.
                                mMinIndex = mPositions.Length;
                                int maxIndex = 0;
                                for(int i=0; i<mIndices.Length; i++) {
                                        if(mIndices[i] > maxIndex) {
                                                maxIndex = mIndices[i];
                                        }
                                        if(mIndices[i] < mMinIndex) {
                                                mMinIndex = mIndices[i];
                                        }
                                }
                                mNumVertices = maxIndex-mMinIndex+1;
                        }
                        return true;
                }
                
                /// <summary>
                /// Binds buffer i to stream i, in the order Init added them, then binds the indices
                /// and the multi-stream declaration.
                /// </summary>
                public void Activate() {
                        // i is the stream number, so the first buffer Init created (positions,
                        // when present) is bound to stream 0.
                        int i=0;
                        foreach(RXVertexBuffer buffer in mBuffers) {
                                buffer.SetStreamSource(i);
                                i++;
                        }
                        // When there is no index buffer or no declaration, whatever the device
                        // already holds stays bound.
                        if(mIBuffer != null) {
                                RXCore.RXDevice.Indices = mIBuffer.IndexBuffer;
                        }
                        if(mVertexDecl != null) {
                                RXCore.RXDevice.VertexDeclaration = mVertexDecl;
                        }
                }
                
                ///summary>
                ///renders all the information hold in RXGeometry objects
                ///summary>
                public void Render(RXMatrix world, RXMatrix oldworld, int numLights, List<RXLight> lights, int numshadow, List<RXShadowmapLight> shadows) {
                        // These four entries are written on every call, so the effect always sees
                        // the lights passed to this call. The lists are stored as references, not
                        // copies.
                        mParamList["LightArray"] = lights;
                        mParamList["ShadowMapLightArray"] = shadows;
                        mParamList["NumLights"] = numLights;
                        mParamList["NumShadowmap"] = numshadow;
                        // OldWorld gets the same offset as World, so both transforms include it.
                        RXCore.World = mOffset * world;
                        RXCore.OldWorld = mOffset * oldworld;
                        // Parameters are applied before Begin, and Begin returns the number of
                        // passes. Each pass draws the whole geometry once between BeginPass and
                        // EndPass.
                        RXCore.EffectCache[mEffect].SetEffect(mParamList);
                        int num = RXCore.EffectCache[mEffect].Begin(0);
                        for(int i=0; i<num; i++) {
                                RXCore.EffectCache[mEffect].BeginPass(i);
                                if(mRenderIndexed) {
                                        // Indexed geometry is drawn as a strip, so the primitive
                                        // count is the index count minus 2. Unindexed geometry is
                                        // drawn as a list of Positions.Length/3 triangles.
                                        RXCore.RXDevice.DrawIndexedPrimitives(PrimitiveType.TriangleStrip,0,0,mPositions.Length,0,mIndices.Length-2);
                                } else {                             
                                        // Integer division drops leftover vertices: 12 positions
                                        // give 4 triangles, and so do 13.
                                        RXCore.RXDevice.DrawPrimitives(PrimitiveType.TriangleList,0,mPositions.Length/3);
                                }
                                RXCore.EffectCache[mEffect].EndPass();
                        }
                        RXCore.EffectCache[mEffect].End();
                }
                
                /// <summary>
                /// Only issues the draw call. It sets no effect, World matrix or device state, so
                /// the caller must already have called Activate and begun an effect pass.
                /// </summary>
                public void Render() {
                        if(mRenderIndexed) {
                                // The vertex range given is 0 to Positions.Length - 1. Example: 6
                                // indices give 4 strip triangles.
                                RXCore.RXDevice.DrawIndexedPrimitives(PrimitiveType.TriangleStrip,0,0,mPositions.Length,0,mIndices.Length-2);
                        } else {
                                RXCore.RXDevice.DrawPrimitives(PrimitiveType.TriangleList,0,mPositions.Length/3);
                        }
                }
        }
}
