/*
 * Three task categories numbered from 1, so 0 names none.
 */
namespace AccountingCalendar.Models
{
    public enum TaskEnum
    {
        Home = 1,
        Job = 2,
        Other = 3
    }
}
