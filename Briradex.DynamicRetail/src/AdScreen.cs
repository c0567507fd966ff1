using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace Briradex.DynamicRetail
{
    /// <summary>
    /// This class provides access to the BA63 second display adscreen.
    /// It shows a slideshow and/or the lineDisplay.
    /// 
    /// The lineDisplay and slideShow are managed by the AdScreen. By default the lineDisplay has priority.
    /// When the lineDisplay is cleared, the screen returns to the slideShow.
    /// </summary>
    [Guid("ABE236DF-2D88-4000-B133-E8478BCE49FF")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [ComSourceInterfaces("Briradex.DynamicRetail.IAdScreenEvents")]
    public class AdScreen : IAdScreen
    {
        #region events
        /// <summary>
        /// AdCreenClosed event
        /// </summary>
        public event AdScreenClosed AdScreenClosed;
        #endregion
        #region fields

        /// <summary>
        /// The last non-primary screen found; null when only one monitor is attached.
        /// </summary>
        private System.Windows.Forms.Screen _secondaryScreen = null;
        private AdScreenForm _adscreenWindow = null;
        private bool _adscreenWindowStarted = false;
        private bool _adscreenWindowStarting = false;
        #endregion

        #region public methods

        public AdScreen()
        {
        }

        /// <summary>
        /// Opens the adscreen window in the correct location
        /// </summary>
        /// <returns></returns>
        public bool OpenScreen(string SlideShowDirectory, int Interval)
        {
            // Returns whether a window was created. With no secondary monitor it returns false,
            // and the form is never created.
            if (!_adscreenWindowStarting)
            {
                // Get the screen info
                Screen[] screens = Screen.AllScreens;

                if (_adscreenWindow == null)
                {
                    // Each non-primary screen gets its own form. Only the last one stays
                    // referenced, so with three monitors the earlier windows cannot be closed
                    // through this object.
                    foreach (Screen screen in screens)
                    {
                        // Find the secondary screen and show the message on it.
                        if (screen.Primary == false)
                        {
                            // Grab the properties of the second monitor.					
                            _secondaryScreen = screen;
                            _adscreenWindow = new AdScreenForm();
                            _adscreenWindow.BackColor = System.Drawing.Color.Black;
                            _adscreenWindow.Enabled = true;
                            _adscreenWindow.FormClosed += new FormClosedEventHandler(_adscreenWindow_FormClosed);
                            _adscreenWindow.Show();
                            // Bounds are set after Show so the form is moved onto the secondary
                            // monitor's area.
                            _adscreenWindow.Bounds = _secondaryScreen.Bounds;
                            _adscreenWindowStarted = true;
                            _adscreenWindow.StartSlideshow(SlideShowDirectory, Interval);
                        }
                    }
                }
                else
                {
                    return true;
                }
            }
            return _adscreenWindowStarted;
        }

        /// <summary>
        /// Closes the adscreen window
        /// </summary>
        public void CloseScreen()
        {
            // Does nothing if OpenScreen never created a window. After this call, OpenScreen can
            // create a new one.
            if (_adscreenWindowStarted)
            {
                _adscreenWindow.Close();
                _adscreenWindow.Dispose();
                _adscreenWindow = null;
                _adscreenWindowStarted = false;
            }
        }

        private void _adscreenWindow_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (AdScreenClosed != null) AdScreenClosed();
        }
        #endregion
        #region viewer methods

        public void ShowLineDisplay(string line1, string line2, string line3, string line4, string itemImagePath)
        {
            if (_adscreenWindow != null)
            {
                // Null and empty strings both count as empty. When all four lines are empty, the
                // slideshow is shown again instead of a blank display.
                if(string.IsNullOrEmpty(line1) && string.IsNullOrEmpty(line2) && string.IsNullOrEmpty(line3) && string.IsNullOrEmpty(line4))
                {
                    // if all lines are empty, we should not display the linedisplay at all, so just clean it up and don't call show
                    HideLineDisplay();
                }
                else
                {
                    // Pads all four lines to the longest one. For example, "Milk" and "Total 2.50"
                    // both become 10 characters, and a null line becomes 10 spaces.
                    int MaxLength = 0;

                    string[] Lines = { line1, line2, line3, line4 };

                    foreach (string s in Lines)
                    {
                        if (s != null && s.Length > MaxLength)
                        {
                            MaxLength = s.Length;
                        }
                    }

                    // lines must be padded to ensure that very line starts a new line.
                    for (int i = 0; i < Lines.GetLength(0); i++)
                    {
                        Lines[i] = (Lines[i] ?? string.Empty).PadRight(MaxLength);
                    }

                    // The form takes the item image as base64, so the file is read here; no
                    // path shows no image.
                    _adscreenWindow.ShowLineDisplay(Lines, string.IsNullOrEmpty(itemImagePath) ? null : Convert.ToBase64String(System.IO.File.ReadAllBytes(itemImagePath)));
                }
            }
        }

        /// <summary>
        /// Does nothing while no screen is open, as ShowLineDisplay.
        /// </summary>
        public void HideLineDisplay()
        {
            if (_adscreenWindow != null)
            {
                _adscreenWindow.HideLineDisplay();
            }
        }
        #endregion
    }
}
