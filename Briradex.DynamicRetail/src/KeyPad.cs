/*
 * Shows a numeric keypad form for a COM caller and runs each modal dialog on its own thread, so
 * the caller's call returns at once. Each instance keeps one form and the thread showing it.
 * Opening while that form is hidden waits for the old thread to end, then shows the same form
 * again. Resize and close notifications go through one private static KeyPad: while a keypad is
 * open, each instance subscribes its handlers there, and those handlers raise the instance's own
 * events. lastKeyPadbounds holds the last bounds, set either by DPI-scaled arguments or by the
 * user's last resize.
 */
using System;

namespace Briradex.DynamicRetail
{
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.ComSourceInterfaces(typeof(IKeyPadEvents))]
    [System.Runtime.InteropServices.Guid("ABE236DF-2D88-4000-B113-E8478BCE49FF")]
    public class KeyPad : IKeyPad
    {
        public event DesktopBoundsChanged DesktopBoundsChanged;
        public event KeyPadClosed KeyPadClosed;

        /// <summary>
        /// Created on the keypad thread and read from the caller's thread; null means no keypad is
        /// open, and CloseKeyPad sets it back to null.
        /// </summary>
        private NumericKeypad keypadform;
        private System.Threading.Thread keypadthread;

        /// <summary>
        /// Empty until SetRelativeSize runs or the user resizes the form; read by
        /// GetLastKeyPadDesktopBounds and applied again when the form is reshown.
        /// </summary>
        System.Drawing.Rectangle lastKeyPadbounds = new System.Drawing.Rectangle();

        public KeyPad()
        {
        }

        public void OpenKeyPad(int style, int xPos, int yPos, int width, int height)
        {
            if (keypadform == null)
            {
                // ShowDialog blocks until the form is closed or hidden, so it runs on this thread
                // and not on the caller's.
                keypadthread = new System.Threading.Thread(() =>
                    {
                        keypadform = new NumericKeypad(style);

                        // Negative coordinates are clamped to 0 only when a positive size is
                        // given; with (-5, 10, 0, 100) nothing is applied and the form keeps its
                        // default size and position.
                        if (width > 0 && height > 0)
                        {
                            if (xPos < 0)
                            {
                                xPos = 0;
                            }

                            if (yPos < 0)
                            {
                                yPos = 0;
                            }

                            keypadform.SetSize(xPos, yPos, width, height);
                        }

                        // Subscribed once on the shared static instance; CloseKeyPad removes them.
                        KeyPadEvent.DesktopBoundsChanged -= new DesktopBoundsChanged(KeyPadEvent_DesktopBoundsChanged);
                        KeyPadEvent.DesktopBoundsChanged +=new DesktopBoundsChanged(KeyPadEvent_DesktopBoundsChanged);
                        KeyPadEvent.KeyPadClosed -= new KeyPadClosed(KeyPadEvent_KeyPadClosed);
                        KeyPadEvent.KeyPadClosed += new KeyPadClosed(KeyPadEvent_KeyPadClosed);
                        // These handlers sit on the form itself and pass its events on through the
                        // static instance.
                        keypadform.ResizeEnd += new EventHandler(keypadform_ResizeEnd);
                        keypadform.FormClosed +=new System.Windows.Forms.FormClosedEventHandler(keypadform_FormClosed);

                        keypadform.ShowDialog();
                    });

                keypadthread.Start();
                // new a thread to open a key pad form
            }
            else
            {
                if (!keypadform.Visible)
                {
                    // Closed or hidden, the form's thread ends; once it has, the form is shown again
                    // on a new thread of its own, so that the COM caller is not blocked, unless
                    // CloseKeyPad has let it go meanwhile.
                    System.Threading.Thread formerthread = keypadthread;
                    NumericKeypad form = keypadform;
                    keypadthread = new System.Threading.Thread(() =>
                        {
                            formerthread.Join();
                            if (keypadform == form)
                                form.ShowDialog();
                        });
                    keypadthread.Start();
                }
            }
        }

        void keypadform_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
        {
            // Goes through the static instance so its handler raises KeyPadClosed; after CloseKeyPad
            // no handler may be left there.
            KeyPadEvent.KeyPadClosed?.Invoke();
        }

        /// <summary>
        /// Raises this instance's KeyPadClosed; a missing subscriber or any exception from a
        /// subscriber is swallowed.
        /// </summary>
        void KeyPadEvent_KeyPadClosed()
        {
            try
            {
                KeyPadClosed();
            }
            catch (NullReferenceException)
            {
            }
            catch (Exception)
            {
            }
        }

        public void OpenKeyPadRelative(int style, int xPosInMM, int yPosInMM, int widthInMM, int heightInMM)
        {
            if (keypadform == null)
            {
                // The bounds are computed on the caller's thread before the form thread starts, so
                // they refer to the window in the foreground at call time.
                SetRelativeSize(xPosInMM, yPosInMM, widthInMM, heightInMM);

                try
                {
                    keypadthread = new System.Threading.Thread(() =>
                        {
                            keypadform = new NumericKeypad(style);
                            // An empty Size for MaximumSize means no limit, so the computed bounds
                            // are not capped.
                            keypadform.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
                            keypadform.BackColor = System.Drawing.Color.White;
                            keypadform.MaximumSize = new System.Drawing.Size();
                            keypadform.SetSize(lastKeyPadbounds);

                            // This path routes only the bounds event; no close notification is
                            // subscribed here.
                            KeyPadEvent.DesktopBoundsChanged -= new DesktopBoundsChanged(KeyPadEvent_DesktopBoundsChanged);
                            KeyPadEvent.DesktopBoundsChanged += new DesktopBoundsChanged(KeyPadEvent_DesktopBoundsChanged);
                            keypadform.ResizeEnd += new EventHandler(keypadform_ResizeEnd);
                            keypadform.ShowDialog();
                        });

                        keypadthread.Start();
                }
                catch (Exception ex)
                {
                    General.ShowExceptionMessage(ex);
                }
            }
            else
            {
                if (!keypadform.Visible)
                {
                    // As in OpenKeyPad: shown again on a new thread once the form's thread has ended.
                    System.Threading.Thread formerthread = keypadthread;
                    NumericKeypad form = keypadform;
                    keypadthread = new System.Threading.Thread(() =>
                        {
                            formerthread.Join();
                            if (keypadform == form)
                            {
                                form.BringToFront();
                                form.SetSize(lastKeyPadbounds);
                                form.ShowDialog();
                            }
                        });
                    keypadthread.Start();
                }
            }
        }

        /// <summary>
        /// Sets the key pad relative size.
        /// </summary>
        /// <param name="xPosInMM">x position in mm.</param>
        /// <param name="yPosInMM">y position in mm.</param>
        /// <param name="widthInMM">width in mm.</param>
        /// <param name="heightInMM">height in mm.</param>
        public void SetRelativeSize(int xPosInMM, int yPosInMM, int widthInMM, int heightInMM)
        {
            try
            {
                int posX = 0;
                int posY = 0;
                int width = 0;
                int height = 0;
                // The reference window is whichever window is in the foreground at this moment.
                System.IntPtr mainWindow = General.GetForegroundWindow();
                System.Drawing.Graphics graphics = System.Drawing.Graphics.FromHwnd(mainWindow);
                double dpi_x = graphics.DpiX;
                System.Drawing.Rectangle mainRectangle = new System.Drawing.Rectangle();

                General.GetWindowRect(mainWindow, ref mainRectangle);

                // scala shrinks only the size, which then gets 3.5 border widths added, while each
                // position loses one border width.
                double scala = 0.87;
                int borderWidth = 2;

                // The origin depends on which child windows are found: a navigation pane gives X
                // equal to its width and Y equal to its top; otherwise a toolbar gives Y equal to
                // its bottom with X at the main window's left; with neither, the main window's
                // top-left is used.
                System.IntPtr navPane = General.FindChildWindow(mainWindow, "C/SIDE NavPane", null);
                System.IntPtr toolBar = General.FindChildWindow(mainWindow, "C/SIDE Glued", "Toolbar");

                posX = mainRectangle.X;
                posY = mainRectangle.Y;

                if (navPane != System.IntPtr.Zero)
                {
                    System.Drawing.Rectangle nav = new System.Drawing.Rectangle();
                    General.GetWindowRect(navPane, ref nav);
                    posX = nav.Width;
                    posY = nav.Top;

                }
                else if (toolBar != System.IntPtr.Zero)
                {
                    System.Drawing.Rectangle tool = new System.Drawing.Rectangle();
                    General.GetWindowRect(toolBar, ref tool);
                    posY = tool.Bottom;
                }


                // At 96 DPI, 2540 adds 96 - 2 = 94 pixels; a width of 5080 gives 192 * 0.87 + 7 =
                // 174.04, which rounds to 174. The horizontal DPI scales both axes.
                posX += Convert.ToInt32(xPosInMM * dpi_x / 2540) - borderWidth;
                posY += Convert.ToInt32(yPosInMM * dpi_x / 2540) - borderWidth;
                width = Convert.ToInt32((widthInMM * dpi_x / 2540) * scala + 3.5 * borderWidth);
                height = Convert.ToInt32((heightInMM * dpi_x / 2540) * scala + 3.5 * borderWidth);

                lastKeyPadbounds = new System.Drawing.Rectangle(posX, posY, width, height);
            }
            catch (Exception ex)
            {
                General.ShowExceptionMessage(ex);
            }
        }

        

        void keypadform_ResizeEnd(object sender, EventArgs e)
        {
            // The form's bounds become the last bounds, so a later reshow or query uses the size
            // the user chose.
            lastKeyPadbounds = ((System.Windows.Forms.Form)sender).DesktopBounds;
            KeyPadEvent.DesktopBoundsChanged?.Invoke(lastKeyPadbounds.X, lastKeyPadbounds.Y, lastKeyPadbounds.Width, lastKeyPadbounds.Height);
        }

        void KeyPadEvent_DesktopBoundsChanged(int xPos, int yPos, int width, int height)
        {
            try
            {
                // With no subscriber the event is null and the NullReferenceException is
                // swallowed; other exceptions pass back to the code that raised the resize.
                DesktopBoundsChanged(xPos, yPos, width, height);
            }
            catch (NullReferenceException)
            {
            }
        }

        public void GetLastKeyPadDesktopBounds(ref int xPos, ref int yPos, ref int width, ref int height)
        {

            // All four values are 0 until bounds have been set.
            xPos = lastKeyPadbounds.X;
            yPos = lastKeyPadbounds.Y;
            width = lastKeyPadbounds.Width;
            height = lastKeyPadbounds.Height;
        }

        public void CloseKeyPad()
        {
            try
            {
                if (keypadform != null)
                {
                    if (!keypadform.IsHandleCreated)
                    {
                        // If the form thread has not created the handle yet, this waits 300 ms
                        // once before hiding; there is no second check.
                        System.Threading.Thread.Sleep(300);
                    }
                    keypadform.Hide();
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Always cleared, so the next open builds a new form on a new thread even if the
                // hide failed. The next open subscribes to the shared static instance again.
                keypadform = null;
                KeyPadEvent.DesktopBoundsChanged -= new DesktopBoundsChanged(KeyPadEvent_DesktopBoundsChanged);
                KeyPadEvent.KeyPadClosed -= new KeyPadClosed(KeyPadEvent_KeyPadClosed);
            }
        }

        public bool Visible
        {
            get
            {
                // False when no form exists.
                return keypadform != null && keypadform.Visible;
            }
            set
            {
                if (keypadform != null)
                {
                    if (value)
                    {
                        keypadform.Visible = true;
                        // The bounds are applied after showing, so the form returns to its last
                        // position and size.
                        keypadform.SetSize(lastKeyPadbounds);
                    }
                    else
                    {
                        keypadform.Visible = false;
                    }
                }
            }
        }

        /// <summary>
        /// Reads the colour of one screen pixel by copying it into a 1x1 bitmap.
        /// </summary>
        private static System.Drawing.Color GetPixel(System.Drawing.Point position)
        {
            System.Drawing.Color color;
            using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(1, 1))
            {
                using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bmp))
                {
                    graphics.CopyFromScreen(position, new System.Drawing.Point(0, 0), new System.Drawing.Size(1, 1));
                }
                color = bmp.GetPixel(0, 0);
            }
            return color;
        }

        /// <summary>
        /// Every instance subscribes to this one object's events, so a resize or close on any
        /// keypad form reaches every instance subscribed at that moment.
        /// </summary>
        private static KeyPad KeyPadEvent = new KeyPad();
    }

}
