/*
 * Decides whether a moment falls in trading hours, but only when Constant.TradeDay marks a trade
 * day.
 */
using System;

namespace BraroVel
{
    public static class StockTradingTimeHelper
    {
        private static readonly TimeSpan MorningStart = new TimeSpan(9, 25, 30);
        private static readonly TimeSpan MorningEnd = new TimeSpan(11, 30, 20);

        private static readonly TimeSpan AfternoonStart = new TimeSpan(13, 0, 00);
        private static readonly TimeSpan AfternoonEnd = new TimeSpan(15, 00, 20);

        /// <summary>
        /// Both windows include their ends: 9:25:30 to 11:30:20 and 13:00:00 to 15:00:20. Example:
        /// 11:30:10 gives true and 12:00 false; only the time of day is compared, so the date of
        /// checkTime is ignored.
        /// </summary>
        public static bool IsStockTradingTime(DateTime? checkTime = null)
        {
            DateTime time = checkTime ?? DateTime.Now;

            TimeSpan timeOfDay = time.TimeOfDay;

            if (!Constant.TradeDay) return false;

            bool isMorning = timeOfDay >= MorningStart && timeOfDay <= MorningEnd;
            bool isAfternoon = timeOfDay >= AfternoonStart && timeOfDay <= AfternoonEnd;

            return isMorning || isAfternoon;
        }
    }
}
