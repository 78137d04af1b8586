/*
 * A WPF row control shows one task: its name, comment, type label, completion date and completion
 * status, and it refreshes the localized labels when the app language changes. The view button
 * toggles the row's detail grid, and expanding a row collapses every other row in the main
 * window's task list. Delete first swaps the row to a confirmation grid. Confirming closes any
 * notify window tied to the same task id and deletes the task from the database. The row then
 * slides right and fades out, and it is removed from the list once the slide ends.
 */
using AccountingCalendar.Database;
using AccountingCalendar.Models;
using AccountingCalendar.Windows;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace AccountingCalendar.UserControls
{
    /// <summary>
    /// Interaction logic for UserControlTaskItem.xaml
    /// </summary>
    public partial class UserControlTaskItem : UserControl
    {
        /// <summary>
        /// Set by UpdateItem and read later by the language handler, the edit button and the delete
        /// confirmation.
        /// </summary>
        public ModelTask ModelTask { get; set; }

        public UserControlTaskItem()
        {
            InitializeComponent();

            // The row starts collapsed: the item grid is shown, the confirmation grid is hidden,
            // and the details and the edit and delete buttons are hidden.
            HideGridConfirm();

            grdView.Visibility = Visibility.Collapsed;
            btnDelete.Visibility = Visibility.Collapsed;
            btnEdit.Visibility = Visibility.Collapsed;

            // ModelTask must be set before this event fires, because the handler reads
            // ModelTask.Type without a null check. The event holds the row only while it is in a
            // window, so a deleted row is let go.
            AccountingCalendar.Triggers.AppLanguageChanged += Triggers_AppLanguageChanged;
            Unloaded += (s, e) => AccountingCalendar.Triggers.AppLanguageChanged -= Triggers_AppLanguageChanged;
            // Removing before adding keeps a row that is loaded more than once from being
            // subscribed twice, because removing a handler that is not attached does nothing.
            Loaded += (s, e) => { AccountingCalendar.Triggers.AppLanguageChanged -= Triggers_AppLanguageChanged; AccountingCalendar.Triggers.AppLanguageChanged += Triggers_AppLanguageChanged; };
        }

        /// <summary>
        /// The culture argument is not used; the same resource keys are looked up again so the
        /// labels follow whichever resources are current. A Type other than the three cases leaves
        /// the type label as it was.
        /// </summary>
        private void Triggers_AppLanguageChanged(System.Globalization.CultureInfo culture)
        {
            switch (ModelTask.Type)
            {
                case TaskEnum.Home:
                    txtTaskType.Text = FindResource("TaskTypeHome").ToString();
                    break;
                case TaskEnum.Job:
                    txtTaskType.Text = FindResource("TaskTypeJob").ToString();
                    break;
                case TaskEnum.Other:
                    txtTaskType.Text = FindResource("TaskTypeOther").ToString();
                    break;
            }

            if (ModelTask.IsCompleted)
                txtIsCompleted.Text = FindResource("TaskCompleted").ToString();
            else
                txtIsCompleted.Text = FindResource("TaskNotCompleted").ToString();
        }

        public UserControlTaskItem(ModelTask modelTask)
            : this()
        {
            // UpdateItem stores the model first, so the language handler can read it as soon as
            // the row exists.
            UpdateItem(modelTask);
        }

        public void UpdateItem(ModelTask modelTask)
        {
            ModelTask = modelTask;
            txtContent.Text = modelTask.Name;
            txtComment.Text = modelTask.Comment;
            switch (modelTask.Type)
            {
                case TaskEnum.Home:
                    txtTaskType.Text = FindResource("TaskTypeHome").ToString();
                    break;
                case TaskEnum.Job:
                    txtTaskType.Text = FindResource("TaskTypeJob").ToString();
                    break;
                case TaskEnum.Other:
                    txtTaskType.Text = FindResource("TaskTypeOther").ToString();
                    break;
            }
            // The date is written with a four-digit year, month and day, then a 24-hour time; a
            // null date clears the text.
            if (modelTask.DateComplete != null)
                txtDateComplete.Text = modelTask.DateComplete.Value.ToString("yyyy-MM-dd HH:mm");
            else
                txtDateComplete.Text = string.Empty;
            if (modelTask.IsCompleted)
                txtIsCompleted.Text = FindResource("TaskCompleted").ToString();
            else
                txtIsCompleted.Text = FindResource("TaskNotCompleted").ToString();
        }

        /// <summary>
        /// The background fades from fully transparent to ColorHighlight in 100 ms. The property
        /// path animates the Color of the button's SolidColorBrush, so the button's Background must
        /// be a SolidColorBrush.
        /// </summary>
        private void Button_MouseEnter(object sender, MouseEventArgs e)
        {
            var btn = sender as Button;
            var colorFrom = new Color { A = 0, B = 0, G = 0, R = 0 };
            var colorAnimationFrom = new ColorAnimation(colorFrom, Properties.Settings.Default.ColorHighlight, TimeSpan.FromMilliseconds(100));
            var storyboard = new Storyboard();
            Storyboard.SetTarget(colorAnimationFrom, btn);
            Storyboard.SetTargetProperty(colorAnimationFrom, new PropertyPath("(Button.Background).(SolidColorBrush.Color)"));
            storyboard.Children.Add(colorAnimationFrom);
            storyboard.Begin();
        }

        /// <summary>
        /// This mirrors MouseEnter, fading from ColorHighlight back to fully transparent over the
        /// same 100 ms.
        /// </summary>
        private void Button_MouseLeave(object sender, MouseEventArgs e)
        {
            var btn = sender as Button;
            var colorTo = new Color { A = 0, B = 0, G = 0, R = 0 };
            var colorAnimationFrom = new ColorAnimation(Properties.Settings.Default.ColorHighlight, colorTo, TimeSpan.FromMilliseconds(100));
            var storyboard = new Storyboard();
            Storyboard.SetTarget(colorAnimationFrom, btn);
            Storyboard.SetTargetProperty(colorAnimationFrom, new PropertyPath("(Button.Background).(SolidColorBrush.Color)"));
            storyboard.Children.Add(colorAnimationFrom);
            storyboard.Begin();
        }

        private void HighlightItem()
        {
            // Color is a struct, so changing the alpha here alters only the local copy and not the
            // stored setting. An alpha of 128 gives roughly half opacity.
            var highlightColor = Properties.Settings.Default.ColorHighlight;
            highlightColor.A = 128;
            this.Background = new SolidColorBrush(highlightColor);
        }

        private void UnhighlightItem()
        {
            var backgroundColor = new Color { A = 0, B = 0, G = 0, R = 0 };
            // A fully transparent brush replaces the highlight so the row blends into its
            // container again.
            this.Background = new SolidColorBrush(backgroundColor);
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            // The form is cleared and the model loaded before the editor is shown, so it never
            // shows stale data.
            MainWindow.Instance.TasksWindow.userControlTaskEdit.ResetModel();
            MainWindow.Instance.TasksWindow.userControlTaskEdit.ShowModel(ModelTask);
            MainWindow.Instance.TasksWindow.ShowTaskEdit();
        }

        private void btnView_Click(object sender, RoutedEventArgs e)
        {
            // The visibility of grdView serves as the row's expanded flag.
            if (this.grdView.Visibility == Visibility.Collapsed)
                ExpandItem();
            else
                CollapseItem();
        }

        public void CollapseItem()
        {
            UnhighlightItem();
            this.grdView.Visibility = Visibility.Collapsed;
            this.btnDelete.Visibility = Visibility.Collapsed;
            this.btnEdit.Visibility = Visibility.Collapsed;
            // ScaleY is 1 while collapsed and -1 while expanded, which mirrors the arrow icon
            // vertically.
            this.pathScale.ScaleY = 1;
        }

        public void ExpandItem()
        {
            // Every entry in the list is cast to UserControlTaskItem, so the list must hold only
            // these rows. Equals is not overridden here, so it compares references and skips only
            // this row.
            foreach (UserControlTaskItem item in MainWindow.Instance.TasksWindow.itemsControl.Items)
            {
                if (!item.Equals(this))
                    item.CollapseItem();
            }
            HighlightItem();

            this.pathScale.ScaleY = -1;
            this.grdView.Visibility = Visibility.Visible;
            this.btnDelete.Visibility = Visibility.Visible;
            this.btnEdit.Visibility = Visibility.Visible;
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            ShowGridConfirm();
        }

        private void HideGridConfirm()
        {
            // HideGridConfirm and ShowGridConfirm always leave exactly one of the two grids
            // visible.
            this.grdItem.Visibility = Visibility.Visible;
            this.grdConfirm.Visibility = Visibility.Collapsed;
        }

        private void ShowGridConfirm()
        {
            this.grdItem.Visibility = Visibility.Collapsed;
            this.grdConfirm.Visibility = Visibility.Visible;
        }

        private void AnimationMove_Completed(object sender, EventArgs e)
        {
            // This runs when the slide ends. HoldEnd keeps the row offset until this removal takes
            // it out of the list.
            MainWindow.Instance.TasksWindow.itemsControl.Items.Remove(this);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            HideGridConfirm();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            HideGridConfirm();
            CollapseItem();
            // Cast requires every entry in WindowsNotify to be a NotifyWindow. Only the first
            // window whose model is a ModelTask with a matching Id is closed.
            var notifyWindow = WindowConnector.WindowsNotify.Cast<NotifyWindow>().Where(n => n.ModelBase is ModelTask && (n.ModelBase as ModelTask).Id.Equals(ModelTask.Id)).FirstOrDefault();
            if (notifyWindow != null)
                notifyWindow.StartClosing();
            // Disabling the buttons stops a second delete, edit or toggle while the row animates
            // out.
            btnDelete.IsEnabled = false;
            btnEdit.IsEnabled = false;
            btnView.IsEnabled = false;
            // The database delete happens at once, while the list entry is removed only after the
            // 200 ms slide finishes.
            DBConnect.DeleteTask(ModelTask);
            ThicknessAnimation animationMove = new ThicknessAnimation();
            animationMove.From = this.Margin;
            // The target moves the left margin by the row's own width. For example, a left margin
            // of 0 and an ActualWidth of 300 give a target left margin of 300, pushing the row
            // fully off to the right.
            var margin = this.Margin;
            margin.Left += this.ActualWidth;
            animationMove.To = margin;
            animationMove.Duration = new Duration(TimeSpan.FromMilliseconds(200));
            animationMove.AutoReverse = false;
            animationMove.RepeatBehavior = new RepeatBehavior(1);
            animationMove.FillBehavior = FillBehavior.HoldEnd;
            animationMove.Completed += AnimationMove_Completed;
            // The fade takes 100 ms, half the slide, so the row is invisible for the last half of
            // its movement. The default fill holds opacity at 0 until the row is removed.
            DoubleAnimation animationOpacity = new DoubleAnimation();
            animationOpacity.From = 1;
            animationOpacity.To = 0;
            animationOpacity.Duration = new Duration(TimeSpan.FromMilliseconds(100));
            animationOpacity.AutoReverse = false;
            animationOpacity.RepeatBehavior = new RepeatBehavior(1);
            this.BeginAnimation(OpacityProperty, animationOpacity);
            this.BeginAnimation(MarginProperty, animationMove);
        }

        private void Ellipse_MouseEnter(object sender, MouseEventArgs e)
        {
            var ellipse = sender as Ellipse;
            // The icon path is the second child of the ellipse's parent panel. Its Fill must be a
            // SolidColorBrush, because the animation starts from that brush's current color and
            // goes to black.
            var path = VisualTreeHelper.GetChild(VisualTreeHelper.GetParent(ellipse), 1) as Path;
            var colorAnimation = new ColorAnimation((path.Fill as SolidColorBrush).Color, System.Windows.Media.Colors.Black, TimeSpan.FromMilliseconds(100));
            var storyboard = new Storyboard();
            Storyboard.SetTarget(colorAnimation, path);
            Storyboard.SetTargetProperty(colorAnimation, new PropertyPath("Fill.Color"));
            storyboard.Children.Add(colorAnimation);
            storyboard.Begin();
        }

        private void Ellipse_MouseLeave(object sender, MouseEventArgs e)
        {
            var ellipse = sender as Ellipse;
            var canvas = VisualTreeHelper.GetParent(ellipse) as Canvas;
            var path = canvas.Children[1] as Path;
            // If the pointer is still over the path, it has left the ellipse for the icon itself,
            // so the fill stays black. Otherwise it fades back to ColorMainElements.
            var result = VisualTreeHelper.HitTest(path, e.GetPosition(path));
            if (result != null)
                return;
            var colorMainElements = Properties.Settings.Default.ColorMainElements;
            
            var colorAnimation = new ColorAnimation(System.Windows.Media.Colors.Black, colorMainElements, TimeSpan.FromMilliseconds(100));
            var storyboard = new Storyboard();
            Storyboard.SetTarget(colorAnimation, path);
            Storyboard.SetTargetProperty(colorAnimation, new PropertyPath("Fill.Color"));
            storyboard.Children.Add(colorAnimation);
            storyboard.Begin();
        }

        private void Path_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        private void Path_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        private void Btn_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var btn = sender as Button;
            // The button's content must be a Canvas whose first child is the ellipse. The Preview
            // event fires before the button handles the press, so the semi-transparent white shows
            // as soon as the mouse goes down.
            var ellipse = (btn.Content as Canvas).Children[0] as Ellipse;
            var brushDown = btn.FindResource("BrushWhiteSemiTransparent") as SolidColorBrush;
            ellipse.Fill = brushDown;
        }

        private void Btn_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var btn = sender as Button;
            // Releasing the button resets the ellipse to the transparent brush, which undoes the
            // pressed look set on mouse down.
            var ellipse = (btn.Content as Canvas).Children[0] as Ellipse;
            var brushTransparent = btn.FindResource("BrushTransparent") as SolidColorBrush;
            ellipse.Fill = brushTransparent;
        }
    }
}
