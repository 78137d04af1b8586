/*
 * Shows a confirmation panel for deleting every manually added event and animates its icon
 * buttons. Confirming reads the manually added events, removes their matching items from the
 * events manager list, deletes them from the database, refreshes the events and two-week windows
 * and the calendar, then closes the panel through the cancel handler. Closing animates the panel's
 * width to zero. Hover handlers recolour each button's icon path, and press and release handlers
 * swap the fill of the ellipse behind it.
 */
using AccountingCalendar.Database;
using AccountingCalendar.Windows;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace AccountingCalendar.UserControls
{
    /// <summary>
    /// Логика взаимодействия для UserControlEventsManagerConfirmDelete.xaml
    /// </summary>
    public partial class UserControlEventsManagerConfirmDelete : UserControl
    {
        public UserControlEventsManagerConfirmDelete()
        {
            InitializeComponent();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // The events are read before the database deletion below, because afterwards their ids
            // could no longer be matched against the list items.
            foreach (var eventManuallyAdded in DBConnect.GetEventsManuallyAdded())
            {
                UserControlEventsManager userControlEventsManager = MainWindow.Instance.userControlEventsManager;
                // When no list item has this id, item is null.
                UserControlEventsManagerItem item = userControlEventsManager.itemsControl.Items.Cast<UserControlEventsManagerItem>()
                    .Where(i => i.ModelEvent.Id == eventManuallyAdded.Id)
                    .FirstOrDefault();

                userControlEventsManager.itemsControl.Items.Remove(item);
            }

            DBConnect.DeleteEventsManuallyAdded();

            MainWindow.Instance.EventsWindow.ShowContent();
            MainWindow.Instance.TwoWeeksWindow.ShowContent();

            // The calendar ends on the first of the current month; moving it a year ahead first
            // makes the second assignment a real change of DisplayDate.
            MainWindow.Instance.Calendar.DisplayDate = new DateTime(DateTime.Now.Year + 1, DateTime.Now.Month, 1);
            MainWindow.Instance.Calendar.DisplayDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);

            // The cancel handler reads neither argument, so null is passed for both.
            btnCancel_Click(null, null);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            ScrollViewer scrollViewerConfirmDelete = MainWindow.Instance.userControlEventsManager.scrollViewerConfirmDelete;

            Storyboard storyboard = new Storyboard();

            // With only a target value given, the width animates from its current value to 0 over
            // 100 ms.
            DoubleAnimation animation = new DoubleAnimation(0, TimeSpan.FromMilliseconds(100));
            Storyboard.SetTarget(animation, scrollViewerConfirmDelete);
            Storyboard.SetTargetProperty(animation, new PropertyPath(ScrollViewer.WidthProperty));
            storyboard.Children.Add(animation);

            storyboard.Begin();
        }

        private void Ellipse_MouseEnter(object sender, MouseEventArgs e)
        {
            Ellipse ellipse = sender as Ellipse;

            DependencyObject parent = VisualTreeHelper.GetParent(ellipse);
            // Assumes the ellipse's parent holds the icon Path as its second child, the same
            // layout the leave handler reads through Canvas.Children.
            Path path = VisualTreeHelper.GetChild(parent, 1) as Path;

            // Starting from the current fill colour keeps the animation smooth if the pointer
            // returns before the fade back to white ends.
            Color oldColor = (path.Fill as SolidColorBrush).Color;
            Color newColor = (Color)ellipse.FindResource("ColorWhiteSemiTransparent");
            ColorAnimation animation = new ColorAnimation(oldColor, newColor, TimeSpan.FromMilliseconds(100));

            Storyboard storyboard = new Storyboard();

            Storyboard.SetTarget(animation, path);
            Storyboard.SetTargetProperty(animation, new PropertyPath("Fill.Color"));
            storyboard.Children.Add(animation);

            storyboard.Begin();
        }

        private void Ellipse_MouseLeave(object sender, MouseEventArgs e)
        {
            Ellipse ellipse = sender as Ellipse;
            Canvas parent = VisualTreeHelper.GetParent(ellipse) as Canvas;
            Path path = parent.Children[1] as Path;

            // When the pointer leaves the ellipse onto the icon path itself, the highlight is
            // kept.
            if (VisualTreeHelper.HitTest(path, e.GetPosition(path)) != null)
            {
                return;
            }

            Color oldColor = (Color)ellipse.FindResource("ColorWhiteSemiTransparent");
            Color newColor = Colors.White;
            ColorAnimation animation = new ColorAnimation(oldColor, newColor, TimeSpan.FromMilliseconds(100));

            Storyboard storyboard = new Storyboard();

            Storyboard.SetTarget(animation, path);
            Storyboard.SetTargetProperty(animation, new PropertyPath("Fill.Color"));
            storyboard.Children.Add(animation);

            storyboard.Begin();
        }

        private void Path_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        private void Path_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        private void Btn_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Button button = sender as Button;
            Canvas canvas = button.Content as Canvas;
            Ellipse ellipse = canvas.Children[0] as Ellipse;
            // Pressing the button fills its first canvas child, the ellipse, with the
            // semi-transparent brush; release below restores the transparent brush.
            SolidColorBrush brush = button.FindResource("BrushWhiteSemiTransparent") as SolidColorBrush;

            ellipse.Fill = brush;
        }

        private void Btn_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Button button = sender as Button;
            Canvas canvas = button.Content as Canvas;
            Ellipse ellipse = canvas.Children[0] as Ellipse;
            SolidColorBrush brush = button.FindResource("BrushTransparent") as SolidColorBrush;

            ellipse.Fill = brush;
        }
    }
}
