/*
 * Pushes four offers onto the offer topic before each test and checks which Ids the board's search
 * returns under its filters, and the Month text stored for a maturity range. Each test starts and
 * ends with an emptied offer book, and SharedState puts the shared settings back.
 */
using System;
using System.Data;
using System.Linq;
using RALMETEC.Bill.Plugin.Model;
using RALMETEC.Bill.Plugin.Utils;
using Xunit;

namespace RALMETEC.Tests.Bill
{
    /// <summary>
    /// The quote board's search (searchBillOffer with the board's filters) over a book the test
    /// pushes, and its refresh on an offer push.
    /// </summary>
    [Collection("bus")]
    public class QuoteBoardTests : IDisposable
    {
        private readonly SharedState state = BillTestEnv.Join();

        public QuoteBoardTests()
        {
            // Empties the handler's single book first, because the tests in the "bus" collection
            // share it and earlier pushes would otherwise show up in these results.
            BillOfferHandler.Instance.ClearOffer();
            Push("Q1", "1", "B,S", "2025-03-10至2025-05-20", bank: "工行", priority: "1");
            Push("Q2", "2", "C", "Jan,FirstQuarter");
            Push("Q3", "2", "", "2025-09-01");
            // Q4 is expected to be left out of every search below because its Status is "1".
            Push("Q4", "1", "B", "2025-04-01", status: "1");
        }

        public void Dispose()
        {
            BillOfferHandler.Instance.ClearOffer();
            state.Dispose();
        }

        private static void Push(string id, string side, string acceptbank, string maturity, string bank = "", string priority = "0", string status = "0")
        {
            BillTestEnv.Push(BillCEDASvr.Instance.Topic_Offer, new RalmetecBrokerBillOffer
            {
                Id = id, Side = side, Acceptbank = acceptbank, Maturitydate = maturity, Bankcode = bank, Priority = priority, Status = status,
                Qty = "1", Unit = "亿", Price = "1.8"
            });
        }

        private static string[] Search(searchOfferPo po)
        {
            return BillOfferHandler.Instance.searchBillOffer(po).Rows.Cast<DataRow>().Select(r => r["Id"].ToString()).OrderBy(id => id).ToArray();
        }

        [Fact]
        public void TheBoardsFiltersFindTheOpenOffers()
        {
            // With no filters Q1 to Q3 come back. "'Bid'" is expected to match Side "1", and the
            // accept list of C and I，F matches Q2 and Q3, whose accept bank is empty.
            Assert.Equal(new[] { "Q1", "Q2", "Q3" }, Search(new searchOfferPo()));
            Assert.Equal(new[] { "Q1" }, Search(new searchOfferPo { Side = "'Bid'" }));
            Assert.Equal(new[] { "Q1" }, Search(new searchOfferPo { priority = true, Quotingbank = "工行" }));
            Assert.Equal(new[] { "Q2", "Q3" }, Search(new searchOfferPo { Acceptbank = new[] { "C", "I，F" } }));
            Assert.Equal(new[] { "Q2" }, Search(new searchOfferPo { Side = "'Ofr'", Maturitydate = "一月", Maturitydate2 = "Jan" }));
            // April 1 to June 30 overlaps Q1's March 10 to May 20 range, while Q3 matures in
            // September.
            Assert.Equal(new[] { "Q1" }, Search(new searchOfferPo { StartDate = new DateTime(2025, 4, 1), EndDate = new DateTime(2025, 6, 30) }));
        }

        [Fact]
        public void AMaturityRangeAcrossTheYearEndHasItsMonths()
        {
            Push("Q5", "2", "", "2025-11-10至2026-02-20");

            // The Month column lists each month the range touches, wrapping from Dec to Jan, so a
            // November to January search finds Q5.
            Assert.Equal("Nov,Dec,Jan,Feb", BillOfferHandler.Instance.dtOffer.Rows.Find("Q5")["Month"]);
            Assert.Equal(new[] { "Q5" }, Search(new searchOfferPo { StartDate = new DateTime(2025, 11, 1), EndDate = new DateTime(2026, 1, 31) }));
        }
    }
}
