/*
 * Searches CRM contacts for group member selection. Each public query passes its arguments to
 * CRMDataHandler and turns the returned DataTable into CRMContactModel items through ToContacts.
 * As a result, all queries share one column mapping and one empty-result rule. The single instance
 * is held in a static field.
 */
using RALMETEC.Common.CRM;
using RALMETEC.Matching.Plugin.Model;
using System.Collections.Generic;
using System.Data;

namespace RALMETEC.Matching.Plugin.Utils
{
    /// <summary>
    /// 从 CRM 查询联系人（群发组成员的候选）
    /// </summary>
    public class CRMService
    {
        private static CRMService crmService = new CRMService();

        public static CRMService Instance
        {
            get { return crmService; }
        }

        private CRMService()
        {
        }

        /// <summary>
        /// 按联系人名称或拼音查询
        /// </summary>
        public List<CRMContactModel> GetContactByContactName(string contactName, int resultNum)
        {
            return ToContacts(CRMDataHandler.Instance.SearchContactByName(contactName, resultNum));
        }

        /// <summary>
        /// 按机构名称查询，contactName 不为空时再按联系人名称过滤
        /// </summary>
        public List<CRMContactModel> GetContactByInstName(string instName, int resultNum, string contactName)
        {
            // The handler takes contactName before resultNum, the reverse of this method's own
            // parameter order.
            return ToContacts(CRMDataHandler.Instance.SearchContactByInstName(instName, contactName, resultNum));
        }

        /// <summary>
        /// 默认的联系人，最多 resultNum 条
        /// </summary>
        public List<CRMContactModel> InstContactByContactName(int resultNum)
        {
            return ToContacts(CRMDataHandler.Instance.SearchContacts(resultNum));
        }

        private static List<CRMContactModel> ToContacts(DataTable dtContact)
        {
            List<CRMContactModel> datacontactList = new List<CRMContactModel>();
            // A null or empty table gives an empty list rather than null, so callers can iterate
            // without checking.
            if (dtContact != null && dtContact.Rows.Count > 0)
            {
                foreach (DataRow row in dtContact.Rows)
                {
                    // Each column goes through ?.ToString() ?? "", so a database null (DBNull,
                    // whose ToString is empty) or a null cell becomes "". InstTraderName is
                    // "instname(namecn)" with only namecn trimmed: instname A with namecn " B "
                    // gives "A(B)".
                    CRMContactModel dcon = new CRMContactModel()
                    {
                        InstTraderName = string.Format("{0}({1})", row["instname"], (row["namecn"]?.ToString() ?? "").Trim()),
                        IdbKey = row["idbkey"]?.ToString() ?? "",
                        InstIdbKey = row["instid"]?.ToString() ?? "",
                        TraderName = row["namecn"]?.ToString() ?? "",
                        InstName = row["instname"]?.ToString() ?? "",
                        PinYinFull = row["pinyinfull"]?.ToString() ?? "",
                        Managers = row["managers"]?.ToString() ?? "",
                        Traderqbid = row["qbid"]?.ToString() ?? "",
                        Instqbid = row["instqbid"]?.ToString() ?? "",
                    };
                    datacontactList.Add(dcon);
                }
            }
            return datacontactList;
        }
    }
}
