/*
 * Static events let any part of the application announce a new main colour, a new highlight colour
 * or a new language. Each Raise method calls the subscribers only when at least one is attached,
 * since invoking a null event would throw.
 */
using System.Globalization;
using System.Windows.Media;

namespace AccountingCalendar
{
    public static class Triggers
    {
        /// <summary>
        /// Shared by both colour events, so a single handler signature serves main and highlight
        /// changes.
        /// </summary>
        public delegate void ColorChanged(Color color);
        public static event ColorChanged ColorMainElementsChanged;
        public static void RaiseColorMainElementsChanged(Color color)
        {
            if (ColorMainElementsChanged != null)
            {
                ColorMainElementsChanged(color);
            }
        }


        public static event ColorChanged ColorHighlightChanged;
        public static void RaiseColorHighlightChanged(Color color)
        {
            if (ColorHighlightChanged != null)
            {
                ColorHighlightChanged(color);
            }
        }

        public delegate void CultureInfoChanged(CultureInfo culture);
        /// <summary>
        /// Subscribers get the new CultureInfo.
        /// </summary>
        public static event CultureInfoChanged AppLanguageChanged;
        public static void RaiseAppLanguageChanged(CultureInfo culture)
        {
            if (AppLanguageChanged != null)
            {
                AppLanguageChanged(culture);
            }
        }
    }
}
