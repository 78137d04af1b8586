/*
 * Two members: None is 0 and Left follows as 1.
 */
namespace AccountingCalendar
{
    public enum StickWindowEnum
    {
        None = 0,
        Left
    }
}
