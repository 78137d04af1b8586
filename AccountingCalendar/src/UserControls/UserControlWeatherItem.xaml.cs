/*
 * A weather card for one day that fills its texts from a ModelWeather, shows its details expanded
 * when that day is today, and refills everything when the application language changes. Expanding
 * a card collapses the other cards in the informer window's list and highlights this one. The
 * arrow path is flipped to show the card's state. Hovering over the buttons fades their background
 * to the highlight color from the settings.
 */
using AccountingCalendar.Models;
using AccountingCalendar.Properties;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace AccountingCalendar.UserControls
{
    /// <summary>
    /// Логика взаимодействия для UserControlWeatherItem.xaml
    /// </summary>
    public partial class UserControlWeatherItem : UserControl
    {
        /// <summary>
        /// Kept so that a language change can rebuild the texts from the same data.
        /// </summary>
        public ModelWeather ModelWeather { get; set; }
        public UserControlWeatherItem()
        {
            InitializeComponent();
           

        }

        /// <summary>
        /// Subscribes to the static language event while the item is in a window, so an item taken
        /// off the list is let go.
        /// </summary>
        public UserControlWeatherItem(ModelWeather modelWeather)
            : this()
        {
            ModelWeather = modelWeather;
            UpdateContent(modelWeather);

            AccountingCalendar.Triggers.AppLanguageChanged += Triggers_AppLanguageChanged;
            Unloaded += (s, e) => AccountingCalendar.Triggers.AppLanguageChanged -= Triggers_AppLanguageChanged;
            // Removing before adding keeps a single subscription. The constructor has already
            // subscribed when the first Loaded arrives, and removing a handler that is not
            // attached does nothing.
            Loaded += (s, e) => { AccountingCalendar.Triggers.AppLanguageChanged -= Triggers_AppLanguageChanged; AccountingCalendar.Triggers.AppLanguageChanged += Triggers_AppLanguageChanged; };
        }

        /// <summary>
        /// The culture passed in is ignored, because UpdateContent reads App.Language instead.
        /// UpdateContent collapses first and re-expands only today's card, so a language change
        /// also closes any other card that was open.
        /// </summary>
        void Triggers_AppLanguageChanged(System.Globalization.CultureInfo culture)
        {
            UpdateContent(ModelWeather);
        }

        /// <summary>
        /// Collapses first, then expands only when the weather's calendar day equals today's. Both
        /// values are compared with the time of day cut off.
        /// </summary>
        private void UpdateContent(ModelWeather modelWeather)
        {
            CollapseItem();

            DateTime now = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
            DateTime weatherDay = new DateTime(modelWeather.time.Year, modelWeather.time.Month, modelWeather.time.Day);
            if (weatherDay.Equals(now))
            {
                ExpandItem();
            }

            ModelWeather = modelWeather;
            // The same model also becomes the DataContext of the card.
            this.DataContext = ModelWeather;


            List<string> monthsGenitive = new List<string>();
            // Names come from the App.Language culture. Genitive month names are the forms used
            // after a day number, and month 1 maps to index 0.
            System.Globalization.DateTimeFormatInfo dateTimeFormat = new System.Globalization.CultureInfo(App.Language.ToString()).DateTimeFormat;
            foreach (string month in dateTimeFormat.MonthGenitiveNames)
            {
                monthsGenitive.Add(month);
            }

           DayOfWeek dayOfWeek = ModelWeather.time.DayOfWeek;
           // DayOfWeek counts from Sunday as 0, which matches the order of AbbreviatedDayNames.
           string dayOfWeekName = dateTimeFormat.AbbreviatedDayNames[(int) dayOfWeek];



           txtHeader.Text = dayOfWeekName + " " + ModelWeather.time.Day + " " +monthsGenitive[ModelWeather.time.Month - 1];
            


           // Math.Round with no mode rounds halves to even, so 2.5 °C shows as 2 and 3.5 °C as 4.
           // FindResource returns the label as an object, which is joined here by its string form;
           // a missing key throws.
           txt_temperature_day.Text = this.FindResource("TempDay") + " " + Math.Round(modelWeather.temperature_day, 0) + "°C";
           txt_temperature_night.Text = this.FindResource("TempNight") + " " + Math.Round(modelWeather.temperature_night, 0) + "°C";

           txt_windSpeed.Text = this.FindResource("WindSpeed") + " " +Math.Round(modelWeather.windSpeed,0) + " "+ this.FindResource("WindUnits");

           // A humidity of exactly 0 is taken as no reading, and the line is hidden.
           if (modelWeather.humidity == 0)
           {
               txt_humidity.Visibility = System.Windows.Visibility.Collapsed;
               txt_humidity.Text = string.Empty;
           }
           else
           {
               txt_humidity.Visibility = System.Windows.Visibility.Visible;
               txt_humidity.Text = this.FindResource("Humidity") + " " + modelWeather.humidity + "%";
           }

        }

        private void btnView_Click(object sender, RoutedEventArgs e)
        {
            // A height of 0 means collapsed, and NaN means auto height, which is expanded. Any
            // other value is treated as expanded, so the click collapses the card.
            if(!double.IsNaN(grdView.Height) && grdView.Height == 0)
                {
                    ExpandItem();
                }
                else
                {
                    CollapseItem();
                }
        }

        public void ExpandItem()
        {
            // Every entry in the informer list is cast to this type, so the list is expected to
            // hold only weather cards. Any other entry fails with a null reference.
            foreach (var weatherItem in Windows.MainWindow.Instance.InformerWindow.itemsControl.Items)
            {
                if(!weatherItem.Equals(this))
                    (weatherItem as UserControlWeatherItem).CollapseItem();
            }
            HighlightItem();
            // ScaleY of -1 flips the arrow path vertically while the card is expanded, and
            // CollapseItem sets it back to 1.
            pathScale.ScaleY = -1;
            grdView.Height = System.Double.NaN;
        }

        public void CollapseItem()
        {
            UnhighlightItem();
            grdView.Height = 0;
            pathScale.ScaleY = 1;
        }

        private void UnhighlightItem()
        {
            // Setting all four channels to 0 gives fully transparent black, so whatever lies
            // behind the card shows through.
            Color color = new Color();
            color.A = color.B = color.G = color.R = 0;

            this.Background = new SolidColorBrush(color);
        }

        private void HighlightItem()
        {
            Color color = Settings.Default.ColorHighlight;
            // An alpha of 128 out of 255 draws the settings color at about half opacity.
            color.A = 128;

            this.Background = new SolidColorBrush(color);
        }

        /// <summary>
        /// Fades the button's background from transparent to the settings highlight color, at that
        /// color's own alpha, over 100 ms. The button's Background must be a SolidColorBrush for
        /// the property path to resolve.
        /// </summary>
        private void Button_MouseEnter(object sender, MouseEventArgs e)
        {
            Button btn = sender as Button;

            Color colorInitial = new Color();
            colorInitial.A = colorInitial.B = colorInitial.G = colorInitial.R = 0;

            Color colorFinal = Settings.Default.ColorHighlight;

            ColorAnimation colorAnimation = new ColorAnimation(colorInitial, colorFinal, TimeSpan.FromMilliseconds(100));
            Storyboard ColorStoryboard = new Storyboard();
            Storyboard.SetTarget(colorAnimation, btn);
            Storyboard.SetTargetProperty(colorAnimation, new PropertyPath("(Button.Background).(SolidColorBrush.Color)"));
            ColorStoryboard.Children.Add(colorAnimation);
            ColorStoryboard.Begin();
        }

        /// <summary>
        /// Reverse fade back to transparent over the same 100 ms.
        /// </summary>
        private void Button_MouseLeave(object sender, MouseEventArgs e)
        {
            Button btn = sender as Button;

            Color colorInitial = new Color();
            colorInitial.A = colorInitial.B = colorInitial.G = colorInitial.R = 0;

            Color colorFinal = Settings.Default.ColorHighlight;

            ColorAnimation colorAnimation = new ColorAnimation(colorFinal, colorInitial,TimeSpan.FromMilliseconds(100));
            Storyboard ColorStoryboard = new Storyboard();
            Storyboard.SetTarget(colorAnimation, btn);
            Storyboard.SetTargetProperty(colorAnimation, new PropertyPath("(Button.Background).(SolidColorBrush.Color)"));
            ColorStoryboard.Children.Add(colorAnimation);
            ColorStoryboard.Begin();
        }

    }
}
