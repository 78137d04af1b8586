/*
 * Pairs a TaskEnum value with a PathGeometry and a text, like ModelEventType but keyed by TaskEnum
 * and not marked Serializable.
 */
using System.Windows.Media;

namespace AccountingCalendar.Models {
    public class ModelTaskType {
        public ModelTaskType(TaskEnum type, PathGeometry pathGeometry, string content) {
            Type = type;
            PathGeometry = pathGeometry;
            Content = content;
        }

        public TaskEnum Type { get; set; }
        public PathGeometry PathGeometry { get; set; }
        public string Content { get; set; }
    }
}
