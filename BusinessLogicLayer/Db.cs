/*
 * Runs every query of the business layer. Execute, Scalar and Read each open a new connection from
 * PublicVariable.mainConnectionString for a single command. They are therefore outside any
 * transaction. Inside Run, the work receives the connection and transaction and must use Exec and
 * Value, which attach that transaction. Arguments are positional and null becomes DBNull. The
 * reader extensions turn database nulls into null, 0 or false.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using EntityLayer;
using Npgsql;

namespace BusinessLogicLayer
{
    /// <summary>Plain SQL against PublicVariable.mainConnectionString; arguments go in as $1, $2, ...</summary>
    internal static class Db
    {
        /// <summary>
        /// PublicVariable.mainConnectionString must be set before any call.
        /// </summary>
        public static NpgsqlConnection Open()
        {
            var connection = new NpgsqlConnection(PublicVariable.mainConnectionString);
            connection.Open();
            return connection;
        }

        public static NpgsqlCommand Command(NpgsqlConnection connection, string sql, object[] args, NpgsqlTransaction transaction = null)
        {
            var command = new NpgsqlCommand(sql, connection, transaction);
            // Parameters have no names, so Npgsql binds them by position to $1, $2, …, and args
            // must be in placeholder order.
            foreach (object a in args)
                command.Parameters.Add(new NpgsqlParameter { Value = a ?? DBNull.Value });
            return command;
        }

        public static int Execute(string sql, params object[] args)
        {
            using (var c = Open())
            using (var command = Command(c, sql, args))
                return command.ExecuteNonQuery();
        }

        public static object Scalar(string sql, params object[] args)
        {
            using (var c = Open())
            using (var command = Command(c, sql, args))
            {
                object value = command.ExecuteScalar();
                // DBNull becomes null, so callers can use ?? or Convert, which turns null into 0.
                return value == DBNull.Value ? null : value;
            }
        }

        public static List<T> Read<T>(string sql, Func<DbDataReader, T> map, params object[] args)
        {
            var list = new List<T>();
            using (var c = Open())
            using (var command = Command(c, sql, args))
            using (var reader = command.ExecuteReader())
                while (reader.Read())
                    list.Add(map(reader));
            return list;
        }

        /// <summary>Runs the work in one transaction; a failure rolls it back and returns the message.</summary>
        public static Result Run(string okMessage, Action<NpgsqlConnection, NpgsqlTransaction> work)
        {
            try
            {
                using (var c = Open())
                using (var t = c.BeginTransaction())
                {
                    // Commit is reached only if the work finishes; an exception disposes the
                    // uncommitted transaction, which rolls it back. An error in Open is caught the
                    // same way.
                    work(c, t);
                    t.Commit();
                }
                return Ok(okMessage);
            }
            catch (Exception ex)
            {
                return Fail("ذخیره انجام نشد: " + ex.Message);
            }
        }

        public static int Exec(NpgsqlConnection c, NpgsqlTransaction t, string sql, params object[] args)
        {
            using (var command = Command(c, sql, args, t))
                return command.ExecuteNonQuery();
        }

        public static object Value(NpgsqlConnection c, NpgsqlTransaction t, string sql, params object[] args)
        {
            using (var command = Command(c, sql, args, t))
            {
                object value = command.ExecuteScalar();
                // A query with no rows also gives null, which callers use to mean "not found".
                return value == DBNull.Value ? null : value;
            }
        }

        /// <summary>Moves the row from one of the given statuses to the next, setting the columns ($3 on) with it.</summary>
        public static Result Step(string table, int id, int[] from, int to, string columns, string message, object[] values) =>
            Execute("UPDATE " + table + " SET status = $2" + columns + " WHERE id = $1 AND status = ANY($" + (values.Length + 3) + ")",
                new object[] { id, to }.Concat(values).Concat(new object[] { from }).ToArray()) == 1
                ? Ok(message) : Fail("این مرحله برای وضعیت فعلی مجاز نیست");

        /// <summary>
        /// A missing id gives null rather than throwing.
        /// </summary>
        public static T Find<T>(this Dictionary<int, T> items, int id) where T : class => items.TryGetValue(id, out T item) ? item : null;

        public static Result Ok(string message) => new Result { ok = true, message = message };

        public static Result Fail(string message) => new Result { ok = false, message = message };

        /// <summary>
        /// The cast throws for non-text columns.
        /// </summary>
        public static string Str(this DbDataReader r, string column) => r[column] == DBNull.Value ? null : (string)r[column];

        /// <summary>
        /// A null column reads as 0, so it cannot be told apart from a stored 0.
        /// </summary>
        public static int Int(this DbDataReader r, string column) => r[column] == DBNull.Value ? 0 : Convert.ToInt32(r[column]);

        public static long Long(this DbDataReader r, string column) => r[column] == DBNull.Value ? 0 : Convert.ToInt64(r[column]);

        /// <summary>
        /// A null column reads as false; the cast throws for a non-boolean column.
        /// </summary>
        public static bool Bool(this DbDataReader r, string column) => r[column] != DBNull.Value && (bool)r[column];
    }
}
