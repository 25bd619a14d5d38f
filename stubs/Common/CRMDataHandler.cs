// Stand-in for the host's CRM cache (RALMETEC.Common.CRM.CRMDataHandler): an SQLite database with a
// broker, an institution and a contact table, holding the columns the plug-ins' SQL and readers
// name. It starts empty (crm.db beside the program); only tests fill it. Each Search…BySql runs the
// caller's where clause as it is given.
using System;
using System.Data;
using System.Data.SQLite;
using System.IO;
using RALMETEC.Common.Model.CRM;
using RALMETEC.Frame.Plugin;

namespace RALMETEC.Common.CRM
{
    public partial class CRMDataHandler
    {
        private const string Schema =
            "create table if not exists broker (Idb_key text, AccountId text, AccountName text, Account text, UpdateTime text, PinYin text, Term_ids text, SerialNumber text);" +
            "create table if not exists inst (id text, idbkey text, shortnamecn text, shortnameen text, instcode text, cityvalue text, insttypevalue text, createtime text, updatetime text, pinyin text, pinyinfull text, taglist text);" +
            "create table if not exists contact (idbkey text, instid text, instname text, namecn text, pinyin text, pinyinfull text, managers text, biztype text, QQNumbers text, qbid text, instqbid text);";

        private static readonly CRMDataHandler instance = new CRMDataHandler();

        public static CRMDataHandler Instance
        {
            get { return instance; }
        }

        private CRMDataHandler()
        {
        }

        /// <summary>The host application of the plug-in that loaded last.</summary>
        public PluginApplication Application { get; set; }

        /// <summary>The database file; a test may point it elsewhere.</summary>
        public string DatabaseFile { get; set; } = Path.Combine(AppContext.BaseDirectory, "crm.db");

        /// <summary>Runs a statement whose values are @p0, @p1, … in order.</summary>
        public int Execute(string sql, params object[] values)
        {
            using (var conn = Open())
            using (var cmd = Command(conn, sql, values))
            {
                return cmd.ExecuteNonQuery();
            }
        }

        public DataTable SearchBrokerBySql(string where, int resultNum)
        {
            return Query("select * from broker where " + where + " limit " + resultNum);
        }

        public DataTable SearchContactBySql(string where, int resultNum)
        {
            return Query("select * from contact where " + where + " limit " + resultNum);
        }

        /// <summary>Bill brokers whose account, name or pinyin holds the key.</summary>
        public DataTable SearchBillBroker(string key, int resultNum)
        {
            return Query("select * from broker where Term_ids like '%bill%' and (Account like @p0 or AccountName like @p0 or PinYin like @p0) limit " + resultNum, "%" + key + "%");
        }

        public DataTable SearchBillBrokerByKey(string idbKey, int resultNum)
        {
            return Query("select * from broker where Term_ids like '%bill%' and Idb_key = @p0 limit " + resultNum, idbKey);
        }

        public DataTable SearchBillBrokerByName(string name)
        {
            return Query("select * from broker where Term_ids like '%bill%' and AccountName = @p0", name);
        }

        /// <summary>Institutions whose names, code or pinyin hold the key.</summary>
        public DataTable SearchBillInst(string key)
        {
            return Query("select * from inst where shortnamecn like @p0 or shortnameen like @p0 or instcode like @p0 or pinyin like @p0 or pinyinfull like @p0", "%" + key + "%");
        }

        public DataTable SearchBillInstByKey(string idbKey)
        {
            return Query("select * from inst where idbkey = @p0", idbKey);
        }

        public DataTable GetContactByInstIdAndContactName(string instId, string contactName)
        {
            return Query("select * from contact where instid = @p0 and namecn = @p1", instId, contactName);
        }

        /// <summary>The pinyin of an institution; empty when it is unknown.</summary>
        public CrmInstPo GetInstByIdbKey(string idbKey)
        {
            var po = new CrmInstPo();
            DataTable dt = SearchBillInstByKey(idbKey);
            if (dt.Rows.Count > 0)
            {
                po.PinYin = dt.Rows[0]["pinyin"].ToString();
                po.PinYinFull = dt.Rows[0]["pinyinfull"].ToString();
            }
            return po;
        }

        private DataTable Query(string sql, params object[] values)
        {
            using (var conn = Open())
            using (var cmd = Command(conn, sql, values))
            using (var adapter = new SQLiteDataAdapter(cmd))
            {
                var dt = new DataTable();
                adapter.Fill(dt);
                return dt;
            }
        }

        private SQLiteConnection Open()
        {
            var conn = new SQLiteConnection("Data Source=" + DatabaseFile);
            conn.Open();
            using (var cmd = new SQLiteCommand(Schema, conn))
            {
                cmd.ExecuteNonQuery();
            }
            return conn;
        }

        private static SQLiteCommand Command(SQLiteConnection conn, string sql, object[] values)
        {
            var cmd = new SQLiteCommand(sql, conn);
            for (int i = 0; i < values.Length; i++)
            {
                cmd.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
            }
            return cmd;
        }
    }
}
