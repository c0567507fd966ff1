/*
 * Holds what a line display should show: an ordered list of text lines, each with a horizontal
 * alignment, plus optional raw image bytes and a position. Callers fill it through AddLine and
 * SetImage, and renderers read Content and Image. Image bytes stay undecoded and become a frozen
 * WPF bitmap on each read of Image, so the serializable state is only strings, enums and bytes.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using System.Windows.Media.Imaging;

namespace Briradex.DynamicRetail.Opos
{
    [Serializable]
    public class DisplayContent
    {
        /// <summary>
        /// Lines keep insertion order, which is the order they are shown in.
        /// </summary>
        private List<DisplayContentLine> _List = new List<DisplayContentLine>(2);
        private byte[] _Image = null;
        public BitmapImage Image
        {
            get
            {
                if (HasImage)
                {
                    // A new bitmap is decoded from the stored bytes on every read, so repeated
                    // reads repeat the decode.
                    BitmapImage image = new BitmapImage();

                    using (MemoryStream msImage = new MemoryStream(_Image))
                    {
                        image.BeginInit();
                        // OnLoad makes the decoder read the whole stream during EndInit, which is
                        // needed because the MemoryStream is disposed when the using block ends.
                        image.CacheOption = BitmapCacheOption.OnLoad;
                        image.StreamSource = msImage;
                        image.EndInit();
                        // Freezing makes the bitmap immutable so it can be used on a thread other
                        // than the one that built it.
                        image.Freeze();
                    }

                    return image;
                }
                else
                    return null;
            }
        }
        public LineDisplayPosition Position { get; set; }

        public bool HasImage
        {
            get
            {
                return _Image != null;
            }
        }

        public ReadOnlyCollection<DisplayContentLine> Content
        {
            get
            {
                // The wrapper is a live read-only view, not a snapshot, so later AddLine or
                // ClearContent calls show through it.
                return new ReadOnlyCollection<DisplayContentLine>(_List);
            }
        }

        public DisplayContent() { }

        public void SetImage(string base64Image)
        {
            // Null or empty clears the image; other text must be valid Base64, or Convert throws
            // FormatException and the previous image is kept.
            if (string.IsNullOrEmpty(base64Image))
                _Image = null;
            else
                _Image = Convert.FromBase64String(base64Image);
        }

        public void SetImage(byte[] image)
        {
            // The caller's array itself is stored, so later changes to it alter what Image
            // decodes; null clears the image.
            _Image = image;
        }

        public void ClearImage()
        {
            _Image = null;
        }

        public void ClearContent()
        {
            _List.Clear();
        }

        public void AddLine(string line)
        {
            _List.Add(new DisplayContentLine(line));
        }

        public void AddLine(string line,int alignment)
        {
            _List.Add(new DisplayContentLine(line, alignment));
        }
    }

    /// <summary>
    /// Line in display
    /// </summary>
    /// <remarks>
    /// Used to track content to display
    /// </remarks>
    [Serializable]
    public class DisplayContentLine
    {
        private string _content;
        private HorizontalAlignment _alignment;

        /// <summary>
        /// Display text
        /// </summary>
        public string Text
        {
            get
            {
                return _content;
            }
            set
            {
                _content = value;
            }
        }

        /// <summary>
        /// Display line horizontal alignment
        /// </summary>
        public HorizontalAlignment Alignment
        {
            get
            {
                return _alignment;
            }
            set
            {
                _alignment = value;
            }
        }


        /// <summary>
        /// Constructor that takes the content to display left aligned
        /// </summary>
        /// <param name="line">Text to display</param>
        public DisplayContentLine(string line)
        {
            Text = line;
            Alignment = HorizontalAlignment.Left;
        }

        /// <summary>
        /// Constructor that takes the content and alignment to use
        /// </summary>
        /// <param name="line">Text to display</param>
        /// <param name="alignment">Alignment: 0=left, 1=center, 2=right</param>
        public DisplayContentLine(string line, int alignment)
        {
            Text = line;

            // For example, 1 gives Center, while 3 or -1 throws before the line exists, so AddLine
            // leaves the list unchanged.
            switch (alignment)
            {
                case 0:
                    Alignment = HorizontalAlignment.Left;
                    break;
                case 1:
                    Alignment = HorizontalAlignment.Center;
                    break;
                case 2:
                    Alignment = HorizontalAlignment.Right;
                    break;
                default:
                    throw new ArgumentException("Must be 0 (Left), 1 (Center) or 2 (Right)", "alignment");
            }
        }
    }
}
