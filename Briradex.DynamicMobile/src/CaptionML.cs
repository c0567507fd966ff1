/*
 * Parses a multi-language caption string such as 1033=Customer;1031=Kunde into caption entries,
 * one per language, and returns the entry for a requested language id. Setting
 * MultiLanguageCaption stores the raw string, then clears the list and parses the string again.
 * GetCaption looks up the list and falls back to the raw string when no entry matches.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Serialization;

namespace Briradex.DynamicMobile
{
    /// <summary>
    /// This is a multi language caption collection. Please set the property MultiLanguageCaption to set multiple values.
    /// </summary>
    [Serializable]
    public class CaptionML
    {
        /// <summary>
        /// Entries parsed from the last non-null MultiLanguageCaption. They are searched in order,
        /// so the first entry for a language id wins.
        /// </summary>
        [XmlIgnore]
        private List<Caption> CaptionList;
        /// <summary>
        /// Raw string as last assigned, including null. GetCaption returns it when no entry
        /// matches.
        /// </summary>
        private string _CaptionML = "";
        private string _Caption = "";

        public CaptionML()
        {
            CaptionList = new List<Caption>(1);
        }

        public CaptionML(string mlCaption) : this()
        {
            MultiLanguageCaption = mlCaption;
        }

        /// <summary>
        /// Receives trailing text that has no four-character language prefix. GetCaption does not
        /// consult it.
        /// </summary>
        private string CaptionText
        {
            get { return _Caption; }
            set { _Caption = value; }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "The exception leaves the caption messageText string empty, which is intended behavior.")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly",
            Justification = "The term MultiLanguageCaption makes perfect sense for value NAV programmer.")]
        public string MultiLanguageCaption
        {
            get { return _CaptionML; }
            set
            {
                var input = value; // working variable
                _CaptionML = value;
                // A null value is stored, but the setter returns before the list is cleared, so
                // the entries parsed from the previous value stay.
                if (value == null)
                    return;

                CaptionList.Clear();
                if (!String.IsNullOrEmpty(_CaptionML))
                {

                    // Backslashes become carriage returns, so a backslash in the source text ends
                    // up as a line break character in the caption.
                    input = input.Replace('\\', '\r');
                    try
                    {
                        while (!String.IsNullOrEmpty(input))
                        {
                            // An entry needs exactly four characters before '='. They are parsed
                            // as an integer, so "abcd=x" throws and the catch clears every entry
                            // parsed so far.
                            if (input.Length > 4 && (input)[4] == '=')
                            {
                                int langId = Convert.ToInt32(input.Substring(0, 4), CultureInfo.InvariantCulture);
                                input = input.Substring(5);

                                int last;

                                // Quoted text may contain ';'. The search for the closing quote
                                // starts at 1 to skip the opening quote. Example: for
                                // "A;B";1031=X, last is 4, the text is A;B, and the rest after
                                // TrimStart is 1031=X.
                                if (input.StartsWith("\"", StringComparison.Ordinal))
                                {
                                    last = input.IndexOf("\"", 1, StringComparison.OrdinalIgnoreCase);
                                }
                                else
                                {
                                    // Unquoted text runs to the next ';'. With none, last is -1
                                    // and the rest of the input is the text, so 1031=Kunde yields
                                    // (1031, Kunde) and ends the loop. An entry with nothing after
                                    // '=' leaves an empty input whose start index 1 is past its
                                    // end, which throws and clears the list.
                                    last = input.IndexOf(";", 1, StringComparison.OrdinalIgnoreCase);
                                }
                                string text = "";
                                if (last > -1)
                                {
                                    text = input.Substring(0, last).TrimEnd('"').TrimStart('"');
                                }
                                else
                                    text = input;

                                CaptionList.Add(new Caption(langId, text));
                                // Go on after the text (and its closing quote) and the ";".
                                input = last > -1 ? input.Substring(last + 1).TrimStart('"', ';') : "";

                            }
                            else
                            {
                                // Text without a language prefix ends the parse, and everything
                                // left becomes CaptionText.
                                CaptionText = input;
                                input = "";
                            }
                        }
                    }
                    catch
                    {
                        CaptionList.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Returns the text of the first entry whose LanguageId equals languageId. Otherwise it
        /// returns the whole unparsed MultiLanguageCaption, for example 1033=Customer when asked
        /// for 1031 and only 1033 is present.
        /// </summary>
        public string GetCaption(int languageId)
        {
            foreach (Caption text in CaptionList)
            {
                if (text.LanguageId == languageId)
                    return text.Text;
            }
            return _CaptionML;
        }
    }
}
