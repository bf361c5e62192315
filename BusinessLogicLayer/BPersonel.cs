/*
 * Reads and writes personnel rows and their job links through the Db helpers. The static map turns
 * one reader row into an EPersonel, and readById, readAll and readByProficiency all share it. The
 * columns text and the values helper list the same fifteen fields in the same order, so create and
 * update bind them to the same placeholders. addJobs rewrites a person's job links and main
 * proficiency in one Db.Run call.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using EntityLayer;

namespace BusinessLogicLayer
{
    public class BPersonel
    {
        /// <summary>
        /// Builds an EPersonel from one personel row; the column grp fills group, and the active
        /// column is not read here.
        /// </summary>
        internal static EPersonel map(DbDataReader r) => new EPersonel
        {
            id = r.Int("id"),
            name = r.Str("name"),
            family = r.Str("family"),
            father = r.Str("father"),
            gender = r.Bool("gender"),
            burth = r.Str("burth"),
            employmentDate = r.Str("employment_date"),
            place = r.Str("place"),
            group = r.Str("grp"),
            LastDegreeEducation = r.Str("last_degree_education"),
            address = r.Str("address"),
            meliCode = r.Long("meli_code"),
            tel = r.Long("tel"),
            mobile = r.Long("mobile"),
            salary = r.Long("salary"),
            personalCode = r.Int("personal_code"),
            topProficiencyId = r.Int("top_proficiency_id")
        };

        /// <summary>
        /// Returns null when no row has the id.
        /// </summary>
        public EPersonel readById(int id) => Db.Read("SELECT * FROM personel WHERE id = $1", map, id).FirstOrDefault();

        /// <summary>false lists the active staff; true lists every person.</summary>
        public List<EPersonel> readAll(bool withInactive) =>
            Db.Read("SELECT * FROM personel WHERE active OR $1 ORDER BY family, name", map, withInactive);

        /// <summary>The active staff who hold the proficiency.</summary>
        public List<EPersonel> readByProficiency(int proficiencyId) =>
            Db.Read("SELECT p.* FROM personel p JOIN personel_job j ON j.personel_id = p.id WHERE j.job_id = $1 AND p.active ORDER BY p.family", map, proficiencyId);

        /// <summary>
        /// The order here must match the order in values, because create and update bind these
        /// names to $1 to $15 by position.
        /// </summary>
        private const string columns = "name, family, father, gender, burth, employment_date, place, grp, last_degree_education, address, meli_code, tel, mobile, salary, personal_code";

        /// <summary>
        /// Extra arguments go after the fifteen fields, so values(person, id) yields sixteen items
        /// with the id at $16, which update uses in its WHERE clause.
        /// </summary>
        private static object[] values(EPersonel p, params object[] more) =>
            new object[] { p.name, p.family, p.father, p.gender, p.burth, p.employmentDate, p.place, p.group, p.LastDegreeEducation, p.address,
                p.meliCode, p.tel, p.mobile, p.salary, p.personalCode }.Concat(more).ToArray();

        public Result create(EPersonel person)
        {
            // Reports success without checking how many rows were inserted.
            Db.Execute("INSERT INTO personel (" + columns + ") VALUES ($1, $2, $3, $4, $5, $6, $7, $8, $9, $10, $11, $12, $13, $14, $15)", values(person));
            return Db.Ok("پرسنل ثبت شد");
        }

        public Result update(EPersonel person, int id)
        {
            // The row list uses the same column order as create; a count other than one means no
            // person has the id, and the caller gets a failure.
            int rows = Db.Execute("UPDATE personel SET (" + columns + ") = ($1, $2, $3, $4, $5, $6, $7, $8, $9, $10, $11, $12, $13, $14, $15) WHERE id = $16", values(person, id));
            return rows == 1 ? Db.Ok("اطلاعات پرسنل ویرایش شد") : Db.Fail("پرسنل پیدا نشد");
        }

        /// <summary>
        /// Sets or clears the active flag; readAll(false) and readByProficiency then include or
        /// exclude the person.
        /// </summary>
        public Result active(int personelId, bool active) =>
            Db.Execute("UPDATE personel SET active = $2 WHERE id = $1", personelId, active) == 1
                ? Db.Ok(active ? "پرسنل فعال شد" : "پرسنل غیرفعال شد") : Db.Fail("پرسنل پیدا نشد");

        /// <summary>
        /// Reuses BJob.map, so the jobs come back in the same shape as BJob's own reads, ordered by
        /// job id.
        /// </summary>
        public List<EJob> readJobs(int personelId) =>
            Db.Read("SELECT j.* FROM job j JOIN personel_job p ON p.job_id = j.id WHERE p.personel_id = $1 ORDER BY j.id", BJob.map, personelId);

        /// <summary>Replaces the person's jobs and sets the main one (0 = none).</summary>
        public Result addJobs(int personelId, List<int> jobIds, int mainJobId) =>
            Db.Run("مشاغل پرسنل ثبت شد", (c, t) =>
            {
                // Deleting every existing link first makes jobIds a full replacement rather than
                // an addition; an empty list leaves the person with no jobs.
                Db.Exec(c, t, "DELETE FROM personel_job WHERE personel_id = $1", personelId);
                // Distinct keeps a job id listed twice from being inserted twice, e.g. [3, 5, 3]
                // inserts only 3 and 5.
                foreach (int jobId in jobIds.Distinct())
                    Db.Exec(c, t, "INSERT INTO personel_job (personel_id, job_id) VALUES ($1, $2)", personelId, jobId);
                // The main job is stored as given, whether or not it appears in jobIds.
                Db.Exec(c, t, "UPDATE personel SET top_proficiency_id = $2 WHERE id = $1", personelId, mainJobId);
            });
    }
}
