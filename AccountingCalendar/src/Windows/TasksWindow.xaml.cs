using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using AccountingCalendar.Models;
using AccountingCalendar.UserControls;

namespace AccountingCalendar.Windows
{
    /// <summary>
    /// The tasks of App.Tasks, with an add button and the task editor that slides in over them.
    /// </summary>
    public partial class TasksWindow : SideWindow
    {
        public TasksWindow(MainWindow main) : base(main)
        {
            InitializeComponent();
            // Filled once: the task editors keep the rows in step, and a reminder expands its row.
            foreach (ModelTask task in App.Tasks)
            {
                itemsControl.Items.Add(new UserControlTaskItem(task));
            }
        }

        protected override ToggleButton Toggle
        {
            get { return WindowMain.btnTasks; }
        }

        public override void ShowContent()
        {
            // The rows are filled once, in the constructor.
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            userControlTaskEdit.ResetModel();
            userControlTaskEdit.Mode = ControlMode.Add;
            ShowTaskEdit();
        }

        public void ShowTaskEdit()
        {
            SlideTaskEdit((scrollViewerEdit.Parent as FrameworkElement).ActualWidth);
        }

        public void HideTaskEdit()
        {
            SlideTaskEdit(0);
        }

        private void SlideTaskEdit(double width)
        {
            var storyboard = new Storyboard();
            var animation = new DoubleAnimation(width, TimeSpan.FromMilliseconds(100));
            Storyboard.SetTarget(animation, scrollViewerEdit);
            Storyboard.SetTargetProperty(animation, new PropertyPath("Width"));
            storyboard.Children.Add(animation);
            storyboard.Begin();
        }
    }
}
