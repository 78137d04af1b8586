/*
 * Shows a small popup for a task or event that slides in from the right edge of the work area,
 * stacks on top of the other open popups and can be dismissed, snoozed or clicked to open the item
 * in the main window. The popups share a stack kept in WindowConnector: NotifyTop is the next free
 * bottom edge, and WindowsNotify is the ordered list of popups on screen. Loading a popup places
 * it just above NotifyTop and lowers NotifyTop by its height. Removing one raises NotifyTop and
 * slides every popup from its list position onward down by its height. The remind path takes the
 * popup off the stack, waits on the timer, then puts it back on top and slides it in again.
 */
using AccountingCalendar.Models;
using AccountingCalendar.UserControls;
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Media;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Windows.Interop;
using Path = System.Windows.Shapes.Path;

namespace AccountingCalendar.Windows
{
    /// <summary>
    /// Логика взаимодействия для NotifyWindow.xaml
    /// </summary>
    public partial class NotifyWindow:Window
    {
        const int WM_SYSCOMMAND = 0x0112;
        const int SC_MOVE = 0xF010;
        /// <summary>
        /// The task or event shown. It stays null if the constructor receives some other model
        /// type.
        /// </summary>
        public ModelBase ModelBase;

        /// <summary>
        /// Snooze delay of 3000 ms used by the remind path. Timer_Elapsed stops it, so each snooze
        /// fires once.
        /// </summary>
        Timer timer= new Timer(3000);

        public NotifyWindow()
        {
            InitializeComponent();
            // The hook can only be attached once a window handle exists, so registration waits for
            // SourceInitialized.
            Functions.ApplySavedBackground(this);
            this.SourceInitialized += new EventHandler(NotifyWindow_SourceInitialized);
        }
       

        public BitmapImage byteToImage(byte[] buffer) {
            BitmapImage image = new BitmapImage();
            using (MemoryStream ms = new MemoryStream(buffer)) {
                image.BeginInit();
                // OnLoad decodes the whole image during EndInit, which lets the MemoryStream be
                // disposed as the using block ends while the image stays usable.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = ms;
                image.EndInit();
            }
            return image;
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so the XAML controls exist before
        /// txtNotify is written.
        /// </summary>
        public NotifyWindow(ModelBase modelBase) : this()
        {
            if (modelBase is ModelTask)
            {
                ModelTask modelTask = modelBase as ModelTask;
                this.ModelBase = modelTask;        

                txtNotify.Text = modelTask.Name;
            }
            else if (modelBase is ModelEvent)
            {
                ModelEvent modelEvent = modelBase as ModelEvent;

                this.ModelBase = modelEvent;

                string text = string.Empty;
                string date = string.Empty;
                // Custom DateTime formats copy '*' and '-' literally, so a monthly event on day 15
                // shows "****-**-15" and a yearly one in March shows "****-03-15". Any other
                // repeat value leaves the date empty, and the text then starts with a newline.
                switch (modelEvent.event_repeat)
                {
                    case list_event_repeat.once: date = modelEvent.event_date.ToString("yyyy-MM-dd");
                        break;
                    case list_event_repeat.monthly:
                        date = modelEvent.event_date.ToString("****-**-dd");
                        break;
                    case list_event_repeat.yearly:
                        date = modelEvent.event_date.ToString("****-MM-dd");
                        break;
                }
                // The first configured language selects header_ru; every other language falls back
                // to header_ua.
                if (App.Language.Equals(App.Languages[0]))
                {
                    text = date + '\n' + modelEvent.header_ru;
                }
                else
                {
                    text = date + '\n' + modelEvent.header_ua;
                }

                txtNotify.Text = text;
            }

            // The sound plays for every model type, including one that matches neither branch
            // above.
            SystemSounds.Exclamation.Play();
        }

        private void NotifyWindow_SourceInitialized(object sender, EventArgs e) {
            var helper = new WindowInteropHelper(this);
            HwndSource source = HwndSource.FromHwnd(helper.Handle);
            source.AddHook(new HwndSourceHook(WndProc));
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // The low four bits of an SC_ command are masked off before comparing. Marking the
            // move command handled stops the user from dragging the popup out of its stacked
            // position.
            if (msg == WM_SYSCOMMAND &&
                                      (wParam.ToInt32() & 0xfff0) == SC_MOVE)
            {
                handled = true;
            }
            return IntPtr.Zero;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            
            StartClosing();
        }
        

        private void btnClose_MouseEnter(object sender, MouseEventArgs e)
        {
            // Assumes the close button's content is a Canvas whose first child is the glyph Path
            // with a SolidColorBrush fill.
            Path path = (btnClose.Content as Canvas).Children[0] as Path;

            // Starting from the current fill colour lets a hover animation that is interrupted
            // mid-way continue smoothly instead of jumping.
            ColorAnimation animation = new ColorAnimation(
         ((path.Fill as SolidColorBrush).Color),
         Colors.White,

         TimeSpan.FromMilliseconds(500)
        );
            Storyboard story = new Storyboard();
            Storyboard.SetTarget(animation, path);
            Storyboard.SetTargetProperty(animation, new System.Windows.PropertyPath("Fill.Color"));
            story.Children.Add(animation);
            story.Begin();

        }

        private void btnClose_MouseLeave(object sender, MouseEventArgs e)
        {
            Path path = (btnClose.Content as Canvas).Children[0] as Path;
            // Returns the glyph to the theme colour stored in settings, so it tracks the user's
            // chosen colours.
            ColorAnimation animation = new ColorAnimation(
         ((path.Fill as SolidColorBrush).Color),
         Properties.Settings.Default.ColorMainElements,

         TimeSpan.FromMilliseconds(500)
        );
            Storyboard story = new Storyboard();
            Storyboard.SetTarget(animation, path);
            Storyboard.SetTargetProperty(animation, new System.Windows.PropertyPath("Fill.Color"));
            story.Children.Add(animation);
            story.Begin();
        }

        private void btnClose_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                var brush = FindResource("CloseBrushMouseOver") as SolidColorBrush;
                btnClose.Background = brush;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {         
            // Places this popup's bottom edge at the current stack top, then lowers NotifyTop so
            // the next popup stacks above it. For example, with NotifyTop at 1000 and Height 100,
            // this popup sits at Top 900 and NotifyTop becomes 900.
            this.Top = WindowConnector.NotifyTop - Height;
            WindowConnector.NotifyTop = WindowConnector.NotifyTop - Height;

            // Registering here lets the close handlers find this popup's index and shift the
            // popups above it.
            WindowConnector.WindowsNotify.Add(this);
        }

        public void StartClosing()
        {
            Rect workingArea = SystemParameters.WorkArea;

            // Slides the popup right by its own width while fading it out. Both animations last
            // 200 ms, so only the fade's Completed event is hooked to finish the close.
            DoubleAnimation doubleAnimation = new DoubleAnimation();
            doubleAnimation.From = Left;
            doubleAnimation.To = Left + Width;
            doubleAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(200));
            doubleAnimation.AutoReverse = false;
            doubleAnimation.RepeatBehavior = new RepeatBehavior(1);
            DoubleAnimation fadeOut = new DoubleAnimation();
            fadeOut.From = 1;
            fadeOut.To = 0;
            fadeOut.Duration = new Duration(TimeSpan.FromMilliseconds(200));
            fadeOut.AutoReverse = false;
            fadeOut.RepeatBehavior = new RepeatBehavior(1);
            fadeOut.Completed += AnimationFadeOut_Completed;
            BeginAnimation(Window.OpacityProperty, fadeOut);
            BeginAnimation(Window.LeftProperty, doubleAnimation);
           
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {

        }
        private void AnimationFadeOut_Completed (object sender, EventArgs e)
        {
            // The loop starts at this popup's own index, so this popup and every popup added after
            // it, which all sit higher, move down by this popup's Height. With two 100-high popups
            // at Top 900 and 800 and NotifyTop 800, closing the first makes NotifyTop 900 and
            // animates the second from 800 to 900.
            int index = WindowConnector.WindowsNotify.IndexOf(this);
            if (index > -1) {
                WindowConnector.NotifyTop += Height; 
                for (int i=index;i< WindowConnector.WindowsNotify.Count;i++) {
                    DoubleAnimation doubleAnimation = new DoubleAnimation();
                    doubleAnimation.From = WindowConnector.WindowsNotify[i].Top;
                    doubleAnimation.To = WindowConnector.WindowsNotify[i].Top + Height;
                    doubleAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(200));
                    doubleAnimation.AutoReverse = false;
                    doubleAnimation.RepeatBehavior = new RepeatBehavior(1);              
                    WindowConnector.WindowsNotify[i].BeginAnimation(Window.TopProperty, doubleAnimation); 
                }
            }
            // The list entry is removed even when the index lookup fails, and the window is then
            // closed for good.
            WindowConnector.WindowsNotify.Remove(this); 
            this.Close();
        }

        private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Reads the Visibility property rather than e.NewValue, so the slide-in runs whenever
            // the window becomes visible.
            if (this.Visibility == Visibility.Visible) {
                Rect workingArea = SystemParameters.WorkArea;

                // Starts just beyond the right edge of the work area. From is read before Width is
                // fixed at 225, so the popup ends fully on screen, for example sliding from 1920
                // to 1695.
                this.Left = workingArea.Right;

                DoubleAnimation doubleAnimation = new DoubleAnimation();

                doubleAnimation.From = this.Left;
                this.Width = 225;           
             
                doubleAnimation.To = this.Left - 225;
                doubleAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(200));
                doubleAnimation.AutoReverse = false;
                doubleAnimation.RepeatBehavior = new RepeatBehavior(1);
                DoubleAnimation fadeIn = new DoubleAnimation();
                fadeIn.From = 0;
                fadeIn.To = 1;
                fadeIn.Duration = new Duration(TimeSpan.FromMilliseconds(200));
                fadeIn.AutoReverse = false;
                fadeIn.RepeatBehavior = new RepeatBehavior(1);

                BeginAnimation(Window.OpacityProperty, fadeIn);
                BeginAnimation(Window.LeftProperty, doubleAnimation);
            }
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                // Brings the main window back and re-shows each sub-window whose toolbar toggle is
                // checked, before focusing the item this popup refers to.
                MainWindow.Instance.WindowState = WindowState.Normal;         

                if (MainWindow.Instance.btnEvents.IsChecked == true)
                {
                    MainWindow.Instance.EventsWindow.Visibility = Visibility.Visible;
                }

                if (MainWindow.Instance.btnTwoWeeks.IsChecked == true)
                {
                    MainWindow.Instance.TwoWeeksWindow.Visibility = Visibility.Visible;
                }
               

                if (MainWindow.Instance.btnTasks.IsChecked == true)
                {
                    MainWindow.Instance.TasksWindow.Visibility = Visibility.Visible;
                }

         
              
                if (MainWindow.Instance.btnInformer.IsChecked == true)
                {
                    MainWindow.Instance.InformerWindow.Visibility = Visibility.Visible;
                }

                if (MainWindow.Instance.btnTasks.IsChecked == true)
                {
                    MainWindow.Instance.TasksWindow.Visibility = Visibility.Visible;
                }


                if(this.ModelBase is ModelTask)
                {
                    // Cast requires every item in the tasks list to be a UserControlTaskItem and
                    // throws otherwise. A task with no matching Id is skipped silently, and the
                    // Tasks toggle is then left as it was.
                    UserControlTaskItem taskItem = MainWindow.Instance.TasksWindow.
                        itemsControl.Items.Cast<UserControlTaskItem>().Where(m => m.ModelTask.Id.Equals(this.ModelBase.Id)).FirstOrDefault();

                 

                    if (taskItem != null)
                    {
                        taskItem.ExpandItem();                      
                        if (MainWindow.Instance.btnTasks.IsChecked == false)
                        {
                            MainWindow.Instance.btnTasks.IsChecked = true;
                        }
                    }

                }
                else
                if (this.ModelBase is ModelEvent)
                {
                    ModelEvent modelEvent = ModelBase as ModelEvent;
                    // The events window is handed the event even when its toggle was unchecked;
                    // checking the toggle afterwards then shows it.
                    MainWindow.Instance.EventsWindow.ShowModel(modelEvent);
                    if (MainWindow.Instance.btnEvents.IsChecked == false)
                    {
                        MainWindow.Instance.btnEvents.IsChecked = true;
                    }
                }

                // Clicking the body always dismisses the popup, whichever model type it holds.
                StartClosing();
            }
        }

        private void btnRemind_MouseEnter(object sender, MouseEventArgs e)
        {
            HighlightToolbarButton(sender as Button);
        }

        private void btnRemind_MouseLeave(object sender, MouseEventArgs e)
        {
            UnhighlightToolbarButton(sender as Button);

        }

        private void btnRemind_Click(object sender, RoutedEventArgs e)
        {
            // Swaps the message panel for the snooze choices. btnOk_Click and btnCancel_Click lead
            // back from this state.
            pnlContent.Visibility = Visibility.Hidden;
            grdRemind.Visibility = Visibility.Visible;
        }

        private static void UnhighlightToolbarButton(Button button)
        {
            // Fades the button background from the highlight colour to fully transparent black
            // over 100 ms. The property path requires the button's Background to be a
            // SolidColorBrush.
            Color colorEnd = new Color() { A = 0, R = 0, G = 0, B = 0 };
            ColorAnimation animation = new ColorAnimation(
          Properties.Settings.Default.ColorHighlight,
          colorEnd,
          TimeSpan.FromMilliseconds(100)
         );
            Storyboard story = new Storyboard();
            Storyboard.SetTarget(animation, button);
            Storyboard.SetTargetProperty(animation, new System.Windows.PropertyPath("(Button.Background).(SolidColorBrush.Color)"));
            story.Children.Add(animation);
            story.Begin();
        }

        private void HighlightToolbarButton(Button button)
        {
            // Alpha 0 makes the start colour transparent, so the highlight fades in from nothing
            // instead of flashing black.
            Color colorStart = new Color() { A = 0, R = 0, G = 0, B = 0 };

            Color colorEnd = Properties.Settings.Default.ColorHighlight;

            ColorAnimation animation = new ColorAnimation(
          colorStart,
          colorEnd,
          TimeSpan.FromMilliseconds(100)
         );
            Storyboard story = new Storyboard();
            Storyboard.SetTarget(animation, button);
            Storyboard.SetTargetProperty(animation, new System.Windows.PropertyPath("(Button.Background).(SolidColorBrush.Color)"));
            story.Children.Add(animation);
            story.Begin();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Unsubscribing before subscribing keeps exactly one Elapsed handler however many
            // times OK is pressed.
            timer.Elapsed -= Timer_Elapsed;
            timer.Elapsed += Timer_Elapsed;
            timer.Enabled = true;

            DoubleAnimation doubleAnimation = new DoubleAnimation();
            doubleAnimation.From = Left;
            doubleAnimation.To = Left + Width;
            doubleAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(200));
            doubleAnimation.AutoReverse = false;
            doubleAnimation.RepeatBehavior = new RepeatBehavior(1);
            DoubleAnimation fadeOut = new DoubleAnimation();
            fadeOut.From = 1;
            fadeOut.To = 0;
            fadeOut.Duration = new Duration(TimeSpan.FromMilliseconds(200));
            fadeOut.AutoReverse = false;
            fadeOut.RepeatBehavior = new RepeatBehavior(1);
            // Uses a separate completion handler that takes the popup off the stack but does not
            // close it, so the same window can return after the delay.
            fadeOut.Completed += AnimationFadeOutRemind_Completed;
            BeginAnimation(Window.OpacityProperty, fadeOut);
            BeginAnimation(Window.LeftProperty, doubleAnimation);
        }

        private void AnimationFadeOutRemind_Completed(object sender, EventArgs e)
        {
            // Same stack shift as closing. The window stays open at zero opacity until the timer
            // fires.
            int index = WindowConnector.WindowsNotify.IndexOf(this);
            if (index > -1)
            {
                WindowConnector.NotifyTop += Height;
                for (int i = index; i < WindowConnector.WindowsNotify.Count; i++)
                {
                    DoubleAnimation doubleAnimation = new DoubleAnimation();
                    doubleAnimation.From = WindowConnector.WindowsNotify[i].Top;
                    doubleAnimation.To = WindowConnector.WindowsNotify[i].Top + Height;
                    doubleAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(200));
                    doubleAnimation.AutoReverse = false;
                    doubleAnimation.RepeatBehavior = new RepeatBehavior(1);
                    WindowConnector.WindowsNotify[i].BeginAnimation(Window.TopProperty, doubleAnimation);
                }
            }
            WindowConnector.WindowsNotify.Remove(this);   
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a pool thread, so the UI work below is posted to
        /// the dispatcher.
        /// </summary>
        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            App.log.Debug("Timer_Elapsed");
            timer.Stop();
            Application.Current.Dispatcher.BeginInvoke((Action)(() => {
                pnlContent.Visibility = Visibility.Visible;
                grdRemind.Visibility = Visibility.Hidden;
                // Clearing the Top animation is needed because the stack shift also animated this
                // popup, and a held animation would override the new Top set below.
                this.BeginAnimation(Window.TopProperty, null);
                
                
                // Re-enters the stack as the newest popup, exactly as Window_Loaded does, so it
                // appears at the top of whatever popups are now open.
                this.Top = WindowConnector.NotifyTop - Height;
                WindowConnector.NotifyTop = WindowConnector.NotifyTop - Height;

                WindowConnector.WindowsNotify.Add(this);
                
                Rect workingArea = SystemParameters.WorkArea;

                this.Left = workingArea.Right;

                DoubleAnimation doubleAnimation = new DoubleAnimation();

                doubleAnimation.From = this.Left;
                this.Width = 225;
                doubleAnimation.To = this.Left - 225;
                doubleAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(200));
                doubleAnimation.AutoReverse = false;
                doubleAnimation.RepeatBehavior = new RepeatBehavior(1);
                DoubleAnimation fadeIn = new DoubleAnimation();
                fadeIn.From = 0;
                fadeIn.To = 1;
                fadeIn.Duration = new Duration(TimeSpan.FromMilliseconds(200));
                fadeIn.AutoReverse = false;
                fadeIn.RepeatBehavior = new RepeatBehavior(1);

                BeginAnimation(Window.OpacityProperty, fadeIn);
                BeginAnimation(Window.LeftProperty, doubleAnimation);
            }));

      
        }

        private void Ellipse_MouseEnter(object sender, MouseEventArgs e)
        {
            Ellipse ellipse = sender as Ellipse;
            // Assumes the hovered Ellipse and its glyph Path share a parent, with the Path as the
            // second child.
            Path path = System.Windows.Media.VisualTreeHelper.GetChild(
               System.Windows.Media.VisualTreeHelper.GetParent(ellipse), 1) as Path;
            

            ColorAnimation animation = new ColorAnimation(
         ((path.Fill as SolidColorBrush).Color),
         Colors.Black,

         TimeSpan.FromMilliseconds(100)
        );
            Storyboard story = new Storyboard();
            Storyboard.SetTarget(animation, path);
            Storyboard.SetTargetProperty(animation, new System.Windows.PropertyPath("Fill.Color"));
            story.Children.Add(animation);
            story.Begin();
        }
        private void Path_MouseEnter(object sender, MouseEventArgs e)
        {
        }
        private void Path_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        private void Ellipse_MouseLeave(object sender, MouseEventArgs e)
        {
            Ellipse ellipse = sender as Ellipse;
            Path path = (System.Windows.Media.VisualTreeHelper.GetParent(ellipse) as Canvas).Children[1] as Path;
            // The glyph sits over the ellipse, so moving onto it raises MouseLeave on the ellipse.
            // A hit on the glyph keeps the black hover colour instead of reverting it.
            if (System.Windows.Media.VisualTreeHelper.HitTest(path, e.GetPosition(path)) != null)
            {
                return;
            }
            // Reverts from black to the settings theme colour, matching the colour
            // Ellipse_MouseEnter animated away from.
            Color color = AccountingCalendar.Properties.Settings.Default.ColorMainElements;
            ColorAnimation animation = new ColorAnimation(
         Colors.Black,
         color,

         TimeSpan.FromMilliseconds(100)
        );
            Storyboard story = new Storyboard();
            Storyboard.SetTarget(animation, path);
            Storyboard.SetTargetProperty(animation, new System.Windows.PropertyPath("Fill.Color"));
            story.Children.Add(animation);
            story.Begin();
        }

        private void Btn_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Button btn = sender as Button;
            // Press feedback: the button's content must be a Canvas with the Ellipse as its first
            // child, and the brush is looked up through the button's resource chain.
            Ellipse ellipse = (btn.Content as Canvas).Children[0] as Ellipse;
            var brush = btn.FindResource("BrushWhiteSemiTransparent") as SolidColorBrush;
            ellipse.Fill = brush;
        }

        private void Btn_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Button btn = sender as Button;
            Ellipse ellipse = (btn.Content as Canvas).Children[0] as Ellipse;
            // Restores the transparent brush on release; the animations above target the glyph,
            // not this ellipse.
            var brush = btn.FindResource("BrushTransparent") as SolidColorBrush;
            ellipse.Fill = brush;

        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Leaves the snooze state without starting the timer, which restores the original
            // message view.
            pnlContent.Visibility = Visibility.Visible;
            grdRemind.Visibility = Visibility.Hidden;
        }
    }

}
