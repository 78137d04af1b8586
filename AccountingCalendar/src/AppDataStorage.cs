using System;
using System.IO;

namespace AccountingCalendar
{
    /// <summary>
    /// Where the program keeps the user's own files.
    /// </summary>
    public static class AppDataStorage
    {
        /// <summary>
        /// This program's folder in the user's roaming application data, created when missing. It
        /// ends with a separator, so a file name can be appended to it directly.
        /// </summary>
        public static string UserRoamingDataFolder
        {
            get
            {
                string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "AccountingCalendar");
                Directory.CreateDirectory(folder);
                return folder + Path.DirectorySeparatorChar;
            }
        }
    }
}
