/*
 * Event data that pairs a device id with one mobile form's data and a flag that says whether to
 * force sending. Reason has no storage of its own: it reads and writes the form's SentByCommand,
 * so Form must be set before Reason is used.
 */
using System;

namespace Briradex.DynamicMobile
{
    [Serializable]
    public class CommunicationEventArgs : EventArgs
    {
        public ControlData.MobileFormDataInfo Form { get; set; }
        public string DeviceId { get; set; }
        /// <summary>
        /// With a null Form, both get and set throw NullReferenceException.
        /// </summary>
        public SendBackReason Reason
        {
            get
            {
                return this.Form.SentByCommand;
            }
            set
            {
                this.Form.SentByCommand = value;
            }
        }
        public bool ForceSend { get; set; }

        public CommunicationEventArgs(string deviceId, ControlData.MobileFormDataInfo form, bool forceSend) : this(deviceId, form)
        {
            this.ForceSend = forceSend;
        }

        /// <summary>
        /// This overload sets ForceSend to true. The three-argument overload runs this one first
        /// and then overwrites the flag with its own value.
        /// </summary>
        public CommunicationEventArgs(string deviceId, ControlData.MobileFormDataInfo form)
        {
            this.Form = form;
            this.DeviceId = deviceId;
            this.ForceSend = true;
        }
    }
}
