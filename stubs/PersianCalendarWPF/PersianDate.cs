// Stand-in for the PersianCalendarWPF date library (not served): a Persian (Solar Hijri) date on
// System.Globalization.PersianCalendar, written and parsed as zero-padded yyyy/MM/dd.
using System;
using System.Globalization;

namespace PersianCalendarWPF
{
    public class PersianDate
    {
        private static readonly PersianCalendar calendar = new PersianCalendar();
        private readonly DateTime date;

        public PersianDate(DateTime date) { this.date = date.Date; }

        public static PersianDate Today => new PersianDate(DateTime.Today);

        public static PersianDate Parse(string text)
        {
            string[] parts = text.Trim().Split('/', '-');
            return new PersianDate(calendar.ToDateTime(int.Parse(parts[0]), int.Parse(parts[1]), int.Parse(parts[2]), 0, 0, 0, 0));
        }

        public PersianDate AddDays(int days) => new PersianDate(date.AddDays(days));

        public DayOfWeek DayOfWeek => date.DayOfWeek;

        public DateTime ToDateTime() => date;

        public override string ToString() =>
            calendar.GetYear(date).ToString("0000") + "/" + calendar.GetMonth(date).ToString("00") + "/" + calendar.GetDayOfMonth(date).ToString("00");
    }
}
