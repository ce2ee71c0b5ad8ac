/*
 * Loads a scene from an XML map file, places its lights and meshes in a quad tree, and schedules
 * timed work (camera paths, camera properties, light and object paths, fire activation, text fades
 * and music changes) on the engine's static action queue. OnEnter initialises the player and then
 * calls Load. Load must finish before Update or Render runs, because it creates the render
 * targets, full-screen quad, effects and music player that both use. Each frame, Update advances
 * the player, every light and object in the tree, the fires, the text and the music. Render draws
 * shadow maps, a depth pass, a colour pass into an offscreen texture and a two-pass depth-of-field
 * filter that ends on the device's original target, then fires and blended text on top. RXCore is
 * the shared state: Load fills its effect and mesh caches and action queue, and Render looks
 * effects up by file name.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using RXEngine;
using Microsoft.DirectX.Direct3D;
using System.Drawing;
using System.Globalization;

namespace Starhunt.GameObjects {
    /// <summary>
    /// One scene: the player's camera, the spatial tree of lights and meshes, fires and text
    /// overlays, plus the offscreen textures used to composite them.
    /// </summary>
    public class Level {
        private Player mPlayer;
        /// <summary>
        /// Holds every light and mesh object added by Load; Update walks its Lights and Objects,
        /// and Render asks it for the elements to draw.
        /// </summary>
        private RXQuadTree mQuadTree;
        /// <summary>
        /// All three are created in Load at back-buffer size. mRenderTarget receives the lit scene,
        /// mDepthTarget the depth pass in a two-channel 32-bit float format, and
        /// mSecondRenderTarget the output of the first depth-of-field pass.
        /// </summary>
        private Texture mRenderTarget, mDepthTarget, mSecondRenderTarget;
        private RXFSQuad mFSQuad;
        private RXMp3 mMp3player;
        private Microsoft.DirectX.Direct3D.Font mFont;
        /// <summary>
        /// Shadow-casting lights are kept here as well as in the quad tree, so Render can draw
        /// their shadow maps before the scene passes.
        /// </summary>
        private List<RXShadowmapLight> mShadowmapLights = new List<RXShadowmapLight>();
        /// <summary>
        /// Fires are not added to the quad tree, so they are updated and drawn only through this
        /// list.
        /// </summary>
        private List<Fire> mFires = new List<Fire>();
        private List<RXFont> mFonts = new List<RXFont>();
        public Level() {
            mPlayer = new Player();
            // The tree is built here with fixed arguments, but it stays empty until Load adds
            // lights and objects.
            mQuadTree = new RXQuadTree(5, 1500, RXAxis.YAxis, 300);

        }
        /// <summary>
        /// Runs once per frame, and only after Load, because mMp3player is created there and would
        /// be null before.
        /// </summary>
        public void Update() {
            mPlayer.Update();
            // Lights are copied into a separate list before updating, so an update that changes
            // the tree's collection cannot disturb the enumeration. Objects get the same treatment
            // below.
            List<RXLight> TempLights = new List<RXLight>();
            foreach (RXLight l in mQuadTree.Lights) {
                TempLights.Add(l);
            }
            foreach (RXLight l in TempLights) {
                l.Update();
            }
            List<RXRenderableElement> objects = new List<RXRenderableElement>();
            foreach (RXRenderableElement o in mQuadTree.Objects) {
                objects.Add(o);
            }
            // The foreach casts each element to RXEntity, so an element in the tree that is not an
            // RXEntity throws InvalidCastException here.
            foreach (RXEntity o in objects) {
                o.Update();
            }
            foreach (Fire f in mFires) {
                // Maps player brightness from the range -1..1 onto 0..1. For example, brightness 0
                // gives a fade of 0.5, and brightness 1 gives 1.
                f.Fade = (mPlayer.Brightness + 1) / 2;
                f.Update();
            }
            foreach (RXFont f in mFonts) {
                f.Update();
            }
            mMp3player.Update();
        }
        public void Render() {
            // Keeps the device's current target (normally the back buffer) so the second
            // depth-of-field pass can draw the final image back into it.
            Surface FirstSurface = RXCore.RXDevice.GetRenderTarget(0);
            // Shadow maps are drawn from each light over the whole tree before the camera is set,
            // so they are ready when the colour pass samples them.
            foreach (RXShadowmapLight l in mShadowmapLights) {
                l.RenderShadowmap(mQuadTree);
            }
            mPlayer.SetCam();
            mPlayer.Render();
            List<RXRenderableElement> RenderObjects = mQuadTree.GetRenderObjects();
            // The surface wrapper is disposed right after binding. The device holds its own
            // reference to the surface while it stays bound, so binding still works.
            Surface DepthSurface = mDepthTarget.GetSurfaceLevel(0);
            RXCore.RXDevice.SetRenderTarget(0, DepthSurface);
            DepthSurface.Dispose();
            // Clears both colour and z-buffer here. The colour pass below clears only colour, so
            // it keeps this depth and tests its geometry against it.
            RXCore.RXDevice.Clear(ClearFlags.Target | ClearFlags.ZBuffer, Color.Black, 1.0f, 0);
            // Packs the player's focus and aperture, plus a constant 1, for the depth shader.
            RXVector4 DOFParams = new RXVector4(mPlayer.Focus, mPlayer.Aperture, 1.0f);
            // One dictionary is reused for every geometry and cleared after each draw, because
            // adding "DOFParams" twice would make Dictionary.Add throw.
            Dictionary<string, object> paramList = new Dictionary<string, object>();
            foreach (RXRenderableElement e in RenderObjects) {
                foreach (string key in e.Mesh.Geometries.Keys) {
                    // Each geometry's local offset is applied before the element's world matrix,
                    // in DirectX row-vector order, so sub-meshes keep their place within the
                    // model.
                    RXCore.World = e.Mesh.Geometries[key].Offset * e.World;
                    RXCore.EffectCache["depth.fx"].SetGlobalParam();
                    paramList.Add("DOFParams", DOFParams);
                    RXCore.EffectCache["depth.fx"].SetEffect(paramList);
                    // Begin returns the effect's pass count, and each pass redraws the same
                    // geometry key.
                    int passes = RXCore.EffectCache["depth.fx"].Begin(0);
                    for (int i = 0; i < passes; i++) {
                        RXCore.EffectCache["depth.fx"].BeginPass(i);
                        e.Mesh.Render(key);
                        RXCore.EffectCache["depth.fx"].EndPass();
                    }
                    RXCore.EffectCache["depth.fx"].End();
                    paramList.Clear();
                }
            }
            // Switches to the offscreen colour texture. Each element then draws itself with the
            // effects its mesh names, which Load cached under those names.
            Surface MainSurface = mRenderTarget.GetSurfaceLevel(0);
            RXCore.RXDevice.SetRenderTarget(0, MainSurface);
            MainSurface.Dispose();
            RXCore.RXDevice.Clear(ClearFlags.Target, Color.Black, 1.0f, 0);
            foreach (RXRenderableElement e in RenderObjects) {
                e.Render();
            }
            RenderObjects.Clear();
            // Depth writes are turned off for the full-screen quads, so the post-process passes
            // leave the scene's z-buffer untouched.
            RXCore.RXDevice.RenderState.ZBufferWriteEnable = false;
            RXCore.EffectCache["DOF.fx"].SetParam("Brightness", mPlayer.Brightness);
            int dofPasses = RXCore.EffectCache["DOF.fx"].Begin(0);
            for (int i = 0; i < dofPasses; i++) {
                // Pass 0 reads the scene colour and depth and writes into the second texture. Pass
                // 1 reads that result and writes it to the saved original target. A pass index
                // above 1 matches no case, and if the effect has only one pass, the second texture
                // stays bound as the render target.
                switch (i) {
                    case 0:
                        Surface SecondSurface = mSecondRenderTarget.GetSurfaceLevel(0);
                        RXCore.RXDevice.SetRenderTarget(0, SecondSurface);
                        SecondSurface.Dispose();
                        RXCore.RXDevice.Clear(ClearFlags.Target, Color.Black, 1.0f, 0);
                        RXCore.EffectCache["DOF.fx"].SetParam("ImageMap", mRenderTarget);
                        RXCore.EffectCache["DOF.fx"].SetParam("DepthMap", mDepthTarget);
                        RXCore.EffectCache["DOF.fx"].SetGlobalParam();
                        RXCore.EffectCache["DOF.fx"].BeginPass(i);
                        mFSQuad.Render();
                        RXCore.EffectCache["DOF.fx"].EndPass();
                        break;
                    case 1:
                        RXCore.RXDevice.SetRenderTarget(0, FirstSurface);
                        // Releases the wrapper obtained at the start of Render once it is bound
                        // again; it is disposed only when pass 1 runs.
                        FirstSurface.Dispose();
                        RXCore.EffectCache["DOF.fx"].SetParam("ImageMap", mSecondRenderTarget);
                        RXCore.EffectCache["DOF.fx"].SetParam("DepthMap", mDepthTarget);
                        RXCore.EffectCache["DOF.fx"].SetGlobalParam();
                        RXCore.EffectCache["DOF.fx"].BeginPass(i);
                        mFSQuad.Render();
                        RXCore.EffectCache["DOF.fx"].EndPass();
                        break;
                }
            }
            RXCore.EffectCache["DOF.fx"].End();
            RXCore.RXDevice.RenderState.ZBufferWriteEnable = true;
            // Fires are drawn after the depth-of-field filter, so they are not blurred. Each one
            // receives the depth texture.
            foreach (Fire f in mFires) {
                f.Render(mDepthTarget);
            }
            // Standard alpha blending: result = source × alpha + destination × (1 − alpha). For
            // example, white text at alpha 0.25 over black comes out at 25% grey.
            RXCore.RXDevice.RenderState.AlphaBlendEnable = true;
            RXCore.RXDevice.RenderState.SourceBlend = Blend.SourceAlpha;
            RXCore.RXDevice.RenderState.DestinationBlend = Blend.InvSourceAlpha;
            RXCore.RXDevice.RenderState.ZBufferWriteEnable = false;
            foreach (RXFont f in mFonts) {
                f.Render();
            }
            RXCore.RXDevice.RenderState.AlphaBlendEnable = false;
            RXCore.RXDevice.RenderState.ZBufferWriteEnable = true;
            // Pressing P writes the offscreen scene texture to save.jpg in the working directory,
            // overwriting it each time. That texture holds the image before depth of field, fires
            // and text are added.
            if (RXCore.Input.KeyGotPressed(Microsoft.DirectX.DirectInput.Key.P)) {
                Surface scene = mRenderTarget.GetSurfaceLevel(0);
                SurfaceLoader.Save("save.jpg", ImageFileFormat.Jpg, scene);
                scene.Dispose();
            }
        }
        /// <summary>
        /// The player is initialised before the map is read, because Load schedules camera actions
        /// bound to it. The map path is fixed.
        /// </summary>
        public void OnEnter() {
            mPlayer.Init();
            Load("maps/demo.map");
        }
        /// <summary>
        /// A non-string argument returns without doing anything, while a null argument throws at
        /// GetType.
        /// </summary>
        public void Load(object Param) {
            if (Param.GetType() != typeof(string)) {
                return;
            }
            string file = (string)Param;
            // Collects each distinct effect file name used by loaded meshes, so each is loaded
            // into the effect cache only once after all objects are read.
            List<string> RequiredShader = new List<string>();
            XmlDocument document = new XmlDocument();
            // With no resolver, the XML loader does not fetch external DTDs or entities referenced
            // by the map.
            document.XmlResolver = null;
            document.Load(file);
            XmlNode rNode = document.DocumentElement;
            // The map must contain Camera, Lights and Objects elements; if one is missing, the
            // following SelectNodes call runs on null and throws.
            XmlNode camera = rNode.SelectSingleNode("Camera");
            // Each CamPath yields four splines (position, target, up vector and field of view).
            // All four use the path's own "t" attribute, and each PathPoint supplies one value
            // plus the Time at which it applies.
            XmlNodeList paths = camera.SelectNodes("CamPath");
            foreach (XmlNode node in paths) {
                XmlNode camPos = node.SelectSingleNode("CamPosPath");
                XmlNodeList pointlist = camPos.SelectNodes("PathPoint");
                List<RXVector3> positions = new List<RXVector3>();
                List<float> timesToGo = new List<float>();
                foreach (XmlNode n in pointlist) {
                    positions.Add(RXXML.Read3DPosition(n));
                    timesToGo.Add(RXXML.ReadFloat(n, "Time"));
                }
                // positions and timesToGo are parallel lists: entry i of each comes from the same
                // PathPoint, so their lengths always match.
                RXSpline3 posSpline = new RXSpline3(positions, timesToGo, RXXML.ReadFloat(node, "t"));
                XmlNode camTarget = node.SelectSingleNode("CamTargetPath");
                pointlist = camTarget.SelectNodes("PathPoint");
                positions = new List<RXVector3>();
                timesToGo = new List<float>();
                foreach (XmlNode n in pointlist) {
                    positions.Add(RXXML.Read3DPosition(n));
                    timesToGo.Add(RXXML.ReadFloat(n, "Time"));
                }
                RXSpline3 targetSpline = new RXSpline3(positions, timesToGo, RXXML.ReadFloat(node, "t"));
                XmlNode camUp = node.SelectSingleNode("CamUpPath");
                pointlist = camUp.SelectNodes("PathPoint");
                positions = new List<RXVector3>();
                timesToGo = new List<float>();
                foreach (XmlNode n in pointlist) {
                    positions.Add(RXXML.Read3DPosition(n));
                    timesToGo.Add(RXXML.ReadFloat(n, "Time"));
                }
                RXSpline3 upSpline = new RXSpline3(positions, timesToGo, RXXML.ReadFloat(node, "t"));
                XmlNode camFOV = node.SelectSingleNode("FOV");
                pointlist = camFOV.SelectNodes("PathPoint");
                List<float> fov = new List<float>();
                timesToGo = new List<float>();
                foreach (XmlNode n in pointlist) {
                    fov.Add(RXXML.ReadFloat(n, "FOV"));
                    timesToGo.Add(RXXML.ReadFloat(n, "Time"));
                }
                RXSpline1 FOVspline = new RXSpline1(fov, timesToGo, RXXML.ReadFloat(node, "t"));
                CameraPath path = new CameraPath(RXXML.ReadFloat(node, "StartTime"), RXXML.ReadFloat(node, "EndTime"), posSpline, targetSpline, upSpline, FOVspline);
                // The path is not applied now; the queue calls mPlayer.SetCamPath with it when its
                // StartTime is reached.
                RXAction action = new RXAction(new RXAction.RXActionDelegate(mPlayer.SetCamPath), path, path.StartTime);
                RXCore.ActionQueue.Add(action);
            }
            // Each CamProbs element yields a two-component focus spline and a brightness spline,
            // wrapped with its start and end times and scheduled at StartTime through
            // mPlayer.SetCamPath.
            XmlNodeList probs = camera.SelectNodes("CamProbs");
            foreach (XmlNode node in probs) {
                XmlNode focus = node.SelectSingleNode("Focus");
                XmlNodeList pointlist = focus.SelectNodes("PathPoint");
                List<RXVector2> foci = new List<RXVector2>();
                List<float> timesToGo = new List<float>();
                foreach (XmlNode n in pointlist) {
                    foci.Add(RXXML.ReadFocus(n));
                    timesToGo.Add(RXXML.ReadFloat(n, "Time"));
                }
                RXSpline2 focSpline = new RXSpline2(foci, timesToGo, RXXML.ReadFloat(node, "t"));
                XmlNode brightness = node.SelectSingleNode("Brightness");
                pointlist = brightness.SelectNodes("PathPoint");
                List<float> bright = new List<float>();
                timesToGo = new List<float>();
                foreach (XmlNode n in pointlist) {
                    bright.Add(RXXML.ReadBrightness(n));
                    timesToGo.Add(RXXML.ReadFloat(n, "Time"));
                }
                RXSpline1 brightSpline = new RXSpline1(bright, timesToGo, RXXML.ReadFloat(node, "t"));
                CameraProperties camProps = new CameraProperties(RXXML.ReadFloat(node, "StartTime"), RXXML.ReadFloat(node, "EndTime"), focSpline, brightSpline);
                RXAction action = new RXAction(new RXAction.RXActionDelegate(mPlayer.SetCamPath), camProps, camProps.StartTime);
                RXCore.ActionQueue.Add(action);
            }
            XmlNode lights = rNode.SelectSingleNode("Lights");
            XmlNodeList lightsList = lights.SelectNodes("Light");
            foreach (XmlNode node in lightsList) {
                RXVector3 lightPos = RXXML.Read3DPosition(node);
                Color lightColor = RXXML.ReadColor(node);
                float Radius = RXXML.ReadFloat(node, "Radius");
                float Ambient = RXXML.ReadFloat(node, "Ambient");
                float Diffuse = RXXML.ReadFloat(node, "Diffuse");
                bool Shadow = RXXML.ReadBool(node, "Shadow");
                RXLight lit;
                // Shadow-casting lights are built as RXShadowmapLight with a fixed extra argument
                // of 1024 and recorded for the shadow-map pass. Both kinds are then added to the
                // quad tree.
                if (Shadow) {
                    lit = new RXShadowmapLight("Point", lightPos, Radius, lightColor, Diffuse, Ambient, 1024);
                    mShadowmapLights.Add((RXShadowmapLight)lit);
                } else {
                    lit = new RXLight("Point", lightPos, Radius, lightColor, Diffuse, Ambient);
                }
                mQuadTree.AddLight(lit);
                // Each LightPath child becomes a position spline, scheduled at its StartTime on
                // this particular light through a delegate bound to lit.
                if (node.HasChildNodes) {
                    XmlNodeList litPaths = node.SelectNodes("LightPath");
                    foreach (XmlNode litPath in litPaths) {
                        XmlNodeList pointlist = litPath.SelectNodes("PathPoint");
                        List<RXVector3> positions = new List<RXVector3>();
                        List<float> timesToGo = new List<float>();
                        foreach (XmlNode n in pointlist) {
                            positions.Add(RXXML.Read3DPosition(n));
                            timesToGo.Add(RXXML.ReadFloat(n, "Time"));
                        }
                        RXSpline3 posSpline = new RXSpline3(positions, timesToGo, RXXML.ReadFloat(litPath, "t"));
                        RXLightPath path = new RXLightPath(RXXML.ReadFloat(litPath, "StartTime"), RXXML.ReadFloat(litPath, "EndTime"), posSpline);
                        RXAction action = new RXAction(new RXAction.RXActionDelegate(lit.SetPath), path, path.StartTime);
                        RXCore.ActionQueue.Add(action);
                    }
                }
            }
            XmlNode objects = rNode.SelectSingleNode("Objects");
            XmlNodeList objList = objects.SelectNodes("Object");
            foreach (XmlNode node in objList) {
                // These defaults are used whenever an object has no Pose or ObjectParam child;
                // scale 1 leaves the mesh at its authored size.
                RXVector3 objectpos = new RXVector3();
                RXMatrix objectrot = new RXMatrix();
                string objectfile = "";
                float scale = 1.0f;
                // A missing Type attribute makes the indexer return null and this line throw. Any
                // Type other than the two handled here is skipped without notice.
                switch (node.Attributes["Type"].Value) {
                    case "Collada":
                        DemoEntity o = new DemoEntity();
                        foreach (XmlNode n in node.ChildNodes) {
                            XmlAttributeCollection attrCol = n.Attributes;
                            switch (n.Name) {
                                case "Pose":
                                    objectpos = RXXML.Read3DPosition(n);
                                    // The rotation is read as yaw, pitch and roll and turned into
                                    // an orientation matrix.
                                    objectrot = RXMatrix.FromYPR(RXXML.ReadRotation(n));
                                    break;
                                case "ObjectParam":
                                    // Mesh files are looked up under meshes/, and the scale is
                                    // passed to the Collada loader so it is applied when the mesh
                                    // is loaded.
                                    objectfile = "meshes/" + attrCol["File"].Value;
                                    scale = RXXML.ReadFloat(n, "Scale");
                                    break;
                                case "ObjectPath":
                                    XmlNode posPath = n.SelectSingleNode("PosPath");
                                    XmlNodeList pointlist = posPath.SelectNodes("PathPoint");
                                    List<RXVector3> positions = new List<RXVector3>();
                                    List<float> timesToGo = new List<float>();
                                    foreach (XmlNode nn in pointlist) {
                                        positions.Add(RXXML.Read3DPosition(nn));
                                        timesToGo.Add(RXXML.ReadFloat(nn, "Time"));
                                    }
                                    RXSpline3 posSpline = new RXSpline3(positions, timesToGo, RXXML.ReadFloat(n, "t"));
                                    XmlNode oriPath = n.SelectSingleNode("OrientationPath");
                                    pointlist = oriPath.SelectNodes("PathPoint");
                                    positions = new List<RXVector3>();
                                    timesToGo = new List<float>();
                                    foreach (XmlNode nn in pointlist) {
                                        // The positions list is reused for the orientation spline,
                                        // but it now holds the rotation vectors read from each
                                        // point.
                                        positions.Add(RXXML.ReadRotation(nn));
                                        timesToGo.Add(RXXML.ReadFloat(nn, "Time"));
                                    }
                                    RXSpline3 oriSpline = new RXSpline3(positions, timesToGo, RXXML.ReadFloat(n, "t"));
                                    ObjectPath path = new ObjectPath(RXXML.ReadFloat(n, "StartTime"), RXXML.ReadFloat(n, "EndTime"), posSpline, oriSpline);
                                    RXAction action = new RXAction(new RXAction.RXActionDelegate(o.SetPath), path, path.StartTime);
                                    RXCore.ActionQueue.Add(action);
                                    break;
                            }
                        }
                        o.Position = objectpos;
                        o.Orientation = objectrot;
                        // Every Collada object loads its file again and stores the result under
                        // the file name, replacing any earlier cache entry for the same file.
                        RXCore.MeshCache[objectfile] = RXColladaLoader.Load(objectfile, RXCore.RXDevice, scale);
                        o.Mesh = RXCore.MeshCache[objectfile];
                        // Records each effect named by the mesh's geometries, skipping names
                        // already listed.
                        foreach (RXGeometry geom in o.Mesh.Geometries.Values) {
                            if (!RequiredShader.Contains(geom.Effect)) {
                                RequiredShader.Add(geom.Effect);
                            }
                        }
                        o.Update();
                        mQuadTree.AddObject(o);
                        o.Position = objectpos;
                        o.Update();
                        break;
                    // Fires keep only the Pose position; the rotation read there is stored in
                    // objectrot, which the fire never receives.
                    case "Fire":
                        Fire f = new Fire();
                        foreach (XmlNode n in node.ChildNodes) {
                            switch (n.Name) {
                                case "Pose":
                                    f.Position = RXXML.Read3DPosition(n);
                                    objectrot = RXMatrix.FromYPR(RXXML.ReadRotation(n));
                                    break;
                                case "ObjectParam":
                                    // The Activate attribute sets the time at which the queue
                                    // calls f.Activate.
                                    float time = RXXML.ReadFloat(n, "Activate");
                                    RXAction firetimer = new RXAction(f.Activate, time);
                                    RXCore.ActionQueue.Add(firetimer);
                                    break;
                                case "ObjectPath":
                                    XmlNode posPath = n.SelectSingleNode("PosPath");
                                    XmlNodeList pointlist = posPath.SelectNodes("PathPoint");
                                    List<RXVector3> positions = new List<RXVector3>();
                                    List<float> timesToGo = new List<float>();
                                    foreach (XmlNode nn in pointlist) {
                                        positions.Add(RXXML.Read3DPosition(nn));
                                        timesToGo.Add(RXXML.ReadFloat(nn, "Time"));
                                    }
                                    RXSpline3 posSpline = new RXSpline3(positions, timesToGo, RXXML.ReadFloat(n, "t"));
                                    XmlNode oriPath = n.SelectSingleNode("OrientationPath");
                                    pointlist = oriPath.SelectNodes("PathPoint");
                                    positions = new List<RXVector3>();
                                    timesToGo = new List<float>();
                                    foreach (XmlNode nn in pointlist) {
                                        positions.Add(RXXML.ReadRotation(nn));
                                        timesToGo.Add(RXXML.ReadFloat(nn, "Time"));
                                    }
                                    RXSpline3 oriSpline = new RXSpline3(positions, timesToGo, RXXML.ReadFloat(n, "t"));
                                    ObjectPath path = new ObjectPath(RXXML.ReadFloat(n, "StartTime"), RXXML.ReadFloat(n, "EndTime"), posSpline, oriSpline);
                                    RXAction action = new RXAction(new RXAction.RXActionDelegate(f.SetPath), path, path.StartTime);
                                    RXCore.ActionQueue.Add(action);
                                    break;
                            }
                        }
                        mFires.Add(f);
                        break;


                }
            }
            // Effects named by meshes are loaded from the shader folder and cached under their
            // bare names, the same names the geometries refer to.
            foreach (string shader in RequiredShader) {
                RXEffect shaderEffect = new RXEffect();
                shaderEffect.Load("shader/" + shader);
                RXCore.EffectCache.Add(shader, shaderEffect);
            }
            // These effects are always loaded, whatever the meshes use. Render finds depth.fx and
            // DOF.fx by these exact keys.
            RXEffect effect = new RXEffect();
            effect.Load("shader/shadow.fx");
            RXCore.EffectCache.Add("shadow.fx", effect);
            effect = new RXEffect();
            effect.Load("shader/depth.fx");
            RXCore.EffectCache.Add("depth.fx", effect);
            effect = new RXEffect();
            effect.Load("shader/DOF.fx");
            RXCore.EffectCache.Add("DOF.fx", effect);
            effect = new RXEffect();
            effect.Load("shader/blur.fx");
            RXCore.EffectCache.Add("blur.fx", effect);
            effect = new RXEffect();
            effect.Load("shader/particle.fx");
            RXCore.EffectCache.Add("particle.fx", effect);
            effect = new RXEffect();
            effect.Load("shader/particledepth.fx");
            RXCore.EffectCache.Add("particledepth.fx", effect);
            mFont = new Microsoft.DirectX.Direct3D.Font(
            RXCore.RXDevice,                          // DirectX device
            12,                                       // height
            0,                                        // width
            FontWeight.Bold,                          // weight
            1,                                        // MipLevels
            false,                                    // Italic
            CharacterSet.Default,                     // CharSet
            Microsoft.DirectX.Direct3D.Precision.Default,                            // Precision
            FontQuality.Default,                      // Quality
            PitchAndFamily.DefaultPitch | PitchAndFamily.FamilyDoNotCare, // Pitch and Family
            "Arial");                                 // font name
            // Colour target at the back-buffer size with 8 bits per channel; the depth-of-field
            // filter reads it.
            mRenderTarget = new Texture(
            RXCore.RXDevice,
            RXCore.BackbufferWidth,
            RXCore.BackbufferHeight,
            0,
            Usage.RenderTarget,
            Format.A8R8G8B8,
            Pool.Default);
            mSecondRenderTarget = new Texture(
                RXCore.RXDevice,
                RXCore.BackbufferWidth,
                RXCore.BackbufferHeight,
                0,
                Usage.RenderTarget,
                Format.A8R8G8B8,
                Pool.Default);
            // The depth pass writes here using two 32-bit float channels; the depth-of-field
            // passes and each fire read it.
            mDepthTarget = new Texture(
                RXCore.RXDevice,
                RXCore.BackbufferWidth,
                RXCore.BackbufferHeight,
                0,
                Usage.RenderTarget,
                Format.G32R32F,
                Pool.Default);
            mFSQuad = new RXFSQuad();
            // Each text overlay gets a FadeIn and a FadeOut action. The last argument is the
            // scheduled time, matching how path actions pass StartTime last. The first title fades
            // in at 2 and out at 4; the later ones use 80/82, 84/86 and 88/90.
            RXFont font = new RXFont("\"SHOWCASE\"", 45, "Arial", Color.White, new RXVector2((RXCore.BackbufferWidth / 2), 150), DrawTextFormat.Center);
            RXAction fontAction = new RXAction(font.FadeIn, 1.0f, 2);
            RXCore.ActionQueue.Add(fontAction);
            fontAction = new RXAction(font.FadeOut, 1.0f, 4);
            RXCore.ActionQueue.Add(fontAction);
            mFonts.Add(font);
            // The later overlays are centred on the screen, while the first sits 150 pixels from
            // the top, horizontally centred.
            font = new RXFont("a\nLumen\nProduction", 45, "Arial", Color.White, new RXVector2((RXCore.BackbufferWidth / 2), (RXCore.BackbufferHeight / 2)), DrawTextFormat.Center);
            fontAction = new RXAction(font.FadeIn, 1.0f, 80);
            RXCore.ActionQueue.Add(fontAction);
            fontAction = new RXAction(font.FadeOut, 1.0f, 82);
            RXCore.ActionQueue.Add(fontAction);
            mFonts.Add(font);
            font = new RXFont("Member of\nFlintvale", 45, "Arial", Color.White, new RXVector2((RXCore.BackbufferWidth / 2), (RXCore.BackbufferHeight / 2)), DrawTextFormat.Center);
            fontAction = new RXAction(font.FadeIn, 1.0f, 84);
            RXCore.ActionQueue.Add(fontAction);
            fontAction = new RXAction(font.FadeOut, 1.0f, 86);
            RXCore.ActionQueue.Add(fontAction);
            mFonts.Add(font);
            font = new RXFont("Thanks to the almighty QRX", 45, "Arial", Color.White, new RXVector2((RXCore.BackbufferWidth / 2), (RXCore.BackbufferHeight / 2)), DrawTextFormat.Center);
            fontAction = new RXAction(font.FadeIn, 1.0f, 88);
            RXCore.ActionQueue.Add(fontAction);
            fontAction = new RXAction(font.FadeOut, 1.0f, 90);
            RXCore.ActionQueue.Add(fontAction);
            mFonts.Add(font);
            // The first track starts at once at full volume. Queued changes follow, in the order
            // added: a 3.0 fade-out at 60, a second track at 65, a 0.5 fade-in at 45 and a 3.0
            // fade-out at 89.
            mMp3player = new RXMp3();
            mMp3player.Play("music/GrumpyAcid.mp3");
            mMp3player.SetVolume(1.0f);
            RXAction musicAction = new RXAction(mMp3player.FadeOut, 3.0f, 60);
            RXCore.ActionQueue.Add(musicAction);
            musicAction = new RXAction(mMp3player.Play, "music/Kill.mp3", 65);
            RXCore.ActionQueue.Add(musicAction);
            musicAction = new RXAction(mMp3player.FadeIn, 0.5, 45);
            RXCore.ActionQueue.Add(musicAction);
            musicAction = new RXAction(mMp3player.FadeOut, 3.0f, 89);
            RXCore.ActionQueue.Add(musicAction);
            // Resetting the timer last means the clock starts only after all the file and GPU
            // loading above has finished.
            RXCore.Timer.Reset();
        }
        /// <summary>
        /// Nothing is released or unscheduled when the level is left.
        /// </summary>
        public void OnLeave() {
        }
    }
}
