/*
 * A time picker that holds an hour-and-minute TimeSpan in the Value dependency property and
 * mirrors it into two sliders, hours and minutes, and a text box. The arrow buttons step a slider
 * and then rebuild Value from it with zero seconds. Setting Value runs OnValueChanged, which
 * writes both sliders and the "HH:mm" text back, so the sliders and Value stay in step whichever
 * side changes. While a slider is in edit mode, the arrows instead commit the typed number. A
 * half-second timer blinks the separator, and hover handlers recolor the arrows and the clock icon
 * that opens the popup.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace AccountingCalendar.UserControls
{
    public partial class UserControlTimePicker : UserControl
    {

        /// <summary>
        /// The default is read from the clock once, when the class is first initialized. Every
        /// picker that never sets Value therefore starts at that same time of day, not at the time
        /// it was created.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register
            (
                "Value",
                typeof(TimeSpan),
                typeof(UserControlTimePicker),
                new UIPropertyMetadata(DateTime.Now.TimeOfDay, new PropertyChangedCallback(OnValueChanged))
            ); 
        /// <summary>
        /// Starts false, so the first tick shows the separator. From then on, true means the
        /// separator is visible and the next tick hides it.
        /// </summary>
        bool BlinkOn;


        public UserControlTimePicker()
        {
            InitializeComponent();

            // Both sliders get this picker before the first OnValueChanged below writes their
            // values.
            hours.UserControlTimePicker = minutes.UserControlTimePicker = this;
            // The default Value raises no change, so the sliders and the text are set from it here.
            OnValueChanged(this, new DependencyPropertyChangedEventArgs(ValueProperty, Value, Value));

            DispatcherTimer dispatcherTimer = new DispatcherTimer();
            dispatcherTimer.Tick += new EventHandler(timer_Tick);
            // With a tick every 500 ms, the separator goes through one full on-off blink each
            // second.
            dispatcherTimer.Interval = new TimeSpan(0, 0, 0,0,500);
            dispatcherTimer.Start();
            // The blinking stops while the picker is out of a window, so the timer doesn't hold it.
            Unloaded += (s, e) => dispatcherTimer.Stop();
            Loaded += (s, e) => dispatcherTimer.Start();

        }

        void timer_Tick(object sender, EventArgs e)
        {
          if(BlinkOn)
          {
              sep1.Visibility = System.Windows.Visibility.Hidden;
          }
          else
          {
              sep1.Visibility = System.Windows.Visibility.Visible;
          }

          BlinkOn = !BlinkOn;
        }

        public TimeSpan Value
        {
            get { return (TimeSpan)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
        

             
		/// <summary>
		/// Runs on every change of Value, including the sets made by the arrow handlers below. It
		/// casts without a null check, so obj is expected to be a picker. D2 pads to two digits, so
		/// 9 hours and 5 minutes shows as "09:05". The days and seconds of the TimeSpan are not
		/// shown.
		/// </summary>
		private static void OnValueChanged(DependencyObject obj,DependencyPropertyChangedEventArgs e)
        {
            UserControlTimePicker picker = obj as UserControlTimePicker;
            picker.hours.Value = ((TimeSpan)e.NewValue).Hours;
            picker.minutes.Value = ((TimeSpan)e.NewValue).Minutes;
            picker.txtValue.Text = ((TimeSpan)e.NewValue).Hours.ToString("D2") + ":" + ((TimeSpan)e.NewValue).Minutes.ToString("D2");
        }

        /// <summary>
        /// Outside edit mode, the hour steps up by one as far as hours.MaxValue, and Value is
        /// rebuilt keeping the current minutes. In edit mode, the typed text is committed one
        /// higher: "7" moves the number strip to a top margin of -24 × 8 = -192, leaves edit mode
        /// and sets 8. Text that does not parse changes nothing, and edit mode stays on.
        /// </summary>
        private void btnHoursUp_Click(object sender, RoutedEventArgs e)
        {
            if (!hours.IsEditMode)
            {
                if (hours.Value < hours.MaxValue)
                {
                    hours.Value++;
                    Value = new TimeSpan(hours.Value, Value.Minutes, 0);

                }
            }
            else
            {

                int value;
                if (int.TryParse(hours.txtEdit.Text, out value))
                {
                    value++;
                    // The strip is shifted up by 24 units for each step of the value.
                    int topMargin = -24 * value;
                    Thickness thickness = new Thickness(0,topMargin,0,0);
                    hours.gridNumbersContainer.Margin = thickness;
                    hours.IsEditMode = false;
                    hours.Value = value;
                    Value = new TimeSpan(hours.Value, Value.Minutes, 0);

                }
            }
                

        }

        /// <summary>
        /// Outside edit mode, the hour steps down by one, no lower than hours.MinValue. In edit
        /// mode, the margin is taken from the typed number plus one, and the value is then lowered
        /// by two. A typed "7" therefore gives a margin of -192 and an hour of 6.
        /// </summary>
        private void btnHoursDown_Click(object sender, RoutedEventArgs e)
        {
            if (!hours.IsEditMode)
            {
                if (hours.Value > hours.MinValue)
                {
                    hours.Value--;
                    Value = new TimeSpan(hours.Value, Value.Minutes, 0);
                }
            }
            else
            {

                int value;
                if (int.TryParse(hours.txtEdit.Text, out value))
                {
                    value++;
                    int topMargin = -24 * value;
                    Thickness thickness = new Thickness(0, topMargin, 0, 0);
                    hours.gridNumbersContainer.Margin = thickness;
                    hours.IsEditMode = false;
                    // After the earlier increment, this leaves the typed number minus one.
                    value -= 2;
                    hours.Value = value;
                    Value = new TimeSpan(hours.Value, Value.Minutes, 0);

                }
                
            }
        }

        /// <summary>
        /// Minute counterpart of the hours up button, keeping the current hour. Outside edit mode
        /// it stops at minutes.MaxValue; in edit mode a typed "30" commits 31.
        /// </summary>
        private void btnMinutesUp_Click(object sender, RoutedEventArgs e)
        {
            if (!minutes.IsEditMode)
            {
                if (minutes.Value < minutes.MaxValue)
                {
                    minutes.Value++;
                    Value = new TimeSpan(Value.Hours, minutes.Value, 0);
                }
            }
            else
            {

                int value;
                if (int.TryParse(minutes.txtEdit.Text, out value))
                {
                    value++;
                    int topMargin = -24 * value;
                    Thickness thickness = new Thickness(0, topMargin, 0, 0);
                    minutes.gridNumbersContainer.Margin = thickness;
                    minutes.IsEditMode = false;
                    minutes.Value = value;
                    Value = new TimeSpan(Value.Hours, minutes.Value, 0);
                }

            }
        }

        /// <summary>
        /// Same as the hours down button. A typed 0 gives a minute value of -1, which the minutes
        /// slider refuses and puts back to 0 before Value is built from it.
        /// </summary>
        private void btnMinutesDown_Click(object sender, RoutedEventArgs e)
        {
		   if (!minutes.IsEditMode)
            {
                if (minutes.Value > minutes.MinValue)
                {
                    minutes.Value--;
                    Value = new TimeSpan(Value.Hours, minutes.Value, 0);
                }
            }
            else
            {

                int value;
                
                if (int.TryParse(minutes.txtEdit.Text, out value))
                {
                    value++;
                    int topMargin = -24 * value;
                    Thickness thickness = new Thickness(0, topMargin, 0, 0);
                    minutes.gridNumbersContainer.Margin = thickness;
                    minutes.IsEditMode = false;
                    // A typed "30" becomes 31 for the margin and then 29 for the value.
                    value -= 2;
                    minutes.Value = value;
                    Value = new TimeSpan(Value.Hours, minutes.Value, 0);
                }
                
            }
        }


        /// <summary>
        /// Expects the button's Content to be a Grid whose first child is the arrow Path, with a
        /// Fill whose Color can be animated. Any other layout fails at the casts. The fill fades
        /// from black to the ColorBlackSemiTransparent resource over 100 ms, and a new storyboard
        /// is built on each entry.
        /// </summary>
        private void Btn_MouseEnter(object sender, MouseEventArgs e)
        {
            Path path = ((((sender as ContentControl).Content as Grid).Children[0] as Path));

            Color colorFinal = (Color)(sender as FrameworkElement).FindResource("ColorBlackSemiTransparent");

            ColorAnimation colorAnimation = new ColorAnimation(Colors.Black, colorFinal, TimeSpan.FromMilliseconds(100));

            Storyboard ColorStoryboard = new Storyboard();
            Storyboard.SetTarget(colorAnimation, path);
            Storyboard.SetTargetProperty(colorAnimation, new PropertyPath("Fill.Color"));

            ColorStoryboard.Children.Add(colorAnimation);
            ColorStoryboard.Begin();
        }

        /// <summary>
        /// Reverse of Btn_MouseEnter: fades the arrow back to black over the same 100 ms.
        /// </summary>
        private void Btn_MouseLeave(object sender, MouseEventArgs e)
        {

            Path path = ((((sender as ContentControl).Content as Grid).Children[0] as Path));

            Color colorFinal = (Color)(sender as FrameworkElement).FindResource("ColorBlackSemiTransparent");

            ColorAnimation colorAnimation = new ColorAnimation(colorFinal,Colors.Black, TimeSpan.FromMilliseconds(100));

            Storyboard ColorStoryboard = new Storyboard();
            Storyboard.SetTarget(colorAnimation, path);
            Storyboard.SetTargetProperty(colorAnimation, new PropertyPath("Fill.Color"));

            ColorStoryboard.Children.Add(colorAnimation);
            ColorStoryboard.Begin();
        }

        /// <summary>
        /// The clock icon turns gray when the pointer is over either the border or the grid.
        /// </summary>
        private void Border_MouseEnter(object sender, MouseEventArgs e)
        {
            pathClock.Fill = new SolidColorBrush(Colors.Gray);
        }

        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
           // While the popup is open, the icon stays gray after the pointer leaves.
           if(!popup.IsOpen)
            pathClock.Fill = new SolidColorBrush(Colors.White);
        }


        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            pathClock.Fill = new SolidColorBrush(Colors.Gray);
        }

        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            if (!popup.IsOpen)
                pathClock.Fill = new SolidColorBrush(Colors.White);
        }

        /// <summary>
        /// The clock opens the popup with the hour and minute sliders.
        /// </summary>
        private void Grid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            popup.IsOpen = true;
        }




    }
}
