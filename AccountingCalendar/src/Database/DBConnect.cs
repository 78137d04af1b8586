/*
 * Keeps the calendar's events, tasks and holidays in one SQLite file in the user's roaming data
 * folder, through a static class that every caller shares. The static constructor runs once: it
 * copies the database shipped beside the executable on first run, builds the shared connection and
 * creates any missing tables. Most methods open that shared connection, run their statements and
 * close it in a finally block, so it is closed between calls; GetEvents and GetHolidays open a
 * connection of their own instead. On a SQLiteException most methods show a message box, log a
 * fatal entry and rethrow. Event writes can open a NotifyWindow, an event delete closes the
 * matching one, and task writes keep the in-memory App.Tasks list in step with the table.
 */
using AccountingCalendar.Models;
using AccountingCalendar.Windows;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace AccountingCalendar.Database
{
    /// <summary>
    /// Connect to database for applications
    /// </summary>
    public static class DBConnect
    {
        /// <summary>
        /// Holds only the database file path, not a full connection string; Initialize, GetEvents
        /// and GetHolidays each place it after "Data Source=" in the connection string they build.
        /// </summary>
        private static string connectionString;
        /// <summary>
        /// Goes into every connection string built here, so the shared connection and the per-call
        /// connections all open the file with the same password.
        /// </summary>
        private const string password = "<database-password>";

        /// <summary>
        /// Created once by the static constructor and reused by most methods. Several methods call
        /// Open without checking the state first, so they expect it closed on entry; each method's
        /// finally block closes it again to keep that true for the next call.
        /// </summary>
        private static SQLiteConnection connection;

        /// <summary>
        /// Runs once, before the first use of any member. Exceptions from Initialize and
        /// CreateTables are caught and dropped here. A failure in File.Copy is outside the try, so
        /// it surfaces as a TypeInitializationException on first use, and the class cannot be used
        /// after that.
        /// </summary>
        static DBConnect()
        {
            var appData = AppDataStorage.UserRoamingDataFolder;
            var databaseName = "database.sqlite";
            // The user's working copy is "database.sqlite" directly inside the roaming data
            // folder.
            var dbUserPath = Path.Combine(appData, databaseName);
            var isDbExists = File.Exists(dbUserPath);

            // The copy happens only when no user file exists yet. Later starts keep the user's
            // file, so data saved earlier is not replaced by the shipped copy.
            if (!isDbExists)
            {
                // The source is the file of the same name in the folder of the executing assembly.
                // File.Copy without overwrite would throw if the target existed, which the check
                // above rules out.
                var appDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                var dbPath = Path.Combine(appDirectory, databaseName);

                File.Copy(dbPath, dbUserPath);
            }

            // From here on every connection points at the user's copy, never at the shipped file.
            connectionString = dbUserPath;

            try
            {
                // Initialize has to run first because CreateTables works on the connection it
                // creates.
                Initialize(connectionString, password);
                CreateTables();
            }
            catch (Exception)
            {

            }
        }

        private static void Initialize(string database, string password)
        {
            // Only builds the connection object. The file is not opened until a caller calls Open.
            connection = new SQLiteConnection($"Data Source={database};Version=3;Password={password};Read Only=False");
            connection.StateChange += Connection_StateChange;
        }

        /// <summary>
        /// Creates the tables the other methods read and write where the database lacks them, as the
        /// empty file shipped beside the executable does.
        /// </summary>
        private static void CreateTables()
        {
            // Every statement is CREATE TABLE IF NOT EXISTS, so this runs at each start without
            // changing tables or rows that already exist.
            try
            {
                connection.Open();

                SQLiteCommand command = connection.CreateCommand();
                // Dates are TEXT columns. Events and holidays store them as yyyy-MM-dd, and tasks
                // store "yyyy-MM-dd HH:mm:ss" or NULL. tasks.is_completed has no NOT NULL, which
                // is why the task readers check it for DBNull.
                command.CommandText =
                    @"CREATE TABLE IF NOT EXISTS events (
                        id INTEGER PRIMARY KEY AUTOINCREMENT,
                        event_date TEXT NOT NULL,
                        header_ua TEXT,
                        header_ru TEXT,
                        text_ua TEXT,
                        text_ru TEXT,
                        is_manually_added INTEGER NOT NULL DEFAULT 0,
                        event_type INTEGER NOT NULL,
                        event_repeat INTEGER NOT NULL,
                        remind_date TEXT);
                      CREATE TABLE IF NOT EXISTS tasks (
                        id INTEGER PRIMARY KEY AUTOINCREMENT,
                        name TEXT,
                        task_type INTEGER NOT NULL,
                        date_complete TEXT,
                        comment TEXT,
                        is_completed INTEGER);
                      CREATE TABLE IF NOT EXISTS holidays (
                        id INTEGER PRIMARY KEY AUTOINCREMENT,
                        date TEXT NOT NULL,
                        header_ua TEXT,
                        header_ru TEXT);";
                // One ExecuteNonQuery runs all three semicolon-separated statements in order.
                command.ExecuteNonQuery();
            }
            finally
            {
                // Leaves the shared connection closed, because the methods below open it without
                // checking.
                connection.Close();
            }
        }

        private static void Connection_StateChange(object sender, StateChangeEventArgs e)
        {
        }

        /// <summary>
        /// Returns every event row as a ModelEvent, in whatever order SQLite returns them, with no
        /// filter. It uses a fresh connection and never touches the shared one or its state.
        /// </summary>
        public static List<ModelEvent> GetEvents()
        {
            var events = new List<ModelEvent>();

            SQLiteConnection localConnection = null;
            try
            {
                // Same connection string as Initialize, built again for a connection owned only by
                // this call.
                localConnection = new SQLiteConnection($"Data Source={connectionString};Version=3;Password={password};Read Only=False");

                if (localConnection.State != ConnectionState.Open)
                    localConnection.Open();

                SQLiteCommand command = localConnection.CreateCommand();
                // The column aliases are the keys the reader indexer looks up below, so any rename
                // has to change both places.
                string sqlSelect =
                    @"SELECT events.id as ID, 
                     events.event_date as EVENT_DATE,
                     events.header_ua AS HEADER_UA,
                     events.header_ru AS HEADER_RU,
                     events.text_ru AS TEXT_RU, 
                     events.text_ua AS TEXT_UA,
                     events.is_manually_added as IS_MANUALLY_ADDED,
                     events.event_type as EVENT_TYPE,
                     events.event_repeat as EVENT_REPEAT,
                     events.remind_date as REMIND_DATE
                     FROM events;";

                command.CommandText = sqlSelect;
                // Disposing the command and its reader finalizes their statements before the
                // connection closes.
                using (command)
                using (var reader = command.ExecuteReader())
                while (reader.Read())
                {
                    // Only a stored 1 counts as manually added; any other number reads as false.
                    bool isManuallyAdded = Convert.ToInt32(reader["IS_MANUALLY_ADDED"]) == 1;
                    // Convert.ToDateTime parses the stored text, so "yyyy-MM-dd" becomes midnight
                    // of that day. The two integer columns are cast straight to the enums without
                    // checking that the value is defined.
                    var evnt = new ModelEvent(Convert.ToDateTime(reader["EVENT_DATE"]),
                                              reader["HEADER_UA"].ToString(),
                                              reader["HEADER_RU"].ToString(),
                                              reader["TEXT_UA"].ToString(),
                                              reader["TEXT_RU"].ToString(),
                                              isManuallyAdded,
                                              (list_event_type)Convert.ToInt32(reader["EVENT_TYPE"]),
                                              (list_event_repeat)Convert.ToInt32(reader["EVENT_REPEAT"]),
                                              Convert.ToDateTime(reader["REMIND_DATE"]),
                                              Convert.ToInt32(reader["ID"]));

                    if (evnt != null)
                        events.Add(evnt);
                }
            }
            catch (SQLiteException ex)
            {
                // The user sees the message and stack trace and the log gets the SQLite error
                // code. The exception is then rethrown, so the caller still has to handle it after
                // the finally block closes the connection.
                MessageBox.Show(ex.Message + "\n" + ex.StackTrace);
                App.log.Log(NLog.LogLevel.Fatal, $"{ex.Message}\nError code: {ex.ErrorCode}\n{ex.StackTrace}");
                throw ex;
            }
            finally
            {
                localConnection.Close();
            }
            return events;
        }

        /// <summary>
        /// Returns events whose event_date falls between the two days, including both ends. Only
        /// the date part of each argument is used.
        /// </summary>
        public static List<ModelEvent> GetEventsRange(DateTime dateStart, DateTime dateEnd)
        {
            var events = new List<ModelEvent>();

            try
            {
                // Opened without a state check, so this relies on the shared connection being
                // closed on entry.
                connection.Open();

                SQLiteCommand command = connection.CreateCommand();
                // The comparison is between strings. It matches dates because yyyy-MM-dd text
                // sorts in calendar order. For example, a start on the 1st and an end on the 31st
                // of a month return events on both of those days. A stored value that carried a
                // time on the end day would sort after the bare end date and be left out; AddEvent
                // and UpdateEvent store the date alone.
                string sqlSelect =
                    @"SELECT events.id as ID, 
                     events.event_date as EVENT_DATE,
                     events.header_ua AS HEADER_UA,
                     events.header_ru AS HEADER_RU,
                     events.text_ru AS TEXT_RU, 
                     events.text_ua AS TEXT_UA,
                     events.is_manually_added as IS_MANUALLY_ADDED,
                     events.event_type as EVENT_TYPE,
                     events.event_repeat as EVENT_REPEAT,
                     events.remind_date as REMIND_DATE
                     FROM events WHERE events.event_date BETWEEN '" + dateStart.ToString("yyyy-MM-dd") + "' AND '" + dateEnd.ToString("yyyy-MM-dd") + "';";

                command.CommandText = sqlSelect;
                using (command)
                using (var reader = command.ExecuteReader())
                while (reader.Read())
                {
                    bool isManuallyAdded = Convert.ToInt32(reader["IS_MANUALLY_ADDED"]) == 1;
                    var evnt = new ModelEvent(Convert.ToDateTime(reader["EVENT_DATE"]),
                                              reader["HEADER_UA"].ToString(),
                                              reader["HEADER_RU"].ToString(),
                                              reader["TEXT_UA"].ToString(),
                                              reader["TEXT_RU"].ToString(),
                                              isManuallyAdded,
                                              (list_event_type)Convert.ToInt32(reader["EVENT_TYPE"]),
                                              (list_event_repeat)Convert.ToInt32(reader["EVENT_REPEAT"]),
                                              Convert.ToDateTime(reader["REMIND_DATE"]),
                                              Convert.ToInt32(reader["ID"]));

                    if (evnt != null)
                        events.Add(evnt);
                }
            }
            catch (SQLiteException ex)
            {
                MessageBox.Show(ex.Message + "\n" + ex.StackTrace);
                App.log.Log(NLog.LogLevel.Fatal, $"{ex.Message}\n{ex.StackTrace}");
                throw ex;
            }
            finally
            {
                connection.Close();
            }
            return events;
        }

        /// <summary>
        /// Returns only rows whose is_manually_added column is 1, which AddEvent writes when the
        /// model's flag is true.
        /// </summary>
        public static List<ModelEvent> GetEventsManuallyAdded()
        {
            var events = new List<ModelEvent>();

            try
            {
                connection.Open();

                SQLiteCommand command = connection.CreateCommand();

                string sqlSelect =
                  @"SELECT events.id as ID, 
                     events.event_date as EVENT_DATE,
                     events.header_ua AS HEADER_UA,
                     events.header_ru AS HEADER_RU,
                     events.text_ru AS TEXT_RU, 
                     events.text_ua AS TEXT_UA,
                     events.is_manually_added as IS_MANUALLY_ADDED,
                     events.event_type as EVENT_TYPE,
                     events.event_repeat as EVENT_REPEAT,
                     events.remind_date as REMIND_DATE
                     FROM events WHERE events.is_manually_added = 1";

                command.CommandText = sqlSelect;
                using (command)
                using (var reader = command.ExecuteReader())
                while (reader.Read())
                {
                    bool isManuallyAdded = Convert.ToInt32(reader["IS_MANUALLY_ADDED"]) == 1;
                    var evnt = new ModelEvent(Convert.ToDateTime(reader["EVENT_DATE"]),
                                              reader["HEADER_UA"].ToString(),
                                              reader["HEADER_RU"].ToString(),
                                              reader["TEXT_UA"].ToString(),
                                              reader["TEXT_RU"].ToString(),
                                              isManuallyAdded,
                                              (list_event_type)Convert.ToInt32(reader["EVENT_TYPE"]),
                                              (list_event_repeat)Convert.ToInt32(reader["EVENT_REPEAT"]),
                                              Convert.ToDateTime(reader["REMIND_DATE"]),
                                              Convert.ToInt32(reader["ID"]));

                    if (evnt != null)
                        events.Add(evnt);
                }
            }
            catch (SQLiteException ex)
            {
                MessageBox.Show(ex.Message + "\n" + ex.StackTrace);
                App.log.Log(NLog.LogLevel.Fatal, $"{ex.Message}\n{ex.StackTrace}");
                throw ex;
            }
            finally
            {
                connection.Close();
            }
            return events;
        }

        /// <summary>
        /// Deletes every manually added event in one statement and returns nothing. Open
        /// NotifyWindows for those events are not closed here, unlike in DeleteEvent.
        /// </summary>
        public static void DeleteEventsManuallyAdded()
        {
            try
            {
                if (connection.State == ConnectionState.Closed)
                    connection.Open();

                SQLiteCommand command = connection.CreateCommand();
                string sqlDelete = "DELETE FROM events WHERE events.is_manually_added = 1;";

                command.CommandText = sqlDelete;
                // Runs the delete only if the open succeeded. An open that failed without throwing
                // leaves the table unchanged.
                if (connection.State == ConnectionState.Open) command.ExecuteNonQuery();
            }
            catch (SQLiteException ex)
            {
                MessageBox.Show(ex.Message + "\n" + ex.StackTrace);
                App.log.Log(NLog.LogLevel.Fatal, $"{ex.Message}\n{ex.StackTrace}");
                throw ex;
            }
            finally
            {
                connection.Close();
            }
        }

        /// <summary>
        /// Deletes every event whose is_manually_added column is 0, the column's default, and
        /// leaves the manually added ones in place.
        /// </summary>
        public static void DeleteEventsNotManuallyAdded()
        {
            try
            {
                if (connection.State == ConnectionState.Closed)
                    connection.Open();

                SQLiteCommand command = connection.CreateCommand();
                string sqlDelete = "DELETE FROM events WHERE events.is_manually_added = 0;";

                command.CommandText = sqlDelete;
                if (connection.State == ConnectionState.Open) command.ExecuteNonQuery();
            }
            catch (SQLiteException ex)
            {
                // This method shows no message and writes no log entry before rethrowing, so
                // reporting the error is left to the caller.
                throw ex;
            }
            finally
            {
                connection.Close();
            }
        }

        /// <summary>
        /// Inserts the event and returns its new row id. It returns -1 when the connection is not
        /// open at the execute step, because the insert is then skipped and control reaches the end
        /// of the method.
        /// </summary>
        public static long AddEvent(ModelEvent modelEvent)
        {
            try
            {
                if (connection.State != ConnectionState.Open)
                    connection.Open();

                SQLiteCommand command = connection.CreateCommand();
                // SQLite has no boolean type, so the flag is stored as 1 or 0 to match what the
                // readers compare against.
                var manuallyAdded = (modelEvent.is_manually_added ? 1 : 0);

                // DBNull.Value.ToString() gives the empty string, so this starting value stores ""
                // in remind_date rather than SQL NULL.
                var reminder = DBNull.Value.ToString();
                if (modelEvent.remind_date != null)
                    reminder = modelEvent.remind_date.ToString("yyyy-MM-dd");

                string sqlInsert = $"INSERT INTO events (" +
                    $"event_date, " +
                    $"header_ua, " +
                    $"header_ru, " +
                    $"text_ua, " +
                    $"text_ru, " +
                    $"is_manually_added, " +
                    $"event_type, " +
                    $"event_repeat, " +
                    $"remind_date " +
                    $") VALUES(@event_date, @header_ua, @header_ru, @text_ua, @text_ru, @is_manually_added, @event_type, @event_repeat, @remind_date);";

                command.CommandText = sqlInsert;
                // Stored as yyyy-MM-dd with no time part, which keeps the text comparison in
                // GetEventsRange by whole days.
                command.Parameters.AddWithValue("@event_date", modelEvent.event_date.ToString("yyyy-MM-dd"));
                command.Parameters.AddWithValue("@header_ua", modelEvent.header_ua);
                command.Parameters.AddWithValue("@header_ru", modelEvent.header_ru);
                command.Parameters.AddWithValue("@text_ua", modelEvent.text_ua);
                command.Parameters.AddWithValue("@text_ru", modelEvent.text_ru);
                command.Parameters.AddWithValue("@is_manually_added", manuallyAdded);
                command.Parameters.AddWithValue("@event_type", (int)modelEvent.event_type);
                command.Parameters.AddWithValue("@event_repeat", (int)modelEvent.event_repeat);
                command.Parameters.AddWithValue("@remind_date", reminder);
                if (connection.State == ConnectionState.Open)
                {
                    command.ExecuteNonQuery();
                    // The parameters are cleared so the same command object can run the
                    // parameter-free id query next.
                    command.Parameters.Clear();
                    // last_insert_rowid() is per connection, so it has to run on this connection
                    // before the finally block closes it. SQLite returns it as an Int64, hence the
                    // cast to long.
                    string sqlLastId = "select last_insert_rowid()";
                    command.CommandText = sqlLastId;
                    return (long)command.ExecuteScalar();
                }
            }
            catch (SQLiteException ex)
            {
                MessageBox.Show(ex.Message + "\n" + ex.StackTrace);
                App.log.Log(NLog.LogLevel.Fatal, $"{ex.Message}\n{ex.StackTrace}");
                throw ex;
            }
            finally
            {
                // A finally block runs after the return above and after an exception. So the
                // connection is closed and the reminder check is made whether the insert succeeded
                // or failed.
                connection.Close();

                // Today at midnight, so the comparisons below count whole days. For example, with
                // a reminder on the 10th and the event on the 15th, the window shows on the 10th
                // through the 15th and not on the 16th.
                var now = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);

                if (now >= modelEvent.remind_date && now <= modelEvent.event_date)
                {
                    // The window is built through the application dispatcher. That lets AddEvent
                    // be called off the UI thread, because WPF windows must be created on the UI
                    // thread.
                    App.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        var elementWindow = new NotifyWindow(modelEvent);
                        elementWindow.Show();
                    }));
                }
            }
            return -1;
        }

        /// <summary>
        /// Overwrites every column of the row whose id equals modelEvent.Id. An id that matches no
        /// row updates nothing and raises no error.
        /// </summary>
        public static void UpdateEvent(ModelEvent modelEvent)
        {
            try
            {
                if (connection.State == ConnectionState.Closed)
                    connection.Open();

                SQLiteCommand command = connection.CreateCommand();
                var manuallyAdded = (modelEvent.is_manually_added ? 1 : 0);
                var reminder = DBNull.Value.ToString();
                if (modelEvent.remind_date != null)
                    reminder = modelEvent.remind_date.ToString("yyyy-MM-dd");

                // This statement uses the same parameter names and value formats as the insert in
                // AddEvent, so a row round-trips unchanged.
                string sqlUpdate = $"UPDATE events SET event_date = @event_date, header_ua = @header_ua, header_ru = @header_ru, text_ua = @text_ua, text_ru = @text_ru, is_manually_added = @is_manually_added,event_type = @event_type,event_repeat = @event_repeat,remind_date = @remind_date WHERE id = @id";

                command.CommandText = sqlUpdate;
                command.Parameters.AddWithValue("@event_date", modelEvent.event_date.ToString("yyyy-MM-dd"));
                command.Parameters.AddWithValue("@header_ua", modelEvent.header_ua);
                command.Parameters.AddWithValue("@header_ru", modelEvent.header_ru);
                command.Parameters.AddWithValue("@text_ua", modelEvent.text_ua);
                command.Parameters.AddWithValue("@text_ru", modelEvent.text_ru);
                command.Parameters.AddWithValue("@is_manually_added", manuallyAdded);
                command.Parameters.AddWithValue("@event_type", (int)modelEvent.event_type);
                command.Parameters.AddWithValue("@event_repeat", (int)modelEvent.event_repeat);
                command.Parameters.AddWithValue("@remind_date", reminder);
                command.Parameters.AddWithValue("@id", modelEvent.Id);
                if (connection.State == ConnectionState.Open) command.ExecuteNonQuery();
            }
            catch (SQLiteException ex)
            {
                MessageBox.Show(ex.Message + "\n" + ex.StackTrace);
                App.log.Log(NLog.LogLevel.Fatal, $"{ex.Message}\n{ex.StackTrace}");
                throw ex;
            }
            finally
            {
                connection.Close();

                var now = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);

                if (now >= modelEvent.remind_date && now <= modelEvent.event_date)
                {
                    // Unlike in AddEvent, the window is created directly, so UpdateEvent has to be
                    // called on the UI thread.
                    var elementWindow = new NotifyWindow(modelEvent);
                    elementWindow.Show();
                }
            }
        }

        /// <summary>
        /// Deletes the event row by id, then closes any open NotifyWindow that shows the same
        /// event.
        /// </summary>
        public static void DeleteEvent(ModelEvent modelEvent)
        {
            try
            {
                if (connection.State == ConnectionState.Closed)
                    connection.Open();

                SQLiteCommand command = connection.CreateCommand();

                // The id is an integer and is joined straight into the SQL text.
                string sqlDelete = "DELETE FROM events WHERE events.id = " + modelEvent.Id + ";";

                command.CommandText = sqlDelete;
                if (connection.State == ConnectionState.Open) command.ExecuteNonQuery();
            }
            catch (SQLiteException ex)
            {
                MessageBox.Show(ex.Message + "\n" + ex.StackTrace);
                App.log.Log(NLog.LogLevel.Fatal, $"{ex.Message}\n{ex.StackTrace}");
                throw ex;
            }
            finally
            {
                connection.Close();

                // Looks through WindowConnector.WindowsNotify for a window whose ModelBase is a
                // ModelEvent with the same Id. Cast<NotifyWindow> expects every entry in that
                // collection to be a NotifyWindow. The search runs in finally, so it happens even
                // if the delete threw.
                var elementWindow = WindowConnector.WindowsNotify.Cast<NotifyWindow>().Where(n => n.ModelBase is ModelEvent && (n.ModelBase as ModelEvent).Id.Equals(modelEvent.Id)).FirstOrDefault();

                // FirstOrDefault gives null when no window is open for the event, and then nothing
                // is closed.
                if (elementWindow != null)
                    elementWindow.StartClosing();
            }
        }

        /// <summary>
        /// Get list of tasks
        /// </summary>
        /// <returns></returns>
        public static DataTable GetTasks()
        {
            // The columns are typed ahead of time, so the values added per row below must convert
            // to int, string, DateTime and bool in this order.
            var dt = new DataTable();
            dt.Columns.AddRange(new DataColumn[] { new DataColumn("id", typeof(int)), new DataColumn("name", typeof(string)), new DataColumn("task_type", typeof(int)), new DataColumn("date_complete", typeof(DateTime)), new DataColumn("comment", typeof(string)), new DataColumn("is_completed", typeof(bool)) });

            try
            {
                connection.Open();

                SQLiteCommand command = connection.CreateCommand();
                // SELECT * has its columns read by name below, so changing the column order in the
                // table does not affect this method.
                string sqlSelect = $"SELECT * FROM tasks";

                command.CommandText = sqlSelect;
                using (command)
                using (var reader = command.ExecuteReader())
                while (reader.Read())
                {
                    if (reader.HasRows)
                    {
                        // default for DateTime? is null. Both SQL NULL and empty text give "" from
                        // ToString(), so either one leaves the completion date null.
                        DateTime? taskDateComplete = default;
                        if (!string.IsNullOrEmpty(reader["date_complete"].ToString()))
                            taskDateComplete = Convert.ToDateTime(reader["date_complete"]);

                        // Проверка на null для is_completed
                        int isCompletedOrdinal = reader.GetOrdinal("is_completed");
                        // A NULL is_completed reads as false rather than throwing; only a stored 1
                        // reads as true.
                        bool taskIsCompleted = !reader.IsDBNull(isCompletedOrdinal) && Convert.ToInt32(reader["is_completed"]) == 1;

                        // Values are added by position, and the order has to match the column
                        // order defined at the top of the method.
                        dt.Rows.Add(
                            Convert.ToInt32(reader["id"].ToString()),
                            reader["name"].ToString(),
                            Convert.ToInt32(reader["task_type"].ToString()),
                            taskDateComplete,
                            reader["comment"].ToString(),
                            taskIsCompleted
                        );
                    }
                }
            }
            catch (SQLiteException ex)
            {
                MessageBox.Show(ex.Message + "\n" + ex.StackTrace);
                App.log.Log(NLog.LogLevel.Fatal, $"{ex.Message}\n{ex.StackTrace}");
                throw ex;
            }
            finally
            {
                connection.Close();
            }
            return dt;
        }

        /// <summary>
        /// Get list of tasks
        /// </summary>
        /// <returns></returns>
        public static List<ModelTask> GetTasksList()
        {
            // Reads the same rows as GetTasks but builds ModelTask objects instead of a DataTable.
            var list = new List<ModelTask>();

            try
            {
                connection.Open();

                SQLiteCommand command = connection.CreateCommand();
                string sqlSelect = $"SELECT * FROM tasks";

                command.CommandText = sqlSelect;
                using (command)
                using (var reader = command.ExecuteReader())
                while (reader.Read())
                {
                    if (reader.HasRows)
                    {
                        DateTime? taskDateComplete = default;
                        if (!string.IsNullOrEmpty(reader["date_complete"].ToString()))
                            taskDateComplete = Convert.ToDateTime(reader["date_complete"]);

                        // Проверка на null для is_completed
                        int isCompletedOrdinal = reader.GetOrdinal("is_completed");
                        bool taskIsCompleted = !reader.IsDBNull(isCompletedOrdinal) && Convert.ToInt32(reader["is_completed"]) == 1;

                        var task = new ModelTask(
                            reader["name"].ToString(),
                            (TaskEnum)Enum.Parse(typeof(TaskEnum), reader["task_type"].ToString()),
                            taskDateComplete,
                            reader["comment"].ToString(),
                            taskIsCompleted,
                            Convert.ToInt32(reader["id"].ToString())
                        );

                        list.Add(task);
                    }
                }
            }
            catch (SQLiteException ex)
            {
                MessageBox.Show(ex.Message + "\n" + ex.StackTrace);
                App.log.Log(NLog.LogLevel.Fatal, $"{ex.Message}\n{ex.StackTrace}");
                throw ex;
            }
            finally
            {
                connection.Close();
            }
            return list;
        }

        /// <summary>
        /// Add task
        /// </summary>
        /// <param name="modelTask"></param>
        /// <returns></returns>
        public static long AddTask(ModelTask modelTask)
        {
            // Inserts the task, writes the new id back into modelTask.Id and appends the task to
            // App.Tasks, so callers should not add it to that list themselves.
            try
            {
                connection.Open();

                SQLiteCommand command = connection.CreateCommand();
                string sqlInsert = $"INSERT INTO tasks " +
                    $"(name, task_type, date_complete, comment, is_completed) " +
                    $"VALUES (@name, @task_type, @date_complete, @comment, @is_completed);";

                command.CommandText = sqlInsert;
                command.Parameters.AddWithValue("@name", modelTask.Name);
                command.Parameters.AddWithValue("@task_type", (int)modelTask.Type);
                // A completion date is stored with its time as "yyyy-MM-dd HH:mm:ss"; a missing
                // one is stored as SQL NULL.
                command.Parameters.AddWithValue("@date_complete", modelTask.DateComplete != null ? (object)modelTask.DateComplete.Value.ToString("yyyy-MM-dd HH:mm:ss") : DBNull.Value);
                command.Parameters.AddWithValue("@comment", modelTask.Comment);
                command.Parameters.AddWithValue("@is_completed", modelTask.IsCompleted ? 1 : 0);
                command.ExecuteNonQuery();
                command.Parameters.Clear();
                string sqlLastId = "select last_insert_rowid()";
                command.CommandText = sqlLastId;
                // Reads the id on the same connection as the insert, before the finally block
                // closes it.
                var taskId = (long)command.ExecuteScalar();

                // The row id is a long but ModelTask.Id is an int; Convert.ToInt32 throws
                // OverflowException if the id does not fit.
                modelTask.Id = Convert.ToInt32(taskId);
                // The in-memory list changes only after the insert has succeeded. If the insert
                // threw, control never reaches this line.
                App.Tasks.Add(modelTask);
                return taskId;
            }
            catch (SQLiteException ex)
            {
                MessageBox.Show(ex.Message + "\n" + ex.StackTrace);
                App.log.Log(NLog.LogLevel.Fatal, $"{ex.Message}\n{ex.StackTrace}");
                throw ex;
            }
            finally
            {
                connection.Close();
            }
        }

        /// <summary>
        /// Update task
        /// </summary>
        /// <param name="modelTask"></param>
        public static void UpdateTask(ModelTask modelTask)
        {
            try
            {
                connection.Open();
                SQLiteCommand command = connection.CreateCommand();

                string sqlUpdate = $"UPDATE tasks SET name = @name, task_type = @task_type,date_complete = @date_complete,comment = @comment, is_completed = @is_completed WHERE id = @id;";

                command.CommandText = sqlUpdate;
                command.Parameters.AddWithValue("@name", modelTask.Name);
                command.Parameters.AddWithValue("@task_type", (int)modelTask.Type);
                command.Parameters.AddWithValue("@date_complete", modelTask.DateComplete != null ? (object)modelTask.DateComplete.Value.ToString("yyyy-MM-dd HH:mm:ss") : DBNull.Value);
                command.Parameters.AddWithValue("@comment", modelTask.Comment);
                command.Parameters.AddWithValue("@is_completed", modelTask.IsCompleted ? 1 : 0);
                command.Parameters.AddWithValue("@id", modelTask.Id);
                command.ExecuteNonQuery();
                // The match is by Id, not by reference. If no entry in App.Tasks has that Id, the
                // list is left unchanged.
                var task = App.Tasks.Where(t => t.Id == modelTask.Id).FirstOrDefault();
                // Replacing by index keeps the task's position in App.Tasks.
                if (task != null)
                    App.Tasks[App.Tasks.IndexOf(task)] = modelTask;
            }
            catch (SQLiteException ex)
            {
                MessageBox.Show(ex.Message + "\n" + ex.StackTrace);
                App.log.Log(NLog.LogLevel.Fatal, $"{ex.Message}\n{ex.StackTrace}");
                throw ex;
            }
            finally
            {
                connection.Close();
            }
        }

        /// <summary>
        /// Delete task
        /// </summary>
        /// <param name="modelTask"></param>
        public static void DeleteTask(ModelTask modelTask)
        {
            try
            {
                connection.Open();
                DbCommand command = connection.CreateCommand();

                string sqlDelete = $"DELETE FROM tasks WHERE id = {modelTask.Id};";

                command.CommandText = sqlDelete;
                command.ExecuteNonQuery();
                // The entry is found by Id, so a different object that holds the same Id still has
                // the list entry removed.
                var elementRemove = App.Tasks.Where(t => t.Id == modelTask.Id).FirstOrDefault();
                if (elementRemove != null)
                    App.Tasks.Remove(elementRemove);
            }
            catch (SQLiteException ex)
            {
                MessageBox.Show(ex.Message + "\n" + ex.StackTrace);
                App.log.Log(NLog.LogLevel.Fatal, $"{ex.Message}\n{ex.StackTrace}");
                throw ex;
            }
            finally
            {
                connection.Close();
            }
        }

        /// <summary>
        /// Converts an image to an Array of bytes.
        /// </summary>
        /// <param name="imageIn">
        /// The <seealso cref="System.Drawing.Image"/> to convert.
        /// </param>
        /// <returns>
        /// The <see cref="T:byte[]"/>.
        /// </returns>
        public static byte[] ImageToByteArray(System.Drawing.Image imageIn)
        {
            // Writes the image in its own RawFormat into memory and returns the bytes. It never
            // touches the database.
            using (var ms = new MemoryStream())
            {
                imageIn.Save(ms, imageIn.RawFormat);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Returns every holiday row. Like GetEvents, it uses its own connection rather than the
        /// shared one.
        /// </summary>
        public static List<ModelHoliday> GetHolidays()
        {
            var holidays = new List<ModelHoliday>();

            SQLiteConnection localConnection = null;
            try
            {
                localConnection = new SQLiteConnection($"Data Source={connectionString};Version=3;Password={password};Read Only=False");

                if (localConnection.State != ConnectionState.Open)
                    localConnection.Open();

                SQLiteCommand command = localConnection.CreateCommand();
                string sqlSelect =
                    @"SELECT *FROM holidays;";

                command.CommandText = sqlSelect;
                using (command)
                using (var reader = command.ExecuteReader())
                while (reader.Read())
                {
                    // The date text is parsed to midnight of that day. Missing headers come back
                    // as empty strings, because DBNull.ToString() gives "".
                    var holiday = new ModelHoliday(Convert.ToDateTime(reader["date"]),
                                                   reader["header_ua"].ToString(),
                                                   reader["header_ru"].ToString(),
                                                   Convert.ToInt32(reader["id"]));

                    if (holiday != null)
                        holidays.Add(holiday);
                }
            }
            catch (SQLiteException ex)
            {
                MessageBox.Show(ex.Message + "\n" + ex.StackTrace);
                App.log.Log(NLog.LogLevel.Fatal, $"{ex.Message}\n{ex.StackTrace}");
                throw ex;
            }
            finally
            {
                localConnection.Close();
            }
            return holidays;
        }

        /// <summary>
        /// Empties the holidays table completely. Because the table uses AUTOINCREMENT, SQLite does
        /// not reuse the old ids, so holidays added afterwards get higher ids.
        /// </summary>
        public static void ClearHolidays()
        {
            try
            {
                connection.Open();
                DbCommand command = connection.CreateCommand();

                string sqlDelete = $"DELETE FROM holidays;";

                command.CommandText = sqlDelete;
                command.ExecuteNonQuery();
            }
            catch (SQLiteException ex)
            {
                MessageBox.Show(ex.Message + "\n" + ex.StackTrace);
                App.log.Log(NLog.LogLevel.Fatal, $"{ex.Message}\n{ex.StackTrace}");
                throw ex;
            }
            finally
            {
                connection.Close();
            }
        }

        /// <summary>
        /// Inserts one holiday and returns its new row id, read on the same connection before it is
        /// closed.
        /// </summary>
        public static long AddHoliday(ModelHoliday modelHoliday)
        {
            try
            {
                connection.Open();

                SQLiteCommand command = connection.CreateCommand();


                string sqlInsert = $"INSERT INTO holidays (" +
                    $"date, " +
                    $"header_ua, " +
                    $"header_ru " +
                    $") VALUES(@date, @header_ua, @header_ru );";

                command.CommandText = sqlInsert;
                // Stored as yyyy-MM-dd, the same text format as event dates, so GetHolidays parses
                // it the same way.
                command.Parameters.AddWithValue("@date", modelHoliday.date.ToString("yyyy-MM-dd"));
                command.Parameters.AddWithValue("@header_ua", modelHoliday.header_ua);
                command.Parameters.AddWithValue("@header_ru", modelHoliday.header_ru);

                command.ExecuteNonQuery();
                command.Parameters.Clear();
                string sqlLastId = "select last_insert_rowid()";
                command.CommandText = sqlLastId;
                return (long)command.ExecuteScalar();
            }
            catch (SQLiteException ex)
            {
                MessageBox.Show(ex.Message + "\n" + ex.StackTrace);
                App.log.Log(NLog.LogLevel.Fatal, $"{ex.Message}\n{ex.StackTrace}");
                throw ex;
            }
            finally
            {
                connection.Close();
            }
        }
    }
}
