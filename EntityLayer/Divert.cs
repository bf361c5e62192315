/*
 * Converts between DateTime and Persian-calendar date text, does day arithmetic on that text, and
 * turns enum values and ids into display texts. All the date helpers share one PersianCalendar.
 * shamsiToMilady is the parser that differentDate and addDays build on, and toShamsi is the
 * formatter that getDateNow and addDays build on, so date text always goes through a DateTime and
 * back. Each text helper is its own switch or conditional chain, and most end in a default branch.
 * That branch also catches any value cast from an int outside the enum's named members.
 */
using System;
using System.Globalization;
using EntityLayer.Definitions;

namespace EntityLayer
{
    /// <summary>Date helpers on the Persian calendar (zero-padded yyyy/MM/dd) and the display texts of the enums.</summary>
    public static class Divert
    {
        /// <summary>
        /// Formatting and parsing use this same calendar, so text written by toShamsi parses back
        /// to the same day in shamsiToMilady.
        /// </summary>
        private static readonly PersianCalendar calendar = new PersianCalendar();

        /// <summary>
        /// Padding keeps the text a fixed width, so year 1403, month 1, day 10 gives "1403/01/10".
        /// For four-digit years, comparing two such strings as text then orders them as dates.
        /// </summary>
        public static string toShamsi(DateTime date) =>
            calendar.GetYear(date).ToString("0000") + "/" + calendar.GetMonth(date).ToString("00") + "/" + calendar.GetDayOfMonth(date).ToString("00");

        /// <summary>
        /// Only the local date is kept; the time of day is dropped.
        /// </summary>
        public static string getDateNow() => toShamsi(DateTime.Now);

        /// <summary>
        /// HH gives a 24-hour clock, so 2:05:09 PM gives "14:05:09". The invariant culture keeps
        /// the colon separator whatever the machine's culture is.
        /// </summary>
        public static string getTimeNow() => DateTime.Now.ToString("HH:mm:ss", CultureInfo.InvariantCulture);

        /// <summary>
        /// Gives midnight of that Persian day. Input with fewer than three parts throws, as does
        /// non-numeric text or a month or day the calendar rejects. Parts beyond the third are
        /// ignored.
        /// </summary>
        public static DateTime shamsiToMilady(string date)
        {
            // Either separator is accepted, so "1403-1-10" reads the same as "1403/01/10".
            string[] parts = date.Trim().Split('/', '-');
            return calendar.ToDateTime(int.Parse(parts[0]), int.Parse(parts[1]), int.Parse(parts[2]), 0, 0, 0, 0);
        }

        /// <summary>Signed whole days from b to a.</summary>
        public static int differentDate(string a, string b) => (int)(shamsiToMilady(a) - shamsiToMilady(b)).TotalDays;

        /// <summary>
        /// Month and year rollover come from DateTime, so "1403/01/31" plus 1 gives "1403/02/01",
        /// and a negative count goes back in time.
        /// </summary>
        public static string addDays(string date, int days) => toShamsi(shamsiToMilady(date).AddDays(days));

        /// <summary>
        /// SendToEmployer has no case of its own. It and any out-of-range value take the default
        /// text.
        /// </summary>
        public static string statusRequestToString(this statusRequest s)
        {
            switch (s)
            {
                case statusRequest.New: return "ثبت اولیه";
                case statusRequest.Builded: return "منتظر پذیرش نهایی";
                case statusRequest.WaitForPlaning: return "منتظر برنامه ریزی";
                case statusRequest.PriorityPlaning: return "اولویت بندی شده";
                case statusRequest.Reject: return "رد شده";
                case statusRequest.OnTheSuspention: return "تعلیق";
                case statusRequest.WaitForPreparation: return "منتظر آماده سازی";
                case statusRequest.InPreparation: return "در حال آماده سازی";
                case statusRequest.Locked: return "قفل شده";
                case statusRequest.ReturnFromQualityControl: return "برگشت از کنترل کیفیت";
                case statusRequest.ReadyToSendToEmployer: return "آماده ارسال به کارفرما";
                case statusRequest.InProccess: return "در حال اجرا";
                default: return "ارسال شده به کارفرما";
            }
        }

        /// <summary>
        /// The Persian-named members are aliases of the values 1 and 2, so they match
        /// EmergentInTheFactory and EmergentOutOfFactory. Every other value, 0 included, gives the
        /// third text.
        /// </summary>
        public static string processTypeToString(this processType p) =>
            p == processType.ساخت ? "ساخت" : p == processType.تعمیر ? "تعمیر" : "عادی";

        /// <summary>
        /// Maps A..D to the letters N, U, H and E, so urgency 3 (C) gives "H". Normal and any value
        /// outside 1..4 give the default text.
        /// </summary>
        public static string urgencyToString(this urgency u) =>
            u == urgency.A ? "N" : u == urgency.B ? "U" : u == urgency.C ? "H" : u == urgency.D ? "E" : "عادی";

        /// <summary>
        /// Standerd has no case and falls to the default. The aliases مستندات and عکس share values
        /// with MAP and Picture, so they get those members' texts.
        /// </summary>
        public static string fileGroupToString(this fileGroup f)
        {
            switch (f)
            {
                case fileGroup.MAP: return "نقشه";
                case fileGroup.PIECE_BEFORE: return "عکس قطعه قبل از فرایند";
                case fileGroup.PIECE_DURING: return "عکس قطعه در حین فرایند";
                case fileGroup.PIECE_AFTER: return "عکس قطعه بعد از فرایند";
                case fileGroup.Picture: return "عکس";
                case fileGroup.RightLeter: return "مستند متریال";
                case fileGroup.analysePath: return "آنالیز";
                default: return "عمومی";
            }
        }

        /// <summary>
        /// Eleven texts, looked up by a 1-based id in suspentionToText.
        /// </summary>
        private static readonly string[] suspentions =
        {
            "کمبود متریال", "کمبود نیروی انسانی", "خرابی ماشین آلات", "در انتظار تایید کارفرما", "در انتظار نقشه و مدارک",
            "در انتظار برون سپاری", "تغییر اولویت", "مشکل مالی", "درخواست کارفرما", "مشکل کیفی", "سایر موارد"
        };

        /// <summary>
        /// An id of 1 gives the first text and 11 gives the last. Zero, a negative id or anything
        /// above 11 gives "" instead of throwing.
        /// </summary>
        public static string suspentionToText(int id) => id >= 1 && id <= suspentions.Length ? suspentions[id - 1] : "";

        /// <summary>
        /// New and any unnamed value give the last text.
        /// </summary>
        public static string activityStatusToString(this activityStatus s) =>
            s == activityStatus.Suspended ? "تعلیق" : s == activityStatus.Done ? "انجام شده" : s == activityStatus.Canceled ? "لغو شده" :
            s == activityStatus.Preparated ? "ارجاع به اجرا" : "جدید";

        /// <summary>
        /// New and any unnamed value give the last text.
        /// </summary>
        public static string workshopStatusToString(this workshopStatus s) =>
            s == workshopStatus.Done ? "پایان یافته" : s == workshopStatus.InProccess ? "در حال اجرا" : "منتظر اجرا";

        /// <summary>
        /// Canceled has no case of its own. It and any unnamed value take the default text.
        /// </summary>
        public static string buyServiceStatusToString(this BuyServiceStatus s)
        {
            switch (s)
            {
                case BuyServiceStatus.BuyServiceToApplicant: return "منتظر صدور حواله";
                case BuyServiceStatus.BuyServiceToManager: return "منتظر تایید مدیر";
                case BuyServiceStatus.CanceledAfterRemittance: return "حواله تایید نشد";
                case BuyServiceStatus.WaitToSendBuyServiceToPlace: return "منتظر ارسال";
                case BuyServiceStatus.SendToPlace: return "آماده ارسال به محل";
                case BuyServiceStatus.ReciveAfterSendToPlace: return "ارسال شده، منتظر دریافت";
                case BuyServiceStatus.Done: return "دریافت شده";
                default: return "لغو شده";
            }
        }

        /// <summary>
        /// None and any unnamed value give "". The aliases store, exportingorder and stay share
        /// values with InStore, WaitToRemittance and Canceled, so they get those texts.
        /// </summary>
        public static string materialStatusToString(this MaterialStatus s)
        {
            switch (s)
            {
                case MaterialStatus.WaitToStatusAndWaitForRemittance: return "منتظر بررسی انبار";
                case MaterialStatus.WaitToRemittance: return "منتظر صدور حواله";
                case MaterialStatus.ToManager: return "منتظر تایید مدیر";
                case MaterialStatus.WaitForRentmancCancel: return "لغو حواله";
                case MaterialStatus.WaitForRentmance: return "حواله تایید نشد";
                case MaterialStatus.InSupplyPlace: return "در محل تامین";
                case MaterialStatus.InStore: return "در انبار";
                case MaterialStatus.ReciveAfterCancel: return "دریافت پس از لغو";
                case MaterialStatus.Canceled: return "لغو شده";
                case MaterialStatus.Done: return "تحویل کارگاه";
                default: return "";
            }
        }

        /// <summary>
        /// Unlike the helpers above, this is not an extension method, so it is called as
        /// Divert.transportDeviceToString(d). Car and any unnamed value give the last text.
        /// </summary>
        public static string transportDeviceToString(transportDevice d)
        {
            switch (d)
            {
                case transportDevice.Pickup: return "وانت";
                case transportDevice.Truck: return "کامیون";
                case transportDevice.Trailer: return "تریلی";
                case transportDevice.Van: return "ون";
                default: return "سواری";
            }
        }

        /// <summary>
        /// A plain cast with no range check. Index 0 gives Pickup and 4 gives Car. An index of 5 or
        /// -1 gives an unnamed value, which transportDeviceToString shows as the default text.
        /// </summary>
        public static transportDevice indexTotransportDevice(int index) => (transportDevice)index;

        /// <summary>The text of an amount box grouped by thousands ("1234567" gives "1,234,567"). Every
        /// non-digit is dropped, as pasted text skips the boxes' typing filter; no digit gives "".</summary>
        public static string groupDigits(string text)
        {
            // Signs and decimal points are dropped too, so "-1,234.5" becomes "12345".
            string digits = System.Text.RegularExpressions.Regex.Replace(text, "[^0-9]", "");
            // Leading zeros vanish, so "007" gives "7". The group separator comes from the current
            // culture. Parsing through a double can lose exactness beyond about 15 significant
            // digits.
            return digits == "" ? "" : string.Format("{0:#,##0}", double.Parse(digits));
        }
    }
}
