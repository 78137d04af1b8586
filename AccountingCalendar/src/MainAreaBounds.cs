/*
 * Holds a position and size together with an ordered list of windows, which starts out holding
 * only the window given to the constructor.
 */
using System.Collections.Generic;
using System.Windows;

namespace AccountingCalendar
{
    public class MainAreaBounds
    {
        public MainAreaBounds(double top, double left, double height, double width, Window windowLeft)
        {
            Top = top;
            Left = left;
            Height = height;
            Width = width;

            WindowsOrder = new List<Window>();
            WindowsOrder.Add(windowLeft);
        }

        /// <summary>
        /// Public, mutable list kept in insertion order; the constructor's window is always at
        /// index 0 until callers change the list.
        /// </summary>
        public List<Window> WindowsOrder;

        public double Top { get; set; }

        public double Left { get; set; }

        public double Height { get; set; }

        public double Width { get; set; }
    }
}
