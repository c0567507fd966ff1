using System;
using System.Xml.Serialization;
using Briradex.DynamicMobile.ControlInfo;

namespace Briradex.DynamicMobile.ControlData
{
    /// <summary>
    /// The data of a form exchanged with the server: the server's answer (record, table, texts to
    /// show, paging) and the client's request (why it was sent, by which control, changed values).
    /// </summary>
    [Serializable]
    [XmlRoot("FormData")]
    public class MobileFormDataInfo
    {
        public MobileFormDataInfo()
        {
            Record = new MobileDataRow();
            Table = new MobileDataTable();
        }

        /// <summary>
        /// Creates the request that answers the given form data; application, form, position,
        /// sequence and lookup are taken over from it.
        /// </summary>
        public MobileFormDataInfo(MobileFormDataInfo previous, SendBackReason reason, string sentByControl) : this()
        {
            if (previous != null)
            {
                ApplicationCode = previous.ApplicationCode;
                Id = previous.Id;
                Position = previous.Position;
                SequenceId = previous.SequenceId;
                LookupForControl = previous.LookupForControl;
                LookupMode = previous.LookupMode;
            }
            Record.Position = Position;
            SentByCommand = reason;
            SentByControl = sentByControl;
        }

        [XmlAttribute()]
        public string ApplicationCode { get; set; }

        /// <summary>
        /// Gets or sets the id of the form.
        /// </summary>
        [XmlAttribute()]
        public string Id { get; set; }

        [XmlAttribute()]
        public string Position { get; set; }

        /// <summary>
        /// Gets or sets the number of the server's answer; a request repeats it.
        /// </summary>
        [XmlAttribute()]
        public int SequenceId { get; set; }

        [XmlAttribute()]
        public SendBackReason SentByCommand { get; set; }

        [XmlAttribute()]
        public string SentByControl { get; set; }

        /// <summary>
        /// Gets or sets the id of the control a lookup was opened for.
        /// </summary>
        [XmlAttribute()]
        public string LookupForControl { get; set; }

        [XmlAttribute()]
        public bool LookupMode { get; set; }

        [XmlAttribute()]
        public NavigationEnabled Navigation { get; set; }

        public string MessageText { get; set; }

        public string ErrorText { get; set; }

        public string ConfirmText { get; set; }

        /// <summary>
        /// Gets or sets the field values of the form's record.
        /// </summary>
        public MobileDataRow Record { get; set; }

        /// <summary>
        /// Gets or sets the records of the form's table control.
        /// </summary>
        public MobileDataTable Table { get; set; }
    }
}
