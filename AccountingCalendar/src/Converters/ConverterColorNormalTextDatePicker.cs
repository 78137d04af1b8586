using System;
using System.Windows.Data;
using System.Windows.Media;
using Microsoft.Windows.Controls; //Обязательно, если в v: прописан  неймспейс: xmlns:v="clr-namespace:Microsoft.Windows.Controls;assembly=WPFToolkit"
using System.Windows.Controls.Primitives;

namespace AccountingCalendar.Converters
{
    /// <summary>
    /// Takes three bound values: index 0 is the day button's date, index 1 the day number as text
    /// and index 2 the popup hosting the calendar.
    /// </summary>
    [ValueConversion(typeof(String), typeof(Color))]
    public class ConverterColorNormalTextDatePicker : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            try
            {
                Popup popup = values[2] as Popup;
                if (popup != null)
                {
                    // The day button's date also covers the days of the months before and after;
                    // without one, month and year come from the calendar's displayed month.
                    Calendar calendar = (Calendar)popup.Child;

                    int month = calendar.DisplayDate.Month;
                    int year = calendar.DisplayDate.Year;

                    // A day that does not exist in the displayed month makes the DateTime
                    // constructor throw, which falls through to white.
                    int day = Int32.Parse(values[1].ToString());

                    DateTime date = values[0] is DateTime ? (DateTime)values[0] : new DateTime(year, month, day);

                    if (date.DayOfWeek == DayOfWeek.Saturday || date.DayOfWeek == DayOfWeek.Sunday)
                    {
                        return Colors.Red;
                    }
                }
            }
            catch (Exception)
            {
                // Any bad input, such as a non-numeric day or a popup child that is not a
                // Calendar, yields white instead of failing the binding.
                return Colors.White;
            }
            return Colors.White;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
