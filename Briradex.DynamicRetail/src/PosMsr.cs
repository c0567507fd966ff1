/*
 * Exposes a magnetic stripe reader from POS for .NET to COM clients. The constructor lists the Msr
 * devices. OpenDevice claims and enables the reader. Register and Unregister keep an ordered list
 * of session ids. Each swipe raises both events with the most recently registered session id, so
 * only that session receives card data. The reader and the session list are static and shared by
 * every PosMsr instance. Register returns 0 until some instance has opened a reader.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Briradex.DynamicRetail;
using Microsoft.PointOfService;

namespace Briradex.DynamicRetail
{
    [Guid("ABE236DF-2D88-4000-B0B3-E8478BCE49FF")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces("Briradex.DynamicRetail.IPosMsrEvents")]
    [ComVisible(true)]
    public class PosMsr : Pos, IPosMsr
    {
        /// <summary>
        /// Static, so every instance uses the reader most recently opened by any instance.
        /// </summary>
        private static Msr Msr;


        /// <summary>
        /// Session ids in registration order, where the last element receives swipes; the ids are
        /// boxed ints, so Contains and Remove match by value.
        /// </summary>
        private static System.Collections.ArrayList RegisteredSessions = new System.Collections.ArrayList(3);

        #region " EventHandler "
        /// <summary>
        /// Raised with each track as text; it is null when no sink is attached, and Msr_DataEvent
        /// tolerates that.
        /// </summary>
        public event ReadTracksEventHandler ReadTracksEventHandler;
        public event ReadDataEventHandler ReadDataEventHandler;
        #endregion " EventHandler "

        public PosMsr()
        {
            Devices = Explorer.GetDevices("Msr", DeviceCompatibilities.OposAndCompatibilityLevel1);
        }

        public bool OpenDevice(string deviceName)
        {
            bool bRetVal = base.OpenDevice(deviceName);

            if (bRetVal)
            {
                try
                {
                    Msr = (Msr)CommonDevice;

                    // A reader that is already claimed is left as it is, and OpenDevice still
                    // reports success.
                    if (!Msr.Claimed)
                    {
                        // Waits up to 100 ms for exclusive access; a PosException from any of
                        // these steps is caught below and makes the result false.
                        Msr.Claim(100);
                        Msr.DeviceEnabled = true;
                        Msr.DataEventEnabled = true;
                        // Decoding fills AccountNumber, ExpirationDate, FirstName and Surname,
                        // which Msr_DataEvent reads.
                        Msr.DecodeData = true;
                        Msr.DataEventEnabled = true;
                    }
                }
                catch (PosException pe)
                {
                    General.ShowExceptionMessage(pe);
                    bRetVal = false;
                }

            }
            return bRetVal;
        }

        //POSMSR MICROSOFT Devices CallBack Event
        private void Msr_DataEvent(object sender, DataEventArgs e)
        {
            // The tracks are read before the session check, so the data is consumed even when no
            // session is registered.
            string track1 = DRLibClass.ByteArray2String(Msr.Track1Data);
            string track2 = DRLibClass.ByteArray2String(Msr.Track2Data);
            string track3 = DRLibClass.ByteArray2String(Msr.Track3Data);
            string track4 = DRLibClass.ByteArray2String(Msr.Track4Data);
            int sessionId = 0;

            if (RegisteredSessions.Count > 0)
            {
                // The newest registration wins: with the list [3, 8], the swipe goes to session 8.
                sessionId = (int)RegisteredSessions[(RegisteredSessions.Count - 1)];

                try
                {
                    // Raising an event with no subscriber throws NullReferenceException; it is
                    // swallowed so the second event and the re-enable below still run.
                    ReadTracksEventHandler(sessionId, track1, track2, track3, track4);
                }
                catch (NullReferenceException)
                {
                }

                try
                {
                    ReadDataEventHandler(sessionId, Msr.AccountNumber, Msr.ExpirationDate, Msr.FirstName, Msr.Surname);
                }
                catch (NullReferenceException)
                {
                }
            }

            // POS for .NET turns DataEventEnabled off after delivering a data event, so it is set
            // again here to receive the next swipe.
            Msr.DataEventEnabled = true;
        }


        public bool WriteTracks(string track1, string track2, string track3, string track4, int timeOut)
        {
            // Null tracks are replaced with empty strings before the byte conversion.
            if (string.IsNullOrEmpty(track1)) { track1 = string.Empty; }
            if (string.IsNullOrEmpty(track2)) { track2 = string.Empty; }
            if (string.IsNullOrEmpty(track3)) { track3 = string.Empty; }
            if (string.IsNullOrEmpty(track4)) { track4 = string.Empty; }

            try
            {
                // timeOut is passed to the service; a PosException is shown to the user and
                // reported as false instead of being thrown.
                Msr.WriteTracks(DRLibClass.String2ByteArray(track1), DRLibClass.String2ByteArray(track2), DRLibClass.String2ByteArray(track3), DRLibClass.String2ByteArray(track4), timeOut);
                return true;
            }
            catch (PosException pe)
            {
                General.ShowExceptionMessage(pe);
                return false;
            }
        }

        public int Register(int sessionId)
        {

            // A return of 0 means no reader has been opened yet.
            if (Msr != null)
            {
                // Zero asks for a new id: the highest registered id plus one. For example, [7, 3]
                // gives 8, and an empty list gives 1.
                if (sessionId == 0)
                {
                    if (RegisteredSessions.Count > 0)
                        sessionId = RegisteredSessions.Cast<int>().Max();
                    sessionId = sessionId + 1;
                }
                // An id that is already present is removed and added again, which moves it to the
                // end and makes it the active session; for example, registering 5 with [5, 2]
                // gives [2, 5].
                while (RegisteredSessions.Contains(sessionId))
                {
                    RegisteredSessions.Remove(sessionId);
                }
                RegisteredSessions.Add(sessionId);

                //The handler is attached only once
                Msr.DataEvent -= new DataEventHandler(Msr_DataEvent);
                Msr.DataEvent += new DataEventHandler(Msr_DataEvent);
                // A swipe that came while it was detached turned data events off
                Msr.DataEventEnabled = true;

                return sessionId;
            }
            else
            {
                return 0;
            }

        }

        public void Unregister(int sessionId)
        {
            // Unknown ids are ignored. Removing the last element hands swipes to the one before
            // it, and removing any other element leaves the active session unchanged.
            if (RegisteredSessions.Contains(sessionId))
            {
                RegisteredSessions.Remove(sessionId);
                // The handler goes with the last session; Register attaches it again
                if (RegisteredSessions.Count == 0)
                {
                    Msr.DataEvent -= new DataEventHandler(Msr_DataEvent);
                }
            }

        }
    }
}
