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

        public Result setJob(Setting setting) { throw new NotImplementedException(); }

        public Result setCompanyName(string companyName) { throw new NotImplementedException(); }

        public Result setProgramDate(Setting setting) { throw new NotImplementedException(); }
    }
}
