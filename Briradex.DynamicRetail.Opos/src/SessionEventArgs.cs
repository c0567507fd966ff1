using System;
using Microsoft.PointOfService;

namespace Briradex.DynamicRetail.Opos
{
    /// <summary>
    /// An application error of a device, with the session it happened in (Guid.Empty if none).
    /// </summary>
    public class ApplicationExceptionEventArgs : EventArgs
    {
        public ApplicationExceptionEventArgs(Guid sessionId, DeviceType.DeviceTypeValue deviceType, Exception exception)
        {
            SessionId = sessionId;
            DeviceType = deviceType;
            Exception = exception;
        }

        public Guid SessionId { get; private set; }
        public DeviceType.DeviceTypeValue DeviceType { get; private set; }
        public Exception Exception { get; private set; }
    }

    /// <summary>
    /// A device's status update, passed on to the session it is meant for.
    /// </summary>
    public class SessionStatusUpdateEventArgs : EventArgs
    {
        public SessionStatusUpdateEventArgs(Guid sessionId, DeviceType.DeviceTypeValue deviceType, StatusUpdateEventArgs e)
        {
            SessionId = sessionId;
            DeviceType = deviceType;
            Status = e.Status;
        }

        public Guid SessionId { get; private set; }
        public DeviceType.DeviceTypeValue DeviceType { get; private set; }
        public int Status { get; private set; }
    }

    /// <summary>
    /// A device's DirectIO event, passed on to the session it is meant for.
    /// </summary>
    public class SessionDirectIOEventArgs : EventArgs
    {
        public SessionDirectIOEventArgs(Guid sessionId, DeviceType.DeviceTypeValue deviceType, DirectIOEventArgs e)
        {
            SessionId = sessionId;
            DeviceType = deviceType;
            EventNumber = e.EventNumber;
            Data = e.Data;
            Object = e.Object;
        }

        public Guid SessionId { get; private set; }
        public DeviceType.DeviceTypeValue DeviceType { get; private set; }
        public int EventNumber { get; private set; }
        public int Data { get; private set; }
        public object Object { get; private set; }
    }
}
