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

        public List<EJob> read() { throw new NotImplementedException(); }

        public List<EJob> readProficiency() { throw new NotImplementedException(); }

        public Result create(EJob job) { throw new NotImplementedException(); }

        public Result update(EJob job) { throw new NotImplementedException(); }
    }
}
