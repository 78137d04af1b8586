using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using AccountingCalendar.Models;
using AccountingCalendar.UserControls;

namespace AccountingCalendar.Windows
{
    /// <summary>
    /// The frame of the events, two-weeks and tasks windows, as InformerWindow has it: the tool bar's
    /// close button, which unchecks the window's toggle in MainWindow, the left magnet that lines the
    /// shown windows up to the left of MainWindow, and F1 help. The XAML of each window names these
    /// handlers, a btnClose whose content is a Canvas with the Path first, and a VisualBrush
    /// background over a Canvas holding a Rectangle and an Image.
    /// </summary>
    public abstract class SideWindow : Window
    {
        public MainWindow WindowMain;
        /// <summary>
        /// Left - прилеплено к левому краю MainWindow, None - не взаимодействует с остальными окнами.
        /// </summary>
        public StickWindowEnum Stick = StickWindowEnum.Left;
        /// <summary>
        /// The window this one sits to the left of in the magnet (null - ни с кем не связано).
        /// </summary>
        public Window WindowSticked = null;
        public bool isAutoSize;
        private Point windowPosition;

        protected SideWindow(MainWindow main)
        {
            WindowMain = main;
        }

        /// <summary>
        /// MainWindow's toggle button that shows and hides this window.
        /// </summary>
        protected abstract ToggleButton Toggle { get; }

        /// <summary>
        /// Fills the window; runs every time it is shown.
        /// </summary>
        public abstract void ShowContent();

        /// <summary>
        /// Adds to the list the holidays of the day, then the events given for it.
        /// </summary>
        protected static void AddDayItems(ItemsControl list, DateTime day, IEnumerable<ModelEvent> events)
        {
            foreach (ModelHoliday holiday in App.Holidays.Where(h => h.date.Date == day))
            {
                list.Items.Add(new UserControlEventsItem(holiday));
            }
            foreach (ModelEvent modelEvent in events)
            {
                list.Items.Add(new UserControlEventsItem(modelEvent));
            }
        }

        protected void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
                DragMove();
        }

        protected void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F1)
                Functions.ShowHelp();
        }

        protected void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Hiding runs the unstick logic in Window_IsVisibleChanged.
            Toggle.IsChecked = false;
            Visibility = Visibility.Hidden;
        }

        protected void btnClose_MouseEnter(object sender, MouseEventArgs e)
        {
            AnimateCloseIcon(sender as Button, Colors.White);
        }

        protected void btnClose_MouseLeave(object sender, MouseEventArgs e)
        {
            AnimateCloseIcon(sender as Button, Properties.Settings.Default.ColorMainElements);
        }

        private static void AnimateCloseIcon(Button button, Color color)
        {
            var path = (button.Content as Canvas).Children[0] as Path;
            var animation = new ColorAnimation((path.Fill as SolidColorBrush).Color, color, TimeSpan.FromMilliseconds(500));
            var storyboard = new Storyboard();
            Storyboard.SetTarget(animation, path);
            Storyboard.SetTargetProperty(animation, new PropertyPath("Fill.Color"));
            storyboard.Children.Add(animation);
            storyboard.Begin();
        }

        protected void btnClose_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
                (sender as Button).Background = FindResource("CloseBrushMouseOver") as SolidColorBrush;
        }

        /// <summary>
        /// Width is pinned to MainWindow's, so the grip only changes the height.
        /// </summary>
        protected void Window_Loaded(object sender, RoutedEventArgs e)
        {
            MinWidth = WindowMain.Width;
            MaxWidth = WindowMain.Width;
            Width = WindowMain.Width;
            Height = WindowMain.Height;
            Left = WindowMain.mainAreaBounds.Left;
            Top = WindowMain.Top;
        }

        protected void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            windowPosition = new Point(Left, Top);
        }

        protected void Window_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            //Если окно не двигалось, то у нас клик
            if (new Point(Left, Top).Equals(windowPosition))
                return;

            var order = WindowMain.mainAreaBounds.WindowsOrder;
            int distance = Properties.Settings.Default.StickWindowDistance;
            //Окно, подошедшее слева к последнему окну связки, прилипает к нему
            if (Math.Abs(order.Last().Top - Top) < distance && Math.Abs(order.Last().Left - Width - Left) < distance)
            {
                if (WindowSticked == null)
                {
                    Top = WindowMain.Top;
                    Left = order.Last().Left - Width;
                    WindowSticked = order.Last();
                    Stick = StickWindowEnum.Left;
                    WindowMain.mainAreaBounds.Left -= Width;
                    WindowMain.mainAreaBounds.Width += Width;
                    order.Add(this);
                }
                return;
            }

            //Последнее окно, отошедшее недалеко от предыдущего, возвращается на место
            if (order.Last().Equals(this)
                && Math.Abs(order[order.Count - 2].Top - Top) < distance
                && Math.Abs(order[order.Count - 2].Left - Width - Left) < distance)
            {
                Top = WindowMain.Top;
                Left = order[order.Count - 2].Left - order[order.Count - 2].Width;
                return;
            }

            //Окно отлипло
            if (Stick == StickWindowEnum.Left)
                Unstick();
            Stick = StickWindowEnum.None;

            // The windows still in the magnet line up again from MainWindow leftwards.
            foreach (dynamic window in WindowMain.windowConnector.Windows)
            {
                if (window.Stick == StickWindowEnum.Left)
                {
                    window.Top = WindowMain.Top;
                    if (window.WindowSticked != null)
                        window.Left = window.WindowSticked.Left - window.Width;
                }
            }
        }

        /// <summary>
        /// Gives back the room this window took in the magnet, takes it out of WindowsOrder and links
        /// each window left there to the one before it; the first entry is MainWindow.
        /// </summary>
        private void Unstick()
        {
            var order = WindowMain.mainAreaBounds.WindowsOrder;
            WindowMain.mainAreaBounds.Left += Width;
            WindowMain.mainAreaBounds.Width -= Width;
            order.Remove(this);
            WindowSticked = null;
            for (int i = order.Count - 1; i > 0; i--)
            {
                dynamic window = order[i];
                window.WindowSticked = order[i - 1];
            }
        }

        protected void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // isAutoSize is set by App.Mouse_MouseUp; cleared first, since the Height below raises
            // SizeChanged again.
            if (isAutoSize)
            {
                isAutoSize = false;
                Height = WindowMain.Height;
            }
            (((Background as VisualBrush).Visual as Canvas).Children[0] as Rectangle).Height = Height;
        }

        protected void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var order = WindowMain.mainAreaBounds.WindowsOrder;
            if (IsVisible)
            {
                ShowContent();
                // The shown window takes the slot left of the last window of the magnet.
                if (Stick == StickWindowEnum.Left)
                {
                    WindowMain.mainAreaBounds.Left -= Width;
                    WindowMain.mainAreaBounds.Top = Top;
                    WindowMain.mainAreaBounds.Width += Width;
                    WindowSticked = order.Last();
                    order.Add(this);
                    Left = WindowMain.mainAreaBounds.Left;
                    Top = WindowMain.Top;
                }
                return;
            }

            //Закрытие окна: окна левее этого сдвигаются вправо на его ширину
            var index = order.IndexOf(this);
            if (Stick == StickWindowEnum.Left)
            {
                Unstick();
                for (int i = Math.Max(index, 1); i < order.Count; i++)
                {
                    dynamic window = order[i];
                    window.Top = WindowMain.Top;
                    window.Left += Width;
                }
            }
            Stick = StickWindowEnum.None;
        }
    }
}
