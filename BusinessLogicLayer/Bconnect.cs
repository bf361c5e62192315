/*
 * Checks server parameters by opening one PostgreSQL connection, and returns the built connection
 * string as the success message.
 */
using System;
using EntityLayer;
using Npgsql;

namespace BusinessLogicLayer
{
    public class Bconnect
    {
        /// <summary>Builds the PostgreSQL connection string and opens it once; on success the message is the string.</summary>
        public static Result buildEntityConnectionString(string server, string database, string userName, string password)
        {
            // Only empty strings are rejected here; a null passes, and the password may be empty.
            if (server == "" || database == "" || userName == "")
                return Db.Fail("پارامترهای سرور کامل نیست");
            // The 5-second timeout limits how long an unreachable server blocks the check.
            var builder = new NpgsqlConnectionStringBuilder { Host = server, Database = database, Username = userName, Password = password, Timeout = 5 };
            try
            {
                // The connection is opened only as a test and is disposed at once.
                using (var connection = new NpgsqlConnection(builder.ConnectionString))
                    connection.Open();
                return Db.Ok(builder.ConnectionString);
            }
            catch (Exception ex)
            {
                return Db.Fail("ارتباط با سرور برقرار نشد: " + ex.Message);
            }
        }
    }
}
