namespace Briradex.DynamicMobile.Controls
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;
    using System.Globalization;
    using System.Windows.Forms;
    using EvreRex.Common.Layout;

    using Briradex.DynamicMobile.ControlInfo;
    using EvreRex.TransparentControls;

    /// <summary>
    /// A user control that shows an image.
    /// </summary>
    public class DynamicPictureBox : DynamicUserControl
    {
        /// <summary>
        /// The getter returns this same array, exactly as it was assigned.
        /// </summary>
        private byte[] _Image;
        private TPictureBox _PictureBox = new TPictureBox();

        /// <summary>
        /// Gets or sets the image.
        /// </summary>
        /// <value>The image.</value>
        [SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification = "A Byte[] is a valid presentation of streamed content and should not be considered a performance issue.")]
        public byte[] Image
        {
            get
            {
                return this._Image;
            }
            set
            {
                this._Image = value;
                this._PictureBox.LoadImageFromArray(this._Image);
            }
        }
        /// <summary>
        /// Clears the image.
        /// </summary>
        public void ClearImage()
        {
            this._Image = null;
            // Clearing shows the no-image.png resource instead of an empty box, while Image
            // returns null.
            this._PictureBox.ImageResx = "no-image.png";
        }
        #region "Constructors"
        /// <summary>
        /// Initializes a new instance of the <see cref="DynamicPictureBox"/> class.
        /// </summary>
        public DynamicPictureBox()
        {
            this.ControlType = ControlType.Image;
            this._PictureBox.Parent = this;
            this._PictureBox.DataBindings.Add(new Binding("Size", this, "Size"));

            this._PictureBox.ImageAlignment = Alignment.MiddleCenter;
            this._PictureBox.StretchImage = true;

            this._PictureBox.OpacityPercent = 100;
            // The background is fully transparent, while the image is drawn fully opaque.
            this._PictureBox.BackgroundOpacityPercent = 0;

            // Every new box starts showing the placeholder, with Image set to null.
            this.ClearImage();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DynamicPictureBox"/> class.
        /// </summary>
        /// <param name="control">The control.</param>
        public DynamicPictureBox(MobileControlInfo control)
            : this()
        {
            this.ControlInfo = control;
        }
        #endregion

        /// <summary>
        /// Converts to string.
        /// </summary>
        /// <returns>A <see cref="System.String"/> representing the current instance of this type.</returns>
        public override string ToString()
        {
            // The size is the byte length of the image array, or -1 when there is none. A
            // 2048-byte image gives Size="2048".
            return string.Format(CultureInfo.CurrentCulture, "{0}:Id={1}:Size=\"{2}\"", this.GetType(), this.Id, this._Image == null ? -1 : this._Image.GetLength(0));
        }
    }
}
