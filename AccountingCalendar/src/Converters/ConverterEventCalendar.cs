/*
 * Turns a calendar day's DateTime into a background brush. It reads every event through
 * DBConnect.GetEvents and checks the day against them. If any event falls on that day, it returns
 * a brush in Settings.Default.ColorEventCalendar; otherwise it returns a fully transparent brush.
 * Conversion is one-way, and ConvertBack throws.
 */
using System;
using System.Windows.Data;
using System.Collections.Generic;
using System.Windows.Media;
using System.Linq;
using AccountingCalendar.Models;
using AccountingCalendar.Database;
using AccountingCalendar.Properties;

namespace AccountingCalendar.Converters
{
    public class ConverterEventCalendar : IValueConverter
    {
        /// <summary>
        /// The event list is fetched anew on every call, so each bound day makes its own database
        /// read.
        /// </summary>
        public object Convert(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {

            if (value != null)
            {
                try
                {
                    DateTime date = (DateTime)value;
                    bool isDayHavingEvent = false;

                    List<ModelEvent> modelEvents = AccountingCalendar.Database.DBConnect.GetEvents();
                    // Exact match on year, month and day, checked for every event whatever its
                    // repeat type.
                    foreach (ModelEvent model in modelEvents)
                    {
                        if (model.event_date.Year == date.Year)
                        {
                            if (model.event_date.Month == date.Month)
                            {
                                if (model.event_date.Day == date.Day)
                                {
                                    isDayHavingEvent = true;
                                }
                            }
                        }

                    }
                    // Monthly events match on day of month alone, in any year and month, including
                    // days before the event's own date. One dated the 31st never marks a 30-day
                    // month.
                    var foundItemsMonthly = from item in modelEvents
                                            where item.event_repeat == list_event_repeat.monthly
                                            where item.event_date.Day == date.Day
                                            select item;

                    if (foundItemsMonthly.Any())
                    {
                        isDayHavingEvent = true;
                    }

                    // Yearly events need day and month to agree in any year, so one on the leap
                    // day shows only in leap years.
                    var foundItemsYearly = from item in modelEvents
                                           where item.event_repeat == list_event_repeat.yearly
                                           where item.event_date.Day == date.Day
                                           where item.event_date.Month == date.Month
                                           select item;
                    if (foundItemsYearly.Any())
                    {
                        isDayHavingEvent = true;
                    }

                    if (isDayHavingEvent)
                    {
                        return new SolidColorBrush(Settings.Default.ColorEventCalendar);
                    }


                }
                catch (Exception)
                {
                    // A value that is not a DateTime, or a failing database read, gives the same
                    // transparent brush as a day without events.
                    return new SolidColorBrush(Color.FromArgb(0, 0, 0, 0));
                }
                return new SolidColorBrush(Color.FromArgb(0, 0, 0, 0));
            }
            else
            {
                return new SolidColorBrush(Color.FromArgb(0, 0, 0, 0));
            }
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
