#define CODE_ANALYSIS

using Microsoft.PointOfService;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;

namespace Briradex.DynamicRetail.Opos
{
    /// <summary>
    /// Generic implementation stub for Microsoft POS device types using the Microsoft POS framework.
    /// </summary>
    /// <typeparam name="T">Microsoft Point of Service Device Type</typeparam>
    public class PosDevice<T> : IPosDevice where T : PosCommon
    {
        /// <summary>
        /// List of the registered session ids. Must be static, because we're handling only one device at a time.
        /// </summary>
        static List<Guid> RegisteredSessions = new List<Guid>(3);

        /// <summary>
        /// Static member to store the device class. Only one device object per device type is allowed, so this need to be static.
        /// </summary>
        static PosCommon _Device = null;

        /// <summary>
        /// We need to keep this around so we can recover the instance in case we have to reconnect.
        /// </summary>
        static String _ServiceObjectName = "";

        /// <summary>
        /// The logical names of the shared device, which open it as well as its service object name.
        /// </summary>
        static String[] _LogicalNames = new String[0];
  
        /// <summary>
        /// Lets us know if a serious error occured (exception situation). 
        /// </summary>
        System.Exception _LastError;

        /// <summary>
        /// Registers the event handler for application exceptions.
        /// </summary>
        public event EventHandler<ApplicationExceptionEventArgs> OnAppError;

        /// <summary>
        /// Enumeration value uniquely identifying the device type, derived from the name of the type parameter.
        /// </summary>
        public DeviceType.DeviceTypeValue DeviceType { get; private set; }

        /// <summary>
        /// Static property for the device object. This is required, because we only have static POS objects. Therefore we only need
        /// to open, claim and enable the device once.
        /// </summary>
        public static T Device
        {
            [SuppressMessage("Microsoft.Design", "CA1000:DoNotDeclareStaticMembersOnGenericTypes", Justification="This has been tested, performance wise and decided to be the best design.")]
            get { return (T)_Device; }
        }

        /// <summary>
        /// This is Guid.Empty until OpenDevice registers a session.
        /// </summary>
        public Guid SessionId
        {
            get;
            private set;
        }

        /// <summary>
        /// Empty constructor just to be able to instantiate descendants.
        /// </summary>
        public PosDevice()
        {
            // Enum.Parse matches the simple name of T against the device type values, ignoring
            // case, and throws ArgumentException when no value matches. A T such as CashDrawer
            // therefore has to share its name with a DeviceTypeValue member.
            DeviceType = (DeviceType.DeviceTypeValue)Enum.Parse(typeof(DeviceType.DeviceTypeValue), typeof(T).Name, true);
            SessionId = Guid.Empty;
        }

        /// <summary>
        /// Destructor to make sure no device is physically left open to other programs. Primarily to be used when plugins are loaded.
        /// </summary>
        ~PosDevice()
        {
            // Disable and release run before close, which reverses the open, claim, enable order.
            // The finalizer thread runs this, and failures only go to LastError. The device is
            // shared, so it is left alone while any session still has it open.
            if (SessionsRegistered) return;
            ReleaseDevice();
            Close();
        }

        /// <summary>
        /// Each session starts opening the device. Later closings must not close the device if sessions are active.
        /// </summary>
        /// <param name="sessionId">If no Id is provided, we generate one to register the session. Otherwise we simply add the id.</param>
        private void RegisterSession(Guid sessionId)
        {
            // An empty id is replaced by a new one, so every registered session has a non-empty
            // id.
            if (sessionId == Guid.Empty) sessionId = Guid.NewGuid();
            SessionId = sessionId;
            // The list keeps duplicates, so opening twice with the same id adds it twice.
            // UnregisterSession removes every copy of the id at once.
            RegisteredSessions.Add(SessionId);
        }

        /// <summary>
        /// Sessions need to be unregistered, because the application needs to know whether to close and release the device. This information
        /// is retrieved from the remaining list of sessions. Once the last session has been removed, we know we have to close the device.
        /// </summary>
        /// <param name="sessionId">Id of the tracked session to unregister.</param>
        private void UnregisterSession(Guid sessionId)
        {
            while (RegisteredSessions.Contains(sessionId)) RegisteredSessions.Remove(sessionId);
            // After removal this instance takes over the id that registered last, or Guid.Empty
            // when none remain. SessionId can therefore change to another session's id.
            SessionId = LastRegisteredSessionId;
        }

        /// <summary>
        /// Status of the device directly connected to the OPOS device. Can be any of "Uninitialized", "Closed", "Open", "Claimed", "Enabled".
        /// </summary>
        public DeviceState DeviceStatus
        {
            get
            {
                // Without a device object, none of the checks below can run, so this state comes
                // first.
                if (_Device == null) return DeviceState.Uninitialized;
                else if (IsOpen)
                {
                    if (_Device.State == ControlState.Closed) return DeviceState.Closed;
                    else if (Claimed && DeviceEnabled) return DeviceState.Enabled;
                    else if (Claimed && !DeviceEnabled) return DeviceState.Claimed;
                    else return DeviceState.Open;
                }
                else return DeviceState.Closed;
            }
        }

        /// <summary>
        /// Checks to see if the device maintained by C/AL is still open.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "The exception will be handled externally by C/AL Code by analyzing the LastErrorText property if necessary.")]
        private static bool IsOpen
        {
            get
            {
                if (_Device != null)
                {
                    try
                    {
                        // Any exception while reading State counts as not open rather than
                        // reaching the caller.
                        return _Device.State != ControlState.Closed;
                    }
                    catch (Exception)
                    { }
                }
                return false;
            }
        }

        /// <summary>
        /// Opens the specified POS device - this implementation only works with one device of the type OPOS provides at a time. 
        /// </summary>
        /// <param name="deviceName">Physical identification of the hardware device to use. This of course depends on the drivers provided by the vendors and may vary significantly among 
        /// hardware vendors. In case of MSR for OLEPOS it is the COM port of the MSR. The OLEPOS MSR assumes the MSR hardware is connected directly to the COM port 
        /// specified. By default, Dynamics NAV uses "COM1" regardless which COM port effectively used by the vendors drivers. For USB devices which are recognized by a specific 
        /// driver, an emulated COM port number has to be specified. Examples: LogicalCashDrawer1 instead of LogicalCashDrawer.</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "The exception will be handled externally by C/AL Code by analyzing the LastErrorText property if necessary.")]
        public DeviceState OpenDevice(String deviceName, Guid sessionId)
        {
            // A device object that has reached Closed is dropped, so a fresh instance is created
            // below instead of reopening the old one.
            if (_Device != null)
            {
                if (_Device.State == ControlState.Closed) _Device= null;
            }
                
            // Check if our current device is still the device we want. Because this here is an instance object
            // this is no thread safe application.
            if (_Device != null)
            {
                // A changed name closes and replaces the shared device. Its service object name and
                // its logical names both match, as they do in the search below.
                if (!_ServiceObjectName.Equals(deviceName, StringComparison.OrdinalIgnoreCase) && !_LogicalNames.Contains(deviceName))
                {
                    Close();
                    _Device = null;
                }
            }

            // Get a new instance for the device we're about to open.
            if ((DeviceStatus == DeviceState.Uninitialized) || (_Device == null))
            {
                PosExplorer posExplorer = new PosExplorer();
                posExplorer = new PosExplorer();
                // Look for a registered POS Device. The compatibility flags need to match exactly, otherwise CashDrawer will not be found
                // on a computer without remote OPOS provider enabled.
                DeviceCollection devices = posExplorer.GetDevices(DeviceType.ToString(), DeviceCompatibilities.OposAndCompatibilityLevel1);
                // The first entry that matches wins. It must have the requested type and either a
                // service object name equal to deviceName (ignoring case) or deviceName among its
                // logical names.
                foreach (DeviceInfo info in devices)
                {
                    if (info.Type.Equals(DeviceType.ToString(), StringComparison.OrdinalIgnoreCase) &&
                        (info.ServiceObjectName.Equals(deviceName, StringComparison.OrdinalIgnoreCase) ||
                        info.LogicalNames.Contains(deviceName)))
                    {
                        // The cast to T throws InvalidCastException if the created instance is not
                        // of the type parameter's class.
                        _Device = (T)posExplorer.CreateInstance(info);
                        _ServiceObjectName = info.ServiceObjectName;
                        _LogicalNames = info.LogicalNames;
                        break;
                    }
                }
            }
            // A device that is not found is reported through OnAppError with Guid.Empty as the
            // session. LastError is left unchanged and no session is registered.
            if ((DeviceStatus == DeviceState.Uninitialized) || (_Device == null))
            {
                OnAppError?.Invoke(this, new ApplicationExceptionEventArgs(Guid.Empty, DeviceType, new ArgumentException(String.Format(CultureInfo.CurrentCulture, "Device of type {0} with name {1} not found", DeviceType, deviceName))));
                return DeviceState.Uninitialized;
            }
            else
            {
                // The order open, claim, enable follows the POS for .NET state model. Each step
                // writes its failure to LastError rather than throwing, so later steps still run
                // and the session is registered even after a failed step. The returned state shows
                // how far the device actually got.
                if (DeviceStatus == DeviceState.Closed)
                {
                    Open();
                }
                // The claim timeout is 1000 ms. Sharable devices are not claimed at all.
                if (!Claimed) ClaimDevice(1000);
                // The setter only acts on a claimed or sharable device. If the claim failed, this
                // line leaves the device disabled without reporting a new error.
                if (!DeviceEnabled) DeviceEnabled = true;
                RegisterSession(sessionId);
                return DeviceStatus;
            }
        }

        /// <summary>
        /// Closes the device for the given session.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "The exception will be handled externally by C/AL Code by analyzing the LastErrorText property if necessary.")]
        public DeviceState CloseDevice(Guid sessionId)
        {
            // We need to call this method to avoid the device to be closed while other sessions still have it open.
            UnregisterSession(sessionId);
            // This will make sure the device can only be closed after all other sessions are closed.
            if (!SessionsRegistered) 
                if (_Device != null)
                {
                    // Only the last session to close disables and releases the device. It stays
                    // open and the instance is kept, so the next OpenDevice with the same name
                    // reuses it and only claims and enables it again.
                    try
                    {
                        // This will make sure the device is in its target state when closed.
                        if (DeviceEnabled) DeviceEnabled = false;
                        if (Claimed) ReleaseDevice();
                    }
                    catch (Exception e)
                    {
                        LastError = e;
                    }
                }
            // The state is read after the unregister step. While other sessions remain, this still
            // reports Enabled.
            return DeviceStatus;
        }
        #region Properties
        /// <summary>
        /// When this property returns true, the CompareFirmwareVersion method can be called to compare the firmware version to be installed with the firmware installed on the device.
        /// </summary>
        public bool CapCompareFirmwareVersion
        {
            // This and the other pass-through members below need an existing device object. Before
            // a successful OpenDevice, or after Close, they throw NullReferenceException.
            get { return _Device.CapCompareFirmwareVersion; }
        }

        /// <summary>
        /// Represents the type of power reporting used by the device.
        /// </summary>
        public PowerReporting CapPowerReporting
        {
            get { return _Device.CapPowerReporting; }
        }

        /// <summary>
        /// When the return value is true, a retrieval of device statistics throughout Microsoft POS for .NET can be performed using the RetrieveStatistics method.
        /// </summary>
        public bool CapStatisticsReporting
        {
            get { return _Device.CapStatisticsReporting; }
        }

        /// <summary>
        /// When the return value is true, a device firmware upgrade can be performed using the UpdateFirmware method.
        /// </summary>
        public bool CapUpdateFirmware
        {
            get { return _Device.CapUpdateFirmware; }
        }

        /// <summary>
        /// When the return value is true, a device statistics save can be performed using the UpdateStatistics method.
        /// </summary>
        public bool CapUpdateStatistics
        {
            get { return _Device.CapUpdateStatistics; }
        }

        /// <summary>
        /// Describes the results of the most recently performed device health checks.
        /// </summary>
        public string CheckHealthText
        {
            get { return _Device.CheckHealthText; }
        }

        /// <summary>
        /// Device objects that may be available to multiple processes can be shared across the processes.
        /// </summary>
        public bool SharableDevice
        {
            get 
            {
                // A fixed set of device types counts as sharable. For these, ClaimDevice never
                // claims and ReleaseDevice never releases, and Claimed reports DeviceEnabled
                // instead.
                return DeviceType == (Microsoft.PointOfService.DeviceType.DeviceTypeValue)19 ||
                       DeviceType == (Microsoft.PointOfService.DeviceType.DeviceTypeValue)23 ||
                       DeviceType == (Microsoft.PointOfService.DeviceType.DeviceTypeValue)19 ||
                       DeviceType == (Microsoft.PointOfService.DeviceType.DeviceTypeValue)28 ||
                       DeviceType == (Microsoft.PointOfService.DeviceType.DeviceTypeValue)36 ||
                       DeviceType == (Microsoft.PointOfService.DeviceType.DeviceTypeValue)7 ||
                       DeviceType == (Microsoft.PointOfService.DeviceType.DeviceTypeValue)15;
            }
        }

        /// <summary>
        /// Lets us know if our static device has been claimed. Sharable devices count as claimed when they are enabled.
        /// </summary>
        public bool Claimed
        {
            get
            {
                // With no device, Claimed is false. This keeps DeviceStatus from touching a null
                // object.
                if (_Device == null) return false;
                else return SharableDevice ?  DeviceEnabled : Device.Claimed;
            }
        }

        /// <summary>
        /// Used to actually enable and disable the device. The device is only enabled or disabled when it is claimed or sharable.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "The exception will be handled externally by C/AL Code by analyzing the LastErrorText property if necessary.")]
        public bool DeviceEnabled
        {
            get
            {
                try
                {
                    // Returns false when not open, otherwise we get exceptions on accessing it, because it's null.
                    return (_Device == null) ? false : Device.DeviceEnabled;
                }
                catch (MissingMethodException)
                {
                    // A service object without this member is treated as disabled.
                    return false;
                }
            }
            set
            {
                // Requests on a device that is neither claimed nor sharable are ignored without
                // error. With no device object, this line throws NullReferenceException.
                if (_Device.Claimed || SharableDevice)
                {
                    try
                    {
                        _Device.DeviceEnabled = value;
                    }
                    catch (Exception e)
                    {
                        LastError = e;
                    }
                }
            }
        }
        #endregion
        #region Methods
        /// <summary>
        /// Opens the device from the static device object _Device. Initializes the device to allow the Claim method to be called afterwards. Assumes the _Device member to be enabled.
        /// </summary>
        /// <returns>DeviceState - "Uninitialized", "Closed", "Open", "Claimed", "Enabled"</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "The exception will be handled externally by C/AL Code by analyzing the LastErrorText property if necessary.")]
        private DeviceState Open()
        {
            try
            {
                _Device.Open();
            }
            catch (Exception e)
            {
                LastError = e;
            }
            // DeviceStatus is read again, so a failed open reports the state the device really
            // has.
            return DeviceStatus;
        }

        /// <summary>
        /// Closes the static _Device member.
        /// </summary>
        /// <returns>DeviceState - "Uninitialized", "Closed", "Open", "Claimed", "Enabled"</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "The exception will be handled externally by C/AL Code by analyzing the LastErrorText property if necessary.")]
        private DeviceState Close()
        {
            if (_Device != null)
            {
                try
                {
                    _Device.Close();
                    // The reference is cleared only when Close succeeds. After a failed close the
                    // old instance remains and DeviceStatus still reports it.
                    _Device = null; 
                }
                catch (Exception e)
                {
                    LastError = e;
                }
            }
            return DeviceStatus;
        }

        /// <summary>
        /// Claims the static _Device member. Initializes the device to allow DeviceEnabled to be set afterwards. 
        /// Various properties are available after the device is claimed.
        /// </summary>
        /// <param name="timeout">Timeout for how long the device is supposed to try claiming before the attempt ultimately times out and fails.</param>
        /// <returns>DeviceState - "Uninitialized", "Closed", "Open", "Claimed", "Enabled"</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "The exception will be handled externally by C/AL Code by analyzing the LastErrorText property if necessary.")]
        private DeviceState ClaimDevice(int timeout)
        {
            try
            {
                // Sharable devices skip Claim. Claimed then depends only on DeviceEnabled.
                if (!SharableDevice) _Device.Claim(timeout);
            }
            catch (Exception e)
            {
                LastError = e;
            }
            return DeviceStatus;
        }

        /// <summary>
        /// Releases hold of the static _Device member.
        /// </summary>
        /// <returns>DeviceState - "Uninitialized", "Closed", "Open", "Claimed", "Enabled"</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "The exception will be handled externally by C/AL Code by analyzing the LastErrorText property if necessary.")]
        private DeviceState ReleaseDevice()
        {
            try
            {
                // The device is disabled before it is released, matching the reverse of the enable
                // order.
                if (DeviceEnabled) DeviceEnabled = false;
                if (!SharableDevice)
                    if (Claimed) _Device.Release();
            }
            catch (Exception e)
            {
                LastError = e;
            }
            return DeviceStatus;
        }

        /// <summary>
        /// Performs a health check on the device. 
        /// </summary>
        /// <param name="level">Internal - Tests for online status but reports item firmware status. Interactive - Determines online state of the device but prompts user to fix errors and reports more detailed information. External - Operates like Interactive except that all transactions with the physical device are performed using an online connection.</param>
        public string CheckHealth(HealthCheckLevel level)
        {
            return _Device.CheckHealth(level);
        }

        /// <summary>
        /// Provides special functions to the device.
        /// </summary>
        /// <param name="command">Device-specific command number.</param>
        /// <param name="data">In-lParam device-specific custom value.</param>
        /// <param name="message">In-out device-specific custom string.</param>
        public DirectIOData DirectIO(int command, int data, string message)
        {
            return _Device.DirectIO(command, data, message);
        }

        /// <summary>
        /// Compares the version of a firmware file with the version of the firmware installed on the device. Returns one of the CompareFirmwareResult enumerations to specify the relative age of the two versions.
        /// </summary>
        /// <param name="firmwareFileName">Contains the fully qualified path name of the firmware file.</param>
        public CompareFirmwareResult CompareFirmwareVersion(string firmwareFileName)
        {
            return _Device.CompareFirmwareVersion(firmwareFileName);
        }

        /// <summary>
        /// Saves store-and-forward statistics specified by the buffer to be 0 at the device. Allowed values for the buffer variables are stored in the StatisitcsCatgory class.
        /// </summary>
        /// <param name="statisticBuffer">Identifies the statistic to reset.</param>
        [SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference", Justification = "This is an implementation of PosCommon of Microsoft POS for .NET and requires it that way.")]
        public void ResetStatistics(ref string statisticBuffer)
        {
            _Device.ResetStatistic(statisticBuffer);
        }

        /// <summary>
        /// Retrieves specific statistics that apply to a kind of device.
        /// </summary>
        /// <param name="categories">
        /// Name Value Description
        /// StatisticCategories.DescriptionList StatisticCategories.DescriptionList "&lt;DescriptionList&gt;name-value-pair-list&lt;/DescriptionList&gt;"
        /// StatisticCategories.DeviceStatus StatisticCategories.DeviceStatus "&lt;DeviceStatus&gt;name-value-pair-list&lt;/DeviceStatus&gt;"
        /// StatisticCategories.PowerStatus StatisticCategories.PowerStatus "&lt;PowerStatus&gt;name-value-pair-list&lt;/PowerStatus&gt;"
        /// </param>
        public string RetrieveStatistics(StatisticCategories categories)
        {
            return _Device.RetrieveStatistics(categories);
        }

        /// <summary>
        /// Upgrades the device firmware.
        /// </summary>
        /// <param name="firmwareFileName">Contains the fully qualified path name of the firmware file.</param>
        public void UpdateFirmware(string firmwareFileName)
        {
            _Device.UpdateFirmware(firmwareFileName);
        }

        /// <summary>
        /// Saves store-and-forward statistics specified by the buffer to a device item. Allowed values for the buffer variables are stored in the StatisitcsCatgory class.
        /// </summary>
        /// <param name="statisticsBuffer">Identifies the statistics whose value is being retrieved.</param>
        /// <param name="value">
        /// New value for the statistic. If the identified statistic is numeric, pass an integer containing the statistic value. 
        /// If the identified statistic is non-numeric, pass a string containing the statistic value. 
        /// An error results if the identified statistic is programmatically read-only, such as entries StoreAndForwardUploadTotalCount and StoreAndForwardUploadTotalAmount. 
        /// 
        /// Such read-only statistics are updated by the POS for .NET when other calls are made. The event StatisticsReportingEvent is fired under this condition.
        /// </param>
        public void UpdateStatistics(StatisticCategories statisticsBuffer, object value)
        {
            _Device.UpdateStatistics(statisticsBuffer, value);
        }
        #endregion

        /// <summary>
        /// Lets us know if a serious error occured (exception situation). Provides also the event mechanism for notifying the client application.
        /// </summary>
        public System.Exception LastError
        {
            get
            {
                return _LastError;
            }
            set
            {
                _LastError = value;
                // Every assignment raises OnAppError, including an assignment of null. The event
                // carries the session id this instance holds at that moment.
                OnAppError?.Invoke(this, new ApplicationExceptionEventArgs(SessionId, DeviceType, _LastError));
            }
        }

        /// <summary>
        /// Controls access to the device name. The device name is accessible only through the POS for .NET class, not through the OPOS class.
        /// </summary>
        public string DeviceName
        {
            get
            {
                if (_Device == null) return null;
                else
                {
                    // An empty device name from the service object falls back to the name that was
                    // used to find the device.
                    if (String.IsNullOrEmpty(_Device.DeviceName)) return _ServiceObjectName;
                    else return _Device.DeviceName;
                }
            }
        }

        /// <summary>
        /// Tells if the session of this instance is the one that registered last.
        /// </summary>
        public Boolean IsTargetSession
        {
            get
            {
                // With no sessions registered, both sides can be Guid.Empty, so a new instance
                // that has never opened counts as the target session.
                return (LastRegisteredSessionId == SessionId);
            }
        }

        /// <summary>
        /// Tells if there is at least one session registered.
        /// </summary>
        private static Boolean SessionsRegistered
        {
            get
            {
                return (RegisteredSessions.Count > 0);
            }
        }

        /// <summary>
        /// Returns the SessionId of the currently active session, the one that last registered.
        /// </summary>
        private static Guid LastRegisteredSessionId
        {
            get
            {
                // The active session is the last element of the list, and Guid.Empty when the list
                // is empty.
                return (SessionsRegistered ? RegisteredSessions[RegisteredSessions.Count - 1] : Guid.Empty);
            }
        }
    }
}
