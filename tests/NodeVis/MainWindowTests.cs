using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Microsoft.DirectX.Direct3D;
using NodeVis;
using RXEngine;
using Xunit;

/// <summary>
/// Each test opens a real MainWindow, as Program does, in a working folder holding NodeVis's
/// shader/ and textures/; the window starts its VisBase on the render panel when it loads.
/// </summary>
public class MainWindowTests : IDisposable
{
    // Lines RXImmediateRenderer.RenderCircle draws for one ring.
    private const int RingLines = 65;

    private MainWindow mWindow;

    public MainWindowTests()
    {
        TestEngine.EnterNewFolder(Path.Combine(TestEngine.Root, "NodeVis"), "shader", "textures");
        mWindow = new MainWindow();
        mWindow.Show();
    }

    public void Dispose()
    {
        mWindow.Close();
    }

    private static VisBase Vis
    {
        get { return MainWindow.VisBase; }
    }

    private static string Sample(string name)
    {
        return Path.Combine(TestEngine.Root, "NodeVis", "samples", name);
    }

    private T Find<T>(Func<T, bool> match) where T : Control
    {
        return Find(mWindow, match);
    }

    private static T Find<T>(Control parent, Func<T, bool> match) where T : Control
    {
        foreach (Control c in parent.Controls)
        {
            T found = ((c as T) != null && match((T)c)) ? (T)c : Find(c, match);
            if (found != null)
                return found;
        }
        return null;
    }

    private Panel RenderPanel
    {
        get { return Find<Panel>(p => p.Dock == DockStyle.Fill); }
    }

    private T Option<T>(string text) where T : Control
    {
        return Find<T>(c => c.Text == text);
    }

    private static MouseEventArgs Mouse(Point p, int delta)
    {
        return new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, delta);
    }

    /// <summary>
    /// The panel pixel where the node is drawn.
    /// </summary>
    private Point PixelOf(Node node)
    {
        RXVector3 p = node.RectPosition;
        RXVector4 v = new RXVector4(p.X, p.Y, p.Z, 1) * RXCore.Camera.ViewProjection;
        Size size = RenderPanel.ClientSize;
        return new Point((int)Math.Round((v.X / v.W + 1) / 2 * size.Width), (int)Math.Round((1 - v.Y / v.W) / 2 * size.Height));
    }

    /// <summary>
    /// Presses the mouse on the panel at the point and gives what the status bar then shows.
    /// </summary>
    private string ClickAt(Point p)
    {
        TestEngine.Raise(RenderPanel, "OnMouseDown", Mouse(p, 0));
        return mWindow.Controls.OfType<StatusStrip>().Single().Items[0].Text;
    }

    /// <summary>
    /// Waits out the animation and updates once, so every node stands at its place.
    /// </summary>
    private static void Settle()
    {
        Thread.Sleep((int)(Vis.AnimationTime * 1000) + 30);
        Vis.Update();
    }

    private static string Pair(Connection c)
    {
        return string.Compare(c.Node1.Name, c.Node2.Name) < 0 ? c.Node1.Name + "-" + c.Node2.Name : c.Node2.Name + "-" + c.Node1.Name;
    }

    [Fact]
    public void StartsTheEngineOnThePanelAndItsTimerDrawsTheRings()
    {
        Assert.Equal(RenderPanel.ClientSize.Width, RXCore.RXDevice.PresentationParameters.BackBufferWidth);
        Assert.Equal(RenderPanel.ClientSize.Height, RXCore.RXDevice.PresentationParameters.BackBufferHeight);

        Stopwatch watch = Stopwatch.StartNew();
        while (EngineProbe.Drawn(PrimitiveType.LineList) == 0 && watch.ElapsedMilliseconds < 2000)
        {
            Application.DoEvents();
            Thread.Sleep(5);
        }
        // Five rings each frame, and nothing else before a graph is loaded.
        Assert.NotEqual(0, EngineProbe.Drawn(PrimitiveType.LineList));
        Assert.Equal(0, EngineProbe.Drawn(PrimitiveType.LineList) % (5 * RingLines));
    }

    [Fact]
    public void OpensAnEgoFileWithItsLinksCentreAndLegend()
    {
        // File → Open ends in this call.
        Vis.LoadFile(Sample("family.ego"));
        Dictionary<string, Node> nodes = Vis.Nodes;

        Assert.Equal(12, nodes.Count);
        Assert.Equal("Dora\nFemale\nBerger", nodes["4"].Text);
        Assert.Equal("Jakob\nMale\nHuber", nodes["10"].Text);
        Assert.Equal(0, nodes["1"].RingIndex);

        // Spouses name each other and are linked once; Jakob's parent 99 is not in the file.
        List<Connection> links = nodes.Values.SelectMany(n => n.Connections).ToList();
        Assert.Equal(2 * 18, links.Count);
        Assert.Equal(18, links.Select(Pair).Distinct().Count());
        Assert.Equal(2 * 4, links.Count(c => c.Color.Equals(new RXColor(255, 0, 0))));
        Assert.Equal(2 * 14, links.Count(c => c.Color.Equals(new RXColor(0, 0, 255))));
        Assert.Equal(3, nodes["10"].Siblings.Count);

        // Loaded again, the legend is replaced: each group once, on its nodes' colour.
        Vis.LoadFile(Sample("family.ego"));
        Label[] legend = Find<FlowLayoutPanel>(p => p.Dock == DockStyle.Right).Controls.OfType<Label>().ToArray();
        Assert.Equal(new[] { "Berger", "Huber", "Keller" }, legend.Select(l => l.Text).OrderBy(t => t));
        foreach (Node n in Vis.Nodes.Values)
        {
            RXColor c = n.Color;
            Assert.Equal(Color.FromArgb(c.r, c.g, c.b), legend.Single(l => n.Text.EndsWith("\n" + l.Text)).BackColor);
        }

        // Blank and short lines are passed over, and groups beyond the palette's 21 colours
        // still get one.
        File.WriteAllLines("groups.ego", Enumerable.Range(1, 30).Select(i => i + " M 0 0 0 Name" + i + " Group" + i)
            .Concat(new[] { "", "31 F 0" }));
        Vis.LoadFile("groups.ego");
        Assert.Equal(30, Vis.Nodes.Count);
        Assert.Equal(30, Find<FlowLayoutPanel>(p => p.Dock == DockStyle.Right).Controls.OfType<Label>().Count());
    }

    [Fact]
    public void OpensAnXmlGraphAndRefusesUnknownOrRepeatedNodes()
    {
        Vis.LoadFile(Sample("graph.xml"));
        Dictionary<string, Node> nodes = Vis.Nodes;

        Assert.Equal(9, nodes.Count);
        Assert.Equal(new RXColor(230, 160, 30), nodes["Node4"].Color);
        Assert.Contains(nodes["Node6"], nodes["Node5"].Siblings);
        Assert.Contains(nodes["Node5"], nodes["Node6"].Siblings);
        Assert.Equal(0, nodes["Node1"].RingIndex);
        Assert.Equal(new[] { "Node2", "Node3", "Node4" }, nodes.Values.Where(n => n.RingIndex == 1).Select(n => n.Name));

        File.WriteAllText("unknown.xml", "<Graph><Nodes><Node Name='Node1' R='0' G='0' B='0'/></Nodes>"
            + "<Connections><Connection Node1='Node1' Node2='Node2'/></Connections></Graph>");
        Assert.Throws<KeyNotFoundException>(() => Vis.LoadFile("unknown.xml"));
        File.WriteAllText("twice.xml", "<Graph><Nodes><Node Name='Node1' R='0' G='0' B='0'/><Node Name='Node1' R='0' G='0' B='0'/></Nodes>"
            + "<Connections/></Graph>");
        Assert.Throws<ArgumentException>(() => Vis.LoadFile("twice.xml"));
    }

    [Fact]
    public void RandomGraphLinksEveryNodeOnceAndCentresTheFirstFromNode51()
    {
        ToolStripMenuItem file = (ToolStripMenuItem)mWindow.MainMenuStrip.Items[0];
        file.DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == "&Random graph").PerformClick();
        Dictionary<string, Node> nodes = Vis.Nodes;

        Assert.All(nodes.Values, n => Assert.NotEmpty(n.Siblings));
        Assert.All(nodes.Keys, k => Assert.InRange(int.Parse(k.Substring(4)), 1, 100));
        List<Connection> links = nodes.Values.SelectMany(n => n.Connections).ToList();
        Assert.Equal(2 * 150, links.Count);
        Assert.Equal(150, links.Select(Pair).Distinct().Count());
        int z = 51;
        while (!nodes.ContainsKey("Node" + z))
            z++;
        Assert.Equal(0, nodes["Node" + z].RingIndex);

        // With fewer than 51 nodes the centre is the first surviving node from Node1 on.
        Assert.True(System.Threading.Tasks.Task.Run(() => Vis.GenerateRandomNodes(30, 40)).Wait(5000));
        int first = Enumerable.Range(1, 30).First(i => Vis.Nodes.ContainsKey("Node" + i));
        Assert.Equal(0, Vis.Nodes["Node" + first].RingIndex);

        // The duplicate check rests on == matching a link in either direction.
        Node a = new Node("a"), b = new Node("b"), c = new Node("c");
        Assert.True(new Connection(a, b) == new Connection(b, a));
        Assert.True(new Connection(a, b) != new Connection(a, c));
        Assert.True(new Connection(a, b).Equals(new Connection(b, a)));
        Assert.Equal(new Connection(a, b).GetHashCode(), new Connection(b, a).GetHashCode());
    }

    [Fact]
    public void ClickOnTheRenderPanelCentresTheNodeAsTheOptionsSay()
    {
        Find<NumericUpDown>(n => true).Value = 0.1m;
        Vis.LoadFile(Sample("graph.xml"));
        Dictionary<string, Node> nodes = Vis.Nodes;
        Settle();

        // Without Rebuild tree the tree is re-rooted: Node5 stays under Node2, Node1 and Node3.
        Assert.Equal("Node6", ClickAt(PixelOf(nodes["Node6"])));
        Assert.Equal(0, nodes["Node6"].RingIndex);
        Assert.Equal(4, nodes["Node5"].RingIndex);
        Settle();

        // With it the tree is built breadth-first from the new centre.
        Option<CheckBox>("Rebuild tree").Checked = true;
        Assert.Equal("Node5", ClickAt(PixelOf(nodes["Node5"])));
        Assert.Equal(1, nodes["Node6"].RingIndex);
        Assert.Equal(3, nodes["Node4"].RingIndex);
        Settle();

        // Empty space: no name and no change.
        int[] rings = nodes.Values.Select(n => n.RingIndex).ToArray();
        Assert.Equal("", ClickAt(new Point(2, 2)));
        Assert.Equal(rings, nodes.Values.Select(n => n.RingIndex));

        // Animated, the centre walks from Node5 through Node2 and Node1 to Node4, the centre at
        // once, then one node per animation time.
        Option<CheckBox>("Animate transition").Checked = true;
        Assert.Equal("Node4", ClickAt(PixelOf(nodes["Node4"])));
        Assert.Equal(0, nodes["Node5"].RingIndex);
        Vis.Update();
        Vis.Update();
        Assert.Equal(0, nodes["Node5"].RingIndex);
        Settle();
        Assert.Equal(0, nodes["Node2"].RingIndex);
        Vis.Update();
        Assert.NotEqual(0, nodes["Node1"].RingIndex);
        Settle();
        Assert.Equal(0, nodes["Node1"].RingIndex);
        Settle();
        Assert.Equal(0, nodes["Node4"].RingIndex);
        Assert.Equal(3, nodes["Node5"].RingIndex);

        // The next walk starts at once, also right after the last one.
        Assert.Equal("Node7", ClickAt(PixelOf(nodes["Node7"])));
        Vis.Update();
        Assert.Equal(0, nodes["Node4"].RingIndex);
        Settle();
        Assert.Equal(0, nodes["Node7"].RingIndex);
    }

    [Fact]
    public void HoverShowsTheNodeTextAndLinkCountAsToolTip()
    {
        Vis.LoadFile(Sample("family.ego"));
        Settle();
        ToolTip tip = EngineProbe.Field<ToolTip>(mWindow, "mToolTip");

        TestEngine.Raise(RenderPanel, "OnMouseMove", Mouse(PixelOf(Vis.Nodes["10"]), 0));
        Assert.Equal("Jakob\nMale\nHuber\nConnections: 3", tip.GetToolTip(RenderPanel));
        TestEngine.Raise(RenderPanel, "OnMouseMove", Mouse(new Point(2, 2), 0));
        Assert.Equal("", tip.GetToolTip(RenderPanel));
    }

    [Fact]
    public void WheelZoomsAndAddsOrRemovesRingsAndResizeKeepsTheShorterSide()
    {
        Panel panel = RenderPanel;
        Func<int> frame = () =>
        {
            int before = EngineProbe.Drawn(PrimitiveType.LineList);
            Vis.Render();
            return EngineProbe.Drawn(PrimitiveType.LineList) - before;
        };
        Assert.Equal(5 * RingLines, frame());

        // One notch out passes zoom 20, two ring distances per ring: a sixth ring.
        TestEngine.Raise(panel, "OnMouseWheel", Mouse(Point.Empty, -120));
        Assert.Equal(6 * RingLines, frame());
        TestEngine.Raise(panel, "OnMouseWheel", Mouse(Point.Empty, 120));
        Assert.Equal(6 * RingLines, frame());
        TestEngine.Raise(panel, "OnMouseWheel", Mouse(Point.Empty, 120));
        Assert.Equal(5 * RingLines, frame());
        Assert.True(panel.ClientSize.Width > panel.ClientSize.Height);
        Assert.Equal(2 / 18.8f, RXCore.Camera.Projection.M22, 4);

        // The zoom never goes below 1.
        TestEngine.Raise(panel, "OnMouseWheel", Mouse(Point.Empty, 2000));
        Assert.Equal(2 / 18.8f, RXCore.Camera.Projection.M22, 4);

        mWindow.ClientSize = new Size(500, 900);
        Assert.True(panel.ClientSize.Width < panel.ClientSize.Height);
        Assert.Equal(2 / 18.8f, RXCore.Camera.Projection.M11, 4);
        Assert.Equal(2 / 18.8f * panel.ClientSize.Width / panel.ClientSize.Height, RXCore.Camera.Projection.M22, 4);
    }

    [Fact]
    public void SearchCentresTheFirstNodeWhoseTextHoldsTheWord()
    {
        Vis.LoadFile(Sample("graph.xml"));
        Dictionary<string, Node> nodes = Vis.Nodes;
        TextBox box = Find<TextBox>(t => t.Parent is FlowLayoutPanel);

        box.Text = "node7";
        Option<Button>("Search").PerformClick();
        Assert.Equal(0, nodes["Node7"].RingIndex);

        box.Text = "DE8";
        TestEngine.Raise(box, "OnKeyDown", new KeyEventArgs(Keys.Enter));
        Assert.Equal(0, nodes["Node8"].RingIndex);

        box.Text = "";
        Option<Button>("Search").PerformClick();
        Assert.Equal(0, nodes["Node8"].RingIndex);
    }

    [Fact]
    public void NodesEaseToTheirPlaceInTheAnimationTimeTheShortWayRound()
    {
        const float time = 0.3f;
        Find<NumericUpDown>(n => true).Value = (decimal)time;
        Vis.LoadFile(Sample("graph.xml"));
        Dictionary<string, Node> nodes = Vis.Nodes;
        Settle();
        ComboBox easing = Find<ComboBox>(c => true);

        // Centring Node4 moves Node3 from 0 across the top to 1.0375, centring Node1 moves it
        // back the same way.
        foreach (string name in new[] { "Node4", "Node1" })
        {
            bool linear = name == "Node4";
            easing.SelectedIndex = linear ? 0 : 1;
            Node node = nodes[name];
            double start = RXCore.Timer.CurrentSeconds;
            Assert.Equal(name, ClickAt(PixelOf(node)));

            Thread.Sleep(100);
            Vis.Update();
            // The clicked node goes from ring 1 to ring 0, its part of the way as the easing says.
            float f = Math.Min(1, (float)((RXCore.Timer.CurrentSeconds - start) / time));
            float t = linear ? f : (float)((Math.Atan((f - 0.5) * 8) + Math.Atan(4)) / (2 * Math.Atan(4)));
            Assert.Equal(1 - t, node.ActualRingIndex, 2);
            Assert.All(nodes.Values, n => Assert.InRange(n.RadialPosition - n.OldRadialPosition, -0.5f, 0.5f));

            Settle();
            Assert.Equal(0, node.ActualRingIndex, 4);
            Assert.All(nodes.Values, n => Assert.Equal(n.RingIndex, n.ActualRingIndex, 4));
        }
    }

    [Fact]
    public void RenderDrawsVisibleLinksLightenedOrInTheirColourAndOneQuadPerVisibleNode()
    {
        Vis.LoadFile(Sample("family.ego"));
        Settle();
        int lines = EngineProbe.Drawn(PrimitiveType.LineList);
        int quads = EngineProbe.Drawn(PrimitiveType.TriangleStrip);
        Vis.Render();
        Assert.Equal(5 * RingLines + 18, EngineProbe.Drawn(PrimitiveType.LineList) - lines);
        Assert.Equal(2 * 12, EngineProbe.Drawn(PrimitiveType.TriangleStrip) - quads);

        // Each link queues its line between its nodes' places for the next RenderBuffer.
        Connection link = Vis.Nodes["9"].Connections[0];
        link.Render();
        RXLine[] queued = RXCore.IMRenderer.Lines.ToArray();
        RXCore.IMRenderer.Lines.Clear();
        Assert.Equal(new[] { link.Node1.RectPosition, link.Node2.RectPosition }, new[] { queued.Single().Pos1, queued.Single().Pos2 });

        // Zoomed in to four rings: Hans on ring 4 and his two links are left out.
        Vis.Zoom(-500);
        lines = EngineProbe.Drawn(PrimitiveType.LineList);
        quads = EngineProbe.Drawn(PrimitiveType.TriangleStrip);
        Vis.Render();
        Assert.Equal(4 * RingLines + 16, EngineProbe.Drawn(PrimitiveType.LineList) - lines);
        Assert.Equal(2 * 11, EngineProbe.Drawn(PrimitiveType.TriangleStrip) - quads);

        // With the quads held back, stream 1 keeps the colours of the last batch of lines drawn:
        // tree links in their own colour, the others lightened to at least 200.
        RXEffect.Lock();
        try
        {
            Vis.Render();
            Assert.Contains(LastLineColour(), new[] { new RXColor(255, 0, 0), new RXColor(0, 0, 255) });
            foreach (Node n in Vis.Nodes.Values)
                foreach (Connection c in n.Connections)
                    c.TreeConnection = false;
            Vis.Render();
            Assert.Contains(LastLineColour(), new[] { new RXColor(255, 200, 200), new RXColor(200, 200, 255) });
        }
        finally
        {
            RXEffect.Unlock();
        }
    }

    private static RXColor LastLineColour()
    {
        int offset, stride;
        RXColor[] colours = (RXColor[])RXCore.RXDevice.GetStreamSource(1, out offset, out stride).Lock(0, LockFlags.None);
        Assert.Single(colours.Distinct());
        return colours[0];
    }
}
