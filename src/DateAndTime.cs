/*
 * Computes dt2 minus dt1 in a chosen DateInterval unit, so a later dt2 gives a positive count.
 * Year, Month and Quarter compare calendar fields. The time-based units take a TimeSpan and drop
 * its fraction with Round. Only WeekOfYear uses the first day of the week, which the shorter
 * overload takes from the current culture.
 */
using System;

namespace WelroTo
{
    public class DateAndTime
    {
        public static long DateDiff(DateInterval interval, DateTime dt1, DateTime dt2)
        {
            // If no first day of week is supplied, the current culture is used to determine first day of week
            System.Globalization.DateTimeFormatInfo currentInfo = System.Globalization.DateTimeFormatInfo.CurrentInfo;
            return DateDiff(interval, dt1, dt2, currentInfo.FirstDayOfWeek);
        }

        #region GetQuarter

        /// <summary>
        /// Maps month 1 to 12 to quarter 1 to 4; anything below 1 gives 1 and above 12 gives 4.
        /// </summary>
        private static int GetQuarter(int nMonth)
        {
            if (nMonth <= 3)
            {
                return 1;
            }
            else if (nMonth <= 6)
            {
                return 2;
            }
            else if (nMonth <= 9)
            {
                return 3;
            }
            else
            {
                return 4;
            }
        }

        #endregion GetQuarter

        public static long DateDiff(DateInterval interval, DateTime dt1, DateTime dt2, DayOfWeek eFirstDayOfWeek)
        {
            if (interval == DateInterval.Year)
            {
                return dt2.Year - dt1.Year;
            }
            if (interval == DateInterval.Month)
            {
                // The day is ignored, so month 11 of one year to month 2 of the next gives (2 -
                // 11) + 12 * 1 = 3.
                return (dt2.Month - dt1.Month) + (12 * (dt2.Year - dt1.Year));
            }

            TimeSpan ts = dt2 - dt1;

            if (interval == DateInterval.Day || interval == DateInterval.DayOfYear)
            {
                return Round(ts.TotalDays);
            }
            if (interval == DateInterval.Hour)
            {
                return Round(ts.TotalHours);
            }
            if (interval == DateInterval.Minute)
            {
                return Round(ts.TotalMinutes);
            }
            if (interval == DateInterval.Second)
            {
                return Round(ts.TotalSeconds);
            }
            if (interval == DateInterval.Weekday)
            {
                return Round(ts.TotalDays / 7.0);
            }
            if (interval == DateInterval.WeekOfYear)
            {
                // Moves each date back to the start of its own week, so with Sunday first a
                // Saturday and the next Sunday are 7 days apart and count as 1 week.
                while (dt2.DayOfWeek != eFirstDayOfWeek)
                    dt2 = dt2.AddDays(-1);
                while (dt1.DayOfWeek != eFirstDayOfWeek)
                    dt1 = dt1.AddDays(-1);

                // Using only the Date parts drops the time of day, so the day count is a whole
                // multiple of 7.
                ts = dt2.Date - dt1.Date;
                return Round(ts.TotalDays/7.0);
            }
            if (interval == DateInterval.Quarter)
            {
                double nQuarter1 = GetQuarter(dt1.Month);
                double nQuarter2 = GetQuarter(dt2.Month);
                double nMonthDiff = (nQuarter2 - nQuarter1);
                double nYearDiff = 4 * (dt2.Year - dt1.Year);

                // Month 12 to month 1 of the next year gives (1 - 4) + 4 = 1.
                return Round(nMonthDiff + nYearDiff);
            }

            // Reached only for a value outside the named DateInterval members.
            return 0;
        }

        /// <summary>
        /// Cuts toward zero, so 2.9 gives 2 and -2.9 gives -2.
        /// </summary>
        private static long Round(double dVal)
        {
            if (dVal >= 0)
            {
                return (long)Math.Floor(dVal);
            }
            return (long)Math.Ceiling(dVal);
        }
    }
}

namespace WelroTo
{
    public enum DateInterval
    {
        Year,
        Month,
        Day,
        DayOfYear,
        Hour,
        Minute,
        Second,
        Weekday,
        WeekOfYear,
        Quarter
    }
}
