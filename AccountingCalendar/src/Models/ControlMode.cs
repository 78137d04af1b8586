/*
 * Three modes whose values run from 0 in declaration order.
 */
namespace AccountingCalendar.Models
{
    public enum ControlMode
    {
        Add,
        Edit,
        View
    }
}
