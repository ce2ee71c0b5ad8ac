/*
 * Builds a graph of nodes and coloured connections from a text file whose rows are space-separated
 * columns. The file is read twice: the first pass makes one node per distinct first-column key,
 * labelled from columns 5, 1 and 6 and coloured by its column-6 category. The second pass links
 * nodes through columns 2, 3 and 4, so references can point to rows later in the file. Nodes and
 * connections are reset on each load, but category colours carry over between loads. The getters
 * hand out the live collections.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using RXEngine;

namespace NodeVis
{
    class EgoLoader
    {
        /// <summary>
        /// Palette the colour pool refills from; it has 21 entries, so a 22nd category starts
        /// reusing colours.
        /// </summary>
        private Color[] colorsTemplate = new Color[] { 
            Color.Blue,
            Color.Red,
            Color.Cyan,
            Color.Yellow,
            Color.Magenta,
            Color.Olive,
            Color.Pink,
            Color.White,
            Color.DarkBlue,
            Color.DarkCyan,
            Color.DarkGreen,
            Color.DarkMagenta,
            Color.DarkOrange,
            Color.DarkRed,
            Color.DeepPink,
            Color.LightBlue,
            Color.LightCyan,
            Color.LightGray,
            Color.LightGreen,
            Color.LightPink,
            Color.LightYellow
        };
        private Dictionary<string, Node> mNodes = new Dictionary<string, Node>();
        private List<Connection> mInheritanceConnections = new List<Connection>();
        private List<Connection> mSpouseConnections = new List<Connection>();
        /// <summary>
        /// Not cleared by load, so a category keeps its colour when another file is loaded.
        /// </summary>
        private Dictionary<string, RXColor> categoryColors = new Dictionary<string, RXColor>();
        private List<Color> colors = new List<Color>();

        public EgoLoader() {
            colors.AddRange(colorsTemplate);
        }

        public void load(string filename) {
            mNodes = new Dictionary<string, Node>();
            mInheritanceConnections = new List<Connection>();
            mSpouseConnections = new List<Connection>();
            // Seeded from the clock's milliseconds, so colour assignment differs between runs.
            Random rand = new Random(DateTime.Now.Millisecond);

            StreamReader sr = new StreamReader(filename);
            while (sr.Peek() != -1) {
                string[] line = parseLine(sr.ReadLine());
                // Blank and short lines, with fewer than the seven columns, are passed over.
                if (line.Length < 7) {
                    continue;
                }
                // When a key repeats, only its first row makes a node; later rows add no node.
                if (!mNodes.ContainsKey(line[0])) {
                    Node n = new Node(line[5]);
                    // The label has three lines; "M" becomes "Male" first, and "F" then becomes
                    // "Female", since "Male" contains no F.
                    n.Text = line[5] + "\n" + line[1].Replace("M", "Male").Replace("F", "Female") + "\n" + line[6];
                    if (!categoryColors.ContainsKey(line[6])) {
                        // Each pick is removed; once every colour is taken the palette starts over.
                        if (colors.Count == 0) {
                            colors.AddRange(colorsTemplate);
                        }
                        int index = rand.Next(colors.Count);
                        Color c = colors[index];
                        RXColor rxc = new RXColor(c.R, c.G, c.B);
                        colors.RemoveAt(index);
                        categoryColors.Add(line[6], rxc);
                    }
                    n.Color = categoryColors[line[6]];
                    mNodes.Add(line[0], n);
                }
            }
            sr.Close();
            
            // Second pass: every node now exists, so links to rows further down the file resolve.
            sr = new StreamReader(filename);
            while (sr.Peek() != -1) {
                string[] line = parseLine(sr.ReadLine());
                if (line.Length < 7) {
                    continue;
                }
                
                RXColor red = new RXColor(255, 0, 0);
                // Column 2 names the spouse.
                createConnection(mSpouseConnections, line[0], line[2], red);
            
                RXColor blue = new RXColor(0, 0, 255);
                // Columns 3 and 4 each name an inheritance partner, giving up to two links per
                // row.
                createConnection(mInheritanceConnections, line[0], line[3], blue);
                createConnection(mInheritanceConnections, line[0], line[4], blue);
            }
            sr.Close();
        }

        /// <summary>
        /// Collapses runs of spaces so each column yields one field, e.g. "a   b c" gives
        /// ["a","b","c"]; only spaces separate columns.
        /// </summary>
        protected string[] parseLine(string line)
        {
            while (line.Contains("  "))
            {
                line = line.Replace("  ", " ");
            }
            string[] result = line.Split(' ');
            return result;
        }

        protected void createConnection(List<Connection> connections, string node1index, string node2index, RXColor connectionColor)
        {
            // An id with no node, such as an unknown key, creates no link.
            if (mNodes.ContainsKey(node1index) && mNodes.ContainsKey(node2index))
            {
                Node node1 = mNodes[node1index];
                Node node2 = mNodes[node2index];
                // A pair already joined in either direction in this same list is skipped, so A→B
                // and B→A make one connection.
                if (!containsConnection(connections, node1, node2))
                {
                    Connection c = new Connection(node1, node2);
                    c.Color = connectionColor;
                    connections.Add(c);
                    // Each new connection is also recorded on both nodes, and each node lists the
                    // other as a sibling.
                    node1.Connections.Add(c);
                    node2.Connections.Add(c);
                    node1.Siblings.Add(node2);
                    node2.Siblings.Add(node1);
                }
            }
        }

        /// <summary>
        /// Linear scan with no early exit, so each check costs the whole list's length.
        /// </summary>
        protected bool containsConnection(List<Connection> connections, Node node1, Node node2)
        {
            bool result = false;
            foreach (Connection c in connections)
            {
                if (c.Node1 == node1 && c.Node2 == node2)
                {
                    result = true;
                }
                if (c.Node1 == node2 && c.Node2 == node1)
                {
                    result = true;
                }
            }
            return result;
        }

        public Dictionary<string, Node> getNodes()
        {
            return mNodes;
        }

        /// <summary>
        /// Inheritance links go first; a spouse link whose pair is already joined is dropped, so
        /// such a pair appears once, with the inheritance colour.
        /// </summary>
        public List<Connection> getAllConnections()
        {
            List<Connection> result = new List<Connection>();
            result.AddRange(mInheritanceConnections);
            foreach (Connection c in mSpouseConnections)
            {
                if (!containsConnection(result, c.Node1, c.Node2))
                {
                    result.Add(c);
                }
            }
            return result;
        }

        public List<Connection> getInheritanceConnections()
        {
            return mInheritanceConnections;
        }

        public List<Connection> getSpouseConnections()
        {
            return mSpouseConnections;
        }

        /// <summary>
        /// Maps each category to its colour, including categories seen in earlier loads.
        /// </summary>
        public Dictionary<string, RXColor> getColorCodes()
        {
            return categoryColors;
        }

        
    }
}
