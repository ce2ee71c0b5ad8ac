using System.Collections.Generic;
using RXEngine;

namespace NodeVis
{
    /// <summary>
    /// Walks the centre to a clicked node along the layout tree, one node at a time; VisBase makes
    /// each node Update returns the centre.
    /// </summary>
    public class Animator
    {
        /// <summary>
        /// Made in VisBase's constructor, before RXCore exists, so nothing here touches RXCore.
        /// </summary>
        public Animator(VisBase visBase)
        {
            mVisBase = visBase;
        }

        /// <summary>
        /// Plans the walk from the current centre to target along the layout tree: target, its
        /// Parent, and so on up to the node with no Parent (the centre), taken centre-first.
        /// </summary>
        public void SetAnimation(Node target)
        {
            mWalk.Clear();
            for (Node node = target; node != null; node = node.Parent)
            {
                mWalk.Insert(0, node);
            }
            // The first node comes at once.
            mNextTime = 0;
        }

        /// <summary>
        /// The next node of the walk once the previous one has had AnimationTime seconds, else
        /// null.
        /// </summary>
        public Node Update()
        {
            if ((mWalk.Count == 0) || (RXCore.Timer.CurrentSeconds < mNextTime))
            {
                return null;
            }
            Node node = mWalk[0];
            mWalk.RemoveAt(0);
            mNextTime = RXCore.Timer.CurrentSeconds + mVisBase.AnimationTime;
            return node;
        }

        public void Reset()
        {
            mWalk.Clear();
        }

        private VisBase mVisBase;
        private List<Node> mWalk = new List<Node>();
        private double mNextTime;
    }
}
