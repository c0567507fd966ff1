using System;
using System.Drawing;
using System.Windows.Forms;

namespace Briradex.DynamicRetail.BiometricDevice.DigitalPersona
{
    /// <summary>
    /// Matches a finger laid on the reader against every template in the list; Verified is the
    /// user found (an empty AppData while none is). With retry false the dialog closes after the
    /// first sample that could be read, found or not.
    /// </summary>
    public class VerificationForm : ReaderForm
    {
        public AppData Verified = new AppData();

        private readonly AppDataList DataList;
        private readonly bool Retry;
        private readonly DPFP.Verification.Verification Verificator = new DPFP.Verification.Verification();

        public VerificationForm(AppDataList dataList, bool retry)
        {
            DataList = dataList;
            Retry = retry;
            Text = "Fingerprint verification";
            ClientSize = new Size(360, 100);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = MinimizeBox = false;

            Prompt.SetBounds(12, 12, 336, 40);
            Prompt.Text = "Lay your finger on the reader.";
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            cancel.SetBounds(273, 65, 75, 25);
            CancelButton = cancel;
            Controls.AddRange(new Control[] { Prompt, cancel });
        }

        /// <summary>
        /// The user one of whose templates the features meet, or null.
        /// </summary>
        internal static AppData Find(AppDataList dataList, DPFP.FeatureSet features, DPFP.Verification.Verification verificator)
        {
            foreach (AppData data in dataList.Values)
            {
                foreach (DPFP.Template template in data.Templates)
                {
                    if (template != null && verificator.Verify(features, template))
                    {
                        return data;
                    }
                }
            }
            return null;
        }

        protected override void Process(DPFP.Sample sample)
        {
            DPFP.Capture.CaptureFeedback feedback;
            DPFP.FeatureSet features = Extractor.CreateFeatureSet(sample, out feedback);

            if (features == null)
            {
                Prompt.Text = "Poor sample (" + feedback + "), lay your finger on the reader again.";
                return;
            }

            AppData found = Find(DataList, features, Verificator);

            if (found != null)
            {
                Verified = found;
                DialogResult = DialogResult.OK;
            }
            else if (Retry)
            {
                Prompt.Text = "Fingerprint not recognised, try again.";
            }
            else
            {
                DialogResult = DialogResult.Cancel;
            }
        }

        protected override void ReaderConnected()
        {
            Prompt.Text = "Lay your finger on the reader.";
        }
    }
}
