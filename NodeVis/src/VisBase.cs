/*
 * Lays out a graph radially around a focus node and draws it with Direct3D: nodes sit on
 * concentric rings by tree depth, and choosing a new focus re-roots a spanning tree and animates
 * each laid-out node to its new ring, angle and size. VisBase owns the device, nodes, connections
 * and ring circles. Init must run first; then LoadFile or GenerateRandomNodes fills the graph, and
 * Update and Render run each frame. Visitor keeps the focus in static state and gives each node a
 * ring and an angular wedge sized by its subtree. Node interpolates toward that target over
 * AnimationTime, read through MainWindow.VisBase.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Threading;
using Microsoft.DirectX.Direct3D;
using System.Windows.Forms;
using System.Drawing;
using RXEngine;


namespace NodeVis
{
    /// <summary>
    /// Owns the rendering core, the loaded graph and the ring circles, and turns zoom, click, hover
    /// and search input into focus changes passed to Visitor.
    /// </summary>
    public class VisBase
    {
        public VisBase()
        {
            // The animator receives this instance; Update polls it every frame for a node to
            // focus.
            mAnimator = new Animator(this);
        }

        /// <summary>
        /// Sets up the RXCore device for the render control and starts the shared timer that Node
        /// animations read. It also prepares the camera, ring circles, node shader and quad that
        /// Render relies on, so it must run before Render, Update, Resize or Zoom.
        /// </summary>
        public bool Init(Control RenderWindow, Control MainWindow)
        {
            mRenderWindow = RenderWindow;
            mMainWindow = MainWindow;
            mCore = new RXCore(RenderWindow, MainWindow, false, RenderWindow.Width, RenderWindow.Height, false, false, false);
            mCore.InitializeGraphics();
            if (mCore == null)
            {
                return false;
            }
            RXCore.Timer.Start();
            mSize = new RXVector2(RenderWindow.Width, RenderWindow.Height);
            Resize(RenderWindow.Width, RenderWindow.Height);

            // The camera sits at z = -3 looking at the origin with +y up, so the graph plane z = 0
            // lies inside the 1 to 5 depth range of the orthographic projection set in Resize.
            RXCore.Camera.View = RXMatrix.LookAtLH(new RXVector3(0, 0, -3), new RXVector3(), new RXVector3(0, 1, 0));

            // Five rings of radius 0, 2, 4, 6 and 8 (index times mRingDist); ring 0 is a
            // zero-radius circle at the focus node. Nodes and connections on ring indices at or
            // beyond the circle count are not drawn.
            for (int i = 0; i < 5; i++)
            {
                RXCircle circle = new RXCircle(new RXVector3(), mRingDist * i);
                mCircles.Add(circle);
            }

            RXEffect Textured = new RXEffect();
            Textured.Load("./shader/textured.fx");
            // Cached under its path, which Render uses as the key for every node draw.
            RXCore.EffectCache.Add("./shader/textured.fx", Textured);

            // A single quad reused for every node; Render scales and moves it through
            // RXCore.World.
            mSAQuad = new RXSAQuad(1.0f);
            return true;
        }

        /// <summary>
        /// Draws the rings, then the non-tree connections, then the tree connections, then the
        /// nodes, so each layer covers the one before.
        /// </summary>
        public void Render()
        {
            RXCore.RXDevice.Clear(ClearFlags.ZBuffer | ClearFlags.Target, Color.FromArgb(240, 240, 240), 1.0f, 0);
            RXCore.RXDevice.BeginScene();
            foreach (RXCircle circle in mCircles)
            {
                RXCore.IMRenderer.RenderCircle(circle, new RXColor(150, 150, 150, 255));
            }
            RXColor color = new RXColor(0, 0, 0);
            RXCore.IMRenderer.Color = color;
            foreach (Connection con in mConnections)
            {
                if (!con.TreeConnection)
                {
                    // A connection is drawn only when both endpoints lie on a ring that is
                    // currently drawn, so edges never lead to hidden nodes.
                    if ((con.Node1.RingIndex < mCircles.Count) && (con.Node2.RingIndex < mCircles.Count))
                    {
                        // Each channel is raised to at least 200, washing non-tree edges toward
                        // the light background; e.g. (50, 220, 10) becomes (200, 220, 200). Alpha
                        // is left as is.
                        color = con.Color;
                        color.r = Math.Max((byte)200, color.r);
                        color.g = Math.Max((byte)200, color.g);
                        color.b = Math.Max((byte)200, color.b);
                        // Only a change of r, g or b flushes the buffered lines with the old
                        // colour before switching, so consecutive connections of the same colour
                        // share one flush.
                        if ((RXCore.IMRenderer.Color.r != color.r) || (RXCore.IMRenderer.Color.g != color.g) || (RXCore.IMRenderer.Color.b != color.b))
                        {
                            RXCore.IMRenderer.RenderBuffer();
                            RXCore.IMRenderer.Color = color;
                        }
                        con.Render();
                    }
                }
            }
            // Flushes the last non-tree batch so it is drawn beneath the tree edges.
            RXCore.IMRenderer.RenderBuffer();
            color = new RXColor(0, 0, 0);
            RXCore.IMRenderer.Color = color;
            // Tree connections, the spanning-tree edges marked by Visitor, keep their own colour
            // and are drawn afterwards, so they lie over the pale edges.
            foreach (Connection con in mConnections)
            {
                if (con.TreeConnection)
                {
                    if ((con.Node1.RingIndex < mCircles.Count) && (con.Node2.RingIndex < mCircles.Count))
                    {
                        color = con.Color;
                        if ((RXCore.IMRenderer.Color.r != color.r) || (RXCore.IMRenderer.Color.g != color.g) || (RXCore.IMRenderer.Color.b != color.b))
                        {
                            RXCore.IMRenderer.RenderBuffer();
                            RXCore.IMRenderer.Color = color;
                        }
                        con.Render();
                    }
                }
            }
            RXCore.IMRenderer.RenderBuffer();

            // Node sprites blend by their alpha and do not write depth; both states are restored
            // after the loop.
            RXCore.RXDevice.RenderState.AlphaBlendEnable = true;
            RXCore.RXDevice.RenderState.SourceBlend = Blend.SourceAlpha;
            RXCore.RXDevice.RenderState.DestinationBlend = Blend.InvSourceAlpha;
            RXCore.RXDevice.RenderState.ZBufferWriteEnable = false;
            RXCore.EffectCache["./shader/textured.fx"].SetGlobalParam();
            foreach (Node node in mNodes.Values)
            {
                if (node.RingIndex < mCircles.Count)
                {
                    // Each node's quad is scaled in x and y by its animated size and moved to its
                    // animated position.
                    RXCore.World = RXMatrix.Scale(new RXVector3(node.ActualSize, node.ActualSize, 1)) * RXMatrix.TranslationMatrix(node.RectPosition);
                    RXCore.EffectCache["./shader/textured.fx"].SetEffect();
                    RXCore.EffectCache["./shader/textured.fx"].SetParam("DiffuseMap", RXCore.TextureCache["./textures/node.tga"]);
                    RXCore.EffectCache["./shader/textured.fx"].SetParam("Color", node.Color);
                    // Begin returns the number of passes in technique 0; the quad is drawn once
                    // per pass.
                    int passes = RXCore.EffectCache["./shader/textured.fx"].Begin(0);
                    for (int p = 0; p < passes; p++)
                    {
                        RXCore.EffectCache["./shader/textured.fx"].BeginPass(p);
                        mSAQuad.Render();
                        RXCore.EffectCache["./shader/textured.fx"].EndPass();
                    }
                    RXCore.EffectCache["./shader/textured.fx"].End();
                }
            }
            RXCore.RXDevice.RenderState.AlphaBlendEnable = false;
            RXCore.RXDevice.RenderState.ZBufferWriteEnable = true;

            RXCore.RXDevice.EndScene();
            RXCore.RXDevice.Present();
        }

        /// <summary>
        /// Advances the core, lets the animator pick a focus node, then steps every node's
        /// interpolation; runs once per frame before Render.
        /// </summary>
        public void Update()
        {
            mCore.Update();

            Node node = mAnimator.Update();
            if (node != null)
            {
                // Focus changes from the animator always keep the existing tree and only re-root
                // it.
                Visitor.SetFocusNode(node, mConnections, 0.3f, 1.0f, false);
            }

            foreach (Node n in mNodes.Values)
            {
                n.Update();
            }
        }

        /// <summary>
        /// Replaces the whole graph. Files ending in .ego go to EgoLoader; any other file is read
        /// as XML with Nodes/Node and Connections/Connection elements. Either way the first focus
        /// is applied with a full tree rebuild.
        /// </summary>
        public void LoadFile(string fileName)
        {
            mNodes = new Dictionary<string, Node>();
            mConnections = new List<Connection>();
            if (fileName.EndsWith(".ego"))
            {
                EgoLoader Loader = new EgoLoader();
                Loader.load(fileName);
                mNodes = Loader.getNodes();
                mConnections = Loader.getAllConnections();
                // The .ego graph is focused on the node keyed "1" when one exists; otherwise no
                // focus is set and mMainNode keeps its previous value.
                if (mNodes.ContainsKey("1"))
                {
                    mMainNode = mNodes["1"];
                    Visitor.SetFocusNode(mNodes["1"], mConnections, 0.3f, 1.0f, true);
                }
                ((MainWindow)mMainWindow).showLegend(Loader.getColorCodes());
            }
            else
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, external resources referenced by the file are not fetched.
                doc.XmlResolver = null;
                doc.Load(fileName);
                XmlNode root = doc.DocumentElement;
                
                // A missing Nodes or Connections element yields null here, and the following
                // SelectNodes call then throws.
                XmlNode nodesNode = root.SelectSingleNode("Nodes");
                XmlNodeList nodeNodes = nodesNode.SelectNodes("Node");
                int numNodes = 0;
                foreach (XmlNode child in nodeNodes)
                {
                    // Name serves as both the dictionary key and the display text; a duplicate
                    // Name makes Add throw.
                    Node n = new Node(RXXML.GetXmlAttribute(child, "Name"));
                    n.Text = n.Name;
                    n.Color = RXXML.ReadRXColor(child);
                    mNodes.Add(n.Name, n);
                    numNodes++;
                }
                // mNumNodes is set only by this XML branch; the .ego and random paths leave it
                // unchanged.
                mNumNodes = numNodes;

                XmlNode conNode = root.SelectSingleNode("Connections");
                XmlNodeList conChildNodes = conNode.SelectNodes("Connection");
                foreach (XmlNode child in conChildNodes)
                {
                    // Endpoints are looked up by Name, so a Connection naming an unknown node
                    // throws KeyNotFoundException. Each node gets the other added to its Siblings
                    // once per connection, so parallel connections add repeats.
                    Node n1 = mNodes[RXXML.GetXmlAttribute(child, "Node1")];
                    Node n2 = mNodes[RXXML.GetXmlAttribute(child, "Node2")];
                    Connection con = new Connection(n1, n2);
                    n1.Connections.Add(con);
                    n2.Connections.Add(con);
                    n1.Siblings.Add(n2);
                    n2.Siblings.Add(n1);
                    mConnections.Add(con);
                }
                // The XML graph must contain a node named Node1, which becomes the first focus.
                Visitor.SetFocusNode(mNodes["Node1"], mConnections, 0.3f, 1.0f, true);
                mMainNode = mNodes["Node1"];
            }
        }

        /// <summary>
        /// Builds a test graph of nodes Node1 to NodeN with numConn random connections, drops nodes
        /// that ended up with none, and focuses the first surviving node from Node51 onward.
        /// </summary>
        public void GenerateRandomNodes(int numNodes, int numConn)
        {
            mNodes = new Dictionary<string, Node>();
            mConnections = new List<Connection>();
            for (int i = 1; i < numNodes + 1; i++)
            {
                Node n = new Node("Node" + i.ToString());
                n.Text = "Node" + i.ToString();
                mNodes.Add(n.Name, n);
            }
            // Seeded with the current millisecond, 0 to 999, so at most a thousand different
            // sequences occur.
            System.Random r = new Random(DateTime.Now.Millisecond);
            for (int i = 0; i < numConn; i++)
            {
                // Random.Next's upper bound is exclusive, so endpoints are drawn from Node1 to
                // Node(numNodes - 1); the same index may come up twice, giving a connection from a
                // node to itself.
                int n1Index = r.Next(1, numNodes);
                int n2Index = r.Next(1, numNodes);
                Connection con = new Connection(mNodes["Node" + n1Index.ToString()], mNodes["Node" + n2Index.ToString()]);
                bool found = false;
                // While the new connection compares equal with == to one already listed, the
                // second endpoint is redrawn; the first endpoint stays fixed.
                while (!found)
                {
                    found = true;
                    foreach (Connection c in mConnections)
                    {
                        if (con == c)
                        {
                            found = false;
                            break;
                        }
                    }
                    if (found)
                    {
                        break;
                    }
                    n2Index = r.Next(1, numNodes);
                    con = new Connection(mNodes["Node" + n1Index.ToString()], mNodes["Node" + n2Index.ToString()]);
                }
                mConnections.Add(con);

                mNodes["Node" + n1Index.ToString()].Connections.Add(con);
                mNodes["Node" + n2Index.ToString()].Connections.Add(con);
                mNodes["Node" + n1Index.ToString()].Siblings.Add(mNodes["Node" + n2Index.ToString()]);
                mNodes["Node" + n2Index.ToString()].Siblings.Add(mNodes["Node" + n1Index.ToString()]);
            }

            // i holds the original count, so every key from Node1 to NodeN is checked once even as
            // entries are removed.
            for (int i = mNodes.Values.Count, j = 1; j <= i; j++)
            {
                if (mNodes["Node" + j.ToString()].Siblings.Count < 1)
                {
                    mNodes.Remove("Node" + j.ToString());
                }
            }

            // Focus starts on the first surviving node numbered 51 or above, else from Node1 on.
            int focus = 51;
            // The search moves upward from 51 and wraps to 1 once it reaches numNodes; e.g. with
            // numNodes 30, Node51 is missing and 51 >= 30 wraps to Node1, then Node2 and so on.
            while (!mNodes.ContainsKey("Node" + focus.ToString()))
            {
                focus = (focus >= numNodes) ? 1 : focus + 1;
            }
            Visitor.SetFocusNode(mNodes["Node" + focus.ToString()], mConnections, 0.3f, 1.0f, true);
            mMainNode = mNodes["Node" + focus.ToString()];
        }

        /// <summary>
        /// The shorter window side spans mZoom world units and the longer is stretched by the
        /// aspect ratio; e.g. 800x600 gives a view 26.67 wide and 20 high, and 600x800 gives 20
        /// wide and 26.67 high. The stored size is reused by Zoom.
        /// </summary>
        public void Resize(float width, float height)
        {
            mSize = new RXVector2(width, height);
            if (width / height < 1)
            {
                RXCore.Camera.Projection = RXMatrix.OrthoLH(mZoom, mZoom / (width / height), 1.0f, 5.0f);
            }
            else
            {
                RXCore.Camera.Projection = RXMatrix.OrthoLH(mZoom * (width / height), mZoom, 1.0f, 5.0f);
            }
        }

        /// <summary>
        /// zoom is in hundredths of a world unit added to the view extent, so positive values zoom
        /// out; a change that would bring the extent below 1 is ignored.
        /// </summary>
        public void Zoom(int zoom)
        {
            if (mZoom + zoom / 100.0f < 1)
            {
                return;
            }
            mZoom += zoom / 100.0f;

            // The highest ring index whose radius fits in half the shorter view side: ring k has
            // radius k * mRingDist and the half-extent is mZoom / 2, so k = floor(mZoom / 4). At
            // the default 20 this is 5.
            int newRingCount = (int)Math.Floor(mZoom / (2 * mRingDist));
            // At most one circle is added or removed per call; an added circle has radius
            // newRingCount * mRingDist. E.g. with the initial circles 0 to 4, moving mZoom from 20
            // to 20.5 gives newRingCount 5 and adds a circle of radius 10, which also lets ring-5
            // nodes be drawn.
            if (mCircles.Count - 1 < newRingCount)
            {
                mCircles.Add(new RXCircle(new RXVector3(), mRingDist * newRingCount));
            }
            else if (mCircles.Count - 1 > newRingCount)
            {
                mCircles.RemoveAt(mCircles.Count - 1);
            }

            // Same projection as Resize, using the size stored there.
            if (mSize.X / mSize.Y < 1)
            {
                RXCore.Camera.Projection = RXMatrix.OrthoLH(mZoom, mZoom / (mSize.X / mSize.Y), 1.0f, 5.0f);
            }
            else
            {
                RXCore.Camera.Projection = RXMatrix.OrthoLH(mZoom * (mSize.X / mSize.Y), mZoom, 1.0f, 5.0f);
            }
        }

        /// <summary>
        /// xPos and yPos are treated as normalized device coordinates with y growing downward,
        /// hence the negation. The point goes through the inverse view-projection and is divided by
        /// W to get world x and y on the graph plane.
        /// </summary>
        public string Click(float xPos, float yPos)
        {
            RXMatrix Inv = RXCore.Camera.ViewProjection.Clone();
            Inv.Invert();
            RXVector4 vPoint = new RXVector4(xPos, -yPos, 0.0f, 1.0f);
            vPoint *= Inv;
            vPoint *= 1.0f / vPoint.W;
            RXVector2 vPointXY = new RXVector2(vPoint.X, vPoint.Y);

            Node searchNode = null;
            // Picks the first node in dictionary order whose centre lies within half its target
            // Size of the point; Size is used rather than the animated ActualSize.
            foreach (Node n in mNodes.Values)
            {
                RXVector2 pos = new RXVector2(n.RectPosition);
                RXVector2 delta = vPointXY - pos;
                if (delta.Length < n.Size / 2)
                {
                    // With animated transitions the animator is handed the node and Update applies
                    // the focus later; otherwise the focus moves at once, rebuilding the tree when
                    // RebuildTree is set.
                    mAnimator.Reset();
                    if (mAnimateTrans)
                    {
                        mAnimator.SetAnimation(n);
                    }
                    else
                    {
                        Visitor.SetFocusNode(n, mConnections, 0.3f, 1.0f, mRebuildTree);
                        mMainNode = n;
                    }
                    searchNode = n;
                    break;
                }
            }
            if (searchNode != null)
            {
                return searchNode.Name;
            }
            else
            {
                // An empty string signals that no node was hit.
                return "";
            }
        }

        /// <summary>
        /// Same hit test as Click, without changing focus; returns the node's text and its Siblings
        /// count, which counts one per connection, or "" on a miss.
        /// </summary>
        public string Hover(float xPos, float yPos)
        {
            RXMatrix Inv = RXCore.Camera.ViewProjection.Clone();
            Inv.Invert();
            RXVector4 vPoint = new RXVector4(xPos, -yPos, 0.0f, 1.0f);
            vPoint *= Inv;
            vPoint *= 1.0f / vPoint.W;
            RXVector2 vPointXY = new RXVector2(vPoint.X, vPoint.Y);

            Node searchNode = null;
            foreach (Node n in mNodes.Values)
            {
                RXVector2 pos = new RXVector2(n.RectPosition);
                RXVector2 delta = vPointXY - pos;
                if (delta.Length < n.Size / 2)
                {
                    searchNode = n;
                    break;
                }
            }
            if (searchNode != null)
            {
                return searchNode.Text + "\nConnections: " + searchNode.Siblings.Count.ToString();
            }
            else
            {
                return "";
            }
        }


        public int NumNodes { get { return mNumNodes; } }
        public float RingDist { get { return mRingDist; } }
        public Dictionary<string, Node> Nodes { get { return mNodes; } }

        public float AnimationTime
        {
            get { return mAnimTime; }
            set { mAnimTime = value; }
        }

        public bool RebuildTree
        {
            get { return mRebuildTree; }
            set { mRebuildTree = value; }
        }

        public bool AnimateTransition
        {
            get { return mAnimateTrans; }
            set { mAnimateTrans = value; }
        }

        public Animation Animation
        {
            get { return mAnimation; }
            set { mAnimation = value; }
        }

        /// <summary>
        /// Case-insensitive substring match on node text; focuses the first match in dictionary
        /// order without animation and does nothing for empty text. mMainNode is not updated here.
        /// </summary>
        public void searchNode(String searchText)
        {
            if (searchText.Length > 0) {
                foreach (Node n in mNodes.Values) {
                    if (n.Text.ToLower().Contains(searchText.ToLower())) {
                        Visitor.SetFocusNode(n, mConnections, 0.3f, 1.0f, mRebuildTree);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Static, so it is shared by every VisBase instance.
        /// </summary>
        private static RXCore mCore;
        private Control mRenderWindow;
        private Control mMainWindow;

        private RXSAQuad mSAQuad;
        private int mNumNodes = 0;
        /// <summary>
        /// View extent, in world units, of the shorter window side; Zoom keeps it at 1 or more.
        /// </summary>
        private float mZoom = 20;
        private RXVector2 mSize;
        /// <summary>
        /// World distance between consecutive rings; ring radii and node positions are multiples of
        /// it.
        /// </summary>
        private float mRingDist = 2;
        private Dictionary<string, Node> mNodes = new Dictionary<string, Node>();
        private List<Connection> mConnections = new List<Connection>();
        /// <summary>
        /// Ring outlines; their count also caps which ring indices Render draws.
        /// </summary>
        private List<RXCircle> mCircles = new List<RXCircle>();
        private bool mRebuildTree = false;
        private bool mAnimateTrans = false;
        /// <summary>
        /// Seconds a node takes to reach a new layout position; read by Node.SetNewPos.
        /// </summary>
        private float mAnimTime = 1.0f;
        private Node mMainNode;
        private Animation mAnimation;
        private Animator mAnimator;
    }

    /// <summary>
    /// Computes the radial layout for a focus node; all its state is static, so one layout exists
    /// at a time.
    /// </summary>
    class Visitor
    {
        /// <summary>
        /// Places mainNode at the centre and each node reachable through the tree on a ring by tree
        /// depth, each child taking a share of its parent's angular wedge proportional to its
        /// subtree size. With rebuild set, a fresh breadth-first spanning tree is built; otherwise
        /// the existing tree is re-rooted by reversing the parent chain.
        /// </summary>
        public static void SetFocusNode(Node mainNode, List<Connection> connections, float minSize, float maxSize, bool rebuild)
        {
            // Refocusing the current focus node does nothing, even with rebuild set.
            if (mainNode == mActualMainNode)
            {
                return;
            }
            mActualMainNode = mainNode;
            mMinSize = minSize;
            mMaxSize = maxSize;
            // Clearing every tree flag first lets BuildTree mark exactly the edges of the new
            // tree.
            if (rebuild)
            {
                foreach (Connection con in connections)
                {
                    con.TreeConnection = false;
                }
            }
            // Captured before the tree changes: the reversal loop overwrites Parent, and SetRing
            // needs the old parent to keep it on the side where it already lies.
            Node oldParentnode = mainNode.Parent;
            List<Node> collectedNodes = new List<Node>();
            // Ring 0, a full-circle wedge and the node's current angle, so it moves to the centre
            // without spinning; its size is maxSize.
            mainNode.SetNewPos(0, 1.0f, mainNode.ActualRadialPosition, maxSize, false);
            collectedNodes.Add(mainNode);

            if (rebuild)
            {
                // Breadth-first search is used to build the spanning tree
                BuildTree(mainNode, collectedNodes);
            }
            else
            {
                // Variant where edges are flipped to follow paths already existing
                Node last = null;
                Node currentNode = mainNode;
                Node next;
                // Walks from mainNode up to the old root, making each node's former parent its
                // child and each node the parent of the one below; e.g. R -> A -> M becomes M -> A
                // -> R. Tree flags stay as they were, since the same edges are used.
                while (currentNode != null)
                {
                    next = currentNode.Parent;
                    if (next != null)
                    {
                        currentNode.Childs.Add(next);
                        next.Childs.Remove(currentNode);
                    }
                    currentNode.Parent = last;
                    last = currentNode;
                    currentNode = next;
                }
            }
            // Fills NumChilds with subtree sizes; the focus node's count is the whole tree's size,
            // kept in mMaxNodes to scale node sizes.
            CountNodes(mainNode);
            mMaxNodes = mainNode.NumChilds;
            mainNode.SetNewPos(0, 1.0f, mainNode.ActualRadialPosition, maxSize, false);
            SetRing(mainNode, oldParentnode);
            // Flags the node so that when a later focus places it on a ring, SetRing snaps its
            // angle instead of animating from its angle at the centre.
            mainNode.OldMainNode = true;
            mainNode.Parent = null;
        }

        /// <summary>
        /// Breadth-first from node: each neighbour not yet collected becomes a child of the node
        /// that first reaches it and its connection becomes a tree edge, so every reachable node
        /// joins once and its depth equals its graph distance. Self-loops and extra connections to
        /// collected nodes are skipped.
        /// </summary>
        private static void BuildTree(Node node, List<Node> collectedNodes)
        {
            List<Node> nextNodes = new List<Node>();
            nextNodes.Add(node);
            while (nextNodes.Count > 0)
            {
                Node n = nextNodes[0];
                nextNodes.RemoveAt(0);
                List<Node> childs = new List<Node>();
                int i = 0;
                foreach (Connection con in n.Connections)
                {
                    Node n2;
                    if (con.Node1 == n)
                    {
                        n2 = con.Node2;
                    }
                    else
                    {
                        n2 = con.Node1;
                    }
                    if (!collectedNodes.Contains(n2))
                    {
                        con.TreeConnection = true;
                        childs.Add(n2);
                        nextNodes.Add(n2);
                        collectedNodes.Add(n2);
                        n2.Parent = n;
                        // The previous sibling index moves to OldGroupNumber before the new one is
                        // written, so OrderNodes can lay children out in their former order.
                        n2.OldGroupNumber = n2.GroupNumber;
                        n2.GroupNumber = i;
                        i++;
                    }
                }
                // Every visited node, leaves included, gets a fresh list, replacing children from
                // any earlier tree.
                n.Childs = childs;
            }
        }

        /// <summary>
        /// Post-order count of the subtree including the node itself, stored in NumChilds; e.g. M
        /// with children A (which has child B) and C gives B 1, A 2, C 1, M 4.
        /// </summary>
        private static int CountNodes(Node node)
        {
            int num = 0;
            foreach (Node n in node.Childs)
            {
                num += CountNodes(n);
            }

            num++;
            node.NumChilds = num;
            return num;
        }


        /// <summary>
        /// Gives each child of node the next ring out, a wedge width, a centre angle and a size,
        /// then recurses. Angles are in turns (0 to 1) clockwise from +y, matching the sin/cos in
        /// Node. With oldParentnode null, children share node's own wedge; otherwise node is the
        /// focus, and its old parent is placed first, facing its current direction.
        /// </summary>
        private static void SetRing(Node node, Node oldParentnode)
        {
            if (oldParentnode == null)
            {
                float pos = 0;
                // OrderNodes empties the list it is given, so the result is stored back.
                node.Childs = OrderNodes(node.Childs);
                foreach (Node n in node.Childs)
                {
                    int ringPos = node.RingIndex + 1;

                    // node.NumChilds - 1 is the sum of the children's subtree sizes, so the
                    // fractions add to 1. E.g. node at angle 0.3 with wedge 1 and NumChilds 4,
                    // children A (2) and C (1): A gets 2/3 centred at 0.3 - 0.5 + 0.333 = 0.133,
                    // and C gets 1/3 centred at 0.633.
                    float radialSize = ((float)n.NumChilds) / (node.NumChilds - 1.0f);
                    float radialPos = node.RadialPosition - node.RadialSize / 2 + radialSize * node.RadialSize / 2 + pos;

                    // Leaves get minSize; a node grows by maxSize times its descendants' share of
                    // the whole tree, e.g. minSize 0.3, maxSize 1 and 4 nodes in all give A, with
                    // one descendant, 0.55.
                    float size = mMinSize + ((float)(n.NumChilds - 1)) / ((float)mMaxNodes) * mMaxSize;
                    n.SetNewPos(ringPos, radialSize * node.RadialSize, radialPos, size, false);
                    
                    // A former focus node would otherwise animate from the angle it had at the
                    // centre; its start and current angle are set to the target so that only ring
                    // and size animate.
                    if (n.OldMainNode)
                    {
                        n.OldRadialPosition = radialPos;
                        n.ActualRadialPosition = radialPos;
                        n.OldMainNode = false;
                    }

                    // Advances by the child's absolute wedge, which SetNewPos just set to
                    // radialSize * node.RadialSize.
                    pos += n.RadialSize;
                    SetRing(n, null);
                }
            }
            else
            {
                float pos = 0;
                List<Node> childs = new List<Node>(node.Childs);

                // Direction from the focus node to its old parent. acos of its dot with +y gives 0
                // to pi, and for negative x it becomes 2pi minus that, a full clockwise angle;
                // e.g. (-1, 0) gives pi/2, turned into 3pi/2, i.e. 0.75 turns.
                RXVector2 v2 = new RXVector2(oldParentnode.RectPosition) - new RXVector2(node.RectPosition);
                v2.Normalize();
                float angle = (float)Math.Acos(RXVector2.Dot(new RXVector2(0,1),v2));
                if (v2.X < 0) {
                    angle = (float)Math.PI*2-angle;
                }

                int ringIndex = node.RingIndex + 1;
                // Wedges here are not scaled by node.RadialSize; this branch runs only for the
                // focus node, whose wedge SetFocusNode set to 1.
                float radialSize = oldParentnode.NumChilds / (node.NumChilds - 1.0f);
                float radialPos = ((angle / ((float)Math.PI * 2))) % 1;
                float size = mMinSize + ((float)(oldParentnode.NumChilds - 1)) / ((float)mMaxNodes) * mMaxSize;
                // linear is true, so the old parent moves in a straight line on screen rather than
                // along an arc; Node.Update clears it when the animation ends.
                oldParentnode.SetNewPos(ringIndex, radialSize, radialPos, size, true);
                
                if (oldParentnode.OldMainNode)
                {
                    oldParentnode.OldRadialPosition = radialPos;
                    oldParentnode.ActualRadialPosition = radialPos;
                    oldParentnode.OldMainNode = false;
                }

                // The other children start half the old parent's wedge past its centre, so the
                // first begins where that wedge ends and they continue clockwise, wrapping with %
                // 1.
                pos = radialSize / 2;
                SetRing(oldParentnode, null);

                // Removed from the copy so the old parent is not placed twice; the node's own
                // Childs list is left unchanged.
                childs.Remove(oldParentnode);
                childs = OrderNodes(childs);
                foreach (Node n in childs)
                {
                    ringIndex = node.RingIndex + 1;
                    radialSize = ((float)n.NumChilds) / (node.NumChilds - 1.0f);
                    float childRadialPos = (radialPos + radialSize / 2 + pos) % 1;

                    size = mMinSize + ((float)(n.NumChilds - 1)) / ((float)mMaxNodes) * mMaxSize;
                    n.SetNewPos(ringIndex, radialSize, childRadialPos, size, false);

                    if (n.OldMainNode)
                    {
                        n.OldRadialPosition = childRadialPos;
                        n.ActualRadialPosition = childRadialPos;
                        n.OldMainNode = false;
                    }

                    pos += radialSize;
                    SetRing(n, null);
                }
            }
        }

        /// <summary>
        /// Selection sort by ascending OldGroupNumber; on ties the earlier node in the list wins.
        /// The input list is emptied.
        /// </summary>
        private static List<Node> OrderNodes(List<Node> nodes)
        {
            List<Node> newList = new List<Node>();
            while (nodes.Count > 0)
            {
                int minIndex = int.MaxValue;
                Node nextNode = null;
                foreach (Node n in nodes)
                {
                    if (n.OldGroupNumber < minIndex)
                    {
                        nextNode = n;
                        minIndex = n.OldGroupNumber;
                    }
                }
                newList.Add(nextNode);
                nodes.Remove(nextNode);
            }
            return newList;
        }

        /// <summary>
        /// The current focus node, compared at the start of SetFocusNode.
        /// </summary>
        private static Node mActualMainNode;
        private static float mMinSize = 0;
        private static float mMaxSize;
        /// <summary>
        /// Size of the whole tree under the focus node, the divisor in the size formula.
        /// </summary>
        private static float mMaxNodes;
    }

    /// <summary>
    /// A graph vertex plus its layout state: the target ring, angle, wedge and size set by
    /// SetNewPos, the values it animates from, and the current interpolated values that rendering
    /// and hit tests read.
    /// </summary>
    public class Node
    {
        public Node(string Name)
        {
            mName = Name;
        }

        /// <summary>
        /// Starts a new animation from the node's current interpolated state to the given target.
        /// The start angle is shifted by a whole turn when that brings it within half a turn of the
        /// target, so nodes rotate the short way: current 0.9 with target 0.1 starts from -0.1, and
        /// current 0.1 with target 0.95 starts from 1.1.
        /// </summary>
        public void SetNewPos(int ringIndex, float radialSize, float radialPos, float size, bool linear)
        {
            if ((mActualRadialPos - radialPos) > 0.5f)
            {
                mOldRadialPos = mActualRadialPos - 1.0f;
            }
            else
            {
                if ((mActualRadialPos - radialPos) < -0.5f)
                {
                    mOldRadialPos = mActualRadialPos + 1.0f;
                }
                else
                {
                    mOldRadialPos = mActualRadialPos;
                }

            }
            mOldRingIndex = mActualRingIndex;

            mOldSize = mActualSize;
            mSize = size;
            
            mRadialPos = radialPos;
            mRadialSize = radialSize;
            mRingIndex = ringIndex;

            // The current angle takes the unwrapped start value, so the next Update continues from
            // it without a jump.
            mActualRadialPos = mOldRadialPos;
            mStartTime = (float)RXCore.Timer.CurrentSeconds;
            // The duration comes from the VisBase held by MainWindow, not from any instance passed
            // in.
            mEndTime = (float)RXCore.Timer.CurrentSeconds + MainWindow.VisBase.AnimationTime;
            mLinear = linear;
        }

        /// <summary>
        /// Computes animation progress t from the shared timer and interpolates ring index, angle
        /// and size. Once progress passes the end, t is held at its final value and linear mode
        /// switches off, so RectPosition returns to polar coordinates.
        /// </summary>
        public void Update()
        {
            float t = 0;
            if (MainWindow.VisBase.Animation == Animation.ArcTan)
            {
                // Progress is centred on the animation's midpoint, scaled by 8 and capped at 4,
                // then passed through the arctangent and rescaled, giving an S-shaped ease that
                // starts and ends slowly.
                t = (((float)RXCore.Timer.CurrentSeconds - mStartTime) / (mEndTime - mStartTime) - 0.5f) * 8;
                if (t > 4)
                {
                    mLinear = false;
                    t = 4;
                }
                t = ((float)Math.Atan(t) + 1.3258177f) / 2.6516354f;
            }
            else
            {
                t = ((float)RXCore.Timer.CurrentSeconds - mStartTime) / (mEndTime - mStartTime);
                if (t > 1)
                {
                    mLinear = false;
                    t = 1;
                }
            }
            if (mLinear)
            {
                // In linear mode the position moves straight between the start and target points
                // computed from polar coordinates, instead of following the interpolated angle and
                // ring.
                RXVector2 OldPos = new RXVector2((float)Math.Sin(mOldRadialPos * 2 * Math.PI) * mOldRingIndex * MainWindow.VisBase.RingDist,
                    (float)Math.Cos(mOldRadialPos * 2 * Math.PI) * mOldRingIndex * MainWindow.VisBase.RingDist);
                RXVector2 NewPos = new RXVector2((float)Math.Sin(mRadialPos * 2 * Math.PI) * mRingIndex * MainWindow.VisBase.RingDist,
                    (float)Math.Cos(mRadialPos * 2 * Math.PI) * mRingIndex * MainWindow.VisBase.RingDist);
                mRectPos = (NewPos - OldPos) * t + OldPos;
            }
            mActualRadialPos = (mRadialPos - mOldRadialPos) * t + mOldRadialPos;
            mActualRingIndex = (mRingIndex - mOldRingIndex) * t + mOldRingIndex;
            mActualSize = (mSize - mOldSize) * t + mOldSize;
        }



        public string Name { get { return mName; }}
        public string Text
        {
            get { return mText; }
            set { mText = value; }
        }
        /// <summary>
        /// One entry per connection to the other endpoint, so repeats are possible.
        /// </summary>
        public List<Node> Siblings { get { return mSiblings; } }
        public List<Connection> Connections { get { return mConnections; } }
        public int RingIndex
        {
            get { return mRingIndex; }
            set { mRingIndex = value; }
        }
        public float RadialSize
        {
            get { return mRadialSize; }
            set { mRadialSize = value; }
        }
        public float RadialPosition
        {
            get { return mRadialPos; }
            set { mRadialPos = value; }
        }
        /// <summary>
        /// Target size, also used as the hit diameter in Click and Hover.
        /// </summary>
        public float Size
        {
            get { return mSize; }
            set { mSize = value; }
        }
        /// <summary>
        /// Current animated size, used to scale the drawn quad.
        /// </summary>
        public float ActualSize { get { return mActualSize; } }
        public RXColor Color
        {
            get { return mColor; }
            set { mColor = value; }
        }
        /// <summary>
        /// World position on the graph plane: x = sin(2pi * angle) * ring * RingDist, y = cos(2pi *
        /// angle) * ring * RingDist, z = 0; e.g. angle 0.25 on ring 2 with RingDist 2 gives (4, 0,
        /// 0). In linear mode the straight-line position from Update is returned instead.
        /// </summary>
        public RXVector3 RectPosition
        {
            get
            {
                if (mLinear)
                {
                    return new RXVector3(mRectPos);
                }
                else
                {
                    return new RXVector3((float)Math.Sin(mActualRadialPos * 2 * Math.PI) * mActualRingIndex * MainWindow.VisBase.RingDist,
                        (float)Math.Cos(mActualRadialPos * 2 * Math.PI) * mActualRingIndex * MainWindow.VisBase.RingDist, 0);
                }
            }
        }

        public Node Parent
        {
            get { return mParent; }
            set { mParent = value; }
        }
        public List<Node> Childs
        {
            get { return mChilds; }
            set { mChilds = value; }
        }
        /// <summary>
        /// Holds the subtree size including the node itself, filled by Visitor's CountNodes.
        /// </summary>
        public int NumChilds
        {
            get { return mNumChilds; }
            set { mNumChilds = value; }
        }
        public float OldRadialPosition
        {
            get { return mOldRadialPos; }
            set { mOldRadialPos = value; }
        }
        public float ActualRadialPosition
        {
            get { return mActualRadialPos; }
            set { mActualRadialPos = value; }
        }
        public float ActualRingIndex
        {
            get { return mActualRingIndex; }
        }
        /// <summary>
        /// Set on the focus node; SetRing clears it and snaps the node's angle the next time the
        /// node is laid out on a ring.
        /// </summary>
        public bool OldMainNode
        {
            get { return mOldMainNode; }
            set { mOldMainNode = value; }
        }
        /// <summary>
        /// Index among siblings from the latest BuildTree; OldGroupNumber holds the one before,
        /// which OrderNodes sorts by.
        /// </summary>
        public int GroupNumber 
        {
            get { return mGroupNr; }
            set { mGroupNr = value; }
        }
        public int OldGroupNumber
        {
            get { return mOldGroupNr; }
            set { mOldGroupNr = value; }
        }

        private string mName;
        private string mText;
        private List<Node> mSiblings = new List<Node>();
        private List<Connection> mConnections = new List<Connection>();
        private int mRingIndex;
        private float mRadialSize;
        private float mRadialPos;
        private float mSize = 1;
        private RXColor mColor = new RXColor(255, 255, 255, 255);
        private Node mParent;
        private List<Node> mChilds = new List<Node>();
        private int mNumChilds;
        /// <summary>
        /// Start values of the current animation, copied from the actual values in SetNewPos.
        /// </summary>
        private float mOldRingIndex;
        private float mOldRadialPos;
        private float mOldSize = 1;
        /// <summary>
        /// Current interpolated values written by Update and read for drawing.
        /// </summary>
        private float mActualRingIndex;
        private float mActualRadialPos;
        private float mActualSize = 1;
        private float mStartTime;
        private float mEndTime;
        private bool mOldMainNode;
        private int mGroupNr;
        private int mOldGroupNr;
        /// <summary>
        /// Straight-line position, used only while mLinear is set.
        /// </summary>
        private RXVector2 mRectPos;
        private bool mLinear;
    }
}
