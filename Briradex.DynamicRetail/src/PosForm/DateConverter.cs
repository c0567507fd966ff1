using System;
using System.Globalization;
using System.Windows.Data;

namespace Briradex.DynamicRetail.PosForm
{
    /// <summary>
    /// Shows a date of a TableBox cell as a short date in the culture of the binding, and the
    /// blank date (DateTime.MinValue) as empty. The table keeps values as invariant text, so text
    /// in the invariant date format counts as a date; any other value is shown unchanged.
    /// </summary>
    public class DateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            DateTime date;
            if (value is DateTime)
                date = (DateTime)value;
            else if (!(value is string) || !DateTime.TryParseExact((string)value, new[] { "G", "d" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                return value;

            if (date == DateTime.MinValue)
                return "";
            return date.ToString("d", culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
