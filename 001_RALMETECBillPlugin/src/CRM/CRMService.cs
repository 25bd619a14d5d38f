/*
 * Builds SQL filter text for bill-business contacts, brokers and institutions and passes it to
 * CRMDataHandler.Instance. Results come back either as the raw DataTable or mapped into
 * DataGridDataPo, CrmInst or BrokerInfoPo objects. Callers reach the class only through the static
 * Instance, so they all share one object that keeps no state of its own. Values placed inside
 * quoted literals are either run through EscapeSql or have their quotes stripped, while
 * GetContactByIn inserts its instkeys text as given. Single-object lookups return an empty,
 * non-null object when no row matches, and list lookups return an empty list.
 */
using RALMETEC.Bill.Plugin.Model;
using System;
using System.Collections.Generic;
using System.Data;
using RALMETEC.Common.Model.CRM;
using RALMETEC.Common.CRM;

namespace RALMETEC.Bill.Plugin.CRM
{
    class CRMService : ICRMService
    {
        /// <summary>
        /// The static field initializer creates this object, and the private constructor keeps it
        /// the only instance, so Instance hands the same object to every caller.
        /// </summary>
        private static ICRMService crmService = new CRMService();

        public static ICRMService Instance
        {
            get { return crmService; }
        }

        private CRMService()
        {

        }

        /// <summary>
        /// Doubles each single quote so the value stays inside one '...' SQL literal, e.g. a'b
        /// becomes a''b. A null value yields null, which string.Format then writes as empty text.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value?.Replace("'", "''");
        }

        public DataTable GetContactByIn(string instkeys, int resultNum)
        {
            string sqlText = @"biztype like '%bill%' ";
            // instkeys goes between the parentheses unchanged, so callers must pass an already
            // quoted, comma-separated list such as 'k1','k2'. The biztype condition keeps only
            // rows whose biztype contains bill.
            sqlText += string.Format(" and instid in ({0})", instkeys);
            return CRMDataHandler.Instance.SearchContactBySql(sqlText, resultNum);
        }

        public DataTable GetBrokerBykey(string instkeys, int resultNum)
        {
            if (!string.IsNullOrWhiteSpace(instkeys))
            {
                // Single quotes and asterisks are removed, not escaped, before the key goes to
                // SearchBillBroker; a null or blank key is passed on unchanged.
                instkeys = instkeys.Replace("'", "").Replace("*", "");
            }
            return CRMDataHandler.Instance.SearchBillBroker(instkeys, resultNum);
        }

        public DataTable GetAllBroker(int resultNum)
        {
            string sqlText = string.Empty;
            // Term_ids is the only condition, and resultNum is passed straight through to
            // SearchBrokerBySql.
            sqlText +=
                @" Term_ids like '%Bill%'";
            return CRMDataHandler.Instance.SearchBrokerBySql(sqlText, resultNum);
        }

        /// <summary>
        /// 根据过滤条件 获取经纪人 会先精确搜索，若数据没搜索到，再去模糊搜索（mantis 39816）
        /// </summary>
        /// <param name="brokerName"></param>
        /// <param name="filterName"></param>
        /// <param name="resultNum"></param>
        /// <returns></returns>
        public DataTable GetBrokerWithFilters(string brokerName, string filterName, int resultNum)
        {
            // Quotes are stripped from brokerName, while filterName is escaped with EscapeSql
            // instead.
            brokerName = brokerName.Replace("'", "");
            DataTable dt = null;
            string sqlText = string.Empty;
            // The exact query tests Account, AccountName and PinYin for equality. The fuzzy query
            // below wraps the same value in % for a substring match, e.g. brokerName abc matches
            // AccountName xabcx.
            string sqlTextExact = sqlText + string.Format(@"  Term_ids like '%bill%' and  (Account = '{0}' or AccountName = '{0}' or PinYin = '{0}')", brokerName);//精确查询
            sqlText += string.Format(@"  Term_ids like '%bill%' and  (Account like '%{0}%' or AccountName like '%{0}%'  or PinYin like '%{0}%')",brokerName);
            // The exclusion is added only to the fuzzy query, so an exact match named filterName
            // is still returned by the first query.
            if (filterName != null)
                sqlText += string.Format(" and AccountName <> '{0}'", EscapeSql(filterName));

            //先精确查询
            dt = CRMDataHandler.Instance.SearchBrokerBySql(sqlTextExact, resultNum);
            // The fuzzy query runs only when the exact query returns zero rows; any exact hit is
            // returned on its own, even when fuzzy matches also exist.
            if(dt.Rows.Count == 0)
                dt = CRMDataHandler.Instance.SearchBrokerBySql(sqlText, resultNum);
            return dt;
        }

        public List<DataGridDataPo> GetContactByCondition(string instkeys, string nameKey, int resultNum)
        {
            if (!string.IsNullOrWhiteSpace(nameKey))
            {
                // Straight and typographic single quotes and asterisks are removed before nameKey
                // goes into the LIKE patterns.
                nameKey = nameKey.Replace("'", "").Replace("’", "").Replace("*","");
            }
            List<DataGridDataPo> datacontactList = new List<DataGridDataPo>();
            nameKey = nameKey.Replace("'", "");
            string sqlText = @" biztype like '%Bill%' ";
            // The key is matched as a substring of namecn, pinyin or pinyinfull. An empty key
            // gives '%%', which leaves only the biztype and optional institution conditions to
            // narrow the rows.
            sqlText += string.Format(" and (namecn like '%{0}%'  or pinyin like '%{0}%' or pinyinfull  like '%{0}%')", nameKey);
            if (!string.IsNullOrWhiteSpace(instkeys))
            {
                // Unlike GetContactByIn, the whole instkeys text becomes one quoted literal, so it
                // selects a single institution id; a blank value drops the institution condition
                // entirely.
                sqlText += string.Format(" and instid in ('{0}')", EscapeSql(instkeys));
            }
            DataTable dtContact = CRMDataHandler.Instance.SearchContactBySql(sqlText, resultNum);
            if (dtContact != null && dtContact.Rows.Count > 0)
            {
                foreach (DataRow row in dtContact.Rows)
                {
                     // Each row maps to one DataGridDataPo. InstTraderName puts the trimmed namecn
                     // in parentheses after instname, e.g. instname BankA and namecn ' T1 ' give
                     // BankA(T1). A DBNull column turns into empty text through ToString.
                     DataGridDataPo dcon = new DataGridDataPo()
                     {
                         InstTraderName = string.Format("{0}({1})", row["instname"], (row["namecn"]?.ToString() ?? "").Trim()),
                         IdbKey = row["idbkey"]?.ToString() ?? "",
                         InstIdbKey = row["instid"]?.ToString() ?? "",
                         TraderName = row["namecn"]?.ToString() ?? "",
                         InstName = row["instname"]?.ToString() ?? "",
                         PinYinFull = row["pinyinfull"]?.ToString() ?? "",
                         Managers = row["managers"]?.ToString() ?? "",
                     };
                    datacontactList.Add(dcon);
                }
            }
            return datacontactList;
        }

        public List<DataGridDataPo> GetContactByInst(string instkeys, int resultNum)
        {
            List<DataGridDataPo> datacontactList = new List<DataGridDataPo>();
            string sqlText = @" biztype like '%Bill%' ";
            // Uses the same query and row mapping as GetContactByCondition, minus the name filter.
            // The institution condition is always added here, so a null or empty instkeys becomes
            // in ('').
            sqlText += string.Format(" and instid in ('{0}')", EscapeSql(instkeys));
            DataTable dtContact = CRMDataHandler.Instance.SearchContactBySql(sqlText, resultNum);
            if (dtContact != null && dtContact.Rows.Count > 0)
            {
                foreach (DataRow row in dtContact.Rows)
                {
                    DataGridDataPo dcon = new DataGridDataPo()
                    {
                        InstTraderName = string.Format("{0}({1})", row["instname"], (row["namecn"]?.ToString() ?? "").Trim()),
                        IdbKey = row["idbkey"]?.ToString() ?? "",
                        InstIdbKey = row["instid"]?.ToString() ?? "",
                        TraderName = row["namecn"]?.ToString() ?? "",
                        InstName = row["instname"]?.ToString() ?? "",
                        PinYinFull = row["pinyinfull"]?.ToString() ?? "",
                        Managers = row["managers"]?.ToString() ?? "",
                    };
                    datacontactList.Add(dcon);
                }
            }
            return datacontactList;
        }

        public CrmInst GetInstBykey(string instkeys)
        {
            CrmInst instPo = new CrmInst();
            // Only the first row is copied, with each column read by name through ToString, so
            // DBNull gives empty text. With no rows, the returned CrmInst keeps its default field
            // values.
            DataTable dt = CRMDataHandler.Instance.SearchBillInstByKey(instkeys);
            if (dt != null && dt.Rows.Count > 0)
            {
                instPo.idbkey = dt.Rows[0]["idbkey"].ToString();
                instPo.shortnamecn = dt.Rows[0]["shortnamecn"].ToString();
                instPo.shortnameen = dt.Rows[0]["shortnameen"].ToString();
                instPo.instcode = dt.Rows[0]["instcode"].ToString();
                instPo.cityvalue = dt.Rows[0]["cityvalue"].ToString();
                instPo.insttypevalue = dt.Rows[0]["insttypevalue"].ToString();
                instPo.createtime = dt.Rows[0]["createtime"].ToString();
                instPo.updatetime = dt.Rows[0]["updatetime"].ToString();
                instPo.pinyin = dt.Rows[0]["pinyin"].ToString();
                instPo.pinyinfull = dt.Rows[0]["pinyinfull"].ToString();
                instPo.taglist = dt.Rows[0]["taglist"].ToString();
                instPo.id = dt.Rows[0]["id"].ToString();
            }
            return instPo;
        }

        public DataGridDataPo GetTraderBykey(string traderid)
        {
            DataGridDataPo dcon = new DataGridDataPo();

            string sqlText = @" biztype like '%Bill%' ";
            // resultNum is fixed at 1 because idbkey is matched exactly. When nothing matches, the
            // default DataGridDataPo created above is returned, so the result is never null.
            sqlText += string.Format(" and idbkey  ='{0}'", EscapeSql(traderid));

            DataTable dtContact = CRMDataHandler.Instance.SearchContactBySql(sqlText, 1);
            if (dtContact != null && dtContact.Rows.Count > 0)
            {
                DataRow row = dtContact.Rows[0];
                dcon = new DataGridDataPo()
                {
                    InstTraderName = string.Format("{0}({1})", row["instname"], (row["namecn"]?.ToString() ?? "").Trim()),
                    IdbKey = row["idbkey"]?.ToString() ?? "",
                    InstIdbKey = row["instid"]?.ToString() ?? "",
                    TraderName = row["namecn"]?.ToString() ?? "",
                    InstName = row["instname"]?.ToString() ?? "",
                    PinYinFull = row["pinyinfull"]?.ToString() ?? "",
                    Managers = row["managers"]?.ToString() ?? "",
                };
            }
            return dcon;
        }

        public DataGridDataPo GetTraderByName(string instId, string traderName)
        {
            DataGridDataPo dcon = new DataGridDataPo();

            string sqlText = @" biztype like '%Bill%'  ";
            // instid and namecn must both match exactly, and only the first matching row is
            // mapped.
            sqlText += string.Format(" and instid='{0}' and namecn  ='{1}'", EscapeSql(instId), EscapeSql(traderName));

            DataTable dtContact = CRMDataHandler.Instance.SearchContactBySql(sqlText, 1);
            if (dtContact != null && dtContact.Rows.Count > 0)
            {
                DataRow row = dtContact.Rows[0];
                dcon = new DataGridDataPo()
                {
                    InstTraderName = string.Format("{0}({1})", row["instname"], (row["namecn"]?.ToString() ?? "").Trim()),
                    IdbKey = row["idbkey"]?.ToString() ?? "",
                    InstIdbKey = row["instid"]?.ToString() ?? "",
                    TraderName = row["namecn"]?.ToString() ?? "",
                    InstName = row["instname"]?.ToString() ?? "",
                    PinYinFull = row["pinyinfull"]?.ToString() ?? "",
                    Managers = row["managers"]?.ToString() ?? "",
                };
            }
            return dcon;
        }

        public BrokerInfoPo GetBrokerInfoById(string brokerId)
        {
            BrokerInfoPo BrokerInfo = new BrokerInfoPo();
            DataTable dt = null;
            string sqlText = string.Empty;

            // Idb_key is matched exactly among bill brokers. Columns are read by name, so DBNull
            // values become empty text, and an unmatched id leaves BrokerInfo at its defaults.
            sqlText +=
              " Term_ids like '%Bill%'  And  Idb_key='" + EscapeSql(brokerId) + "'";

            dt = CRMDataHandler.Instance.SearchBrokerBySql(sqlText, 1);
            if (dt != null && dt.Rows.Count > 0)
            {
                var row = dt.Rows[0];

                BrokerInfo.Idb_key = row["Idb_key"].ToString();
                BrokerInfo.AccountId = row["AccountId"].ToString();
                BrokerInfo.AccountName = row["AccountName"].ToString();
                BrokerInfo.Account = row["Account"].ToString();
                BrokerInfo.UpdateTime = row["UpdateTime"].ToString();
                BrokerInfo.PinYin = row["PinYin"].ToString();
                BrokerInfo.Term_ids = row["Term_ids"].ToString();
                BrokerInfo.SerialNumber = row["SerialNumber"].ToString();
            }
            return BrokerInfo;
        }
    }
}
