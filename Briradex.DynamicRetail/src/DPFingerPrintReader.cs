/*
 * Wraps a fingerprint capture object and two modal dialogs, one to enroll a user's fingers and one
 * to verify a finger against a list of users. StartAuthorization and StopAuthorization turn
 * continuous capture on and off. CaptureActive and _eventHandler remember whether capture was
 * running and which handler received its events. Enroll and Authorize stop capture while their
 * dialog is open, then restart it with the remembered handler if it had been running. After the
 * enrollment dialog closes, Enroll raises Enrolled once for each non-null template.
 */
using System;
using Microsoft.Win32;
using System.Security.Permissions;

using Briradex.DynamicRetail.BiometricDevice.DigitalPersona;

namespace Briradex.DynamicRetail
{
    /// <summary>
    /// Fingerprint reader device for Dynamic Retail POS.
    /// </summary>
    public sealed class DPFingerPrintReader
    {
        /// <summary>
        /// Created on the first start and kept afterwards, so a later stop and start reuse the same
        /// capture object.
        /// </summary>
        private DPFP.Capture.Capture Capturer;
        /// <summary>
        /// Set only after a start succeeds and cleared by StopCapture; Enroll and Authorize read it
        /// to decide whether to resume capture after their dialog.
        /// </summary>
        private bool CaptureActive;
        /// <summary>
        /// Handler from the last successful start, passed back to StartAuthorization when capture
        /// resumes after a dialog.
        /// </summary>
        private POSFingerPrintDP _eventHandler;

        /// <summary>
        /// Fire event Enrolled for each enrolled fingerprint template.
        /// </summary>
        public event Enrolled Enrolled;

        private string EnrollingUser = "";
        private IntPtr rwBytes = IntPtr.Zero;

        public DPFingerPrintReader()
        {
        }

        ~DPFingerPrintReader()
        {
            // The finalizer stops capture so the reader is not left capturing once the object is
            // collected.
            StopAuthorization();
            _eventHandler = null;
        }

        /// <summary>
        /// Enroll the fingerprints of a user.
        /// </summary>
        /// <param name="userID">user identifier</param>
        /// <param name="userName">user name</param>
        /// <param name="data">enrollment data</param>
        public void Enroll(string userID, string userName, AppData data)
        {
            EnrollingUser = userID;
            // Read before stopping, because StopAuthorization clears CaptureActive.
            bool wasCapturing = CaptureActive;

            if (CaptureActive)
            {
                StopAuthorization();
            }

            EnrollmentForm enrollmentForm = new EnrollmentForm(data);
            enrollmentForm.ShowDialog();
            // The templates collected by the dialog replace the data that was passed in.
            data = enrollmentForm.GetData();

            if (wasCapturing)
            {
                StartAuthorization(_eventHandler);
            }

            // The index counts every slot, null ones included, so it matches the template's
            // position; templates [null, t, t] raise "1" and "2".
            int fingerIndex = 0;
            foreach (DPFP.Template template in data.Templates)
            {
                if (template != null)
                {
                    try
                    {
                        Enrolled(userID, fingerIndex.ToString());
                    }
                    catch (Exception ex)
                    {
                        // A subscriber's exception is shown, and the loop goes on with the next
                        // finger.
                        General.ShowExceptionMessage(ex);
                    }
                }

                fingerIndex++;
            }
        }

        /// <summary>
        /// Verify a fingerprint against the given users.
        /// </summary>
        /// <param name="dataList">enrolled users data</param>
        /// <returns>identifier of the verified user</returns>
        public string Authorize(AppDataList dataList)
        {
            bool wasCapturing = CaptureActive;

            if (CaptureActive)
            {
                StopAuthorization();
            }

            VerificationForm verificationForm = new VerificationForm(dataList, false);
            verificationForm.ShowDialog();

            if (wasCapturing)
            {
                StartAuthorization(_eventHandler);
            }

            return verificationForm.Verified.userID;
        }

        public void StartAuthorization(POSFingerPrintDP eventHandler)
        {
            StartCapture(eventHandler);
        }

        public void StopAuthorization()
        {
            StopCapture();
        }

        private void StartCapture(POSFingerPrintDP eventHandler)
        {
            try
            {
                if (Capturer == null)
                {
                    Capturer = new DPFP.Capture.Capture(DPFP.Capture.Priority.Normal);

                    if (Capturer == null)
                    {
                        General.ShowMessage("Not Initiated");
                    }
                }

                // Any other case, whether capture is already active or no capture object exists,
                // reports Disconnected to the given handler.
                if (!CaptureActive && Capturer != null)
                {
                    Capturer.StartCapture();
                    Capturer.EventHandler = eventHandler;
                    _eventHandler = eventHandler;
                    _eventHandler.FireStatusEvent(POSFingerPrintDP.ReaderStatus.Ready, Capturer.ReaderSerialNumber);
                    CaptureActive = true;
                }
                else
                {
                    eventHandler.FireStatusEvent(POSFingerPrintDP.ReaderStatus.Disconnected, "Could not initialize reader");
                }
            }
            catch (Exception)
            {
            }
        }

        private void StopCapture()
        {
            // The flag is cleared first, so it reads false even if StopCapture throws.
            CaptureActive = false;

            if (Capturer != null)
            {
                Capturer.StopCapture();
            }
        }
    }

}
