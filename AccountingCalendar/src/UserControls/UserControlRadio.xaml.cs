/*
 * Plays an internet radio stream through a Windows Media Player object and drives the panel around
 * it: play/pause, stop, a mute button, a volume slider, and a button that collapses or expands the
 * logo area. Each click reads the player's play state to choose the action and copies the matching
 * icon geometry from a named resource into the button's Path. The slider, the mute button and
 * prevVolume share the volume, so muting and unmuting round-trip through that field. Hover
 * handlers animate icon and background colors, and isCollapsed and isMouseOverBtnView decide which
 * colors the view button and its chevron take.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Input;
using WMPLib;

namespace AccountingCalendar.UserControls
{
    public partial class UserControlRadio
    {
        /// <summary>
        /// A single player created with the control; every handler reads playState or settings from
        /// this instance.
        /// </summary>
        private WindowsMediaPlayer WMP = new WindowsMediaPlayer();

        /// <summary>
        /// Volume to restore on unmute; the slider handler also overwrites it, so unmute returns
        /// the last slider position above zero.
        /// </summary>
        private int prevVolume;
        private string m3u;

        /// <summary>
        /// Set by ExpandItem and CollapseItem; picks between settings colors and resource colors
        /// for the view button and chevron.
        /// </summary>
        private bool isCollapsed;
        /// <summary>
        /// Kept by the view button's enter and leave handlers so that expanding or finishing a
        /// collapse can repaint the highlight under the pointer.
        /// </summary>
        private bool isMouseOverBtnView;

        public UserControlRadio()
        {
            InitializeComponent();

            m3u = @"http://yaskraveradio.fm:8000/kiev-69.02FM.m3u";
            // The player starts at the slider's initial position, truncated to int, and that level
            // is the first one restored on unmute.
            WMP.settings.volume = (int)sldVolume.Value;
            prevVolume = WMP.settings.volume;
            WMP.URL = m3u;
            // btnStop is passed as sender because the handler casts sender to Button; it acts only
            // if the player already reports playing, paused or transitioning.
            btnStop_Click(btnStop, null);

            // Collapse/Expand
            ExpandItem();

            AccountingCalendar.Triggers.ColorMainElementsChanged += Triggers_ColorMainElementsChanged;
        }

        void Triggers_ColorMainElementsChanged(System.Windows.Media.Color color)
        {
            // While expanded the chevron keeps the ColorControls brush from ExpandItem; only the
            // collapsed chevron follows the main color.
            if (isCollapsed)
            { (((btnView.Content as Grid).FindName("pathChevron") as Path).Fill) = new SolidColorBrush(color); }
        }
        //
        // Click
        private void btnVolume_Click(object sender, RoutedEventArgs e)
        {
            var canvas = (sender as Button).Content as Canvas;
            // Any volume above 0 counts as sound on, so clicks toggle between 0 and the saved
            // level, e.g. 40 → 0 → 40.
            if (WMP.settings.volume > 0) // => has sound
            {
                // set mute
                var path = canvas.Children[1] as Path;
                var soundMute = FindResource("RadioSoundMute") as Path;
                path.Data = soundMute.Data;

                // mute sound
                prevVolume = WMP.settings.volume;
                WMP.settings.volume = 0;

                // set prev slider value
                sldVolume.ValueChanged -= sldVolume_ValueChanged;
                sldVolume.Value = 0;
                sldVolume.ValueChanged += sldVolume_ValueChanged;
            }
            else
            {
                // set sound on
                var path = canvas.Children[1] as Path;
                var soundOn = FindResource("RadioSoundOn") as Path;
                path.Data = soundOn.Data;

                // unmute sound
                WMP.settings.volume = prevVolume;

                // set prev slider value
                sldVolume.ValueChanged -= sldVolume_ValueChanged;
                sldVolume.Value = prevVolume;
                sldVolume.ValueChanged += sldVolume_ValueChanged;
            }
        }

        private void btnPlayPause_Click(object sender, RoutedEventArgs e)
        {
            if (WMP.playState == WMPPlayState.wmppsPlaying)
            {
                // set icon play
                var path = ((sender as Button).Content as Canvas).Children[1] as Path;
                var playPause = this.FindResource("RadioPause") as Path;
                path.Data = playPause.Data;

                WMP.controls.pause();
            }
            else if (WMP.playState == WMPPlayState.wmppsPaused || WMP.playState == WMPPlayState.wmppsStopped || WMP.playState == WMPPlayState.wmppsReady)
            {
                // set icon pause
                var path = ((sender as Button).Content as Canvas).Children[1] as Path;
                var playPause = this.FindResource("RadioPlay") as Path;
                path.Data = playPause.Data;

                WMP.controls.play();
            }

            // Every click clears the stop button's fill, removing the marker that btnStop_Click
            // leaves while stopped.
            var ellipseStop = (btnStop.Content as Canvas).Children[0] as Ellipse;
            ellipseStop.Fill = new SolidColorBrush(Colors.Transparent);
        }

        private void sldVolume_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Any slider move above 0 becomes the level to restore on unmute; dragging to 0 keeps
            // the last one.
            if ((int)sldVolume.Value > 0)
                prevVolume = (int)sldVolume.Value;
            WMP.settings.volume = (int)sldVolume.Value;

            // The icon follows the level: 0 shows the mute shape, anything above shows sound on.
            if (WMP.settings.volume == 0)
            {
                // set mute
                var path = (btnVolume.Content as Canvas).Children[1] as Path;
                var soundIcon = FindResource("RadioSoundMute") as Path;
                path.Data = soundIcon.Data;
            }
            else
            {
                // set sound on
                var path = (btnVolume.Content as Canvas).Children[1] as Path;
                var soundIcon = FindResource("RadioSoundOn") as Path;
                path.Data = soundIcon.Data;
            }
        }

        private void btnStop_Click(object sender, RoutedEventArgs e)
        {
            // Stopped or ready players are left alone, so a second Stop click repaints nothing.
            if (WMP.playState == WMPPlayState.wmppsPlaying || WMP.playState == WMPPlayState.wmppsPaused || WMP.playState == WMPPlayState.wmppsTransitioning)
            {
                // Pausing left the RadioPause shape on the play/pause button, so it is reset to
                // RadioPlay before stopping.
                if (WMP.playState == WMPPlayState.wmppsPaused) // is paused => set icon play
                {
                    var path = (btnPlayPause.Content as Canvas).Children[1] as Path;
                    var play = this.FindResource("RadioPlay") as Path;
                    path.Data = play.Data;
                }

                var btn = sender as Button;
                var ellipse = (btn.Content as Canvas).Children[0] as Ellipse;
                // This fill stays as the stopped marker until btnPlayPause_Click clears it.
                var brushStop = (btn.FindResource("BrushBlackSemiTransparent") as SolidColorBrush);
                ellipse.Fill = brushStop;

                WMP.controls.stop();
            }
        }

        /// <summary>
        /// Press feedback: a light fill on mouse down, cleared again on release by the handler
        /// below.
        /// </summary>
        private void Btn_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var btn = sender as Button;
            var ellipse = (btn.Content as Canvas).Children[0] as Ellipse;
            var brushDown = btn.FindResource("BrushWhiteSemiTransparent") as SolidColorBrush;
            ellipse.Fill = brushDown;
        }

        private void Btn_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var btn = sender as Button;
            var ellipse = (btn.Content as Canvas).Children[0] as Ellipse;
            var brushUp = btn.FindResource("BrushTransparent") as SolidColorBrush;
            ellipse.Fill = brushUp;
        }

        //
        // Mouse
        private void Ellipse_MouseEnter(object sender, MouseEventArgs e)
        {
            // get ellipse
            var ellipse = sender as Ellipse;

            // get path/rect
            var parent = VisualTreeHelper.GetParent(ellipse);

            Shape child = null;

            // The icon is the parent's second visual child, a Path or a Rectangle; any other type
            // leaves child null.
            if (VisualTreeHelper.GetChild(parent, 1) is Path)
            {
                child = VisualTreeHelper.GetChild(parent, 1) as Path;
            }
            else if (VisualTreeHelper.GetChild(parent, 1) is Rectangle)
            {
                child = VisualTreeHelper.GetChild(parent, 1) as Rectangle;
            }

            // animate icon
            var clrFrom = (child.Fill as SolidColorBrush).Color;
            var clrTo = (System.Windows.Media.Color)ellipse.FindResource("ColorBlackSemiTransparent");

            // The fade starts from the icon's current color, so an enter during an unfinished
            // leave fade carries on from where it is.
            var animationFill = new ColorAnimation(clrFrom, clrTo, TimeSpan.FromMilliseconds(100));

            var storyboardFill = new Storyboard();
            Storyboard.SetTarget(animationFill, child);
            Storyboard.SetTargetProperty(animationFill, new PropertyPath("Fill.Color"));

            storyboardFill.Children.Add(animationFill);
            storyboardFill.Begin();
        }
        private void Ellipse_MouseLeave(object sender, MouseEventArgs e)
        {
            // get ellipse
            var ellipse = sender as Ellipse;

            // get path/rect
            var parent = VisualTreeHelper.GetParent(ellipse);

            Shape child = null;

            if (VisualTreeHelper.GetChild(parent, 1) is Path)
            {
                child = VisualTreeHelper.GetChild(parent, 1) as Path;
            }
            else if (VisualTreeHelper.GetChild(parent, 1) is Rectangle)
            {
                child = VisualTreeHelper.GetChild(parent, 1) as Rectangle;
            }

            HitTestResult childHit = null;
            // With no event args there is no hit test, and the fade back always runs.
            if (e != null)
            {
                childHit = VisualTreeHelper.HitTest(child, e.GetPosition(child));
            }

            // The icon sits over the ellipse, so moving onto it raises MouseLeave here; a hit on
            // the icon keeps the highlight instead of fading.
            if (childHit != null)
            {
                return;
            }

            // animate icon
            var clrFrom = (System.Windows.Media.Color)ellipse.FindResource("ColorBlackSemiTransparent");
            var clrTo = (System.Windows.Media.Color)this.FindResource("ColorControls");

            var animationFill = new ColorAnimation(clrFrom, clrTo, TimeSpan.FromMilliseconds(100));

            var storyboardFill = new Storyboard();
            Storyboard.SetTarget(animationFill, child);
            Storyboard.SetTargetProperty(animationFill, new PropertyPath("Fill.Color"));

            storyboardFill.Children.Add(animationFill);
            storyboardFill.Begin();
        }

        private void btnView_Click(object sender, RoutedEventArgs e)
        {
            // Height above 24 counts as expanded; 24 is the height CollapseItem animates to and
            // 100 the one ExpandItem animates to.
            if (grdLogoRadioWrapper.Height > 24)
            {
                CollapseItem();
            }
            else
            {
                ExpandItem();
            }
        }
        private void ExpandItem()
        {
            this.isCollapsed = false;
            // White background and ColorControls chevron are the expanded look; collapsing
            // replaces them only after its animation completes.
            this.grdWrapper.Background = new SolidColorBrush(Colors.White);

            (((btnView.Content as Grid).FindName("pathChevron") as Path).Fill) = new SolidColorBrush((Color)this.FindResource("ColorControls"));
            var clrHighlight = (Color)btnView.FindResource("ColorBlackSemiTransparent");

            if (this.isMouseOverBtnView)
            {
                btnView.Background = new SolidColorBrush(clrHighlight);
            }

            // ScaleY 1 here and -1 in CollapseItem flip the chevron between the two states.
            this.pathScale.ScaleY = 1;

            // activate grid
            var storyboard = new Storyboard();
            var animHeight = new DoubleAnimation(100, TimeSpan.FromMilliseconds(100));
            Storyboard.SetTarget(animHeight, grdLogoRadioWrapper);
            Storyboard.SetTargetProperty(animHeight, new PropertyPath("Height"));
            storyboard.Children.Add(animHeight);
            // Made visible before the height grows so the content shows during the animation.
            this.grdLogoRadioWrapper.Visibility = Visibility.Visible;

            storyboard.Begin();
        }
        private void CollapseItem()
        {
            this.isCollapsed = true;
            this.pathScale.ScaleY = -1;

            // activate grid
            var storyboard = new Storyboard();
            var animHeight = new DoubleAnimation(24, TimeSpan.FromMilliseconds(100));
            Storyboard.SetTarget(animHeight, grdLogoRadioWrapper);
            Storyboard.SetTargetProperty(animHeight, new PropertyPath("Height"));
            storyboard.Children.Add(animHeight);
            // Hidden at once; the height animation still runs, and the look changes only in
            // Completed.
            this.grdLogoRadioWrapper.Visibility = Visibility.Collapsed;

            // Each collapse builds a new storyboard, so this handler is attached once per
            // storyboard.
            storyboard.Completed += StoryboardCollapse_Completed;
            storyboard.Begin();
        }

        private void StoryboardCollapse_Completed(object sender, EventArgs e)
        {
            this.grdWrapper.Background = new SolidColorBrush(Colors.Transparent);

            (((btnView.Content as Grid).FindName("pathChevron") as Path).Fill) = new SolidColorBrush(AccountingCalendar.Properties.Settings.Default.ColorMainElements);
            var clrHighlight = AccountingCalendar.Properties.Settings.Default.ColorHighlight;

            if (this.isMouseOverBtnView)
            {
                btnView.Background = new SolidColorBrush(clrHighlight);
            }
        }

        private void Button_MouseEnter(object sender, MouseEventArgs e)
        {
            this.isMouseOverBtnView = true;

            var btn = sender as Button;

            var clrFrom = (btn.Background as SolidColorBrush).Color;
            System.Windows.Media.Color clrTo;

            // Collapsed uses the settings highlight, expanded the semi-black resource, the same
            // pairs that ExpandItem and StoryboardCollapse_Completed apply.
            if (this.isCollapsed)
            {
                clrTo = AccountingCalendar.Properties.Settings.Default.ColorHighlight;
            }
            else
            {
                clrTo = (Color)btn.FindResource("ColorBlackSemiTransparent");
            }

            // animate background color
            var animation = new ColorAnimation(clrFrom, clrTo, TimeSpan.FromMilliseconds(100));

            var storyboard = new Storyboard();
            Storyboard.SetTarget(animation, btn);
            Storyboard.SetTargetProperty(animation, new PropertyPath("Background.Color"));

            storyboard.Children.Add(animation);
            storyboard.Begin();
        }
        private void Button_MouseLeave(object sender, MouseEventArgs e)
        {
            this.isMouseOverBtnView = false;

            var btn = sender as Button;

            System.Windows.Media.Color clrFrom;
            // All channels zero, so the button fades to fully transparent.
            System.Windows.Media.Color clrTo = new Color() { A = 0, R = 0, G = 0, B = 0 };
            // The start color comes from the state, not the current background, so leaving during
            // an unfinished enter fade first jumps to the full highlight.
            if (this.isCollapsed)
            {
                clrFrom = AccountingCalendar.Properties.Settings.Default.ColorHighlight;
            }
            else
            {
                clrFrom = (Color)btn.FindResource("ColorBlackSemiTransparent");
            }

            // animate background color
            var animation = new ColorAnimation(clrFrom, clrTo, TimeSpan.FromMilliseconds(100));

            var storyboard = new Storyboard();
            Storyboard.SetTarget(animation, btn);
            Storyboard.SetTargetProperty(animation, new PropertyPath("Background.Color"));

            storyboard.Children.Add(animation);
            storyboard.Begin();
        }
    }
}
