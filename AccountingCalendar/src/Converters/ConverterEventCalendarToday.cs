/*
 * Picks a background brush for a calendar day by reading all events through DBConnect.GetEvents
 * and matching exact dates, monthly repeats and yearly repeats. Today is set apart: an event day
 * that is today gets Settings.Default.ColorMainElements, and other event days get
 * ColorEventCalendar. Days without events, and any failure, get a transparent brush.
 */
using System;
using System.Windows.Data;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows;
using AccountingCalendar.Models;
using System.Linq;
using AccountingCalendar.Database;
using AccountingCalendar.Properties;

namespace AccountingCalendar.Converters
{
    class ConverterEventCalendarToday : IValueConverter
    {
        public object Convert(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {

            if (value != null)
            {
                try
                {
                    DateTime date = (DateTime)value;
                    // Today is rebuilt at midnight so the comparison below ignores the current
                    // time. The bound value must also carry no time part, or it will never equal
                    // today.
                    DateTime todayDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
                    bool isDayHavingEvent = false;

                    // All events are read from the database on each conversion.
                    List<ModelEvent> modelEvents = AccountingCalendar.Database.DBConnect.GetEvents();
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

                    // Monthly events match any day with the same day of month, whatever the year
                    // or month.
                    var foundItemsMonthly = from item in modelEvents
                                            where item.event_repeat == list_event_repeat.monthly
                                            where item.event_date.Day == date.Day
                                            select item;

                    if (foundItemsMonthly.Any())
                    {
                        isDayHavingEvent = true;
                    }

                    // Yearly events need both day and month to agree, so an event on the leap day
                    // shows only in leap years.
                    var foundItemsYearly = from item in modelEvents
                                           where item.event_repeat == list_event_repeat.yearly
                                           where item.event_date.Day == date.Day
                                           where item.event_date.Month == date.Month
                                           select item;
                    if (foundItemsYearly.Any())
                    {
                        isDayHavingEvent = true;
                    }
                    // Example: today with an event gets the main-elements colour, and an event day
                    // a month earlier gets the event colour. Today without any event falls through
                    // to the transparent brush.
                    if (isDayHavingEvent && date.Equals(todayDate))
                    {
                        return new SolidColorBrush(Settings.Default.ColorMainElements);
                    }
                    else if (isDayHavingEvent && !date.Equals(todayDate))
                    {
                        return new SolidColorBrush(Settings.Default.ColorEventCalendar);
                    }


                }
                catch (Exception)
                {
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
