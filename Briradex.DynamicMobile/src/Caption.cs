using System;
using System.Xml.Serialization;

namespace Briradex.DynamicMobile
{
    /// <summary>
    /// Provides a caption for a mobile form in a specific language
    /// </summary>
    [Serializable]
    public class Caption
    {
        /// <summary>
        /// Gets or sets the Language Id of the language which the caption is displayed in.
        /// </summary>
        [XmlAttribute()]
        public int LanguageId { get; set; }

        /// <summary>
        /// Gets or sets the abbreviated name of the language which the caption is displayed in.
        /// </summary>
        [XmlIgnore()]
        public string AbbreviatedLanguageName { get; set; }
        
        /// <summary>
        /// Gets or sets the text of the caption which will be displayed on the mobile device.
        /// </summary>
        [XmlAttribute()]
        public String Text { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public Caption()
        {
            // Defaults to language id 1033 with empty text, so a caption read from XML without
            // attributes still has a language and non-null text.
            this.LanguageId = 1033;
            this.Text = "";
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="languageId">Language Id of the caption</param>
        /// <param name="caption">Text of the caption</param>
        public Caption(int languageId, String caption)
        {
            // Values are stored as given, so a null caption text stays null here.
            LanguageId = languageId;
            Text = caption;
        }
    }
}
