/*
 * Keylock wrapper that reports key position changes to COM clients. KeyLock is static, so every
 * instance works on the device last opened. Sessions register in the static RegisteredSessions
 * list, and KeyLock_StatusUpdateEvent routes the device's status updates to this instance's
 * KeyPositionChanged listeners, tagged with the session at the end of that list. Register and the
 * Position, IsElectronic and ElectronicKeyValue members need OpenDevice to have succeeded first.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.PointOfService;
using System.Collections;
using System.Linq;

namespace Briradex.DynamicRetail
{

    [Guid("ABE236DF-2D88-4000-B093-E8478BCE49FF"), ClassInterface(ClassInterfaceType.None), ComSourceInterfaces("Briradex.DynamicRetail.POSKeyLockEvents"), ComVisible(true)]
    public class POSKeyLock : POS, POSKeyLockInterface
    {

        /// <summary>
        /// Shared by all instances and ordered so that the last entry is the session that receives
        /// key events.
        /// </summary>
        public static ArrayList RegisteredSessions = new ArrayList(3);
        /// <summary>
        /// Backing delegate for KeyPositionChanged; the synchronized accessors lock on this
        /// instance while changing it.
        /// </summary>
        private KeyPositionChanged KeyPositionChangedHandlers;
        private static Microsoft.PointOfService.Keylock KeyLock;
        public event KeyPositionChanged KeyPositionChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { this.KeyPositionChangedHandlers += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { this.KeyPositionChangedHandlers -= value; }
        }

        public POSKeyLock()
        {
            Devices = Explorer.GetDevices("Keylock", DeviceCompatibilities.OposAndCompatibilityLevel1);
        }

        public override bool OpenDevice(string DeviceName)
        {
            bool ret = base.OpenDevice(DeviceName);
            if (ret == true)
            {
                KeyLock = (Microsoft.PointOfService.Keylock)CommonDevice;
                // Unlike the other wrappers, no Claim is made here, only the enable.
                KeyLock.DeviceEnabled = true;
            }
            return ret;
        }

        private void KeyLock_StatusUpdateEvent(object sender, Microsoft.PointOfService.StatusUpdateEventArgs e)
        {
            int session = 0;
            if (RegisteredSessions.Count > 0)
            {
                // Only the most recently registered session is told; with none registered the
                // event is dropped.
                session = (int)RegisteredSessions[RegisteredSessions.Count - 1];
                try
                {
                    // With no listener attached, Invoke on the null delegate throws and the catch
                    // swallows it, as it does any exception from a listener.
                    KeyPositionChangedHandlers.Invoke(session, Position);
                }
                catch
                {
                }
            }
        }

        public int Position
        {
            get { return KeyLock.KeyPosition; }
        }


        public bool IsElectronic
        {
            get { return KeyLock.CapKeylockType == KeylockType.Electronic; }
        }
        public string ElectronicKeyValue
        {
            get
            {
                if (IsElectronic == true)
                {
                    KeyLock.DeviceEnabled = false;
                    KeyLock.DeviceEnabled = true;
                    return DRLibClass.ByteArray2String(KeyLock.ElectronicKeyValue);
                }
                else
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// SessionId 0 asks for a new id, one above the highest registered, or 1 if none. An existing
        /// id is moved to the end, making it the event target. The StatusUpdateEvent handler is
        /// attached only once.
        /// </summary>
        public int Register(int SessionId)
        {
            try
            {
                if (SessionId == 0)
                {
                    if (RegisteredSessions.Count > 0)
                    {
                        // For example, with ids 2 and 5 registered, Max gives 5 and the increment
                        // yields 6.
                        SessionId = RegisteredSessions.Cast<int>().Max();
                    }
                    SessionId++;
                }
                // Removes every earlier copy so the id occurs once, at the end.
                while (RegisteredSessions.Contains(SessionId))
                {
                    RegisteredSessions.Remove(SessionId);
                }
                RegisteredSessions.Add(SessionId);
                // Removing before adding keeps one subscription of this instance's handler;
                // delegates match by target, so another instance's handler stays attached.
                KeyLock.StatusUpdateEvent -= new StatusUpdateEventHandler(KeyLock_StatusUpdateEvent);
                KeyLock.StatusUpdateEvent += new StatusUpdateEventHandler(KeyLock_StatusUpdateEvent);

            }
            catch
            {
            }
            // When KeyLock is null the exception comes after the Add, so the id is registered and
            // returned without an attached handler.
            return SessionId;
        }
        /// <summary>
        /// Unknown ids are ignored; the device handler is detached with the last session.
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
                        KeyLock.StatusUpdateEvent -= new StatusUpdateEventHandler(KeyLock_StatusUpdateEvent);
                    }
                }

            }
            catch
            {
            }
        }

    }
}
