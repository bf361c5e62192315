using System;
using System.IO;
using ClosedXML.Excel;
using Npgsql;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FenlaTra.Tests
{
    /// <summary>
    /// Each test gets a new database built from db/schema.sql, and the business layer is pointed at it
    /// as WindowLogin does. PGHOST, PGUSER and PGPASSWORD default to the role that .ci/run creates.
    /// </summary>
    public abstract class Database : IDisposable
    {
        protected static readonly string host = Environment.GetEnvironmentVariable("PGHOST") ?? "localhost";
        protected static readonly string user = Environment.GetEnvironmentVariable("PGUSER") ?? "fenlatra";
        protected static readonly string password = Environment.GetEnvironmentVariable("PGPASSWORD") ?? "fenlatra";
        protected readonly string name = "fenlatra_test_" + Guid.NewGuid().ToString("N");
        protected const int admin = 1;

        protected Database()
        {
            Admin("CREATE DATABASE " + name);
            PublicVariable.mainConnectionString = Bconnect.buildEntityConnectionString(host, name, user, password).message;
            Sql(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "schema.sql")));
            PublicVariable.ToDayDate = "1403/01/10";
            PublicVariable.gUserId = admin;
        }

        private static void Admin(string sql)
        {
            using var c = new NpgsqlConnection(new NpgsqlConnectionStringBuilder { Host = host, Database = "postgres", Username = user, Password = password }.ConnectionString);
            c.Open();
            new NpgsqlCommand(sql, c).ExecuteNonQuery();
        }

        protected static object Sql(string sql)
        {
            using var c = new NpgsqlConnection(PublicVariable.mainConnectionString);
            c.Open();
            return new NpgsqlCommand(sql, c).ExecuteScalar();
        }

        /// <summary>A workbook of the rows (the first is the header), as a user fills a template.</summary>
        protected string Workbook(params object[][] rows)
        {
            string path = Path.Combine(Path.GetTempPath(), name + ".xlsx");
            using var book = new XLWorkbook();
            var sheet = book.AddWorksheet("s");
            for (int r = 0; r < rows.Length; r++)
                for (int c = 0; c < rows[r].Length; c++)
                    sheet.Cell(r + 1, c + 1).Value = XLCellValue.FromObject(rows[r][c]);
            book.SaveAs(path);
            return path;
        }

        public void Dispose()
        {
            NpgsqlConnection.ClearAllPools();
            Admin("DROP DATABASE " + name + " WITH (FORCE)");
        }
    }
}
