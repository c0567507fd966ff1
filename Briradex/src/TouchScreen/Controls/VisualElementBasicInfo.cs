/*
 * Describes the serializable model of a touch screen: a panel keeps one layout per usage, a layout
 * keeps pages under integer keys, and a page keeps its buttons. Table boxes carry columns and fact
 * boxes carry text. Every visual element inherits the appearance fields and adds position, size,
 * caption, visibility and an integer-keyed bag of serializable extra values. An element can be
 * placed from an "x;y;w;h" string, and an empty string marks it invisible. TableData and
 * TableBoxRow hold table contents by row index. LoadFromAppData reads a whole layout back from a
 * binary file together with a hash of the file's bytes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Drawing;

using Media = System.Windows.Media;
using System.Reflection;
using System.Globalization;
using System.Runtime.Serialization;

namespace Briradex.TouchScreen.Controls
{
    [Serializable()]
    public class VisualElementBasicInfo : Controls.AppearanceInfo
    {
        private string _Caption = "";

        public int Left { get; set; }
        public int Top { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public string Caption
        {
            get
            {
                return _Caption;
            }
            // Each backslash becomes a newline, so "Total\Due" is stored as "Total" and "Due" on
            // two lines. A null value stays null.
            set
            {
                /* Values are automatically trimmed when passed through UriString encoding.
                 * Adding a new line character at the end makes is trimmed rather then the text.
                 */
                _Caption = value?.Replace('\\', '\n');
            }
        }
        public Boolean Visible { get; set; }
        /// <summary>
        /// Keys are integers chosen by the caller. Values go through the serializability check only
        /// when they are added via AddProperty rather than on the dictionary directly.
        /// </summary>
        public Controls.PropertyInfoDictionary Properties { get; private set; }

        public VisualElementBasicInfo()
            : base()
        {
            Properties = new Controls.PropertyInfoDictionary(20);
            // Elements built without a measures string are visible by default.
            Visible = true;
        }

        public VisualElementBasicInfo(int left, int top, int width, int height): this()
        {
            this.Left = left;
            this.Top = top;
            this.Width = width;
            this.Height = height;
        }

        /// <summary>
        /// Parses "left;top;width;height" with the invariant culture, trimming spaces around each
        /// part. For example, "10; 20;300;80" gives Left 10, Top 20, Width 300 and Height 80. A
        /// null or empty string leaves all four at 0 and hides the element. Any count other than
        /// four parts throws ArgumentException, and a non-integer part makes int.Parse throw.
        /// </summary>
        public VisualElementBasicInfo(string measures): this()
        {
            if (!String.IsNullOrEmpty(measures))
            {
                string[] splittedMeasures = measures.Split(';');
                if (splittedMeasures.GetLength(0) != 4)
                    throw new ArgumentException("measures must be in the format 'x;y;w;h'");
                this.Left = int.Parse(splittedMeasures[0].Trim(), CultureInfo.InvariantCulture);
                this.Top = int.Parse(splittedMeasures[1].Trim(), CultureInfo.InvariantCulture);
                this.Width = int.Parse(splittedMeasures[2].Trim(), CultureInfo.InvariantCulture);
                this.Height = int.Parse(splittedMeasures[3].Trim(), CultureInfo.InvariantCulture);
                this.Visible = true;
            }
            else
                this.Visible = false;
        }
        /// <summary>
        /// An integer System.Drawing.Rectangle. Setting it overwrites all four measures at once.
        /// </summary>
        public Rectangle Bounds
        {
            get { return new Rectangle(this.Left, this.Top, this.Width, this.Height); }
            set
            {
                this.Left = value.X;
                this.Top = value.Y;
                this.Width = value.Width;
                this.Height = value.Height;
            }
        }

        public Boolean AddProperty(int index, object value)
        {
            if (value != null)
            { 
                // Accepts values that implement ISerializable or whose type carries
                // [Serializable], which covers primitives and strings. Null skips the check and is
                // stored.
                Boolean serializable = (value is ISerializable) || Attribute.IsDefined(value.GetType(), typeof(SerializableAttribute));
                if(!serializable)
                    throw new ArgumentException("Value is not serializable.");
            }
            // An existing index is overwritten, so the last value set for an index wins. The
            // method returns true whenever it does not throw.
            if (Properties.ContainsKey(index))
                Properties[index] = value;
            else
                Properties.Add(index, value);
            return true;
        }

        public object GetProperty(int index)
        {
            // A missing index and a stored null both yield null.
            if (Properties.ContainsKey(index))
                return Properties[index];
            else
                return null;
        }
    }

    [Serializable()]
    public class PropertyInfoDictionary: Dictionary<Int32, Object>
    {
        public PropertyInfoDictionary(int capacity) : base(capacity) { }
        /// <summary>
        /// Dictionary serializes through ISerializable, so a derived type needs this constructor in
        /// order to be deserialized.
        /// </summary>
        protected PropertyInfoDictionary(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable()]
    public class PropertyInfo
    {
        public Int32 PropertyId { get; set; }
        public Object Value { get; set; }

        public PropertyInfo(int propertyId, object value)
        {
            PropertyId = propertyId;
            Value = value;
        }
    }

    [Serializable()]
    public class TouchButtonInfo : VisualElementBasicInfo
    {
        public String TouchScreenLayoutCode { get; set; }
        public int Index { get; set; }
        public int PageIndex { get; set; }
        public Boolean UseDefaultAppearance { get; set; }
        public Boolean Keypad { get; set; }
        public Boolean Selected { get; set; }

        public TouchButtonInfo()
            : base() { }

        public TouchButtonInfo(int left, int top, int width, int height)
            : base(left, top, width, height) { }

        /// <summary>
        /// The caption is set after the base constructor has applied the measures. A null or empty
        /// measures string hides the button.
        /// </summary>
        public TouchButtonInfo(int index, String caption, string measures)
            : base(measures)
        {
            this.Index = index;
            base.Caption = caption;
        }
    }

    [Serializable()]
    public class TouchPageInfo: VisualElementBasicInfo
    {
        public String TouchScreenLayoutCode { get; set; }
        public int Index { get; set; }
        public String Description { get; set; }
        public Collection<TouchButtonInfo> Buttons { get; private set; }

        public TouchPageInfo()
            : base()
        {
                this.Buttons = new Collection<TouchButtonInfo>();
        }

        public TouchPageInfo(String touchScreenLayoutCode, int index)
            : this()
        {
            this.TouchScreenLayoutCode = touchScreenLayoutCode;
            this.Index = index;
        }
    }

    [Serializable()]
    public class TableBoxInfo : VisualElementBasicInfo
    {
        public Collection<ColumnInfo> Columns { get; private set; }

        public TableBoxInfo()
            : base()
        {
                this.Columns = new Collection<ColumnInfo>();
        }

        public TableBoxInfo(int left, int top, int width, int height)
            : base(left, top, width, height)
        {
                this.Columns = new Collection<ColumnInfo>();
        }

        public TableBoxInfo(String measures)
            : base(measures)
        {
                this.Columns = new Collection<ColumnInfo>();
        }
    }

    [Serializable()]
    public class FactBoxInfo: VisualElementBasicInfo
    {
        public String Content { get; set; }

        public FactBoxInfo(int left, int top, int width, int height)
            : base(left, top, width, height) { }

        public FactBoxInfo(String measures)
            : base(measures) { }

        public FactBoxInfo()
            : base() { }

    }

    [Serializable()]
    public class TouchScreenLayoutInfo
    {
        public Dictionary<int, TouchPageInfo> Pages { get; private set; }

        public String Code { get; set; }
        public String Description { get; set; }
        public TouchScreenLayoutUsage LayoutUsage { get; set; }
        public Boolean Default { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public int StartPage { get; set; }
        /// <summary>
        /// Not serialized. It holds the hash of the file bytes set by LoadFromAppData, and is empty
        /// for instances built through the constructor.
        /// </summary>
        [NonSerialized()]
        private string _HashCode = "";

        public TouchScreenLayoutInfo()
        {
            this.Pages = new Dictionary<int, TouchPageInfo>(5);
        }

        public string LayoutHashCode
        {
            get
            {
                return _HashCode;
            }
            set
            {
                _HashCode = value;
            }
        }

        /// <summary>
        /// Returns null on any failure: a missing or unreadable file, data that does not
        /// deserialize, or content that is not a TouchScreenLayoutInfo. In that last case the null
        /// from the as cast throws when its hash is assigned, and that exception is caught as well.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "If exception occurs, the layout is not loaded form AppData and requested form NAV instead.")]
        public static TouchScreenLayoutInfo LoadFromAppData()
        {
            try
            {
                String path = Briradex.Controls.Cache.CreateAppDataFilePath("TouchScreenLayoutInfo.bin");
                TouchScreenLayoutInfo tslInfo = null;
                using (System.IO.FileStream fileStream = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                {
                    using (System.IO.MemoryStream stream = new System.IO.MemoryStream())
                    {
                        // The file is copied into memory so that the same bytes can be hashed
                        // first and then deserialized.
                        fileStream.CopyTo(stream);
                        string hash = Tools.Serializer.CalculateHash(stream);
                        // Rewinds to the start, whatever position copying and hashing left behind,
                        // so deserialization reads the whole content.
                        stream.Position = 0;
                        tslInfo = Tools.Serializer.DeserializeObject(stream) as TouchScreenLayoutInfo;
                        // The hash covers the raw file bytes, so two loads of an unchanged file
                        // give the same LayoutHashCode.
                        tslInfo.LayoutHashCode = hash;
                    }
                }
                return tslInfo;
            }
            catch
            {
                return null;
            }
        }
    }

    [Serializable()]
    public class TouchPanelInfo: VisualElementBasicInfo
    {
        /// <summary>
        /// Holds one layout per usage value.
        /// </summary>
        public Dictionary<TouchScreenLayoutUsage, TouchScreenLayoutInfo> TouchScreenLayouts { get; private set; }

        public TouchPanelInfo()
            : base()
        {
            this.TouchScreenLayouts = new Dictionary<TouchScreenLayoutUsage, TouchScreenLayoutInfo>(4);
        }

        public TouchPanelInfo(int left, int top, int width, int height)
            : base(left, top, width, height)
        {
            this.TouchScreenLayouts = new Dictionary<TouchScreenLayoutUsage, TouchScreenLayoutInfo>(4);
        }

        public TouchPanelInfo(String measures)
            : base(measures)
        {
            this.TouchScreenLayouts = new Dictionary<TouchScreenLayoutUsage, TouchScreenLayoutInfo>(4);
        }

        public void AddTouchScreenLayout(TouchScreenLayoutUsage usage, TouchScreenLayoutInfo info)
        {
            // Adds or replaces, so a second layout for the same usage overwrites the first one.
            if (!this.TouchScreenLayouts.ContainsKey(usage))
                this.TouchScreenLayouts.Add(usage, info);
            else
                this.TouchScreenLayouts[usage] = info;
        }
    }

    [Serializable()]
    public class TableBoxRow
    {
        private object[] _FieldValues;

        public int RowIndex { get; set; }

        public TableBoxRow(int rowIndex, int maxColIndex)
        {
            // Keeps maxColIndex + 1 from overflowing.
            if (maxColIndex == Int32.MaxValue)
                throw new ArgumentException("Must be smaller than Int32.MaxValue", "maxColIndex");
            // maxColIndex is the highest column index, so 3 gives four slots numbered 0 to 3, and
            // -1 gives an empty row.
            _FieldValues = new object[maxColIndex + 1];
            this.RowIndex = rowIndex;
        }

        public TableBoxRow(int rowIndex, object[] fields)
        {
            // Stores the caller's array itself, so later changes made through either side are seen
            // by both. SetFields works the same way.
            _FieldValues = fields;
            this.RowIndex = rowIndex;
        }

        public void SetFields(object[] fields)
        {
            _FieldValues = fields;
        }

        public object GetValue(int colIndex)
        {
            // There is no bounds check here, so an index outside the array throws
            // IndexOutOfRangeException; SetValue behaves the same.
            return _FieldValues[colIndex];
        }

        public void SetValue(int colIndex, object value)
        {
            _FieldValues[colIndex] = value;
        }
    }

    [Serializable()]
    public class TableData
    {
        /// <summary>
        /// Rows are kept in insertion order. RowIndex values are not checked for uniqueness when
        /// rows are added.
        /// </summary>
        private List<TableBoxRow> rows = new List<TableBoxRow>(10);

        public void AddRow(TableBoxRow row)
        {
            rows.Add(row);
        }

        public TableBoxRow GetRow(int rowIndex)
        {
            // A linear search. With duplicate RowIndex values the earliest added row is returned,
            // and null is returned when none matches.
            foreach (TableBoxRow tbr in rows)
            {
                if (rowIndex == tbr.RowIndex)
                    return tbr;
            }
            return null;
        }

        /// <summary>
        /// Exposing GetEnumerator lets foreach iterate a TableData directly without implementing
        /// IEnumerable.
        /// </summary>
        public List<TableBoxRow>.Enumerator GetEnumerator()
        {
            return this.rows.GetEnumerator();
        }
    }

    [Serializable()]
    public class ColumnInfo
    {
        public int Width { get; set; }
        public int Index { get; set; }
        public String Caption
        {
            get
            {
                return _Caption;
            }
            set
            {
                    /* Values are automatically trimmed when passed through UriString encoding.
                    * Adding a new line character at the end makes is trimmed rather then the text.
                    */
                    _Caption = value?.Replace('\\', '\n');
            }
        }
        public ColumnType ColumnType { get; set; }

        private string _Caption = "";
        /// <summary>
        /// Set to "Column" plus the index by the four-argument constructor, to the given name by
        /// the five-argument one, and left empty by the parameterless one.
        /// </summary>
        private string _FieldName = "";

        public ColumnInfo()
            : base()
        {
            this.Width = 50;
            this.Index = 0;
        }

        public ColumnInfo(String caption, int index, ColumnType type, int width)
            : this()
        {
            this.Caption = caption;
            this.Index = index;
            this.ColumnType = type;
            this.Width = width;
            // For example, index 3 gives "Column3".
            this._FieldName = String.Format(CultureInfo.InvariantCulture, "Column{0}", this.Index);
        }

        public ColumnInfo(String caption, int index, ColumnType type, int width, string fieldName)
            : this(caption, index, type, width)
        {
            // Replaces the generated name with the one given, exactly as passed;
            // NormalizeFieldName is not applied here.
            _FieldName = fieldName;
        }

        /// <summary>
        /// Replaces each listed punctuation, bracket and space character with an underscore, while
        /// other characters pass through. For example, "Qty (Base)" becomes "Qty__Base_". Null or
        /// empty input is returned unchanged.
        /// </summary>
        public static string NormalizeFieldName(string fieldName)
        {
            if (!String.IsNullOrEmpty(fieldName))
            {
                fieldName = fieldName.Replace(":", "_");
                fieldName = fieldName.Replace(".", "_");
                fieldName = fieldName.Replace(" ", "_");
                fieldName = fieldName.Replace("/", "_");
                fieldName = fieldName.Replace("\\", "_");
                fieldName = fieldName.Replace(",", "_");
                fieldName = fieldName.Replace("'", "_");
                fieldName = fieldName.Replace("\"", "_");
                fieldName = fieldName.Replace("(", "_");
                fieldName = fieldName.Replace(")", "_");
                fieldName = fieldName.Replace("-", "_");
                fieldName = fieldName.Replace("&", "_");
                fieldName = fieldName.Replace("[", "_");
                fieldName = fieldName.Replace("]", "_");
                fieldName = fieldName.Replace("{", "_");
                fieldName = fieldName.Replace("}", "_");
                fieldName = fieldName.Replace("?", "_");
                fieldName = fieldName.Replace("%", "_");
                fieldName = fieldName.Replace("!", "_");
                fieldName = fieldName.Replace("<", "_");
                fieldName = fieldName.Replace(">", "_");
            }
            return fieldName;
        }

        public string FieldName
        {
            get
            {
                return this._FieldName;
            }
        }
        public Type DataType
        {
            get
            {
                // Date and DateTime both map to DateTime, and Button maps to the WPF Button type.
                // Any unlisted value falls back to String.
                switch (this.ColumnType)
                {
                    case ColumnType.BigInteger:
                        return typeof(Int64);
                    case ColumnType.Boolean:
                        return typeof(Boolean);
                    case ColumnType.Button:
                        return typeof(System.Windows.Controls.Button);
                    case ColumnType.Date:
                        return typeof(DateTime);
                    case ColumnType.DateTime:
                        return typeof(DateTime);
                    case ColumnType.Decimal:
                        return typeof(Decimal);
                    case ColumnType.Integer:
                        return typeof(Int32);
                    case ColumnType.Text:
                        return typeof(String);
                    default:
                        return typeof(String);
                }
            }
        }
    }
}
