/*
 * Lets the user pick one of ten fingers and lay it on the reader until the enrolment engine has
 * enough feature sets to build a template. ReaderForm delivers samples to Process on the form's
 * thread. Extractor turns each sample into features for Enroller, and Enroller's status decides
 * whether to prompt again, restart after a mismatch, or store the template. The template is
 * written into the AppData passed in, at the chosen finger's index, and setting DialogResult
 * closes the dialog. GetData returns that same object.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Briradex.DynamicRetail.BiometricDevice.DigitalPersona
{
    /// <summary>
    /// Enrols one finger of a user: the chosen finger is laid on the reader until enough samples
    /// make its template, which goes into the user's data; the dialog then closes by itself.
    /// </summary>
    public class EnrollmentForm : ReaderForm
    {
        /// <summary>
        /// Index i names slot i of AppData.Templates, so the combo box's SelectedIndex is the
        /// template slot.
        /// </summary>
        internal static readonly string[] FingerNames =
        {
            "Right thumb", "Right index finger", "Right middle finger", "Right ring finger", "Right little finger",
            "Left thumb", "Left index finger", "Left middle finger", "Left ring finger", "Left little finger"
        };

        /// <summary>
        /// The caller's own object, not a copy: a finished template changes it even if GetData is
        /// never called.
        /// </summary>
        private readonly AppData Data;
        private readonly DPFP.Processing.Enrollment Enroller = new DPFP.Processing.Enrollment();
        private readonly ComboBox FingerBox = new ComboBox();

        public EnrollmentForm(AppData data)
        {
            Data = data;
            Text = "Fingerprint enrollment - " + data.userName;
            ClientSize = new Size(360, 130);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = MinimizeBox = false;

            FingerBox.DropDownStyle = ComboBoxStyle.DropDownList;
            FingerBox.Items.AddRange(FingerNames);
            FingerBox.SetBounds(12, 12, 336, 24);
            // The right index finger unless it is enrolled already, then the first free finger.
            int finger = data.Templates[1] == null ? 1 : Math.Max(0, data.Templates.IndexOf(null));
            // Example: with slots 0 and 1 filled, IndexOf(null) is 2 and the right middle finger
            // is chosen. With all ten filled, IndexOf gives -1 and Max turns it into 0, the right
            // thumb.
            FingerBox.SelectedIndex = finger;
            // Samples of different fingers must not mix in one template, so a new choice drops the
            // gathered features and resets the count shown.
            FingerBox.SelectedIndexChanged += delegate { Enroller.Clear(); ShowProgress(""); };

            Prompt.SetBounds(12, 44, 336, 40);
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            cancel.SetBounds(273, 95, 75, 25);
            CancelButton = cancel;
            Controls.AddRange(new Control[] { FingerBox, Prompt, cancel });
            ShowProgress("");
        }

        public AppData GetData()
        {
            return Data;
        }

        private void ShowProgress(string remark)
        {
            // FeaturesNeeded counts down as feature sets are added; remark puts one-off news, such
            // as a poor sample, in front of the prompt.
            Prompt.Text = string.Format("{0}Lay the finger on the reader: {1} more sample(s) needed.", remark, Enroller.FeaturesNeeded);
        }

        protected override void Process(DPFP.Sample sample)
        {
            // A sample that was on its way when the template became ready is not wanted.
            if (Enroller.TemplateStatus == DPFP.Processing.Enrollment.Status.Ready)
            {
                return;
            }

            DPFP.Capture.CaptureFeedback feedback;
            // features is null when the sample is unusable, and feedback then says why.
            DPFP.FeatureSet features = Extractor.CreateFeatureSet(sample, out feedback);

            if (features == null)
            {
                ShowProgress("Poor sample (" + feedback + "). ");
                return;
            }

            Enroller.AddFeatures(features);

            switch (Enroller.TemplateStatus)
            {
                case DPFP.Processing.Enrollment.Status.Ready:
                    // The finger selected when the template completes gets it, replacing any
                    // earlier template in that slot.
                    Data.Templates[FingerBox.SelectedIndex] = Enroller.Template;
                    DialogResult = DialogResult.OK;
                    break;
                case DPFP.Processing.Enrollment.Status.Failed:
                    // Clear drops all gathered features, so FeaturesNeeded starts over from its
                    // full count.
                    Enroller.Clear();
                    ShowProgress("The samples do not match, start again. ");
                    break;
                default:
                    ShowProgress("");
                    break;
            }
        }

        protected override void ReaderConnected()
        {
            ShowProgress("Reader connected. ");
        }
    }
}
