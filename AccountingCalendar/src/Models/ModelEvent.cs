using System;

namespace AccountingCalendar.Models {
    [System.Serializable]
    public class ModelEvent : ModelBase {
        /// <summary>
        /// Unlike the other models, this sets Id through the property instead of base(id), so
        /// ModelBase's parameterless constructor runs first.
        /// </summary>
        public ModelEvent(DateTime event_date, string header_ua, string header_ru, string text_ua, string text_ru, bool is_manually_added, list_event_type event_type, list_event_repeat event_repeat, DateTime remind_date, int id) {
            this.event_date = event_date;
            this.header_ua = header_ua;
            this.header_ru = header_ru;
            this.text_ru = text_ru;
            this.text_ua = text_ua;
            this.is_manually_added = is_manually_added;
            this.event_type = event_type;
            this.event_repeat = event_repeat;
            Id = id;
            // remind_date is not nullable, so every event carries some reminder date.
            this.remind_date = remind_date;
        }

        /// <summary>
        /// Header and text are kept once per language, with _ua and _ru variants. The constructor
        /// sets all four.
        /// </summary>
        public DateTime event_date { get; set; }
        public string header_ua { get; set; }
        public string header_ru { get; set; }
        public string text_ua { get; set; }
        public string text_ru { get; set; }

        /// <summary>
        /// Параметр, который регулирует возможность удаления из календаря. Чтобы нельзя было удалить праздники для Украины.
        /// </summary>
        public bool is_manually_added { get; set; }

        /// <summary>
        /// Тип категории
        /// </summary>
        public list_event_type event_type { get; set; }

        /// <summary>
        /// Тип повторяемости для событий по календарю
        /// </summary>
        public list_event_repeat event_repeat { get; set; }

        /// <summary>
        /// Дата, когда должно напомнить программе.
        /// </summary>
        public DateTime remind_date { get; set; }
    }
}
