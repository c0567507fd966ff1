namespace Briradex.DynamicMobile.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Drawing;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Forms;
    using NavigateEventArgs = Briradex.DynamicMobile.NavigateEventArgs;

    using EvreRex.Common.Layout;
    using EvreRex.Common.TextRenderer;
    using EvreRex.DataGrid;
    using ControlData;
    using ControlInfo;

    using DataGrid = EvreRex.DataGrid.DataGrid;
    using DataGridTableStyle = EvreRex.DataGrid.DataGridTableStyle;
    using DataGridTextColumn = EvreRex.DataGrid.DataGridTextColumn;

    /// <summary>
    /// Class implements DynamicDataGrid control
    /// </summary>
    public class DynamicDataGrid : DynamicUserControl
    {
        /// <summary>
        /// Value representing the name of primary key column
        /// </summary>
        private const string PrimKeyColumnName = "PrimaryKeyValue";

        /// <summary>
        /// Value representing the space between the DataGrid and the buttons in lokup mode
        /// </summary>
        private const int Space = 5;

        /// <summary>
        /// Indicates wherher there were changes made to the datagrid after the form loaded
        /// </summary>
        public bool Changed { get; set; }

        /// <summary>
        /// Gets or sets a Boolean value indicating whether this control is readonly
        /// </summary>
        public bool ReadOnly
        {
            get
            {
                return this._ReadOnly;
            }

            set
            {
                this._ReadOnly = value;
            }
        }

        /// <summary>
        /// Datagrid used by the object
        /// </summary>
        private DataGrid _DataGrid = new DataGrid();

        /// <summary>
        /// Boolean value indicating whether the control is read-ony
        /// </summary>
        private bool _ReadOnly = false;

        /// <summary>
        /// Releases all resources used by this class.
        /// </summary>
        /// <param name="disposing">Value indicating whether unmanaged resources 
        /// are released </param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The buttons, the bound table and the column style are created by this control
                // and released here before the base class releases the rest.
                General.SafeDispose(this.OkButton);
                General.SafeDispose(this.CancelButton);
                General.SafeDispose(this.Table);
                General.SafeDispose(this.TableStyle);
                if (this.TableStyle != null)
                {
                    this.TableStyle.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Releases all resources used by this class.
        /// </summary>
        protected virtual void Dispose()
        {
            this.Dispose(true);
        }

        /// <summary>
        /// Event that occurs when the movement was confirmed
        /// </summary>
        public event EventHandler<DialogResultEventArgs> LookupFinished;

        /// <summary>
        /// Event that occurs when record has been changed
        /// </summary>
        public event EventHandler OnAfterGetRecord;

        /// <summary>
        /// Current page iterator NAV server
        /// </summary>
        public int PageNo { get; private set; }

        /// <summary>
        /// Number of all pages
        /// </summary>
        public int MaxPageNo { get; private set; }

        /// <summary>
        /// OK button
        /// </summary>
        private DynamicButton OkButton = null;

        /// <summary>
        /// Cancel Button
        /// </summary>
        private DynamicButton CancelButton = null;

        /// <summary>
        /// Table used for binding data
        /// </summary>
        private DataTable Table = null;

        /// <summary>
        /// Represents grid's columns styles
        /// </summary>
        private DataGridTableStyle TableStyle = new DataGridTableStyle();

        /// <summary>
        /// Calls the navigation event
        /// </summary>
        /// <param name="e">NavigateEventArgs object represents the arguments associated with Navigate event</param>
        /// <returns>Boolean value indicating whether the event was consumed</returns>
        public override bool CallNavigate(NavigateEventArgs e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }

            // Start from the current cell; the cases below move it by one, clamped to the grid,
            // and the shared Select call applies it.
            int row = this._DataGrid.CurrentCell.RowNumber;
            int column = this._DataGrid.CurrentCell.ColumnNumber;
            switch (e.Navigation)
            {
                case Navigation.Down:
                    // Row advances only while a later row exists, so the last row stays selected.
                    if (this.CurrencyManager.Position < this.CurrencyManager.Count - 1)
                    {
                        row++;
                    }

                    this.CurrencyManager.Position++; //// to fire PositionChanged event
                    e.Handled = true;
                    break;
                case Navigation.Up:
                    if (this.CurrencyManager.Position > 0)
                    {
                        row--;
                    }

                    e.Handled = true;
                    break;
                case Navigation.Left:
                    // Column index stays within 0 to the last column style.
                    if (this._DataGrid.CurrentCell.ColumnNumber > 0)
                    {
                        column--;
                    }

                    e.Handled = true;
                    break;
                case Navigation.Right:
                    if (this._DataGrid.CurrentCell.ColumnNumber < TableStyle.GridColumnStyles.Count - 1)
                    {
                        column++;
                    }

                    e.Handled = true;
                    break;
                // Next and Enter confirm the lookup with the current key, and Escape cancels. Both
                // return before the cell is reselected.
                case Navigation.Next:
                case Navigation.Enter:
                    this.CallOkButtonClick(this, e);
                    e.Handled = true;
                    return true;
                case Navigation.Escape:
                    this.CallCancelButtonClick(this, e);
                    e.Handled = true;
                    return true;
                default:
                    // Other keys are left unhandled for the caller.
                    e.Handled = false;
                    break;
            }

            if (e.Handled)
            {
                this._DataGrid.Select(row, column);
            }

            return e.Handled;
        }

        /// <summary>
        /// Boolean value indicating whether the control is working in a lookup mode
        /// </summary>
        private bool _LookupMode = false;

        /// <summary>
        /// Initializes a new instance of the DynamicDatagrid class.
        /// </summary>
        public DynamicDataGrid()
        {
            this.ControlType = ControlType.Table;
            this._DataGrid.Radius = 3;
            this._DataGrid.CurrentCellChanged += this.DataGridCurrentCellChanged;
            this._DataGrid.DoubleClick += this.DataGridDoubleClick;
            this.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this._DataGrid.ForeColor = Color.Black;
            this._DataGrid.BackColor = Color.White;
            this._DataGrid.Header.Visible = false;

            //// handle navigation from the grid
            this._DataGrid.KeyUp += this.DataGridKeyDown;
            this.BackColor = Color.Transparent;

            // The grid's child controls get the grid's white background.
            int count = this._DataGrid.Controls.Count;
            for (int i = 0; i < count; i++)
            {
                this._DataGrid.Controls[i].BackColor = this._DataGrid.BackColor;
            }

            DynamicButton okButton = null;
            DynamicButton cancelButton = null;
            // If a setter throws, finally disposes the half-built button. The field takes
            // ownership only once setup succeeds, and nulling the local stops finally from
            // disposing it.
            try
            {
                okButton = new DynamicButton();
                okButton.ButtonType = ButtonType.LookupOk;
                okButton.Size = new Size(80, 20);
                okButton.Text = Properties.Resources.OK;
                okButton.DefaultControl = true;
                // Hidden until lookup mode; AdjustSize later sets its visibility and bounds,
                // replacing this size.
                okButton.Visible = false;
                okButton.Click += this.CallOkButtonClick;
                okButton.KeyDown += this.OkButtonKeyDown;
                okButton.Parent = this;
                this.OkButton = okButton;
                okButton = null;
            }
            finally
            {
                if (okButton != null)
                {
                    okButton.Dispose();
                }
            }
            
            try
            {
                cancelButton = new DynamicButton();
                cancelButton.ButtonType = ButtonType.LookupCancel;
                cancelButton.Size = new Size(80, 20);
                cancelButton.Text = Properties.Resources.Cancel;
                cancelButton.DefaultControl = false;
                cancelButton.Visible = false;
                cancelButton.Click += this.CallCancelButtonClick;
                cancelButton.KeyDown += this.CancelButtonKeyDown;
                cancelButton.Parent = this;
                this.CancelButton = cancelButton;
                cancelButton = null;
            }
            finally
            {
                if (cancelButton != null)
                {
                    cancelButton.Dispose();
                }
            }

            System.Data.DataTable dataTable = null;
            try
            {
                dataTable = new DataTable();
                // The device culture drives string comparison and sorting in the table's views.
                dataTable.Locale = CultureInfo.CurrentCulture;
                this.Table = dataTable;
                dataTable = null;
            }
            finally
            {
                if (dataTable != null)
                {
                    dataTable.Dispose();
                }
            }

            this._DataGrid.Parent = this;
        }

        /// <summary>
        /// Performs the work of setting specific handlers for
        /// the corresponding events.
        /// </summary>
        /// <param name="e">An EventArgs that contains the event data.</param>
        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
        }

        /// <summary>
        /// Recives event informing that the user has released a key.
        /// </summary>
        /// <param name="sender">Object which recived the event</param>
        /// <param name="e">All event data</param>
        private void DataGridKeyDown(object sender, KeyEventArgs e)
        {
            // Navigation keys are always marked handled, whatever CallNavigate returns, so the
            // grid does not act on them too.
            if (IsNavigationKey(e.KeyData))
            {
                e.Handled = this.CallNavigate(new NavigateEventArgs(e.KeyData, this.DataSequenceId));
                e.Handled = true;
            }
            else
            {
                // Other keys go through this control's own KeyDown processing.
                base.OnKeyDown(e);
            }
        }

        /// <summary>
        /// Creates and addes the columns (visual elements) to the datagrid based on the passed data
        /// </summary>
        /// <param name="tableInfo">List objects represents the columns</param>
        public void SetDataGridColumns(MobileTableInfo tableInfo)
        {
            // Meant to run once per instance: a second call would add PrimaryKeyValue again, which
            // DataTable rejects as a duplicate column name.
            this._DataGrid.BeginInit();
            // The hidden key column is added first so it is index 0, the index SetTableData writes
            // with row[0].
            DataColumn keyColumn = new DataColumn(PrimKeyColumnName, typeof(string));
            Table.Columns.Add(keyColumn);

            int count = tableInfo.Columns.Count;
            DynamicDataGridTextColumn column = null;
            for (int i = 0; i < count; i++)
            {
                MobileColumnInfo colInfo = tableInfo.Columns[i];
                DynamicDataGridTextColumn col;
                // If a setter throws, finally disposes the half-built column. Ownership passes to
                // col only after setup succeeds.
                try
                {
                    column = new DynamicDataGridTextColumn(colInfo.Id);
                    // A server width of 0 falls back to 60. DefaultWidth keeps this design width
                    // for AdjustSize to rescale.
                    column.Width = colInfo.Width == 0 ? 60 : colInfo.Width;
                    column.MappingName = colInfo.Id;
                    column.HasAssistEdit = colInfo.AssistEdit != AssistEdit.None;
                    column.DefaultWidth = colInfo.Width == 0 ? 60 : colInfo.Width;
                    column.HeaderText = colInfo.GetLanguageCaption(0);
                    column.HeaderFont = this.Theme.Font;
                    column.WrapMode = TextWrappingModes.NoWrap;
                    column.Alignment = colInfo.IsNumericDataType ? Alignment.MiddleRight : Alignment.MiddleLeft;
                    // Assist-edit columns are drawn underlined; a double click on a cell in such a
                    // column opens its editor.
                    column.Font = new Font(this.Theme.FontFamily, 8, colInfo.AssistEdit != AssistEdit.None ? System.Drawing.FontStyle.Underline : System.Drawing.FontStyle.Regular);
                    switch (colInfo.NavFieldType)
                    {
                        case NavFieldType.Date:
                            // Dates use the short date pattern of the current culture.
                            column.ValueStringFormat = "{0:d}";
                            break;
                    }

                    col = column;
                    column = null;
                }
                finally
                {
                    if (column != null)
                    {
                        column.Dispose();
                    }
                }
                
                this.TableStyle.GridColumnStyles.Add(col);                

                // The data column name equals the style's MappingName, which is how the grid binds
                // each style to its column.
                DataColumn dataTableCol = new DataColumn(colInfo.Id, colInfo.DataType);
                this.Table.Columns.Add(dataTableCol);
            }
            
            // Replaces any earlier style so the grid uses only this one.
            this._DataGrid.TableStyles.Clear();
            this._DataGrid.TableStyles.Add(this.TableStyle);
            this._DataGrid.DataSource = this.Table;
            this._DataGrid.ColumnHeaderClicked += this.DataGridColumnHeaderClicked;
            // Taken only after DataSource is set. Position and CallNavigate read the
            // CurrencyManager, so they need this method to have run first.
            this.CurrencyManager = (CurrencyManager)this._DataGrid.BindingContext[this._DataGrid.DataSource];            
            this._DataGrid.EndInit();
        }

        /// <summary>
        /// Called when the user double click on the datagrid
        /// Calls outine to open the assist editors
        /// </summary>
        /// <param name="sender">Object wich received the event</param>
        /// <param name="e">All event data</param>
        private void DataGridDoubleClick(object sender, EventArgs e)
        {
            this.AssistEditClick(sender, e);
        }

        /// <summary>
        /// Occures when the user taps on the column header.
        /// </summary>
        /// <param name="sender">Object wich received the event</param>
        /// <param name="e">All event data</param>
        private void DataGridColumnHeaderClicked(object sender, ColumnHeaderClickedEventArgs e)
        {
            DataGrid grid = sender as DataGrid;
            if (grid != null)
            {
                DataTable table = (DataTable)grid.DataSource;
                DataView view = table.DefaultView;
                // The header's index counts the grid's columns; the table's column 0 is the hidden
                // key, so the name is taken from the column style, which the data column bears too.
                string sortColumn = this.TableStyle.GridColumnStyles[e.ColumnIndex].MappingName;
                // Tapping the same header again switches to descending, and a further tap goes
                // back to ascending because "X DESC" no longer equals the name. Another column
                // always starts ascending.
                if (view.Sort == sortColumn)
                {
                    view.Sort = sortColumn + " DESC";
                }
                else
                {
                    view.Sort = sortColumn;
                }
            }
        }

        /// <summary>
        /// Adds data provided by the class MobileDataTable to the datagrid.
        /// </summary>
        /// <param name="dataInfo">Object containing the rows and the paging information</param>
        public void SetTableData(MobileDataTable dataInfo)
        {
            this._DataGrid.BeginInit();
            // Paging is set and LookupMode re-lays out the control before the rows are replaced.
            SetPagingInfo(dataInfo.Page, dataInfo.MaxPage);
            this.LookupMode = dataInfo.LookupMode;
            // Clear keeps the columns and removes only the rows.
            this.Table.Clear();
            int rowCount = dataInfo.Rows.Count;
            int rowIndex = 0;            
            for (int i = 0; i < rowCount; i++)
            {
                MobileDataRow dataRow = dataInfo.Rows[i];
                DataRow row = this.Table.NewRow();
                // Column 0 is the hidden primary key column.
                row[0] = dataRow.Position;

                // Rows with a null or empty position are skipped and never added.
                if (!string.IsNullOrEmpty(dataRow.Position))
                {
                    int dataCount = dataRow.Fields.Count;
                    for (int j = 0; j < dataCount; j++)
                    {
                        MobileControlDataInfo data = dataRow.Fields[j];
                        object o = data.Value;
                        // Missing values are stored as DBNull, the DataTable representation of an
                        // empty cell.
                        row[data.Id] = o == null ? DBNull.Value : o;
                    }

                    // rowIndex is the index in dataInfo.Rows of the row whose key matches the
                    // server position; it stays 0 when none matches.
                    if (dataRow.Position == dataInfo.Position)
                    {
                        rowIndex = i;
                    }

                    Table.Rows.Add(row);
                }
            }

            //// select row that was selected before
            this._DataGrid.Select(rowIndex);
            this._DataGrid.EndInit();
        }

        /// <summary>
        /// Initializes a new instance of the DynamicDatagrid class.
        /// </summary>
        /// <param name="control">Object representing the MobileControlInfo class</param>
        /// <param name="position">String representing information used to call the codeunit</param>
        public DynamicDataGrid(MobileControlInfo control, string position)
            : this()
        {
            this.ControlInfo = control;
            // control.Value must be a MobileTableInfo; any other type gives null here, and
            // SetDataGridColumns then dereferences it.
            SetDataGridColumns(control.Value as MobileTableInfo);
            this.TableStyle.MappingName = control.Id; //// set the structure to designed one
            this.Location = control.Location;
            // Text holds the position string that ToString reports as Position.
            this.Text = position;
        }

        /// <summary>
        /// Called when the user has performed the assist edit (click on the link-colored field
        /// Opens the connected control in order to enable entering the data
        /// </summary>
        /// <param name="sender">Object wich recived the event</param>
        /// <param name="e">All event data</param>
        private void AssistEditClick(object sender, EventArgs e)
        {
            DynamicButton editButton = null;
            // The cast relies on every column style being a DynamicDataGridTextColumn, as
            // SetDataGridColumns creates them.
            DynamicDataGridTextColumn col =
                (DynamicDataGridTextColumn)TableStyle.GridColumnStyles[this._DataGrid.CurrentCell.ColumnNumber];
            if (col.HasAssistEdit)
            {
                MobileControlInfo editControl = new MobileControlInfo(col.Id);
                // The button built from the column Id is disposed as soon as CallAssistEditClick
                // returns, so handlers must not keep it.
                using (editButton = new DynamicButton(editControl))
                {
                    this.CallAssistEditClick(editButton, e);
                }
            }
        }

        /// <summary>
        /// Returns a string that represents this instance of the class
        /// </summary>
        /// <returns>A string that represents this instance of the class</returns>
        public override string ToString()
        {
            return string.Format(CultureInfo.CurrentCulture, "{0}:Id={1}:Position=\"{2}\"", GetType().ToString(), this.Id, this.Text);
        }

        /// <summary>
        /// Called when OK button is clicked
        /// </summary>
        /// <param name="sender">Object wich received the event</param>
        /// <param name="e">All event data</param>
        private void CallOkButtonClick(object sender, EventArgs e)
        {
            if (this.LookupFinished != null)
            {
                // Reports the key of the current row, or an empty string when the grid has no
                // rows.
                this.LookupFinished(this, new DialogResultEventArgs(DialogResult.OK, this.Position));
            }
        }

        /// <summary>
        /// Called when CANCEL button is clicked
        /// </summary>
        /// <param name="sender">Object wich received the event</param>
        /// <param name="e">All event data</param>
        private void CallCancelButtonClick(object sender, EventArgs e)
        {
            if (this.LookupFinished != null)
            {
                this.LookupFinished(this, new DialogResultEventArgs(DialogResult.Cancel, this.Position));
            }
        }

        /// <summary>
        /// Called when the KeyDown event is fired for the OK button
        /// Enables the keyboard event handling
        /// </summary>
        /// <param name="sender">Object wich recived the event</param>
        /// <param name="e">All event data</param>
        private void OkButtonKeyDown(object sender, KeyEventArgs e)
        {
            // Lets the keys that click the focused button also confirm the lookup.
            if (DynamicUserControl.IsClickEquivalentKey(e.KeyData))
            {
                if (this.LookupFinished != null)
                {
                    this.CallOkButtonClick(this, e);
                }
            }
        }

        /// <summary>
        /// Called when the KeyDown event is fired for the CANCEL button
        /// Enables the keyboard event handling
        /// </summary>
        /// <param name="sender">Object wich received the event</param>
        /// <param name="e">All event data</param>
        private void CancelButtonKeyDown(object sender, KeyEventArgs e)
        {
            if (DynamicUserControl.IsClickEquivalentKey(e.KeyData))
            {
                if (this.LookupFinished != null)
                {
                    this.CallCancelButtonClick(this, e);
                }
            }
        }

        /// <summary>
        /// Occurs when the current row changes.
        /// </summary>
        /// <param name="sender">Object wich received the event</param>
        /// <param name="e">All event data</param>
        private void DataGridCurrentCellChanged(object sender, EventArgs e)
        {
            // Raised only while a row is selected; -1 means no selection.
            if (this._DataGrid.SelectedRowIndex > -1)
            {
                if (OnAfterGetRecord != null)
                {
                    OnAfterGetRecord(this, e);
                }
            }
        }

        /// <summary>
        /// Processes the OnResize event
        /// </summary>
        /// <param name="e">An EventArgs that contains the event data.</param>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            AdjustSize();
        }

        /// <summary>
        /// Processes the OnParentChanged event
        /// </summary>
        /// <param name="e">An EventArgs that contains the event data.</param>
        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);

            // Layout depends on this control's own size, so it is redone on reparenting as well as
            // on resize.
            AdjustSize();
        }

        /// <summary>
        /// The position (primary key) of the current record
        /// </summary>
        public string Position
        {
            get
            {
                // With no rows an empty string is returned instead of reading Current.
                if (this.CurrencyManager.Count > 0)
                {
                    DataRowView dataRowView = (DataRowView)this.CurrencyManager.Current;
                    object o = dataRowView.Row[PrimKeyColumnName];
                    // A DBNull key also yields an empty string, since DBNull.ToString returns one.
                    if (o != null)
                    {
                        return o.ToString();
                    }
                }
                return "";
            }
        }

        /// <summary>
        /// Adjusts size accordig to new parent size
        /// </summary>
        private void AdjustSize()
        {
            this.SuspendLayout();

            this._DataGrid.Location = new Point(1, 1);
            this._DataGrid.Width = Width - 2;
            int originalWidth = 0;
            if (TableStyle != null && TableStyle.GridColumnStyles != null)
            {
                foreach (DynamicDataGridTextColumn col in TableStyle.GridColumnStyles)
                {
                    // Design widths assume a 240-pixel-wide control, so a 60-pixel column on a
                    // 480-wide control becomes 120. A DefaultWidth of 0 gives a width of 0.
                    col.Width = col.DefaultWidth > 0 ? Convert.ToInt32((col.DefaultWidth / 240f) * this.Width) : 0;
                    originalWidth += col.Width;
                }
            }

            // Available width also excludes the vertical scroll bar, e.g. a 240-wide control with
            // a 16-pixel bar leaves 174.
            int newWidth = Width - 50; //// minus 50 for word in footer
            newWidth -= SystemInformation.VerticalScrollBarWidth;
            // Columns are fitted to the grid only when their total is below 1.2 times the
            // available width; wider sets keep their scaled widths. E.g. with 174 available the
            // limit is 209, so columns of 60 and 80 (140) become 75 and 99.
            if (originalWidth < Convert.ToInt32(newWidth * 1.2))
            {
                //// adjust column lengths to grid width
                foreach (DynamicDataGridTextColumn col in TableStyle.GridColumnStyles)
                {
                    if (col.DefaultWidth > 0)
                    {
                        col.Width = Convert.ToInt32(((float)col.Width / originalWidth) * newWidth);
                    }
                }
            }

            if (this.OkButton != null)
            {
                this.OkButton.Visible = this._LookupMode;
            }

            if (this.CancelButton != null)
            {
                this.CancelButton.Visible = this._LookupMode;
            }            

            // Buttons are a third of the width wide and a twelfth high, right-aligned with Space
            // between them. For a width of 240 they are 80x20, with OK at x 70 and Cancel at x
            // 155.
            if (this._LookupMode && this.OkButton != null)
            {
                //// position ok/cancel buttons
                Size buttonSize = new Size(this.Width / 3, this.Width / 12);
                // E.g. a height of 200 with no vertical offset gives a grid of 168 pixels and
                // buttons at y 174.
                this._DataGrid.Height = this.Height - buttonSize.Height - (2 * Space) - 2 - Settings.VerticalOffset; //// space between grid and buttons
                int buttonY = this._DataGrid.Bottom + Space;
                this.OkButton.Bounds = new Rectangle(this.Width - (2 * (Space + buttonSize.Width)), buttonY, buttonSize.Width, buttonSize.Height);
                this.CancelButton.Bounds = new Rectangle(this.Width - (Space + buttonSize.Width), buttonY, buttonSize.Width, buttonSize.Height);
            }
            else
            {
                // Without buttons the grid fills the height less the 2-pixel border and the
                // vertical offset.
                this._DataGrid.Height = this.Height - 2 - Settings.VerticalOffset;
            }
            
            this.ResumeLayout(true);
        }

        /// <summary>
        /// Sets the strings informing about the seriall number of current page and the number of all availible pages
        /// </summary>
        /// <param name="currentPage">Int value representing the current page iterator</param>
        /// <param name="maxPage">Int value representing the number of all availible pages</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1303:DoNotPassLiteralsAsLocalizedParameters", Justification = "The assignments concern page numbers in the format X/Y and update the information in dedictaed text boxes. Based on the nature of the string, localization does not make sense")]
        public void SetPagingInfo(int currentPage, int maxPage)
        {
            this.MaxPageNo = maxPage;
            this.PageNo = currentPage;
            // The footer appears only when there is more than one page.
            this._DataGrid.Footer.Visible = maxPage > 1;
            // The page is 0-based and shown 1-based, e.g. page 0 of 3 shows "1/3". The guard keeps
            // currentPage + 1 from overflowing; when it fails, the old footer text stays.
            if (currentPage < Int32.MaxValue && maxPage < Int32.MaxValue)
            {
                this._DataGrid.Footer.Text = string.Format(CultureInfo.CurrentCulture, "{0}/{1}", currentPage + 1, maxPage);
            }
        }

        /// <summary>
        /// Gets or sets a Boolean value indicating whether this control is working in a lookup mode
        /// </summary>
        /// <remarks>The Ok and Cancel buttons are countrolled by this proprety <seealso cref="OkButton"/></remarks>
        public bool LookupMode
        {
            get
            {
                return this._LookupMode;
            }

            set
            {
                this._LookupMode = value;
                // Changing the mode re-lays out at once, showing or hiding the buttons and
                // resizing the grid.
                this.AdjustSize();
            }
        }

        /// <summary>
        /// CurrencyManager object used to syncronise change of current row position
        /// </summary>
        private CurrencyManager CurrencyManager = null;
    }

    /// <summary>
    /// Extends Datagridtextclass with ASSIST EDIT property
    /// </summary>
    public class DynamicDataGridTextColumn : DataGridTextColumn
    {
        /// <summary>
        /// Gets or sets the column Id.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the DefaultWidth property.
        /// </summary>
        public int DefaultWidth { get; set; }

        /// <summary>
        /// Gets or sets the HasAssistEdit property.
        /// </summary>
        public bool HasAssistEdit { get; set; }

        /// <summary>
        /// Initializes a new instance of the DynamicDataGridTextColumn class.
        /// </summary>
        /// <param name="id">Column's id</param>
        public DynamicDataGridTextColumn(string id)
            : base()
        {
            this.Id = id;
        }
    }
}
