/*
 * Holds a task's name, TaskEnum type, optional completion date, comment and completion flag,
 * passing the id to ModelBase.
 */
using System;

namespace AccountingCalendar.Models {
    public class ModelTask : ModelBase {
        public ModelTask(string name, TaskEnum type, DateTime? dateComplete, string comment, bool isCompleted, int id) : base(id) {
            Name = name;
            Type = type;
            DateComplete = dateComplete;
            Comment = comment;
            IsCompleted = isCompleted;
        }

        public string Name { get; set; }
        public TaskEnum Type { get; set; }
        public DateTime? DateComplete { get; set; }
        public string Comment { get; set; }
        public bool IsCompleted { get; set; }
        /// <summary>
        /// The constructor does not set this, so it starts false on each new instance.
        /// </summary>
        public bool IsReminded { get; set; }
    }
}
