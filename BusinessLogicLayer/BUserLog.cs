/*
 * Records a user's login in user_log, and later stamps the exit time on every entry of that user
 * that has none yet.
 */
using System;
using EntityLayer;

namespace BusinessLogicLayer
{
    public class BUserLog
    {
        public Result createLog(EUserLog log, int userId)
        {
            try
            {
                Db.Execute("INSERT INTO user_log (user_id, computer_name, enter_date) VALUES ($1, $2, $3)", userId, log.computerName, log.enterDate);
                return Db.Ok("ورود ثبت شد");
            }
            catch (Exception ex)
            {
                return Db.Fail("ورود ثبت نشد: " + ex.Message);
            }
        }

        /// <summary>Stamps the exit time on the user's open entries.</summary>
        public Result updateLogout(int userId)
        {
            // The exit text is PublicVariable.ToDayDate joined by a hyphen to the current time.
            // This is not wrapped in try, so a database error propagates, and success is returned
            // even when no open entry matched.
            Db.Execute("UPDATE user_log SET exit_date = $2 WHERE user_id = $1 AND exit_date IS NULL",
                userId, PublicVariable.ToDayDate + "-" + Divert.getTimeNow());
            return Db.Ok("خروج ثبت شد");
        }
    }
}
