/*
 * Lists every stored event as a UserControlEventsManagerItem sorted by date, and moves event data
 * in and out through .eve files. Loading reads the database on a worker task and builds the items
 * on the UI dispatcher. Add and clear slide the edit or delete-confirmation panel open by
 * animating its width to this control's width. Export writes the manually added events as one
 * BinaryFormatter graph; import reads it back through a binder that accepts only listed types,
 * stores each event, gives it the database id and then refreshes the other views and the calendar.
 * The button handlers give press and hover feedback on a Canvas made of an ellipse and an icon
 * path.
 */
using AccountingCalendar.Models;
using AccountingCalendar.Windows;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Path = System.Windows.Shapes.Path;
using AccountingCalendar.Database;
using System.Threading.Tasks;
using WpfToolkit = Xceed.Wpf.Toolkit;

namespace AccountingCalendar.UserControls
{
    public partial class UserControlEventsManager : UserControl
    {
        /// <summary>
        /// The list is filled as soon as the control is built, without waiting for it to load.
        /// </summary>
        public UserControlEventsManager()
        {
            this.InitializeComponent();

            ShowContent();            
        }

        public void ShowContent()
        {
            // The clear is queued before the query runs; when itemsControl shares the application
            // dispatcher, same-priority BeginInvoke calls run in order, so the list is emptied
            // before the new items go in.
            Task.Factory.StartNew(() => 
            {
                itemsControl.Dispatcher.BeginInvoke(new Action(() => itemsControl.Items.Clear()));

                // Runs on the worker thread, so a slow query does not block the UI.
                List<ModelEvent> lstModelEvents = DBConnect.GetEvents();

                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Ascending by event_date; List.Sort is not stable, so events on the same date
                    // have no fixed order.
                    lstModelEvents.Sort((x, y) => DateTime.Compare(x.event_date, y.event_date));
                    foreach (var modelEvent in lstModelEvents)
                    {
                        // Items are controls, so they are created here on the UI thread, which
                        // owns itemsControl.
                        UserControlEventsManagerItem item = new UserControlEventsManagerItem(modelEvent);
                        //add user control in list
                        itemsControl.Items.Add(item);
                    }
                }));
            });
        }

        #region Button interactivity
        /// <summary>
        /// Expects the button's content to be a Canvas whose first child is the Ellipse; it is
        /// tinted while the left button is held.
        /// </summary>
        private void Btn_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Button btn = sender as Button;
            Ellipse ellipse = (btn.Content as Canvas).Children[0] as Ellipse;
            SolidColorBrush dimWhite = btn.FindResource("BrushWhiteSemiTransparent") as SolidColorBrush;
            ellipse.Fill = dimWhite;
        }

        /// <summary>
        /// Clears the press tint on release inside the button.
        /// </summary>
        private void Btn_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Button btn = sender as Button;
            Ellipse ellipse = (btn.Content as Canvas).Children[0] as Ellipse;
            SolidColorBrush transparent = btn.FindResource("BrushTransparent") as SolidColorBrush;
            ellipse.Fill = transparent;
        }

        /// <summary>
        /// The icon is the first child of a Grid that is the second visual child of the ellipse's
        /// parent; its fill fades to semi-transparent white.
        /// </summary>
        private void Ellipse_MouseEnter(object sender, MouseEventArgs e)
        {
            Ellipse ellipse = sender as Ellipse;
            Path path = (VisualTreeHelper.GetChild(VisualTreeHelper.GetParent(ellipse), 1) as Grid).Children[0] as Path;

            var fromColor = (path.Fill as SolidColorBrush).Color;
            var toColor = (Color)ellipse.FindResource("ColorWhiteSemiTransparent");

            ColorAnimation animationMove = new ColorAnimation(fromColor,
                                                              toColor,
                                                              TimeSpan.FromMilliseconds(100));

            Storyboard storyboard = new Storyboard();
            Storyboard.SetTarget(animationMove, path);
            Storyboard.SetTargetProperty(animationMove, new PropertyPath("Fill.Color"));

            storyboard.Children.Add(animationMove);
            storyboard.Begin();
        }

        private void Ellipse_MouseLeave(object sender, MouseEventArgs e)
        {
            Ellipse ellipse = sender as Ellipse;
            Path path = ((VisualTreeHelper.GetParent(ellipse) as Canvas).Children[1] as Grid).Children[0] as Path;

            // The icon lies over the ellipse, so moving onto it raises MouseLeave here; when the
            // pointer is over the path the fade is skipped and the icon stays lit.
            HitTestResult res = VisualTreeHelper.HitTest(path, e.GetPosition(path));
            if (res != null)
                return;

            // Starts from the hover color, not the current fill, and ends on opaque white.
            ColorAnimation animationMove = new ColorAnimation((Color)ellipse.FindResource("ColorWhiteSemiTransparent"),
                                                              Colors.White,
                                                              TimeSpan.FromMilliseconds(100));

            Storyboard storyboard = new Storyboard();

            Storyboard.SetTarget(animationMove, path);
            Storyboard.SetTargetProperty(animationMove, new PropertyPath("Fill.Color"));
            storyboard.Children.Add(animationMove);
            storyboard.Begin();
        }

        private void Path_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        private void Path_MouseLeave(object sender, MouseEventArgs e)
        {
        }
        #endregion

        #region Events
        /// <summary>
        /// Clears the editor's model first, so the panel opens empty for a new event.
        /// </summary>
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            userControlEventsManagerEdit.ResetModel();

            Storyboard sb = new Storyboard();

            // Only a To value is given, so the width grows from its current value to the control's
            // full width in 100 ms.
            DoubleAnimation animation = new DoubleAnimation(ActualWidth, TimeSpan.FromMilliseconds(100));

            Storyboard.SetTarget(animation, scrollViewerEdit);
            Storyboard.SetTargetProperty(animation, new PropertyPath("Width"));
            sb.Children.Add(animation);
            sb.Begin();
        }

        /// <summary>
        /// Only slides the confirmation panel open; this handler deletes nothing.
        /// </summary>
        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            Storyboard sb = new Storyboard();

            DoubleAnimation animation = new DoubleAnimation(ActualWidth, TimeSpan.FromMilliseconds(100));

            Storyboard.SetTarget(animation, scrollViewerConfirmDelete);
            Storyboard.SetTargetProperty(animation, new PropertyPath("Width"));
            sb.Children.Add(animation);
            sb.Begin();
        }

        /// <summary>
        /// Only events GetEventsManuallyAdded returns are written, so the file holds those and not
        /// every stored event.
        /// </summary>
        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            List<ModelEvent> lstModelEvents = DBConnect.GetEventsManuallyAdded();

            System.Windows.Forms.SaveFileDialog saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            saveFileDialog1.InitialDirectory = @".";
            // A file dialog filter is "description|pattern"; the description comes from the
            // FileFilterEve resource.
            saveFileDialog1.Filter = FindResource("FileFilterEve") + "|*.eve";
            saveFileDialog1.RestoreDirectory = true;

            //save
            if (saveFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                //get path file
                Stream stream = saveFileDialog1.OpenFile();
                // The whole list is one graph, which is why import casts the result straight to
                // List<ModelEvent>.
                BinaryFormatter bf = new BinaryFormatter();
                bf.Serialize(stream, lstModelEvents);
                stream.Close();
            }
        }        

        /// <summary>
        /// Importing adds events; nothing already stored is replaced or removed.
        /// </summary>
        private void btnImport_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            openFileDialog1.InitialDirectory = @".";
            openFileDialog1.Filter = FindResource("FileFilterEve") + "|*.eve";
            openFileDialog1.RestoreDirectory = true;

            //load
            if (openFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                //get path file
                Stream stream = openFileDialog1.OpenFile();
                BinaryFormatter bf = new BinaryFormatter();
                // The binder is consulted for each type named in the stream, so a refused type
                // stops deserializing before that object is built.
                bf.Binder = new EventsSerializationBinder();
                List<ModelEvent> lstModelEvents;
                // A corrupt file, a type the binder refuses or anything other than a
                // List<ModelEvent> is reported and nothing is imported.
                try
                {
                    lstModelEvents = (List<ModelEvent>)bf.Deserialize(stream);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    return;
                }
                finally
                {
                    stream.Close();
                }

                foreach (var modelEvent in lstModelEvents)
                {
                    //write in database file 
                    int id = Convert.ToInt32(DBConnect.AddEvent(modelEvent));

                    //add event in model
                    modelEvent.Id = id;                    

                    //add item in list
                    UserControlEventsManagerItem item = new UserControlEventsManagerItem(modelEvent);
                    // Ids come from AddEvent, not from the file, so imported events get fresh
                    // database ids; each item is appended to the main window's manager list
                    // without re-sorting.
                    MainWindow.Instance.userControlEventsManager.itemsControl.Items.Add(item);
                }

                // The other views re-read the database to show the new events.
                MainWindow.Instance.EventsWindow.ShowContent();
                MainWindow.Instance.TwoWeeksWindow.ShowContent();
                // Moving a year ahead first makes the second assignment a real change even when
                // the current month is already shown, so the calendar redraws that month.
                MainWindow.Instance.Calendar.DisplayDate = new DateTime(DateTime.Now.Year + 1, DateTime.Now.Month, 1);
                MainWindow.Instance.Calendar.DisplayDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
            }
        }
        #endregion

        /// <summary>
        /// Resolves each type name in an events file and refuses any type outside a short list.
        /// </summary>
        private sealed class EventsSerializationBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // throwOnError is false, so an unknown type gives null and is reported by the
                // exception below.
                Type type = Type.GetType(typeName + ", " + assemblyName, false);
                if (type == null || !IsAllowed(type))
                {
                    throw new SerializationException("Unexpected type in events file: " + typeName);
                }
                return type;
            }

            /// <summary>
            /// Arrays and generics are checked through their element and argument types:
            /// List&lt;ModelEvent&gt; passes because List&lt;&gt; is allowed and ModelEvent is in
            /// the application's assembly.
            /// </summary>
            private static bool IsAllowed(Type type)
            {
                if (type.IsArray)
                {
                    return IsAllowed(type.GetElementType());
                }

                if (type.IsGenericType)
                {
                    Type definition = type.GetGenericTypeDefinition();
                    // Any other generic is refused, Dictionary<string,int> or a generic type from
                    // the application's own assembly alike.
                    if (definition != typeof(List<>) && definition != typeof(Nullable<>))
                    {
                        return false;
                    }
                    return type.GetGenericArguments().All(IsAllowed);
                }

                // Every non-generic type in the assembly that holds ModelEvent passes, including
                // its enums such as list_event_repeat.
                if (type.Assembly == typeof(ModelEvent).Assembly)
                {
                    return true;
                }

                return type.IsPrimitive
                    || type == typeof(string)
                    || type == typeof(DateTime)
                    || type == typeof(TimeSpan)
                    || type == typeof(decimal)
                    || type == typeof(Guid);
            }
        }
    }
}
