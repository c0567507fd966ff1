using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml.Serialization;
using Briradex.DynamicMobile.ControlData;

namespace Briradex.DynamicMobile.ControlInfo
{
    /// <summary>
    /// Definition of one control of a mobile form as the server sends it. Layout values are in the
    /// 240x320 design space.
    /// </summary>
    [Serializable]
    [XmlType("Control")]
    public class MobileControlInfo
    {
        public MobileControlInfo()
        {
            Id = "";
            Name = "";
            Caption = "";
            Confirm = "";
            HintText = "";
            FontFamily = "Tahoma";
            ForeColor = Color.Black;
            BackColor = Color.Transparent;
            Value = "";
        }

        public MobileControlInfo(string id) : this()
        {
            Id = id;
        }

        [XmlAttribute()]
        public string Id { get; set; }

        [XmlAttribute()]
        public string Name { get; set; }

        [XmlAttribute()]
        public ControlType ControlType { get; set; }

        [XmlAttribute()]
        public NavFieldType NavFieldType { get; set; }

        /// <summary>
        /// Gets or sets the caption, a plain text or a multi language caption (see CaptionML).
        /// </summary>
        [XmlAttribute()]
        public string Caption { get; set; }

        /// <summary>
        /// Gets or sets the question to confirm before the control sends.
        /// </summary>
        [XmlAttribute()]
        public string Confirm { get; set; }

        [XmlAttribute()]
        public string FontFamily { get; set; }

        [XmlAttribute()]
        public FontStyle Style { get; set; }

        /// <summary>
        /// Gets or sets the hint shown in an empty text box.
        /// </summary>
        [XmlAttribute()]
        public string HintText { get; set; }

        [XmlAttribute()]
        public int Left { get; set; }

        [XmlAttribute()]
        public int Top { get; set; }

        [XmlAttribute()]
        public int Width { get; set; }

        [XmlAttribute()]
        public int Height { get; set; }

        [XmlAttribute()]
        public int TabIndex { get; set; }

        [XmlAttribute()]
        public bool ReadOnly { get; set; }

        /// <summary>
        /// Gets or sets whether a change of the control is sent to the server at once.
        /// </summary>
        [XmlAttribute()]
        public bool SendControl { get; set; }

        /// <summary>
        /// Gets or sets whether this control is the form's default button.
        /// </summary>
        [XmlAttribute()]
        public bool DefaultControl { get; set; }

        [XmlAttribute()]
        public AssistEdit AssistEdit { get; set; }

        [XmlIgnore()]
        public Color ForeColor { get; set; }

        [XmlIgnore()]
        public Color BackColor { get; set; }

        /// <summary>
        /// Gets or sets ForeColor as a Navision colour number (red + green*256 + blue*65536, -1 transparent).
        /// </summary>
        [XmlAttribute("ForeColor")]
        public int ForeColorValue
        {
            get { return ToColorValue(ForeColor); }
            set { ForeColor = FromColorValue(value); }
        }

        /// <summary>
        /// Gets or sets BackColor as a Navision colour number.
        /// </summary>
        [XmlAttribute("BackColor")]
        public int BackColorValue
        {
            get { return ToColorValue(BackColor); }
            set { BackColor = FromColorValue(value); }
        }

        /// <summary>
        /// Gets or sets the value: the text of a label, or the MobileTableInfo of a table.
        /// </summary>
        [XmlElement("Value", typeof(string))]
        [XmlElement("Table", typeof(MobileTableInfo))]
        public object Value { get; set; }

        /// <summary>
        /// Gets or sets the entries of a list or combo box.
        /// </summary>
        [XmlArray("SelectionItems")]
        [XmlArrayItem("Item")]
        public string[] SelectionItems { get; set; }

        [XmlIgnore()]
        public Point Location
        {
            get { return new Point(Left, Top); }
            set { Left = value.X; Top = value.Y; }
        }

        [XmlIgnore()]
        public Size Size
        {
            get { return new Size(Width, Height); }
            set { Width = value.Width; Height = value.Height; }
        }

        [XmlIgnore()]
        public Rectangle Bounds
        {
            get { return new Rectangle(Left, Top, Width, Height); }
            set { Location = value.Location; Size = value.Size; }
        }

        [XmlIgnore()]
        public bool HasAssistEdit
        {
            get { return AssistEdit != AssistEdit.None; }
        }

        /// <summary>
        /// Gets whether the user can put the focus on the control.
        /// </summary>
        [XmlIgnore()]
        public bool CanFocus
        {
            get
            {
                switch (ControlType)
                {
                    case ControlType.None:
                    case ControlType.Label:
                    case ControlType.Image:
                    case ControlType.SubForm:
                        return false;
                    default:
                        return !ReadOnly;
                }
            }
        }

        /// <summary>
        /// Gets the .NET type of the control's value.
        /// </summary>
        [XmlIgnore()]
        public Type DataType
        {
            get { return MobileColumnInfo.GetDataType(NavFieldType); }
        }

        /// <summary>
        /// Returns the caption in the given language; 0 means the current UI language (else English).
        /// </summary>
        public string GetLanguageCaption(int languageId)
        {
            return MobileColumnInfo.GetLanguageCaption(Caption, languageId);
        }

        /// <summary>
        /// Creates the data sent back to the server for the control's current value.
        /// </summary>
        public MobileControlDataInfo CreateDataInfo(object value, object previous)
        {
            MobileControlDataInfo info = new MobileControlDataInfo();
            info.Id = Id;
            info.Value = value;
            return info;
        }

        private static int ToColorValue(Color color)
        {
            if (color == Color.Transparent)
                return -1;
            return ColorTranslator.ToWin32(color);
        }

        private static Color FromColorValue(int value)
        {
            if (value < 0)
                return Color.Transparent;
            return ColorTranslator.FromWin32(value);
        }
    }
}
