/*
 * Shows the holidays and events for today and the next fourteen days. Each ShowContent reads the
 * events in one database call, clears the list and adds one day at a time, from today to the end
 * date inclusive. Each day gets only the events whose event_date falls on it. For example, on
 * January 1 the loop runs through January 15, which is 15 days.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls.Primitives;
using AccountingCalendar.Database;
using AccountingCalendar.Models;

namespace AccountingCalendar.Windows
{
    /// <summary>
    /// The holidays and events from today through the next two weeks, day by day.
    /// </summary>
    public partial class TwoWeeksWindow : SideWindow
    {
        public TwoWeeksWindow(MainWindow main) : base(main)
        {
            InitializeComponent();
        }

        protected override ToggleButton Toggle
        {
            get { return WindowMain.btnTwoWeeks; }
        }

        public override void ShowContent()
        {
            DateTime today = DateTime.Today;
            DateTime end = today.AddDays(14);
            List<ModelEvent> events = DBConnect.GetEventsRange(today, end);

            itemsControl.Items.Clear();
            for (DateTime day = today; day <= end; day = day.AddDays(1))
            {
                AddDayItems(itemsControl, day, events.Where(ev => ev.event_date.Date == day));
            }
        }
    }
}
