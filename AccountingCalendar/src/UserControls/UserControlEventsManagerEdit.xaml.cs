using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using AccountingCalendar.Database;
using AccountingCalendar.Models;
using AccountingCalendar.Windows;

namespace AccountingCalendar.UserControls
{
    /// <summary>
    /// Логика взаимодействия для UserControlEventsManagerEdit.xaml: the event editor that slides in
    /// over the events manager, for a new event (ResetModel) or a listed one (ShowModel).
    /// </summary>
    public partial class UserControlEventsManagerEdit : UserControl
    {
        private ControlMode mode;
        /// <summary>
        /// The event being edited; null for a new one.
        /// </summary>
        private ModelEvent modelEvent;

        public UserControlEventsManagerEdit()
        {
            InitializeComponent();

            FillChoices();

            // The static event keeps a reference to this control, and the handler is never
            // removed.
            AccountingCalendar.Triggers.AppLanguageChanged += Triggers_AppLanguageChanged;
        }

        /// <summary>
        /// Setting the mode also sets the header text.
        /// </summary>
        private ControlMode Mode
        {
            get { return mode; }
            set
            {
                mode = value;
                txtHeader.Text = FindResource(mode == ControlMode.Edit ? "EventEdit" : "EventAdd").ToString();
            }
        }

        private void Triggers_AppLanguageChanged(CultureInfo culture)
        {
            // Assigning the same mode again reruns the setter, which reloads the header text in
            // the new language.
            Mode = mode;
            FillChoices();
        }

        /// <summary>
        /// Fills the type and repeat lists with the texts of the current language, keeping what was
        /// selected.
        /// </summary>
        private void FillChoices()
        {
            // The indexes are saved before Clear, which resets the selection to -1. Restoring by
            // index relies on the items being added again below in the same order.
            int typeIndex = cmbEventType.SelectedIndex;
            int repeatIndex = cmbEventRepeat.SelectedIndex;

            cmbEventType.Items.Clear();
            cmbEventType.Items.Add(new ModelEventType(list_event_type.holiday, Icon("M8,0 L10,6 L16,6 L11,10 L13,16 L8,12 L3,16 L5,10 L0,6 L6,6 Z"), FindResource("EventTypeHoliday").ToString()));
            cmbEventType.Items.Add(new ModelEventType(list_event_type.religious, Icon("M6,0 L10,0 L10,4 L14,4 L14,8 L10,8 L10,16 L6,16 L6,8 L2,8 L2,4 L6,4 Z"), FindResource("EventTypeReligious").ToString()));
            cmbEventType.Items.Add(new ModelEventType(list_event_type.professional, Icon("M5,2 L11,2 L11,5 L16,5 L16,15 L0,15 L0,5 L5,5 Z M6,3 L6,5 L10,5 L10,3 Z"), FindResource("EventTypeProfessional").ToString()));
            cmbEventType.Items.Add(new ModelEventType(list_event_type.accounting, Icon("M2,0 L11,0 L14,3 L14,16 L2,16 Z M4,5 L12,5 L12,6 L4,6 Z M4,8 L12,8 L12,9 L4,9 Z M4,11 L12,11 L12,12 L4,12 Z"), FindResource("EventTypeAccounting").ToString()));
            cmbEventType.Items.Add(new ModelEventType(list_event_type.custom, Icon("M8,0 A8,8 0 1 1 7.99,0 Z"), FindResource("EventTypeCustom").ToString()));

            cmbEventRepeat.Items.Clear();
            cmbEventRepeat.Items.Add(new ModelEventRepeat(list_event_repeat.once, FindResource("EventRepeatOnce").ToString()));
            cmbEventRepeat.Items.Add(new ModelEventRepeat(list_event_repeat.monthly, FindResource("EventRepeatMonthly").ToString()));
            cmbEventRepeat.Items.Add(new ModelEventRepeat(list_event_repeat.yearly, FindResource("EventRepeatYearly").ToString()));

            cmbEventType.SelectedIndex = typeIndex;
            cmbEventRepeat.SelectedIndex = repeatIndex;
        }

        private static PathGeometry Icon(string data)
        {
            // CreateFromGeometry turns the parsed geometry into the PathGeometry that the type
            // model takes.
            return PathGeometry.CreateFromGeometry(Geometry.Parse(data));
        }

        /// <summary>
        /// Clears the form for a new event: today's date and reminder, an own event, once.
        /// </summary>
        public void ResetModel()
        {
            Mode = ControlMode.Add;
            modelEvent = null;
            // White clears the red mark left by a save with an empty header.
            txtEventHeaderBorder.BorderBrush = new SolidColorBrush(Colors.White);
            dtpEventDate.SelectedDate = DateTime.Today;
            dtpRemindDate.SelectedDate = DateTime.Today;
            txtEventHeader.Text = string.Empty;
            txtEventText.Text = string.Empty;
            SelectChoices(list_event_type.custom, list_event_repeat.once);
        }

        /// <summary>
        /// Fills the form from an event, with the header and text of the current language.
        /// </summary>
        public void ShowModel(ModelEvent modelEvent)
        {
            Mode = ControlMode.Edit;
            this.modelEvent = modelEvent;
            txtEventHeaderBorder.BorderBrush = new SolidColorBrush(Colors.White);
            dtpEventDate.SelectedDate = modelEvent.event_date;
            dtpRemindDate.SelectedDate = modelEvent.remind_date;
            bool isRussian = App.Language.Equals(App.Languages[0]);
            txtEventHeader.Text = isRussian ? modelEvent.header_ru : modelEvent.header_ua;
            txtEventText.Text = isRussian ? modelEvent.text_ru : modelEvent.text_ua;
            SelectChoices(modelEvent.event_type, modelEvent.event_repeat);
        }

        private void SelectChoices(list_event_type type, list_event_repeat repeat)
        {
            // Selection is by Type, so it does not depend on the order of the lists.
            cmbEventType.SelectedItem = cmbEventType.Items.Cast<ModelEventType>().FirstOrDefault(i => i.Type == type);
            cmbEventRepeat.SelectedItem = cmbEventRepeat.Items.Cast<ModelEventRepeat>().FirstOrDefault(i => i.Type == repeat);
        }

        private void txtEventHeader_GotFocus(object sender, RoutedEventArgs e)
        {
            txtEventHeaderBorder.BorderBrush = new SolidColorBrush(Colors.White);
        }

        /// <summary>
        /// An empty header is marked and shaken, and the form stays open. Otherwise the event is
        /// saved, its entry in the manager's list added or replaced, the windows and the calendar
        /// redrawn, and the form slides shut. The one header and text feed both languages.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Only an empty header is refused; a header made of spaces passes.
            if (string.IsNullOrEmpty(txtEventHeader.Text))
            {
                txtEventHeaderBorder.BorderBrush = new SolidColorBrush(Colors.Red);
                ThicknessAnimation shake = new ThicknessAnimation();
                // Thickness is a struct, so From keeps the original margin while the copy is
                // shifted 5 px to the left. Each move takes 100 ms out and 100 ms back, three
                // times, 600 ms in all. FillBehavior.Stop then drops the animated value.
                Thickness margin = txtEventHeaderBorder.Margin;
                shake.From = margin;
                margin.Left -= 5;
                margin.Right += 5;
                shake.To = margin;
                shake.Duration = TimeSpan.FromMilliseconds(100);
                shake.AutoReverse = true;
                shake.RepeatBehavior = new RepeatBehavior(3);
                shake.FillBehavior = FillBehavior.Stop;
                txtEventHeaderBorder.BeginAnimation(FrameworkElement.MarginProperty, shake);
                return;
            }

            // With no event date chosen, today is used. With no reminder date, the event date is
            // used.
            DateTime eventDate = dtpEventDate.SelectedDate ?? DateTime.Today;
            DateTime remindDate = dtpRemindDate.SelectedDate ?? eventDate;
            list_event_type type = (cmbEventType.SelectedItem as ModelEventType).Type;
            list_event_repeat repeat = (cmbEventRepeat.SelectedItem as ModelEventRepeat).Type;
            string header = txtEventHeader.Text;
            string text = txtEventText.Text;
            ItemCollection items = MainWindow.Instance.userControlEventsManager.itemsControl.Items;

            if (Mode == ControlMode.Add)
            {
                // A form-made event is always marked manually added, so export and clear include
                // it. The item is created after the Id from AddEvent is set, so it carries the
                // database Id.
                ModelEvent newEvent = new ModelEvent(eventDate, header, header, text, text, true, type, repeat, remindDate, -1);
                newEvent.Id = Convert.ToInt32(DBConnect.AddEvent(newEvent));
                items.Add(new UserControlEventsManagerItem(newEvent));
            }
            else
            {
                // The same text is stored for both languages, so saving overwrites the other
                // language's header and text. The manually-added flag and the Id come from the
                // original event.
                ModelEvent changedEvent = new ModelEvent(eventDate, header, header, text, text, modelEvent.is_manually_added, type, repeat, remindDate, modelEvent.Id);
                DBConnect.UpdateEvent(changedEvent);
                // The item is replaced in place and keeps its position; the list is not re-sorted
                // by the new date. If no item matches, only the database changes.
                UserControlEventsManagerItem item = items.Cast<UserControlEventsManagerItem>().FirstOrDefault(i => i.ModelEvent.Id == changedEvent.Id);
                if (item != null)
                    items[items.IndexOf(item)] = new UserControlEventsManagerItem(changedEvent);
            }

            MainWindow.Instance.EventsWindow.ShowContent();
            MainWindow.Instance.TwoWeeksWindow.ShowContent();
            // A month a year ahead and back makes the calendar redraw its days with the change.
            MainWindow.Instance.Calendar.DisplayDate = new DateTime(DateTime.Now.Year + 1, DateTime.Now.Month, 1);
            MainWindow.Instance.Calendar.DisplayDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);

            SlideShut();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            SlideShut();
        }

        private void SlideShut()
        {
            Storyboard storyboard = new Storyboard();
            DoubleAnimation animation = new DoubleAnimation(0, TimeSpan.FromMilliseconds(100));
            Storyboard.SetTarget(animation, MainWindow.Instance.userControlEventsManager.scrollViewerEdit);
            Storyboard.SetTargetProperty(animation, new PropertyPath(ScrollViewer.WidthProperty));
            storyboard.Children.Add(animation);
            storyboard.Begin();
        }
    }
}
