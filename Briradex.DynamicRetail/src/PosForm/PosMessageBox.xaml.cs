namespace Briradex.DynamicRetail.PosForm
{
    using System.Windows;

    /// <summary>
    /// Touch message box of the POS form: a message with up to two large buttons over the whole
    /// screen that Top and Left lie on. ShowDialog gives true for the left button, false for the
    /// right one; a button without content is not shown.
    /// </summary>
    public partial class PosMessageBox : Window
    {
        public PosMessageBox()
        {
            this.InitializeComponent();
        }

        public void SetMessageContent(string content)
        {
            _Message.Text = content;
        }

        public void SetLeftButtonContent(string content)
        {
            SetButtonContent(_LeftButton, content);
        }

        public void SetRightButtonContent(string content)
        {
            SetButtonContent(_RightButton, content);
        }

        private static void SetButtonContent(System.Windows.Controls.Button button, string content)
        {
            button.Content = content;
            button.Visibility = string.IsNullOrEmpty(content) ? Visibility.Collapsed : Visibility.Visible;
        }

        private void LeftButtonClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void RightButtonClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
