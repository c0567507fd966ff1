/*
 * Shows a notification pinned to the bottom edge of the primary screen's working area, 100 units
 * left of its right edge, and closes itself when a key-frame animation completes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Threading;


namespace Briradex.DynamicRetail.Bankomat
{
    public partial class NotificationWindow : Window
    {
        public NotificationWindow()
        {
            this.InitializeComponent();
            Recalc();
        }

        private void Recalc()
        {
            // Deferred to ApplicationIdle so layout has run and ActualWidth and ActualHeight hold
            // the rendered size.
            this.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
            {
                System.Windows.Point p = new System.Windows.Point(System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Right, System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Bottom);
                // Example: a right edge of 1920 and a width of 300 give a Left of 1520.
                this.Left = p.X - this.ActualWidth - 100;
                this.Top = p.Y - this.ActualHeight;
                }));
        }

       public string NotifTitle
        {
            get { return NotificationTitle.Text; }
            set { NotificationTitle.Text = value; }
        }

       public string NotifText
        {
            get { return NotificationText.Text; }
            // New text can resize the window, so its position is computed again.
            set { NotificationText.Text = value; Recalc(); }
        }

       private void DoubleAnimationUsingKeyFrames_Completed(object sender, EventArgs e)
       {
           Close();
       }
    }
}
