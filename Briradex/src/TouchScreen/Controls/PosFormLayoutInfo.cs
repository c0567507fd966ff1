/*
 * Carries the serializable appearance settings of the POS form, with its fact boxes, table, scan
 * box and touch panel, and caches them in a file under AppData. LoadFromAppData reads that file,
 * hashes its raw bytes, deserializes it and stores the hash on the result, while SaveToAppData
 * writes the current object back. LayoutInfoHashCode gives a fingerprint of the serialized object
 * and computes it on first read when none is set. Both file methods swallow every exception:
 * loading yields null and saving does nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Briradex.Controls;
using Briradex.Tools;
using System.Drawing;
using System.Diagnostics.CodeAnalysis;

namespace Briradex.TouchScreen.Controls
{
    [Serializable()]
    public class PosFormLayoutInfo : AppearanceInfo
    {
        public PageEffect Effect { get; set; }
        public ButtonAppearance SelectedButtonAppearance { get; set; }
        public bool DropShadow { get; set; }
        public int PosBackColor { get; set; }
        public String CompanyName { get; set; }
        public int StartPage { get; set; }
        public FactBoxInfo ItemImageFactBox { get; set; }
        public FactBoxInfo LogoFactBox { get; set; }
        public FactBoxInfo HeaderFactBox { get; set; }
        public FactBoxInfo LineFactBox { get; set; }
        public FactBoxInfo TotalsFactBox { get; set; }
        public TableBoxInfo TableBox { get; set; }
        public FactBoxInfo ScanBox { get; set; }
        public TouchPanelInfo TouchPanel { get; set; }

        public ScreenMode ScreenMode { get; set; }
        public System.Windows.Rect Bounds { get; set; }
        /// <summary>
        /// Marked NonSerialized so that, with a formatter that honors the attribute, the cached
        /// value is not part of the data it fingerprints.
        /// </summary>
        [NonSerialized()]
        private string _HashCode = "";

        public PosFormLayoutInfo()
        {
            CompanyName = "";
            Effect = PageEffect.Fade;
            DropShadow = true;
            PosBackColor = General.ConvertColor(Color.White);
            GradientEffect = GradientEffect.Medium;
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "When no hash code can be calculated for an object, String.Empty will be returned.")]
        public String LayoutInfoHashCode
        {
            get
            {
                // An empty value means the hash has not been computed yet. It is built once from
                // the serialized object and then reused, so later property changes do not alter it
                // until the setter clears it to empty. A failed serialization leaves it empty, so
                // the next read tries again.
                if (String.IsNullOrEmpty(_HashCode))
                {
                    try
                    {
                        _HashCode = Serializer.CalculateHash(Serializer.SerializeObject(this));
                    }
                    catch
                    {
                        _HashCode = "";
                    }
                }
                return _HashCode;
            }
            set
            {
                _HashCode = value;
            }
        }


        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Filename for AppData cache file could not be generated, so the data will not be cached. This is tested at a later stage.")]
        static private String FileName
        {
            get
            {
                return Cache.CreateAppDataFilePath(@"PosFormLayoutInfo.bin");
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Data could not be loaded form AppData, will be requested form NAV at a later stage.")]
        static public PosFormLayoutInfo LoadFromAppData()
        {
            try
            {
                PosFormLayoutInfo info = null;
                FileStream fs = null;
                try
                {
                    fs = new FileStream(FileName, FileMode.Open, FileAccess.Read);
                    using (MemoryStream ms = new MemoryStream())
                    {
                        fs.CopyTo(ms);
                        fs.Flush();
                        // The hash comes from the file's bytes as stored, not from serializing the
                        // loaded object again.
                        string hashCode = Serializer.CalculateHash(ms);
                        // Rewinds the copy, which CopyTo leaves at its end, so that
                        // deserialization starts at the first byte.
                        ms.Position = 0;
                        info = (Serializer.DeserializeObject(ms) as PosFormLayoutInfo);
                        // If the data is not a PosFormLayoutInfo, the cast yields null, this line
                        // throws, and the outer catch returns null.
                        info.LayoutInfoHashCode = hashCode;
                        // Closing the stream here and then setting the variable to null means the
                        // finally block disposes it only when an earlier step threw.
                        fs.Close();
                        fs = null;
                    }
                }
                finally
                {
                    if (fs != null)
                        fs.Dispose();
                }
                return info;
            }
            catch
            {
                return null;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Data could not be stored to AppData, will be requested form NAV instead at a later stage.")]
        public void SaveToAppData()
        {
            try
            {
                Serializer.SaveObjectToFile(FileName, this);
            }
            catch
            {
            }
        }

    }
}
