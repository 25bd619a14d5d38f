using RALMETEC.Bill.Plugin.Model;
using RALMETEC.Bill.Plugin.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace RALMETEC.Bill.Plugin.Bill
{
    /// <summary>
    /// 票仓的本地数据：报价和票据取自 BillOfferHandler 保存的实时报价簿。condition 是报价表上的筛选
    /// 条件（可带开头的 "And"）；票据按视图的状态取："0" 报价，"1" 成交，"2" 已删除。给了 user 时只取
    /// 经纪人或对手方经纪人是 user 的报价。
    /// </summary>
    public static class RalmetecDao
    {
        public static List<RalmetecBrokerBillOfferdetail> GetAllRalmetecBrokerBillOfferdetail(string condition)
        {
            return GetOfferdetails(condition, "0", null);
        }

        public static List<RalmetecBrokerBillOfferdetail> GetRalmetecBrokerBillOfferdetailFromMQ(string condition, string user)
        {
            return GetOfferdetails(condition, "0", user);
        }

        public static List<RalmetecBrokerBillOffer> GetRalmetecBrokerBillOffer(string condition)
        {
            return GetOffers(condition, "0", null);
        }

        public static List<RalmetecBrokerBillOfferdetail> GetRalmetecBrokerBillOfferdetail2(string condition, string user)
        {
            return GetOfferdetails(condition, "1", user);
        }

        public static List<RalmetecBrokerBillOffer> GetRalmetecBrokerBillOffer2(string condition, string user)
        {
            return GetOffers(condition, "1", user);
        }

        public static List<RalmetecBrokerBillOfferdetail> GetRalmetecBrokerBillOfferdetail3(string condition)
        {
            return GetOfferdetails(condition, "2", null);
        }

        public static List<RalmetecBrokerBillOffer> GetRalmetecBrokerBillOffer3(string condition)
        {
            return GetOffers(condition, "2", null);
        }

        /// <summary>
        /// 有该状态票据的报价，各带其票据
        /// </summary>
        private static List<RalmetecBrokerBillOffer> GetOffers(string condition, string status, string user)
        {
            ILookup<string, RalmetecBrokerBillOfferdetail> details = GetOfferdetails(condition, status, user).ToLookup(d => d.Offerid);
            List<RalmetecBrokerBillOffer> offers = new List<RalmetecBrokerBillOffer>();
            foreach (DataRow row in OfferRows(condition, user).Where(r => details.Contains(r["Id"].ToString())))
            {
                RalmetecBrokerBillOffer offer = Fill(new RalmetecBrokerBillOffer(), row);
                offer.OfferDetails = new System.Collections.ObjectModel.ObservableCollection<RalmetecBrokerBillOfferdetail>(details[offer.Id]);
                offers.Add(offer);
            }
            return offers;
        }

        private static List<RalmetecBrokerBillOfferdetail> GetOfferdetails(string condition, string status, string user)
        {
            HashSet<string> offerIds = new HashSet<string>(OfferRows(condition, user).Select(r => r["Id"].ToString()));
            List<RalmetecBrokerBillOfferdetail> details = new List<RalmetecBrokerBillOfferdetail>();
            foreach (DataRow row in BillOfferHandler.Instance.QueryOfferDetails(new searchOfferDetailsPo { Status = status }).Rows)
            {
                if (!offerIds.Contains(row["Offerid"].ToString()))
                {
                    continue;
                }
                RalmetecBrokerBillOfferdetail detail = Fill(new RalmetecBrokerBillOfferdetail(), row);
                // 到期日同时以日期给出；没有到期日时为 MinValue
                detail.Maturitydate2 = row["Maturitydate"] as DateTime? ?? DateTime.MinValue;
                detail.Maturitydate = row["Maturitydate"] is DateTime date ? date.ToString("yyyy-MM-dd") : null;
                detail.QtyNum = detail.OriginalQty = row["QtyCal"] as decimal? ?? 0;
                details.Add(detail);
            }
            return details;
        }

        private static IEnumerable<DataRow> OfferRows(string condition, string user)
        {
            string filter = Regex.Replace(condition ?? "", @"^\s*and\b", "", RegexOptions.IgnoreCase).Trim();
            return BillOfferHandler.Instance.QueryOffer(filter).Rows.Cast<DataRow>()
                .Where(r => user == null || user.Equals(r["Brokername"]) || user.Equals(r["Opponentbroker"]));
        }

        /// <summary>
        /// 同名（不分大小写）的字符串属性取该列的值
        /// </summary>
        internal static T Fill<T>(T model, DataRow row)
        {
            foreach (DataColumn column in row.Table.Columns)
            {
                PropertyInfo property = typeof(T).GetProperty(column.ColumnName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (property != null && property.PropertyType == typeof(string) && property.CanWrite)
                {
                    property.SetValue(model, row[column].ToString());
                }
            }
            return model;
        }
    }
}
