using System;
using System.Linq;
using System.Windows.Controls.Primitives;
using AccountingCalendar.Database;
using AccountingCalendar.Models;

namespace AccountingCalendar.Windows
{
    /// <summary>
    /// The holidays and events of the day selected in the main calendar (today when none is).
    /// </summary>
    public partial class EventsWindow : SideWindow
    {
        public EventsWindow(MainWindow main) : base(main)
        {
            InitializeComponent();
        }

        protected override ToggleButton Toggle
        {
            get { return WindowMain.btnEvents; }
        }

        public override void ShowContent()
        {
            DateTime date = (WindowMain.Calendar.SelectedDate ?? DateTime.Today).Date;

            itemsControl.Items.Clear();
            AddDayItems(itemsControl, date, DBConnect.GetEvents().Where(ev => FallsOn(ev, date)));
        }

        /// <summary>
        /// Selects the event's date in the main calendar, whose handler lists that day here, the
        /// event among its items, each shown expanded.
        /// </summary>
        public void ShowModel(ModelEvent modelEvent)
        {
            WindowMain.Calendar.DisplayDate = modelEvent.event_date;
            WindowMain.Calendar.SelectedDate = modelEvent.event_date;
        }

        /// <summary>
        /// An event falls on a day as the calendar's converters mark it: on its own date, on the same
        /// day of every month when monthly, on the same day and month of every year when yearly.
        /// </summary>
        private static bool FallsOn(ModelEvent modelEvent, DateTime date)
        {
            DateTime eventDate = modelEvent.event_date;
            return eventDate.Date == date
                || (modelEvent.event_repeat == list_event_repeat.monthly && eventDate.Day == date.Day)
                || (modelEvent.event_repeat == list_event_repeat.yearly && eventDate.Day == date.Day && eventDate.Month == date.Month);
        }
    }
}
