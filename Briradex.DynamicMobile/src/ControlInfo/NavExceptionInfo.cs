using System;
using System.Xml.Serialization;

namespace Briradex.DynamicMobile.ControlInfo
{
    /// <summary>
    /// An error reported by the Navision server.
    /// </summary>
    [Serializable]
    [XmlRoot("NavException")]
    public class NavExceptionInfo
    {
        /// <summary>
        /// Gets or sets the error message.
        /// </summary>
        [XmlAttribute()]
        public string Message { get; set; }
    }
}
