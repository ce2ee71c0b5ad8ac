/*
 * Reads a COLLADA document in passes and builds an RXMesh from it. First it indexes every float
 * source by id, along with its accessor stride, and reads all images, materials and effects into
 * tables keyed by id. Then it walks each geometry or controller instance in the visual scene. For
 * a controller, ReadSkin builds the bones and per-vertex influences before ReadGeometry de-indexes
 * each triangle set, since ReadGeometry copies those influences per corner. Each triangle set
 * becomes an RXGeometry, bound through its material to an effect file name and texture files from
 * RXCore.TextureCache. ReadAnimation leaves the key count and framerate on the shared collada
 * object, and the last pass reads them to give every bone a matrix per key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Microsoft.DirectX.Direct3D;

namespace RXEngine
{
    /// <summary>
    /// Loads a COLLADA 1.4.1 file into an RXMesh: one de-indexed RXGeometry per triangle set of
    /// each geometry the visual scene instances, with its skin, bones and bone animation.
    /// </summary>
    public static class RXColladaLoader
    {
        /// <summary>
        /// Unit scale keeps the file's positions and translations exactly as written.
        /// </summary>
        public static RXMesh Load(string file, Device device)
        {
            return Load(file, device, 1.0f);
        }

        /// <summary>
        /// Positions and the translations of all matrices are multiplied by scale. The buffers and
        /// textures are made on RXCore.RXDevice, as everywhere in the engine, so device is unused.
        /// </summary>
        public static RXMesh Load(string file, Device device, float scale)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(file);
            // Every XPath query below uses the colladans prefix, and it must be bound to the
            // namespace the file's elements live in, or no query matches.
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
            nsmgr.AddNamespace("colladans", "http://www.collada.org/2005/11/COLLADASchema");
            XmlNode root = doc.DocumentElement;

            // Every float source of the file by id, with the stride of its accessor.
            Dictionary<string, ColladaSource> sources = new Dictionary<string, ColladaSource>();
            Dictionary<string, int> strides = new Dictionary<string, int>();
            // The // path takes sources from anywhere in the file, so geometry, skin and animation
            // sources share one table; a repeated id makes Add throw.
            foreach (XmlElement node in root.SelectNodes("//colladans:source[colladans:float_array]", nsmgr))
            {
                ColladaSource source = new ColladaSource();
                source.id = node.GetAttribute("id");
                XmlElement arrayNode = (XmlElement)node.SelectSingleNode("colladans:float_array", nsmgr);
                FloatArray array = new FloatArray();
                array.id = arrayNode.GetAttribute("id");
                array.count = int.Parse(arrayNode.GetAttribute("count"));
                array.floats = Floats(arrayNode);
                source.floatArrays.Add(array);
                sources.Add(source.id, source);
                XmlNode stride = node.SelectSingleNode("colladans:technique_common/colladans:accessor/@stride", nsmgr);
                // With no accessor stride each element is one float; with stride 3, element 5
                // starts at float 15, which is how ReadGeometry reads its indices.
                strides.Add(source.id, stride == null ? 1 : int.Parse(stride.Value));
            }

            RXColladaObject collada = new RXColladaObject();
            collada.colladaImages = new Hashtable();
            // Hashtable.Add throws on a repeated image id, as the dictionaries above do.
            foreach (XmlElement node in root.SelectNodes("//colladans:image", nsmgr))
            {
                ColladaImage image = new ColladaImage();
                image.id = node.GetAttribute("id");
                // The init_from text is kept as written, and TextureFile hands it to
                // RXCore.TextureCache as the texture's file name.
                image.filename = node.SelectSingleNode("colladans:init_from", nsmgr).InnerText;
                collada.colladaImages.Add(image.id, image);
            }

            collada.colladaMaterials = new Hashtable();
            foreach (XmlElement node in root.SelectNodes("colladans:library_materials/colladans:material", nsmgr))
            {
                ColladaMaterial material = new ColladaMaterial();
                material.id = node.GetAttribute("id");
                material.effectInstance = Url(node.SelectSingleNode("colladans:instance_effect/@url", nsmgr).Value);
                collada.colladaMaterials.Add(material.id, material);
            }

            collada.colladaEffects = new Hashtable();
            foreach (XmlElement node in root.SelectNodes("colladans:library_effects/colladans:effect", nsmgr))
            {
                ColladaEffect effect = new ColladaEffect();
                effect.id = node.GetAttribute("id");
                // A sampler2D names its surface and a surface its image, each by the newparam
                // that holds it.
                effect.sampler = new Dictionary<string, string>();
                // The union collects both kinds of link; each key is the sid of the newparam two
                // levels above the link element.
                foreach (XmlNode link in node.SelectNodes(".//colladans:newparam/colladans:sampler2D/colladans:source"
                    + " | .//colladans:newparam/colladans:surface/colladans:init_from", nsmgr))
                {
                    // For example, if newparam "s" holds a sampler2D whose source is "f", and
                    // newparam "f" holds a surface whose init_from is "img", then the map gives
                    // s→f and f→img, and TextureFile follows that chain.
                    effect.sampler.Add(((XmlElement)link.ParentNode.ParentNode).GetAttribute("sid"), link.InnerText);
                }
                // Either property is null when the effect lacks it, yet Load reads diffuse.texture
                // without a check, so every effect a triangle set uses needs a diffuse texture.
                effect.diffuse = ReadProp(node, "diffuse", nsmgr);
                effect.specular = ReadProp(node, "specular", nsmgr);
                collada.colladaEffects.Add(effect.id, effect);
            }

            RXMesh mesh = new RXMesh();
            mesh.Name = Path.GetFileNameWithoutExtension(file);
            mesh.BoundingBox = RXAABoundingBox.MaxSizeBox();
            mesh.BoundingSphere = RXBoundingSphere.MaxSphere();
            // ReadSkin adds its bones through collada.bones, which is taken from mesh.Bones, and
            // the final loop reads mesh.Bones.
            collada.bones = mesh.Bones;
            List<RXGeometry> geometries = new List<RXGeometry>();

            // An XPath union returns its nodes in document order, so geometries are added in the
            // order the scene lists them, whichever of the two kinds they are.
            foreach (XmlElement instance in root.SelectNodes("//colladans:visual_scene//colladans:instance_geometry"
                + " | //colladans:visual_scene//colladans:instance_controller", nsmgr))
            {
                string url = Url(instance.GetAttribute("url"));
                // A plain geometry keeps this default matrix, the same one NodeMatrix starts from,
                // as its bind shape.
                RXMatrix bindShape = new RXMatrix();
                RXSkin skin = null;
                if (instance.LocalName == "instance_controller")
                {
                    // The url here is the controller's id; its skin's source attribute names the
                    // geometry, so url is replaced only after the skin has been read.
                    XmlElement skinNode = (XmlElement)root.SelectSingleNode(
                        "colladans:library_controllers/colladans:controller[@id='" + url + "']/colladans:skin", nsmgr);
                    // The skin has to exist before ReadGeometry runs, because ReadGeometry copies
                    // the influences of each COLLADA vertex onto every triangle corner that uses
                    // it.
                    skin = ReadSkin(skinNode, root, nsmgr, sources, collada, scale, out bindShape);
                    url = Url(skinNode.GetAttribute("source"));
                }
                XmlElement geometryNode = (XmlElement)root.SelectSingleNode(
                    "colladans:library_geometries/colladans:geometry[@id='" + url + "']", nsmgr);
                RXColladaMeshList list = ReadGeometry(geometryNode, nsmgr, sources, strides, bindShape, skin, scale);
                // The transform of the node holding the instance becomes every geometry's Offset,
                // and the bounds are grown with positions under that offset.
                RXMatrix offset = NodeMatrix(instance.ParentNode, scale);

                for (int i = 0; i < list.models.Count; i++)
                {
                    RXColladaMesh model = list.models[i];
                    RXGeometry geometry = new RXGeometry(mesh);
                    geometry.Positions = model.Vertices;
                    geometry.Normals = model.Normals;
                    geometry.TexCoords = model.TexCoords;
                    geometry.Tangents = model.Tangents;
                    // The vertices were already de-indexed, three per triangle, so the index list
                    // stays empty.
                    geometry.Indices = model.Indices;
                    if (model.skin != null)
                    {
                        geometry.SkinIndices = model.skin.vertexSkinJoints;
                        geometry.SkinWeights = model.skin.vertexSkinWeights;
                    }
                    geometry.Offset = offset;

                    // The instance binds the triangle set's material symbol to a material.
                    string materialId = Url(instance.SelectSingleNode("colladans:bind_material/colladans:technique_common"
                        + "/colladans:instance_material[@symbol='" + model.Material + "']/@target", nsmgr).Value);
                    ColladaMaterial material = (ColladaMaterial)collada.colladaMaterials[materialId];
                    ColladaEffect effect = (ColladaEffect)collada.colladaEffects[material.effectInstance];
                    // The .fx file the effect was made for, which the callers load from shader/.
                    string fx = root.SelectSingleNode("colladans:library_effects/colladans:effect[@id='" + effect.id + "']"
                        + "//colladans:extra/colladans:technique/colladans:import/@url", nsmgr).Value;
                    // Only the file name is kept: "shaders/skin.fx" gives "skin.fx", and a name
                    // with no slash gives LastIndexOfAny -1, so Substring(0) keeps the whole
                    // string.
                    geometry.Effect = fx.Substring(fx.LastIndexOfAny(new char[] { '/', '\\' }) + 1);
                    geometry.DiffuseTexture = TextureFile(collada, effect, effect.diffuse.texture);
                    // An empty string means no texture, so the SurfaceMap parameter below is set
                    // only when a specular texture exists.
                    geometry.SurfaceTexture = "";
                    if (effect.specular != null && effect.specular.texture != null)
                    {
                        geometry.SurfaceTexture = TextureFile(collada, effect, effect.specular.texture);
                    }
                    geometry.NormalTexture = "";

                    // RXGeometry.Render hands this list to the effect.
                    geometry.ParamList["DiffuseMap"] = RXCore.TextureCache[geometry.DiffuseTexture];
                    if (geometry.SurfaceTexture != "")
                    {
                        geometry.ParamList["SurfaceMap"] = RXCore.TextureCache[geometry.SurfaceTexture];
                    }
                    geometry.Init(false);

                    // A geometry with one triangle set is keyed by its id alone; with several, the
                    // index is appended, so "body" gives "body0", "body1" and so on.
                    mesh.Geometries.Add(list.models.Count > 1 ? list.id + i : list.id, geometry);
                    mesh.BoundingBox.Add(geometry.Positions, offset);
                    mesh.BoundingSphere.Add(geometry.Positions, offset);
                    geometries.Add(geometry);
                }
            }

            // The mesh takes its effect and textures from the first geometry, so a scene with no
            // instances makes geometries[0] throw.
            mesh.Effect = geometries[0].Effect;
            mesh.DiffuseTexture = geometries[0].DiffuseTexture;
            mesh.SurfaceTexture = geometries[0].SurfaceTexture;
            mesh.NormalTexture = geometries[0].NormalTexture;

            // A joint without animation repeats its node matrix at every key.
            foreach (RXBone bone in mesh.Bones)
            {
                // A bone is null here only when ReadAnimation found no channel for its node.
                if (bone.animationMatrices == null)
                {
                    // numOfAnims is whatever the last animated bone set, so every channel is
                    // expected to have the same number of keys.
                    bone.animationMatrices = new RXMatrix[collada.numOfAnims];
                    for (int k = 0; k < collada.numOfAnims; k++)
                    {
                        // finalMatrix still holds the node's local matrix here, so the unanimated
                        // bone keeps its rest pose at every key.
                        bone.animationMatrices[k] = bone.finalMatrix;
                    }
                }
            }
            mesh.NumberOfAnimations = collada.numOfAnims;
            // framerate comes from the key spacing ReadAnimation measured, in keys per second.
            mesh.Framerate = collada.framerate;
            return mesh;
        }

        /// <summary>
        /// One model per triangle set of the geometry, de-indexed: three vertices per triangle in
        /// the order of its p element. Positions go through bindShape and are then scaled; skin
        /// holds the influences of each COLLADA vertex, or is null.
        /// </summary>
        private static RXColladaMeshList ReadGeometry(XmlElement geometryNode, XmlNamespaceManager nsmgr,
            Dictionary<string, ColladaSource> sources, Dictionary<string, int> strides, RXMatrix bindShape, RXSkin skin, float scale)
        {
            RXColladaMeshList list = new RXColladaMeshList();
            list.id = geometryNode.GetAttribute("id");
            VerticesMapping mapping = new VerticesMapping();
            // Triangles reach positions through the VERTEX input, which names this vertices
            // element, and its POSITION input names the float source.
            XmlElement verticesNode = (XmlElement)geometryNode.SelectSingleNode("colladans:mesh/colladans:vertices", nsmgr);
            mapping.id = verticesNode.GetAttribute("id");
            mapping.positionSource = InputSource(verticesNode, "POSITION", nsmgr);

            // Only triangles elements are read; any other kind of primitive in the mesh adds
            // nothing.
            foreach (XmlElement trianglesNode in geometryNode.SelectNodes("colladans:mesh/colladans:triangles", nsmgr))
            {
                Triangles triangles = new Triangles();
                triangles.material = trianglesNode.GetAttribute("material");
                triangles.numPrimitives = int.Parse(trianglesNode.GetAttribute("count"));
                // p holds stride indices per corner, for numPrimitives × 3 corners.
                triangles.indices.AddRange(Ints(trianglesNode.SelectSingleNode("colladans:p", nsmgr)));
                // Triangles has no tangent input, so it is kept here.
                string tangents = null;
                int tangentOffset = 0;
                // Each vertex of p is a group of indices, one per input offset.
                int stride = 0;
                foreach (XmlElement input in trianglesNode.SelectNodes("colladans:input", nsmgr))
                {
                    string source = Url(input.GetAttribute("source"));
                    int offset = int.Parse(input.GetAttribute("offset"));
                    // Inputs at offsets 0, 1 and 2 give stride 3, so corner i has its indices at
                    // 3i, 3i+1 and 3i+2; inputs sharing an offset do not widen it.
                    stride = Math.Max(stride, offset + 1);
                    switch (input.GetAttribute("semantic"))
                    {
                        case "VERTEX":
                            triangles.vertices = source;
                            triangles.voffset = offset;
                            break;
                        case "NORMAL":
                            triangles.normals = source;
                            triangles.noffset = offset;
                            break;
                        case "TEXCOORD":
                            // The first set only.
                            if (triangles.texcoords == null)
                            {
                                triangles.texcoords = source;
                                triangles.toffset = offset;
                            }
                            break;
                        case "TEXTANGENT":
                            if (tangents == null)
                            {
                                tangents = source;
                                tangentOffset = offset;
                            }
                            break;
                    }
                }

                RXColladaMesh model = new RXColladaMesh();
                model.Name = list.id;
                model.Material = triangles.material;
                model.numPrimitives = triangles.numPrimitives;
                // Each triangle gets its own three vertices, so no vertex is shared between
                // triangles.
                model.numVertices = triangles.numPrimitives * 3;
                model.Vertices = new RXVector3[model.numVertices];
                model.Normals = new RXVector3[model.numVertices];
                model.TexCoords = new RXVector2[model.numVertices];
                // With no tangent input the array has length 0, and the loop never writes to it.
                model.Tangents = new RXVector4[tangents == null ? 0 : model.numVertices];
                model.Indices = new int[0];
                if (skin != null)
                {
                    model.skin = new RXSkin();
                    model.skin.vertexSkinJoints = new RXVector3[model.numVertices];
                    model.skin.vertexSkinWeights = new RXVector3[model.numVertices];
                }

                // sources is indexed with the normal and texcoord ids without a null check, so
                // every triangle set needs NORMAL and TEXCOORD inputs, or the lookup throws.
                float[] positions = sources[mapping.positionSource].floatArrays[0].floats;
                float[] normals = sources[triangles.normals].floatArrays[0].floats;
                float[] texcoords = sources[triangles.texcoords].floatArrays[0].floats;
                float[] tangentFloats = tangents == null ? null : sources[tangents].floatArrays[0].floats;
                for (int i = 0; i < model.numVertices; i++)
                {
                    // For i = 4 with stride 3, group is 12; if voffset is 0 and indices[12] is 7,
                    // then with position stride 3, p is 21 and the position is floats 21 to 23.
                    int group = i * stride;
                    // The COLLADA vertex index is kept separately, because skin influences are
                    // stored per COLLADA vertex, not per triangle corner.
                    int vertex = triangles.indices[group + triangles.voffset];
                    int p = vertex * strides[mapping.positionSource];
                    int n = triangles.indices[group + triangles.noffset] * strides[triangles.normals];
                    int t = triangles.indices[group + triangles.toffset] * strides[triangles.texcoords];
                    // The bind shape applies to the unscaled position, and scaling comes after it,
                    // which is why ReadSkin reads the bind shape at scale 1.
                    model.Vertices[i] = new RXVector3(positions[p], positions[p + 1], positions[p + 2]) * bindShape * scale;
                    model.Normals[i] = new RXVector3(normals[n], normals[n + 1], normals[n + 2]);
                    // COLLADA's v runs up from the bottom and Direct3D's runs down from the top,
                    // so v = 0.25 becomes 0.75.
                    model.TexCoords[i] = new RXVector2(texcoords[t], 1 - texcoords[t + 1]);
                    if (tangents != null)
                    {
                        int g = triangles.indices[group + tangentOffset] * strides[tangents];
                        model.Tangents[i] = new RXVector4(tangentFloats[g], tangentFloats[g + 1], tangentFloats[g + 2]);
                    }
                    if (skin != null)
                    {
                        // Every corner that uses COLLADA vertex 7 gets vertex 7's joints and
                        // weights.
                        model.skin.vertexSkinJoints[i] = skin.vertexSkinJoints[vertex];
                        model.skin.vertexSkinWeights[i] = skin.vertexSkinWeights[vertex];
                    }
                }
                list.models.Add(model);
            }
            return list;
        }

        /// <summary>
        /// Reads a controller's skin: its bind shape matrix, one bone per joint (added to
        /// collada.bones parents first, so joint indices become bone indices), and the first three
        /// influences of each vertex, zeros where it has fewer.
        /// </summary>
        private static RXSkin ReadSkin(XmlElement skinNode, XmlNode root, XmlNamespaceManager nsmgr,
            Dictionary<string, ColladaSource> sources, RXColladaObject collada, float scale, out RXMatrix bindShape)
        {
            // The bind shape is not scaled here, because ReadGeometry scales positions after
            // applying it.
            bindShape = ToMatrix(Floats(skinNode.SelectSingleNode("colladans:bind_shape_matrix", nsmgr)), 0, 1.0f);
            XmlNode jointsNode = skinNode.SelectSingleNode("colladans:joints", nsmgr);
            // The JOINT input names a source inside this skin whose Name_array lists joint names,
            // split on any whitespace.
            string[] joints = Words(skinNode.SelectSingleNode(
                "colladans:source[@id='" + InputSource(jointsNode, "JOINT", nsmgr) + "']/colladans:Name_array", nsmgr).InnerText);
            // INV_BIND_MATRIX holds 16 floats per joint, so joint j's matrix starts at float j ×
            // 16.
            float[] invBind = sources[InputSource(jointsNode, "INV_BIND_MATRIX", nsmgr)].floatArrays[0].floats;

            // A joint names its node by sid, else by id.
            XmlNode[] jointNodes = new XmlNode[joints.Length];
            for (int j = 0; j < joints.Length; j++)
            {
                // The ?? falls back to an id match only when no node has that sid; a joint that
                // matches neither leaves null and never gets a bone.
                jointNodes[j] = root.SelectSingleNode("//colladans:node[@sid='" + joints[j] + "']", nsmgr)
                    ?? root.SelectSingleNode("//colladans:node[@id='" + joints[j] + "']", nsmgr);
            }

            // Nodes in document order come parents before children.
            int[] boneIndex = new int[joints.Length];
            Dictionary<XmlNode, RXBone> boneOfNode = new Dictionary<XmlNode, RXBone>();
            // Bones are added in document order, not joint order, so boneIndex is needed to turn a
            // joint number into a bone index.
            foreach (XmlElement node in root.SelectNodes("//colladans:node", nsmgr))
            {
                // IndexOf compares node references; a node that is not a joint is skipped, and so
                // is any node for a joint that found none.
                int j = Array.IndexOf(jointNodes, node);
                if (j < 0)
                {
                    continue;
                }
                RXBone bone = new RXBone();
                // The parent is the nearest enclosing node that is a joint.
                XmlNode parentNode = node.ParentNode;
                // Parents come first in document order, so a joint ancestor already has its bone
                // by now; climbing to the document without finding one makes this a root bone.
                while (parentNode != null && !boneOfNode.ContainsKey(parentNode))
                {
                    parentNode = parentNode.ParentNode;
                }
                bone.parent = parentNode == null ? null : boneOfNode[parentNode];
                // The inverse bind translation is scaled the same way as positions, so it matches
                // the scaled mesh.
                bone.invBoneSkinMatrix = ToMatrix(invBind, j * 16, scale);
                // This is the node's local matrix, and the mesh's current-frame matrix replaces it
                // later.
                bone.finalMatrix = NodeMatrix(node, scale);
                bone.animationMatrices = ReadAnimation(node, root, nsmgr, sources, collada, scale);
                // If collada.bones already holds 5 bones from another skin and this node belongs
                // to joint 2, then boneIndex[2] becomes 5.
                boneIndex[j] = collada.bones.Count;
                collada.bones.Add(bone);
                boneOfNode.Add(node, bone);
            }

            XmlNode weightsNode = skinNode.SelectSingleNode("colladans:vertex_weights", nsmgr);
            float[] weights = sources[InputSource(weightsNode, "WEIGHT", nsmgr)].floatArrays[0].floats;
            int jointOffset = int.Parse(weightsNode.SelectSingleNode("colladans:input[@semantic='JOINT']/@offset", nsmgr).Value);
            int weightOffset = int.Parse(weightsNode.SelectSingleNode("colladans:input[@semantic='WEIGHT']/@offset", nsmgr).Value);
            // With JOINT at offset 0 and WEIGHT at offset 1, each influence takes 2 entries of v.
            int stride = Math.Max(jointOffset, weightOffset) + 1;
            int[] vcount = Ints(weightsNode.SelectSingleNode("colladans:vcount", nsmgr));
            int[] v = Ints(weightsNode.SelectSingleNode("colladans:v", nsmgr));

            RXSkin skin = new RXSkin();
            skin.vertexSkinJoints = new RXVector3[vcount.Length];
            skin.vertexSkinWeights = new RXVector3[vcount.Length];
            int next = 0;
            // vcount gives each COLLADA vertex's number of influences, in vertex order, and next
            // marks where its pairs begin in v.
            for (int i = 0; i < vcount.Length; i++)
            {
                float[] joint = new float[3];
                float[] weight = new float[3];
                // With vcount[i] = 4 and stride 2, only the first three pairs are read but next
                // advances 8; with vcount[i] = 1, slots 1 and 2 stay joint 0, weight 0.
                for (int k = 0; k < Math.Min(3, vcount[i]); k++)
                {
                    // The joint number becomes the bone index and is stored as a float component
                    // of the RXVector3.
                    joint[k] = boneIndex[v[next + k * stride + jointOffset]];
                    weight[k] = weights[v[next + k * stride + weightOffset]];
                }
                next += vcount[i] * stride;
                skin.vertexSkinJoints[i] = new RXVector3(joint[0], joint[1], joint[2]);
                skin.vertexSkinWeights[i] = new RXVector3(weight[0], weight[1], weight[2]);
            }
            return skin;
        }

        /// <summary>
        /// The local matrix of each key of the animation whose channel targets the node's
        /// transform (a float4x4 per key), or null where no channel does. Sets the number of keys
        /// and the framerate.
        /// </summary>
        private static RXMatrix[] ReadAnimation(XmlElement node, XmlNode root, XmlNamespaceManager nsmgr,
            Dictionary<string, ColladaSource> sources, RXColladaObject collada, float scale)
        {
            // A channel target looks like "nodeid/transform", so the prefix id + "/" finds the
            // first channel that animates this node.
            XmlElement channel = (XmlElement)root.SelectSingleNode(
                "//colladans:channel[starts-with(@target, '" + node.GetAttribute("id") + "/')]", nsmgr);
            if (channel == null)
            {
                return null;
            }
            // The channel's source is "#samplerid"; that sampler's INPUT holds key times and its
            // OUTPUT holds the keyed matrices.
            XmlNode sampler = root.SelectSingleNode("//colladans:sampler[@id='" + Url(channel.GetAttribute("source")) + "']", nsmgr);
            float[] times = sources[InputSource(sampler, "INPUT", nsmgr)].floatArrays[0].floats;
            float[] keys = sources[InputSource(sampler, "OUTPUT", nsmgr)].floatArrays[0].floats;
            // Each animated bone overwrites both values, so the last one read sets them for the
            // whole mesh.
            collada.numOfAnims = times.Length;
            // The rate comes from the first two key times: 0 and 0.04 give 25 keys a second, and a
            // single key makes times[1] throw.
            collada.framerate = 1 / (times[1] - times[0]);
            RXMatrix[] matrices = new RXMatrix[times.Length];
            for (int k = 0; k < matrices.Length; k++)
            {
                // Key k's matrix is floats k × 16 to k × 16 + 15, scaled like the node matrices.
                matrices[k] = ToMatrix(keys, k * 16, scale);
            }
            return matrices;
        }

        /// <summary>
        /// A node's matrix, translate, rotate and scale elements composed as COLLADA defines them,
        /// the first element outermost, with the translation multiplied by scale; the identity
        /// where the node has none.
        /// </summary>
        private static RXMatrix NodeMatrix(XmlNode node, float scale)
        {
            RXMatrix m = new RXMatrix();
            // Each element is multiplied on the left of what came before: translate then rotate
            // gives R × T, so a row vector is rotated first and then moved.
            foreach (XmlNode child in node.ChildNodes)
            {
                switch (child.LocalName)
                {
                    case "matrix":
                        // Matrix and translate elements are read at scale 1, since the translation
                        // is scaled once after composition.
                        m = ToMatrix(Floats(child), 0, 1.0f) * m;
                        break;
                    case "translate":
                        float[] t = Floats(child);
                        m = RXMatrix.TranslationMatrix(new RXVector3(t[0], t[1], t[2])) * m;
                        break;
                    case "rotate":
                        float[] r = Floats(child);
                        // A rotate element lists its axis x, y, z and then the angle in degrees.
                        m = Rotation(r[0], r[1], r[2], r[3]) * m;
                        break;
                    case "scale":
                        float[] s = Floats(child);
                        // Scale elements keep their values, and only translations grow with the
                        // load scale.
                        m = RXMatrix.Scale(new RXVector3(s[0], s[1], s[2])) * m;
                        break;
                }
            }
            // Scaling the composed translation row gives the same result as scaling each translate
            // element, since the linear parts stay unchanged.
            m.M41 *= scale;
            m.M42 *= scale;
            m.M43 *= scale;
            return m;
        }

        /// <summary>
        /// Sixteen floats from start, as COLLADA writes a matrix (row by row, for column vectors),
        /// transposed into RXMatrix's row-vector layout, with the translation multiplied by scale.
        /// </summary>
        private static RXMatrix ToMatrix(float[] f, int start, float scale)
        {
            RXMatrix m = new RXMatrix();
            // COLLADA keeps a matrix's translation in floats start + 3, start + 7 and start + 11.
            m.M11 = f[start]; m.M12 = f[start + 1]; m.M13 = f[start + 2]; m.M14 = f[start + 3];
            m.M21 = f[start + 4]; m.M22 = f[start + 5]; m.M23 = f[start + 6]; m.M24 = f[start + 7];
            m.M31 = f[start + 8]; m.M32 = f[start + 9]; m.M33 = f[start + 10]; m.M34 = f[start + 11];
            m.M41 = f[start + 12]; m.M42 = f[start + 13]; m.M43 = f[start + 14]; m.M44 = f[start + 15];
            RXMatrix.TransposeMatrix(m);
            // In the row-vector layout, M41 to M43 are the translation, so only the translation
            // grows with scale.
            m.M41 *= scale;
            m.M42 *= scale;
            m.M43 *= scale;
            return m;
        }

        /// <summary>
        /// Rotation by degrees about the axis (x, y, z), counter-clockwise looking down the axis,
        /// in RXMatrix's row-vector layout.
        /// </summary>
        private static RXMatrix Rotation(float x, float y, float z, float degrees)
        {
            // The angle goes through RXMath.GradToRad before Cos and Sin, and the formula expects
            // (x, y, z) to have unit length.
            float a = RXMath.GradToRad(degrees);
            float c = (float)Math.Cos(a);
            float s = (float)Math.Sin(a);
            float t = 1 - c;
            RXMatrix m = new RXMatrix();
            // For axis (0, 0, 1) at 90 degrees, c = 0 and s = 1, so M12 = 1 and M21 = -1, and the
            // row vector (1, 0, 0) becomes (0, 1, 0).
            m.M11 = t * x * x + c; m.M12 = t * x * y + s * z; m.M13 = t * x * z - s * y;
            m.M21 = t * x * y - s * z; m.M22 = t * y * y + c; m.M23 = t * y * z + s * x;
            m.M31 = t * x * z + s * y; m.M32 = t * y * z - s * x; m.M33 = t * z * z + c;
            return m;
        }

        /// <summary>
        /// The diffuse or specular property of an effect's common technique, or null.
        /// </summary>
        private static ColladaEffectProp ReadProp(XmlNode effectNode, string name, XmlNamespaceManager nsmgr)
        {
            // The * step matches whichever shading element the technique uses, such as phong,
            // blinn or lambert.
            XmlNode node = effectNode.SelectSingleNode("colladans:profile_COMMON/colladans:technique/*/colladans:" + name, nsmgr);
            return node == null ? null : new ColladaEffectProp(node, nsmgr);
        }

        /// <summary>
        /// The init_from of the image behind a texture of the effect, followed through its
        /// sampler2D and surface.
        /// </summary>
        private static string TextureFile(RXColladaObject collada, ColladaEffect effect, string texture)
        {
            // The loop follows links while the name is still a newparam sid, so a texture that
            // names an image directly skips it.
            while (effect.sampler.ContainsKey(texture))
            {
                texture = effect.sampler[texture];
            }
            // An id with no image gives null from the Hashtable, and reading filename then throws.
            return ((ColladaImage)collada.colladaImages[texture]).filename;
        }

        /// <summary>
        /// The id of the source read by the parent's input of the given semantic.
        /// </summary>
        private static string InputSource(XmlNode parent, string semantic, XmlNamespaceManager nsmgr)
        {
            // Only the first input with that semantic is read, and an absent input makes .Value
            // throw.
            return Url(parent.SelectSingleNode("colladans:input[@semantic='" + semantic + "']/@source", nsmgr).Value);
        }

        /// <summary>
        /// A local URL "#id" gives "id".
        /// </summary>
        private static string Url(string url)
        {
            // The first character is dropped, so "#geom1" gives "geom1", and an empty string
            // throws.
            return url.Substring(1);
        }

        /// <summary>
        /// RXStringHelper splits on single spaces only, while COLLADA lists may also break lines.
        /// </summary>
        private static string[] Words(string text)
        {
            // A null separator array splits on any whitespace, and dropping empty entries turns "1
            // 2\n3" into three words.
            return text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        }

        private static float[] Floats(XmlNode node)
        {
            // The words are rejoined with single spaces, so "1.0\n  2.5" reaches the parser as
            // "1.0 2.5".
            return RXStringHelper.ConvertStringToFloatArray(string.Join(" ", Words(node.InnerText)));
        }

        private static int[] Ints(XmlNode node)
        {
            // Index lists such as p, vcount and v go through the same normalising as floats.
            return RXStringHelper.ConvertStringToIntArray(string.Join(" ", Words(node.InnerText)));
        }
    }
}
