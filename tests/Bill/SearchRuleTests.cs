/*
 * Seeds the bank cache with five banks and offer S1 with five bills, then checks which Billids
 * QueryOfferDetails returns under the bank-class, maturity, quantity, drawee and broker filters.
 * The bills name their banks only by these Ids. Query pins each search to S1 and joins the sorted
 * Billids, so each expected value is an ascending comma list.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using RALMETEC.Bill.Plugin.Model;
using RALMETEC.Bill.Plugin.Utils;
using RALMETEC.Frame.Utils;
using Xunit;

namespace RALMETEC.Tests.Bill
{
    /// <summary>
    /// The bill filters of the bill store (QueryOfferDetails) over bills whose banks come from the
    /// bank cache.
    /// </summary>
    [Collection("bus")]
    public class SearchRuleTests : IDisposable
    {
        private readonly SharedState state = BillTestEnv.Join();

        public SearchRuleTests()
        {
            BillCEDASvr svr = BillCEDASvr.Instance;
            // Bank types are k1 B, k2 and k3 C, k4 R, k5 V.
            BillTestEnv.Push(svr.Topic_BankInfo, Bank("k1", "中国工商银行股份有限公司", "B"));
            BillTestEnv.Push(svr.Topic_BankInfo, Bank("k2", "北京银行股份有限公司", "C"));
            BillTestEnv.Push(svr.Topic_BankInfo, Bank("k3", "齐鲁银行股份有限公司", "C"));
            BillTestEnv.Push(svr.Topic_BankInfo, Bank("k4", "某农村商业银行股份有限公司", "R"));
            BillTestEnv.Push(svr.Topic_BankInfo, Bank("k5", "某村镇银行股份有限公司", "V"));
            // d5 has no accept bank and d1 no direct bank.
            BillTestEnv.Push(svr.Topic_Offer, new RalmetecBrokerBillOffer
            {
                Id = "S1", Side = "1", Status = "0",
                OfferDetails = new ObservableCollection<RalmetecBrokerBillOfferdetail>
                {
                    Bill("d1", "k1", "", "5000000", "2025-03-10", "甲公司"),
                    Bill("d2", "k2", "k3", "1000000", "2025-06-20", "乙公司"),
                    Bill("d3", "k3", "k2", "20000000", "2025-09-01", "甲公司分公司"),
                    Bill("d4", "k5", "k4", "3000000", "2025-12-31", "丙"),
                    Bill("d5", "", "k1", "2000000", "2025-04-01", "丁")
                }
            });
        }

        public void Dispose()
        {
            state.Dispose();
        }

        private static RalmetecBrokerBillBankinfo Bank(string id, string head, string type)
        {
            return new RalmetecBrokerBillBankinfo { Id = id, Bankname = head + id, Headbankname = head, Type = type, Updatetime = "2025-01-01 00:00:00" };
        }

        private static RalmetecBrokerBillOfferdetail Bill(string billId, string acceptId, string directId, string qty, string maturity, string drawee)
        {
            // A bank name is set only when its Id is, so an empty Id leaves the bill with no bank
            // in that role.
            return new RalmetecBrokerBillOfferdetail
            {
                Id = "S1" + billId, Offerid = "S1", Billid = billId, Qty = qty, Maturitydate = maturity, Drawee = drawee, Status = "0",
                Acceptbankid = acceptId, Acceptbank = acceptId == "" ? "" : "承兑" + acceptId,
                Directbankid = directId, Directbank = directId == "" ? "" : "直贴" + directId
            };
        }

        [Theory]
        [InlineData("B", "", "d1")]
        [InlineData("C", "", "d3")]
        [InlineData("C,D", "", "d2,d3")]
        [InlineData("I，F", "", "d4,d5")]
        [InlineData("I，F,B", "", "d1,d4,d5")]
        [InlineData("", "C", "d2")]
        [InlineData("5", "C", "d2")]
        [InlineData("", "C,D", "d2,d3")]
        [InlineData("", "R", "d4")]
        public void BankClasses(string accept, string direct, string expected)
        {
            // A class code is not matched by the cached Type alone: k2 and k3 are both C, yet "C"
            // keeps d3 only while "C,D" keeps d2 and d3.
            Assert.Equal(expected, Query(new searchOfferDetailsPo { Acceptbank = accept, Directbank = direct }));
        }

        [Theory]
        [InlineData("2025-06-01", null, null, null, "d2,d3,d4")]
        [InlineData(null, "2025-06-30", null, null, "d1,d2,d5")]
        [InlineData("2025-04-01", "2025-09-01", null, null, "d2,d3,d5")]
        [InlineData(null, null, "2025-05-01", "2025-10-01", "d1,d4,d5")]
        public void MaturityRanges(string from, string to, string notFrom, string notTo, string expected)
        {
            // Bounds are inclusive, so 2025-04-01 to 2025-09-01 keeps d5 and d3, which mature on
            // those days. The NoInc pair drops bills inside its range, here d2 and d3.
            Assert.Equal(expected, Query(new searchOfferDetailsPo
            {
                Maturitydate = Date(from), Maturitydate2 = Date(to), NoIncMaturitydate = Date(notFrom), NoIncMaturitydate2 = Date(notTo)
            }));
        }

        [Theory]
        [InlineData("200", "", "d1,d3,d4,d5")]
        [InlineData("", "300", "d2,d4,d5")]
        [InlineData("200", "500", "d1,d4,d5")]
        public void QuantitiesInTenThousands(string start, string end, string expected)
        {
            // The bounds are in ten thousands and bill Qty in units, so d5's 2000000 counts as
            // 200. Both ends are inclusive: 200 to 500 keeps d5, d4 (300) and d1 (500).
            Assert.Equal(expected, Query(new searchOfferDetailsPo { QtyStart = start, QtyEnd = end }));
        }

        [Theory]
        [InlineData("0", "甲", "d1,d3")]
        [InlineData("1", "甲 丙", "d2,d5")]
        public void Drawer(string choose, string text, string expected)
        {
            // Choose "0" keeps drawees that contain the text. Choose "1" drops any drawee that
            // contains one of the space-separated words.
            Assert.Equal(expected, Query(new searchOfferDetailsPo { DraweeChooseStatus = choose, DraweeStr = text }));
        }

        [Fact]
        public void BrokerKeepsTheUsersOwnBills()
        {
            // SharedState puts LocalEnv.UserInfo back on dispose.
            LocalEnv.UserInfo = new UserInfo { UserId = "u1", FullName = "张三" };
            var bills = new ObservableCollection<RalmetecBrokerBillOfferdetail>
            {
                Bill("d6", "k1", "", "1000000", "2025-03-10", "戊"), Bill("d7", "k1", "", "1000000", "2025-03-10", "戊")
            };
            // The Bill helper ties bills to S1, so this loop moves them to offer S2 and gives them
            // different brokers.
            foreach (RalmetecBrokerBillOfferdetail bill in bills)
            {
                bill.Id = "S2" + bill.Billid;
                bill.Offerid = "S2";
                bill.Brokername = bill.Billid == "d6" ? "张三" : "李四";
            }
            BillTestEnv.Push(BillCEDASvr.Instance.Topic_Offer, new RalmetecBrokerBillOffer { Id = "S2", Side = "1", Status = "0", OfferDetails = bills });

            // Brokername "1" is expected to keep only the bills whose broker equals the user's
            // FullName.
            DataTable dt = BillOfferHandler.Instance.QueryOfferDetails(new searchOfferDetailsPo { offerId = "S2", Brokername = "1" });
            Assert.Equal("d6", Assert.Single(dt.Rows.Cast<DataRow>())["Billid"]);
        }

        private static DateTime? Date(string text)
        {
            // Null stays null, so that bound is left unset.
            return text == null ? (DateTime?)null : DateTime.Parse(text);
        }

        private static string Query(searchOfferDetailsPo po)
        {
            po.offerId = "S1";
            DataTable dt = BillOfferHandler.Instance.QueryOfferDetails(po);
            return string.Join(",", dt.Rows.Cast<DataRow>().Select(r => r["Billid"].ToString()).OrderBy(x => x));
        }
    }
}
