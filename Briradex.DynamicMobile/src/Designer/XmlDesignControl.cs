/*
 * Wraps a MobileControlInfo for the designer, passing property reads straight through and letting
 * only location, size and position be written back into it. It also holds the live WinForms
 * Control shown for the entry. When the info describes a Table, it holds a one-row sample
 * DataTable built from the table's column definitions so the designer has data to show. Dispose
 * releases that table.
 */
using System;
using System.Data;
using System.Globalization;
using System.Windows.Forms;
using Briradex.DynamicMobile.ControlInfo;

namespace Briradex.DynamicMobile.Designer
{
    public class XmlDesignControl : IDisposable
    {
        #region Fields
        /// <summary>
        /// Set and read by callers through the Control property; Dispose does not touch it.
        /// </summary>
        private Control _Control;
        /// <summary>
        /// Target of every property; the parameterless constructor fills it with a new
        /// MobileControlInfo so reads have an object to go to.
        /// </summary>
        MobileControlInfo _ControlInfo;

        #endregion

        #region Constructors

        public XmlDesignControl()
        {
            _ControlInfo = new MobileControlInfo();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes Table whether the constructor built it or it was assigned from outside, so
        /// anything handed to the Table setter becomes owned here.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                //free all disposable resources here.
                if (this.Table != null)
                {
                    this.Table.Dispose();
                }
            }
        }
        public XmlDesignControl(MobileControlInfo controlInfo)
        {
            // Checked before anything else because ControlType and Value are read from it just
            // below.
            if (controlInfo == null) throw new ArgumentNullException("controlInfo");

            _ControlInfo = controlInfo;

            // we create a sample table when creating a table in the Designer    
            if (controlInfo.ControlType == ControlType.Table)
            {
                // Stays non-null only until ownership moves to Table, so the finally block
                // disposes it only when an exception stops the build midway.
                DataTable tableresult = null;

                try
                {
                    tableresult = new DataTable();
                    // DataTable uses Locale for string comparison and sorting.
                    tableresult.Locale = CultureInfo.CurrentCulture;


                    // The as cast yields null when Value is another type, which becomes an
                    // ArgumentException.
                    MobileTableInfo mobileTable = controlInfo.Value as MobileTableInfo;
                    if (mobileTable == null) throw new ArgumentException("controlInfo does not contain valid MobileTableInfo");
                    if (mobileTable.Columns == null) throw new ArgumentException("MobileTableInfo does not contain valid column definitions in controlInfo");

                    foreach (MobileColumnInfo mobileColumn in mobileTable.Columns)
                    {
                        // Every column is typed string and named by its Id; two columns sharing an
                        // Id make Add throw DuplicateNameException.
                        DataColumn datacolumn = new DataColumn(mobileColumn.Id, typeof(string));
                        tableresult.Columns.Add(datacolumn);
                    }

                    // add one row sample row
                    DataRow row = tableresult.NewRow();
                    // The row is attached first and then filled by column Id; a table with no
                    // columns still gets one empty row.
                    tableresult.Rows.Add(row);

                    foreach (MobileColumnInfo mobileColumn in mobileTable.Columns)
                    {
                        row[mobileColumn.Id] = mobileColumn.Value;
                    }
                    // AcceptChanges leaves the sample row and table with no pending changes, as if
                    // the row had been loaded.
                    row.AcceptChanges();

                    tableresult.AcceptChanges();

                    this.Table = tableresult;
                    // Clearing the local hands ownership to Table and keeps the finally block from
                    // disposing it.
                    tableresult = null;
                }
                finally
                {
                    if (tableresult != null)
                    {
                        tableresult.Dispose();
                    }
                }
            }

        }

        #endregion

        #region Properties

        public Boolean ReadOnly
        {
            get { return _ControlInfo.ReadOnly; }
        }

        public String Id
        {
            get { return _ControlInfo.Id; }
        }

        public Boolean CanFocus
        {
            get { return _ControlInfo.CanFocus; }
        }


        public Boolean HasAssistEdit
        {
            get { return _ControlInfo.AssistEdit != AssistEdit.None; }
        }

        public DataTable Table
        {
            get { return _Table; }
            set { _Table = value; }
        }
        private DataTable _Table = null;

        public Boolean DefaultControl
        {
            get { return _ControlInfo.DefaultControl; }
        }

        public System.Drawing.Point Location
        {
            get { return _ControlInfo.Location; }
            // Location, size and position setters write into the wrapped MobileControlInfo, so
            // moving or resizing in the designer changes the stored definition.
            set { _ControlInfo.Location = value; }
        }

        public Int32 Height
        {
            get { return _ControlInfo.Height; }
            set { _ControlInfo.Height = value; }
        }

        public Int32 Width
        {
            get { return _ControlInfo.Width; }
            set { _ControlInfo.Width = value; }
        }



        public Int32 Left
        {
            get { return _ControlInfo.Left; }
            set { _ControlInfo.Left = value; }
        }

        public Int32 Top
        {
            get { return _ControlInfo.Top; }
            set { _ControlInfo.Top = value; }
        }

        public ControlType ControlType
        {
            get { return _ControlInfo.ControlType; }
        }

        public System.Drawing.Size Size
        {
            get { return _ControlInfo.Size; }
            set { _ControlInfo.Size = value; }
        }

        public String Confirm
        {
            get { return _ControlInfo.Confirm; }
        }


        public Boolean SendControl
        {
            get { return _ControlInfo.SendControl; }
        }

        public System.Drawing.FontStyle Style
        {
            get { return _ControlInfo.Style; }
        }

        public AssistEdit AssistEdit
        {
            get { return _ControlInfo.AssistEdit; }
        }


        public System.Drawing.Color ForeColor
        {
            get { return _ControlInfo.ForeColor; }
        }


        public System.Drawing.Color BackColor
        {
            get { return _ControlInfo.BackColor; }
        }


        public Int32 TabIndex
        {
            get { return _ControlInfo.TabIndex; }
        }

        public Type DataType
        {
            get { return _ControlInfo.DataType; }
        }

        public String Name
        {
            get { return _ControlInfo.Name; }
        }

        public String DesignCaption
        {
            // Null whenever Value is not a string, as for a Table whose Value is a
            // MobileTableInfo.
            get { return Value as String; }
        }

        public Control Control
        {
            get { return _Control; }
            set { _Control = value; }
        }

        /// <summary>
        /// Caution, do not changes properties of the object that are returned here
        /// </summary>
        public Object Value
        {
            get
            {
                return _ControlInfo.Value;
            }
        }
        #endregion

    }
}
