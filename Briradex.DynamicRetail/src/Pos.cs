namespace Briradex.DynamicRetail {
    using System;
    using Microsoft.PointOfService;
    using System.Globalization;
    using Briradex.DynamicRetail.Properties;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Base for the device-specific wrappers; it holds one opened device at a time in CommonDevice.
    /// </summary>
    [ClassInterface( ClassInterfaceType.None )]
    [ComVisible( true )]
    [Guid( "ABE236DF-2D88-4000-B043-E8478BCE49FF" )]
    public class Pos : IPos, IDisposable {

        // The DeviceCollection class is a collection of devices of a specific class. The class exposes
        // an indexer property, which returns an individual device. The order the devices appear in the
        // collection is unknown. 
        internal DeviceCollection Devices;

        // The PosExplorer class provides the ability to search for devices and retrieve information about
        // devices. 
        internal PosExplorer Explorer;

        // PosCommon interface provides the methods and properties that are common to all POS for .NET devices. 
        // This interface is implemented by all POS for .NET device classes.
        internal PosCommon CommonDevice; 


        /// <summary>
        /// If creating the explorer fails, Explorer stays null and FindDevices or a derived
        /// constructor will throw later.
        /// </summary>
        public Pos() {
            try {
                Explorer = new PosExplorer();
            } catch ( PosException pce ) {
                General.ShowMessage( string.Format( "{0}\n{1}", Resources.ErrorCreatingPOSExplorer, pce.Message ) );
            }
        }
        //
        // Destructor
        //
        ~Pos() {
            // Releasing the device before closing it ensures the claim and the enabled state are
            // cleared first.
            ReleaseDevice();
            Dispose( false );
        }
        //
        // IDisposable.Dispose
        //
        public void Dispose() {
            // Dispose( false ) is passed here, so SuppressFinalize never runs and the finalizer
            // will also release and close the device again.
            ReleaseDevice();
            Dispose( false );
        }
        /// <summary>
        /// Must follow a successful OpenDevice; if CommonDevice is null this throws.
        /// </summary>
        public bool ClaimDevice(){
            // The parameter describes the maximum amount of time the caller will wait to gain exclusive access to 
            // the device. If the device can't be claimed an exception is thrown.
            // Devices must be explicitly claimed before they can be used.
            if (!CommonDevice.Claimed) {
                try {
                    // The timeout is in milliseconds.
                    CommonDevice.Claim( 50 );
                } catch ( Microsoft.PointOfService.PosException pe ) {
                    General.ShowExceptionMessage( pe );
                    return false;
                }
            }
            // Enabling the device is done even when it was already claimed, so calling this twice
            // is harmless.
            CommonDevice.DeviceEnabled = true;
            return true;                
        }
        public bool ReleaseDevice() {
            // Nothing is open, so there is nothing to release and the call counts as successful.
            if (CommonDevice == null) return true;
            try {
                if (CommonDevice.DeviceEnabled) {
                    // Disable data events
                    CommonDevice.DeviceEnabled = false;
                }
                if (CommonDevice.Claimed) {
                    CommonDevice.Release();
                }
            } catch ( Microsoft.PointOfService.PosControlException pce ) {
                General.ShowExceptionMessage( pce );
                return false;
            } catch ( Microsoft.PointOfService.PosException pe ) {
                General.ShowExceptionMessage( pe );
                return false;
            }
            return true;
        }
        //
        // Custom dispose operation
        //
        protected virtual void Dispose( bool disposing ) {
            // Closing is safe to repeat because CloseDevice does nothing once CommonDevice is
            // null.
            CloseDevice();
            if (disposing) {
                // Suppress finalization of this disposed instance
                System.GC.SuppressFinalize(this);
            }
        }
        /// <summary>
        /// FindDevices all devices of a specified device class
        /// </summary>
        /// Creates a device collection given the device type
        /// <param name="deviceClass">The device class</param>
        /// <returns>Number of devices found</returns>
        public int FindDevices( string deviceClass ) {
            // Only OPOS and level-1 compatible service objects are listed, so those are the only
            // ones OpenDevice can find.
            Devices = Explorer.GetDevices(deviceClass, DeviceCompatibilities.OposAndCompatibilityLevel1
                    );
            return Devices.Count;
        }
        /// <summary>
        /// GetDevice Get the device name of a device 
        /// </summary>
        /// <param name="index">The index of the device seeking</param>
        /// <returns>The name of the device</returns>
        public string GetDevice( int index ) {
            // The index is 1-based for COM callers: 1 through Count are valid, and 0 returns an
            // empty string.
            if (index > 0 && index <= Devices.Count) {
                return Devices[index-1].ServiceObjectName;
            } else {
                return "";
            }
        }
        /// <summary>
        /// OpenDevice Given a string argument which specifies a device, Open that device
        /// </summary>
        /// <param name="deviceName">The name of the device seeking</param>
        /// <returns>True/false</returns>
        public bool OpenDevice( string deviceName ) {
            // Create an instance of the device
            foreach (DeviceInfo DeviceInfo in Devices) {
                // Names are matched exactly and case-sensitively, and the first match wins.
                if (DeviceInfo.ServiceObjectName == deviceName) {
                    // A previously opened device held in CommonDevice is replaced without being
                    // closed.
                    CommonDevice = (PosCommon)Explorer.CreateInstance(DeviceInfo);
                    try {
                        // Connect to the device by calling common device's Open method. 
                        CommonDevice.Open();
                    } catch ( Microsoft.PointOfService.PosException pe ) {
                        General.ShowMessage( string.Format("{0}\n{1}", Resources.ErrorOpeningDevice, pe.Message) );
                        return false;
                    }
                    return true;
                }
            }
            General.ShowMessage( string.Format( CultureInfo.InvariantCulture, Resources.DeviceDoesNotExist, deviceName ) ); 
            return false;
        }
        /// <summary>
        /// Close Release, dispose and close the device
        /// </summary>
        /// <returns>True or false</returns>
        public bool CloseDevice(){
            if (!(CommonDevice == null)) {
                try {
                    // Release, dispose and close the device
                    ReleaseDevice(); 
                    // After this is called the device should be released (claimed=false).
                    // AFter it is called the device is disposed of (device = null).
                    CommonDevice.Close();
                    // Clearing the reference makes later Release, Close and Dispose calls no-ops.
                    CommonDevice = null;
                    // Once the device is disposed of, its memory is free.
                } catch ( Microsoft.PointOfService.PosException pe ) {
                    General.ShowMessage( string.Format("{0}\n{1}", Resources.ErrorClosingDevice, pe.Message) );
                    return false;
                }
            }
            return true;
        }
    } // Briradex.DynamicRetail.Pos
}
