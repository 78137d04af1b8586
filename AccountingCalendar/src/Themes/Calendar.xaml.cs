/*
 * Code-behind for a ResourceDictionary whose header Grids change background on hover. Entering
 * moves the brush color to the user's ColorHighlight setting, and leaving moves it back to
 * transparent. Each handler builds a one-millisecond ColorAnimation in a new Storyboard aimed at
 * the Grid's SolidColorBrush Color, so the change is effectively instant.
 */
using AccountingCalendar.Properties;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace AccountingCalendar.Themes {
    public partial class Calendar : ResourceDictionary {
        public Calendar() {
            InitializeComponent();
        }

        /// <summary>
        /// Событие при наведении мышкой на элемент
        /// </summary>
        private void HeaderButton_MouseEnter(object sender, MouseEventArgs e) {
            // The sender must be a Grid with a SolidColorBrush background; otherwise reading From
            // throws a NullReferenceException.
            Grid grid = sender as Grid;
            ColorAnimation ca = new ColorAnimation() {
                From = (grid.Background as SolidColorBrush).Color,
                To = Settings.Default.ColorHighlight,
                Duration = TimeSpan.FromMilliseconds(1)
            };
            Storyboard storyboard = new Storyboard();
            Storyboard.SetTarget(ca, grid);
            // The path goes from Background down to its Color, so the animation changes the
            // brush's color instead of replacing the brush.
            Storyboard.SetTargetProperty(ca, new PropertyPath("(Grid.Background).(SolidColorBrush.Color)"));
            storyboard.Children.Add(ca);
            storyboard.Begin();
        }

        /// <summary>
        /// Событие при уходе мышки с элемента
        /// </summary>
        private void HeaderButton_MouseLeave(object sender, MouseEventArgs e) {
            Grid grid = sender as Grid;
            ColorAnimation ca = new ColorAnimation() {
                From = (grid.Background as SolidColorBrush).Color,
                To = Colors.Transparent,
                Duration = TimeSpan.FromMilliseconds(1)
            };
            Storyboard storyboard = new Storyboard();
            Storyboard.SetTarget(ca, grid);
            Storyboard.SetTargetProperty(ca, new PropertyPath("(Grid.Background).(SolidColorBrush.Color)"));
            storyboard.Children.Add(ca);
            storyboard.Begin();
        }
    }
}
