using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Reflection;
using EntityLayer;

namespace BusinessLogicLayer
{
    public class BUser
    {
        // The 16 access flags are stored in columns of the same names.
        internal static readonly PropertyInfo[] accessFlags = typeof(EUserAccess).GetProperties();

        internal const string select = "SELECT u.*, p.name AS p_name, p.family AS p_family, p.top_proficiency_id FROM users u JOIN personel p ON p.id = u.personel_id ";

        internal static EUser map(DbDataReader r)
        {
            var user = new EUser
            {
                id = r.Int("id"),
                userName = r.Str("user_name"),
                type = (EntityLayer.Definitions.userType)r.Int("type"),
                personel = new EPersonel { id = r.Int("personel_id"), name = r.Str("p_name"), family = r.Str("p_family"), topProficiencyId = r.Int("top_proficiency_id") }
            };
            foreach (var flag in accessFlags)
                flag.SetValue(user.access, r.Bool(flag.Name.ToLowerInvariant()));
            return user;
        }

        /// <summary>The account with this user name and password, or null.</summary>
        public EUser findUser(string userName, string password) =>
            Db.Read(select + "WHERE u.user_name = $1 AND u.password = $2", map, userName, password).FirstOrDefault();

        public EUser findUserByPersonelId(int personelId) { throw new NotImplementedException(); }

        public Result userCreateUpdate(EUser user, int personelId) { throw new NotImplementedException(); }

        public List<EUser> readAll() { throw new NotImplementedException(); }

        public List<EUser> readAllPrepration() { throw new NotImplementedException(); }
    }
}
