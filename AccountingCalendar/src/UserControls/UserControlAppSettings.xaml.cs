/*
 * Builds the settings panel where the user picks the interface language, a background image and
 * five colours. The language list comes from App.Languages, and a choice sets App.Language and
 * raises a language trigger. Each colour picker saves its colour to Settings.Default at once. Once
 * MainWindow.Instance exists, the background colour is applied through ApplySavedBackground. The
 * other four colours queue a dispatcher pass that moves the main calendar a year ahead under a
 * different thread culture, then back to the current month under the chosen one. The background
 * image is placed in every known window's brush and its path is saved, and reset sets all pickers
 * to fixed colours, which runs the same handlers.
 */
namespace AccountingCalendar.UserControls
{
    using System;
    using System.Globalization;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Imaging;
    using System.Windows.Shapes;

    using AccountingCalendar.Properties;
    using AccountingCalendar.Windows;

    using Microsoft.Win32;

    /// <summary>
    /// Логика взаимодействия для UserControlAppSettings.xaml
    /// </summary>
    public partial class UserControlAppSettings : UserControl
    {
        public UserControlAppSettings()
        {
            InitializeComponent();

            // создание лэйблов для списка языков приложения
            foreach(var item in App.Languages)
            {
                // One item is created per language. Its CultureInfo goes in Tag so
                // cmbLanguage_SelectionChanged can read it back, and its NativeName is shown as
                // the label.
                ComboBoxItem cmbItem = new ComboBoxItem();
                cmbItem.Foreground = new SolidColorBrush(Colors.White);
                cmbItem.Tag = item;
                cmbItem.Content = item.NativeName;
                cmbItem.Margin = new Thickness(4, 0, 0, 0);
                cmbLanguage.Items.Add(cmbItem);

                // Only the item whose culture equals App.Language is selected. If none matches,
                // the box starts with no selection.
                if(item.Equals(App.Language))
                    cmbLanguage.SelectedItem = cmbItem;
            }

            // The pickers start at the saved colours. The main window does not exist yet, so their
            // handlers only save the same colours again.
            colorPickerBackColor.SelectedColor = Settings.Default.BackgroundColor;
            colorPickerMainElementsColor.SelectedColor = Settings.Default.ColorMainElements;
            colorPickerSelecting.SelectedColor = Settings.Default.ColorHighlight;
            colorPickerHolidays.SelectedColor = Settings.Default.ColorHolidays;
            colorPickerEvent.SelectedColor = Settings.Default.ColorEventCalendar;
        }

        /// <summary>
        /// Изменить язык пользовательского интерфейса программы.
        /// </summary>
        /// <param name="sender">Объект-источник события.</param>
        /// <param name="e">Данные события.</param>
        private void cmbLanguage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Tag holds the CultureInfo stored by the constructor. App.Language is assigned before
            // the trigger is raised, so listeners reading App.Language already see the new
            // culture.
            App.Language = (cmbLanguage.SelectedItem as ComboBoxItem).Tag as CultureInfo;

            AccountingCalendar.Triggers.RaiseAppLanguageChanged(App.Language);
        }

        /// <summary>
        /// Выбор картинки для фона окон программы.
        /// </summary>
        /// <param name="sender">Объект-источник события.</param>
        /// <param name="e">Данные события.</param>
        private void btnBrowseBackgroundImage_Click(object sender, RoutedEventArgs e)
        {
            // DefaultExt is appended when the user types a file name without an extension.
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.DefaultExt = ".png";
            // Each description|pattern pair is one filter. With FilterIndex left at its default,
            // the first pair (*.jpeg) is the one offered first.
            openFileDialog.Filter = "JPEG Files (*.jpeg)|*.jpeg|PNG Files (*.png)|*.png|JPG Files (*.jpg)|*.jpg|GIF Files (*.gif)|*.gif";

            // ShowDialog returns bool?, so the test below compares with true. Both false
            // (cancelled) and null take the else branch.
            bool? result = openFileDialog.ShowDialog();

            if (result==true)
            {
                // Every window's Background must be a VisualBrush whose Visual is a Canvas holding
                // the Image as its second child (index 1). With any other layout a cast yields
                // null and the assignment throws. A separate BitmapImage is built for each window
                // from the same absolute path.
                string filename = openFileDialog.FileName;

                (((MainWindow.Instance.Background as VisualBrush).Visual as Canvas).Children[1] as Image).Source = new BitmapImage(new Uri(filename, UriKind.Absolute));
                (((MainWindow.Instance.EventsWindow.Background as VisualBrush).Visual as Canvas).Children[1] as Image).Source = new BitmapImage(new Uri(filename, UriKind.Absolute));
                (((MainWindow.Instance.TwoWeeksWindow.Background as VisualBrush).Visual as Canvas).Children[1] as Image).Source = new BitmapImage(new Uri(filename, UriKind.Absolute));
                (((MainWindow.Instance.TasksWindow.Background as VisualBrush).Visual as Canvas).Children[1] as Image).Source = new BitmapImage(new Uri(filename, UriKind.Absolute));
                (((MainWindow.Instance.InformerWindow.Background as VisualBrush).Visual as Canvas).Children[1] as Image).Source = new BitmapImage(new Uri(filename, UriKind.Absolute));
                // Only the notification windows in WindowConnector.WindowsNotify at this moment
                // receive the image.
                foreach (NotifyWindow nw in WindowConnector.WindowsNotify)
                {
                    (((nw.Background as VisualBrush).Visual as Canvas).Children[1] as Image).Source = new BitmapImage(new Uri(filename, UriKind.Absolute));
                }

                // The path is written through the string indexer and saved at once, so the chosen
                // image is stored with the user settings.
                Settings.Default["BackgroundPath"] = filename;
                Settings.Default.Save();
            }
            else
            {
                // Cancelling the dialog does not keep the old image: it clears every window's
                // image and the saved path.
                DeleteBackgroundImage();
            }
        }

        /// <summary>
        /// Удалить текущий фон окна.
        /// </summary>
        private static void DeleteBackgroundImage()
        {
            (((MainWindow.Instance.Background as VisualBrush).Visual as Canvas).Children[1] as Image).Source = null;
            (((MainWindow.Instance.EventsWindow.Background as VisualBrush).Visual as Canvas).Children[1] as Image).Source = null;
            (((MainWindow.Instance.TwoWeeksWindow.Background as VisualBrush).Visual as Canvas).Children[1] as Image).Source = null;
            (((MainWindow.Instance.TasksWindow.Background as VisualBrush).Visual as Canvas).Children[1] as Image).Source = null;
            (((MainWindow.Instance.InformerWindow.Background as VisualBrush).Visual as Canvas).Children[1] as Image).Source = null;
            // This uses the same window list and the same Canvas child index as
            // btnBrowseBackgroundImage_Click, so the two must change together.
            foreach (NotifyWindow nw in WindowConnector.WindowsNotify)
            {
                (((nw.Background as VisualBrush).Visual as Canvas).Children[1] as Image).Source = null;
            }

            // Null clears the stored path, and Save persists that.
            Settings.Default["BackgroundPath"] = null;
            Settings.Default.Save();
        }
        /// <summary>
        /// Анимация изменения цвета на полупрозрачный белый при наведении курсора мыши на кнопку окна.
        /// </summary>
        /// <param name="sender">Объект-источник события.</param>
        /// <param name="e">Данные события.</param>
        private void Ellipse_MouseEnter(object sender, MouseEventArgs e)
        {
            // Path_MouseEnter also calls this with an Ellipse and null event args, so e must stay
            // unused here.
            Ellipse ellipse = sender as Ellipse;

            // Starting from the current Fill colour lets a new fade begin wherever an unfinished
            // one stopped. The cast requires Fill to be a SolidColorBrush.
            Color startColor = (ellipse.Fill as SolidColorBrush).Color;
            // FindResource searches up the element tree and then the application resources, and it
            // throws if ColorWhiteSemiTransparent is not found.
            Color endColor = (Color)ellipse.FindResource("ColorWhiteSemiTransparent");

            var animationMouseOver = new ColorAnimation(startColor, endColor, TimeSpan.FromMilliseconds(100));

            var storyboard = new Storyboard();
            Storyboard.SetTarget(animationMouseOver, ellipse);
            // The path Fill.Color animates the Color of the brush held in Fill, not the Fill
            // property itself.
            Storyboard.SetTargetProperty(animationMouseOver, new PropertyPath("Fill.Color"));

            storyboard.Children.Add(animationMouseOver);
            // The storyboard is not kept. Each enter or leave starts a new one that takes over
            // Fill.Color from the previous animation.
            storyboard.Begin();
        }

        /// <summary>
        /// Анимация изменения цвета на прозрачный при уходе курсора мыши с кнопки окна.
        /// </summary>
        /// <param name="sender">Объект-источник события.</param>
        /// <param name="e">Данные события.</param>
        private void Ellipse_MouseLeave(object sender, MouseEventArgs e)
        {
            Ellipse ellipse = sender as Ellipse;

            // Transparent black with alpha 0, so the fade ends fully see-through.
            Color endColor = new Color() { A = 0, R = 0, G = 0, B = 0 };

            Color startColor = (ellipse.Fill as SolidColorBrush).Color;

            // This uses the same 100 ms duration as the enter fade, so the two animations mirror
            // each other.
            var animationMouseOver = new ColorAnimation(startColor, endColor, TimeSpan.FromMilliseconds(100));

            var storyboard = new Storyboard();
            Storyboard.SetTarget(animationMouseOver, ellipse);
            Storyboard.SetTargetProperty(animationMouseOver, new PropertyPath("Fill.Color"));

            storyboard.Children.Add(animationMouseOver);
            storyboard.Begin();
        }

        private void Path_MouseEnter(object sender, MouseEventArgs e)
        {
            // The Path's visual parent must be a Canvas whose first child is the Ellipse. Hovering
            // the icon drawn over the circle then fades the circle as if it were entered directly.
            Ellipse ellipse = (System.Windows.Media.VisualTreeHelper.GetParent(sender as Path) as Canvas).Children[0] as Ellipse;
            Ellipse_MouseEnter(ellipse, null);
        }
        private void Path_MouseLeave(object sender, MouseEventArgs e)
        {
            // Mirrors Path_MouseEnter with the leave fade.
            Ellipse ellipse = (System.Windows.Media.VisualTreeHelper.GetParent(sender as Path) as Canvas).Children[0] as Ellipse;
            Ellipse_MouseLeave(ellipse, null);
        }

        private void colorPickerBackColor_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<Color?> e)
        {
            // NewValue is cast from Color? to Color, so this handler expects a colour to be
            // selected.
            Color newColor = (Color)e.NewValue;
            Settings.Default.BackgroundColor = newColor;
            // The colour is saved before the window check, so it is stored even while the main
            // window is still being built.
            Settings.Default.Save();
            // Every window takes the new colour at once. The pickers are set while the main
            // window is still being built, before Instance exists.
            if (MainWindow.Instance != null)
            {
                MainWindow.Instance.ApplySavedBackground();
            }
        }

        private void colorPickerMainElementsColor_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<Color?> e)
        {
            // The dispatcher is captured so the refresh can be queued to run after this handler
            // returns.
            var dispatcher = this.Dispatcher;

            Color newColor = (Color)e.NewValue;
            Settings.Default.ColorMainElements = newColor;
            Settings.Default.Save();

            if (MainWindow.Instance != null)
            {
                // BeginInvoke queues the lambda on the UI thread rather than running it inline.
                // The empty object array passes no arguments to the Action.
                dispatcher.BeginInvoke(
                new System.Action(
                        () =>
                        {
                            // The chosen language is kept here so it can be restored after the
                            // temporary switch.
                            var lastLanguage = App.Language;

                            // The branch below overwrites this value. en-US switches to ru-RU and
                            // any other language switches to en-US, so the temporary culture
                            // always differs from the current one.
                            var tempLanguage = new CultureInfo("ru-RU");

                            if (App.Language.Equals(new CultureInfo("en-US")))
                                tempLanguage = new CultureInfo("ru-RU");
                            else
                                tempLanguage = new CultureInfo("en-US");

                            // Both cultures of the UI thread change, and then the calendar jumps
                            // to day 1 of the same month a year later. For example, month 3 of
                            // year N becomes month 3 of year N+1.
                            System.Threading.Thread.CurrentThread.CurrentCulture = tempLanguage;
                            System.Threading.Thread.CurrentThread.CurrentUICulture = tempLanguage;
                            MainWindow.Instance.Calendar.DisplayDate = new DateTime(DateTime.Now.Year + 1, DateTime.Now.Month, 1);

                            // App.Language is restored before the thread cultures are read back
                            // from it. The calendar then goes to day 1 of the current month,
                            // whatever month it showed before this handler.
                            App.Language = lastLanguage;
                            System.Threading.Thread.CurrentThread.CurrentCulture = App.Language;
                            System.Threading.Thread.CurrentThread.CurrentUICulture = App.Language;
                            MainWindow.Instance.Calendar.DisplayDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);

                            ((MainWindow.Instance.btnClose.Content as Canvas).Children[0] as Path).Fill = new SolidColorBrush(newColor);

                            // The close button's icon, the first child of the Canvas in
                            // btnClose.Content, has just taken the colour directly. The trigger
                            // then passes the same colour to its other subscribers.
                            AccountingCalendar.Triggers.RaiseColorMainElementsChanged(newColor);
                        }), new object[0]);
            }
        }

        private void colorPickerSelecting_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<Color?> e)
        {
            // This handler follows the same save-then-refresh sequence as the main-elements
            // handler, without recolouring the close button.
            var dispatcher = this.Dispatcher;

            Color newColor = (Color)e.NewValue;
            Settings.Default.ColorHighlight = newColor;
            Settings.Default.Save();

            if (MainWindow.Instance != null)
            {
                dispatcher.BeginInvoke(
                new System.Action(
                        () =>
                        {
                            var lastLanguage = App.Language;
                            var tempLanguage = new CultureInfo("ru-RU");

                            if (App.Language.Equals(new CultureInfo("en-US")))
                                tempLanguage = new CultureInfo("ru-RU");
                            else
                                tempLanguage = new CultureInfo("en-US");

                            System.Threading.Thread.CurrentThread.CurrentCulture = tempLanguage;
                            System.Threading.Thread.CurrentThread.CurrentUICulture = tempLanguage;
                            MainWindow.Instance.Calendar.DisplayDate = new DateTime(DateTime.Now.Year + 1, DateTime.Now.Month, 1);

                            App.Language = lastLanguage;
                            System.Threading.Thread.CurrentThread.CurrentCulture = App.Language;
                            System.Threading.Thread.CurrentThread.CurrentUICulture = App.Language;
                            MainWindow.Instance.Calendar.DisplayDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);

                            // Subscribers receive the highlight colour only after the calendar has
                            // been moved away and back.
                            AccountingCalendar.Triggers.RaiseColorHighlightChanged(newColor);
                        }), new object[0]);
            }
        }

        private void colorPickerHolidays_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<Color?> e)
        {
            // The holidays colour is only saved and the calendar cycled. Unlike the two handlers
            // above, no trigger is raised.
            var dispatcher = this.Dispatcher;

            Color newColor = (Color)e.NewValue;
            Settings.Default.ColorHolidays = newColor;
            Settings.Default.Save();

            if (MainWindow.Instance != null)
            {
                dispatcher.BeginInvoke(
                new System.Action(
                        () =>
                        {
                            var lastLanguage = App.Language;
                            var tempLanguage = new CultureInfo("ru-RU");

                            if (App.Language.Equals(new CultureInfo("en-US")))
                                tempLanguage = new CultureInfo("ru-RU");
                            else
                                tempLanguage = new CultureInfo("en-US");

                            System.Threading.Thread.CurrentThread.CurrentCulture = tempLanguage;
                            System.Threading.Thread.CurrentThread.CurrentUICulture = tempLanguage;
                            MainWindow.Instance.Calendar.DisplayDate = new DateTime(DateTime.Now.Year + 1, DateTime.Now.Month, 1);

                            App.Language = lastLanguage;
                            System.Threading.Thread.CurrentThread.CurrentCulture = App.Language;
                            System.Threading.Thread.CurrentThread.CurrentUICulture = App.Language;
                            MainWindow.Instance.Calendar.DisplayDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
                        }), new object[0]);
            }
        }

        private void colorPickerEvent_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<Color?> e)
        {
            // This handler works like the holidays one but for ColorEventCalendar: it saves the
            // colour, cycles the calendar and raises no trigger.
            var dispatcher = this.Dispatcher;

            Color newColor = (Color)e.NewValue;
            Settings.Default.ColorEventCalendar = newColor;
            Settings.Default.Save();

            if (MainWindow.Instance != null)
            {
                dispatcher.BeginInvoke(
                new System.Action(
                        () =>
                        {
                            var lastLanguage = App.Language;
                            var tempLanguage = new CultureInfo("ru-RU");

                            if (App.Language.Equals(new CultureInfo("en-US")))
                                tempLanguage = new CultureInfo("ru-RU");
                            else
                                tempLanguage = new CultureInfo("en-US");

                            System.Threading.Thread.CurrentThread.CurrentCulture = tempLanguage;
                            System.Threading.Thread.CurrentThread.CurrentUICulture = tempLanguage;
                            MainWindow.Instance.Calendar.DisplayDate = new DateTime(DateTime.Now.Year + 1, DateTime.Now.Month, 1);

                            App.Language = lastLanguage;
                            System.Threading.Thread.CurrentThread.CurrentCulture = App.Language;
                            System.Threading.Thread.CurrentThread.CurrentUICulture = App.Language;
                            MainWindow.Instance.Calendar.DisplayDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
                        }), new object[0]);
            }
        }

        private void btnResetColors_Click(object sender, RoutedEventArgs e)
        {
            // Each picker gets a fixed ARGB colour parsed from its hex string. As in the
            // constructor, setting SelectedColor runs the matching change handler, which saves and
            // applies the colour.
            Color backColor = (Color)ColorConverter.ConvertFromString("#FFFFFFFF");
            colorPickerBackColor.SelectedColor = backColor;
            Color selectingColor = (Color)ColorConverter.ConvertFromString("#FFFDF8D6");
            colorPickerSelecting.SelectedColor = selectingColor;
            Color holidaysColor = (Color)ColorConverter.ConvertFromString("#FFB20600");
            colorPickerHolidays.SelectedColor = holidaysColor;
            Color eventColor = (Color)ColorConverter.ConvertFromString("#FFF1A91B");
            colorPickerEvent.SelectedColor = eventColor;
            Color mainColor = (Color)ColorConverter.ConvertFromString("#FF000000");
            // Main elements is set last, so its queued refresh and trigger run after the queued
            // passes of the other three colour pickers.
            colorPickerMainElementsColor.SelectedColor = mainColor;
        }
    }
}
