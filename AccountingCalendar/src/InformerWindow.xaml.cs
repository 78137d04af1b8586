/*
 * Shows weather for the city found from the machine's external IP, plus dollar, euro and ruble
 * values, and docks itself to the left of the main window in a "magnet" chain. The chain state is
 * shared through WindowMain.mainAreaBounds: Left and Width cover the whole docked strip, and
 * WindowsOrder lists the docked windows from right to left, so its last entry is the current left
 * edge. Docking subtracts this window's width from Left, adds it to Width and appends the window.
 * Undocking reverses those steps and relinks each WindowSticked to the entry before it. A drag
 * release, showing or hiding the window, and a height snap each run these steps.
 */
using AccountingCalendar.Models;
using AccountingCalendar.UserControls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace AccountingCalendar
{

    /// <summary>
    /// Логика взаимодействия для InformerWindow.xaml
    /// </summary>
    public partial class InformerWindow : Window
    {

        #region =============Fields============
        /// <summary>
        /// Main window this window docks to. The parameterless constructor leaves it null; only
        /// Window_Loaded checks for that, and the drag, visibility and resize handlers dereference
        /// it directly.
        /// </summary>
        public Windows.MainWindow WindowMain;
        public StickWindowEnum Stick = StickWindowEnum.Left; /*Состояние разсположения окна в магните
                 * None - ни с какой стороны не находится в магните, не взаимодействует с остальными окнами
                 * Left - прилеплено к левому краю MainWindow*/
        public Window WindowSticked = null; //Ссылка на окно, расположенное в магните в связке с даннным окном (null - ни с кем не связано)
        /// <summary>
        /// Window position recorded on left-button down and compared on button up, to tell a plain
        /// click from a drag.
        /// </summary>
        private Point windowPosition;
        /// <summary>
        /// Set by Mouse_MouseUp after a height snap; Window_SizeChanged reads it once, clears it
        /// and reapplies the main window's height.
        /// </summary>
        public bool isAutoSize;
        #endregion

        #region =============Constructors=========
        public InformerWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chains to the parameterless constructor so InitializeComponent creates txtCity,
        /// itemsControl and the currency fields before ShowContent fills them.
        /// </summary>
        public InformerWindow(Windows.MainWindow Main) : this()
        {
            this.WindowMain = Main;
            ShowContent();
        }
        #endregion
        #region =============Events=============
        /// <summary>
        /// DragMove needs the left button held down, and WPF throws InvalidOperationException when
        /// it is called otherwise.
        /// </summary>
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
                DragMove();
        }

        /// <summary>
        /// Hides instead of closing, so the instance and its docking fields survive; the hide
        /// raises Window_IsVisibleChanged, which takes the window out of the chain.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            WindowMain.btnInformer.IsChecked = false;
            this.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// Starts from the path's current colour, not a fixed one, so entering halfway through the
        /// leave animation continues smoothly; the button content must be a Canvas whose first
        /// child is a Path with a SolidColorBrush fill.
        /// </summary>
        private void btnClose_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            var path = (this.btnClose.Content as System.Windows.Controls.Canvas).Children[0] as System.Windows.Shapes.Path;
            //Анимация меняет цвет на светло-серый
            var anim = new System.Windows.Media.Animation.ColorAnimation((path.Fill as System.Windows.Media.SolidColorBrush).Color, System.Windows.Media.Colors.White, System.TimeSpan.FromMilliseconds(500));
            var storyboard = new System.Windows.Media.Animation.Storyboard();
            System.Windows.Media.Animation.Storyboard.SetTarget(anim, path);
            System.Windows.Media.Animation.Storyboard.SetTargetProperty(anim, new System.Windows.PropertyPath("Fill.Color"));
            storyboard.Children.Add(anim);
            storyboard.Begin();
        }

        /// <summary>
        /// Mirror of btnClose_MouseEnter, fading back to the colour stored in settings over the
        /// same 500 ms.
        /// </summary>
        private void btnClose_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            var path = (this.btnClose.Content as System.Windows.Controls.Canvas).Children[0] as System.Windows.Shapes.Path;
            //Анимация меняет цвет на базовый синий
            var anim = new System.Windows.Media.Animation.ColorAnimation((path.Fill as System.Windows.Media.SolidColorBrush).Color, Properties.Settings.Default.ColorMainElements, System.TimeSpan.FromMilliseconds(500));
            var storyboard = new System.Windows.Media.Animation.Storyboard();
            System.Windows.Media.Animation.Storyboard.SetTarget(anim, path);
            System.Windows.Media.Animation.Storyboard.SetTargetProperty(anim, new System.Windows.PropertyPath("Fill.Color"));
            storyboard.Children.Add(anim);
            storyboard.Begin();
        }

        /// <summary>
        /// Only the left button darkens the close button; these handlers never restore the
        /// background afterwards.
        /// </summary>
        private void btnClose_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.ChangedButton == System.Windows.Input.MouseButton.Left)
            {
                //По нажатию кнопки фон закрытия становится более тёмным
                var brush = this.FindResource("CloseBrushMouseOver") as System.Windows.Media.SolidColorBrush;
                this.btnClose.Background = brush;
            }
        }

        /// <summary>
        /// Setting MinWidth and MaxWidth to the main window's width pins the width, so the docking
        /// arithmetic that adds and subtracts this.Width stays consistent.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (WindowMain != null)
            {
                this.MinWidth = WindowMain.Width;
                this.MaxWidth = WindowMain.Width;
                this.Width = WindowMain.Width;
                this.Height = WindowMain.Height;
                this.Left = WindowMain.mainAreaBounds.Left;
                this.Top = WindowMain.Top;
            }
        }

        /// <summary>
        /// Stored here and checked in Window_MouseLeftButtonUp.
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            windowPosition = new Point(Left, Top);
        }

        /// <summary>
        /// Docks when this window's right edge lands near the left edge of the last window in the
        /// chain and its top is near that window's top. For example, with the last window at Left
        /// 500, a width of 300 and StickWindowDistance 20, any Left from 181 to 219 docks at Left
        /// 200. The strip's Left then drops by 300 and its Width grows by 300.
        /// </summary>
        private void Window_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var point = new Point(Left, Top);
            //Если окно не двигалось, то у нас клик и все расчёты бессмысленны
            if (point.Equals(windowPosition))
                return;
            //Если это первое окно, которое прилипает с левой стороны, то оно выеает это место
            if (Math.Abs(WindowMain.mainAreaBounds.WindowsOrder.Last().Top - Top) < Properties.Settings.Default.StickWindowDistance &&
                Math.Abs(WindowMain.mainAreaBounds.WindowsOrder.Last().Left - this.Width - Left) < Properties.Settings.Default.StickWindowDistance)
            {
                // A window that is already linked does nothing when dropped on the docking spot,
                // and the else branch below is skipped as well.
                if (WindowSticked == null)
                {
                    Top = WindowMain.Top;
                    Left = WindowMain.mainAreaBounds.WindowsOrder.Last().Left - this.Width;
                    WindowSticked = WindowMain.mainAreaBounds.WindowsOrder.Last();
                    Stick = StickWindowEnum.Left;
                    WindowMain.mainAreaBounds.Left -= this.Width;
                    WindowMain.mainAreaBounds.Width += this.Width;
                    WindowMain.mainAreaBounds.WindowsOrder.Add(this);
                    return;
                }
            }
            else
            {
                //Если окно отлипло от последнего, то подтягиваемcя к последнему
                if (WindowMain.mainAreaBounds.WindowsOrder.Last().Equals(this) && Math.Abs(WindowMain.mainAreaBounds.WindowsOrder[WindowMain.mainAreaBounds.WindowsOrder.Count - 2].Top - Top) < Properties.Settings.Default.StickWindowDistance &&
                    Math.Abs(WindowMain.mainAreaBounds.WindowsOrder[WindowMain.mainAreaBounds.WindowsOrder.Count - 2].Left - this.Width - Left) < Properties.Settings.Default.StickWindowDistance)
                {
                    // This window is still last in the chain and was dropped near the entry before
                    // it, so it snaps back without any change to the chain. Count - 2 needs at
                    // least two entries in the list.
                    Top = WindowMain.Top;
                    Left = WindowMain.mainAreaBounds.WindowsOrder[WindowMain.mainAreaBounds.WindowsOrder.Count - 2].Left - WindowMain.mainAreaBounds.WindowsOrder[WindowMain.mainAreaBounds.WindowsOrder.Count - 2].Width;
                    return;
                }
                //Окно если не с чем связываться, и не с кем взаимодействовать, то считаем, что оно отлипло
                else if (Stick == StickWindowEnum.Left)
                {
                    // Dropped away from the chain while docked: the docking arithmetic is reversed
                    // and the window leaves WindowsOrder.
                    WindowMain.mainAreaBounds.Left += Width;
                    WindowMain.mainAreaBounds.Width -= Width;
                    WindowMain.mainAreaBounds.WindowsOrder.Remove(this);
                    WindowSticked = null;

                    // Relinks from the end of the list: each remaining entry points to the entry
                    // before it, and the first entry points to WindowMain.
                    for (int i = WindowMain.mainAreaBounds.WindowsOrder.Count - 1; i >= 0; i--)
                    {
                        dynamic window = WindowMain.mainAreaBounds.WindowsOrder[i];
                        if (!window.Equals(this))
                        {
                            if (i - 1 >= 0)
                                window.WindowSticked = WindowMain.mainAreaBounds.WindowsOrder[i - 1];
                            else
                            {
                                // The first entry may lack a WindowSticked member that accepts the
                                // main window; the dynamic binder then throws, and the link is
                                // left unchanged.
                                try
                                {
                                    window.WindowSticked = WindowMain;
                                }
                                catch (Microsoft.CSharp.RuntimeBinder.RuntimeBinderException)
                                {
                                }
                            }
                        }
                    }
                }

                //Здесь обрабатываются все окна, которые связаны с InformerWindow в связке левого магнита
                Stick = StickWindowEnum.None;
                // Each connector window still in the left magnet goes back to the main window's
                // top, and each window with a partner moves flush against that partner's left
                // edge, closing any gap this window left.
                foreach (dynamic window in WindowMain.windowConnector.Windows)
                {
                    if (window.Stick == StickWindowEnum.Left)
                    {
                        //Окно связанное с левым окном ставим на верх
                        window.Top = WindowMain.Top;
                        //Если у это окна есть связанные при левом магните, то подтягиваем
                        if (!window.Equals(WindowMain) && window.WindowSticked != null)
                            window.Left = window.WindowSticked.Left - window.Width;
                    }
                }
            }
        }

        /// <summary>
        /// Clearing isAutoSize before setting Height matters, because that assignment raises
        /// SizeChanged again. The background must be a VisualBrush over a Canvas whose first child
        /// is a Rectangle.
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (isAutoSize)
            {
                isAutoSize = false;
                this.Height = WindowMain.Height;
            }
            /*Чисто для фикса бага с VisualBrush и Canvas - фон растягивается по неопределённым причинам, 
             * а потом не меняется при растягивании*/
            ((((this.Background as System.Windows.Media.VisualBrush).Visual as System.Windows.Controls.Canvas)
                        .Children[0] as System.Windows.Shapes.Rectangle)).Height = this.Height;
        }

        /// <summary>
        /// Uses the WinForms MouseEventArgs signature. When the window is docked and its height
        /// ends within StickWindowDistance of the main window's height, it snaps to that height.
        /// Any exception, such as a null WindowMain, is swallowed.
        /// </summary>
        private void Mouse_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            try
            {
                /*При повере в левом магните окно прилипает к нижней границе окна*/
                if (Stick == StickWindowEnum.Left && Math.Abs(WindowMain.Height - Height) < Properties.Settings.Default.StickWindowDistance)
                {
                    Height = WindowMain.Height;
                    isAutoSize = true;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Stick starts as Left, so the first show docks automatically. A hide resets Stick to
        /// None, so later shows do not re-dock; only a drag docks the window again.
        /// </summary>
        private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            /* true - отображается окно
             * false - скрывается окно*/
            if (this.IsVisible)
            {
                //Отображение содержимого при открытии окна
                ShowContent();
                if (Stick == StickWindowEnum.Left)
                {
                    WindowMain.mainAreaBounds.Left -= this.Width;
                    WindowMain.mainAreaBounds.Top = this.Top;
                    WindowMain.mainAreaBounds.Width += this.Width;
                    WindowSticked = WindowMain.mainAreaBounds.WindowsOrder.Last();
                    WindowMain.mainAreaBounds.WindowsOrder.Add(this);
                    // Read after mainAreaBounds.Left has dropped by this width, so the window sits
                    // at the new left edge of the strip. For example, a strip at 500 with a width
                    // of 300 gives Left 200.
                    this.Left = WindowMain.mainAreaBounds.Left;
                    this.Top = WindowMain.Top;
                }
            }
            else
            {
                //Закртытие окна иконкой в ToolBar
                var index = WindowMain.mainAreaBounds.WindowsOrder.IndexOf(this);
                // The index is taken before Remove, so the code can still tell whether this window
                // sat inside the chain or at its end.
                if (Stick == StickWindowEnum.Left)
                {
                    WindowMain.mainAreaBounds.Left += this.Width;
                    WindowMain.mainAreaBounds.Top = WindowMain.mainAreaBounds.WindowsOrder.Last().Top;
                    WindowMain.mainAreaBounds.Width -= this.Width;
                    WindowMain.mainAreaBounds.WindowsOrder.Remove(this);
                    WindowSticked = null;
                    // True only if entries followed this window. For example, in [A, this, B] the
                    // index is 1 and Count becomes 2 after removal, so B is relinked to A.
                    if (index <= WindowMain.mainAreaBounds.WindowsOrder.Count - 1)
                    {
                        for (int i = WindowMain.mainAreaBounds.WindowsOrder.Count - 1; i >= 0; i--)
                        {
                            dynamic window = WindowMain.mainAreaBounds.WindowsOrder[i];
                            if (!window.Equals(this))
                            {
                                if (i - 1 >= 0)
                                    window.WindowSticked = WindowMain.mainAreaBounds.WindowsOrder[i - 1];
                                else
                                {
                                    try
                                    {
                                        window.WindowSticked = WindowMain;
                                    }
                                    catch (Microsoft.CSharp.RuntimeBinder.RuntimeBinderException)
                                    {
                                    }
                                }
                            }
                        }
                    }

                }
                /*Проверяем, не было ли окон, расположенных выше и ниже этого окна
                 * и если они есть, то перерасполагаем*/
                if (index <= WindowMain.mainAreaBounds.WindowsOrder.Count - 1)
                {

                    // Windows left of this one shift right by this.Width to fill the gap. Stick
                    // still holds its old value here, because it is cleared only below, so the
                    // shift happens only when this window was docked.
                    foreach (dynamic window in WindowMain.mainAreaBounds.WindowsOrder)
                    {

                        try
                        {
                            if (window.Stick == StickWindowEnum.Left)
                            {

                                window.Top = WindowMain.Top;

                                if (!window.Equals(WindowMain) && window.WindowSticked != null)
                                {
                                    if (window.Left < Left && Stick == StickWindowEnum.Left)
                                    {
                                        window.Left += this.Width;
                                    }
                                }
                            }
                        }
                        catch (Microsoft.CSharp.RuntimeBinder.RuntimeBinderException)
                        {
                        }
                    }
                }
                // Cleared last because the loop above needs the old value.
                Stick = StickWindowEnum.None;
            }

        }

        /// <summary>
        /// Registers this instance as the main window's InformerWindow if none is set. It then
        /// resolves the external IP to a city, fetches that city's weather and adds one
        /// UserControlWeatherItem per entry, clearing the list first so repeated calls do not
        /// duplicate items. It runs in the constructor and on every show. Any failure is logged
        /// with message and stack trace, which can leave the earlier fields already filled.
        /// </summary>
        public void ShowContent()
        {
            try
            {
                if (Windows.MainWindow.Instance.InformerWindow == null)
                    Windows.MainWindow.Instance.InformerWindow = this;

                var cityName = Informer.GetGeoLocation(Informer.GetExternalIp());
                txtCity.Text = cityName;
                var weather = Informer.GetWeather(cityName);

                itemsControl.Items.Clear();
                foreach (var weatherItem in weather)
                {
                    var weatherControl = new UserControlWeatherItem(weatherItem);
                    itemsControl.Items.Add(weatherControl);
                }

                txtDollar.Text = Informer.Dollar.ToString();
                txtEuro.Text = Informer.Euro.ToString();
                txtRuble.Text = Informer.Ruble.ToString();
            }
            catch (Exception ex)
            {
                App.log.Log(NLog.LogLevel.Error, ex.Message + '\n' + ex.StackTrace);
            }
        }

        /// <summary>
        /// F1 opens the application help from this window as well.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if(e.Key == Key.F1)
            {
                Functions.ShowHelp();
            }
        }
        #endregion
    }
}
