/*
 * Lists report periods: today, week, month, a range or one day.
 */
namespace PrepaidMini
{
    public enum ReportType
    {
        Today,
        Week,
        Month,
        Range,
        Day
    }
}
