namespace Briradex.DynamicRetail {
    using System;
    using System.Runtime.InteropServices;
    using System.Collections;
    using System.Linq;
    using Microsoft.PointOfService;

    [ClassInterface( ClassInterfaceType.None )]
    [ComVisible( true )]
    [Guid( "ABE236DF-2D88-4000-B0A3-E8478BCE49FF" )]
    [ComSourceInterfaces( "Briradex.DynamicRetail.IPosScannerEvents" )]
    public class PosScanner : Pos, IPosScanner {
        /// <summary>
        /// Static, so all instances share the last scanner that was opened, just as they share the
        /// session stack.
        /// </summary>
        static Scanner Scanner;
        public event DataReceivedEventHandler DataReceivedEventHandler;
        static ArrayList RegisteredSessions = new ArrayList(3);
        public PosScanner() {
            Devices = Explorer.GetDevices( "Scanner", DeviceCompatibilities.OposAndCompatibilityLevel1 );
        }
        public new bool OpenDevice(string deviceName) {
            bool Result = base.OpenDevice( deviceName );
            if (Result) {
                Scanner = (Scanner)CommonDevice;
                try {
                    if (!Scanner.Claimed) {
                        Scanner.Claim(100);
                        Scanner.DeviceEnabled = true;
                        Scanner.DataEventEnabled = true;
                        // The scanner then also delivers the decoded label text, without the raw
                        // data's header, in ScanDataLabel.
                        Scanner.DecodeData = true; // enables decoding of the barcode
                    }
                } catch ( Microsoft.PointOfService.PosException pe ) {
                    General.ShowExceptionMessage( pe );
                    Result = false;
                }
            }
            return Result;
        }
        //
        // Scanner_DataEvent
        //
        void Scanner_DataEvent( object sender, DataEventArgs e ) {
            // The data is read before the session check; after the last session unregistered,
            // the handler is detached and a scan is not taken from the device.
            string BarCodeString = DRLibClass.ByteArray2String( Scanner.ScanDataLabel );
            if (RegisteredSessions.Count > 0) {
                int SessionId = (int)RegisteredSessions[RegisteredSessions.Count-1];
                try {
                    DataReceivedEventHandler.Invoke( SessionId, BarCodeString );
                } catch( System.NullReferenceException ) { }
            }
            // A data event disables further events in POS for .NET, so re-enabling them here is
            // what lets the next scan arrive.
            Scanner.DataEventEnabled = true;

        }
        #region Implementation of IPosScanner
        /// <summary>
        /// The ids work as in PosKeyLock: 0 asks for the highest id plus 1, and a reused id moves
        /// to the end of the stack.
        /// </summary>
        public int Register( int sessionId ) {
                if (sessionId == 0) { // first time used by POS, else re-register with the new session id
                    if (RegisteredSessions.Count > 0) sessionId = RegisteredSessions.Cast<int>().Max();
                    sessionId = sessionId + 1;
                }
                while ( RegisteredSessions.Contains( sessionId ) ) {
                    // make sure the session id is registered only once
                    RegisteredSessions.Remove( sessionId );
                }
                RegisteredSessions.Add( sessionId );
                // The handler is attached only once
                Scanner.DataEvent -= new DataEventHandler( Scanner_DataEvent );
                Scanner.DataEvent += new DataEventHandler( Scanner_DataEvent ); 
                // A scan that came while it was detached turned data events off
                Scanner.DataEventEnabled = true;
            return sessionId;
        }
        public void Unregister( int sessionId ) {
            if (RegisteredSessions.Contains( sessionId )) {
                RegisteredSessions.Remove( sessionId );
                // The handler goes with the last session; Register attaches it again
                if (RegisteredSessions.Count == 0) Scanner.DataEvent -= new DataEventHandler( Scanner_DataEvent );
            }
        }
        #endregion
    }

}
