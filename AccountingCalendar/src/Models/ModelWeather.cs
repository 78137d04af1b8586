/*
 * Holds weather for one point in time: day and night temperatures, an icon string, wind speed and
 * integer humidity.
 */
using System;

namespace AccountingCalendar.Models {
    public class ModelWeather : ModelBase {
        /// <summary>
        /// Takes no id, so ModelBase is built through its parameterless constructor and no id is
        /// assigned here.
        /// </summary>
        public ModelWeather(DateTime time, double temperature_day, double temperature_night, string icon, double windSpeed, int humidity) {
            this.time = time;
            this.temperature_day = temperature_day;
            this.temperature_night = temperature_night;
            this.icon = icon;
            this.windSpeed = windSpeed;
            this.humidity = humidity;
        }

        public DateTime time { get; set; }
        public double temperature_day { get; set; }
        public double temperature_night { get; set; }
        public string icon { get; set; }
        public double windSpeed { get; set; }
        public int humidity { get; set; }
    }
}
