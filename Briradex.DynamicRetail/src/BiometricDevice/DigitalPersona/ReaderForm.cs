using System;
using System.Windows.Forms;

namespace Briradex.DynamicRetail.BiometricDevice.DigitalPersona
{
    /// <summary>
    /// A dialog that captures from the reader while it is open and hands each sample to Process on
    /// its own thread; Prompt tells the user what to do.
    /// </summary>
    public abstract class ReaderForm : Form, DPFP.Capture.EventHandler
    {
        protected readonly DPFP.Processing.FeatureExtraction Extractor = new DPFP.Processing.FeatureExtraction();
        protected readonly Label Prompt = new Label();
        private DPFP.Capture.Capture Capturer;

        protected abstract void Process(DPFP.Sample sample);

        /// <summary>Shows that the reader has been plugged in.</summary>
        protected abstract void ReaderConnected();

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            try
            {
                Capturer = new DPFP.Capture.Capture(DPFP.Capture.Priority.Normal);
                Capturer.EventHandler = this;
                Capturer.StartCapture();
            }
            catch (Exception ex)
            {
                Prompt.Text = ex.Message;
            }
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            if (Capturer != null)
            {
                Capturer.StopCapture();
            }
            base.OnFormClosed(e);
        }

        #region DPFP.Capture.EventHandler (on the reader's thread)
        public void OnComplete(object Capture, string ReaderSerialNumber, DPFP.Sample Sample)
        {
            BeginInvoke(new MethodInvoker(delegate { Process(Sample); }));
        }

        public void OnReaderConnect(object Capture, string ReaderSerialNumber)
        {
            BeginInvoke(new MethodInvoker(ReaderConnected));
        }

        public void OnReaderDisconnect(object Capture, string ReaderSerialNumber)
        {
            BeginInvoke(new MethodInvoker(delegate { Prompt.Text = "Reader disconnected."; }));
        }
        #endregion
    }
}
