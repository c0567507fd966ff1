using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Microsoft.PointOfService;
using System.Runtime.InteropServices;

namespace Briradex.DynamicRetail
{
    /// <summary>
    /// Contains methods specific to the Smartcard device
    /// </summary>
    [Guid("ABE236DF-2D88-4000-B0C3-E8478BCE49FF"),
    ClassInterface(ClassInterfaceType.None),
    ComVisible(true),
    ComSourceInterfaces("Briradex.DynamicRetail.IPosSmartCardEvents")]
    public class PosSmartCard : Pos, IPosSmartCard
    {
        public event DataReceivedEventHandler DataReceivedEventHandler;

        public PosSmartCard()
        {
            // Collects OPOS smart card reader/writer devices for the base class's OpenDevice.
            Devices = Explorer.GetDevices("SmartCardRW", DeviceCompatibilities.Opos | DeviceCompatibilities.CompatibilityLevel1);
        }

        public bool OpenDevice(string deviceName)
        {
            bool success = base.OpenDevice(deviceName);
            if (success)
            {
                // The device is held in a static field, so all instances share the last opened
                // reader.
                SmartCard = (SmartCardRW)CommonDevice;
                try
                {
                    if (!SmartCard.Claimed)
                    {
                        // Enabling and data events are turned on only when this call makes the
                        // claim. A device that is already claimed is left as it is.
                        SmartCard.Claim(100);
                        SmartCard.DeviceEnabled = true;
                        SmartCard.DataEventEnabled = true;
                    }
                }
                catch (PosException e)
                {
                    General.ShowExceptionMessage(e);
                    success = false;
                }
            }
            return success;
        }

        /// <summary>
        /// Member of the OPOS v1.7 standard.
        /// Is triggered, if theres a changing on the card or player status.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SmartCard_DataEvent(Object sender, DataEventArgs e)
        {
            byte[] buffer = null;
            // Runs on every data event while the handler is attached. Unregister detaches it with
            // the last session, so a card is not read while none is registered.
            buffer = SmartCard.ReadData(SmartCardReadAction.Data, buffer);
            int sessionId = 0;
            if (RegisteredSessions.Count > 0)
            {
                // Only the most recently registered session receives the data.
                sessionId = (int)RegisteredSessions[RegisteredSessions.Count - 1];
                try
                {
                    DataReceivedEventHandler(sessionId, DRLibClass.ByteArray2String(buffer));
                }
                catch (NullReferenceException)
                { }
            }
            // Re-enables data events, because the device turns DataEventEnabled off after
            // delivering each event.
            SmartCard.DataEventEnabled = true;
        }

        /// <summary>
        /// Write a data string to the SmartCard
        /// </summary>
        /// <param name="data">Data</param>
        /// <returns></returns>
        public bool WriteData(string data)
        {
            try
            {
                SmartCard.WriteData(SmartCardWriteAction.StoreData, DRLibClass.String2ByteArray(data));
                return true;
            }
            catch (PosException e)
            {
                General.ShowExceptionMessage(e);
                return false;
            }
        }

        /// <summary>
        /// A session id of 0 asks for a new id: one more than the highest registered id, or 1 if none.
        /// The chosen id is moved to the end of the list, so it becomes the one that receives data.
        /// </summary>
        public int Register(int sessionId)
        {
            if (sessionId == 0)
            {
                if (RegisteredSessions.Count != 0)
                {
                    sessionId = RegisteredSessions.Cast<int>().Max();
                }
                sessionId++;
            }
            while (RegisteredSessions.Contains(sessionId))
            {
                RegisteredSessions.Remove(sessionId);
            }
            RegisteredSessions.Add(sessionId);
            // The handler is attached only once
            SmartCard.DataEvent -= new DataEventHandler(SmartCard_DataEvent);
            SmartCard.DataEvent += new DataEventHandler(SmartCard_DataEvent);
            // A card that came while it was detached turned data events off
            SmartCard.DataEventEnabled = true;
            return sessionId;
        }

        /// <summary>
        /// Removes the list entry; the data event handler is detached with the last one.
        /// </summary>
        public void Unregister(int sessionId)
        {
            if (RegisteredSessions.Contains(sessionId))
            {
                RegisteredSessions.Remove(sessionId);
                if (RegisteredSessions.Count == 0)
                {
                    SmartCard.DataEvent -= new DataEventHandler(SmartCard_DataEvent);
                }
            }
        }

        private static SmartCardRW SmartCard;
        /// <summary>
        /// Static, so sessions are shared by every PosSmartCard instance; the order of entries
        /// decides who receives data.
        /// </summary>
        static readonly ArrayList RegisteredSessions = new ArrayList(3);
    }
}
