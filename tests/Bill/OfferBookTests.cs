/*
 * Drives the bill offer handler singleton through the shared test bus: paged loading of the offer
 * book, pushed offers and system parameters, and request-reply calls for credit groups and quote
 * reviews. state.Reply registers the reply for a named request and Push delivers a topic message.
 * Each test wires the bus, acts on BillOfferHandler.Instance, then reads its tables or the
 * captured requests. Offer and Bill build fixtures, and pushed offers also edit the reservation
 * XML file that Consts.Xmlpath points to.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;
using RALMETEC.Bill.Plugin.Enum;
using RALMETEC.Bill.Plugin.Model;
using RALMETEC.Bill.Plugin.Utils;
using Xunit;

namespace RALMETEC.Tests.Bill
{
    /// <summary>
    /// Shares the "bus" collection with the other bill tests, which use the same BillCEDASvr and
    /// handler singleton, so xUnit does not run them in parallel.
    /// </summary>
    [Collection("bus")]
    public class OfferBookTests : IDisposable
    {
        private readonly BillCEDASvr svr = BillCEDASvr.Instance;
        private readonly SharedState state = BillTestEnv.Join();

        public void Dispose()
        {
            state.Dispose();
        }

        /// <summary>
        /// Once loaded, Side "1" shows as "Bid" and "2" as "Ofr"; the maturity range spans three
        /// months, which loading turns into the month list "Mar,Apr,May".
        /// </summary>
        private static RalmetecBrokerBillOffer Offer(string id, string side, params RalmetecBrokerBillOfferdetail[] details)
        {
            return new RalmetecBrokerBillOffer
            {
                Id = id, Side = side, Status = "0", Detailsflag = "1", Qty = "1.5", Unit = "亿", Price = "1.85",
                Maturitydate = "2025-03-10至2025-05-20",
                OfferDetails = new ObservableCollection<RalmetecBrokerBillOfferdetail>(details)
            };
        }

        private static RalmetecBrokerBillOfferdetail Bill(string offerId, string billId, string qty, string status = "0")
        {
            // The detail Id joins offer and bill ids, so it stays unique across offers sharing a
            // bill id.
            return new RalmetecBrokerBillOfferdetail { Id = offerId + billId, Offerid = offerId, Billid = billId, Qty = qty, Status = status, Maturitydate = "2025-05-20" };
        }

        [Fact]
        public void LoadFillsTheBookFromThePagedSearch()
        {
            // L1 carries three bills, of which only B1 survives loading; L2 and L3 have none.
            var book = new List<RalmetecBrokerBillOffer>
            {
                Offer("L1", "1", Bill("L1", "B1", "5000000"), Bill("L1", "票据B2", "100"), Bill("L1", "B3", "")),
                Offer("L2", "2"),
                Offer("L3", "2")
            };
            var asked = new List<SearchOfferReq>();
            state.Reply<SearchOfferReq>("searchOffer", req =>
            {
                asked.Add(req);
                // Pages the book by pageNum and pageSize and reports the full count in totalSize,
                // so the handler can work out how many pages to ask for.
                return new SearchOfferReply { Code = "0000", totalSize = book.Count, Data = book.Skip((req.pageNum - 1) * req.pageSize).Take(req.pageSize).ToList() };
            });
            // Empties the singleton's tables so rows left by earlier tests don't count.
            BillOfferHandler.Instance.ClearOffer();

            BillOfferHandler.Instance.Load();

            DataTable offers = BillOfferHandler.Instance.QueryOffer("Status = '0'");
            Assert.Equal(new[] { "L1", "L2", "L3" }, offers.Rows.Cast<DataRow>().Select(r => r["Id"].ToString()).OrderBy(x => x));
            DataRow l1 = BillOfferHandler.Instance.dtOffer.Rows.Find("L1");
            Assert.Equal("Bid", l1["Side"]);
            // Quantity and unit are joined into one column.
            Assert.Equal("1.5亿", l1["QtyUnit"]);
            Assert.Equal("Mar,Apr,May", l1["Month"]);
            // The bill with id "票据B2" and the one with an empty amount are left out of the detail
            // table.
            Assert.Equal(new[] { "B1" }, BillOfferHandler.Instance.dtOfferDetails.Rows.Cast<DataRow>().Select(r => r["Billid"].ToString()));
            // The detail query shows the amount in ten thousands: 5000000 reads as 500.
            Assert.Equal("500", BillOfferHandler.Instance.QueryOfferDetails(new searchOfferDetailsPo { offerId = "L1" }).Rows[0]["Qty"]);
            // The first request asks for one offer, the second for a page of 200, which covers all
            // three.
            Assert.Equal(new[] { 1, 200 }, asked.Select(r => r.pageSize));

            BillOfferHandler.Instance.Load();
            // A second Load sends just one more request.
            Assert.Equal(3, asked.Count);
        }

        [Fact]
        public void OfferPushUpdatesTheBookAndTheReservations()
        {
            string file = state.TempFile(".config");
            // One reservation group, BidId 1, holds offer P1 with bills B1 and B2.
            File.WriteAllText(file, "<root><Bid><BidId>1</BidId><RalmetecBrokerBillOffer><Id>P1</Id>"
                + "<OfferDetails><Billid>B1</Billid></OfferDetails><OfferDetails><Billid>B2</Billid></OfferDetails>"
                + "</RalmetecBrokerBillOffer></Bid></root>");
            // Points the reservation file at the temp copy so the push edits it.
            Consts.Xmlpath = file;
            var shown = new List<RalmetecBrokerBillOffer>();
            int tables = 0;
            Action<RalmetecBrokerBillOffer> onBill = o => shown.Add(o);
            Action<DataTable> onTable = t => tables++;
            BillOfferHandler.Instance.OnBillOffer += onBill;
            BillOfferHandler.Instance.OnOffer += onTable;
            try
            {
                // B1 arrives with status "1" and B2 with "0"; the second push changes price and
                // side of P1 and carries no bills.
                BillTestEnv.Push(svr.Topic_Offer, Offer("P1", "2", Bill("P1", "B1", "3000000", "1"), Bill("P1", "B2", "2000000")));
                RalmetecBrokerBillOffer changed = Offer("P1", "1");
                changed.Price = "1.90";
                BillTestEnv.Push(svr.Topic_Offer, changed);
            }
            finally
            {
                BillOfferHandler.Instance.OnBillOffer -= onBill;
                BillOfferHandler.Instance.OnOffer -= onTable;
            }

            // Each push raises OnBillOffer once with the side already shown as text, and OnOffer
            // once, hence two tables.
            Assert.Equal(new[] { "Ofr", "Bid" }, shown.Select(o => o.Side));
            Assert.Equal(2, tables);
            // The second push updated P1's row in place rather than adding one.
            DataRow row = BillOfferHandler.Instance.dtOffer.Rows.Find("P1");
            Assert.Equal("1.90", row["Price"]);
            Assert.Equal("Bid", row["Side"]);
            // B1 with status "1" is now found as a transaction detail.
            Assert.True(BillOfferHandler.Instance.QueryTransDetailsIsExist("B1", "1"));
            var doc = new XmlDocument();
            doc.Load(file);
            // B1 was removed from the reservation file; B2, still status "0", stays.
            Assert.Equal(new[] { "B2" }, doc.SelectNodes("//OfferDetails/Billid").Cast<XmlNode>().Select(n => n.InnerText));
        }

        [Fact]
        public void APushThatEmptiesAReservationGroupStillReachesTheLaterGroups()
        {
            string file = state.TempFile(".config");
            // Group 1 holds only B1; group 2 holds B1 and B2, both under offer P2.
            File.WriteAllText(file, "<root><Bid><BidId>1</BidId><RalmetecBrokerBillOffer><Id>P2</Id>"
                + "<OfferDetails><Billid>B1</Billid></OfferDetails></RalmetecBrokerBillOffer></Bid>"
                + "<Bid><BidId>2</BidId><RalmetecBrokerBillOffer><Id>P2</Id><OfferDetails><Billid>B1</Billid></OfferDetails>"
                + "<OfferDetails><Billid>B2</Billid></OfferDetails></RalmetecBrokerBillOffer></Bid></root>");
            Consts.Xmlpath = file;

            BillTestEnv.Push(svr.Topic_Offer, Offer("P2", "2", Bill("P2", "B1", "3000000", "1"), Bill("P2", "B2", "2000000")));

            var doc = new XmlDocument();
            doc.Load(file);
            // Group 1, left empty by removing B1, is dropped from the file.
            Assert.Equal(new[] { "2" }, doc.SelectNodes("//BidId").Cast<XmlNode>().Select(n => n.InnerText));
            // Group 2 also lost B1, so the removal went on past the group it emptied.
            Assert.Equal(new[] { "B2" }, doc.SelectNodes("//OfferDetails/Billid").Cast<XmlNode>().Select(n => n.InnerText));
        }

        [Fact]
        public void SystemParameterPushSetsUrlsHeaderMapAndPermissions()
        {
            // The import setting maps each column name to one or more header texts; ExportKeywords
            // adds an export column.
            var po = new BillSystemParameter
            {
                billHttpPort = "8090",
                excelImportSetting = "{\"Billid\":[\"票据编号\"],\"Qty\":[\"票面金额\",\"金额(万)\"],\"ExportKeywords\":[\"备注\"]}",
                settings = "[{\"Name\":\"张三\",\"UserName\":\"zhangsan\",\"UserId\":\"u9\"}]"
            };

            BillTestEnv.Push(svr.Topic_SystemParas, po);

            // Both URLs are built from billHttpPort, with fixed import and export paths.
            Assert.Equal("http://127.0.0.1:8090/bill/import", BillOfferHandler.Instance.BillHttpUrl);
            Assert.Equal("http://127.0.0.1:8090/bill/export", BillOfferHandler.Instance.BillHttpDownLoadUrl);
            // The dictionaries are keyed by header text and hold the column name, so several
            // headers can feed one column.
            Assert.Equal("Billid", BillOfferHandler.Instance.excelPo.BillidDic["票据编号"]);
            Assert.Equal("Qty", BillOfferHandler.Instance.excelPo.QtyDic["金额(万)"]);
            Assert.Equal("zhangsan", Assert.Single(BillSystemParasManage.Instance().SettingsList).UserName);
            // The ExportKeywords entry gives the detail table a Remark column.
            Assert.Contains("Remark", new ExcelHelper().dtDetails.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
        }

        [Fact]
        public void CreditGroupUpdateSendsTheGroupAndItsInstitutions()
        {
            var sent = new List<CreDitGroupingReq>();
            state.Reply<CreDitGroupingReq>("updateCreditGroup", req =>
            {
                sent.Add(req);
                // A group with that name gets an error code; the rest get "0000", which
                // AddOrUpdate turns into true.
                return new CreDitGroupingReply { Code = req.groupname == "坏" ? "0001" : "0000" };
            });
            var group = new CreDitGroupingModel
            {
                GroupId = "g1", GroupName = "优质",
                OrganizationInfoList = new List<OrganizationInfoModel> { new OrganizationInfoModel { OrganizationId = "o1", Headbankid = 7, OrganizationName = "招商银行股份有限公司" } }
            };

            // AddIns sends action "4" with the group id and its institutions; Add sends "1" with
            // neither, as sent[1] shows.
            Assert.True(BillOfferHandler.Instance.AddOrUpdate(group, GreDitGroupEnum.AddIns));
            Assert.True(BillOfferHandler.Instance.AddOrUpdate(group, GreDitGroupEnum.Add));
            group.GroupName = "坏";
            // Del sends action "3"; the renamed group draws the error code, so the call returns
            // false.
            Assert.False(BillOfferHandler.Instance.AddOrUpdate(group, GreDitGroupEnum.Del));

            Assert.Equal(new[] { "4", "1", "3" }, sent.Select(r => r.Action));
            Assert.Equal("g1", sent[0].groupid);
            InstInfoList inst = Assert.Single(sent[0].instInfoList);
            // Each institution is copied field by field into the request's list.
            Assert.Equal(("o1", 7, "招商银行股份有限公司"), (inst.instid, inst.headbankid, inst.instname));
            Assert.Null(sent[1].groupid);
            Assert.Null(sent[1].instInfoList);
        }

        [Fact]
        public void QuoteReviewListAndOperations()
        {
            // The review entry's qty carries spaces around it; the model below trims them.
            state.Reply<object>("queryOfferReview", req => new QuotationAuditReply
            {
                Code = "0000",
                Data = new List<QuotationAuditInfo> { new QuotationAuditInfo { reviewid = "r1", qty = " 5 ", texttopic = "出5亿国股" } }
            });
            var sent = new List<QuotationAuditReq>();
            state.Reply<QuotationAuditReq>("offerReviewOperation", req =>
            {
                sent.Add(req);
                // Only action "3" succeeds; either way the reply's Msg is passed out.
                return new QuotationAuditReply { Code = req.Action == "3" ? "0000" : "0009", Msg = "已处理" };
            });

            QuotationAuditModel model = Assert.Single(BillOfferHandler.Instance.GetQuotationAuditModels());
            // The model reads side "2" for this entry and cannot be confirmed.
            Assert.Equal(("r1", "5", "2", false), (model.Reviewid, model.Qty, model.Side, model.IsCanSure));

            // Edit sends action "3" with the review's text; Ignore sends "2" without it.
            Assert.True(BillOfferHandler.Instance.QuotationAuditOperation(model, QuoteAuditEnum.Edit, out string msg));
            Assert.False(BillOfferHandler.Instance.QuotationAuditOperation(model, QuoteAuditEnum.Ignore, out msg));
            Assert.Equal("已处理", msg);
            Assert.Equal(new[] { "出5亿国股", null }, sent.Select(r => r.texttopic));
            Assert.Equal(new[] { "3", "2" }, sent.Select(r => r.Action));
        }
    }
}
