/*
 * Collects stateless helpers for the DynamicMobile UI: stretching a bitmap to a new size, disposal
 * that tolerates an already disposed object, modal message boxes, conversion between an integer
 * colour code and a Color, percent-encoding of text, and access to four background bitmaps in the
 * resources. The message-box helpers all show on the default desktop with the resource title. The
 * exception overloads build a text and hand it to the string overload. A failed colour conversion
 * is reported through the same Error path.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using System.Text;
using System.Globalization;
using EvreRex.TransparentControls;
using Briradex.DynamicMobile.Properties;

namespace Briradex.DynamicMobile
{
    /// <summary>
    /// Special routines for the DynamicMobile
    /// </summary>
    public static class General
    {
        #region Things to fix picture-sizes
        /// <summary>
        /// Special resize-routine.
        /// 
        /// From: http://www.aboutdotnet.com/Articles/How_To_Scale_and_Resize_images_Dynamically_in_ASP_Net.aspx
        /// </summary>
        /// <param name="original"></param>
        /// <param name="newWidth"></param>
        /// <param name="newHeight"></param>
        /// <returns></returns>
        public static Bitmap ResizeBitmap(Image original, int newWidth, int newHeight)
        {
            if (original == null)
                throw new ArgumentNullException("original");

            // bmpNew2 holds the bitmap while it is drawn and is cleared only after drawing
            // succeeds, so the finally block disposes it only when an exception left it half
            // built; on success the caller owns the result.
            Bitmap bmpNew = null;
            Bitmap bmpNew2 = null;
            try
            {
                Rectangle originalRect = new Rectangle(0, 0, original.Width, original.Height);
                Rectangle bmpRect = new Rectangle(0, 0, newWidth, newHeight);

                bmpNew2 = new Bitmap(newWidth, newHeight);
                using (Graphics g = Graphics.FromImage(bmpNew2))
                {
                    // The whole source is stretched into the target without keeping the aspect
                    // ratio: resizing 200×100 to 50×50 scales width by 1/4 and height by 1/2.
                    g.DrawImage(original, bmpRect, originalRect, GraphicsUnit.Pixel);
                }

                bmpNew = bmpNew2;
                bmpNew2 = null;
            }
            finally
            {
                if (bmpNew2 != null)
                    bmpNew2.Dispose();
            }

            return bmpNew;
        }
        #endregion

        #region safe-dispose
        /// <summary>
        /// A null object is a no-op, and only ObjectDisposedException is swallowed; any other
        /// exception from Dispose propagates to the caller.
        /// </summary>
        public static void SafeDispose(IDisposable obj)
        {
            if (obj == null)
                return;

            try
            {
                obj.Dispose();
            }
            catch (ObjectDisposedException)
            {
            }
            finally
            {
                obj = null;
            }
        }
        #endregion

        #region Messageboxes
        /// <summary>
        /// Backslashes become line breaks, so one string can carry several lines.
        /// </summary>
        public static DialogResult Error(TransparentPanel parent, string message)
        {
            return MessageBox.Show(message?.Replace(@"\", "\n"), Resources.DynamicMobile, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
        }
        public static DialogResult Error(TransparentPanel parent, Exception ex)
        {
            if (ex != null)
            {
                string s = ex.Message + "\n" + ex.StackTrace;
                return Error(parent, s);
            }
            else
                return DialogResult.None;
        }
        /// <summary>
        /// The shown text is errorText, a line break, then the exception's message and stack trace;
        /// a null ex leaves errorText followed by empty lines.
        /// </summary>
        public static DialogResult Error(TransparentPanel parent, string errorText, Exception ex)
        {
            string s = "";
            Exception innerEx = null;
            if (ex != null)
            {
                s = ex.Message;
                innerEx = ex.InnerException;
            }
            s = s + "\n" + ex?.StackTrace;

            if (string.IsNullOrEmpty(s) && innerEx != null)
            {
                return Error(parent, errorText, innerEx);
            }
            else
            {
                return Error(parent, string.Format(CultureInfo.CurrentCulture, "{0}\r\n{1}", errorText, s));
            }
        }
        public static DialogResult Message(TransparentPanel parent, string text)
        {
            return MessageBox.Show(text, Resources.DynamicMobile, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
        }
        /// <summary>
        /// Passing true makes Yes the default button and false makes No the default; the result is
        /// true only when Yes is chosen.
        /// </summary>
        public static bool Confirm(TransparentPanel panel, string message, bool yes)
        {
            return MessageBox.Show(message?.Replace(@"\", "\n"), Resources.DynamicMobile, MessageBoxButtons.YesNo, MessageBoxIcon.Question, yes ? MessageBoxDefaultButton.Button1 : MessageBoxDefaultButton.Button2, MessageBoxOptions.DefaultDesktopOnly) == DialogResult.Yes;

        }
        public static bool Confirm(TransparentPanel panel, string message)
        {
            return General.Confirm(panel, message, false);
        }
        #endregion

        #region Conversion-routines
        /// <summary>
        /// Negative codes mean Transparent and zero is Black; bits above the lowest three bytes are
        /// dropped, so 16777471 (0x010000FF) gives topByte 1, leaves 255 and yields pure red.
        /// </summary>
        public static Color ConvertColor(int rgb)
        {
            if (rgb < 0)
                return Color.Transparent;

            Color col = Color.White;

            int red = 0;
            int green = 0;
            int blue = 0;
            if (rgb == 0) return Color.Black;
            int topByte = 0;


            try
            {
                topByte = rgb / 256 / 256 / 256;
                rgb -= topByte * 256 * 256 * 256;
                blue = rgb / 256 / 256;
                green = (rgb - blue * 256 * 256) / 256;
                red = rgb - blue * 256 * 256 - green * 256;

                // The lowest byte is red and the highest remaining byte blue. Example: 66051
                // (0x010203) gives R=3, G=2, B=1.
                col = Color.FromArgb(red, green, blue);
            }
            catch (ArgumentException aEx)
            {
                // On error the user sees a message box and the result is Color.FromArgb(0), a
                // fully transparent black, rather than an exception.
                General.Error(null, aEx);
                col = Color.FromArgb(0);
            }

            return col;
        }

        /// <summary>
        /// Inverse of the integer overload with alpha dropped: FromArgb(255, 128, 0) gives 255 +
        /// 128 × 256 = 33023, which converts back to the same red, green and blue. Only a Color
        /// equal to Color.Transparent becomes -1.
        /// </summary>
        public static int ConvertColor(Color color)
        {
            if (color == Color.Transparent)
                return -1;
            else
                return color.R + (color.G * 256) + (color.B * 256 * 256);
        }
        #endregion

        #region Misc
        /// <summary>
        /// Transform a string to a urlfriendly-string
        /// 
        /// From http://stackoverflow.com/questions/1962637/string-that-is-url-safe
        /// 
        /// </summary>
        /// <param name="text">The text to encode.</param>
        /// <returns>Returns an url encoded string.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1055:UriReturnValuesShouldNotBeStrings", Justification = "UrlEncode does not return URL values, it is just exchanging characters to make it url safe for further use as parameter in an url.")]
        public static string UrlEncode(string text)
        {
            // Each UTF-8 byte is handled alone: ASCII letters, digits, '-', '.' and '_' stay, and
            // every other byte becomes %XX in upper-case hex, so a space gives %20 and 'é' (bytes
            // C3 A9) gives %C3%A9.
            StringBuilder builder = new StringBuilder();

            foreach (byte data in Encoding.UTF8.GetBytes(text))
            {
                // The cast keeps the byte value 0–255, and the c < 128 test stops Latin-1 letters
                // such as 0xE9 from passing IsLetterOrDigit.
                char c = (char)data;
                if ((c < 128) && Char.IsLetterOrDigit(c))
                    builder.Append(c);
                else
                    switch (c)
                    {
                        case '-':
                        case '.':
                        case '_':
                            builder.Append(c);
                            break;
                        default:
                            builder.Append(string.Format(CultureInfo.InvariantCulture, "%{0:X2}", (int)c));
                            break;

                    }
            }
            return builder.ToString();
        }
        #endregion

        /// <summary>
        /// Each background property returns the matching bitmap from the resources and caches
        /// nothing itself.
        /// </summary>
        public static Bitmap BackgroundMobileBlack
        {
            get
            {
                return Resources.background_Mobile_black;
            }
        }

        public static Bitmap BackgroundMobileRed
        {
            get
            {
                return Resources.background_Mobile_red;
            }
        }

        public static Bitmap BackgroundMobileGreen
        {
            get
            {
                return Resources.background_Mobile_green;
            }
        }

        public static Bitmap BackgroundMobileBlue
        {
            get
            {
                return Resources.background_Mobile_blue;
            }
        }
    }
}
