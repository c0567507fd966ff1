using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Briradex.DynamicMobile.ControlInfo
{
    /// <summary>
    /// Definition of a mobile application: its forms and the form it opens with.
    /// </summary>
    [Serializable]
    [XmlRoot("Application")]
    public class MobileApplicationInfo
    {
        public MobileApplicationInfo()
        {
            Name = "";
            Forms = new List<MobileFormInfo>();
        }

        [XmlAttribute()]
        public string Name { get; set; }

        [XmlAttribute()]
        public string ApplicationCode { get; set; }

        /// <summary>
        /// Gets or sets the id of the form shown first.
        /// </summary>
        [XmlAttribute()]
        public string OpenForm { get; set; }

        [XmlAttribute()]
        public DateTime LastChanged { get; set; }

        [XmlArray("Forms")]
        [XmlArrayItem("Form")]
        public List<MobileFormInfo> Forms { get; set; }

        [XmlIgnore()]
        public int FormsCount
        {
            get { return Forms == null ? 0 : Forms.Count; }
        }
    }
}
