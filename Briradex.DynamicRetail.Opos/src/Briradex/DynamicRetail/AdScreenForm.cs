/*
 * Shows a borderless, always-on-top secondary screen that never takes focus, hosting a WPF
 * AdScreenControl inside a WinForms form. The advertisement area holds either a slideshow of
 * random image files from a folder or a web page. One DispatcherTimer drives both, loading the
 * next image or reloading the page on each tick, and _DisplayMode decides which. Line-display text
 * and an item image can be laid over the advertisement, on top or on the left, and HideLineDisplay
 * restores the plain advertisement. The public Start methods report failure through a bool result
 * and LastErrorText instead of throwing.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Briradex.DynamicRetail.Opos;
using Microsoft.Win32;
using Color = System.Windows.Media.Color;

namespace Briradex.DynamicRetail
{
    internal enum DisplayMode
    {
        None,
        Slideshow,
        Image,
        Video,
        Browser,
        ItemImage
    }
    internal enum LineDisplayVisibility
    {
        None,
        Top,
        Left,
    }

    public class AdScreenForm : System.Windows.Forms.Form
    {
		/// <summary>
		/// Ticks at ApplicationIdle priority, so a slide change or page reload waits until the
		/// dispatcher has no higher-priority work.
		/// </summary>
		DispatcherTimer RefreshTimer = new DispatcherTimer(DispatcherPriority.ApplicationIdle);
	    private string _slideshowPath = "";
		TimeSpan RefreshTimerInterval = TimeSpan.FromSeconds(10);
		Random _slideshowRandomizer = null;
		/// <summary>
		/// Only the Start methods change this, and nothing here resets it to None, so a repeated
		/// Start call for the current mode returns false without applying its new settings.
		/// </summary>
		DisplayMode _DisplayMode = DisplayMode.None;
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Integration.ElementHost elementHost1;
		private global::Briradex.DynamicRetail.Opos.AdScreenControl adScreenControl;
        
        /// <summary>
        /// Left wins when both panels are visible; setting None collapses both, and choosing one
        /// side collapses the other.
        /// </summary>
        private LineDisplayVisibility LineDisplayVisible
        {
            get
            {
                if (adScreenControl.LeftLineDisplayContainer.Visibility == Visibility.Visible)
                    return LineDisplayVisibility.Left;
                else if (adScreenControl.TopLineDisplayText.Visibility == Visibility.Visible)
                    return LineDisplayVisibility.Top;
                else
                    return LineDisplayVisibility.None;
            }
            set
            {
                adScreenControl.LeftLineDisplayContainer.Visibility = value == LineDisplayVisibility.Left ? Visibility.Visible : Visibility.Collapsed;
                adScreenControl.TopLineDisplayText.Visibility = value == LineDisplayVisibility.Top ? Visibility.Visible : Visibility.Collapsed;
            }
        }

		private const int WS_EX_NOACTIVATE = 0x08000000;
		private const int WS_EX_TOPMOST = 0x00000008; /* WS_EX_TOPMOST */
		private const int WS_EX_TOOLWINDOW = 0x00000080;
		private const int WM_MOUSEACTIVATE = 0x0021;
		private const int WM_ACTIVATE = 0x0006;
		private const int MA_NOACTIVATE = 0x0003;
		private const int WM_MOVING = 0x0216; 
		private const int WM_SIZING = 0x0214;

		/// <summary>
		/// Adds no-activate, topmost and tool-window extended styles, so the screen stays above
		/// other windows, does not take focus from the main application and has no taskbar button.
		/// </summary>
		protected override System.Windows.Forms.CreateParams CreateParams
		{
			get
			{
				System.Windows.Forms.CreateParams _parms = base.CreateParams;
				_parms.ExStyle |= WS_EX_NOACTIVATE | WS_EX_TOPMOST | WS_EX_TOOLWINDOW;
				return _parms;
			}
		}

		/// <summary>
		/// Activation messages are answered with MA_NOACTIVATE and kept from the base handler, so
		/// clicking the screen does not activate it; all other messages pass through unchanged.
		/// </summary>
		protected override void WndProc(ref System.Windows.Forms.Message m)
		{
			switch (m.Msg)
			{
				case WM_ACTIVATE:
				case WM_MOUSEACTIVATE:
					m.Result = (IntPtr)MA_NOACTIVATE;
					break;
				default:
					base.WndProc(ref m);
					break;
			}
		}
		/// <summary>
		/// The tick handler is attached only here; the Start methods just set the interval and
		/// start or stop the timer.
		/// </summary>
		public AdScreenForm()
        {
            InitializeComponent();
            RefreshTimer.Tick += RefreshTimerTick;
            _slideshowRandomizer = new Random();
            this.Text = "Dynamic Retail Secondary Screen";
        }

        /// <summary>
        /// Show lines on the LineDisplay and replace the advertisements
        /// </summary>
        /// <param name="lines"></param>
        /// <param name="base64Image"></param>
        public void ShowLineDisplay(string[] lines, string base64Image)
        {
            if (lines == null)
            {
                this.HideLineDisplay();
                return;
            }
            var displayContent = new DisplayContent();
            foreach (var line in lines)
                displayContent.AddLine(line);
            displayContent.SetImage(base64Image);
            this.ShowLineDisplay(displayContent);
        }
        public void ShowLineDisplay(DisplayContent content)
        {
            // DisableProcessing holds off dispatcher processing until the block ends, so the
            // panels are cleared and refilled without other queued work running in between.
            using (adScreenControl.Dispatcher.DisableProcessing())
            {

                // Only non-blank lines count: a panel with none stays collapsed, although a label
                // is still built for every line.
                int count = 0;
                foreach (var line in content.Content)
                {
                    if (!String.IsNullOrEmpty(line?.Text?.Trim()))
                    {
                        count++;
                    }
                }
                adScreenControl.TopLineDisplayText.Children.Clear();
                adScreenControl.LeftLineDisplayText.Children.Clear();
                // Font size follows the form height using integer division, so a 455-pixel form
                // gives 455 / 50 = 9 on the left and 455 / 33 = 13 on top; any other position
                // keeps 14 and leaves both panels' visibility unchanged.
                double fontSize = 14;
                switch (content.Position)
                {
                    case LineDisplayPosition.Left:
                        adScreenControl.TopLineDisplayText.Visibility = Visibility.Collapsed;
                        adScreenControl.LeftLineDisplayContainer.Visibility = count > 0 ? Visibility.Visible : Visibility.Collapsed;
                        fontSize = Height / 50;
                        break;
                    case LineDisplayPosition.Top:
                        adScreenControl.TopLineDisplayText.Visibility = count > 0 ? Visibility.Visible : Visibility.Collapsed;
                        adScreenControl.LeftLineDisplayContainer.Visibility = Visibility.Collapsed;
                        fontSize = Height / 33;
                        break;
                }
                // Without an image, ItemImage keeps its previous visibility and source; the
                // advertisement is collapsed whenever the item image is visible.
                if (content.HasImage)
                {
                    adScreenControl.ItemImage.Visibility = Visibility.Visible;
                    adScreenControl.ItemImage.Source = content.Image;
                }
                adScreenControl.Advertisement.Visibility = adScreenControl.ItemImage.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
                // Lines are walked in reverse and each is inserted at index 0, so the original
                // order returns: for A, B, C, C goes in first, then B before it, then A.
                foreach (var line in content.Content.Reverse())
                {
                    var lineLabel = new Label()
                    {
                        FontSize = fontSize,
                        Content = line.Text
                    };
                    switch (line.Alignment)
                    {
                        case System.Windows.Forms.HorizontalAlignment.Left:
                            lineLabel.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left;
                            break;
                        case System.Windows.Forms.HorizontalAlignment.Center:
                            lineLabel.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
                            break;
                        case System.Windows.Forms.HorizontalAlignment.Right:
                            lineLabel.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right;
                            break;
                    }
                    switch (content.Position)
                    {
                        case LineDisplayPosition.Left:
                            this.adScreenControl.LeftLineDisplayText.Children.Insert(0, lineLabel);
                            break;
                        case LineDisplayPosition.Top:
                            this.adScreenControl.TopLineDisplayText.Children.Insert(0, lineLabel);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// The labels stay in the panels until the next ShowLineDisplay clears them.
        /// </summary>
        public void HideLineDisplay()
        {
            LineDisplayVisible = LineDisplayVisibility.None;
            adScreenControl.ItemImage.Visibility = Visibility.Collapsed;
            adScreenControl.Advertisement.Visibility = Visibility.Visible;
        }

        public string LastErrorText { get; private set; }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "The exception will be handled externally by C/AL Code by analyzing the LastErrorText property if necessary.")]
        public bool StartSlideshow(string imagePath, int seconds)
        {
            try
            {
                // Negative seconds become 0; a call made while already in slideshow mode returns
                // false and keeps the old folder and interval.
                if (seconds < 0)
                    seconds = 0;
                if (_DisplayMode == DisplayMode.Slideshow)
                    return false;
                _DisplayMode = DisplayMode.Slideshow;
                adScreenControl.Slideshow.Visibility = Visibility.Visible;
                adScreenControl.Browser.Visibility = Visibility.Collapsed;
                _slideshowPath = imagePath;
                RefreshTimerInterval = TimeSpan.FromSeconds(seconds);
                RefreshTimer.Interval = RefreshTimerInterval;
                RefreshTimer.Start();
                // Shows the first image at once instead of waiting for the first tick.
                this.StartSlideshow();
                return true;
            }
            catch (Exception e)
            {
                LastErrorText = e.Message;
            }

            return false;
        }

        public void StartBrowser(string webAddress, int refreshInterval)
        {
            // The string is parsed before the guarded overload runs, so an address the Uri
            // constructor rejects throws to the caller instead of landing in LastErrorText; the
            // overload's bool result is dropped.
            this.StartBrowser(new Uri(webAddress), refreshInterval);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "The exception will be handled externally by C/AL Code by analyzing the LastErrorText property if necessary.")]
        public bool StartBrowser(Uri uri, int refreshInterval)
        {
            try
            {
                if (_DisplayMode == DisplayMode.Browser)
                    return false;
                _DisplayMode = DisplayMode.Browser;
                adScreenControl.Browser.Visibility = Visibility.Visible;
                adScreenControl.Slideshow.Visibility = Visibility.Collapsed;
                adScreenControl.Browser.Navigate(uri);
                // A positive interval reloads the page every that many seconds; zero or less stops
                // the timer, so the page loads only once.
                if (refreshInterval > 0)
                {
                    RefreshTimerInterval = TimeSpan.FromSeconds(refreshInterval);
                    RefreshTimer.Interval = RefreshTimerInterval;
                    RefreshTimer.Start();
                }
                else
                    RefreshTimer.Stop();
                return true;
            }
            catch (Exception e)
            {
                LastErrorText = e.Message;
            }

            return false;
        }

		/// <summary>
		/// OnLoad caching reads the whole file during EndInit so no file handle stays open, and
		/// Freeze makes the bitmap read-only; a relative path makes the Uri constructor throw.
		/// </summary>
		private void LoadImage(string imageFileName)
		{
			var bi = new BitmapImage();
			bi.BeginInit();
			bi.UriSource = new Uri(imageFileName, UriKind.Absolute);
			bi.CacheOption = BitmapCacheOption.OnLoad;
			bi.EndInit();
			bi.Freeze();
			this.adScreenControl.Slideshow.Source = bi;
		}

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "The exception will be handled externally by C/AL Code by analyzing the LastErrorText property if necessary.")]
		private bool StartSlideshow()
		{
			try
			{
				// Any exception the tick handler lets through on this first load is recorded in
				// LastErrorText.
				this.RefreshTimerTick(RefreshTimer, new EventArgs());
				return true;
			}
			catch (Exception e)
			{
				LastErrorText = e.Message;
			}
			return false;
		}

		/// <summary>
		/// In slideshow mode a random image file is picked from the folder. The timer stops while
		/// the file is chosen and restarts only after the image loads. Other file types are not
		/// picked. A missing folder, or one without images, leaves the timer running, so it
		/// retries on the next tick.
		/// </summary>
		private void RefreshTimerTick(object sender, EventArgs e)
		{
			switch (_DisplayMode)
			{
				case DisplayMode.Slideshow:
					if (Directory.Exists(_slideshowPath))
					{
						// Files are kept by the MIME type registered for their extension, compared
						// case-insensitively, so image/jpeg passes while an unregistered
						// extension, reported as application/unknown, does not.
						var files = Directory.GetFiles(_slideshowPath).Where(f => GetMimeType(f).StartsWith("IMAGE", StringComparison.OrdinalIgnoreCase)).ToArray();
						if (files.Length == 0)
							break;
					   // Next(n) returns 0 to n - 1, so with 3 files the index is 0, 1 or 2, and
					   // the same image can come up twice in a row.
					   int next = _slideshowRandomizer.Next(files.GetLength(0));
						RefreshTimer.Stop();
						try
						{
							var mimeType = GetMimeType(files[next]).ToUpperInvariant();
							switch (mimeType.Substring(0, 5))
							{
								case "IMAGE":
									LoadImage(files[next]);
									RefreshTimer.Start();
									break;
								case "VIDEO":
									RefreshTimerTick(sender, e);
									break;
								default:
									RefreshTimerTick(sender, e);
									break;
							}
						}
						catch (ArgumentException)
						{
						}
					}
					break;
				case DisplayMode.Browser:
					// Passing true reloads the page without using the cache.
					adScreenControl.Browser.Refresh(true);
					break;
			}
		}

		/// <summary>
		/// Reads the Content Type value under the extension's key in HKEY_CLASSES_ROOT; a missing
		/// key or value gives application/unknown.
		/// </summary>
		private static string GetMimeType(string fileName)
        {
            string mimeType = "application/unknown";
            string ext = Path.GetExtension(fileName);
            var regKey = Registry.ClassesRoot.OpenSubKey(ext);
            if (regKey != null && regKey.GetValue("Content Type") != null)
                mimeType = regKey.GetValue("Content Type").ToString();
            return mimeType;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            if (disposing)
            {
                // The child is read before adScreenControl is cleared so its size handler can
                // still be detached.
                System.Windows.FrameworkElement fe = elementHost1.Child as System.Windows.FrameworkElement;
                this.adScreenControl = null;
                if (fe != null)
                {
                    // Binds a delegate to the host's own childFrameworkElement_SizeChanged by
                    // name; delegates with the same target and method compare equal, so -= removes
                    // the handler the host attached to the child.
                    System.Delegate del = System.Delegate.CreateDelegate(typeof(SizeChangedEventHandler), this.elementHost1, "childFrameworkElement_SizeChanged");
                    fe.SizeChanged -= (SizeChangedEventHandler)del;
                }
                try
                {
                    this.elementHost1.Child = null;
                }
                catch (ObjectDisposedException)
                {
                }
                catch (NullReferenceException)
                {
                } // Weird bug in ElementHost.Child.set
                this.elementHost1.Dispose();
                this.elementHost1.Parent = null;
                this.elementHost1 = null;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// The form is disabled, borderless, topmost and kept out of the taskbar, and the
        /// ElementHost docks to fill it with the AdScreenControl as its child.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AdScreenForm));
            this.elementHost1 = new System.Windows.Forms.Integration.ElementHost();
            this.adScreenControl = new global::Briradex.DynamicRetail.Opos.AdScreenControl();
            this.SuspendLayout();
            this.elementHost1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.elementHost1.Location = new System.Drawing.Point(0, 0);
            this.elementHost1.Name = "elementHost1";
            this.elementHost1.Size = new System.Drawing.Size(795, 455);
            this.elementHost1.TabIndex = 0;
            this.elementHost1.Text = "elementHost";
            this.elementHost1.Child = this.adScreenControl;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(795, 455);
            this.ControlBox = false;
            this.Controls.Add(this.elementHost1);
            this.Enabled = false;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "AdScreenForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Dynamic Retail Secondary Screen";
            this.TopMost = true;
            this.ResumeLayout(false);

        }
    }
}
