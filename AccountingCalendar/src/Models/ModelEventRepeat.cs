/*
 * Pairs a list_event_repeat value with its display text; the constructor sets both and they stay
 * writable afterwards.
 */
namespace AccountingCalendar.Models {
    [System.Serializable]
    public class ModelEventRepeat {
        public ModelEventRepeat(list_event_repeat type, string content) {
            Type = type;
            Content = content;
        }

        public list_event_repeat Type { get; set; }
        public string Content { get; set; }
    }
}
