/*
 * Holds the serializable look of a touch-screen element (colors, font, border, corner style,
 * gradient and an optional background image) and turns it into WPF values such as Thickness,
 * CornerRadius and brushes. The background image is kept as encoded bytes, which are the image
 * data that gets serialized. A nested static cache, keyed by the MD5 hex of those bytes, builds a
 * Drawing.Bitmap, a BitmapImage and an ImageBrush the first time each is requested. Equal images
 * share one cache entry across all instances. Each instance keeps only the key, and rebuilds it
 * from the bytes when it is empty or no longer in the cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Drawing = System.Drawing;
using Media = System.Windows.Media;

namespace Briradex.TouchScreen.Controls
{
    [Serializable()]
    public class AppearanceInfo
    {
        public double BorderWidth { get; set; }
        /// <summary>
        /// Encoded image bytes. Non-null means an image is set, and this buffer is what
        /// serialization carries.
        /// </summary>
        private byte[] _BackgroundImageBuffer;
        /// <summary>
        /// The cache key is not serialized. After deserialization it is missing, and
        /// BackgroundImageHash recomputes it from the buffer.
        /// </summary>
        [NonSerialized()]
        private string _BackgroundImageHash = string.Empty;
        public double FontSize { get; set; }
        public string FontName { get; set; }
        public Boolean Bold { get; set; }
        public Boolean Italic { get; set; }
        public int ForeColor { get; set; }
        public int BackColor { get; set; }
        public GradientEffect GradientEffect { get; set; }
        public CornerAppearance CornerAppearance { get; set; }

        public AppearanceInfo() : base()
        {
            ForeColor = 0;  // Black
            BackColor = -1; // Transparent
            BorderWidth = 2;
            FontSize = 16;
            FontName = "Tahoma";
            Bold = false;
            Italic = false;
            GradientEffect = GradientEffect.None;
            CornerAppearance = CornerAppearance.Rounded;
        }


        /// <summary>
        /// Uses the same width on all four sides, so BorderWidth 2 gives a Thickness of 2 on left,
        /// top, right and bottom.
        /// </summary>
        public System.Windows.Thickness BorderThickness
        {
            get 
            {
                return new System.Windows.Thickness(this.BorderWidth);
            }
        }

        public System.Windows.CornerRadius CornerRadius
        {
            get
            {
                // Rounded gives a radius of 4 on every corner, while Rectangle and any other value
                // give square corners.
                switch(this.CornerAppearance) 
                {
                    case CornerAppearance.Rectangle:
                        return new System.Windows.CornerRadius(0.0);
                    case CornerAppearance.Rounded:
                        return new System.Windows.CornerRadius(4.0);
                    default:
                        return new System.Windows.CornerRadius(0.0);
                }
            }
        }

        #region Background Image

        public Boolean HasBackgroundImage
        {
            get
            {
                // Tests the bytes rather than the key, so a deserialized instance whose key has
                // not been rebuilt yet still reports its image.
                return (_BackgroundImageBuffer != null);
            }
        }

        public Drawing.Bitmap BackgroundImage
        {
            get
            {
                if (_BackgroundImageBuffer == null)
                {
                    return null;
                }
                else
                {
                    // Goes through BackgroundImageHash so the cache entry is re-created if needed.
                    // The Bitmap returned is the cached instance, shared with every other holder
                    // of the same image bytes.
                    return BitmapImageCache.GetDrawingImage(BackgroundImageHash);
                }

            }
            set
            {
                if (value == null)
                {
                    // Null clears both the bytes and the key, so HasBackgroundImage turns false
                    // and BackgroundBrush falls back to the color brush.
                    _BackgroundImageBuffer = null;
                    _BackgroundImageHash = string.Empty;
                }
                else
                {
                    using (System.IO.MemoryStream stream = new System.IO.MemoryStream())
                    {
                        // Saving in the image's own RawFormat keeps the source encoding; an image
                        // made in memory has no encoder for its format and is saved as PNG. The
                        // buffer becomes the serialized form and also the key for the cache.
                        value.Save(stream, value.RawFormat.Guid == Drawing.Imaging.ImageFormat.MemoryBmp.Guid ? Drawing.Imaging.ImageFormat.Png : value.RawFormat);
                        _BackgroundImageBuffer = stream.ToArray();
                        // Registers the bytes right away. Identical bytes from another instance
                        // produce the same key and reuse that entry.
                        _BackgroundImageHash = BitmapImageCache.AddToCache(_BackgroundImageBuffer);
                    }
                }
            }
        }

        private string BackgroundImageHash
        {
            get
            {
                // The key is rebuilt when it is null or empty, as after deserialization, or when
                // the static cache no longer holds it, as after Clear. With no buffer the key
                // stays empty, and every cache lookup then returns null.
                if (string.IsNullOrEmpty(_BackgroundImageHash))
                {
                    if (_BackgroundImageBuffer != null)
                        _BackgroundImageHash = BitmapImageCache.AddToCache(_BackgroundImageBuffer);
                }
                else if (!BitmapImageCache.ContainsHash(_BackgroundImageHash))
                    _BackgroundImageHash = BitmapImageCache.AddToCache(_BackgroundImageBuffer);
                return _BackgroundImageHash;
            }
        }

        #endregion

        #region Media brushes and colors


        public Media.Brush BackgroundBrush
        {
            get
            {
                if (_BackgroundImageBuffer != null)
                {
                    // When an image is set, its cached brush takes precedence over BackColor and
                    // GradientEffect.
                    return BitmapImageCache.GetBrush(this.BackgroundImageHash);
                }
                else
                    return this.BackgroundColorBrush;
            }
        }

        public Media.Brush BackgroundColorBrush
        {
            get
            {
                // Any negative BackColor, such as the default -1, means transparent and skips the
                // gradient conversion.
                if (this.BackColor < 0)
                    return Media.Brushes.Transparent;
                else
                    return Tools.General.ConvertToGradientColorBrush(this.BackColor, (int)this.GradientEffect); ;
            }
        }

        public Media.Brush ForegroundBrush
        {
            get
            {
                return Tools.General.ConvertToSolidColorBrush(this.ForeColor);
            }
        }

        public Media.Imaging.BitmapImage BackgroundBitmapImage
        {
            get
            {
                // Returns null when there is no image, since an empty key matches no entry.
                return BitmapImageCache.GetBitmapImage(BackgroundImageHash);
            }
        }

        #endregion

        /// <summary>
        /// A static, process-wide map from the MD5 hex of image bytes to an entry, shared by every
        /// AppearanceInfo. Entries are only added here, and only Clear removes them.
        /// </summary>
        internal static class BitmapImageCache
        {
            private static Dictionary<String, BitmapImageCacheEntry> _BitmapImageCache = new Dictionary<string, BitmapImageCacheEntry>(20);

            public static string AddToCache(byte[] value)
            {
                if (value == null)
                    return String.Empty;

                // Equal byte arrays give the same key. The first entry made for those bytes is
                // kept, and later duplicates just get its key back.
                String key = BitmapImageCacheEntry.CreateHashCode(value);
                if (!_BitmapImageCache.ContainsKey(key))
                    _BitmapImageCache.Add(key, new BitmapImageCacheEntry(value));
                return key;
            }

            public static bool ContainsHash(string hash)
            {
                return (_BitmapImageCache.ContainsKey(hash));
            }

            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "For future use")]
            public static void Clear()
            {
                _BitmapImageCache?.Clear();
            }

            public static Brush GetBrush(string hash)
            {
                // An empty or unknown key returns null instead of throwing; the two getters below
                // follow the same rule.
                if(!String.IsNullOrEmpty(hash))
                    if (_BitmapImageCache.ContainsKey(hash))
                        return _BitmapImageCache[hash].ImageBrush;
                return null;
            }

            public static BitmapImage GetBitmapImage(string hash)
            {
                if (!String.IsNullOrEmpty(hash))
                    if (_BitmapImageCache.ContainsKey(hash))
                        return _BitmapImageCache[hash].BitmapImage;
                return null;
            }

            public static Drawing.Bitmap GetDrawingImage(string hash)
            {
                if (!String.IsNullOrEmpty(hash))
                    if (_BitmapImageCache.ContainsKey(hash))
                        return _BitmapImageCache[hash].DrawingImage;
                return null;
            }

            /// <summary>
            /// Holds one image's bytes and builds each of its three representations on first
            /// access, then keeps them for later calls.
            /// </summary>
            private class BitmapImageCacheEntry : IDisposable
            {
                private Drawing.Bitmap _DrawingImage = null;
                private BitmapImage _BitmapImage = null;
                private Brush _ImageBrush = null;
                private byte[] _Bytes = null;

                public BitmapImageCacheEntry(byte[] value)
                {
                    Bytes = value;
                }

                [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification = "A Byte[] is a valid presentation of streamed content and should not be considered a performance issue.")]
                public byte[] Bytes
                {
                    get
                    {
                        return _Bytes;
                    }
                    set
                    {
                        // This is a reference comparison. Assigning a different array drops the
                        // built Bitmap, BitmapImage and brush, so they are rebuilt from the new
                        // bytes.
                        if (_Bytes != value)
                        {
                            _Bytes = value;
                            _DrawingImage = null;
                            _BitmapImage = null;
                            _ImageBrush = null;
                        }
                    }
                }

                public static string CreateHashCode(byte[] value)
                {
                    String key = "";
                    using (MD5 md5 = MD5.Create())
                    {
                        byte[] md5result = md5.ComputeHash(value);
                        // The MD5 digest of the bytes is turned into hex text by ToHexString, and
                        // that text serves as the cache key.
                        key = Tools.General.ToHexString(md5result);
                    }
                    return key;
                }

                public Brush ImageBrush
                {
                    get
                    {
                        if (_ImageBrush == null)
                            _ImageBrush = new ImageBrush(this.BitmapImage);
                        return _ImageBrush;
                    }
                }

                public BitmapImage BitmapImage
                {
                    get
                    {
                        if (_BitmapImage == null)
                        {
                            if (Bytes == null)
                            {
                                throw new NotSupportedException("Bytes are not defined.");
                            }
                            _BitmapImage = new BitmapImage();
                            using (System.IO.MemoryStream stream = new System.IO.MemoryStream(Bytes))
                            {
                                _BitmapImage.BeginInit();
                                // OnLoad reads the whole stream during EndInit, which lets the
                                // stream be disposed when the using block ends.
                                _BitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                                _BitmapImage.StreamSource = stream;
                                _BitmapImage.EndInit();
                                // Freezing makes the image read-only and usable from threads other
                                // than the one that created it.
                                _BitmapImage.Freeze();
                            }
                        }
                        return _BitmapImage;
                    }
                }

                public Drawing.Bitmap DrawingImage
                {
                    get
                    {
                        if (_DrawingImage == null)
                        {
                            if (Bytes == null)
                                throw new NotSupportedException("Bytes are not defined.");
                            using (System.IO.MemoryStream stream = new System.IO.MemoryStream())
                            {
                                stream.Write(Bytes, 0, Bytes.Length);
                                // Read from the start; the copy no longer needs the stream, which
                                // is disposed when the block ends.
                                stream.Position = 0;
                                using (Drawing.Bitmap image = new Drawing.Bitmap(stream))
                                    _DrawingImage = new Drawing.Bitmap(image);
                            }
                        }
                        return _DrawingImage;
                    }
                }

                #region IDisposable Support
                private bool disposedValue = false;

                /// <summary>
                /// Disposes only the Drawing.Bitmap, because the BitmapImage and the brush are not
                /// disposable.
                /// </summary>
                protected virtual void Dispose(bool disposing)
                {
                    if (!disposedValue)
                    {
                        if (disposing)
                        {
                            if (_DrawingImage != null)
                                _DrawingImage.Dispose();
                        }
                        disposedValue = true;
                    }
                }
                public void Dispose()
                {
                    Dispose(true);
                }
                #endregion
            }
        }
    }
}
