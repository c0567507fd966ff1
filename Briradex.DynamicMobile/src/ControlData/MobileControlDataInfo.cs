using System;
using System.Xml.Serialization;
using Briradex.DynamicMobile.ControlInfo;

namespace Briradex.DynamicMobile.ControlData
{
    /// <summary>
    /// The value of one control (or one field of a table row) exchanged with the server.
    /// </summary>
    [Serializable]
    [XmlType("Field")]
    [XmlInclude(typeof(NumericUpDownData))]
    public class MobileControlDataInfo
    {
        [XmlAttribute()]
        public string Id { get; set; }

        [XmlAttribute()]
        public ValueSource ValueSource { get; set; }

        /// <summary>
        /// Gets or sets the value; its type follows the field (string, decimal, bool, DateTime, byte[], NumericUpDownData, ...).
        /// </summary>
        public object Value { get; set; }

        /// <summary>
        /// Gets the value, or an empty string for none.
        /// </summary>
        [XmlIgnore()]
        public object ValueNotNull
        {
            get { return Value ?? ""; }
        }

        /// <summary>
        /// Gets or sets new entries for a list or combo box; null keeps the current ones.
        /// </summary>
        [XmlArray("SelectionItems")]
        [XmlArrayItem("Item")]
        public string[] SelectionItems { get; set; }
    }
}
