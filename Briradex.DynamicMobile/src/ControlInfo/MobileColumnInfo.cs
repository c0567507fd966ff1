using System;
using System.Globalization;
using System.Xml.Serialization;

namespace Briradex.DynamicMobile.ControlInfo
{
    /// <summary>
    /// Definition of one column of a table control.
    /// </summary>
    [Serializable]
    [XmlType("Column")]
    public class MobileColumnInfo
    {
        public MobileColumnInfo()
        {
            Id = "";
            Caption = "";
            Value = "";
        }

        /// <summary>
        /// Gets or sets the column id; the data fields of a row are matched by it.
        /// </summary>
        [XmlAttribute()]
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the caption, a plain text or a multi language caption (see CaptionML).
        /// </summary>
        [XmlAttribute()]
        public string Caption { get; set; }

        /// <summary>
        /// Gets or sets the design width; 0 means the default width.
        /// </summary>
        [XmlAttribute()]
        public int Width { get; set; }

        [XmlAttribute()]
        public AssistEdit AssistEdit { get; set; }

        [XmlAttribute()]
        public NavFieldType NavFieldType { get; set; }

        /// <summary>
        /// Gets or sets the sample value the designer shows.
        /// </summary>
        [XmlAttribute()]
        public string Value { get; set; }

        /// <summary>
        /// Gets the .NET type of the column's values.
        /// </summary>
        [XmlIgnore()]
        public Type DataType
        {
            get { return GetDataType(NavFieldType); }
        }

        /// <summary>
        /// Gets whether the column holds numbers (shown right aligned).
        /// </summary>
        [XmlIgnore()]
        public bool IsNumericDataType
        {
            get
            {
                switch (NavFieldType)
                {
                    case NavFieldType.BigInteger:
                    case NavFieldType.Decimal:
                    case NavFieldType.Integer:
                        return true;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// Returns the caption in the given language; 0 means the current UI language (else English).
        /// </summary>
        public string GetLanguageCaption(int languageId)
        {
            return GetLanguageCaption(Caption, languageId);
        }

        internal static string GetLanguageCaption(string caption, int languageId)
        {
            CaptionML captionML = new CaptionML(caption);
            if (languageId != 0)
                return captionML.GetCaption(languageId);
            // 0 asks for the current UI language, and where the caption has none, English (1033).
            string text = captionML.GetCaption(CultureInfo.CurrentUICulture.LCID);
            return text == caption ? captionML.GetCaption(1033) : text;
        }

        internal static Type GetDataType(NavFieldType fieldType)
        {
            switch (fieldType)
            {
                case NavFieldType.BigInteger: return typeof(long);
                case NavFieldType.Boolean: return typeof(bool);
                case NavFieldType.Date:
                case NavFieldType.DateTime: return typeof(DateTime);
                case NavFieldType.Decimal: return typeof(decimal);
                case NavFieldType.Duration: return typeof(TimeSpan);
                case NavFieldType.Guid: return typeof(Guid);
                case NavFieldType.Integer: return typeof(int);
                default: return typeof(string);
            }
        }
    }
}
