using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Briradex.DynamicMobile.ControlData
{
    /// <summary>
    /// One record: its position (primary key) and the values of its fields.
    /// </summary>
    [Serializable]
    [XmlType("Row")]
    public class MobileDataRow
    {
        public MobileDataRow()
        {
            Fields = new List<MobileControlDataInfo>();
        }

        public MobileDataRow(string position) : this()
        {
            Position = position;
        }

        [XmlAttribute()]
        public string Position { get; set; }

        [XmlArray("Fields")]
        [XmlArrayItem("Field")]
        public List<MobileControlDataInfo> Fields { get; set; }

        /// <summary>
        /// Returns the field with the given id, or null.
        /// </summary>
        public MobileControlDataInfo GetControl(string id)
        {
            foreach (MobileControlDataInfo field in Fields)
            {
                if (field.Id == id)
                    return field;
            }
            return null;
        }

        /// <summary>
        /// Adds a field; a field with the same id is replaced.
        /// </summary>
        public void AddControl(MobileControlDataInfo control)
        {
            if (control == null)
                throw new ArgumentNullException("control");
            int index = Fields.FindIndex(f => f.Id == control.Id);
            if (index >= 0)
                Fields[index] = control;
            else
                Fields.Add(control);
        }
    }
}
