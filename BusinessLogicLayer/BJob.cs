using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using EntityLayer;

namespace BusinessLogicLayer
{
    public class BJob
    {
        internal static EJob map(DbDataReader r) => new EJob
        {
            id = r.Int("id"),
            name = r.Str("name"),
            detail = r.Str("detail"),
            level = r.Int("level"),
            determinLevel = r.Int("determin_level"),
            type = r.Bool("type")
        };

        public EJob readById(int id) => Db.Read("SELECT * FROM job WHERE id = $1", map, id).FirstOrDefault();

        /// <summary>Every proficiency and activity.</summary>
        public List<EJob> read() => Db.Read("SELECT * FROM job ORDER BY id", map);

        public List<EJob> readProficiency() => Db.Read("SELECT * FROM job WHERE determin_level = 0 ORDER BY id", map);

        /// <summary>A new proficiency (level 0) or an activity under the proficiency that level names; the id is assigned here.</summary>
        public Result create(EJob job)
        {
            if (job.name == null || job.name.Trim() == "")
                return Db.Fail("نام را بنویسید");
            Db.Execute("INSERT INTO job (name, detail, level, determin_level, type) VALUES ($1, $2, $3, $4, $5)",
                job.name, job.detail, job.level, job.determinLevel, job.type);
            return Db.Ok("ثبت شد");
        }

        /// <summary>An edit changes the name and detail only, so the job keeps its place in the tree.</summary>
        public Result update(EJob job)
        {
            if (job.name == null || job.name.Trim() == "")
                return Db.Fail("نام را بنویسید");
            return Db.Execute("UPDATE job SET name = $2, detail = $3 WHERE id = $1", job.id, job.name, job.detail) == 1
                ? Db.Ok("ویرایش شد") : Db.Fail("شغل پیدا نشد");
        }
    }
}
