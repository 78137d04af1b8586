/*
 * Static helpers for WPF windows that keep no state of their own: one walks the logical tree
 * depth-first and collects every descendant of a requested type, one fills a window's layered
 * background from saved settings, and one opens the help file that matches the current application
 * language.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using AccountingCalendar.Properties;

namespace AccountingCalendar
{
    public static class Functions
    {
        /// <summary>
        /// The parent itself is never part of the result; matches appear in pre-order, so an
        /// element comes before anything nested inside it.
        /// </summary>
        public static List<T> GetLogicalChildCollection<T>(object parent) where T : DependencyObject
        {
            var logicalCollection = new List<T>();
            GetLogicalChildCollection(parent as DependencyObject, logicalCollection);
            return logicalCollection;
        }

        /// <summary>
        /// Children that are not DependencyObjects, such as plain text content, are skipped, and
        /// nothing beneath them is searched.
        /// </summary>
        private static void GetLogicalChildCollection<T>(DependencyObject parent, List<T> logicalCollection) where T : DependencyObject
        {
            foreach (var child in LogicalTreeHelper.GetChildren(parent))
            {
                if (child is DependencyObject)
                {
                    var depChild = child as DependencyObject;
                    if (child is T)
                    {
                        logicalCollection.Add(child as T);
                    }
                    // The search goes on below a match as well, so matches nested inside other
                    // matches are also collected.
                    GetLogicalChildCollection(depChild, logicalCollection);
                }
            }
        }

        /// <summary>
        /// Puts the saved background colour and picture into a window whose Background is a
        /// VisualBrush over a Canvas holding a Rectangle, then an Image. A saved picture that is
        /// gone leaves the colour alone.
        /// </summary>
        public static void ApplySavedBackground(Window window)
        {
            var canvas = (window.Background as VisualBrush).Visual as Canvas;
            (canvas.Children[0] as Rectangle).Fill = new SolidColorBrush(Settings.Default.BackgroundColor);
            string path = Settings.Default.BackgroundPath;
            // An empty or missing path keeps whatever Image source was already set, while the
            // colour above is applied in every case.
            if (!string.IsNullOrEmpty(path) && File.Exists(path))
                (canvas.Children[1] as Image).Source = new BitmapImage(new Uri(path, UriKind.Absolute));
        }

        public static void ShowHelp()
        {
            // The first entry of App.Languages selects help_ru.chm, and every other language falls
            // back to help_ua.chm.
            if (App.Language.Equals(App.Languages[0]))
            {
                System.Diagnostics.Process.Start(AppDomain.CurrentDomain.BaseDirectory + "\\help_ru.chm");
            }
            else
            {
                System.Diagnostics.Process.Start(AppDomain.CurrentDomain.BaseDirectory + "\\help_ua.chm");
            }
        }
    }
}
