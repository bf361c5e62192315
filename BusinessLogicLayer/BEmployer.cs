/*
 * Reads employers with their supervisors, and creates and edits employers and supervisors. readAll
 * loads both tables in two queries and groups supervisors under their employers in memory.
 * readSupervisor is the row mapper that BContract also uses for a contract's supervisors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EntityLayer;

namespace BusinessLogicLayer
{
    public class BEmployer
    {
        /// <summary>Every employer with its supervisors.</summary>
        public List<EEmployer> readAll()
        {
            var list = Db.Read("SELECT * FROM employer ORDER BY id", r => new EEmployer
            {
                id = r.Int("id"),
                companyName = r.Str("company_name"),
                economicCode = r.Str("economic_code"),
                address1 = r.Str("address1"),
                address2 = r.Str("address2"),
                address3 = r.Str("address3")
            });
            // All supervisors are read in one query and matched by employer_id. A supervisor whose
            // employer is not in the list is attached nowhere, and an employer without any gets an
            // empty list.
            var supervisors = Db.Read("SELECT * FROM supervisor ORDER BY id", r => (employer: r.Int("employer_id"), supervisor: readSupervisor(r)));
            foreach (var e in list)
                e.supervisors = supervisors.Where(s => s.employer == e.id).Select(s => s.supervisor).ToList();
            return list;
        }

        internal static ESupervisor readSupervisor(System.Data.Common.DbDataReader r) =>
            new ESupervisor { id = r.Int("id"), name = r.Str("name"), family = r.Str("family"), mobile = r.Str("mobile") };

        public Result create(EEmployer employer)
        {
            // Only the company name is required, and a missing economic code or address is stored
            // as an empty string.
            if (string.IsNullOrWhiteSpace(employer.companyName))
                return Db.Fail("نام شرکت را بنویسید");
            Db.Execute("INSERT INTO employer (company_name, economic_code, address1, address2, address3) VALUES ($1, $2, $3, $4, $5)",
                employer.companyName, employer.economicCode ?? "", employer.address1 ?? "", employer.address2 ?? "", employer.address3 ?? "");
            return Db.Ok("کارفرما ثبت شد");
        }

        /// <summary>
        /// Zero updated rows means the employer id was not found.
        /// </summary>
        public Result editEmployer(EEmployer employer) =>
            Db.Execute("UPDATE employer SET company_name = $2, economic_code = $3, address1 = $4, address2 = $5, address3 = $6 WHERE id = $1",
                employer.id, employer.companyName, employer.economicCode ?? "", employer.address1 ?? "", employer.address2 ?? "", employer.address3 ?? "") == 1
                ? Db.Ok("کارفرما ویرایش شد") : Db.Fail("کارفرما پیدا نشد");

        /// <summary>
        /// An exception from the insert comes back as a Fail result carrying its message rather
        /// than being thrown.
        /// </summary>
        public Result addSupervisor(ESupervisor supervisor, int employerId)
        {
            try
            {
                Db.Execute("INSERT INTO supervisor (employer_id, name, family, mobile) VALUES ($1, $2, $3, $4)",
                    employerId, supervisor.name, supervisor.family, supervisor.mobile ?? "");
                return Db.Ok("ناظر ثبت شد");
            }
            catch (Exception ex)
            {
                return Db.Fail("ناظر ثبت نشد: " + ex.Message);
            }
        }

        /// <summary>
        /// employer_id is rewritten as well, so an edit can move the supervisor to another
        /// employer.
        /// </summary>
        public Result editSupervisor(ESupervisor supervisor, int employerId) =>
            Db.Execute("UPDATE supervisor SET employer_id = $2, name = $3, family = $4, mobile = $5 WHERE id = $1",
                supervisor.id, employerId, supervisor.name, supervisor.family, supervisor.mobile ?? "") == 1
                ? Db.Ok("ناظر ویرایش شد") : Db.Fail("ناظر پیدا نشد");
    }
}
