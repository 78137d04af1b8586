using System;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media;
using AccountingCalendar.Properties;

namespace AccountingCalendar.Converters
{
    /// <summary>
    /// Colours a calendar day's number: the holidays colour for a date in App.Holidays, the main
    /// elements colour for any other.
    /// </summary>
    [ValueConversion(typeof(DateTime), typeof(Brush))]
    public class ConverterHolidayCalendar : IValueConverter
    {
        public object Convert(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is DateTime && App.Holidays != null && App.Holidays.Any(h => h.date.Date == ((DateTime)value).Date))
            {
                return new SolidColorBrush(Settings.Default.ColorHolidays);
            }
            return new SolidColorBrush(Settings.Default.ColorMainElements);
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
