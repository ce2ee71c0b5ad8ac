/*
 * Divides a square area, centred at the origin and extruded along one chosen axis, into a
 * fixed-depth tree of four-way nodes. Renderable elements and lights are filed into the leaves
 * they overlap. Adding an element or light first records the leaves it touches, then links
 * elements and lights that share a leaf, so each side lists the other. GetRenderObjects walks the
 * nodes against the camera frustum and collects the elements of visible leaves, or returns every
 * added element when culling is off. Removal uses the node and link lists kept on each element and
 * light to undo both kinds of links. RXQuadNode is the plain node record that the tree builds and
 * edits.
 */
using System.Collections.Generic;
using Microsoft.DirectX;
using System;

namespace RXEngine {
        
        ///summary> quadtree for view frustum culling of renderable elements and for assigning lights to them
        public class RXQuadTree {

                /// <summary>
                /// Root node. It gets a bounding box but no bounding sphere, because culling and
                /// insertion only ever test a node's children.
                /// </summary>
                private RXQuadNode mRoot;
                /// <summary>
                /// Number of levels below the root. Children at Level mTreeDepth-1 become leaves,
                /// so a depth of 2 builds 4 + 16 nodes, 16 of them leaves.
                /// </summary>
                private int mTreeDepth = 0;
                /// <summary>
                /// Full side length of the covered square. The root's half-extent on both
                /// subdivided axes is half of it.
                /// </summary>
                private float mGridSize = 0;
                /// <summary>
                /// Every element passed to AddObject, whether or not it landed in any leaf. This
                /// list is used directly when culling is off.
                /// </summary>
                private List<RXRenderableElement> mObjects;
                private List<RXLight> mLights;
                private bool mVFCOn = true;
                /// <summary>
                /// Axis the tree is extruded along. The other two axes are the ones subdivided.
                /// </summary>
                private RXAxis mAxis;
                /// <summary>
                /// Full extent along mAxis. Every node's box uses half of it, so nodes are never
                /// split along that axis.
                /// </summary>
                private float mHeight;
                
                /// <summary>
                /// Running id given to each new child in creation order. The root's mNr stays at
                /// the default 0, the same value as the first child's.
                /// </summary>
                private int mNrCount = 0;
                
                public int NumberOfObjects {
                        get {
                                return mObjects.Count;
                        }
                }
                
                public bool VFC {
                        get {
                                return mVFCOn;
                        }
                        set {
                                mVFCOn = value;
                        }
                }
                
                public List<RXLight> Lights {
                        get {
                                return mLights;
                        }
                }
                
                /// <summary>
                /// Returns the live list, so adding or removing through it skips the node and light
                /// bookkeeping.
                /// </summary>
                public List<RXRenderableElement> Objects {
                        get {
                                return mObjects;
                        }
                }
                
                /// <summary>
                /// The whole node tree is built up front, so build time and memory grow with
                /// 4^treeDepth. The object and light lists are created afterwards, which works
                /// because building nodes never touches them.
                /// </summary>
                public RXQuadTree(int treeDepth, float GridSize, RXAxis axis, float height) {
                        mTreeDepth = treeDepth;
                        mGridSize = GridSize;
                        mAxis = axis;
                        mHeight = height;
                        RXCore.Log.Write("Initializing QuadTree... ");
                        CreateNodes();
                        mObjects = new List<RXRenderableElement>();
                        mLights = new List<RXLight>();
                        RXCore.Log.WriteLine("Successful");
                }
                
                private void CreateNodes() {
                        mRoot = new RXQuadNode();
                        mRoot.mRoot = true;
                        mRoot.mPosition = new RXVector3(0,0,0);
                        // The root box has half-extents of GridSize/2 on the subdivided axes and
                        // height/2 on mAxis. Example: GridSize 100, height 10 and YAxis give
                        // (50,5,50). An unlisted axis value falls back to the Y-axis layout.
                        switch(mAxis) {
                                case RXAxis.XAxis:
                                        mRoot.mBoundingBox = new RXAABoundingBox(new RXVector3(mHeight/2,mGridSize/2,mGridSize/2),
                                              new RXVector3(0,0,0));
                                        break;
                                case RXAxis.YAxis:
                                        mRoot.mBoundingBox = new RXAABoundingBox(new RXVector3(mGridSize/2,mHeight/2,mGridSize/2),
                                              new RXVector3(0,0,0));
                                        break;
                                case RXAxis.ZAxis:
                                        mRoot.mBoundingBox = new RXAABoundingBox(new RXVector3(mGridSize/2,mGridSize/2,mHeight/2),
                                              new RXVector3(0,0,0));
                                        break;
                                default:
                                        mRoot.mBoundingBox = new RXAABoundingBox(new RXVector3(mGridSize/2,mHeight/2,mGridSize/2),
                                              new RXVector3(0,0,0));
                                        break;
                        }
                        AddChilds(mRoot,0);
                }
                
                /// <summary>
                /// Creates the four children of Parent and places child n by a sign pair: 0 (-,-),
                /// 1 (+,-), 2 (-,+), 3 (+,+). The first sign applies to the first subdivided axis
                /// (Y for XAxis, X otherwise) and the second sign to the other axis.
                /// </summary>
                private void AddChilds(RXQuadNode Parent, int Level) {
                        for(int n=0; n<4; n++) {
                                int XPos = 0; int YPos = 0;
                                if(n == 0 || n == 2) {
                                        XPos = -1;
                                } else {
                                        XPos = 1;
                                }
                                if(n == 0 || n == 1) {
                                        YPos = -1;
                                } else {
                                        YPos = 1;
                                }
                                Parent.mChilds[n] = new RXQuadNode();
                                Parent.mChilds[n].mParent = Parent;
                                // Child half-extent is GridSize / 2^(Level+1) / 2. With GridSize
                                // 100, level 0 gives 25, so children are centred at ±25 from the
                                // parent; level 1 gives 12.5. Each child is half its parent's
                                // width, and its centre lies one child half-extent away from the
                                // parent's centre.
                                float NewSize = mGridSize / (float)System.Math.Pow(2,Level+1) / 2;
                                switch(mAxis) {
                                        case RXAxis.XAxis:
                                                // The mAxis coordinate is fixed at 0, so every node
                                                // stays centred on the plane through the origin.
                                                Parent.mChilds[n].mPosition = new RXVector3(0,Parent.mPosition.Y + NewSize * XPos,Parent.mPosition.Z + NewSize * YPos);
                                                RXVector3 Scale = new RXVector3(mHeight/2,NewSize,NewSize);
                                                Parent.mChilds[n].mBoundingBox = new RXAABoundingBox(Scale,new RXVector3(0,0,0));
                                                // The box is built with a zero centre, then its
                                                // centre and extent are assigned explicitly.
                                                Parent.mChilds[n].mBoundingBox.Center = Parent.mChilds[n].mPosition;
                                                Parent.mChilds[n].mBoundingBox.Extend = Scale;
                                                // The radius is the length of the half-extent
                                                // vector, which is the box's half-diagonal, so the
                                                // sphere encloses the box. Example: (25,5,25) gives
                                                // about 35.7.
                                                Parent.mChilds[n].mBoundingSphere = new RXBoundingSphere(Scale.Length,new RXVector3(0,0,0));
                                                Parent.mChilds[n].mBoundingSphere.Center = Parent.mChilds[n].mPosition;
                                                // Ids follow depth-first pre-order, because a child
                                                // is numbered before its own subtree is built.
                                                Parent.mChilds[n].mNr = mNrCount;
                                                mNrCount += 1;
                                                break;
                                        case RXAxis.YAxis:
                                                Parent.mChilds[n].mPosition = new RXVector3(Parent.mPosition.X + NewSize * XPos,0,Parent.mPosition.Z + NewSize * YPos);
                                                Scale = new RXVector3(NewSize,mHeight/2,NewSize);
                                                Parent.mChilds[n].mBoundingBox = new RXAABoundingBox(Scale,new RXVector3(0,0,0));
                                                Parent.mChilds[n].mBoundingBox.Center = Parent.mChilds[n].mPosition;
                                                Parent.mChilds[n].mBoundingBox.Extend = Scale;
                                                Parent.mChilds[n].mBoundingSphere = new RXBoundingSphere(Scale.Length,new RXVector3(0,0,0));
                                                Parent.mChilds[n].mBoundingSphere.Center = Parent.mChilds[n].mPosition;
                                                Parent.mChilds[n].mNr = mNrCount;
                                                mNrCount += 1;
                                                break;
                                        case RXAxis.ZAxis:
                                                Parent.mChilds[n].mPosition = new RXVector3(Parent.mPosition.X + NewSize * XPos,Parent.mPosition.Y + NewSize * YPos,0);
                                                Scale = new RXVector3(NewSize,NewSize,mHeight/2);
                                                Parent.mChilds[n].mBoundingBox = new RXAABoundingBox(Scale,new RXVector3(0,0,0));
                                                Parent.mChilds[n].mBoundingBox.Center = Parent.mChilds[n].mPosition;
                                                Parent.mChilds[n].mBoundingBox.Extend = Scale;
                                                Parent.mChilds[n].mBoundingSphere = new RXBoundingSphere(Scale.Length,new RXVector3(0,0,0));
                                                Parent.mChilds[n].mBoundingSphere.Center = Parent.mChilds[n].mPosition;
                                                Parent.mChilds[n].mNr = mNrCount;
                                                mNrCount += 1;
                                                break;
                                }
                                // Recursion stops at level mTreeDepth-1, where the children are
                                // marked as leaves. Only leaves are given objects or lights.
                                if(Level != mTreeDepth-1) {
                                        AddChilds(Parent.mChilds[n],Level+1);
                                } else {
                                        Parent.mChilds[n].mLeaf = true;
                                }
                        }
                }
                
                /// <summary>
                /// Builds a new list on each call, so a caller can change it without touching the
                /// tree's own lists.
                /// </summary>
                public List<RXRenderableElement> GetRenderObjects() {
                        List<RXRenderableElement> Result = new List<RXRenderableElement>();
                        if(mVFCOn) {
                                Summon(Result,mRoot);
                        } else {
                                // With culling off, this copies mObjects in insertion order,
                                // including elements that lie in no leaf.
                                foreach(RXRenderableElement elem in mObjects) {
                                        Result.Add(elem);
                                }
                        }
                        return Result;
                }
                
                /// <summary>
                /// Tests the children, never the node passed in, so the root's unset sphere is
                /// never read.
                /// </summary>
                private void Summon(List<RXRenderableElement> RenderList,RXQuadNode Node) {
                        if(!Node.mLeaf) {
                                foreach(RXQuadNode child in Node.mChilds) {
                                        // The cheaper sphere test runs first. A child whose sphere
                                        // is outside the frustum is skipped without the box test.
                                        RXIntersection sphere = RXCore.Camera.Frustum.ContainsSphere(child.mBoundingSphere);
                                        if(sphere != RXIntersection.Outside) {
                                                RXIntersection box = RXCore.Camera.Frustum.ContainsAABox(child.mBoundingBox);
                                                // A box fully inside gathers its whole subtree with
                                                // no further frustum tests. A box partly inside
                                                // recurses so the grandchildren are tested. A box
                                                // outside after its sphere passed is skipped.
                                                if(box == RXIntersection.Inside) { SummonAll(RenderList,child);
                                                } else if(box == RXIntersection.Intersect) { Summon(RenderList,child); }
                                        }
                                }
                        } else {
                                // An element spanning several leaves would otherwise be added once
                                // per leaf. The Contains check is a linear scan of the result
                                // list.
                                foreach(RXRenderableElement elem in Node.mObjects) {
                                        if(!RenderList.Contains(elem))
                                                RenderList.Add(elem);
                                }
                        }
                }
                
                /// <summary>
                /// Gathers leaf contents like Summon but without frustum tests; it is used once a
                /// whole node is known to be inside the frustum.
                /// </summary>
                private void SummonAll(List<RXRenderableElement> RenderList,RXQuadNode Node) {
                        if(!Node.mLeaf) {
                                foreach(RXQuadNode child in Node.mChilds) {
                                        SummonAll(RenderList,child);
                                }
                        } else {
                                foreach(RXRenderableElement elem in Node.mObjects) {
                                        if(!RenderList.Contains(elem))
                                                RenderList.Add(elem);
                                }
                        }
                }
                
                /// <summary>
                /// Order matters here: AddObjectToNode fills elem.Nodes, and AddLightsToObject then
                /// reads that list to find lights.
                /// </summary>
                public void AddObject(RXRenderableElement elem) {
                        mObjects.Add(elem);
                        elem.QuadTree = this;
                        AddObjectToNode(mRoot,elem);
                        AddLightsToObject(elem);
                }
                
                /// <summary>
                /// Descends into every child whose box is not Outside the element's bounding box.
                /// An element straddling a boundary therefore lands in each leaf it touches, and
                /// elem.Nodes lists them all. An element overlapping no child of the root goes into
                /// no leaf and is only returned when culling is off.
                /// </summary>
                private void AddObjectToNode(RXQuadNode node, RXRenderableElement elem) {
                        if(node.mLeaf) {
                                node.mObjects.Add(elem);
                                elem.Nodes.Add(node);
                                return;
                        }
                        for(int i=0; i<4; i++) {
                                RXIntersection inter = node.mChilds[i].mBoundingBox.ContainsAABox(elem.BoundingBox);
                                if(inter != RXIntersection.Outside)
                                        AddObjectToNode(node.mChilds[i],elem);
                        }
                }
                
                /// <summary>
                /// Rebuilds elem.Lights from the lights stored in its leaves and adds each light
                /// once. It also adds elem to that light's Objects if missing, keeping the link in
                /// both directions.
                /// </summary>
                private void AddLightsToObject(RXRenderableElement elem) {
                        elem.Lights.Clear();
                        foreach(RXQuadNode node in elem.Nodes) {
                                foreach(RXLight light in node.mLights) {
                                        // The leaf test passes for every node recorded by
                                        // AddObjectToNode, since that method only records leaves.
                                        if(!elem.Lights.Contains(light) && node.mLeaf == true) {
                                                elem.Lights.Add(light);
                                                if(!(light.Objects.Contains(elem))) {
                                                        light.Objects.Add(elem);
                                                }
                                        }
                                }
                        }
                }
                
                /// <summary>
                /// Undoes AddObject: unlinks the element from each of its leaves and from each
                /// light's Objects, then clears both lists on elem so a later AddObject starts
                /// empty. elem.QuadTree stays set.
                /// </summary>
                public void RemoveObject(RXRenderableElement elem) {
                        foreach(RXQuadNode node in elem.Nodes) {
                                node.mObjects.Remove(elem);
                        }
                        elem.Nodes.Clear();
                        foreach(RXLight light in elem.Lights) {
                                light.Objects.Remove(elem);
                        }
                        elem.Lights.Clear();
                        if(mObjects.Contains(elem))
                                mObjects.Remove(elem);
                }
                
                /// <summary>
                /// Mirrors AddObject. Leaves are found first so that AddObjectsToLight can read
                /// light.Nodes.
                /// </summary>
                public void AddLight(RXLight light) {
                        mLights.Add(light);
                        light.QuadTree = this;
                        AddLightToNode(mRoot,light);
                        AddObjectsToLight(light);
                }
                
                /// <summary>
                /// Links the light in both directions with every element already filed in its
                /// leaves, skipping pairs that are already linked. Elements added later are linked
                /// from their own side by AddLightsToObject.
                /// </summary>
                public void AddObjectsToLight(RXLight light) {
                        foreach(RXQuadNode node in light.Nodes) {
                                foreach(RXRenderableElement elem in node.mObjects) {
                                        if(!(elem.Lights.Contains(light)) && node.mLeaf == true) {
                                                elem.Lights.Add(light);
                                        }
                                        if(!(light.Objects.Contains(elem)) && node.mLeaf == true) {
                                                light.Objects.Add(elem);
                                        }
                                }
                        }
                }
                
                /// <summary>
                /// Uses the same descent as AddObjectToNode, but tests each child box against the
                /// light's sphere (Position, Radius). A light therefore reaches every leaf its
                /// range overlaps.
                /// </summary>
                private void AddLightToNode(RXQuadNode node, RXLight light) {
                        if(node.mLeaf) {
                                node.mLights.Add(light);
                                light.Nodes.Add(node);
                                return;
                        }
                        for(int i=0; i<4; i++) {
                                RXIntersection inter = node.mChilds[i].mBoundingBox.ContainsBSphere(light.Position,light.Radius);
                                if(inter != RXIntersection.Outside)
                                        AddLightToNode(node.mChilds[i],light);
                        }
                }
                
                /// <summary>
                /// Undoes AddLight: removes the light from its leaves and from each linked
                /// element's Lights, then clears its own lists.
                /// </summary>
                public void RemoveLight(RXLight light) {
                        foreach(RXQuadNode node in light.Nodes) {
                                node.mLights.Remove(light);
                        }
                        light.Nodes.Clear();
                        foreach(RXRenderableElement elem in light.Objects) {
                                elem.Lights.Remove(light);
                        }
                        light.Objects.Clear();
                        mLights.Remove(light);
                }                
                
                public void Render() {
                        RenderNode(mRoot);
                }
                
                private void RenderNode(RXQuadNode node) {
                        // Debug view that draws every node's box in blue, root included, from the
                        // corners Center+Extend and Center-Extend.
                        RXCore.IMRenderer.RenderAABox(node.mBoundingBox.Center + node.mBoundingBox.Extend,node.mBoundingBox.Center - node.mBoundingBox.Extend,new RXColor(0,0,255));
                        if(!node.mLeaf) {
                                foreach(RXQuadNode child in node.mChilds) {
                                        RenderNode(child);
                                }
                        }
                }
                
        }
        
        ///summary> node of the RXQuadTree
        public class RXQuadNode {
                
                /// <summary>
                /// Stays null on the root.
                /// </summary>
                public RXQuadNode mParent = null;
                public bool mRoot = false;
                public bool mLeaf = false;
                
                public RXVector3 mPosition;
                public RXAABoundingBox mBoundingBox;
                public RXBoundingSphere mBoundingSphere;
                
                /// <summary>
                /// Sequential id from RXQuadTree's counter.
                /// </summary>
                public int mNr;
                
                /// <summary>
                /// Always has four slots. On leaves the slots stay null, which is why every
                /// traversal checks mLeaf before reading them.
                /// </summary>
                public RXQuadNode[] mChilds = new RXQuadNode[4];
                /// <summary>
                /// Only leaves are given elements or lights by the tree.
                /// </summary>
                public List<RXRenderableElement> mObjects = new List<RXRenderableElement>();
                public List<RXLight> mLights = new List<RXLight>();
        }
}
