/*
 * Barcode scanner wrapper that forwards each scan to COM clients as text. OpenDevice opens and
 * claims the scanner through POS and stores it in the static Scanner field, so every instance
 * reads from the last opened scanner. Clients Register a session id; Scanner_DataEvent then raises
 * this instance's DataReceived with the decoded label and the last registered session, and
 * Unregister ends delivery once no session is left.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.PointOfService;
using System.Collections;
using System.Linq;

namespace Briradex.DynamicRetail
{

    [Guid("ABE236DF-2D88-4000-B0A3-E8478BCE49FF"), ClassInterface(ClassInterfaceType.None), ComSourceInterfaces("Briradex.DynamicRetail.POSScannerEvents"), ComVisible(true)]
    public class POSScanner : POS, POSScannerInterface
    {

        /// <summary>
        /// Shared by all instances; the last entry is the session that receives scans.
        /// </summary>
        public static ArrayList RegisteredSessions = new ArrayList(3);
        /// <summary>
        /// Backing delegate of DataReceived; the accessors lock on this instance while changing it.
        /// </summary>
        private DataReceived DataReceivedHandlers;

        private static Microsoft.PointOfService.Scanner Scanner;

        public event DataReceived DataReceived
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { this.DataReceivedHandlers += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { this.DataReceivedHandlers -= value; }
        }

        public POSScanner()
        {
            Devices = Explorer.GetDevices("Scanner", DeviceCompatibilities.OposAndCompatibilityLevel1);
        }

        /// <summary>
        /// Setup runs only when no claim is held yet; DecodeData asks the service to decode the
        /// label into ScanDataLabel.
        /// </summary>
        public override bool OpenDevice(string DeviceName)
        {
            bool ret = base.OpenDevice(DeviceName);
            if (ret == true)
            {
                Scanner = (Microsoft.PointOfService.Scanner)CommonDevice;
                try
                {
                    if (Scanner.Claimed == false)
                    {
                        Scanner.Claim(100);
                        Scanner.DeviceEnabled = true;
                        Scanner.DataEventEnabled = true;
                        Scanner.DecodeData = true;
                        Scanner.DataEventEnabled = true;
                    }
                }
                catch (System.Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message + "\n\n" + ex.StackTrace);
                    // A failed claim or setup still leaves the scanner opened by the base class,
                    // but the call reports false.
                    ret = false;
                }
            }
            return ret;
        }

        private void Scanner_DataEvent(object sender, Microsoft.PointOfService.DataEventArgs e)
        {
            // The label is read from the device before the sessions are checked, so a scan with no
            // session registered is read and dropped.
            string data = DRLibClass.ByteArray2String(Scanner.ScanDataLabel);
            if (RegisteredSessions.Count > 0)
            {
                try
                {
                    // Only the last registered session is named; a null delegate or a throwing
                    // listener is swallowed by the catch.
                    DataReceivedHandlers.Invoke((int)RegisteredSessions[RegisteredSessions.Count - 1], data);
                }
                catch
                {
                }
            }
            // Data events switch off after each delivery, so this re-enable is what lets the next
            // scan arrive.
            Scanner.DataEventEnabled = true;
        }

        /// <summary>
        /// SessionId 0 allocates highest+1, for example sessions 7 and 4 give 8. The DataEvent
        /// handler is attached only once.
        /// </summary>
        public int Register(int SessionId)
        {
            try
            {
                if (SessionId == 0)
                {
                    if (RegisteredSessions.Count > 0)
                    {
                        SessionId = RegisteredSessions.Cast<int>().Max();
                    }
                    SessionId++;
                }
                // Removes every earlier copy so the id ends up once, at the end; re-registering 4
                // with the list 4, 7 gives 7, 4 and makes 4 the target.
                while (RegisteredSessions.Contains(SessionId))
                {
                    RegisteredSessions.Remove(SessionId);
                }
                RegisteredSessions.Add(SessionId);
                // Remove then add keeps exactly one subscription of this instance's handler.
                Scanner.DataEvent -= new DataEventHandler(Scanner_DataEvent);
                Scanner.DataEvent += new DataEventHandler(Scanner_DataEvent);
                // A scan that came while it was detached turned data events off
                Scanner.DataEventEnabled = true;

            }
            catch
            {
            }
            // Unlike the MSR and smart card wrappers, an exception does not yield 0: the id
            // computed so far is returned.
            return SessionId;
        }
        public void Unregister(int SessionId)
        {
            try
            {
                if (RegisteredSessions.Contains(SessionId))
                {
                    RegisteredSessions.Remove(SessionId);
                    // The handler goes with the last session; Register attaches it again
                    if (RegisteredSessions.Count == 0)
                    {
                        Scanner.DataEvent -= new DataEventHandler(Scanner_DataEvent);
                    }
                }

            }
            catch
            {
            }
        }

    }

}
