/*
 * Drives a panel for creating and editing a task: its header, a task-type combo box, a name, an
 * optional reminder date and time, a comment and a completion flag. A caller either calls
 * ResetModel for a blank form or ShowModel to load an existing task, which switches Mode to Edit
 * and remembers the task's Id. The Mode setter and the language-change handler both set the header
 * text from resources. On OK, btnOk_Click validates the name and date, shaking and marking any bad
 * field; otherwise it inserts the task through AddModel or updates it through DBConnect. It then
 * keeps the TasksWindow list and any open notification window in step and hides the panel. The
 * remaining handlers drive hover, focus and press visuals and let label clicks toggle their check
 * boxes.
 */
using NLog;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using AccountingCalendar.Models;
using AccountingCalendar.Windows;
using System.Globalization;
using AccountingCalendar.Database;

namespace AccountingCalendar.UserControls
{
    /// <summary>
    /// Логика взаимодействия для UserControlTaskEdit.xaml
    /// </summary>
    public partial class UserControlTaskEdit : UserControl
    {
        /// <summary>
        /// Режим редактирования задачи (старая или новая)
        /// </summary>
        private ControlMode mode;
        /// <summary>
        /// Id задачи для редактирования
        /// </summary>
        private int ModelTaskId;

        /// <summary>
        /// Setting the mode also rewrites the header from the TaskAdd or TaskEdit resource; View
        /// and any other value leave the header as it was. The same switch is repeated in the
        /// language-change handler, so a new mode needs a case in both places.
        /// </summary>
        public ControlMode Mode
        {
            get { return mode; }
            set
            {
                mode = value;
                switch (mode)
                {
                    case ControlMode.Add:
                        txtHeader.Text = this.FindResource("TaskAdd").ToString();
                        break;
                    case ControlMode.Edit:
                        txtHeader.Text = this.FindResource("TaskEdit").ToString();
                        break;
                    case ControlMode.View:
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Конструктор класса
        /// </summary>
        public UserControlTaskEdit()
        {
            InitializeComponent();

            // The warning icon is hidden by collapsing its grid to zero width; validation in
            // btnOk_Click widens it to 24 to show it.
            grdWarning.Width = 0;

            // Заполнение комбобокса значениями
            cmbTaskType.Items.Add(new ModelTaskType(TaskEnum.Home, PathGeometry.CreateFromGeometry(Geometry.Parse("F1 M 24.0033,56.0078L 24.0033,38.0053L 22.0031,40.0056L 19.0027,35.0049L 38.0053,20.0028L 45.0063,25.5299L 45.0063,21.753L 49.0068,21.0029L 49.0068,28.6882L 57.008,35.0049L 54.0075,40.0056L 52.0073,38.0053L 52.0073,56.0078L 24.0033,56.0078 Z M 38.0053,26.9204L 27.0038,36.005L 27.0038,53.0074L 38.0045,53.0075L 38.0045,41.0061L 46.0058,41.0061L 46.0059,53.0075L 49.0068,53.0074L 49.0068,36.005L 38.0053,26.9204 Z M 30.004,41.0057L 35.0049,41.0057L 35.0049,47.0066L 30.004,47.0066L 30.004,41.0057 Z ")), this.FindResource("TaskTypeHome").ToString()));
            // Item order matters: ResetModel selects index 0 and the language handler restores the
            // selection by index, so the types must be added in the same order here and there.
            cmbTaskType.Items.Add(new ModelTaskType(TaskEnum.Job, PathGeometry.CreateFromGeometry(Geometry.Parse("F1 M 63.3333,55.4167L 63.3333,41.1667L 61.75,41.1667L 61.75,39.5833L 58.5833,39.5833L 58.5833,41.1667L 57,41.1667L 57,44.3333L 53.8333,44.3333L 53.8333,34.8333L 49.0833,34.8333L 49.0833,22.1667L 47.5,22.1667L 47.5,20.5833L 47.5,15.8333L 45.9167,15.8333L 45.9167,20.5833L 42.75,20.5833L 42.75,15.8333L 41.1667,15.8333L 41.1667,20.5833L 41.1667,22.1667L 39.5833,22.1667L 39.5833,44.3333L 36.4167,44.3333L 36.4167,41.1667L 31.6667,41.1667L 31.6667,47.5L 28.5,47.5L 28.5,31.6667L 23.75,31.6667L 23.75,34.8333L 22.1667,34.8333L 22.1667,44.3333L 20.5833,44.3333L 20.5833,42.75L 17.4167,42.75L 17.4167,45.9167L 12.6667,45.9167L 12.6667,55.4167L 63.3333,55.4167 Z ")), this.FindResource("TaskTypeJob").ToString()));
            cmbTaskType.Items.Add(new ModelTaskType(TaskEnum.Other, PathGeometry.CreateFromGeometry(Geometry.Parse("F1 M 24.0033,56.0078L 24.0033,38.0053L 21.753,39.7556L 18.5026,34.8799L 38.0053,20.2528L 46.0064,26.2536L 46.0064,21.7531L 50.007,21.0029L 50.007,29.0041L 57.508,34.8799L 54.2576,39.7556L 52.0072,38.0053L 52.0072,56.0078L 24.0033,56.0078 Z M 38.0013,48.8868C 36.8634,48.8868 35.941,49.8092 35.941,50.9471C 35.941,52.085 36.8634,53.0074 38.0013,53.0074C 39.1392,53.0074 40.0616,52.085 40.0616,50.9471C 40.0616,49.8092 39.1392,48.8868 38.0013,48.8868 Z M 38.4134,32.4045C 34.7722,32.4045 31.8204,35.1718 31.8204,38.5854L 31.8204,39.4095L 35.941,39.4095L 35.941,38.1733C 35.941,36.8079 37.0479,35.701 38.4134,35.701C 39.7788,35.701 40.8857,36.8079 40.8857,38.1733C 40.8857,38.7688 40.8857,38.9975 39.2375,40.6457C 38.4134,41.4698 35.941,43.1998 35.941,46.0024L 35.941,47.2386L 40.0616,47.2386L 40.0616,45.5904C 40.0616,44.2249 40.8857,43.118 42.5339,42.2939C 44.1822,41.4698 45.0063,39.4095 45.0063,38.1733C 45.0063,34.7597 42.0545,32.4045 38.4134,32.4045 Z ")), this.FindResource("TaskTypeOther").ToString()));

            // The combo items keep the captions they were given when created, so this subscription
            // lets the control rebuild them when the language changes.
            AccountingCalendar.Triggers.AppLanguageChanged += Triggers_AppLanguageChanged;
        }

        #region Смена языка

        /// <summary>
        /// Runs when the app language changes. It refreshes the header for the current mode, then
        /// rebuilds the three type items, because their captions were read from resources only
        /// once. The geometry strings here must match the constructor's.
        /// </summary>
        private void Triggers_AppLanguageChanged(CultureInfo culture)
        {
            switch (mode)
            {
                case ControlMode.Add:
                    txtHeader.Text = this.FindResource("TaskAdd").ToString();
                    break;
                case ControlMode.Edit:
                    txtHeader.Text = this.FindResource("TaskEdit").ToString();
                    break;
                case ControlMode.View:
                    break;
                default:
                    break;
            }

            // The selection is kept by position, not by object, because the rebuilt items are new
            // instances; for example, the item at index 1 stays selected. If nothing was selected,
            // -1 is restored and the box stays empty.
            int oldIndex = cmbTaskType.SelectedIndex;
            cmbTaskType.Items.Clear();
            cmbTaskType.Items.Add(new ModelTaskType(TaskEnum.Home, PathGeometry.CreateFromGeometry(Geometry.Parse("F1 M 24.0033,56.0078L 24.0033,38.0053L 22.0031,40.0056L 19.0027,35.0049L 38.0053,20.0028L 45.0063,25.5299L 45.0063,21.753L 49.0068,21.0029L 49.0068,28.6882L 57.008,35.0049L 54.0075,40.0056L 52.0073,38.0053L 52.0073,56.0078L 24.0033,56.0078 Z M 38.0053,26.9204L 27.0038,36.005L 27.0038,53.0074L 38.0045,53.0075L 38.0045,41.0061L 46.0058,41.0061L 46.0059,53.0075L 49.0068,53.0074L 49.0068,36.005L 38.0053,26.9204 Z M 30.004,41.0057L 35.0049,41.0057L 35.0049,47.0066L 30.004,47.0066L 30.004,41.0057 Z ")), this.FindResource("TaskTypeHome").ToString()));
            cmbTaskType.Items.Add(new ModelTaskType(TaskEnum.Job, PathGeometry.CreateFromGeometry(Geometry.Parse("F1 M 63.3333,55.4167L 63.3333,41.1667L 61.75,41.1667L 61.75,39.5833L 58.5833,39.5833L 58.5833,41.1667L 57,41.1667L 57,44.3333L 53.8333,44.3333L 53.8333,34.8333L 49.0833,34.8333L 49.0833,22.1667L 47.5,22.1667L 47.5,20.5833L 47.5,15.8333L 45.9167,15.8333L 45.9167,20.5833L 42.75,20.5833L 42.75,15.8333L 41.1667,15.8333L 41.1667,20.5833L 41.1667,22.1667L 39.5833,22.1667L 39.5833,44.3333L 36.4167,44.3333L 36.4167,41.1667L 31.6667,41.1667L 31.6667,47.5L 28.5,47.5L 28.5,31.6667L 23.75,31.6667L 23.75,34.8333L 22.1667,34.8333L 22.1667,44.3333L 20.5833,44.3333L 20.5833,42.75L 17.4167,42.75L 17.4167,45.9167L 12.6667,45.9167L 12.6667,55.4167L 63.3333,55.4167 Z ")), this.FindResource("TaskTypeJob").ToString()));
            cmbTaskType.Items.Add(new ModelTaskType(TaskEnum.Other, PathGeometry.CreateFromGeometry(Geometry.Parse("F1 M 24.0033,56.0078L 24.0033,38.0053L 21.753,39.7556L 18.5026,34.8799L 38.0053,20.2528L 46.0064,26.2536L 46.0064,21.7531L 50.007,21.0029L 50.007,29.0041L 57.508,34.8799L 54.2576,39.7556L 52.0072,38.0053L 52.0072,56.0078L 24.0033,56.0078 Z M 38.0013,48.8868C 36.8634,48.8868 35.941,49.8092 35.941,50.9471C 35.941,52.085 36.8634,53.0074 38.0013,53.0074C 39.1392,53.0074 40.0616,52.085 40.0616,50.9471C 40.0616,49.8092 39.1392,48.8868 38.0013,48.8868 Z M 38.4134,32.4045C 34.7722,32.4045 31.8204,35.1718 31.8204,38.5854L 31.8204,39.4095L 35.941,39.4095L 35.941,38.1733C 35.941,36.8079 37.0479,35.701 38.4134,35.701C 39.7788,35.701 40.8857,36.8079 40.8857,38.1733C 40.8857,38.7688 40.8857,38.9975 39.2375,40.6457C 38.4134,41.4698 35.941,43.1998 35.941,46.0024L 35.941,47.2386L 40.0616,47.2386L 40.0616,45.5904C 40.0616,44.2249 40.8857,43.118 42.5339,42.2939C 44.1822,41.4698 45.0063,39.4095 45.0063,38.1733C 45.0063,34.7597 42.0545,32.4045 38.4134,32.4045 Z ")), this.FindResource("TaskTypeOther").ToString()));
            cmbTaskType.SelectedIndex = oldIndex;
        }

        #endregion

        #region Event Handling

        #region Closing Button

        #region MouseEnter, MouseLeave events
        /// <summary>
        /// Hover effect for the round close button. The Path drawn over the ellipse is the second
        /// child of the ellipse's parent, and its fill fades over 100 ms from its current colour to
        /// the semi-transparent white resource. Starting from the current colour avoids a jump if a
        /// leave animation is still running. The path's Fill must be a SolidColorBrush for the cast
        /// to work.
        /// </summary>
        private void Ellipse_MouseEnter(object sender, MouseEventArgs e)
        {
            Ellipse ellipse = sender as Ellipse;
            Path path = VisualTreeHelper.GetChild(VisualTreeHelper.GetParent(ellipse), 1) as Path;

            Color oldColor = (path.Fill as SolidColorBrush).Color;
            Color newColor = (Color)ellipse.FindResource("ColorWhiteSemiTransparent");

            ColorAnimation colorAnimation = new ColorAnimation(oldColor, newColor, TimeSpan.FromMilliseconds(100));

            Storyboard storyboard = new Storyboard();

            Storyboard.SetTarget(colorAnimation, path);
            // The animation targets Fill.Color on the path, so the colour of the existing brush is
            // animated instead of the brush being replaced.
            Storyboard.SetTargetProperty(colorAnimation, new PropertyPath("Fill.Color"));

            storyboard.Children.Add(colorAnimation);

            storyboard.Begin();
        }

        private void Ellipse_MouseLeave(object sender, MouseEventArgs e)
        {
            Ellipse ellipse = sender as Ellipse;
            Canvas canvas = VisualTreeHelper.GetParent(ellipse) as Canvas;
            Path path = canvas.Children[1] as Path;

            // The path lies on top of the ellipse, so moving the pointer from the ellipse onto the
            // path also raises MouseLeave. A hit on the path at the pointer position means the
            // pointer is still over the button, so the highlight is kept.
            HitTestResult result = VisualTreeHelper.HitTest(path, e.GetPosition(path));

            if (result != null)
            {
                return;
            }

            // Unlike the enter animation, this one always starts from the semi-transparent colour
            // and ends at plain white.
            Color oldColor = (Color)ellipse.FindResource("ColorWhiteSemiTransparent");
            Color newColor = Colors.White;

            ColorAnimation colorAnimation = new ColorAnimation(oldColor, newColor, TimeSpan.FromMilliseconds(100));

            Storyboard storyboard = new Storyboard();

            Storyboard.SetTarget(colorAnimation, path);
            Storyboard.SetTargetProperty(colorAnimation, new PropertyPath("Fill.Color"));

            storyboard.Children.Add(colorAnimation);

            storyboard.Begin();
        }
        #endregion

        #region MouseEnter, MouseLeave
        private void Path_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        private void Path_MouseLeave(object sender, MouseEventArgs e)
        {
        }
        #endregion

        #endregion

        #region Указание режима окна

        /// <summary>
        /// Loads an existing task into the form and switches to Edit mode. The stored Id is what
        /// btnOk_Click later uses to build the updated model and to find the matching list item.
        /// The date fields are written only when the task has a completion date.
        /// </summary>
        public void ShowModel(ModelTask modelTask)
        {
            Mode = ControlMode.Edit;
            ModelTaskId = modelTask.Id;
            txtName.Text = modelTask.Name;
            cmbTaskType.SelectedItem = modelTask.Type;
            if (modelTask.DateComplete != null)
            {
                chkDateComplete.IsChecked = true;
                dtpCompleteDate.SelectedDate = modelTask.DateComplete.Value;
                // Only the hour and minute go to the time picker and seconds are dropped, so
                // 09:45:30 shows as 09:45.
                userControlTimePicker.Value = new TimeSpan(modelTask.DateComplete.Value.Hour, modelTask.DateComplete.Value.Minute, 0);
            }
            txtComment.Text = modelTask.Comment;
            chkIsCompleted.IsChecked = modelTask.IsCompleted;
            // Picks the combo item whose Type equals the task's type, since the items are
            // ModelTaskType wrappers. With no match, FirstOrDefault yields null and the selection
            // is cleared.
            cmbTaskType.SelectedItem = cmbTaskType.Items.Cast<object>().Where(i => (i as ModelTaskType).Type == modelTask.Type).Select(i => i as ModelTaskType).FirstOrDefault();
        }

        #endregion

        #region Reset Model
        /// <summary>
        /// Сброс задачи
        /// </summary>
        public void ResetModel()
        {
            // Clears every error marker that btnOk_Click may have set (red borders and warning
            // icons) before clearing the fields, so a reopened form starts in a neutral state.
            txtNameBorder.BorderBrush = new SolidColorBrush(Colors.White);
            dtpCompleteDate.BorderBrush = new SolidColorBrush(Colors.White);
            (dtpCompleteDate.Template.FindName("pathWarning", dtpCompleteDate) as Path).Visibility = Visibility.Hidden;
            userControlTimePicker.border.BorderBrush = new SolidColorBrush(Colors.White);
            userControlTimePicker.pathWarning.Visibility = Visibility.Hidden;
            userControlTimePicker.Value = new TimeSpan(0, 0, 0);
            grdWarning.Width = 0;
            txtName.Text = string.Empty;
            // Index 0 is the first item added in the constructor, the Home type.
            cmbTaskType.SelectedIndex = 0;
            chkDateComplete.IsChecked = false;
            dtpCompleteDate.SelectedDate = null;
            // With no selected date, the calendar popup opens on the current month.
            dtpCompleteDate.DisplayDate = DateTime.Now;
            txtComment.Text = string.Empty;
            chkIsCompleted.IsChecked = false;
        }
        #endregion

        #region Добавление задачи

        /// <summary>
        /// Добавление задачи
        /// </summary>
        public void AddModel(ModelTask modelTask)
        {
            // Inserts the task through DBConnect and writes the returned key back into the passed
            // model, replacing the -1 placeholder set by btnOk_Click. The list item built
            // afterwards then carries the real Id that edits and notification lookups match on.
            int id = Convert.ToInt32(DBConnect.AddTask(modelTask));

            // Установка id в модель
            modelTask.Id = id;

            // Clears the name error marker after the insert.
            txtNameBorder.BorderBrush = new SolidColorBrush(Colors.White);
            grdWarning.Width = 0;
        }
        #endregion

        #region Кнопки

        #region Кнопка ОТМЕНА
        /// <summary>
        /// Cancel hides the panel through the tasks window and discards the input; nothing is
        /// written to the database.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.Instance.TasksWindow.HideTaskEdit();
        }
        #endregion

        #region Кнопка ДОБАВИТЬ
        /// <summary>
        /// Validates, saves and closes. Both checks run before the early return, so every invalid
        /// field is marked in one click; isError collects the result.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            bool isError = false;
            // An empty name counts as an error; a name made only of spaces passes this check.
            if (string.IsNullOrEmpty(txtName.Text))
            {
                //Изменение цвета вокруг заголовка
                txtNameBorder.BorderBrush = new SolidColorBrush(Colors.Red);
                //Отображение значека предупреждения
                grdWarning.Width = 24;
                //Создание анимации
                ThicknessAnimation ta = new ThicknessAnimation();
                ta.From = txtNameBorder.Margin;
                // Shake animation: the left margin shrinks by 5 and the right grows by 5, which
                // shifts the box 5 px left without resizing it, e.g. margin 10,0,10,0 becomes
                // 5,0,15,0. AutoReverse with three repeats gives three 200 ms back-and-forth
                // cycles. FillBehavior.Stop then returns the margin to its base value.
                Thickness th = txtNameBorder.Margin;
                th.Left -= 5;
                th.Right += 5;
                ta.To = th;
                ta.Duration = TimeSpan.FromMilliseconds(100);
                ta.AutoReverse = true;
                ta.RepeatBehavior = new RepeatBehavior(3);
                ta.FillBehavior = FillBehavior.Stop;
                txtNameBorder.BeginAnimation(FrameworkElement.MarginProperty, ta);
                // Установка маркера ошибки
                isError = true;
            }

            // Receives the TryParse output; only whether the parse succeeds is used.
            DateTime res = new DateTime();
            // Если выбрана дата напоминания, но дата указана неверно, то ошибка
            if (chkDateComplete.IsChecked == true && (dtpCompleteDate.SelectedDate == null || !DateTime.TryParse(dtpCompleteDate.Text, out res)))
            {
                (dtpCompleteDate.Template.FindName("pathWarning", dtpCompleteDate) as Path).Visibility = Visibility.Visible;
                // Установка маркера ошибки
                isError = true;
                // The date and time pickers are flagged together, since the time only matters
                // alongside a valid date.
                dtpCompleteDate.BorderBrush = new SolidColorBrush(Colors.Red);
                userControlTimePicker.border.BorderBrush = new SolidColorBrush(Colors.Red);

                //Создание анимации
                ThicknessAnimation ta = new ThicknessAnimation();
                ta.From = dtpCompleteDate.Margin;
                Thickness th = dtpCompleteDate.Margin;
                th.Left -= 5;
                th.Right += 5;
                ta.To = th;
                ta.Duration = TimeSpan.FromMilliseconds(100);
                ta.AutoReverse = true;
                ta.RepeatBehavior = new RepeatBehavior(3);
                ta.FillBehavior = FillBehavior.Stop;
                dtpCompleteDate.BeginAnimation(FrameworkElement.MarginProperty, ta);

                //Создание анимации
                ThicknessAnimation ta_time = new ThicknessAnimation();
                // The same shake as for the date picker, applied to the time picker so that both
                // move in step.
                ta_time.From = userControlTimePicker.Margin;
                Thickness th_time = userControlTimePicker.Margin;
                th_time.Left -= 5;
                th_time.Right += 5;
                ta_time.To = th_time;
                ta_time.Duration = TimeSpan.FromMilliseconds(100);
                ta_time.AutoReverse = true;
                ta_time.RepeatBehavior = new RepeatBehavior(3);
                ta_time.FillBehavior = FillBehavior.Stop;

                userControlTimePicker.pathWarning.Visibility = Visibility.Visible;
                userControlTimePicker.BeginAnimation(FrameworkElement.MarginProperty, ta_time);
            }

            // Nothing is saved while any field is marked as an error.
            if (isError)
            {
                return;
            }

            ModelTask modelTask = null;
            UserControlTaskItem userControlTaskItem = null;

            // Сводная дата и время для последующей подачи модели задачи
            DateTime? date_time = null;
            // Если выбрана дата напоминания, то собираем дату и команду Timepicker`а
            if (chkDateComplete.IsChecked == true && dtpCompleteDate.SelectedDate != null)
            {
                // Takes the date from the date picker and the hour and minute from the time
                // picker, with seconds set to zero. For example, a picked day with time 14:30
                // gives that day at 14:30:00. If the box is unchecked, date_time stays null and no
                // reminder time is saved.
                date_time = new DateTime(dtpCompleteDate.SelectedDate.Value.Year, dtpCompleteDate.SelectedDate.Value.Month, dtpCompleteDate.SelectedDate.Value.Day, userControlTimePicker.Value.Hours, userControlTimePicker.Value.Minutes, 0);
            }

            switch (Mode)
            {
                case ControlMode.Add:
                    // The list item is built from this same model object after AddModel has set
                    // its Id, so the item and the database row share one key.
                    modelTask = new ModelTask(txtName.Text, (cmbTaskType.SelectedItem as ModelTaskType).Type, (chkDateComplete.IsChecked == true) ? date_time : null, txtComment.Text, chkIsCompleted.IsChecked == true, -1);
                    AddModel(modelTask);
                    userControlTaskItem = new UserControlTaskItem(modelTask);
                    MainWindow.Instance.TasksWindow.itemsControl.Items.Add(userControlTaskItem);
                    break;
                case ControlMode.Edit:
                    modelTask = new ModelTask(txtName.Text, (cmbTaskType.SelectedItem as ModelTaskType).Type, (chkDateComplete.IsChecked == true) ? date_time : null, txtComment.Text, chkIsCompleted.IsChecked == true, ModelTaskId);
                    // The updated model is a new object that carries the remembered ModelTaskId.
                    // The existing list item is found by that Id and refreshed in place rather
                    // than replaced.
                    DBConnect.UpdateTask(modelTask);
                    userControlTaskItem = MainWindow.Instance.TasksWindow.itemsControl.Items.Cast<object>().Where(ui => (ui as UserControlTaskItem).ModelTask.Id == ModelTaskId).Select(ui => ui as UserControlTaskItem).FirstOrDefault();
                    userControlTaskItem.UpdateItem(modelTask);


                    // An open notification window for this task shows the task name, so the new
                    // name is pushed into its text.
                    NotifyWindow notifyWindow = WindowConnector.WindowsNotify.Cast<NotifyWindow>().Where(n => n.ModelBase is ModelTask && ((n.ModelBase as ModelTask).Id) == modelTask.Id).FirstOrDefault();
                    if (notifyWindow != null)
                    {
                        notifyWindow.txtNotify.Text = modelTask.Name;
                    }

                    break;
            }

            if (modelTask != null)
            {
                // This applies to both modes: saving a task as completed, whether new or edited,
                // closes any notification window still open for it.
                if (modelTask.IsCompleted)
                {
                    // После ОК проверяем есть ли окно этой задачи в уведомлениях и если есть закрываем его
                    NotifyWindow notifyWindow = WindowConnector.WindowsNotify.Cast<NotifyWindow>().Where(n => n.ModelBase is ModelTask && ((n.ModelBase as ModelTask).Id).Equals(modelTask.Id)).FirstOrDefault();
                    if (notifyWindow != null)
                    {
                        notifyWindow.StartClosing();
                    }
                }
            }

            // The panel is hidden only after a save; validation errors return earlier and keep it
            // open.
            MainWindow.Instance.TasksWindow.HideTaskEdit();
        }
        #endregion

        #endregion

        #region TextBox txtName (Название задачи)

        #region GotFocus event
        /// <summary>
        /// Focus shows the accent border and hides the name warning, so a field marked red is
        /// cleared as soon as the user returns to it.
        /// </summary>
        private void txtName_GotFocus(object sender, RoutedEventArgs e)
        {
            // Окрашиваем окантовку
            txtNameBorder.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1ba1e2"));

            // Закрываем значек предупреждения
            grdWarning.Width = 0;
        }
        #endregion

        #region LostFocus event
        /// <summary>
        /// The border is always set back to white, so a red error border does not return when the
        /// field loses focus.
        /// </summary>
        private void txtName_LostFocus(object sender, RoutedEventArgs e)
        {
            // Возвращаем окантовку в то состояние, которое было до фокусирования
            txtNameBorder.BorderBrush = new SolidColorBrush(Colors.White);
        }
        #endregion

        #endregion

        #region DatePicker dtpCompleteDate (Дата для выполнения задачи)

        #region GotFocus event
        /// <summary>
        /// The date and time pickers share one error state, so focusing the date clears the markers
        /// on both.
        /// </summary>
        private void dtpCompleteDate_GotFocus(object sender, RoutedEventArgs e)
        {
            // Окрашиваем окантовку
            dtpCompleteDate.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1ba1e2"));

            // Закрываем значек предупреждения
            (dtpCompleteDate.Template.FindName("pathWarning", dtpCompleteDate) as Path).Visibility = Visibility.Hidden;
            userControlTimePicker.border.BorderBrush = new SolidColorBrush(Colors.White);
            userControlTimePicker.pathWarning.Visibility = Visibility.Hidden;
        }
        #endregion

        #region LostFocus event
        private void dtpCompleteDate_LostFocus(object sender, RoutedEventArgs e)
        {
            // Возвращаем окантовку в то состояние, которое было до фокусирования
            dtpCompleteDate.BorderBrush = new SolidColorBrush(Colors.White);
        }
        #endregion

        #region MouseEnter event
        /// <summary>
        /// Hover tint for the calendar icon inside the date picker template; the template must
        /// contain a Path named pathCalendar, as the cast result is used directly.
        /// </summary>
        private void dtpCompleteDate_MouseEnter(object sender, MouseEventArgs e)
        {
            (dtpCompleteDate.Template.FindName("pathCalendar", dtpCompleteDate) as Path).Fill = new SolidColorBrush(Colors.Gray);
        }
        #endregion

        #region MouseLeave event
        private void dtpCompleteDate_MouseLeave(object sender, MouseEventArgs e)
        {
            (dtpCompleteDate.Template.FindName("pathCalendar", dtpCompleteDate) as Path).Fill = new SolidColorBrush(Colors.White);
        }
        #endregion

        #endregion

        #region Button

        #region PreviewMouseLeftButtonDown event
        /// <summary>
        /// Press feedback for buttons whose content is a Canvas with an Ellipse as its first child.
        /// The ellipse is filled semi-transparent on press, and the handler below makes it
        /// transparent again on release.
        /// </summary>
        private void Btn_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Button button = sender as Button;
            Ellipse ellipse = (button.Content as Canvas).Children[0] as Ellipse;
            SolidColorBrush solidColorBrush = button.FindResource("BrushWhiteSemiTransparent") as SolidColorBrush;
            ellipse.Fill = solidColorBrush;
        }
        #endregion

        #region PreviewMouseLeftButtonUp event
        private void Btn_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Button button = sender as Button;
            Ellipse ellipse = (button.Content as Canvas).Children[0] as Ellipse;
            SolidColorBrush solidColorBrush = button.FindResource("BrushTransparent") as SolidColorBrush;
            ellipse.Fill = solidColorBrush;
        }
        #endregion

        #endregion

        #region DatePicker dtpCompleteDate (Выбор даты для выполнения задачи)

        #region SelectedDateChanged event

        /// <summary>
        /// Picking a date ticks the reminder box so that the date will be saved; clearing the date
        /// leaves the box as it is.
        /// </summary>
        private void dtpCompleteDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            // Устанавливаем галочку для дальнейшей записи (True/False) в БД
            if (dtpCompleteDate.SelectedDate != null)
            {
                chkDateComplete.IsChecked = true;
            }
        }

        #endregion

        #endregion

        #region TextBox txtChkDateComplete (Для заголовка с надписью Задание)

        #region PreviewMouseLeftButtonDown event
        /// <summary>
        /// Clicking the label toggles the reminder check box; an indeterminate (null) state goes to
        /// checked through the else branch.
        /// </summary>
        private void txtChkDateComplete_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (chkDateComplete.IsChecked == true)
            {
                chkDateComplete.IsChecked = false;
            }
            else
            {
                chkDateComplete.IsChecked = true;
            }
        }
        #endregion

        #endregion

        #region TextBox txtChkIsCompleted (Для заголовка с надписью Выполнение задачи)
        #region PreviewMouseLeftButtonDown event
        /// <summary>
        /// The same toggle for the completion check box, with null also going to checked.
        /// </summary>
        private void txtChkIsCompleted_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (chkIsCompleted.IsChecked == true)
            {
                chkIsCompleted.IsChecked = false;
            }
            else
            {
                chkIsCompleted.IsChecked = true;
            }
        }
        #endregion

        #endregion

        #region TextBox txtChkLabel (Для заголовоков чекбоксов)

        #region PreviewMouseLeftButtonDown event
        /// <summary>
        /// Generic label toggle: the clicked TextBlock's parent Grid must hold the CheckBox as its
        /// first visual child. If that child is not a CheckBox, the click does nothing.
        /// </summary>
        private void TextBlock_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            TextBlock textBlock = sender as TextBlock;
            Grid grid = VisualTreeHelper.GetParent(textBlock) as Grid;
            CheckBox checkBox = VisualTreeHelper.GetChild(grid, 0) as CheckBox;
            if (checkBox != null)
            {
                if (checkBox.IsChecked == true)
                {
                    checkBox.IsChecked = false;
                }
                else
                {
                    checkBox.IsChecked = true;
                }
            }
        }
        #endregion
        #endregion

        #endregion

        #region ВСПОМОГАТЕЛЬНЫЕ ФУНКЦИИ

        #region Конвертер изображения BitmapImage в формат Bitmap

        /// <summary>
        /// Converts a WPF image to a GDI+ bitmap by encoding it as BMP into a memory stream and
        /// then decoding that stream.
        /// </summary>
        private System.Drawing.Bitmap BitmapImage2Bitmap(BitmapImage bitmapImage)
        {
            using (System.IO.MemoryStream outStream = new System.IO.MemoryStream())
            {
                BitmapEncoder enc = new BmpBitmapEncoder();
                enc.Frames.Add(BitmapFrame.Create(bitmapImage));
                enc.Save(outStream);
                System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(outStream);

                // A copy is returned because a GDI+ Bitmap built from a stream keeps relying on
                // that stream, which is disposed when the using block ends; the copy holds its own
                // pixels.
                return new System.Drawing.Bitmap(bitmap);
            }
        }

        #endregion

        #endregion
    }
}
