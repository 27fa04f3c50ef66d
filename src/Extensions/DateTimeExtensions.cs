using System;

namespace PrepaidMini.Extensions
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// Midnight of the latest startOfWeek day on or before the date.
        /// </summary>
        public static DateTime StartOfWeek(this DateTime date, DayOfWeek startOfWeek)
        {
            int days = (7 + (date.DayOfWeek - startOfWeek)) % 7;
            return date.AddDays(-days).Date;
        }
    }
}
