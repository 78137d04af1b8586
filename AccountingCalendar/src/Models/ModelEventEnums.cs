using System;

namespace AccountingCalendar.Models
{
    /// <summary>
    /// Тип повторения события, можно будет дальше расширить
    /// </summary>
    [Serializable]
    public enum list_event_repeat
    {
        /// <summary>
        /// Values start at 1, so a zero value matches no member.
        /// </summary>
        once = 1, // единичное
        monthly = 2, // ежемесячное
        yearly = 3  // ежегодное
    }

    /// <summary>
    /// Тип события, можно будет дальше расширить
    /// </summary>
    [Serializable]
    public enum list_event_type
    {
        /// <summary>
        /// Explicit values start at 1; keep existing numbers when adding types.
        /// </summary>
        holiday = 1,
        religious = 2,
        professional = 3,
        accounting = 4,
        custom = 5
    }
    /// <summary>
    /// Список моделей, на базе этих моделей генерируется справочник с преддиными примечаниями
    /// и сроками подачи отчётностей, НК.
    /// </summary>
    [Serializable]
    public enum EnumModelEventName
    {
        /// <summary>
        /// Explicit numbers start at 1; keep them fixed when extending.
        /// </summary>
        tax = 1,
        stat = 2,
        report = 3
    }
}
