namespace Briradex.DynamicRetail {
    using System;
    using System.Runtime.InteropServices;
    using System.Collections;
    using System.Linq;
    using Microsoft.PointOfService;

    [ClassInterface( ClassInterfaceType.None )]
    [ComVisible( true )]
    [Guid( "ABE236DF-2D88-4000-B093-E8478BCE49FF" )]
    [ComSourceInterfaces( "Briradex.DynamicRetail.IPosKeyLockEvents" )]
    public class PosKeyLock : Briradex.DynamicRetail.Pos, IPosKeyLock {
        /// <summary>
        /// Static, so every instance and every COM client share the last key lock that was opened.
        /// </summary>
        static Keylock KeyLock;
        /// <summary>
        /// Sessions are stacked in the order they registered, and only the last one receives
        /// events.
        /// </summary>
        static ArrayList RegisteredSessions = new ArrayList(3);
        public event KeyPositionChangedEventHandler KeyPositionChangedEventHandler; 
        /// <summary>
        /// This replaces any device list built by FindDevices with the key locks.
        /// </summary>
        public PosKeyLock() {
            Devices = Explorer.GetDevices( "Keylock", DeviceCompatibilities.OposAndCompatibilityLevel1 );
        }
        public new bool OpenDevice(string deviceName) {
            bool Result = base.OpenDevice( deviceName );
            if (Result){
                // The claim made here is skipped if the device was already claimed, and then the
                // device is not enabled either.
                KeyLock = (Keylock)CommonDevice;
                try {
                    if (!KeyLock.Claimed) {
                        KeyLock.Claim(100);
                        KeyLock.DeviceEnabled = true;
                    }
                } catch ( Microsoft.PointOfService.PosException pe ) {
                    General.ShowExceptionMessage( pe );
                    Result = false;
                }
            }
            return Result;
        }
        //
        // Keylock_StatusUpdateEvent
        //
        void KeyLock_StatusUpdateEvent( object sender, StatusUpdateEventArgs e ) {
            // Events arriving while no session is registered are dropped.
            int SessionId = 0;
            if (RegisteredSessions.Count > 0) {
                SessionId = (int)RegisteredSessions[RegisteredSessions.Count-1];
                try {
                    // With no COM subscriber the event is null, and the exception is swallowed.
                    KeyPositionChangedEventHandler.Invoke( SessionId, this.Position );
                } catch( System.NullReferenceException ) { }
            }
        }
        public int Position {
            get{ return KeyLock.KeyPosition;}
        }
        public bool IsElectronic {
            get { return KeyLock.CapKeylockType == KeylockType.Electronic; }
        }
        public string ElectronicKeyValue{
            // Reading this throws if no key lock has been opened, because the static field is
            // still null.
            get {
                
                if (IsElectronic) {
                    // some time is needed in order to read the value
                    // So do a re-set.
                    KeyLock.DeviceEnabled = false;
                    // Toggling enabled state forces the device to reread the key before its value
                    // is taken.
                    KeyLock.DeviceEnabled = true;
                    return DRLibClass.ByteArray2String( KeyLock.ElectronicKeyValue );
                } else return "";
             }
        }
        #region Implementation of IPosKeyLock
        public int Register( int sessionId ) {
                // Passing 0 asks for a new id, which is the highest registered id plus 1; for
                // example, if 4 is the highest, the result is 5.
                if (sessionId == 0) { // first time used by POS, else re-register with the new session id
                    if (RegisteredSessions.Count > 0) sessionId = RegisteredSessions.Cast<int>().Max();
                    sessionId = sessionId + 1;
                }
                // Removing the id first moves an existing id to the end, making it the active
                // session again.
                while( RegisteredSessions.Contains( sessionId ) ) {
                    // make sure the session id is registered only once
                    RegisteredSessions.Remove( sessionId );
                }
                RegisteredSessions.Add( sessionId );
                // The handler is attached only once
                KeyLock.StatusUpdateEvent -= new StatusUpdateEventHandler( KeyLock_StatusUpdateEvent );
                KeyLock.StatusUpdateEvent += new StatusUpdateEventHandler( KeyLock_StatusUpdateEvent ); 
            return sessionId;
        }
        public void Unregister( int sessionId ) {
            if (RegisteredSessions.Contains( sessionId )) {
                RegisteredSessions.Remove( sessionId );
                // The handler goes with the last session; Register attaches it again
                if (RegisteredSessions.Count == 0) KeyLock.StatusUpdateEvent -= new StatusUpdateEventHandler( KeyLock_StatusUpdateEvent );
            }
        }
        #endregion
    } //  Briradex.DynamicRetail.PosKeyLock

}
