/*
 * Keeps a SQLite database, named by the "database" app setting, behind static helpers. The static
 * constructor creates the signin, eventmember and memberTicket tables before any helper runs. Each
 * helper opens its own connection, runs one command and disposes both, so calls share no
 * connection or state. GetDataSet binds positional arguments as @p0, @p1 and so on. Exec runs
 * plain SQL, ExecTrans runs SQL inside a transaction, and MD5Hash turns text into a lowercase hex
 * digest.
 */
using System;
using System.Configuration;
using System.Data;
using System.Security.Cryptography;
using System.Text;
using Mono.Data.Sqlite;

namespace brasalio
{
    public class DataAccess
    {
        /// <summary>
        /// These four are read once, when the class is first touched; a missing key leaves the
        /// field null.
        /// </summary>
        public static string hostname = ConfigurationManager.AppSettings["hostname"];
        public static string username = ConfigurationManager.AppSettings["username"];
        public static string userpwd = ConfigurationManager.AppSettings["userpwd"];
        public static string smstext = ConfigurationManager.AppSettings["smstext"];

        private static readonly string connectionString = "Data Source=" + ConfigurationManager.AppSettings["database"];

        /// <summary>
        /// Every statement uses "if not exists", so running the schema on each start leaves
        /// existing tables and their rows untouched.
        /// </summary>
        private const string schema = @"create table if not exists signin(ticket_no text, machine_name text, venue_name text, signin_date text, sync_date text, status integer);
create table if not exists eventmember(id integer primary key, eventid integer, regcode text, name text, email text, mobile text, company text, address text, scenes text, reportLoss integer default 0, paystate integer default 0, ticketinfo text);
create table if not exists memberTicket(memberid integer, title text);";

        /// <summary>
        /// This runs before the first use of any member, so every query can assume the three tables
        /// exist.
        /// </summary>
        static DataAccess()
        {
            Exec(schema);
        }

        private static SqliteConnection Open()
        {
            SqliteConnection conn = new SqliteConnection(connectionString);
            conn.Open();
            return conn;
        }

        /// <summary>
        /// 查询，参数依次为@p0、@p1……
        /// </summary>
        public static DataSet GetDataSet(string sql, params object[] args)
        {
            using (SqliteConnection conn = Open())
            using (SqliteCommand cmd = new SqliteCommand(sql, conn))
            {
                // Arguments bind by position: args[0] becomes @p0 and args[1] becomes @p1, so the
                // SQL must name its parameters in that form.
                for (int i = 0; i < args.Length; i++)
                    cmd.Parameters.AddWithValue("@p" + i, args[i]);
                DataSet ds = new DataSet();
                new SqliteDataAdapter(cmd).Fill(ds);
                return ds;
            }
        }

        public static int Exec(string sql)
        {
            using (SqliteConnection conn = Open())
            using (SqliteCommand cmd = new SqliteCommand(sql, conn))
            {
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 在一个事务中执行所有语句，返回受影响的行数
        /// </summary>
        public static int ExecTrans(string sql)
        {
            // Blank or null SQL returns 0 without opening a connection.
            if (string.IsNullOrWhiteSpace(sql))
                return 0;
            using (SqliteConnection conn = Open())
            using (SqliteTransaction trans = conn.BeginTransaction())
            using (SqliteCommand cmd = new SqliteCommand(sql, conn, trans))
            {
                int count = cmd.ExecuteNonQuery();
                // Commit is reached only after ExecuteNonQuery returns, so a statement that throws
                // leaves nothing committed.
                trans.Commit();
                return count;
            }
        }

        public static string MD5Hash(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                StringBuilder sb = new StringBuilder();
                // Null text is hashed as the empty string. Each of the 16 digest bytes becomes two
                // lowercase hex digits, giving a 32-character string.
                foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty)))
                    sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }
    }
}
