/*
 * Holds one list_event_type value together with a PathGeometry and a text, all given to the
 * constructor and exposed as settable properties.
 */
using System.Windows.Media;

namespace AccountingCalendar.Models {
    [System.Serializable]
    public class ModelEventType {
        public ModelEventType(list_event_type type, PathGeometry pathGeometry, string content) {
            Type = type;
            PathGeometry = pathGeometry;
            Content = content;
        }

        public list_event_type Type { get; set; }
        public PathGeometry PathGeometry { get; set; }
        public string Content { get; set; }
    }
}
