using System;
using EntityLayer;

namespace BusinessLogicLayer
{
    public class BSetting
    {
        /// <summary>The single settings row, or null when none is stored.</summary>
        public Setting getSetting()
        {
            var list = Db.Read("SELECT company_name, is_custom_program_date, custom_program_date, manager_job_id, prepration_job_id FROM setting WHERE id = 1",
                r => new Setting
                {
                    companyName = r.Str("company_name"),
                    isCustumParogramDate = r.Bool("is_custom_program_date"),
                    customProgramDate = r.Str("custom_program_date"),
                    ManagerJobId = r.Int("manager_job_id"),
                    PreprationJobId = r.Int("prepration_job_id")
                });
            return list.Count == 0 ? null : list[0];
        }

        /// <summary>Writes the given columns of the settings row, creating the row when it is missing.</summary>
        private static Result save(string columns, string message, params object[] values)
        {
            try
            {
                Db.Execute("INSERT INTO setting (id) VALUES (1) ON CONFLICT (id) DO NOTHING");
                Db.Execute("UPDATE setting SET " + columns + " WHERE id = 1", values);
                return Db.Ok(message);
            }
            catch (Exception ex)
            {
                return Db.Fail("تنظیمات ذخیره نشد: " + ex.Message);
            }
        }

        /// <summary>Stores the manager and preparation job ids and keeps the rest.</summary>
        public Result setJob(Setting setting) =>
            save("manager_job_id = $1, prepration_job_id = $2", "مشاغل مدیر و آماده ساز ثبت شد", setting.ManagerJobId, setting.PreprationJobId);

        public Result setCompanyName(string companyName)
        {
            if (companyName == null || companyName.Trim() == "")
                return Db.Fail("نام شرکت را بنویسید");
            return save("company_name = $1", "نام شرکت ثبت شد", companyName.Trim());
        }

        /// <summary>Stores whether the program runs on a custom date, and that date.</summary>
        public Result setProgramDate(Setting setting) =>
            save("is_custom_program_date = $1, custom_program_date = $2", "تاریخ برنامه ثبت شد", setting.isCustumParogramDate, setting.customProgramDate);
    }
}
