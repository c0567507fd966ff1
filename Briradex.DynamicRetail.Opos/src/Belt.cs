/*
 * Wraps a POS belt for one session. Opening goes through the generic PosDevice base, after which
 * the device's status-update and DirectIO events are re-raised to this wrapper's subscribers,
 * tagged with the session id and device type, but only while IsTargetSession is true.
 */
using System;
using Microsoft.PointOfService;

namespace Briradex.DynamicRetail.Opos
{
    public class Belt : PosDevice<Microsoft.PointOfService.Belt>
    {
        public event EventHandler<SessionStatusUpdateEventArgs> OnStatusUpdate;
        public event EventHandler<SessionDirectIOEventArgs> OnDirectIO;

        /// <summary>
        /// Fails only when the base leaves the device Uninitialized; otherwise both device events
        /// are hooked and success means the device is both claimed and enabled.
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
        /// The handler is copied to a local so an unsubscribe between the null check and the call
        /// cannot leave it null.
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
