/*
 * Keeps institution and bank records in a local SQLite file, one table each, keyed by a text Id.
 * Every public method goes through Execute, which holds one lock, opens a new connection for the
 * call and disposes it afterwards. On the first call, and again after DbPath changes, Execute
 * creates the folder and both tables. Inserts write a whole list in one transaction with insert or
 * replace, so a known Id overwrites its row. Reads map every column back as a string or null, and
 * MaxUpdatetime reads the newest Updatetime of a table.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using RALMETEC.Bill.Plugin.Model;

namespace RALMETEC.Bill.Plugin.Utils
{
    /// <summary>
    /// 本地支部、支行缓存: an SQLite file with one table each, keyed by Id. Inserting a known Id
    /// replaces its row. The file and tables are made on first use; DbPath can be changed before
    /// that.
    /// </summary>
    public class SqliteHelper
    {
        /// <summary>
        /// Created when the class is first used; the constructor does no work, so no file or folder
        /// is touched until the first call through Execute.
        /// </summary>
        private static readonly SqliteHelper helper = new SqliteHelper();

        public static SqliteHelper Instance
        {
            get { return helper; }
        }

        /// <summary>
        /// Both Execute and the DbPath setter take this lock, so changing the path never
        /// interleaves with a running database call.
        /// </summary>
        private readonly object sync = new object();
        /// <summary>
        /// False until Execute has run both create table statements against the current dbPath.
        /// </summary>
        private bool created;
        /// <summary>
        /// Defaults to BillCache.db in a control folder under the application's base directory.
        /// </summary>
        private string dbPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "control", "BillCache.db");

        private SqliteHelper()
        {
        }

        /// <summary>
        /// 缓存文件路径
        /// </summary>
        public string DbPath
        {
            get { return dbPath; }
            set
            {
                lock (sync)
                {
                    dbPath = value;
                    // Resetting the flag makes the next Execute create the folder and tables in
                    // the new file; rows in the old file stay there and are not read any more.
                    created = false;
                }
            }
        }

        public void InsertInst(List<RalmetecBrokerBillInstinfo> list)
        {
            Execute(conn =>
            {
                // One transaction per list: if any insert throws, the using disposes the
                // uncommitted transaction, which rolls it back, so a failed batch leaves none of
                // its rows.
                using (var tran = conn.BeginTransaction())
                {
                    foreach (var i in list)
                    {
                        // Values bind to @p0 to @p5 by argument position, for example Province to
                        // @p2, so this argument order has to match the column list.
                        Run(conn, "insert or replace into BillInst (Id, Instname, Province, City, Createtime, Updatetime) values (@p0, @p1, @p2, @p3, @p4, @p5)",
                            i.Id, i.Instname, i.Province, i.City, i.Createtime, i.Updatetime);
                    }
                    tran.Commit();
                }
                // The 0 only gives the lambda the return value that Execute's Func type requires.
                return 0;
            });
        }

        public void InsertBank(List<RalmetecBrokerBillBankinfo> list)
        {
            Execute(conn =>
            {
                using (var tran = conn.BeginTransaction())
                {
                    foreach (var i in list)
                    {
                        // Eight values bind to @p0 to @p7 in column order, Type landing on @p5.
                        Run(conn, "insert or replace into BillBank (Id, Bankname, Headbankname, Province, City, Type, Createtime, Updatetime) values (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7)",
                            i.Id, i.Bankname, i.Headbankname, i.Province, i.City, i.Type, i.Createtime, i.Updatetime);
                    }
                    tran.Commit();
                }
                return 0;
            });
        }

        public List<RalmetecBrokerBillInstinfo> GetAllInsts()
        {
            return Execute(conn =>
            {
                var list = new List<RalmetecBrokerBillInstinfo>();
                // There is no order by, so rows come back in whatever order SQLite reads them.
                using (var cmd = new SQLiteCommand("select Id, Instname, Province, City, Createtime, Updatetime from BillInst", conn))
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // The reader ordinals 0 to 5 follow the select list above, so the two have
                        // to change together.
                        list.Add(new RalmetecBrokerBillInstinfo
                        {
                            Id = Text(reader, 0),
                            Instname = Text(reader, 1),
                            Province = Text(reader, 2),
                            City = Text(reader, 3),
                            Createtime = Text(reader, 4),
                            Updatetime = Text(reader, 5)
                        });
                    }
                }
                return list;
            });
        }

        public List<RalmetecBrokerBillBankinfo> GetAllBanks()
        {
            return Execute(conn =>
            {
                var list = new List<RalmetecBrokerBillBankinfo>();
                using (var cmd = new SQLiteCommand("select Id, Bankname, Headbankname, Province, City, Type, Createtime, Updatetime from BillBank", conn))
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        list.Add(new RalmetecBrokerBillBankinfo
                        {
                            Id = Text(reader, 0),
                            Bankname = Text(reader, 1),
                            Headbankname = Text(reader, 2),
                            Province = Text(reader, 3),
                            City = Text(reader, 4),
                            Type = Text(reader, 5),
                            Createtime = Text(reader, 6),
                            Updatetime = Text(reader, 7)
                        });
                    }
                }
                return list;
            });
        }

        /// <summary>
        /// The latest Updatetime of the cached institutions (null when there is none), the cursor
        /// of the incremental sync.
        /// </summary>
        public RalmetecBrokerBillInstinfo GetInstMaxDate()
        {
            // Only Updatetime is set; every other field of the returned object keeps its default.
            return new RalmetecBrokerBillInstinfo { Updatetime = MaxUpdatetime("BillInst") };
        }

        /// <summary>
        /// The latest Updatetime of the cached banks (null when there is none).
        /// </summary>
        public RalmetecBrokerBillBankinfo GetBankMaxDate()
        {
            return new RalmetecBrokerBillBankinfo { Updatetime = MaxUpdatetime("BillBank") };
        }

        public void DeleteInst()
        {
            // Empties the table but keeps it, so the created flag stays valid and the next
            // MaxUpdatetime returns null.
            Execute(conn => Run(conn, "delete from BillInst"));
        }

        public void DeleteBank()
        {
            Execute(conn => Run(conn, "delete from BillBank"));
        }

        private string MaxUpdatetime(string table)
        {
            return Execute(conn =>
            {
                // The table name is concatenated into the SQL because table names can't be
                // parameters; the two callers pass only the fixed names BillInst and BillBank.
                using (var cmd = new SQLiteCommand("select max(Updatetime) from " + table, conn))
                {
                    object value = cmd.ExecuteScalar();
                    // On an empty table, max returns one NULL, read as DBNull, which maps to null.
                    // Updatetime is stored as text, so max compares strings and "9" ranks above
                    // "10".
                    return value == null || value is DBNull ? null : value.ToString();
                }
            });
        }

        /// <summary>
        /// Runs work on an open connection, one caller at a time (pushes store from the thread
        /// pool while the sync runs).
        /// </summary>
        private T Execute<T>(Func<SQLiteConnection, T> work)
        {
            lock (sync)
            {
                // The folder has to exist before Open, which creates the file but not its
                // directory.
                if (!created)
                {
                    string dir = Path.GetDirectoryName(dbPath);
                    // A bare file name has an empty directory part, and then no folder is created.
                    if (!string.IsNullOrEmpty(dir))
                    {
                        Directory.CreateDirectory(dir);
                    }
                }
                using (var conn = new SQLiteConnection("Data Source=" + dbPath))
                {
                    conn.Open();
                    if (!created)
                    {
                        Run(conn, "create table if not exists BillInst (Id text primary key, Instname text, Province text, City text, Createtime text, Updatetime text)");
                        Run(conn, "create table if not exists BillBank (Id text primary key, Bankname text, Headbankname text, Province text, City text, Type text, Createtime text, Updatetime text)");
                        // Set only after both creates succeed, so if either throws, the next call
                        // tries again.
                        created = true;
                    }
                    // The work runs inside the lock on a connection disposed right after it
                    // returns, so it must not keep the connection or a reader beyond that.
                    return work(conn);
                }
            }
        }

        private static int Run(SQLiteConnection conn, string sql, params object[] values)
        {
            using (var cmd = new SQLiteCommand(sql, conn))
            {
                for (int i = 0; i < values.Length; i++)
                {
                    // Null values are bound as DBNull.Value, so a missing field is stored as SQL
                    // NULL.
                    cmd.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
                }
                return cmd.ExecuteNonQuery();
            }
        }

        private static string Text(SQLiteDataReader reader, int i)
        {
            // NULL columns read back as null; any other value becomes its string form.
            return reader.IsDBNull(i) ? null : reader.GetValue(i).ToString();
        }
    }
}
