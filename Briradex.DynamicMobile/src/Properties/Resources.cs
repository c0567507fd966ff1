/*
 * Gives typed access to the library's localized strings and pictures through one ResourceManager
 * that is created on first use. Each string property looks up its key in Culture. Each picture
 * property goes through GetBitmap, which returns the bitmap from the resources when there is one.
 * When there is none, it hands back a blank bitmap of the requested size, created once per name
 * and then reused, so picture lookups do not return null.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Resources;

namespace Briradex.DynamicMobile.Properties
{
    /// <summary>
    /// Strings and pictures of the library, read from Properties/Resources.resx. A picture the
    /// resources do not hold is a blank (transparent) placeholder.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// Created on first read of ResourceManager without a lock; two threads reading it first at
        /// once may each build a manager, and the last assignment stays.
        /// </summary>
        private static ResourceManager resourceMan;
        /// <summary>
        /// Keyed by resource name, so every read of the same missing picture returns the same
        /// Bitmap instance; entries are never removed.
        /// </summary>
        private static readonly Dictionary<string, Bitmap> placeholders = new Dictionary<string, Bitmap>();

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("Briradex.DynamicMobile.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        /// <summary>
        /// Null, the default, makes each lookup use the thread's current UI culture, as
        /// ResourceManager does for a null culture.
        /// </summary>
        internal static CultureInfo Culture { get; set; }

        /// <summary>
        /// GetString returns null for a key the resources lack, so callers can get null text.
        /// </summary>
        internal static string DynamicMobile { get { return ResourceManager.GetString("DynamicMobile", Culture); } }
        internal static string OK { get { return ResourceManager.GetString("OK", Culture); } }
        internal static string Cancel { get { return ResourceManager.GetString("Cancel", Culture); } }
        internal static string MenuItemLogoff { get { return ResourceManager.GetString("MenuItemLogoff", Culture); } }
        internal static string MenuItemBack { get { return ResourceManager.GetString("MenuItemBack", Culture); } }
        internal static string MenuItemHelp { get { return ResourceManager.GetString("MenuItemHelp", Culture); } }
        internal static string LogOffConfirm { get { return ResourceManager.GetString("LogOffConfirm", Culture); } }

        /// <summary>
        /// The width and height only size the placeholder; a picture found in the resources keeps
        /// its own size. For example, a missing "Next" yields a 34x34 blank.
        /// </summary>
        internal static Bitmap background_Mobile_black { get { return GetBitmap("background_Mobile_black", 240, 320); } }
        internal static Bitmap background_Mobile_blue { get { return GetBitmap("background_Mobile_blue", 240, 320); } }
        internal static Bitmap background_Mobile_green { get { return GetBitmap("background_Mobile_green", 240, 320); } }
        internal static Bitmap background_Mobile_red { get { return GetBitmap("background_Mobile_red", 240, 320); } }
        internal static Bitmap background_Mobile_white { get { return GetBitmap("background_Mobile_white", 240, 320); } }
        internal static Bitmap First { get { return GetBitmap("First", 34, 34); } }
        internal static Bitmap Previous { get { return GetBitmap("Previous", 34, 34); } }
        internal static Bitmap Next { get { return GetBitmap("Next", 34, 34); } }
        internal static Bitmap Last { get { return GetBitmap("Last", 34, 34); } }
        internal static Bitmap Filter { get { return GetBitmap("Filter", 34, 34); } }
        internal static Bitmap Button { get { return GetBitmap("Button", 16, 16); } }
        internal static Bitmap Checkbox { get { return GetBitmap("Checkbox", 16, 16); } }
        internal static Bitmap Codebox { get { return GetBitmap("Codebox", 16, 16); } }
        internal static Bitmap DatePicker { get { return GetBitmap("DatePicker", 16, 16); } }
        internal static Bitmap Label { get { return GetBitmap("Label", 16, 16); } }
        internal static Bitmap LinkLabel { get { return GetBitmap("LinkLabel", 16, 16); } }
        internal static Bitmap NumericUpDown { get { return GetBitmap("NumericUpDown", 16, 16); } }
        internal static Bitmap Picturebox { get { return GetBitmap("Picturebox", 16, 16); } }
        internal static Bitmap RadioButton { get { return GetBitmap("RadioButton", 16, 16); } }
        internal static Bitmap Scanbox { get { return GetBitmap("Scanbox", 16, 16); } }
        internal static Bitmap Textbox { get { return GetBitmap("Textbox", 16, 16); } }

        private static Bitmap GetBitmap(string name, int width, int height)
        {
            // The "as" cast turns both a missing entry and a non-bitmap object into null, so
            // either case falls through to the placeholder.
            Bitmap bitmap = ResourceManager.GetObject(name, Culture) as Bitmap;
            if (bitmap != null)
                return bitmap;
            // The lock keeps the lookup and the Add together; without it, two threads could both
            // miss the same name, and the second Add would throw on the duplicate key.
            lock (placeholders)
            {
                if (!placeholders.TryGetValue(name, out bitmap))
                {
                    bitmap = new Bitmap(width, height);
                    placeholders.Add(name, bitmap);
                }
            }
            return bitmap;
        }
    }
}
