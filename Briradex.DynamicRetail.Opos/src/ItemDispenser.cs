/*
 * Wraps a POS item dispenser for one session on top of the generic PosDevice base. After a
 * successful open, the device's status updates and DirectIO events are re-raised to subscribers as
 * session-tagged arguments carrying the session id and device type, but only while IsTargetSession
 * is true.
 */
using System;
using Microsoft.PointOfService;

namespace Briradex.DynamicRetail.Opos
{
    public class ItemDispenser : PosDevice<Microsoft.PointOfService.ItemDispenser>
    {
        public event EventHandler<SessionStatusUpdateEventArgs> OnStatusUpdate;
        public event EventHandler<SessionDirectIOEventArgs> OnDirectIO;

        /// <summary>
        /// Only an Uninitialized base result gives false; every other result hooks both events and
        /// returns whether the device is both claimed and enabled.
        /// </summary>
        public bool OpenDevice(string deviceName, Guid sessionId)
        {
            if (base.OpenDevice(deviceName, sessionId) == DeviceState.Uninitialized)
            {
                return false;
            }
            else
            {
                Device.DirectIOEvent += DeviceDirectIOEvent;
                Device.StatusUpdateEvent += DeviceStatusUpdateEvent;
                return Claimed && DeviceEnabled;
            }
        }

        public bool CloseDevice(System.Guid sessionId)
        {
            return base.CloseDevice(sessionId) == DeviceState.Closed;
        }

        /// <summary>
        /// The local copy of the handler avoids a race between the null check and the call; the
        /// device, not this wrapper, is the sender.
        /// </summary>
        private void DeviceStatusUpdateEvent(object sender, StatusUpdateEventArgs e)
        {
            var h = OnStatusUpdate;
            if (h != null && this.IsTargetSession)
                h(Device, new SessionStatusUpdateEventArgs(SessionId, DeviceType, e));
        }

        private void DeviceDirectIOEvent(object sender, DirectIOEventArgs e)
        {
            var h = OnDirectIO;
            if (h != null && this.IsTargetSession)
                h(Device, new SessionDirectIOEventArgs(SessionId, DeviceType, e));
        }
    }
}
