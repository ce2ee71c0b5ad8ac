using RXEngine;

namespace NodeVis
{
    /// <summary>
    /// A link between two nodes. Two connections are equal when they join the same two nodes, in
    /// either order.
    /// </summary>
    public class Connection
    {
        public Connection(Node node1, Node node2)
        {
            mNode1 = node1;
            mNode2 = node2;
        }

        /// <summary>
        /// Queues the line between the two nodes; VisBase draws the queue with RenderBuffer in the
        /// colour it has set.
        /// </summary>
        public void Render()
        {
            RXCore.IMRenderer.Lines.Add(new RXLine(mNode1.RectPosition, mNode2.RectPosition));
        }

        public static bool operator ==(Connection c1, Connection c2)
        {
            if (ReferenceEquals(c1, c2))
            {
                return true;
            }
            if (ReferenceEquals(c1, null) || ReferenceEquals(c2, null))
            {
                return false;
            }
            return ((c1.mNode1 == c2.mNode1) && (c1.mNode2 == c2.mNode2))
                || ((c1.mNode1 == c2.mNode2) && (c1.mNode2 == c2.mNode1));
        }

        public static bool operator !=(Connection c1, Connection c2)
        {
            return !(c1 == c2);
        }

        public override bool Equals(object obj)
        {
            return this == (obj as Connection);
        }

        /// <summary>
        /// The same for both orders of the nodes, as equality is.
        /// </summary>
        public override int GetHashCode()
        {
            return mNode1.GetHashCode() ^ mNode2.GetHashCode();
        }

        public Node Node1 { get { return mNode1; } }
        public Node Node2 { get { return mNode2; } }

        public RXColor Color
        {
            get { return mColor; }
            set { mColor = value; }
        }

        public bool TreeConnection
        {
            get { return mTreeConnection; }
            set { mTreeConnection = value; }
        }

        private Node mNode1;
        private Node mNode2;
        private RXColor mColor = new RXColor(0, 0, 0);
        private bool mTreeConnection;
    }
}
