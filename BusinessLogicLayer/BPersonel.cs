using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using EntityLayer;

namespace BusinessLogicLayer
{
    public class BPersonel
    {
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

        public EPersonel readById(int id) => Db.Read("SELECT * FROM personel WHERE id = $1", map, id).FirstOrDefault();

        public List<EPersonel> readAll(bool all) { throw new NotImplementedException(); }

        public List<EPersonel> readByProficiency(int proficiencyId) { throw new NotImplementedException(); }

        public Result create(EPersonel person) { throw new NotImplementedException(); }

        public Result update(EPersonel person, int id) { throw new NotImplementedException(); }

        public Result active(int personelId, bool active) { throw new NotImplementedException(); }

        public List<EJob> readJobs(int personelId) { throw new NotImplementedException(); }

        public Result addJobs(int personelId, List<int> jobIds, int mainJobId) { throw new NotImplementedException(); }
    }
}
