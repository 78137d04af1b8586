/*
 * Keeps a main window and its side windows moving as one group and snaps that group to the edges
 * of the screen's working area. When the main window moves, each window marked as stuck left is
 * brought to the front, matched to the main window's top and placed against its neighbour. When
 * the left mouse button is released over the main window, the group snaps to a side edge, the top
 * or the bottom if it is within 25 units. It then recomputes where the covered area begins. Static
 * members hold a shared notification window list and a top position.
 */
using AccountingCalendar.Windows;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System;

namespace AccountingCalendar {
    public class WindowConnector {
        public List<Window> Windows { get; set; }
        public MainWindow MainWindow { get; set; }
        public static ObservableCollection<NotifyWindow> WindowsNotify;
        /// <summary>
        /// Shared by every instance; the static constructor starts it at the work area's bottom
        /// edge.
        /// </summary>
        private static double notifyTop;
        public static double NotifyTop { 
            get { return notifyTop;}
            set { notifyTop = value; }
        }
        static WindowConnector() {
            WindowsNotify = new ObservableCollection<NotifyWindow>();
            NotifyTop = SystemParameters.WorkArea.Bottom;
        }
        public WindowConnector(MainWindow MainWindow) {
            Windows = new List<Window>();
            this.MainWindow = MainWindow;
            MainWindow.LocationChanged += MainWindow_LocationChanged;
            MainWindow.MouseLeftButtonUp += MainWindow_MouseLeftButtonUp;
        }

        private void MainWindow_LocationChanged(object sender, System.EventArgs e) {
           
            // Items are dynamic, so Stick and WindowSticked are bound at run time, and an item
            // without them throws when it is reached.
            foreach ( dynamic item in Windows) {
                if (item.Stick == StickWindowEnum.Left) {
                    item.Activate();
                    item.Top = MainWindow.Top;
                    if (!item.Equals(MainWindow) && item.WindowSticked != null) {
                        // Puts the window's right edge on its neighbour's left edge, e.g.
                        // neighbour Left 500 and Width 200 give Left 300.
                        item.Left = item.WindowSticked.Left - item.Width;
                    }
                }


            }
        }
        private void MainWindow_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            
            // Uses the working area of the monitor that holds the main window, so snapping follows
            // that screen's edges.
            System.Drawing.Rectangle workingArea = System.Windows.Forms.Screen.FromHandle(
                   new System.Windows.Interop.WindowInteropHelper(MainWindow).Handle).WorkingArea;


            if (  
                    (Math.Abs( MainWindow.mainAreaBounds.WindowsOrder.Last().Left - workingArea.Left) < 25)
                ) {

                // The visible widths added from the left edge give the group's right end, e.g. 0 +
                // 300 + 200 = 500, so a main window 200 wide gets Left 300.
                double right = workingArea.Left;
                var windows = MainWindow.mainAreaBounds.WindowsOrder.ToList();
                for (int i = 0; i < windows.Count; i++) {
                    if (windows[i].IsVisible) {
                        right += windows[i].Width;
                    }
                }


                MainWindow.Left = right - MainWindow.Width;
                MainWindow.mainAreaBounds.Left = workingArea.Left;
            } else if (
                  Math.Abs((MainWindow.Left + MainWindow.Width) - workingArea.Right) < 25
                ) {
                // This is the right-edge case: the visible widths are subtracted from the right
                // edge to find where the group starts, and the main window sits flush right.
                double left = workingArea.Right;
                var windows = MainWindow.mainAreaBounds.WindowsOrder.ToList();
                for (int i = 0; i < windows.Count; i++) {
                    if (windows[i].IsVisible) {
                        left -= windows[i].Width;
                    }
                }



                MainWindow.Left = workingArea.Right - MainWindow.Width;
                MainWindow.mainAreaBounds.Left = left;
            }
            // Vertical snapping runs after horizontal; the area's Left is worked out below in
            // every case.
            if (Math.Abs(MainWindow.Top - workingArea.Top) < 25) {
                MainWindow.Top =  workingArea.Top;
                MainWindow.mainAreaBounds.Top = MainWindow.Top;
            } else if (Math.Abs(MainWindow.Top + MainWindow.Height - workingArea.Bottom) < 25) {
                MainWindow.Top = workingArea.Bottom - MainWindow.Height;
                MainWindow.mainAreaBounds.Top = MainWindow.Top;
            }

            double sideWidth = 0;

            var windowsOrder = MainWindow.mainAreaBounds.WindowsOrder.ToList();
            for (int i = 0; i < windowsOrder.Count; i++) {
                if (windowsOrder[i].IsVisible && !windowsOrder[i].Equals(MainWindow)) {
                    sideWidth += windowsOrder[i].Width;
                }
            }

            // The covered area starts left of the main window by the summed width of the visible
            // side windows other than the main window, e.g. Left 800 with visible widths 200 and
            // 150 gives 450; after a side-edge snap this is the Left set above.
            MainWindow.mainAreaBounds.Left = MainWindow.Left - sideWidth;
        }
    }
}
