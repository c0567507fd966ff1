/*
 * Shows a DataTable through a ListView in GridView mode. AddColumn adds both a table column and a
 * display column whose cell template is chosen by the column type and bound by field name. Rows
 * are built in steps: AddField and AddButton fill a pending row, and InsertRow appends it to the
 * table. Button clicks, selection changes, double-clicks and the Return key become
 * ActionButtonEventArgs events that carry the row index. Row heights are recomputed so that
 * NumberOfRows rows fill the list, both when that count changes and after each layout pass of the
 * list's inner ScrollViewer.
 */
#region Using directives

using Briradex.TouchScreen.Controls;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

#endregion

namespace Briradex.DynamicRetail.PosForm
{
  /// <summary>
  /// This control allows the storage of table-like information that has to be visualized.
  /// However, it does not provide a complete grid implementation. Note that although column names
  /// can be freely defined, the column count determines what controls are displayed in the column.
  /// e.g. if the first column is to display buttons and be of type text, the DataType of the DataTable
  /// has to be set accordingly to System.String (not System.Presentation.Controls.Button!). The type
  /// determines the visual display of the tile.
  /// </summary>
  public partial class TableBox : UserControl, IDisposable
  {
    /// <summary>
    /// Set once Dispose(bool) has run, so later Dispose calls do nothing.
    /// </summary>
    private bool Disposed;

    #region History

    /// <summary>
    /// Raised by a mouse double-click on a row and by the Return key; the column index is always -1
    /// and DoubleClick is true.
    /// </summary>
    public event EventHandler<ActionButtonEventArgs> OnDoubleClick;

    /// <summary>
    /// Raised with the new selected index and column -1; the sender is the one received from the
    /// list's own selection event.
    /// </summary>
    public event EventHandler<ActionButtonEventArgs> OnSelectionChanged;

    /// <summary>
    /// The four swipe events carry no data and are raised through the public Raise methods below.
    /// </summary>
    public event EventHandler OnSwipeLeft;

    public event EventHandler OnSwipeRight;

    public event EventHandler OnSwipeUp;

    public event EventHandler OnSwipeDown;

    /// <summary>
    /// Public so code outside the control can raise the event; it does nothing when no handler is
    /// attached.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate",
      Justification = "That is exactly what this method is doing: Raising the event")]
    public void RaiseSwipeLeft()
    {
      if (OnSwipeLeft != null)
        OnSwipeLeft(this, new EventArgs());
    }

    [SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate",
      Justification = "That is exactly what this method is doing: Raising the event")]
    public void RaiseSwipeRight()
    {
      if (OnSwipeRight != null)
        OnSwipeRight(this, new EventArgs());
    }

    [SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate",
      Justification = "That is exactly what this method is doing: Raising the event")]
    public void RaiseSwipeUp()
    {
      if (OnSwipeUp != null)
        OnSwipeUp(this, new EventArgs());
    }

    [SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate",
      Justification = "That is exactly what this method is doing: Raising the event")]
    public void RaiseSwipeDown()
    {
      if (OnSwipeDown != null)
        OnSwipeDown(this, new EventArgs());
    }

    #endregion

    #region Properties

    /// <summary>
    /// A dependency property so it can be styled or bound; it defaults to a transparent brush.
    /// </summary>
    public System.Windows.Media.Brush HeaderBackground
    {
      get { return (System.Windows.Media.Brush)GetValue(HeaderBackgroundProperty); }
      set { SetValue(HeaderBackgroundProperty, value); }
    }
    public static readonly DependencyProperty HeaderBackgroundProperty =
      DependencyProperty.Register("HeaderBackground",
        typeof(System.Windows.Media.Brush),
        typeof(TableBox),
        new PropertyMetadata(new SolidColorBrush(Colors.Transparent)));

    public System.Windows.Media.Brush HeaderForeground
    {
      get { return (System.Windows.Media.Brush)GetValue(HeaderForegroundProperty); }
      set { SetValue(HeaderForegroundProperty, value); }
    }
    public static readonly DependencyProperty HeaderForegroundProperty =
      DependencyProperty.Register("HeaderForeground",
        typeof(System.Windows.Media.Brush),
        typeof(TableBox),
        new PropertyMetadata(new SolidColorBrush(Colors.Black)));

    /// <summary>
    /// Registered on TableBox itself with a default of 3, separate from the inherited
    /// Control.BorderThickness.
    /// </summary>
    public System.Windows.Thickness BorderThickness
    {
      get { return (System.Windows.Thickness)GetValue(BorderThicknessProperty); }
      set { SetValue(BorderThicknessProperty, value); }
    }
    public static readonly DependencyProperty BorderThicknessProperty =
      DependencyProperty.Register("BorderThickness",
        typeof(System.Windows.Thickness),
        typeof(TableBox),
        new PropertyMetadata(new System.Windows.Thickness(3)));

    public System.Windows.CornerRadius CornerRadius
    {
      get { return (System.Windows.CornerRadius)GetValue(CornerRadiusProperty); }
      set { SetValue(CornerRadiusProperty, value); }
    }
    public static readonly DependencyProperty CornerRadiusProperty =
      DependencyProperty.Register("CornerRadius",
        typeof(System.Windows.CornerRadius),
        typeof(TableBox),
        new PropertyMetadata(new System.Windows.CornerRadius(4)));

    /// <summary>
    /// Values below 10 are raised to 10, e.g. setting 8 stores 10. The value goes to the list's
    /// font size and is also published as the "LineFontSize" resource on the list.
    /// </summary>
    public double LineFontSize
    {
      get { return _LineFontSize; }
      set
      {
        _LineFontSize = value;
        if (_LineFontSize < 10)
          _LineFontSize = 10;

        if (listView1 != null)
          listView1.FontSize = LineFontSize;

        listView1.Resources["LineFontSize"] = LineFontSize;
      }
    }
    #region IDisposable Members

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Disposes the current table only when called through Dispose(); called from anywhere else it
    /// just sets the flag.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (!Disposed)
      {
        if (disposing)
        {
          // The table may have been set to null.
          _table?.Dispose();
        }

        Disposed = true;
      }
    }

    #endregion

    /// <summary>
    /// Number of rows that fill the complete table.
    /// This value determines the height of the rows.
    /// </summary>
    private int _NumberOfRows = 0;
    /// <summary>
    /// Setting this recomputes row heights at once; 0 or a negative count leaves the heights as
    /// they are, because UpdateHeight skips them.
    /// </summary>
    public int NumberOfRows
    {
      get { return _NumberOfRows; }
      set
      {
        _NumberOfRows = value;

        UpdateHeight(NumberOfRows);
      }
    }
    /// <summary>
    /// This method is necessary to bubble up the Escape key.
    /// </summary>
    /// <param name="e"></param>
    protected override void OnKeyUp(KeyEventArgs e)
    {
      base.OnPreviewKeyUp(e);
      if (e != null)
      {
        if (e.Key == Key.Escape)
        {
        }
      }
    }

    #endregion

    #region Private Fields

    /// <summary>
    /// Backing store for the list, bound through its DefaultView; the Table setter replaces it.
    /// </summary>
    private DataTable _table = new DataTable();
    /// <summary>
    /// Pending row filled by AddField and AddButton. It is not in the table until InsertRow adds it
    /// and resets this to null.
    /// </summary>
    private DataRow _row = null;
    private List<object> _itemArray = null;
    /// <summary>
    /// Found inside the ListView template by FindScrollViewer; until then UpdateHeight does
    /// nothing.
    /// </summary>
    private ScrollViewer _ScrollView = null;
    private Visibility horizontalVisibility = Visibility.Collapsed;

    private double _LineFontSize = 12;

    private GridView _GridView = new GridView();

    /// <summary>
    /// Guards against re-entry: UpdateHeight changes the container style and calls UpdateLayout,
    /// which can raise LayoutUpdated again.
    /// </summary>
    private bool updating = false;

    #endregion

    #region Constructor

    public TableBox()
    {
      this.InitializeComponent();
      this.listView1.View = this._GridView;

      this.listView1.FontSize = this.LineFontSize;
      this.listView1.Foreground = new SolidColorBrush(Colors.Black);

      // Binding to the DefaultView makes rows added to or removed from the table appear in the
      // list without further calls.
      this.listView1.ItemsSource = this._table.DefaultView as IEnumerable;
      this._table.Locale = CultureInfo.InvariantCulture; //To Avoid XML Convert Error

      // The ScrollViewer sits inside the ListView template. Row heights follow layout changes only
      // after it has been found. The template is applied when the list is first laid out, so it is
      // looked for again once the list has loaded.
      this.FindScrollViewer();
      this.listView1.Loaded += (sender, e) => this.FindScrollViewer();
    }

    /// <summary>
    /// The null check means the handler is attached at most once; the search runs until it finds
    /// the ScrollViewer.
    /// </summary>
    private void FindScrollViewer()
    {
      if (this._ScrollView == null)
      {
        this._ScrollView = this.FindVisualChild<ScrollViewer>(this.listView1);
        if (this._ScrollView != null)
        {
          this._ScrollView.LayoutUpdated += ScrollViewLayoutUpdated;
        }
      }
    }

    /// <summary>
    /// Runs after every layout pass of the ScrollViewer, e.g. after a resize, so row heights follow
    /// the list's current height.
    /// </summary>
    private void ScrollViewLayoutUpdated(object sender, EventArgs e)
    {
      if (this._ScrollView == null)
        FindScrollViewer();

      Visibility newVisibility = this._ScrollView.ComputedHorizontalScrollBarVisibility;
      if (this.horizontalVisibility != newVisibility)
      {
        this.horizontalVisibility = newVisibility;
      }

      //Ensure rows have the correct height
      if (!this.updating)
      {
        // Set before UpdateHeight so the layout pass it forces does not start a nested
        // recalculation.
        this.updating = true;
        this.UpdateHeight(this.NumberOfRows);
        this.updating = false;
      }
    }

    /// <summary>
    /// Splits the list's height among the rows: 45 is taken for the header, and 50 more when the
    /// horizontal scrollbar shows. For example, 545 high with 10 rows gives (545 - 45) / 10 = 50
    /// per row; with the scrollbar it gives (545 - 50 - 45) / 10 = 45.
    /// </summary>
    public void UpdateHeight(int numberOfRows)
    {
      if (numberOfRows > 0)
      {
        if (this._ScrollView != null)
        {
          Visibility vis = this._ScrollView.ComputedHorizontalScrollBarVisibility;
          double height = this.listView1.ActualHeight;
          if (vis == Visibility.Visible)
          {
            height -= 50;
          }
          height -= 45; //Header
                        //Each row is set to a maximum height
          height /= numberOfRows;

          // The new style is based on the current container style, so its other setters are kept;
          // each call adds one more BasedOn level.
          var style = new Style(typeof(ListViewItem), this.listView1.ItemContainerStyle);
          style.Setters.Add(new Setter(HeightProperty, height));
          this.listView1.ItemContainerStyle = style;
          // Applies the new row height at once instead of waiting for the next layout pass.
          this.listView1.UpdateLayout();
        }
      }
    }

    /// <summary>
    /// Depth-first search that tests each child before its subtree and returns the first descendant
    /// of type T1. It returns null when there is none, e.g. before the template has been applied.
    /// </summary>
    private T1 FindVisualChild<T1>(DependencyObject obj) where T1 : DependencyObject
    {
      for (int n = 0; n < VisualTreeHelper.GetChildrenCount(obj); n++)
      {
        var child = VisualTreeHelper.GetChild(obj, n);
        if (child != null)
        {
          var found = child as T1;
          if (found != null)
            return found;

          T1 childOfChild = this.FindVisualChild<T1>(child);
          if (childOfChild != null)
            return childOfChild;
        }
      }

      return null;
    }
    #endregion

    /// <summary>
    /// Click handler for button cells made by AddColumn. The column index comes from
    /// CommandParameter: 0 if it is absent and -1 if it is not an integer.
    /// </summary>
    public void ClickButton(object sender, RoutedEventArgs e)
    {
      if (e == null) throw new ArgumentNullException("e");

      var btn = sender as Button;
      // Selecting the row bound to the button makes SelectedIndex the clicked row, so the event
      // reports that row even if another one was selected before.
      this.listView1.SelectedItem = btn.DataContext;
      var rowidx = this.listView1.SelectedIndex;
      int parm = 0;
      if (btn.CommandParameter != null)
        if (!int.TryParse(btn.CommandParameter.ToString(), out parm))
          parm = -1;

      if (this.OnActionButtonClicked != null)
        this.OnActionButtonClicked(sender, new ActionButtonEventArgs(rowidx, parm, false));

      // Left unhandled so the click keeps bubbling to the elements above.
      e.Handled = false;
    }

    /// <summary>
    /// Counts display columns, not DataTable columns.
    /// </summary>
    public bool HasColumns
    {
      get { return this._GridView.Columns.Count > 0; }
    }

    /// <summary>
    /// Clears rows first, then table columns, then display columns, so the table and the grid stay
    /// in step.
    /// </summary>
    public void RemoveAllColumns()
    {
      this._table.Clear();
      this._table.Columns.Clear();
      this._GridView.Columns.Clear();
    }

    public DataTable Table
    {
      get { return this._table; }
      // String cells of the incoming table have backslashes replaced by newlines, e.g.
      // "Line1\Line2" shows on two lines. Setting null clears the list's ItemsSource.
      set
      {
        //Convert embedded new line strings
        if (value != null)
        {
          foreach (DataRow r in value.Rows)
          {
            foreach (DataColumn c in value.Columns)
            {
              if (c.DataType == typeof(string))
              {
                var val = r[c.ColumnName] as string;
                if (!string.IsNullOrEmpty(val))
                  val = val.Replace('\\', '\n');
                r[c.ColumnName] = val;
              }
            }
          }
        }

        this._table = value;
        this.listView1.ItemsSource = this._table?.DefaultView as IEnumerable;
      }
    }

    /// <summary>
    /// Adds a column based on the provided information.
    /// </summary>
    /// <param name="info"></param>
    /// <returns></returns>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling",
      Justification = "This method adds columns to a data grid view, which is - per definition - capable of displaying and consuming many different types of objects and types.")]
    public bool AddColumn(ColumnInfo info)
    {
      if (info == null) throw new ArgumentNullException("info");

      var gridViewColumn = new GridViewColumn();
      var template = new DataTemplate();
      FrameworkElementFactory DataConfig = null;

      this._table.Columns.Add(info.FieldName);

      // Default header style; each case below picks its own from the list's resources.
      var style = this.listView1.Resources["GridViewColumnHeader"] as Style;

      switch (info.ColumnType)
      {
        // A two-state check box centered in the cell and bound to the field.
        case ColumnType.CheckBox:
          {
            DataConfig = new FrameworkElementFactory(typeof(System.Windows.Controls.CheckBox));
            DataConfig.SetValue(CheckBox.HorizontalAlignmentProperty, HorizontalAlignment.Center);
            DataConfig.SetValue(CheckBox.NameProperty, info.FieldName);
            DataConfig.SetValue(CheckBox.IsThreeStateProperty, false);
            DataConfig.SetBinding(CheckBox.IsCheckedProperty, new Binding(info.FieldName));
            DataConfig.SetValue(CheckBox.MarginProperty, new Thickness(5));
            DataConfig.SetValue(CheckBox.VerticalAlignmentProperty, VerticalAlignment.Center);

            style = this.listView1.Resources["CenteredGridViewColumnHeader"] as Style;
          }
          break;
        // Label and Date share a left-aligned Label whose content passes through DateConverter.
        case ColumnType.Label:
        case ColumnType.Date:
          {
            DataConfig = new FrameworkElementFactory(typeof(System.Windows.Controls.Label));
            DataConfig.SetValue(Label.HorizontalContentAlignmentProperty, HorizontalAlignment.Left);
            DataConfig.SetValue(Label.NameProperty, info.FieldName);
            DataConfig.SetBinding(Label.ContentProperty, new Binding(info.FieldName) { Converter = new DateConverter() });
            DataConfig.SetValue(Label.MarginProperty, new Thickness(5));
            DataConfig.SetValue(Label.VerticalAlignmentProperty, VerticalAlignment.Center);

            style = this.listView1.Resources["LeftAlignedGridViewColumnHeader"] as Style;
          }
          break;
        // Currency, integer and decimal values are right-aligned and pass through
        // BlankZeroConverter.
        case ColumnType.CurrencyLabel:
        case ColumnType.Integer:
        case ColumnType.Decimal:
          {
            DataConfig = new FrameworkElementFactory(typeof(System.Windows.Controls.TextBlock));
            DataConfig.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Right);
            DataConfig.SetValue(TextBlock.NameProperty, info.FieldName);
            DataConfig.SetBinding(TextBlock.TextProperty, new Binding(info.FieldName) { Converter = new BlankZeroConverter() });
            DataConfig.SetValue(TextBlock.MarginProperty, new Thickness(5));
            DataConfig.SetValue(TextBlock.VerticalAlignmentProperty, VerticalAlignment.Center);

            style = this.listView1.Resources["RightAlignedGridViewColumnHeader"] as Style;
          }
          break;
        // Clicks go to ClickButton. CommandParameter holds info.Index as an invariant-culture
        // string, which ClickButton parses back into the column index.
        case ColumnType.Button:
          {
            DataConfig = new FrameworkElementFactory(typeof(System.Windows.Controls.Button));
            DataConfig.SetValue(Button.NameProperty, info.FieldName);
            DataConfig.SetBinding(Button.ContentProperty, new Binding(info.FieldName));
            DataConfig.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(this.ClickButton));

            DataConfig.SetValue(Button.MarginProperty, new Thickness(2));
            DataConfig.SetValue(Button.HorizontalAlignmentProperty, HorizontalAlignment.Stretch);
            DataConfig.SetValue(Button.HorizontalContentAlignmentProperty, HorizontalAlignment.Center);
            DataConfig.SetValue(ButtonBase.CommandParameterProperty, info.Index.ToString(CultureInfo.InvariantCulture));
            DataConfig.SetValue(Button.VerticalAlignmentProperty, VerticalAlignment.Center);
            DataConfig.SetValue(Button.VerticalContentAlignmentProperty, VerticalAlignment.Center);

            style = this.listView1.Resources["CenteredGridViewColumnHeader"] as Style;
          }
          break;
        // Any other column type shows wrapping, left-aligned text.
        default:
          {
            DataConfig = new FrameworkElementFactory(typeof(System.Windows.Controls.TextBlock));
            DataConfig.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Left);
            DataConfig.SetValue(TextBlock.NameProperty, info.FieldName);
            DataConfig.SetValue(TextBlock.TextWrappingProperty, TextWrapping.Wrap);
            DataConfig.SetBinding(TextBlock.TextProperty, new Binding(info.FieldName));
            DataConfig.SetValue(TextBlock.MarginProperty, new Thickness(5));
            DataConfig.SetValue(TextBlock.VerticalAlignmentProperty, VerticalAlignment.Center);

            style = this.listView1.Resources["LeftAlignedGridViewColumnHeader"] as Style;
          }
          break;
      }

      // Every cell of the column is built from this single factory.
      template.VisualTree = DataConfig;

      gridViewColumn.Header = info.Caption;
      gridViewColumn.CellTemplate = template;

      gridViewColumn.Width = info.Width;
      gridViewColumn.HeaderContainerStyle = style;
      this._GridView.Columns.Add(gridViewColumn);

      return true;
    }

    public int AddRow(ListViewItem item)
    {
      return this.listView1.Items.Add(item);
    }

    #region Private methods

    private void ListView1SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      if (this.OnSelectionChanged != null)
      {
        this.OnSelectionChanged(sender, new ActionButtonEventArgs(this.listView1.SelectedIndex, -1, false));
      }
    }

    /// <summary>
    /// Writes into the pending row by column position and creates that row on first use; strings
    /// get the same backslash-to-newline replacement as in the Table setter.
    /// </summary>
    public void AddField(int columnIndex, object value)
    {
      var str = value as string;
      if (str != null) value = str.Replace('\\', '\n');

      if (this._row == null)
        this._row = this._table.NewRow();

      this._row[columnIndex] = value;

      if (this._itemArray == null)
      {
        this._itemArray = new List<object>();
      }

      this._itemArray.Add(value);
    }

    /// <summary>
    /// Puts a TouchButton into the pending row at column columnInfo.Index, showing the caption in a
    /// Viewbox so the text scales with the button.
    /// </summary>
    public void AddButton(ColumnInfo columnInfo)
    {
      if (columnInfo == null) throw new ArgumentNullException("columnInfo");

      if (this._row == null)
        this._row = this._table.NewRow();
      var button = new TouchButton();
      button.Click += this.ButtonClick;

      var viewbox = new Viewbox { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch };
      var text = new TextBlock { Text = columnInfo.Caption };
      button.Content = viewbox;
      viewbox.Child = text;

      this._row[columnInfo.Index] = button;

      if (this._itemArray == null)
      {
        this._itemArray = new List<object>();
      }

      this._itemArray.Add(button);
    }

    private void ButtonClick(object sender, RoutedEventArgs e)
    {
    }

    /// <summary>
    /// Appends the pending row and returns its position in the table; a pending row must exist
    /// first, because DataRowCollection.Add rejects null. Clearing the field makes the next
    /// AddField start a new row.
    /// </summary>
    public int InsertRow()
    {
      this._table.Rows.Add(this._row);
      int index = this._table.Rows.IndexOf(this._row);
      this._row = null;
      return index;
    }

    /// <summary>
    /// Deleting is true only while the removal runs, so code reacting to the resulting list changes
    /// can check it.
    /// </summary>
    public bool DeleteRow(int index)
    {
      this.Deleting = true;
      this._table.Rows.RemoveAt(index);
      this.Deleting = false;
      return true;
    }

    /// <summary>
    /// Removes every row but keeps the columns, with the same Deleting bracket as DeleteRow.
    /// </summary>
    public bool DeleteAllRows()
    {
      this.Deleting = true;
      this._table.Rows.Clear();
      this.Deleting = false;
      return true;
    }

    /// <summary>
    /// Like DeleteAllRows, this clears the data through DataTable.Clear and leaves the columns in
    /// place.
    /// </summary>
    public bool ClearTable()
    {
      this.Deleting = true;
      this._table.Clear();
      this.Deleting = false;
      return true;
    }

    /// <summary>
    /// Writes straight into a row already in the table, with the same backslash-to-newline rule;
    /// the bound list updates from the table.
    /// </summary>
    public bool ChangeValue(int rowIndex, int colIndex, object newValue)
    {
      var str = newValue as string;
      if (str != null) newValue = str.Replace('\\', '\n');

      this._table.Rows[rowIndex][colIndex] = newValue;
      return true;
    }

    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
      Justification = "The exception will be handled externally by C/AL Code by analyzing the LastErrorText property if necessary.")]
    public int SelectedIndex
    {
      // Selects the row and scrolls it into view. A failure is stored in LastErrorText and not
      // thrown, so callers have to check that property.
      get { return this.listView1.SelectedIndex; }
      set
      {
        try
        {
          this.listView1.SelectedIndex = value;
          this.listView1.ScrollIntoView(this.listView1.SelectedItem);
        }
        catch (Exception ex)
        {
          this.LastErrorText = ex.Message;
        }
      }
    }

    //Store error message
    public string LastErrorText { get; private set; }

    //Row has been clicked
    public event EventHandler<ActionButtonEventArgs> OnActionButtonClicked;

    //External controls
    public bool Inserting { get; set; }

    /// <summary>
    /// Set by DeleteRow, DeleteAllRows and ClearTable while they run, and can also be set from
    /// outside.
    /// </summary>
    public bool Deleting { get; set; }
    #endregion

    /// <summary>
    /// Walks up from the clicked element to its ListViewItem. A double-click on the header or on
    /// empty space finds none and raises nothing.
    /// </summary>
    private void ListView1MouseDoubleClick(object sender, RoutedEventArgs e)
    {
      if (this.OnDoubleClick != null)
      {
        var element = (DependencyObject)e.OriginalSource;
        while (element != null && !(element is ListViewItem))
          element = VisualTreeHelper.GetParent(element);

        //Only fire when a row has been clicked.
        if (element != null)
        {
          this.OnDoubleClick(sender, new ActionButtonEventArgs(this.listView1.SelectedIndex, -1, true));
        }
      }
    }

    /// <summary>
    /// Gives the keyboard the same result as a double-click, reporting the currently selected row.
    /// </summary>
    private void ListView1KeyUp(object sender, KeyEventArgs e)
    {
      if (e.Key == Key.Return || e.Key == Key.Return)
        if (this.OnDoubleClick != null)
        {
          this.OnDoubleClick(sender, new ActionButtonEventArgs(this.listView1.SelectedIndex, -1, true));
        }
    }
  }
}
