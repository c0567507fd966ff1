namespace Briradex.DynamicRetail {
    using System;
    using System.IO;
    using System.Runtime.InteropServices;
    using Briradex.DynamicRetail.BiometricDevice.DigitalPersona;

    /// <summary>
    /// The fingerprint reader for the host: enrols users, keeps their templates (per user, finger
    /// 0 to 9), names the user of a finger in a dialog or, while authorization runs, raises
    /// Authenticated for each finger it knows. The events carry session id 0. Users is locked
    /// where the reader's thread may read it meanwhile.
    /// </summary>
    [ClassInterface( ClassInterfaceType.None )]
    [ComVisible( true )]
    [Guid( "ABE236DF-2D88-4000-B123-E8478BCE49FF" )]
    [ComSourceInterfaces( "Briradex.DynamicRetail.IPOSFingerPrintDPEvents" )]
    public class POSFingerPrintDP : IPOSFingerPrintDP, DPFP.Capture.EventHandler {
        public enum ReaderStatus { Ready, Disconnected }

        public event Enrolled Enrolled;
        public event Authenticated Authenticated;
        public event StatusEvent StatusEvent;

        DPFingerPrintReader Reader = new DPFingerPrintReader();
        AppDataList Users = new AppDataList();
        DPFP.Processing.FeatureExtraction Extractor = new DPFP.Processing.FeatureExtraction();
        DPFP.Verification.Verification Verificator = new DPFP.Verification.Verification();
        ReaderStatus Status = ReaderStatus.Disconnected;
        string StatusText = "";

        public POSFingerPrintDP() {
            Reader.Enrolled += Reader_Enrolled;
        }

        void Reader_Enrolled( string userID, string finger ) {
            if (Enrolled != null) Enrolled( userID, finger );
        }

        internal void FireStatusEvent( ReaderStatus status, string statusText ) {
            Status = status;
            StatusText = statusText;
            if (StatusEvent != null) StatusEvent( 0, (int)status, statusText );
        }

        /// <summary>
        /// The user's slot for finger; throws for a finger that is no number from 0 to 9.
        /// </summary>
        static int FingerIndex( string finger ) {
            int index = int.Parse( finger );
            if (index < 0 || index >= AppData.FingerCount) throw new ArgumentOutOfRangeException( "finger", finger, "The finger is a number from 0 to 9" );
            return index;
        }

        #region Implementation of IPOSFingerPrintDP
        /// <summary>
        /// A user enrolled before keeps the other fingers.
        /// </summary>
        public void Enroll( string userID, string userName ) {
            AppData data;
            if (!Users.TryGetValue( userID, out data )) data = new AppData( userID, userName );
            Reader.Enroll( userID, userName, data );
            if (data.Templates.Exists( t => t != null )) Users[userID] = data;
        }

        public void ClearTemplates() {
            lock (Users) Users.Clear();
        }

        /// <summary>
        /// template is the byte array that GetFingerprint filled.
        /// </summary>
        public void AddTemplate( string userID, string finger, object template ) {
            int index = FingerIndex( finger );
            DPFP.Template fingerprint = new DPFP.Template( new MemoryStream( (byte[])template ) );
            lock (Users) {
                AppData data;
                if (!Users.TryGetValue( userID, out data )) Users[userID] = data = new AppData( userID, "" );
                data.Templates[index] = fingerprint;
            }
        }

        public string Authorize() {
            return Reader.Authorize( Users );
        }

        /// <summary>
        /// Returns the template's size in bytes (0 if there is none) and copies the template into
        /// template, a byte array, when it is large enough.
        /// </summary>
        public int GetFingerprint( string userID, string finger, ref object template ) {
            int index = FingerIndex( finger );
            AppData data;
            if (!Users.TryGetValue( userID, out data ) || data.Templates[index] == null) return 0;
            byte[] bytes = data.Templates[index].Bytes;
            byte[] buffer = template as byte[];
            if (buffer != null && buffer.Length >= bytes.Length) Array.Copy( bytes, buffer, bytes.Length );
            return bytes.Length;
        }

        public void StartAuthorization() {
            Reader.StartAuthorization( this );
        }

        public void StopAuthorization() {
            Reader.StopAuthorization();
        }

        public string ReaderStatusText {
            get { return StatusText; }
        }

        public int ReaderStatusValue {
            get { return (int)Status; }
        }
        #endregion

        #region Implementation of DPFP.Capture.EventHandler (authorization, on the reader's thread)
        public void OnComplete( object Capture, string ReaderSerialNumber, DPFP.Sample Sample ) {
            DPFP.Capture.CaptureFeedback feedback;
            DPFP.FeatureSet features = Extractor.CreateFeatureSet( Sample, out feedback );
            AppData found;
            lock (Users) found = features == null ? null : VerificationForm.Find( Users, features, Verificator );
            if (found != null && Authenticated != null) Authenticated( 0, found.userID );
        }

        public void OnReaderConnect( object Capture, string ReaderSerialNumber ) {
            FireStatusEvent( ReaderStatus.Ready, ReaderSerialNumber );
        }

        public void OnReaderDisconnect( object Capture, string ReaderSerialNumber ) {
            FireStatusEvent( ReaderStatus.Disconnected, ReaderSerialNumber );
        }
        #endregion
    }
}
