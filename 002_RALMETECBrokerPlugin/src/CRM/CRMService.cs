/*
 * Wraps the shared CRMDataHandler cache in a single process-wide instance so broker-plugin screens
 * can search brokers, institutions and contacts. Both broker searches go through SearchBroker.
 * GetBroker passes an empty goods type, while GetBrokerByGoodstype turns a null goodstype into an
 * empty one. Institution searches either return the raw DataTable for grids or are mapped by
 * ToInsts into InstitutionalInfo objects for list and combo bindings. Apart from that instance,
 * the class holds no state.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using RALMETEC.Broker.Plugin.Model.DesignModel;
using RALMETEC.Common.CRM;
using RALMETEC.Common.Model.CRM;

namespace RALMETEC.Broker.Plugin.CRM
{
    /// <summary>
    /// 经纪插件对 CRM 缓存的查询
    /// </summary>
    public class CRMService
    {
        /// <summary>
        /// Created eagerly when the type is first used; the private constructor makes this the only
        /// instance.
        /// </summary>
        private static CRMService crmService = new CRMService();

        public static CRMService Instance
        {
            get { return crmService; }
        }

        private CRMService()
        {
        }

        /// <summary>
        /// 按账号、姓名或拼音查经纪人，authoriser 本人除外；列 Account、AccountName
        /// </summary>
        public DataTable GetBroker(string name, string authoriser, int resultNum)
        {
            return CRMDataHandler.Instance.SearchBroker(name, authoriser, string.Empty, resultNum);
        }

        /// <summary>
        /// 按名称查负责该券种(goodstype)的经纪人；列 AccountName、Idb_key
        /// </summary>
        public DataTable GetBrokerByGoodstype(string name, string filterName, int resultNum, string goodstype)
        {
            return CRMDataHandler.Instance.SearchBroker(name, filterName, goodstype ?? string.Empty, resultNum);
        }

        /// <summary>
        /// 按名称、代码或拼音查机构，作为搜索结果表格的数据源
        /// </summary>
        public DataTable GetInstByNameTerm(string name, int resultNum)
        {
            return CRMDataHandler.Instance.SearchInst(name, resultNum);
        }

        /// <summary>
        /// instkeys 为带引号的机构 id 列表，如 "'1','2'"
        /// </summary>
        public DataTable GetInstByIn(string instkeys, int resultNum)
        {
            // Turns the quoted key list into bare ids. For example, "'1', '2'" splits into "'1'"
            // and " '2'", and Trim followed by Trim('\'') gives "1" and "2". A null instkeys
            // throws a NullReferenceException at Split.
            var keys = instkeys.Split(',').Select(k => k.Trim().Trim('\'')).ToList();
            return CRMDataHandler.Instance.SearchInstByKeys(keys, resultNum);
        }

        /// <summary>
        /// 按姓名或拼音查交易员；列 instid、namecn、idbkey
        /// </summary>
        public DataTable GetContactByName(string name, int resultNum)
        {
            return CRMDataHandler.Instance.SearchContact(name, resultNum);
        }

        public CrmInstPo GetContactByIdbKey(string idbKey)
        {
            var po = new CrmInstPo();
            // Only PinYin and PinYinFull are filled, from the first matching row. With no match
            // the caller gets an empty CrmInstPo, never null.
            DataTable dt = CRMDataHandler.Instance.SearchContactByKey(idbKey);
            if (dt.Rows.Count > 0)
            {
                po.PinYin = dt.Rows[0]["pinyin"].ToString();
                po.PinYinFull = dt.Rows[0]["pinyinfull"].ToString();
            }
            return po;
        }

        /// <summary>
        /// 按名称或全拼查机构
        /// </summary>
        public List<InstitutionalInfo> GetAllInstByNameFuall(string name, int resultNum)
        {
            // A null name is passed on as an empty search term.
            return ToInsts(CRMDataHandler.Instance.SearchInst(name ?? string.Empty, resultNum));
        }

        /// <summary>
        /// condition 为 null 时取全部机构
        /// </summary>
        public IEnumerable<InstitutionalInfo> GetAllInstByCondition(string condition, int resultNum)
        {
            // Same null-to-empty handling as GetAllInstByNameFuall, on the same SearchInst call.
            return ToInsts(CRMDataHandler.Instance.SearchInst(condition ?? string.Empty, resultNum));
        }

        private static List<InstitutionalInfo> ToInsts(DataTable dt)
        {
            // Every row must carry the six columns named here, or the indexer throws. DBNull cells
            // become empty strings through ToString.
            return dt.Rows.Cast<DataRow>().Select(row => new InstitutionalInfo
            {
                Idbkey = row["idbkey"].ToString(),
                Shortnamecn = row["shortnamecn"].ToString(),
                shortnameen = row["shortnameen"].ToString(),
                instcode = row["instcode"].ToString(),
                pinyin = row["pinyin"].ToString(),
                pinyinfull = row["pinyinfull"].ToString(),
            }).ToList();
        }
    }
}
