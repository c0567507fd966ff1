/*
 * Draws a phone skin around a screen panel that hosts one MobileAppPanel, and turns clicks on the
 * skin and on the toolbars into calls on that app's current form. Transparent labels over the
 * background image's hardware keys map to navigation keys or log-off. A text toolbar and a
 * NavigationToolBar sit in a flow panel docked at the bottom of the screen. LoadApp swaps the
 * hosted app and moves the navigation-event subscription to it. UpdateForm passes new form data to
 * the app and then sets which text buttons show. OnEnableNavigation keeps the navigation toolbar
 * and any data grid's paging in step with the app.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms.VisualStyles;
using EvreRex.ImageControl;
using EvreRex.TButtons;
using EvreRex.TransparentControls;
using Briradex.DynamicMobile.Controls;
using Briradex.DynamicMobile.ControlInfo;
using Briradex.DynamicMobile.ControlData;
using System.Windows.Forms;
using Briradex.DynamicMobile.ThirdPartyControls;

namespace Briradex.DynamicMobile
{
    /// <summary>
    /// Emulator-panel.
    /// </summary>
    /// <remarks></remarks>
    public class MobileFormEmulatorPanel : UserControl
    {
        #region Fields
        /// <summary>
        /// The 240×320 area at (50,45) that stands for the phone display; it holds the app panel
        /// and the bottom toolbars.
        /// </summary>
        private Panel Screen;
        private MobileAppPanel App = null;
        private NavigationToolBar _ToolBar = null;
        private Label ButtonOff;
        private Label ButtonEnter;
        private Label ButtonRight;
        private Label ButtonLeft;
        private Label ButtonDown;
        private Label ButtonUp;
        private ToolStrip toolStrip1;
        private ToolStripButton menuItem_LogOff;
        private ToolStripButton menuItem_Back;
        private ToolStripButton menuItem_Help;
        private FlowLayoutPanel flowLayoutPanel1;
        #endregion

        #region Constructor

        /// <summary>
        /// The navigation toolbar is created and all click handlers are wired only after
        /// InitializeComponent, so every control they refer to already exists.
        /// </summary>
        public MobileFormEmulatorPanel()
        {
            this.InitializeComponent();
            _ToolBar = new NavigationToolBar();
            _ToolBar.GripStyle = ToolStripGripStyle.Hidden;
            _ToolBar.Dock = DockStyle.Bottom;

            this.toolStrip1.Items.Add(menuItem_LogOff);
            this.toolStrip1.Items.Add(menuItem_Back);
            this.toolStrip1.Items.Add(menuItem_Help);

            this.menuItem_LogOff.Click += new System.EventHandler(this.LogOffClick);
            this.menuItem_Back.Click += new System.EventHandler(this.BackClick);
            this.menuItem_Help.Click += new System.EventHandler(this.HelpClick);
            _ToolBar.ItemClicked += new ToolStripItemClickedEventHandler(ToolBarItemClicked);

            flowLayoutPanel1.Controls.Add(this.toolStrip1);
            flowLayoutPanel1.Controls.Add(_ToolBar);
        }

        /// <summary>
        /// Forwards the clicked item's Tag as a command string to the app; an item whose Tag is not
        /// a string passes null.
        /// </summary>
        private void ToolBarItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            if(e.ClickedItem != null)
            {
                this.App.ClickToolBar(e.ClickedItem.Tag as string);
            }
        }
        #endregion

        #region UpdateInterface
        /// <summary>
        /// Command to refresh the form from the soap-command.
        /// </summary>
        /// <param name="info">Mobile form Datainfo</param>
        /// <param name="reason">Back reason</param>
        /// <remarks></remarks>
        public void UpdateForm(MobileFormDataInfo info, SendBackReason reason)
        {
            // The app updates first so that CurrentForm is the form for the new data before its
            // help and back flags set button visibility; LogOff stays shown from the first update
            // on.
            App.UpdateForm(info, reason);
            this.menuItem_Help.Visible = this.App.CurrentForm.FormInfo.HasHelpText;
            this.menuItem_LogOff.Visible = true;
            this.menuItem_Back.Visible = this.App.CurrentForm.FormInfo.HasBackButton;
        }
        private void LogOffClick(object sender, EventArgs e)
        {
            this.App.CurrentForm.LogOffClick(sender, e);
        }
        private void BackClick(object sender, EventArgs e)
        {
            this.App.CurrentForm.BackClick(sender, e);
        }
        private void HelpClick(object sender, EventArgs e)
        {
            this.App.CurrentForm.HelpClick(sender, e);
        }
        #endregion

        #region Interface stuff
        /// <summary>
        /// Lays out the 340×534 skin: transparent labels placed over key areas of the background
        /// image act as hardware buttons, and all three text buttons start hidden until UpdateForm
        /// runs.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MobileFormEmulatorPanel));
            this.Screen = new Panel();
            this.flowLayoutPanel1 = new FlowLayoutPanel();
            this.toolStrip1 = new ToolStrip();
            this.App = new MobileAppPanel();
            this.menuItem_LogOff = new ToolStripButton();
            this.menuItem_Back = new ToolStripButton();
            this.menuItem_Help = new ToolStripButton();
            this.ButtonOff = new Label();
            this.ButtonEnter = new Label();
            this.ButtonRight = new Label();
            this.ButtonLeft = new Label();
            this.ButtonDown = new Label();
            this.ButtonUp = new Label();
            this.Screen.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // Screen
            // 
            this.Screen.Controls.Add(this.flowLayoutPanel1);
            this.Screen.Controls.Add(this.App);
            this.Screen.Location = new Point(50, 45);
            this.Screen.Name = "Screen";
            this.Screen.Size = new Size(240, 320);
            this.Screen.TabIndex = 1;
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.AutoSize = true;
            this.flowLayoutPanel1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.flowLayoutPanel1.Controls.Add(this.toolStrip1);
            this.flowLayoutPanel1.Dock = DockStyle.Bottom;
            this.flowLayoutPanel1.Location = new Point(0, 295);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new Size(240, 25);
            this.flowLayoutPanel1.TabIndex = 4;
            // 
            // toolStrip1
            // 
            this.toolStrip1.Dock = DockStyle.Bottom;
            this.toolStrip1.GripStyle = ToolStripGripStyle.Hidden;
            this.toolStrip1.Location = new Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new Size(102, 25);
            this.toolStrip1.TabIndex = 3;
            this.toolStrip1.Text = "menuStrip";
            // 
            // App
            // 
            this.App.BackColor = System.Drawing.SystemColors.Control;
            this.App.BackgroundImage = null;
            this.App.Dock = DockStyle.Fill;
            this.App.Location = new Point(0, 0);
            this.App.Name = "App";
            this.App.Size = new Size(240, 320);
            this.App.TabIndex = 0;
            this.App.Theme = null;
            //
            // menuItem_LogOff
            //
            this.menuItem_LogOff.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.menuItem_LogOff.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.menuItem_LogOff.Name = "menuItem_LogOff";
            this.menuItem_LogOff.Size = new System.Drawing.Size(49, 22);
            this.menuItem_LogOff.Text = "LogOff";
            this.menuItem_LogOff.Visible = false;
            // 
            // menuItem_Back
            // 
            this.menuItem_Back.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.menuItem_Back.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.menuItem_Back.Name = "menuItem_Back";
            this.menuItem_Back.Size = new System.Drawing.Size(36, 22);
            this.menuItem_Back.Text = "Back";
            this.menuItem_Back.Visible = false;
            // 
            // menuItem_Help
            // 
            this.menuItem_Help.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.menuItem_Help.Image = ((System.Drawing.Image)(resources.GetObject("menuItem_Help.Image")));
            this.menuItem_Help.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.menuItem_Help.Name = "menuItem_Help";
            this.menuItem_Help.Size = new System.Drawing.Size(36, 22);
            this.menuItem_Help.Text = "Help";
            this.menuItem_Help.Visible = false;
            // 
            // ButtonOff
            // 
            this.ButtonOff.BackColor = Color.Transparent;
            this.ButtonOff.Location = new Point(255, 18);
            this.ButtonOff.Name = "ButtonOff";
            this.ButtonOff.Size = new Size(35, 20);
            this.ButtonOff.TabIndex = 2;
            this.ButtonOff.Click += new EventHandler(this.ButtonOffClick);
            // 
            // ButtonEnter
            // 
            this.ButtonEnter.BackColor = Color.Transparent;
            this.ButtonEnter.Location = new Point(152, 438);
            this.ButtonEnter.Name = "ButtonEnter";
            this.ButtonEnter.Size = new Size(35, 36);
            this.ButtonEnter.TabIndex = 3;
            this.ButtonEnter.Click += new EventHandler(ButtonEnterClick);
            // 
            // ButtonRight
            // 
            this.ButtonRight.BackColor = Color.Transparent;
            this.ButtonRight.Location = new Point(190, 438);
            this.ButtonRight.Name = "ButtonRight";
            this.ButtonRight.Size = new Size(24, 36);
            this.ButtonRight.TabIndex = 4;
            this.ButtonRight.Click += new EventHandler(ButtonRightClick);
            // 
            // ButtonLeft
            // 
            this.ButtonLeft.BackColor = Color.Transparent;
            this.ButtonLeft.Location = new Point(125, 438);
            this.ButtonLeft.Name = "ButtonLeft";
            this.ButtonLeft.Size = new Size(24, 36);
            this.ButtonLeft.TabIndex = 5;
            this.ButtonLeft.Click += new EventHandler(ButtonLeftClick);
            // 
            // ButtonDown
            // 
            this.ButtonDown.BackColor = Color.Transparent;
            this.ButtonDown.Location = new Point(152, 477);
            this.ButtonDown.Name = "ButtonDown";
            this.ButtonDown.Size = new Size(35, 23);
            this.ButtonDown.TabIndex = 6;
            this.ButtonDown.Click += new EventHandler(ButtonDownClick);
            // 
            // ButtonUp
            // 
            this.ButtonUp.BackColor = Color.Transparent;
            this.ButtonUp.Location = new Point(152, 415);
            this.ButtonUp.Name = "ButtonUp";
            this.ButtonUp.Size = new Size(35, 23);
            this.ButtonUp.TabIndex = 7;
            this.ButtonUp.Click += new EventHandler(ButtonUpClick);
            // 
            // MobileFormEmulatorPanel
            // 
            this.BackColor = Color.Transparent;
            this.BackgroundImage = ((Image)(resources.GetObject("$this.BackgroundImage")));
            this.BackgroundImageLayout = ImageLayout.Center;
            this.Controls.Add(this.ButtonUp);
            this.Controls.Add(this.ButtonDown);
            this.Controls.Add(this.ButtonLeft);
            this.Controls.Add(this.ButtonRight);
            this.Controls.Add(this.ButtonEnter);
            this.Controls.Add(this.ButtonOff);
            this.Controls.Add(this.Screen);
            this.DoubleBuffered = true;
            this.Name = "MobileFormEmulatorPanel";
            this.Size = new Size(340, 534);
            this.Screen.ResumeLayout(false);
            this.Screen.PerformLayout();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);

        }

        public void LoadApp(MobileAppPanel app)
        {
            if (app == null)
                throw new ArgumentNullException("app");

            // Any earlier app panel is detached, unsubscribed and, unless it is the one loaded
            // again, disposed, so only the new one fills the screen.
            foreach (Control c in this.Screen.Controls)
            {
                if (c is MobileAppPanel)
                {
                    c.Parent = null;
                    ((MobileAppPanel)c).OnEnableNavigation -= OnEnableNavigation;
                    if (c != app)
                        c.Dispose();
                }
            }

            Screen.Controls.Add(app);
            App = app;
            // Because the loop above unsubscribed any hosted app, including this one, reloading
            // the same app does not attach the handler twice.
            App.OnEnableNavigation += OnEnableNavigation;
        }

        /// <summary>
        /// Does nothing once the panel is disposed. Layout is suspended while the navigation
        /// toolbar's enabled state changes. When the sender is a DynamicDataGrid its page numbers
        /// are set too, and its parent is repainted after layout resumes so the new paging shows.
        /// </summary>
        private void OnEnableNavigation(object sender, PageNavigationEventArgs e)
        {
            if (!IsDisposed)
            {
                SuspendLayout();
                ToolBarNavigation = e.Navigation;

                DynamicDataGrid grid = sender as DynamicDataGrid;
                if(grid != null)
                {
                    grid.SetPagingInfo(e.CurrentPage, e.MaxPage);
                }
                ResumeLayout(true);
                if(grid != null) grid.Parent.Invalidate();
            }
        }

        /// <summary>
        /// Pass-through to the navigation toolbar's NavigationEnabled; the panel keeps no copy of
        /// its own.
        /// </summary>
        private NavigationEnabled ToolBarNavigation
        {
            get{
                return _ToolBar.NavigationEnabled;
            }
            set
            {
                _ToolBar.NavigationEnabled = value;
            }
        }

        /// <summary>
        /// Button off clicked.
        /// </summary>
        /// <remarks></remarks>
        private void ButtonOffClick(object sender, EventArgs e)
        {
            // The Off key acts like the LogOff toolbar button.
            App.CurrentForm.LogOffClick(sender, e);
        }
        /// <summary>
        /// Button clicked.
        /// </summary>
        /// <remarks></remarks>
        private void ButtonEnterClick(object sender, EventArgs e)
        {
            // Each key label sends its key along with the SequenceId of the current form's
            // PreviousRecord; Enter maps to Keys.Return.
            MobileFormPanel p = App.CurrentForm;
            p.ProcessNavigationEvent(sender, new NavigateEventArgs(Keys.Return, p.PreviousRecord.SequenceId));
        }
        /// <summary>
        /// Button clicked.
        /// </summary>
        /// <remarks></remarks>
        private void ButtonRightClick(object sender, EventArgs e)
        {
            MobileFormPanel p = App.CurrentForm;
            p.ProcessNavigationEvent(sender, new NavigateEventArgs(Keys.Right, p.PreviousRecord.SequenceId));
        }
        /// <summary>
        /// Button clicked.
        /// </summary>
        /// <remarks></remarks>
        private void ButtonLeftClick(object sender, EventArgs e)
        {
            MobileFormPanel p = App.CurrentForm;
            p.ProcessNavigationEvent(sender, new NavigateEventArgs(Keys.Left, p.PreviousRecord.SequenceId));
        }
        /// <summary>
        /// Button clicked.
        /// </summary>
        /// <remarks></remarks>
        private void ButtonDownClick(object sender, EventArgs e)
        {
            MobileFormPanel p = App.CurrentForm;
            p.ProcessNavigationEvent(sender, new NavigateEventArgs(Keys.Down, p.PreviousRecord.SequenceId));
        }
        /// <summary>
        /// Button clicked.
        /// </summary>
        /// <remarks></remarks>
        private void ButtonUpClick(object sender, EventArgs e)
        {
            MobileFormPanel p = App.CurrentForm;
            p.ProcessNavigationEvent(sender, new NavigateEventArgs(Keys.Up, p.PreviousRecord.SequenceId));
        }
        #endregion
    }
}
