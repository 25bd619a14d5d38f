/*
 * Tests the bill plug-in's data access and its per-drawer limit mark against the plug-in's
 * singletons, which BillTestEnv.Join joins to the bus for each test instance. Offers are pushed on
 * the offer topic the way the server would push them, then read back through RalmetecDao. In the
 * rollback test the scripted server reply echoes each request back as a push, so the book changes
 * only through the push path. The shared "bus" collection keeps these classes from running in
 * parallel with the others that share the singletons and static Consts fields.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using RALMETEC.Bill.Plugin.Bill;
using RALMETEC.Bill.Plugin.Model;
using RALMETEC.Bill.Plugin.Utils;
using Xunit;

namespace RALMETEC.Tests.Bill
{
    /// <summary>
    /// The 票仓 tab's parts outside WPF: its data access over the live offer book and the per-drawer
    /// limit mark.
    /// </summary>
    [Collection("bus")]
    public class BillStoreTests : IDisposable
    {
        /// <summary>
        /// Each test instance joins anew, and Dispose ends the state, so a reply one test registers
        /// stops answering when that test ends.
        /// </summary>
        private readonly SharedState state = BillTestEnv.Join();

        public void Dispose()
        {
            state.Dispose();
        }

        /// <summary>
        /// Builds an offer with the fixed fields the reading tests need; only the id, the broker
        /// name and the bills vary.
        /// </summary>
        private static RalmetecBrokerBillOffer Offer(string id, string broker, params RalmetecBrokerBillOfferdetail[] bills)
        {
            return new RalmetecBrokerBillOffer
            {
                Id = id, Side = "2", Status = "0", Detailsflag = "1", Qty = "1", Unit = "亿", Brokername = broker,
                OfferDetails = new ObservableCollection<RalmetecBrokerBillOfferdetail>(bills)
            };
        }

        /// <summary>
        /// The detail id is offerId + billId, so ("S1", "B1") gives "S1B1", which keeps bills
        /// unique across offers; the test below expects Qty "3000000" to read back as QtyNum 300.
        /// </summary>
        private static RalmetecBrokerBillOfferdetail Bill(string offerId, string billId, string status)
        {
            return new RalmetecBrokerBillOfferdetail { Id = offerId + billId, Offerid = offerId, Billid = billId, Qty = "3000000", Status = status, Maturitydate = "2025-05-20" };
        }

        [Fact]
        public void DaoReadsEachViewsOffersAndBillsFromTheLiveBook()
        {
            // A fresh temp path for the local XML file, so nothing an earlier test wrote there is
            // read back.
            Consts.Xmlpath = state.TempFile(".config");
            // The offer handler is a singleton that outlives each test; clearing it here leaves
            // only the offers pushed below in the book.
            BillOfferHandler.Instance.ClearOffer();
            // S1 holds one bill with status "0" and one with status "1"; S2 holds only a status
            // "0" bill, so the asserts show which status each view keeps.
            BillTestEnv.Push(BillCEDASvr.Instance.Topic_Offer, Offer("S1", "张三", Bill("S1", "B1", "0"), Bill("S1", "B2", "1")));
            BillTestEnv.Push(BillCEDASvr.Instance.Topic_Offer, Offer("S2", "李四", Bill("S2", "B3", "0")));

            // With the filter "And " and no condition, every offer in the book is read; the ids
            // are sorted because the book's order is not asserted.
            Assert.Equal(new[] { "S1", "S2" }, RalmetecDao.GetRalmetecBrokerBillOffer("And ").Select(o => o.Id).OrderBy(x => x));
            // The deal view for 张三 yields S1 and keeps only its status "1" bill, B2.
            RalmetecBrokerBillOffer deal = Assert.Single(RalmetecDao.GetRalmetecBrokerBillOffer2("And Brokername='张三'", "张三"));
            RalmetecBrokerBillOfferdetail bill = Assert.Single(deal.OfferDetails);
            // Qty "3000000" reads back as QtyNum 300, and "2025-05-20" is kept as text and also
            // parsed into Maturitydate2.
            Assert.Equal(("B2", "2025-05-20", new DateTime(2025, 5, 20), 300m), (bill.Billid, bill.Maturitydate, bill.Maturitydate2.Value, bill.QtyNum));
            // The detail reader for 李四 gives S2's single bill B3, which has status "0".
            Assert.Equal("B3", Assert.Single(RalmetecDao.GetRalmetecBrokerBillOfferdetailFromMQ("", "李四")).Billid);
            Assert.Empty(RalmetecDao.GetRalmetecBrokerBillOffer3(""));
        }

        [Fact]
        public void CancelledDealOrRollbackSendsTheTickedBillsBackAsAnEditAndThePushMovesThem()
        {
            Consts.Xmlpath = state.TempFile(".config");
            BillOfferHandler.Instance.ClearOffer();
            // Both bills start in status "1".
            BillTestEnv.Push(BillCEDASvr.Instance.Topic_Offer, Offer("S1", "张三", Bill("S1", "B1", "1"), Bill("S1", "B2", "1")));
            RalmetecBrokerBillOffer sent = null;
            // Records the request, pushes it back on the offer topic as the server would, and
            // answers "0000"; the book changes only through that push.
            state.Reply<RalmetecBrokerBillOffer>("addOrUpdateOffer", req =>
            {
                sent = req;
                BillTestEnv.Push(BillCEDASvr.Instance.Topic_Offer, req);
                return new BillOfferReply { Code = "0000" };
            });
            RalmetecBrokerBillOfferdetail ticked = Bill("S1", "B1", "1");

            // RestoreDetails gets an offer that holds just the ticked bill, B1.
            PubMethod.RestoreDetails(Offer("S1", "张三", ticked));

            // The request is an edit (Action "1") that carries B1 alone, set back to status "0".
            Assert.Equal(("1", "B1", "0"), (sent.Action, Assert.Single(sent.OfferDetails).Billid, sent.OfferDetails[0].Status));
            // The caller's detail keeps status "1"; only the request carries the new status.
            Assert.Equal("1", ticked.Status);
            // After the echoed push, B1 shows in the offer view and B2 alone stays in 张三's deal
            // view.
            Assert.Equal("B1", Assert.Single(Assert.Single(RalmetecDao.GetRalmetecBrokerBillOffer("And ")).OfferDetails).Billid);
            Assert.Equal("B2", Assert.Single(Assert.Single(RalmetecDao.GetRalmetecBrokerBillOffer2("", "张三")).OfferDetails).Billid);
        }

        [Fact]
        public void TickedBillOfADrawerOverTheLimitOfItsViewIsMarked()
        {
            // The limit table is static; it is saved here and restored in finally so that other
            // tests see the table they expect.
            var overLimit = Consts.draweeMoreThanSumDic;
            // Only 甲公司 is in the table, with 600.
            Consts.draweeMoreThanSumDic = new Dictionary<string, decimal> { ["甲公司"] = 600 };
            try
            {
                var quote = new RalmetecBrokerBillOfferdetail { Drawee = "甲公司", Status = "0", IsToExport = true };
                var deal = new RalmetecBrokerBillOfferdetail { Drawee = "甲公司", Status = "1", IsToExport = true };
                // The mark shows on the status "0" bill that is ticked for export, not on the
                // status "1" bill; unticking the first bill clears its mark.
                Assert.True(quote.Backcolor);
                Assert.False(deal.Backcolor);
                quote.IsToExport = false;
                Assert.False(quote.Backcolor);
            }
            finally
            {
                Consts.draweeMoreThanSumDic = overLimit;
            }
        }
    }
}
