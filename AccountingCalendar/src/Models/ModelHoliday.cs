/*
 * Holds a date with ua and ru header strings; the id is not stored here but passed on to the
 * ModelBase constructor.
 */
using System;


// Класс для держпразников
namespace AccountingCalendar.Models {
    public class ModelHoliday : ModelBase {
        public ModelHoliday(DateTime date, string header_ua, string header_ru, int id) : base(id) {
            this.date = date;
            this.header_ua = header_ua;
            this.header_ru = header_ru;
        }

        public DateTime date { get; set; }
        public string header_ua { get; set; }
        public string header_ru { get; set; }
    }
}
