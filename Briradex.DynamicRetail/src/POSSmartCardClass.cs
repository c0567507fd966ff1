/*
 * Smart card reader and writer wrapper that forwards card data to COM clients and writes data
 * back. OpenDevice opens, claims and enables the device into the static SmartCard field, which all
 * instances share. After Register, each DataEvent makes SmartCard_DataEvent read the card and
 * raise DataReceived for the last registered session, and WriteData stores a string on the card.
 * Register returns 0 when it fails.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.PointOfService;
using System.Collections;
using System.Linq;

namespace Briradex.DynamicRetail
{

    [ClassInterface(ClassInterfaceType.None), ComSourceInterfaces("Briradex.DynamicRetail.POSSmartCardEvents"), ComVisible(true), Guid("ABE236DF-2D88-4000-B0C3-E8478BCE49FF")]
    public class POSSmartCard : POS, POSSmartCardInterface
    {

        /// <summary>
        /// Shared by all instances; the last entry is the session that receives card data.
        /// </summary>
        public static ArrayList RegisteredSessions = new ArrayList(3);
        private DataReceived DataReceivedHandlers;

        private static Microsoft.PointOfService.SmartCardRW SmartCard;

        public event DataReceived DataReceived
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { this.DataReceivedHandlers += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { this.DataReceivedHandlers -= value; }
        }

        public POSSmartCard()
        {
            Devices = Explorer.GetDevices("SmartCardRW", DeviceCompatibilities.OposAndCompatibilityLevel1);
        }

        public override bool OpenDevice(string DeviceName)
        {
            bool ret = base.OpenDevice(DeviceName);
            if (ret == true)
            {
                SmartCard = (Microsoft.PointOfService.SmartCardRW)CommonDevice;
                try
                {
                    // Setup runs only when no claim is held; unlike the scanner and MSR wrappers,
                    // decoding is not switched on here.
                    if (SmartCard.Claimed == false)
                    {
                        SmartCard.Claim(100);
                        SmartCard.DeviceEnabled = true;
                        SmartCard.DataEventEnabled = true;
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

        private void SmartCard_DataEvent(object sender, Microsoft.PointOfService.DataEventArgs e)
        {
            // Reads the card with the ReadData action before looking at sessions, so with none
            // registered the data is read and discarded.
            byte[] read = SmartCard.ReadData(SmartCardReadAction.ReadData, null);
            int session = 0;
            if (RegisteredSessions.Count > 0)
            {
                session = (int)RegisteredSessions[RegisteredSessions.Count - 1];
                try
                {
                    // The bytes become text through DRLibClass.ByteArray2String; a missing or
                    // throwing listener is swallowed.
                    DataReceivedHandlers.Invoke(session, DRLibClass.ByteArray2String(read));
                }
                catch
                {
                }
            }
            // Re-enables data events, which the library turns off after each delivery, so that the
            // next card is reported.
            SmartCard.DataEventEnabled = true;
        }

        public bool WriteData(string Data)
        {
            try
            {
                // Uses the StoreData write action; any exception, including having no open device,
                // gives false.
                SmartCard.WriteData(SmartCardWriteAction.StoreData, DRLibClass.String2ByteArray(Data));
                return true;
            }
            catch
            {
                return false;
            }
        }

        public int Register(int SessionId)
        {
            try
            {
                if (SessionId == 0)
                {
                    if (RegisteredSessions.Count > 0)
                    {
                        // For example, registered ids 2 and 9 give 9, so the new id is 10; with
                        // the list empty the id becomes 1.
                        SessionId = RegisteredSessions.Cast<int>().Max();
                    }
                    SessionId++;
                }
                // Removes all earlier copies so the id appears once, last, as the event target.
                while (RegisteredSessions.Contains(SessionId))
                {
                    RegisteredSessions.Remove(SessionId);
                }
                RegisteredSessions.Add(SessionId);
                // Remove then add keeps one subscription of this instance's handler.
                SmartCard.DataEvent -= new DataEventHandler(SmartCard_DataEvent);
                SmartCard.DataEvent += new DataEventHandler(SmartCard_DataEvent);
                // A card that came while it was detached turned data events off
                SmartCard.DataEventEnabled = true;

                return SessionId;
            }
            catch
            {
                // When the device is missing the failure comes after the Add, so the id stays
                // registered although 0 is returned.
                return 0;
            }
        }
        /// <summary>
        /// Ignores ids that are not registered, and swallows any errors.
        /// </summary>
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
                        SmartCard.DataEvent -= new DataEventHandler(SmartCard_DataEvent);
                    }
                }

            }
            catch
            {
            }
        }

    }

}
