// Stand-in for the WPF Toolkit's DatePicker (the WPFToolkit package is not served here): a text box
// for a date and a button that opens a Calendar in a popup. The look comes from the application's
// template, which names its parts PART_TextBox, PART_Button and PART_Popup.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/wpf/2008/toolkit", "Microsoft.Windows.Controls")]

namespace Microsoft.Windows.Controls
{
    [TemplatePart(Name = "PART_TextBox", Type = typeof(TextBox))]
    [TemplatePart(Name = "PART_Button", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "PART_Popup", Type = typeof(Popup))]
    public class DatePicker : Control
    {
        public static readonly DependencyProperty SelectedDateProperty = DependencyProperty.Register(
            "SelectedDate", typeof(DateTime?), typeof(DatePicker),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedDateChanged));

        public static readonly DependencyProperty DisplayDateProperty = DependencyProperty.Register(
            "DisplayDate", typeof(DateTime), typeof(DatePicker),
            new FrameworkPropertyMetadata(DateTime.Today, OnDisplayDateChanged));

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text", typeof(string), typeof(DatePicker),
            new FrameworkPropertyMetadata(string.Empty, OnTextChanged));

        public static readonly RoutedEvent SelectedDateChangedEvent = EventManager.RegisterRoutedEvent(
            "SelectedDateChanged", RoutingStrategy.Direct, typeof(EventHandler<SelectionChangedEventArgs>), typeof(DatePicker));

        private readonly Calendar calendar = new Calendar();
        private TextBox textBox;
        private Popup popup;

        public DatePicker()
        {
            calendar.SelectedDatesChanged += Calendar_SelectedDatesChanged;
        }

        public DateTime? SelectedDate
        {
            get { return (DateTime?)GetValue(SelectedDateProperty); }
            set { SetValue(SelectedDateProperty, value); }
        }

        public DateTime DisplayDate
        {
            get { return (DateTime)GetValue(DisplayDateProperty); }
            set { SetValue(DisplayDateProperty, value); }
        }

        /// <summary>
        /// What the text box holds; a text that reads as a date selects it, any other clears the
        /// selection.
        /// </summary>
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public event EventHandler<SelectionChangedEventArgs> SelectedDateChanged
        {
            add { AddHandler(SelectedDateChangedEvent, value); }
            remove { RemoveHandler(SelectedDateChangedEvent, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (popup != null)
                popup.Child = null;
            popup = GetTemplateChild("PART_Popup") as Popup;
            if (popup != null)
            {
                popup.Child = calendar;
                popup.PlacementTarget = this;
                popup.Placement = PlacementMode.Bottom;
                popup.StaysOpen = false;
            }

            var button = GetTemplateChild("PART_Button") as ButtonBase;
            if (button != null)
                button.Click += (sender, e) => { if (popup != null) popup.IsOpen = !popup.IsOpen; };

            textBox = GetTemplateChild("PART_TextBox") as TextBox;
            if (textBox != null)
            {
                textBox.Text = Text;
                // The text is read only when the box loses focus. The toolkit's DatePicker also
                // reads it when Enter is pressed in the box.
                textBox.LostFocus += (sender, e) => Text = textBox.Text;
            }
        }

        private void Calendar_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            SelectedDate = calendar.SelectedDate;
            if (popup != null)
                popup.IsOpen = false;
        }

        private static void OnSelectedDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var picker = (DatePicker)d;
            var date = (DateTime?)e.NewValue;
            picker.calendar.SelectedDate = date;
            if (date.HasValue)
            {
                picker.DisplayDate = date.Value;
                picker.Text = date.Value.ToString("d");
            }
            else
            {
                picker.Text = string.Empty;
            }

            object[] removed = e.OldValue == null ? new object[0] : new[] { e.OldValue };
            object[] added = date.HasValue ? new object[] { date.Value } : new object[0];
            picker.RaiseEvent(new SelectionChangedEventArgs(SelectedDateChangedEvent, removed, added));
        }

        private static void OnDisplayDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DatePicker)d).calendar.DisplayDate = (DateTime)e.NewValue;
        }

        private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var picker = (DatePicker)d;
            string text = (string)e.NewValue;
            if (picker.textBox != null)
                picker.textBox.Text = text;

            DateTime date;
            picker.SelectedDate = DateTime.TryParse(text, out date) ? date : (DateTime?)null;
        }
    }
}
