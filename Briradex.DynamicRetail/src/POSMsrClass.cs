/*
 * Magnetic stripe reader wrapper that passes each swipe to COM clients. OpenDevice claims and
 * enables the reader with decoding on, and the static Msr field holds it, so all instances share
 * the last opened reader. Clients Register a session, after which each DataEvent raises ReadTracks
 * with the raw tracks and ReadData with the decoded card fields, both tagged with the last
 * registered session. WriteTracks writes up to four tracks back.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.PointOfService;
using System.Collections;
using System.Linq;

namespace Briradex.DynamicRetail
{

    [Guid("ABE236DF-2D88-4000-B0B3-E8478BCE49FF"), ClassInterface(ClassInterfaceType.None), ComVisible(true), ComSourceInterfaces("Briradex.DynamicRetail.POSMsrEvents")]
    public class POSMsr : POS, POSMsrInterface
    {

        /// <summary>
        /// Shared by all instances; the last entry is the session that receives swipe events.
        /// </summary>
        public static ArrayList RegisteredSessions = new ArrayList(3);
        private ReadTracks ReadTracksHandlers;
        private ReadData ReadDataHandlers;

        /// <summary>
        /// Static, so an OpenDevice on any instance replaces it for all of them.
        /// </summary>
        private static Microsoft.PointOfService.Msr Msr;

        public event ReadTracks ReadTracks
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { this.ReadTracksHandlers += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { this.ReadTracksHandlers -= value; }
        }

        public event ReadData ReadData
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { this.ReadDataHandlers += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { this.ReadDataHandlers -= value; }
        }

        public POSMsr()
        {
            Devices = Explorer.GetDevices("Msr", DeviceCompatibilities.OposAndCompatibilityLevel1);
        }

        public override bool OpenDevice(string DeviceName)
        {
            bool ret = base.OpenDevice(DeviceName);
            if (ret == true)
            {
                try
                {
                    Msr = (Microsoft.PointOfService.Msr)CommonDevice;
                    // Setup runs only when no claim is held yet; an already claimed reader is used
                    // as it is and still counts as success.
                    if (Msr.Claimed == false)
                    {
                        Msr.Claim(100);
                        Msr.DeviceEnabled = true;
                        Msr.DataEventEnabled = true;
                        // Asks the service to decode the raw track data.
                        Msr.DecodeData = true;
                        Msr.DataEventEnabled = true;
                    }
                }
                catch (System.Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message + "\n\n" + ex.StackTrace);
                    ret = false;
                }
            }
            return ret;
        }

        private void Msr_DataEvent(object sender, Microsoft.PointOfService.DataEventArgs e)
        {
            // All four tracks are converted before any listener is told, even when no session is
            // registered.
            String Track1 = DRLibClass.ByteArray2String(Msr.Track1Data);
            String Track2 = DRLibClass.ByteArray2String(Msr.Track2Data);
            String Track3 = DRLibClass.ByteArray2String(Msr.Track3Data);
            String Track4 = DRLibClass.ByteArray2String(Msr.Track4Data);
            int session = 0;
            if (RegisteredSessions.Count > 0)
            {
                session = (int)RegisteredSessions[RegisteredSessions.Count - 1];
                try
                {
                    // Each Invoke sits in its own catch, so a missing or failing ReadTracks
                    // listener does not keep ReadData from being raised.
                    ReadTracksHandlers.Invoke(session, Track1, Track2, Track3, Track4);
                }
                catch
                {
                }
                try
                {
                    ReadDataHandlers.Invoke(session, Msr.AccountNumber, Msr.ExpirationDate, Msr.FirstName, Msr.Surname);
                }
                catch
                {
                }
            }
            // The library turns data events off after each delivery; re-enabling them here lets
            // the next swipe come through.
            Msr.DataEventEnabled = true;
        }

        public bool WriteTracks(String Track1, String Track2, String Track3, String Track4, int TimeOut)
        {
            try
            {
                // Each track string goes through DRLibClass.String2ByteArray and TimeOut is passed
                // unchanged to the service; any exception gives false.
                Msr.WriteTracks(DRLibClass.String2ByteArray(Track1), DRLibClass.String2ByteArray(Track2), DRLibClass.String2ByteArray(Track3), DRLibClass.String2ByteArray(Track4), TimeOut);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Same allocation rule as the other wrappers; returns 0 on failure. The DataEvent handler
        /// is attached only once.
        /// </summary>
        public int Register(int SessionId)
        {
            try
            {
                if (SessionId == 0)
                {
                    if (RegisteredSessions.Count > 0)
                    {
                        // For example, sessions 3 and 1 give a Max of 3, so the new id is 4.
                        SessionId = RegisteredSessions.Cast<int>().Max();
                    }
                    SessionId++;
                }
                // Drops every earlier copy so the id sits once, at the end, as the event target.
                while (RegisteredSessions.Contains(SessionId))
                {
                    RegisteredSessions.Remove(SessionId);
                }
                RegisteredSessions.Add(SessionId);
                // Removing before adding keeps a single subscription of this instance's handler on
                // the shared reader.
                Msr.DataEvent -= new DataEventHandler(Msr_DataEvent);
                Msr.DataEvent += new DataEventHandler(Msr_DataEvent);
                // A swipe that came while it was detached turned data events off
                Msr.DataEventEnabled = true;

                return SessionId;
            }
            catch
            {
                // 0 signals failure, for example when no reader is open; an id added to the list
                // before the error stays there.
                return 0;
            }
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
                        Msr.DataEvent -= new DataEventHandler(Msr_DataEvent);
                    }
                }

            }
            catch
            {
            }
        }

    }

}
