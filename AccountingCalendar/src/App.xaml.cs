/*
 * Runs the desktop app's process-wide setup and shared state. The constructor loads tasks and
 * holidays from the database and prunes old log folders. It points the NLog file target at the
 * user's roaming folder, hooks global mouse events and applies the saved UI language. A one-second
 * timer checks the shared task list and shows a notification window for each task that has come
 * due. Changing the Language property swaps the merged localisation dictionary and raises
 * LanguageChanged, which saves the choice to settings. On exit, other processes with the same name
 * are killed and the mouse hook is stopped.
 */
using AccountingCalendar.Database;
using AccountingCalendar.Hook;
using AccountingCalendar.Models;
using AccountingCalendar.Windows;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Markup;
using System.Windows.Media;

namespace AccountingCalendar
{
    public partial class App : System.Windows.Application
    {
        public static NLog.Logger log;
        /// <summary>
        /// Filled once, when the type is first initialised. The reminder timer reads this list and
        /// marks entries, so whoever replaces it also changes what the timer sees.
        /// </summary>
        public static List<ModelTask> Tasks = DBConnect.GetTasksList();
        public static List<ModelHoliday> Holidays { get; set; }
        private MouseHook mouse;

        /// <summary>
        /// Supported UI cultures. The constructor clears it before refilling, so building the App
        /// again does not add duplicates.
        /// </summary>
        private static List<System.Globalization.CultureInfo> m_Languages = new List<System.Globalization.CultureInfo>();
        public static List<System.Globalization.CultureInfo> Languages
        {
            get { return m_Languages; }
        }

        public App() : base()
        {
            InitializeComponent();
            // System.Timers.Timer raises Elapsed on a thread-pool thread, not the UI thread, so
            // Timer_Elapsed must marshal any window work to the dispatcher.
            System.Timers.Timer timer = new System.Timers.Timer(1000);
            timer.Elapsed += Timer_Elapsed;
            timer.Enabled = true;
            try
            {
                DirectoryInfo info = new DirectoryInfo("log");
                if (info.Exists)
                {
                    foreach (var dir in info.GetDirectories())
                    {
                        // Folder names are parsed as dates. A folder four days old gives Days = 4
                        // and is removed, while one three days old is kept. A name that does not
                        // parse throws, which jumps to the catch and skips the logger setup below.
                        if ((DateTime.Now.Date - DateTime.Parse(dir.Name).Date).Days > 3) // старше 3 дней удаляем
                        {
                            // Files and subfolders are removed first because
                            // DirectoryInfo.Delete() without the recursive flag needs the folder
                            // to be empty.
                            foreach (FileInfo file in dir.GetFiles())
                            {
                                file.Delete();
                            }
                            foreach (DirectoryInfo subDirectory in dir.GetDirectories())
                            {
                                subDirectory.Delete(true);
                            }
                            dir.Delete();
                        }
                    }
                }
       
                var target = NLog.LogManager.Configuration.FindTargetByName("fullLog") as NLog.Targets.FileTarget;
                target.FileName = AppDataStorage.UserRoamingDataFolder + "full.log";

                log = NLog.LogManager.GetCurrentClassLogger();
                log.Trace("Version: {0}", Environment.Version.ToString());
                log.Trace("OS: {0}", Environment.OSVersion.ToString());
                log.Trace("Command: {0}", Environment.CommandLine.ToString());
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show("Ошибка работы с логом!\n" + e.Message);
            }
            // Loaded outside the try, so holidays are read even when log setup failed.
            Holidays = DBConnect.GetHolidays();
            Exit += App_Exit;
            mouse = new MouseHook();
            Triggers.ColorMainElementsChanged += Triggers_ColorMainElementsChanged;
            mouse.MouseDown += Mouse_MouseDown;
            mouse.MouseUp += Mouse_MouseUp;
            // Инициализация языков:
            LanguageChanged += App_LanguageChanged;
            // Добавить поддерживаемый язык:
            m_Languages.Clear();
            m_Languages.Add(new System.Globalization.CultureInfo("ru-RU"));
            m_Languages.Add(new System.Globalization.CultureInfo("en-US"));
            m_Languages.Add(new System.Globalization.CultureInfo("uk-UA"));
            // Установка языка UI:
            Language = AccountingCalendar.Properties.Settings.Default.DefaultLanguage;
        }

        /// <summary>
        /// Deletes every file in the tree by recursing into each subfolder. The folders themselves
        /// are left in place.
        /// </summary>
        private void EmptyFolder(DirectoryInfo directoryInfo)
        {
            foreach (FileInfo file in directoryInfo.GetFiles())
            {
                file.Delete();
            }

            foreach (DirectoryInfo subDirectory in directoryInfo.GetDirectories())
            {
                EmptyFolder(subDirectory);
            }
        }

        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // A task fires once its completion time is at or before the tick's signal time, and
            // only if it is neither done nor already reminded. Setting IsReminded stops the next
            // tick, one second later, from showing the same task again.
            foreach (var task in Tasks.Where(t => t.DateComplete.HasValue && (e.SignalTime >= t.DateComplete.Value) && !t.IsReminded && !t.IsCompleted))
            {
                task.IsReminded = true;
                // NotifyWindow is a WPF window, so it must be created on the dispatcher thread
                // rather than on the timer's thread.
                Current.Dispatcher.BeginInvoke((Action)(() => new NotifyWindow(task).Show()));
            }
        }

        private void App_Exit(object sender, ExitEventArgs e)
        {
            try
            {
                var ps = Process.GetProcessesByName("AccountingCalendar");

                foreach (var p in ps)
                {
                    // This process ends by itself once the handler has unhooked the mouse.
                    if (p.Id != Process.GetCurrentProcess().Id)
                        p.Kill();
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
            // Handlers are detached before Stop so that no hook event reaches this App while it
            // shuts down.
            mouse.MouseDown -= Mouse_MouseDown;
            mouse.MouseUp -= Mouse_MouseUp;
            mouse.Stop();
        }

        private void Mouse_MouseDown(object sender, MouseEventArgs e)
        {
        }

        private void Triggers_ColorMainElementsChanged(Color color)
        {
            if (AccountingCalendar.Windows.MainWindow.Instance != null)
            {
                // The windows are typed dynamically. A window without a btnClose member throws
                // RuntimeBinderException, and that window is skipped.
                foreach (dynamic window in AccountingCalendar.Windows.MainWindow.Instance.windowConnector.Windows)
                {
                    try
                    {
                        ((window.btnClose.Content as System.Windows.Controls.Canvas).Children[0] as System.Windows.Shapes.Path)
                            .Fill = new SolidColorBrush(color);
                    }
                    catch (Microsoft.CSharp.RuntimeBinder.RuntimeBinderException)
                    {
                        // Пропустить
                    }
                }

                // Notification windows are repainted as well, but with no binder guard, since they
                // are accessed through a static typed collection.
                foreach (var window in WindowConnector.WindowsNotify)
                {
                    ((window.btnClose.Content as System.Windows.Controls.Canvas).Children[0] as System.Windows.Shapes.Path).Fill = new SolidColorBrush(color);
                }
            }
        }

        private void Mouse_MouseUp(object sender, MouseEventArgs e)
        {
            try
            {
                foreach (dynamic window in AccountingCalendar.Windows.MainWindow.Instance.windowConnector.Windows)
                {
                    // Only visible secondary windows are adjusted. The main window is excluded.
                    if (!window.Equals(MainWindow) && window.IsVisible)
                    {
                        try
                        {
                            if (window.Stick == StickWindowEnum.Left)
                            {
                                // Snaps a left-stuck window to the main window's height when they
                                // differ by less than 25. For example, main 600 and window 580
                                // gives a difference of 20, so the height becomes 600 and
                                // isAutoSize is set.
                                if (Math.Abs(window.WindowMain.Height - window.Height) < 25)
                                {
                                    window.Height = window.WindowMain.Height;

                                    window.isAutoSize = true;
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        // Инициализация языка:
        public static event EventHandler LanguageChanged;
        public static System.Globalization.CultureInfo Language
        {
            get { return System.Threading.Thread.CurrentThread.CurrentUICulture; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                if (value == System.Threading.Thread.CurrentThread.CurrentUICulture)
                    return;

                System.Threading.Thread.CurrentThread.CurrentUICulture = value;
                ResourceDictionary dict = new ResourceDictionary();

                // Only Russian and Ukrainian have their own dictionaries. Every other culture,
                // en-US included, falls back to Resources/lang.xaml.
                if (value.Name == "ru-RU" || value.Name == "uk-UA")
                {
                    dict.Source = new Uri(string.Format("Resources/lang.{0}.xaml", value.Name), UriKind.Relative);
                }
                else
                {
                    dict.Source = new Uri("Resources/lang.xaml", UriKind.Relative);
                }

                // Finds the active language dictionary by its source prefix, so each language file
                // must keep the "Resources/lang." path.
                ResourceDictionary oldDict = (from d in Current.Resources.MergedDictionaries
                                              where d.Source != null && d.Source.OriginalString.StartsWith("Resources/lang.")
                                              select d).FirstOrDefault();
                if (oldDict != null)
                {
                    int ind = Current.Resources.MergedDictionaries.IndexOf(oldDict);
                    try
                    {
                        Current.Resources.MergedDictionaries.Remove(oldDict);
                        // The new dictionary goes back at the same index because, among merged
                        // dictionaries, later ones win key lookups. Appending it instead could
                        // change which keys override which.
                        Current.Resources.MergedDictionaries.Insert(ind, dict);
                    }
                    catch (Exception) { }
                }
                else
                {
                    Current.Resources.MergedDictionaries.Add(dict);
                }

                // Вызвать событие изменения языка:
                LanguageChanged(Current, new EventArgs());
            }
        }
        private void App_LanguageChanged(object sender, EventArgs e)
        {
            // Persists the culture that the setter has just applied, so the next launch starts
            // with it.
            AccountingCalendar.Properties.Settings.Default.DefaultLanguage = Language;
            AccountingCalendar.Properties.Settings.Default.Save();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            // Sets the default xml:lang for every FrameworkElement to the current UI culture, so
            // bindings format dates and numbers for that culture. It runs before base.OnStartup,
            // so windows created at startup already inherit it.
            FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement), new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(Language.IetfLanguageTag)));
            base.OnStartup(e);
        }
    }
}
