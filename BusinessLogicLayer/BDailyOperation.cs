using System;
using System.Collections.Generic;
using System.Linq;
using EntityLayer;

namespace BusinessLogicLayer
{
    public class BDailyOperation
    {
        /// <summary>The day's service hours of the staff: required − absent − vacation + overtime, summed.</summary>
        public int readDayHourly(string date) =>
            Convert.ToInt32(Db.Scalar("SELECT coalesce(sum(defult - absent - vacation + overtime), 0) FROM daily_operation WHERE date = $1", date));

        public List<ECalendar> readCalendar() =>
            Db.Read("SELECT * FROM calendar ORDER BY date", r => new ECalendar { id = r.Int("id"), date = r.Str("date"), time = (byte)r.Int("time") });

        /// <summary>A new date is added; a date already set is refused; an existing id gets its new hours.</summary>
        public Result calendarDaySet(ECalendar day)
        {
            if (day.id > 0)
                return Db.Execute("UPDATE calendar SET time = $2 WHERE id = $1", day.id, (short)day.time) == 1
                    ? Db.Ok("ساعت کاری روز ویرایش شد") : Db.Fail("روز پیدا نشد");
            return Db.Execute("INSERT INTO calendar (date, time) VALUES ($1, $2) ON CONFLICT (date) DO NOTHING", day.date, (short)day.time) == 1
                ? Db.Ok("روز کاری ثبت شد") : Db.Fail("این روز قبلا ثبت شده است");
        }

        /// <summary>The last date of the calendar; yesterday when it is empty, so that the next day is today.</summary>
        public string readLastDate() =>
            (string)Db.Scalar("SELECT max(date) FROM calendar") ?? Divert.addDays(PublicVariable.ToDayDate, -1);

        public List<EDailyOperation> readDailyOperation(string from, string until)
        {
            var people = new BPersonel().readAll(true).ToDictionary(p => p.id);
            return Db.Read("SELECT * FROM daily_operation WHERE date BETWEEN $1 AND $2 ORDER BY date, personel_id", r => new EDailyOperation
            {
                id = r.Int("id"),
                personel = people[r.Int("personel_id")],
                date = r.Str("date"),
                defult = r.Int("defult"),
                absent = r.Int("absent"),
                vacation = r.Int("vacation"),
                overtime = r.Int("overtime"),
                disposal = r.Int("disposal"),
                present = r.Int("present")
            }, from, until);
        }

        /// <summary>One row per active person for the date, required hours from that day of the calendar.</summary>
        public Result createDailyOperation(string date)
        {
            object time = Db.Scalar("SELECT time FROM calendar WHERE date = $1", date);
            if (time == null)
                return Db.Fail("این روز در تقویم کاری تعریف نشده است");
            int rows = Db.Execute("INSERT INTO daily_operation (personel_id, date, defult) SELECT id, $1, $2 FROM personel WHERE active ON CONFLICT (personel_id, date) DO NOTHING",
                date, Convert.ToInt32(time));
            return rows > 0 ? Db.Ok("کارکرد " + rows + " نفر برای " + date + " ایجاد شد") : Db.Fail("کارکرد این روز قبلا ایجاد شده است");
        }

        /// <summary>Changes vacation, overtime, disposal and absent only.</summary>
        public Result updateDailyOperation(EDailyOperation operation) =>
            Db.Execute("UPDATE daily_operation SET vacation = $2, overtime = $3, disposal = $4, absent = $5 WHERE id = $1",
                operation.id, operation.vacation, operation.overtime, operation.disposal, operation.absent) == 1
                ? Db.Ok("کارکرد ویرایش شد") : Db.Fail("کارکرد پیدا نشد");
    }
}
