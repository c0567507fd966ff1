// Stand-in for EvreRex.DataGrid (EvreRex WinForms control suite): a read-only grid that shows the
// rows of its DataSource in the columns of its table style under clickable column headers, with an
// optional caption strip (Header) and status strip (Footer).
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using EvreRex.Common.Layout;
using EvreRex.Common.TextRenderer;
using EvreRex.TransparentControls;

namespace EvreRex.DataGrid
{
    public class ColumnHeaderClickedEventArgs : EventArgs
    {
        public ColumnHeaderClickedEventArgs(int columnIndex)
        {
            ColumnIndex = columnIndex;
        }

        /// <summary>Index of the clicked column among the grid's columns.</summary>
        public int ColumnIndex { get; private set; }
    }

    /// <summary>Row and column of the current cell.</summary>
    public struct DataGridCell
    {
        public DataGridCell(int rowNumber, int columnNumber)
        {
            RowNumber = rowNumber;
            ColumnNumber = columnNumber;
        }

        public int RowNumber { get; set; }
        public int ColumnNumber { get; set; }
    }

    /// <summary>Caption strip above the column headers (Header) or status strip below the rows (Footer).</summary>
    public class DataGridBar
    {
        private readonly Control _Owner;
        private bool _Visible = true;
        private string _Text = "";

        internal DataGridBar(Control owner)
        {
            _Owner = owner;
        }

        public bool Visible
        {
            get { return _Visible; }
            set { _Visible = value; _Owner.Invalidate(); }
        }

        public string Text
        {
            get { return _Text; }
            set { _Text = value ?? ""; _Owner.Invalidate(); }
        }
    }

    /// <summary>A column: which field it shows (MappingName) and how.</summary>
    public class DataGridTextColumn : Component
    {
        public DataGridTextColumn()
        {
            Width = 60;
            HeaderText = "";
            ValueStringFormat = "{0}";
        }

        public string MappingName { get; set; }
        public string HeaderText { get; set; }
        public int Width { get; set; }
        public Font HeaderFont { get; set; }
        public Font Font { get; set; }
        public TextWrappingModes WrapMode { get; set; }
        public Alignment Alignment { get; set; }
        /// <summary>Composite format for a cell value, e.g. "{0:d}".</summary>
        public string ValueStringFormat { get; set; }
    }

    /// <summary>The columns shown for the table named by MappingName.</summary>
    public class DataGridTableStyle : Component
    {
        public DataGridTableStyle()
        {
            GridColumnStyles = new Collection<DataGridTextColumn>();
        }

        public string MappingName { get; set; }
        public Collection<DataGridTextColumn> GridColumnStyles { get; private set; }
    }

    public class DataGrid : Control, ISupportInitialize
    {
        private const int RowHeight = 18;
        private object _DataSource;
        private CurrencyManager _Manager;
        private DataGridCell _CurrentCell;
        private int _TopRow;
        private int _InitCount;

        public event EventHandler<ColumnHeaderClickedEventArgs> ColumnHeaderClicked;
        public event EventHandler CurrentCellChanged;

        public DataGrid()
        {
            SetStyle(ControlStyles.Selectable | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint
                | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            Header = new DataGridBar(this);
            Footer = new DataGridBar(this);
            Footer.Visible = false;
            TableStyles = new Collection<DataGridTableStyle>();
            // Its own binding context, so that rows can be bound before the grid is placed on a form.
            BindingContext = new BindingContext();
            BackColor = Color.White;
        }

        public int Radius { get; set; }
        public DataGridBar Header { get; private set; }
        public DataGridBar Footer { get; private set; }
        public Collection<DataGridTableStyle> TableStyles { get; private set; }

        public object DataSource
        {
            get { return _DataSource; }
            set
            {
                if (_Manager != null)
                {
                    _Manager.PositionChanged -= ManagerPositionChanged;
                    _Manager.ListChanged -= ManagerListChanged;
                }
                _DataSource = value;
                _Manager = value == null ? null : (CurrencyManager)BindingContext[value];
                if (_Manager != null)
                {
                    _Manager.PositionChanged += ManagerPositionChanged;
                    _Manager.ListChanged += ManagerListChanged;
                }
                _TopRow = 0;
                Invalidate();
            }
        }

        public DataGridCell CurrentCell
        {
            get { return _CurrentCell; }
            set { Select(value.RowNumber, value.ColumnNumber); }
        }

        /// <summary>Index of the current row, or -1 when the grid has no rows.</summary>
        public int SelectedRowIndex
        {
            get { return RowCount > 0 ? _Manager.Position : -1; }
        }

        private int RowCount
        {
            get { return _Manager == null ? 0 : _Manager.Count; }
        }

        private Collection<DataGridTextColumn> Columns
        {
            get { return TableStyles.Count > 0 ? TableStyles[0].GridColumnStyles : new Collection<DataGridTextColumn>(); }
        }

        public void Select(int row)
        {
            Select(row, _CurrentCell.ColumnNumber);
        }

        /// <summary>Makes the cell current (clamped to the grid) and scrolls it into view.</summary>
        public void Select(int row, int column)
        {
            row = Math.Max(0, Math.Min(row, RowCount - 1));
            column = Math.Max(0, Math.Min(column, Columns.Count - 1));
            var cell = new DataGridCell(row, column);
            bool changed = cell.RowNumber != _CurrentCell.RowNumber || cell.ColumnNumber != _CurrentCell.ColumnNumber;
            _CurrentCell = cell;
            if (RowCount > 0 && _Manager.Position != row)
                _Manager.Position = row;
            ScrollIntoView();
            Invalidate();
            if (changed && _InitCount == 0 && CurrentCellChanged != null)
                CurrentCellChanged(this, EventArgs.Empty);
        }

        public void BeginInit()
        {
            _InitCount++;
        }

        public void EndInit()
        {
            if (_InitCount > 0)
                _InitCount--;
            Invalidate();
        }

        private void ManagerPositionChanged(object sender, EventArgs e)
        {
            if (_Manager.Position >= 0 && _Manager.Position != _CurrentCell.RowNumber)
                Select(_Manager.Position, _CurrentCell.ColumnNumber);
        }

        private void ManagerListChanged(object sender, ListChangedEventArgs e)
        {
            Invalidate();
        }

        private Rectangle RowsArea
        {
            get
            {
                Rectangle r = ClientRectangle;
                r.Y = ColumnHeadersTop + RowHeight;
                r.Height -= r.Y;
                if (Footer.Visible)
                    r.Height -= RowHeight;
                return r;
            }
        }

        private int ColumnHeadersTop
        {
            get { return Header.Visible ? RowHeight : 0; }
        }

        private int VisibleRows
        {
            get { return Math.Max(1, RowsArea.Height / RowHeight); }
        }

        private void ScrollIntoView()
        {
            int row = _CurrentCell.RowNumber;
            if (row < _TopRow)
                _TopRow = row;
            else if (row >= _TopRow + VisibleRows)
                _TopRow = row - VisibleRows + 1;
        }

        private string CellText(object item, DataGridTextColumn column)
        {
            PropertyDescriptor property = _Manager.GetItemProperties().Find(column.MappingName, true);
            object value = property == null ? null : property.GetValue(item);
            if (value == null || value is DBNull)
                return "";
            return String.Format(System.Globalization.CultureInfo.CurrentCulture, column.ValueStringFormat ?? "{0}", value);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.Clear(BackColor);
            var columns = Columns;
            int x;
            if (Header.Visible)
            {
                g.FillRectangle(SystemBrushes.ControlDark, 0, 0, Width, RowHeight);
                TextRenderer.DrawText(g, Header.Text, Font, new Rectangle(2, 0, Width - 4, RowHeight), SystemColors.ControlLightLight,
                    Painter.Flags(Alignment.MiddleLeft, TextWrappingModes.NoWrap));
            }
            x = 0;
            int top = ColumnHeadersTop;
            g.FillRectangle(SystemBrushes.Control, 0, top, Width, RowHeight);
            foreach (DataGridTextColumn column in columns)
            {
                TextRenderer.DrawText(g, column.HeaderText, column.HeaderFont ?? Font, new Rectangle(x + 2, top, column.Width - 4, RowHeight),
                    ForeColor, Painter.Flags(column.Alignment, column.WrapMode));
                x += column.Width;
            }
            Rectangle area = RowsArea;
            for (int i = 0; i < VisibleRows && _TopRow + i < RowCount; i++)
            {
                int row = _TopRow + i;
                int y = area.Top + i * RowHeight;
                bool current = row == _Manager.Position;
                if (current)
                    g.FillRectangle(SystemBrushes.Highlight, 0, y, Width, RowHeight);
                object item = _Manager.List[row];
                x = 0;
                foreach (DataGridTextColumn column in columns)
                {
                    TextRenderer.DrawText(g, CellText(item, column), column.Font ?? Font, new Rectangle(x + 2, y, column.Width - 4, RowHeight),
                        current ? SystemColors.HighlightText : ForeColor, Painter.Flags(column.Alignment, column.WrapMode));
                    x += column.Width;
                }
            }
            if (Footer.Visible)
            {
                g.FillRectangle(SystemBrushes.Control, 0, Height - RowHeight, Width, RowHeight);
                TextRenderer.DrawText(g, Footer.Text, Font, new Rectangle(0, Height - RowHeight, Width - 2, RowHeight), ForeColor,
                    Painter.Flags(Alignment.MiddleRight, TextWrappingModes.NoWrap));
            }
            Painter.Border(g, ClientRectangle, SystemColors.ControlDark, Radius);
            base.OnPaint(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();
            int column = -1, x = 0;
            var columns = Columns;
            for (int i = 0; i < columns.Count; i++)
            {
                if (e.X >= x && e.X < x + columns[i].Width)
                    column = i;
                x += columns[i].Width;
            }
            if (e.Y < ColumnHeadersTop)
                return;
            if (e.Y < ColumnHeadersTop + RowHeight)
            {
                if (column >= 0 && ColumnHeaderClicked != null)
                    ColumnHeaderClicked(this, new ColumnHeaderClickedEventArgs(column));
                return;
            }
            Rectangle area = RowsArea;
            if (area.Contains(e.Location) && RowCount > 0)
            {
                int row = _TopRow + (e.Y - area.Top) / RowHeight;
                if (row < RowCount)
                    Select(row, Math.Max(column, 0));
            }
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            _TopRow = Math.Max(0, Math.Min(RowCount - VisibleRows, _TopRow - Math.Sign(e.Delta)));
            Invalidate();
        }

        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData)
            {
                case Keys.Up:
                case Keys.Down:
                case Keys.Left:
                case Keys.Right:
                    return true;
                default:
                    return base.IsInputKey(keyData);
            }
        }
    }
}
