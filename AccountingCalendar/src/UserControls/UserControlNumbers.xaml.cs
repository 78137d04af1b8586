/*
 * Shows an integer as a vertically sliding strip of numbers with a text box for typing, and feeds
 * the result into a time picker made of an hours strip and a minutes strip. Setting Value slides
 * the strip by animating the container's top margin 24 units per row. A click switches to edit
 * mode, where Value writes stop animating and each text change is filtered, clamped and copied
 * into the picker's text and TimeSpan. Losing focus with text that parses ends edit mode and
 * commits the number as Value.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Text.RegularExpressions;

namespace AccountingCalendar.UserControls
{
    public partial class UserControlSlideNumbers : UserControl
    {
        /// <summary>
        /// MinValue and MaxValue both default to 0, so with the defaults ValueChanged accepts only
        /// 0 and rolls back any other value.
        /// </summary>
        public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register("MinValue", typeof(int),
                                                               typeof(UserControlSlideNumbers), new PropertyMetadata(0));
        public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register("MaxValue", typeof(int),
                                                               typeof(UserControlSlideNumbers), new PropertyMetadata(0));
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(int),
                                                                  typeof(UserControlSlideNumbers), new PropertyMetadata(0, new PropertyChangedCallback(ValueChanged)));

        /// <summary>
        /// The slide's Completed handler reads this without a null check, so it has to be assigned
        /// before Value changes within range; TextChanged checks it first.
        /// </summary>
        public UserControlTimePicker UserControlTimePicker { get; set; }
        /// <summary>
        /// While true, ValueChanged returns at once, so writes to Value neither animate nor get
        /// range-checked.
        /// </summary>
        public bool IsEditMode { get; set; }

        /// <summary>
        /// One animation per control, reused for every slide; ValueChanged rewrites From and To
        /// each time.
        /// </summary>
        public ThicknessAnimation animationMove = new ThicknessAnimation();

        public UserControlSlideNumbers()
        {
            InitializeComponent();

            // -24 is the offset for Value 0: row = value + 1, so 0 gives -(24 × 1).
            this.gridNumbersContainer.Margin = new Thickness(0, -24, 0, 0);

            // Value still holds its registered default of 0 here, so the box starts as "00".
            this.txtEdit.Text = Value.ToString("D2");
        }

        public int MinValue
        {
            get { return (int)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }
        public int MaxValue
        {
            get { return (int)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        public int Value
        {
            get { return (int)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        private static void ValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UserControlSlideNumbers control = (UserControlSlideNumbers)d;

            // no changed if edit mode
            if (control.IsEditMode) { return; }

            var margin = control.gridNumbersContainer.Margin;

            int value = (int)e.NewValue;
            // Rows are offset by one, so value 5 targets row 6 and a top margin of -144.
            int row = (int)e.NewValue + 1;

            if (value >= control.MinValue && value <= control.MaxValue)
            {
                margin.Top = -(24 * row);

                // Reads the effective margin, including a held earlier animation, so a new slide
                // starts where the last one stopped.
                control.animationMove.From = control.gridNumbersContainer.Margin;
                control.animationMove.To = margin;
                control.animationMove.Duration = new Duration(TimeSpan.FromMilliseconds(100));
                control.animationMove.AutoReverse = false;
                control.animationMove.FillBehavior = FillBehavior.HoldEnd;
                // The animation is shared, so the handler is taken off before it is added again and
                // each slide rewrites the text once.
                control.animationMove.Completed -= control.AnimationMove_Completed;
                control.animationMove.Completed += control.AnimationMove_Completed;
                control.gridNumbersContainer.BeginAnimation(MarginProperty, control.animationMove);
            }
            else
            {
                // Writing the old value re-enters this callback with it and animates back; e.g.
                // Value 5 set to -3 with MinValue 0 returns to 5.
                control.Value = (int)e.OldValue;
            }
        }

        private void AnimationMove_Completed(object sender, EventArgs e)
        {
            UserControlTimePicker.txtValue.Text = UserControlTimePicker.hours.Value.ToString("D2") + ":" + UserControlTimePicker.minutes.Value.ToString("D2");
        }

        private void UserControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // prevent propagation of click
            e.Handled = true;

            IsEditMode = true;

            this.txtEdit.Text = Value.ToString("D2");

            // The held animation is removed first; with HoldEnd it would otherwise keep overriding
            // the local margin set next.
            this.gridNumbersContainer.BeginAnimation(MarginProperty, null);
            this.gridNumbersContainer.Margin = new Thickness(0, 0, 0, 0);

            this.txtEdit.Focus();
            this.txtEdit.Select(0, txtEdit.Text.Length);
        }

        private void txtEdit_LostFocus(object sender, RoutedEventArgs e)
        {
            int intValue;
            // Text that doesn't parse, such as "" or "-", leaves edit mode on and commits nothing.
            if (int.TryParse(txtEdit.Text, out intValue))
            {
                int topMargin = -(24 * (intValue + 1));
                Thickness margin = new Thickness(0, topMargin, 0, 0);
                // The margin is set directly because ValueChanged doesn't fire when the typed
                // number equals the current Value.
                this.gridNumbersContainer.Margin = margin;
                IsEditMode = false;
                // IsEditMode is cleared first so this write runs the callback: in range it
                // animates from the margin just set, out of range it reverts to the old Value.
                Value = intValue;
            }
        }

        //
        // body

        // prevent passing click from body
        private void gridNumbersContainer_GotFocus(object sender, RoutedEventArgs e)
        {
            e.Handled = true;

            // move focus to txtEdit
            this.txtEdit.Focus();
        }

        // prevents text inputting
        private void txtEdit_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsTextAllowed(e.Text);
        }
        private bool IsTextAllowed(string text)
        {
            // Matches any run of characters other than digits, '.' and '-'; text passes only with
            // no such run, so "12", "-" and "" pass and "1a" fails.
            Regex regex = new Regex("[^0-9.-]+");
            return !regex.IsMatch(text);
        }

        // prevents paste to textBox
        private void txtEdit_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            // Pastes that carry no string data are refused.
            if (e.DataObject.GetDataPresent(typeof(String)))
            {
                String text = (String)e.DataObject.GetData(typeof(String));
                if (!IsTextAllowed(text))
                {
                    e.CancelCommand();
                }
            }
            else
            {
                e.CancelCommand();
            }
        }

        private void txtEdit_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.UserControlTimePicker != null)
            {
                // Text that doesn't parse leaves tryInt at 0, which is never clamped unless
                // MaxValue is negative.
                int tryInt; int.TryParse(txtEdit.Text, out tryInt);
                if (tryInt > MaxValue)
                {
                    // Setting Text raises this handler again with the clamped text; e.g. typing 75
                    // with MaxValue 59 gives "59".
                    this.txtEdit.Text = MaxValue.ToString("D2");
                }
                // A strip's text changes only while it is edited; a strip not in edit mode gives its Value.
                string hours = this.UserControlTimePicker.hours.IsEditMode ? this.UserControlTimePicker.hours.txtEdit.Text : this.UserControlTimePicker.hours.Value.ToString("D2");
                string minutes = this.UserControlTimePicker.minutes.IsEditMode ? this.UserControlTimePicker.minutes.txtEdit.Text : this.UserControlTimePicker.minutes.Value.ToString("D2");

                // Shows the raw text of the edited field; Value is updated only when both parse.
                string time = hours + ":" + minutes;
                this.UserControlTimePicker.txtValue.Text = time;

                var h = Int32.TryParse(hours, out tryInt);
                var m = Int32.TryParse(minutes, out tryInt);
                if (h && m)
                {
                    // Both strings have parsed; e.g. hours being edited as "7" and a minutes Value
                    // of 30 give "7:30" and 07:30:00.
                    TimeSpan value = new TimeSpan(Int32.Parse(hours), Int32.Parse(minutes), 0);
                    this.UserControlTimePicker.Value = value;
                }
            }
        }
    }
}
