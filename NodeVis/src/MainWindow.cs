using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using RXEngine;

namespace NodeVis
{
    /// <summary>
    /// The main window: a render panel for VisBase, a menu, a search box, the options and a legend.
    /// Every control passes straight on to one of VisBase's public calls.
    /// </summary>
    public class MainWindow : Form
    {
        public MainWindow()
        {
            // Node reads AnimationTime, Animation and RingDist through this, so it is made before
            // anything loads.
            mVisBase = new VisBase();

            Text = "NodeVis";
            ClientSize = new Size(1000, 700);

            // The panel is added first, so it is docked last and fills what the others leave.
            mRenderPanel = new Panel();
            mRenderPanel.Dock = DockStyle.Fill;
            mRenderPanel.MouseDown += new MouseEventHandler(OnRenderPanelMouseDown);
            mRenderPanel.MouseMove += new MouseEventHandler(OnRenderPanelMouseMove);
            mRenderPanel.MouseWheel += new MouseEventHandler(OnRenderPanelMouseWheel);
            Controls.Add(mRenderPanel);

            mLegend = new FlowLayoutPanel();
            mLegend.Dock = DockStyle.Right;
            mLegend.Width = 160;
            mLegend.FlowDirection = FlowDirection.TopDown;
            mLegend.WrapContents = false;
            mLegend.AutoScroll = true;
            Controls.Add(mLegend);

            FlowLayoutPanel options = new FlowLayoutPanel();
            options.Dock = DockStyle.Top;
            options.AutoSize = true;

            mSearchBox = new TextBox();
            mSearchBox.Width = 160;
            mSearchBox.KeyDown += new KeyEventHandler(OnSearchBoxKeyDown);
            options.Controls.Add(mSearchBox);

            Button searchButton = new Button();
            searchButton.Text = "Search";
            searchButton.Click += new EventHandler(OnSearchClick);
            options.Controls.Add(searchButton);

            mAnimateTransition = new CheckBox();
            mAnimateTransition.Text = "Animate transition";
            mAnimateTransition.AutoSize = true;
            mAnimateTransition.Checked = mVisBase.AnimateTransition;
            mAnimateTransition.CheckedChanged += new EventHandler(OnAnimateTransitionChanged);
            options.Controls.Add(mAnimateTransition);

            mRebuildTree = new CheckBox();
            mRebuildTree.Text = "Rebuild tree";
            mRebuildTree.AutoSize = true;
            mRebuildTree.Checked = mVisBase.RebuildTree;
            mRebuildTree.CheckedChanged += new EventHandler(OnRebuildTreeChanged);
            options.Controls.Add(mRebuildTree);

            Label timeLabel = new Label();
            timeLabel.Text = "Animation time (s):";
            timeLabel.AutoSize = true;
            timeLabel.Anchor = AnchorStyles.Left;
            options.Controls.Add(timeLabel);

            // At 0 seconds the easing would divide by zero, so the time starts at 0.1.
            mAnimationTime = new NumericUpDown();
            mAnimationTime.DecimalPlaces = 1;
            mAnimationTime.Increment = 0.1m;
            mAnimationTime.Minimum = 0.1m;
            mAnimationTime.Maximum = 10;
            mAnimationTime.Width = 60;
            mAnimationTime.Value = (decimal)mVisBase.AnimationTime;
            mAnimationTime.ValueChanged += new EventHandler(OnAnimationTimeChanged);
            options.Controls.Add(mAnimationTime);

            // The items are in the order of the Animation values.
            mEasing = new ComboBox();
            mEasing.DropDownStyle = ComboBoxStyle.DropDownList;
            mEasing.Items.Add("Linear");
            mEasing.Items.Add("ArcTan");
            mEasing.SelectedIndex = (int)mVisBase.Animation;
            mEasing.SelectedIndexChanged += new EventHandler(OnEasingChanged);
            options.Controls.Add(mEasing);
            Controls.Add(options);

            StatusStrip statusBar = new StatusStrip();
            mStatusLabel = new ToolStripStatusLabel();
            statusBar.Items.Add(mStatusLabel);
            Controls.Add(statusBar);

            MenuStrip menu = new MenuStrip();
            ToolStripMenuItem file = new ToolStripMenuItem("&File");
            file.DropDownItems.Add(new ToolStripMenuItem("&Open...", null, new EventHandler(OnOpenClick)));
            file.DropDownItems.Add(new ToolStripMenuItem("&Random graph", null, new EventHandler(OnRandomGraphClick)));
            file.DropDownItems.Add(new ToolStripMenuItem("E&xit", null, new EventHandler(OnExitClick)));
            menu.Items.Add(file);
            MainMenuStrip = menu;
            Controls.Add(menu);

            // Shown also while the window is not the active one, as under Xvfb, where no window
            // manager makes it active.
            mToolTip = new ToolTip();
            mToolTip.ShowAlways = true;

            // About 60 frames a second.
            mTimer = new Timer();
            mTimer.Interval = 16;
            mTimer.Tick += new EventHandler(OnTimerTick);
        }

        /// <summary>
        /// The window has its handle here, so the engine can start on the panel.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (!mVisBase.Init(mRenderPanel, this))
            {
                Close();
                return;
            }
            // VisBase.Resize needs the camera that Init made.
            mRenderPanel.Resize += new EventHandler(OnRenderPanelResize);
            mTimer.Start();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            mTimer.Stop();
            base.OnFormClosed(e);
        }

        /// <summary>
        /// Lists each group's name on its colour, in place of the previous legend.
        /// </summary>
        public void showLegend(Dictionary<string, RXColor> colors)
        {
            while (mLegend.Controls.Count > 0)
            {
                mLegend.Controls[0].Dispose();
            }
            foreach (KeyValuePair<string, RXColor> entry in colors)
            {
                Label label = new Label();
                label.Text = entry.Key;
                label.Width = 130;
                label.BackColor = Color.FromArgb(entry.Value.r, entry.Value.g, entry.Value.b);
                // Light text on dark colours, so the name stays readable.
                label.ForeColor = (entry.Value.r + entry.Value.g + entry.Value.b < 384) ? Color.White : Color.Black;
                mLegend.Controls.Add(label);
            }
        }

        private void OnTimerTick(object sender, EventArgs e)
        {
            mVisBase.Update();
            mVisBase.Render();
        }

        private void OnOpenClick(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "Graphs (*.ego;*.xml)|*.ego;*.xml";
            if (dialog.ShowDialog(this) == DialogResult.OK)
            {
                mVisBase.LoadFile(dialog.FileName);
            }
            dialog.Dispose();
        }

        private void OnRandomGraphClick(object sender, EventArgs e)
        {
            mVisBase.GenerateRandomNodes(100, 150);
        }

        private void OnExitClick(object sender, EventArgs e)
        {
            Close();
        }

        private void OnRenderPanelMouseDown(object sender, MouseEventArgs e)
        {
            // The wheel goes to the control with the focus.
            mRenderPanel.Focus();
            mStatusLabel.Text = mVisBase.Click(ToDeviceX(e.X), ToDeviceY(e.Y));
        }

        private void OnRenderPanelMouseMove(object sender, MouseEventArgs e)
        {
            string text = mVisBase.Hover(ToDeviceX(e.X), ToDeviceY(e.Y));
            // Setting the same text again would restart the tool tip on every move.
            if (text != mToolTip.GetToolTip(mRenderPanel))
            {
                mToolTip.SetToolTip(mRenderPanel, text);
            }
        }

        private void OnRenderPanelMouseWheel(object sender, MouseEventArgs e)
        {
            mVisBase.Zoom(-e.Delta);
        }

        private void OnRenderPanelResize(object sender, EventArgs e)
        {
            mVisBase.Resize(mRenderPanel.ClientSize.Width, mRenderPanel.ClientSize.Height);
        }

        /// <summary>
        /// Panel pixels to -1..1 from left to right; Click and Hover negate y themselves.
        /// </summary>
        private float ToDeviceX(int x)
        {
            return 2.0f * x / mRenderPanel.ClientSize.Width - 1;
        }

        private float ToDeviceY(int y)
        {
            return 2.0f * y / mRenderPanel.ClientSize.Height - 1;
        }

        private void OnSearchClick(object sender, EventArgs e)
        {
            mVisBase.searchNode(mSearchBox.Text);
        }

        private void OnSearchBoxKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                mVisBase.searchNode(mSearchBox.Text);
                e.SuppressKeyPress = true;
            }
        }

        private void OnAnimateTransitionChanged(object sender, EventArgs e)
        {
            mVisBase.AnimateTransition = mAnimateTransition.Checked;
        }

        private void OnRebuildTreeChanged(object sender, EventArgs e)
        {
            mVisBase.RebuildTree = mRebuildTree.Checked;
        }

        private void OnAnimationTimeChanged(object sender, EventArgs e)
        {
            mVisBase.AnimationTime = (float)mAnimationTime.Value;
        }

        private void OnEasingChanged(object sender, EventArgs e)
        {
            mVisBase.Animation = (Animation)mEasing.SelectedIndex;
        }

        /// <summary>
        /// The one VisBase, made by the latest window.
        /// </summary>
        public static VisBase VisBase
        {
            get { return mVisBase; }
        }

        private static VisBase mVisBase;
        private Panel mRenderPanel;
        private FlowLayoutPanel mLegend;
        private TextBox mSearchBox;
        private CheckBox mAnimateTransition;
        private CheckBox mRebuildTree;
        private NumericUpDown mAnimationTime;
        private ComboBox mEasing;
        private ToolStripStatusLabel mStatusLabel;
        private ToolTip mToolTip;
        private Timer mTimer;
    }
}
