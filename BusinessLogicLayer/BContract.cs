/*
 * Maps contract rows joined with their employer, saves contracts and computes the next request and
 * return numbers. The select prefix and map are shared: readAll appends an ORDER BY to the prefix
 * and passes map to Db.Read. addContract uses one column list and one args array for both insert
 * and update. The next request code is the highest code plus one, so codes 1, 2 and 5 give 6, and
 * a contract with no requests gives 1.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using EntityLayer;

namespace BusinessLogicLayer
{
    public class BContract
    {
        /// <summary>
        /// The prefix ends with a space so that a WHERE or ORDER BY clause can be appended
        /// directly.
        /// </summary>
        internal const string select = "SELECT c.*, e.company_name, e.economic_code FROM contract c JOIN employer e ON e.id = c.employer_id ";

        /// <summary>
        /// The employer carries only id, company name and economic code from the join, and the four
        /// urgency day counts are read as int and narrowed to byte.
        /// </summary>
        internal static EContract map(DbDataReader r) => new EContract
        {
            id = r.Int("id"),
            employer = new EEmployer { id = r.Int("employer_id"), companyName = r.Str("company_name"), economicCode = r.Str("economic_code") },
            code = r.Str("code"),
            title = r.Str("title"),
            amount = r.Str("amount"),
            startDate = r.Str("start_date"),
            endtDate = r.Str("endt_date"),
            preNumber = r.Str("pre_number"),
            dayUrgencyN = (byte)r.Int("day_urgency_n"),
            dayUrgencyU = (byte)r.Int("day_urgency_u"),
            dayUrgencyH = (byte)r.Int("day_urgency_h"),
            dayUrgencyE = (byte)r.Int("day_urgency_e"),
            costCenter = r.Int("cost_center"),
            licenseCode = r.Int("license_code")
        };

        /// <summary>Every contract with its employer.</summary>
        public List<EContract> readAll() => Db.Read(select + "ORDER BY c.id", map);

        /// <summary>Inserts the contract when its id is 0 and updates it otherwise, tied to the employer.</summary>
        public Result addContract(EContract contract, int employerId)
        {
            if (string.IsNullOrWhiteSpace(contract.code) || string.IsNullOrWhiteSpace(contract.title))
                return Db.Fail("کد و عنوان قرارداد را بنویسید");
            // Index 0 is the id, used only by the update's WHERE, while indexes 1 to 13 line up
            // with $2 to $14 and the column list. A null amount is stored as "0" and a null
            // pre-number as an empty string, and urgency days are passed as short.
            var args = new object[] { contract.id, employerId, contract.code, contract.title, contract.amount ?? "0", contract.startDate, contract.endtDate,
                contract.preNumber ?? "", (short)contract.dayUrgencyN, (short)contract.dayUrgencyU, (short)contract.dayUrgencyH, (short)contract.dayUrgencyE,
                contract.costCenter, contract.licenseCode };
            const string columns = "employer_id, code, title, amount, start_date, endt_date, pre_number, day_urgency_n, day_urgency_u, day_urgency_h, day_urgency_e, cost_center, license_code";
            const string values = "$2, $3, $4, $5, $6, $7, $8, $9, $10, $11, $12, $13, $14";
            try
            {
                // An id of 0 inserts. Any other id updates, and a missing row gives Fail rather
                // than falling back to an insert.
                if (contract.id == 0)
                {
                    Db.Execute("INSERT INTO contract (" + columns + ") VALUES (" + values + ")", args);
                    return Db.Ok("قرارداد ثبت شد");
                }
                return Db.Execute("UPDATE contract SET (" + columns + ") = (" + values + ") WHERE id = $1", args) == 1
                    ? Db.Ok("قرارداد ویرایش شد") : Db.Fail("قرارداد پیدا نشد");
            }
            catch (Exception ex)
            {
                return Db.Fail("قرارداد ثبت نشد: " + ex.Message);
            }
        }

        /// <summary>The next request code of the contract.</summary>
        public int getLastRequestCode(int contractId) =>
            Convert.ToInt32(Db.Scalar("SELECT coalesce(max(code), 0) + 1 FROM request WHERE contract_id = $1", contractId));

        /// <summary>The next return number of the request's code.</summary>
        public int getLastReturnRequestCode(int requestId) =>
            Convert.ToInt32(Db.Scalar("SELECT coalesce(max(o.be_returned), 0) + 1 FROM request r JOIN request o ON o.contract_id = r.contract_id AND o.code = r.code WHERE r.id = $1", requestId));

        /// <summary>The supervisors of the contract's employer.</summary>
        public List<ESupervisor> readAllSupervisorsByContractId(int contractId) =>
            Db.Read("SELECT s.* FROM supervisor s JOIN contract c ON c.employer_id = s.employer_id WHERE c.id = $1 ORDER BY s.id", BEmployer.readSupervisor, contractId);
    }
}
