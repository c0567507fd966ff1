using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Briradex.DynamicMobile.ControlData
{
    /// <summary>
    /// One page of records for a table control, with the paging state.
    /// </summary>
    [Serializable]
    public class MobileDataTable
    {
        public MobileDataTable()
        {
            Rows = new List<MobileDataRow>();
        }

        /// <summary>
        /// Gets or sets the position of the current record.
        /// </summary>
        [XmlAttribute()]
        public string Position { get; set; }

        /// <summary>
        /// Gets or sets the current page, counted from 0.
        /// </summary>
        [XmlAttribute()]
        public int Page { get; set; }

        /// <summary>
        /// Gets or sets the number of pages.
        /// </summary>
        [XmlAttribute()]
        public int MaxPage { get; set; }

        [XmlAttribute()]
        public bool LookupMode { get; set; }

        [XmlArray("Rows")]
        [XmlArrayItem("Row")]
        public List<MobileDataRow> Rows { get; set; }

        public void AddRow(MobileDataRow row)
        {
            if (row == null)
                throw new ArgumentNullException("row");
            Rows.Add(row);
        }
    }
}
