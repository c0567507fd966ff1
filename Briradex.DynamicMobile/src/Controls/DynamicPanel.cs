/*
 * Hosts dynamic controls in a filled, scrolling panel and moves focus among them. OnResize scales
 * every child against a 240x320 base and then shifts it down by the shared
 * Settings.VerticalOffset. GetClosestControl chooses a target by geometry for arrow navigation,
 * and for Next and Enter it defers to GetNextFocusableControl, which walks the child order through
 * GetNextControl. ActiveControl caches the last focused child, so it still has a value after focus
 * leaves the panel's children.
 */
namespace Briradex.DynamicMobile.Controls
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    using EvreRex.Common.Drawing;
    using EvreRex.TransparentControls;

    /// <summary>
    /// Panel hosting the dynamic controls of a form
    /// </summary>
    public class DynamicPanel : TPanelVista
    {
        /// <summary>
        /// Control that was last focused
        /// </summary>
        private DynamicUserControl _ActiveControl = null;

        /// <summary>
        /// Last size handled by OnResize. It starts empty, so the first resize to a real size
        /// triggers scaling.
        /// </summary>
        private Size LastSize = Size.Empty;

        /// <summary>
        /// Initializes a new instance of the DynamicPanel class.
        /// </summary>
        public DynamicPanel()
        {
            this.Dock = DockStyle.Fill;
            this.AutoScroll = true;
            this.GradientBackground = new InkColor(Color.White, Color.Empty, Color.Empty, Color.Gray);
            this.Opacity = 0;
        }

        /// <summary>
        /// Processes the OnResize event
        /// </summary>
        /// <param name="e">An EventArgs that contains the event data.</param>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Children are rescaled and shifted only when the size really differs from the last
            // one handled, so repeated resize events at the same size do not move them again.
            if (!LastSize.Equals(this.Size))
            {
                LastSize = this.Size;
                // Scale factors are relative to a 240x320 layout; for example, a 480x640 panel
                // gives 2.0 by 2.0.
                SizeF scale = new SizeF((float)this.Size.Width / 240, (float)this.Size.Height / 320);
                int count = this.Controls.Count;
                // Every child is cast to DynamicUserControl, so any other child type would throw
                // InvalidCastException here.
                for (int i = 0; i < count; i++)
                {
                    ((DynamicUserControl)this.Controls[i]).ScaleControl(scale);
                    ((DynamicUserControl)this.Controls[i]).Top += Settings.VerticalOffset;
                }
            }
        }

        /// <summary>
        /// Adds the control to the panel
        /// </summary>
        /// <param name="control">Control to add</param>
        public void AddControl(Control control)
        {
            // Setting Parent adds the control to this panel's Controls collection, which fixes its
            // position in the navigation order.
            control.Parent = this;
        }

        /// <summary>
        /// Removes the control from its parent
        /// </summary>
        /// <param name="control">Control to remove</param>
        public static void RemoveControl(Control control)
        {
            // Clearing Parent takes the control out of whichever collection holds it, not only
            // this panel.
            control.Parent = null;
        }

        /// <summary>
        /// Invalidates the area around the control
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "For future use")]
        private void InvalidateControl(Control control, bool invalidateChildren)
        {
            if (control != null)
            {
                Rectangle bounds = control.Bounds;
                // Each side grows by 10 pixels; for example, a 50x20 control at (10,10) gives a
                // 70x40 area at (0,0).
                bounds.Inflate(10, 10);
                this.Invalidate(bounds);
                if (invalidateChildren)
                {
                    int count = this.Controls.Count;
                    for (int i = 0; i < count; i++)
                    {
                        Control c = this.Controls[i];
                        // Each child overlapping the grown area is repainted, the control itself
                        // included.
                        if (c.Bounds.IntersectsWith(bounds))
                            c.Invalidate();
                    }
                }
            }
        }

        /// <summary>
        /// Returns the control following or preceding the given one
        /// </summary>
        private DynamicUserControl GetNextControl(DynamicUserControl control, bool forward)
        {
            int tabIndex = 0;
            if (control == null)
            {
                // A null start becomes -1, so a forward step lands on the first child and a
                // backward step on the last.
                tabIndex = -1;
            }
            else
            {
                tabIndex = this.Controls.IndexOf(control);
            }

            if (forward)
            {
                // IndexOf yields at most Count - 1, so this always increments; stepping from the
                // last child reaches Count, which the check below turns into null, so forward
                // walking stops instead of wrapping.
                if (tabIndex < this.Controls.Count)
                {
                    tabIndex++;
                }
                else
                {
                    tabIndex = 0;
                }
            }
            else
            {
                // Backward from the first child, or from a control not in the panel, wraps to the
                // last child.
                if (tabIndex > 0)
                {
                    tabIndex--;
                }
                else
                {
                    tabIndex = this.Controls.Count - 1;
                }
            }

            if (tabIndex > this.Controls.Count - 1)
            {
                return null;
            }

            // A child that is not a DynamicUserControl comes back as null, which the caller treats
            // as the end of the walk.
            return this.Controls[tabIndex] as DynamicUserControl;
        }

        /// <summary>
        /// Returns the next control that can receive the focus
        /// </summary>
        private DynamicUserControl GetNextFocusableControl(DynamicUserControl control, bool forward)
        {
            DynamicUserControl result = control;

            // Steps through children until one can take focus, returns null at the end of the
            // forward order, and stops when the walk comes back to the start.
            do
            {
                result = this.GetNextControl(result, forward);
                if (result == null)
                {
                    return null;
                }

                bool focusable = false;

                // Only text boxes that are enabled and not read-only, enabled check boxes and
                // enabled buttons qualify; every other type is skipped.
                DynamicTextBox dynamicTextBox = result as DynamicTextBox;
                if (dynamicTextBox != null)
                {
                    focusable = !dynamicTextBox.ReadOnly && dynamicTextBox.Enabled;
                }

                if (!focusable)
                {
                DynamicCheckBox dynamicCheckBox = result as DynamicCheckBox;
                if (dynamicCheckBox != null)
                {
                    focusable = dynamicCheckBox.Enabled;
                }
                }

                if (!focusable)
                {
                DynamicButton dynamicButton = result as DynamicButton;
                if (dynamicButton != null)
                {
                    focusable = dynamicButton.Enabled;
                }
                }

                if (focusable)
                {
                    return result;
                }
            }
            while (result != control);

            // Reached only after wrapping back to the start, so the starting control itself is
            // returned.
            return result;
        }

        /// <summary>
        /// Returns the selectable control closest to the given one in the direction of the navigation
        /// </summary>
        public DynamicUserControl GetClosestControl(DynamicUserControl fromControl, Navigation navigation)
        {
            // The whole client area is the search zone when there is no start control.
            Rectangle zone = this.ClientRectangle;
            DynamicUserControl closestFocusable = fromControl;

            int minDistance = int.MaxValue;
            if (fromControl != null)
            {
                switch (navigation)
                {
                    case Navigation.Down:
                        // A strip below the control, as wide as it, down to the panel bottom; for
                        // example, Left 10, Bottom 50, Width 100 in a 300-high panel gives
                        // (10,50,100,250).
                        zone = new Rectangle(fromControl.Left, fromControl.Bottom, fromControl.Width, this.Height - fromControl.Bottom);
                        break;
                    case Navigation.Up:
                        zone = new Rectangle(fromControl.Left, 0, fromControl.Width, fromControl.Top);
                        break;
                    case Navigation.Left:
                        zone = new Rectangle(0, fromControl.Top, fromControl.Left, fromControl.Height);
                        break;
                    case Navigation.Right:
                        zone = new Rectangle(fromControl.Right, fromControl.Top, this.Width - fromControl.Right, fromControl.Height);
                        break;
                    case Navigation.Next:
                    case Navigation.Enter:
                        // Next and Enter follow the child order rather than geometry.
                        return GetNextFocusableControl(fromControl, true);
                }//// switch (navigation)
            }

            int count = this.Controls.Count;
            for (int i = 0; i < count; i++)
            {
                Control c = this.Controls[i];
                DynamicUserControl dynamicControl = c as DynamicUserControl;
                if (dynamicControl != null)
                {
                    if (dynamicControl.Selectable && !(dynamicControl == fromControl))
                    {
                        int myDistance = int.MaxValue;
                        if (fromControl == null)
                        {
                            // With no start control, the topmost selectable child wins.
                            myDistance = dynamicControl.Top;
                        }
                        else
                        {
                            if (dynamicControl.Bounds.IntersectsWith(zone))
                            {
                                switch (navigation)
                                {
                                    case Navigation.Down:
                                        // Distance is the gap between the facing edges, taken as
                                        // absolute so overlapping controls still rank.
                                        myDistance = Math.Abs(fromControl.Bottom - dynamicControl.Top);
                                        break;
                                    case Navigation.Up:
                                        myDistance = Math.Abs(fromControl.Top - dynamicControl.Bottom);
                                        break;
                                    case Navigation.Left:
                                        myDistance = Math.Abs(fromControl.Left - dynamicControl.Right);
                                        break;
                                    case Navigation.Right:
                                        myDistance = Math.Abs(fromControl.Right - dynamicControl.Left);
                                        break;
                                }
                            }
                        }

                        // The strict comparison keeps the earlier child in Controls order when
                        // distances tie.
                        if (myDistance < minDistance)
                        {
                            minDistance = myDistance;
                            closestFocusable = dynamicControl;
                        }

                        // With no start control, this still returns a selectable child when no
                        // distance was found; with a start control the variable is never null, so
                        // a zone with no hit returns the start unchanged.
                        if (closestFocusable == null)
                        {
                            closestFocusable = dynamicControl;
                        }
                    }////if(dynamicControl.Selectable)
                }////if(dynamicControl)
            }////for

            return closestFocusable;
        }

        /// <summary>
        /// Gets or sets the focused control of the panel
        /// </summary>
        public virtual DynamicUserControl ActiveControl
        {
            get
            {
                // The focused child wins and is cached; with none focused, the last cached control
                // is returned.
                int count = this.Controls.Count;
                for (int i = 0; i < count; i++)
                {
                    DynamicUserControl dynamicControl = this.Controls[i] as DynamicUserControl;
                    if (dynamicControl != null)
                    {
                        if (dynamicControl.Focused)
                        {
                            _ActiveControl = dynamicControl;
                            return dynamicControl;
                        }
                    }
                }

                return _ActiveControl;
            }

            set
            {
                // The comparison goes through the getter, so it reflects the real focus before the
                // field is changed.
                if (this.ActiveControl == value)
                {
                    return;
                }

                this.SuspendLayout();
                // The field is set before Focus, so the getter returns the new control even if
                // focusing fails.
                _ActiveControl = value;
                if (value != null)
                {
                    value.Focus();
                }

                this.ResumeLayout();
            }
        }

        /// <summary>
        /// Sends the control to the front and then shows it.
        /// </summary>
        public new void Show()
        {
            if (this.Parent is Form)
            {
                // Directly on a form, the top is placed so that the client area ends at 320; for
                // example, a client height of 280 gives Top 40.
                this.Top = 320 - this.ClientSize.Height;
            }
            
            base.Show();
        }

        public string SentByCommand { get; set; }
        public string SentByControl { get; set; }
    }

}
