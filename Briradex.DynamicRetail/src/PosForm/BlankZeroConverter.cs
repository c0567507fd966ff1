using System;
using System.Globalization;
using System.Windows.Data;

namespace Briradex.DynamicRetail.PosForm
{
    /// <summary>
    /// Shows a zero amount or quantity of a TableBox cell as empty and any other value as text.
    /// Text counts as zero when it reads as 0 in the culture of the binding or the invariant one.
    /// </summary>
    public class BlankZeroConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || value is DBNull)
                return "";

            decimal number;
            string text = System.Convert.ToString(value, culture);
            if ((decimal.TryParse(text, NumberStyles.Number, culture, out number) || decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out number)) && number == 0)
                return "";
            return text;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
