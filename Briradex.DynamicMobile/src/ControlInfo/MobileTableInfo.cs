/*
 * Holds a table control's column list; MobileControlInfo serializes it as its Value under a
 * "Table" element.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Briradex.DynamicMobile.ControlInfo
{
    /// <summary>
    /// Definition of a table control: its columns.
    /// </summary>
    [Serializable]
    public class MobileTableInfo
    {
        public MobileTableInfo()
        {
            // Starts empty, so a table with no Columns element gives an empty list rather than
            // null.
            Columns = new List<MobileColumnInfo>();
        }

        [XmlArray("Columns")]
        [XmlArrayItem("Column")]
        public List<MobileColumnInfo> Columns { get; set; }
    }
}
