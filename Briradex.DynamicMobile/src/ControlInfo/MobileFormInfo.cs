using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Briradex.DynamicMobile.ControlInfo
{
    /// <summary>
    /// Definition of one form of a mobile application.
    /// </summary>
    [Serializable]
    [XmlType("Form")]
    public class MobileFormInfo
    {
        public MobileFormInfo()
        {
            Id = "";
            Position = "";
            HelpText = "";
            Controls = new List<MobileControlInfo>();
        }

        [XmlAttribute()]
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the id of the control focused when the form opens.
        /// </summary>
        [XmlAttribute()]
        public string ActiveControlOnOpen { get; set; }

        /// <summary>
        /// Gets or sets the id of the button that Enter in a field acts as.
        /// </summary>
        [XmlAttribute()]
        public string DefaultButton { get; set; }

        /// <summary>
        /// Gets or sets the position (primary key) of the record shown.
        /// </summary>
        [XmlAttribute()]
        public string Position { get; set; }

        [XmlAttribute()]
        public bool HasBackButton { get; set; }

        public string HelpText { get; set; }

        [XmlIgnore()]
        public bool HasHelpText
        {
            get { return !String.IsNullOrEmpty(HelpText); }
        }

        [XmlArray("Controls")]
        [XmlArrayItem("Control")]
        public List<MobileControlInfo> Controls { get; set; }
    }
}
