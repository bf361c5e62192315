/*
 * Maps joined user and personnel rows to EUser and stores accounts. The access flags are handled
 * by reflection over the EUserAccess properties. map reads each one as a boolean column named by
 * the lowercased property name, and userCreateUpdate builds its column list and placeholders from
 * the same array, so both follow one property order. Every read appends its WHERE or ORDER BY to
 * the shared select prefix.
 */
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

        /// <summary>
        /// The trailing space lets callers append clauses directly; the personnel name columns are
        /// aliased so they do not clash with users columns.
        /// </summary>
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
            // A null flag column reads as false.
            foreach (var flag in accessFlags)
                flag.SetValue(user.access, r.Bool(flag.Name.ToLowerInvariant()));
            return user;
        }

        /// <summary>The account with this user name and password, or null.</summary>
        public EUser findUser(string userName, string password) =>
            Db.Read(select + "WHERE u.user_name = $1 AND u.password = $2", map, userName, password).FirstOrDefault();

        public EUser findUserByPersonelId(int personelId) =>
            Db.Read(select + "WHERE u.personel_id = $1", map, personelId).FirstOrDefault();

        /// <summary>
        /// An id of 0 or less creates the person's account. Otherwise the name, password and type are
        /// replaced only when a user name is sent; the access flags are always stored.
        /// </summary>
        public Result userCreateUpdate(EUser user, int personelId)
        {
            // Runs for a new account, or for an edit that sends a user name. The row's own id is
            // excluded, so keeping the same name is not a duplicate.
            if ((user.userName != null || user.id <= 0) &&
                Convert.ToInt64(Db.Scalar("SELECT count(*) FROM users WHERE user_name = $1 AND id <> $2", user.userName ?? "", user.id)) > 0)
                return Db.Fail("این نام کاربری قبلا ثبت شده است");
            // flags and places pair by index. With 16 flags the placeholders run from $2 to $17,
            // leaving $1 for the personel id or the user id.
            string flags = string.Join(", ", accessFlags.Select(f => f.Name.ToLowerInvariant()));
            string places = string.Join(", ", accessFlags.Select((f, i) => "$" + (i + 2)));
            var values = accessFlags.Select(f => f.GetValue(user.access)).ToList();
            try
            {
                if (user.id <= 0)
                {
                    if (user.userName == null || user.password == null)
                        return Db.Fail("نام کاربری و رمز عبور را وارد کنید");
                    values.InsertRange(0, new object[] { personelId });
                    values.AddRange(new object[] { user.userName, user.password, (int)user.type });
                    // personelId at index 0 plus the three appended values make 20 arguments,
                    // matching $1, $2–$17 and $18–$20; these fixed numbers hold only while
                    // EUserAccess has 16 properties.
                    Db.Execute("INSERT INTO users (personel_id, " + flags + ", user_name, password, type) VALUES ($1, " + places + ", $18, $19, $20)", values.ToArray());
                    return Db.Ok("حساب کاربری ساخته شد");
                }
                values.Insert(0, user.id);
                // On edit every flag is written, whether or not a user name was sent.
                Db.Execute("UPDATE users SET (" + flags + ") = (" + places + ") WHERE id = $1", values.ToArray());
                if (user.userName != null)
                    Db.Execute("UPDATE users SET user_name = $2, password = $3, type = $4 WHERE id = $1", user.id, user.userName, user.password, (int)user.type);
                return Db.Ok("حساب کاربری ویرایش شد");
            }
            catch (Exception ex)
            {
                // The two updates use separate connections, so a failure in the second leaves the
                // flags already written.
                return Db.Fail("حساب کاربری ذخیره نشد: " + ex.Message);
            }
        }

        public List<EUser> readAll() => Db.Read(select + "ORDER BY u.id", map);

        /// <summary>The users who hold the preparation job of the settings; null when there are none.</summary>
        public List<EUser> readAllPrepration()
        {
            // If there is no settings row, the subquery yields null and no user matches.
            var list = Db.Read(select + "WHERE u.personel_id IN (SELECT personel_id FROM personel_job WHERE job_id = (SELECT prepration_job_id FROM setting WHERE id = 1)) ORDER BY u.id", map);
            // No match gives null rather than an empty list, so callers must check for null.
            return list.Count == 0 ? null : list;
        }
    }
}
