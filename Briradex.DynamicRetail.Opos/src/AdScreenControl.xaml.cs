/*
 * Code-behind for a WPF user control that hands its named XAML elements to a hosting form through
 * read-only properties. The form uses them to switch panels, fill text and set image sources,
 * while the control itself keeps no state of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace Briradex.DynamicRetail.Opos
{
    public partial class AdScreenControl : UserControl
    {
        
        public Image ItemImage {
            get {
                return _ItemImage;
            }
        }

        public Image Slideshow
        {
            get
            {
                return _Slideshow;
            }
        }

        public StackPanel TopLineDisplayText
        {
            get
            {
                return _TopLineDisplayText;
            }
        }

        public StackPanel Advertisement
        {
            get
            {
                return _Advertisement;
            }
        }

        public StackPanel LeftLineDisplayText
        {
            get
            {
                return _LeftLineDisplayText;
            }
        }

        public WebBrowser Browser
        {
            get
            {
                return _Browser;
            }
        }

        public System.Windows.Controls.Border LeftLineDisplayContainer
        {
            get
            {
                return _LeftLineDisplayContainer;
            }
        }

        /// <summary>
        /// InitializeComponent loads the XAML markup and fills the underscore-prefixed fields that
        /// every property above returns.
        /// </summary>
        public AdScreenControl()
        {
            InitializeComponent();
        }
    }
}
