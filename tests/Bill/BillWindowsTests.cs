/*
 * Tests what the quote entry, inquiry and settings windows do without WPF, against the bill
 * plug-in's singletons joined to the bus for each test instance. The constructor pushes system
 * parameters whose excelImportSetting maps Billid to the header 票据号码 and Qty to 票面金额, and the
 * import test depends on its sheet matching neither. Server requests are answered by replies
 * registered on the state, and reservations go to a temp XML file that is set in each test.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using OfficeOpenXml;
using RALMETEC.Bill.Plugin.Model;
using RALMETEC.Bill.Plugin.Utils;
using Xunit;

namespace RALMETEC.Tests.Bill
{
    /// <summary>
    /// What the quote entry, inquiry and settings windows do outside WPF: the bill-list import,
    /// the reservation file, the WeChat ids.
    /// </summary>
    [Collection("bus")]
    public class BillWindowsTests : IDisposable
    {
        private readonly SharedState state = BillTestEnv.Join();

        public BillWindowsTests()
        {
            // Pushed before each test; the import reads its column mapping from these parameters,
            // where each field lists the sheet headers it accepts.
            BillTestEnv.Push(BillCEDASvr.Instance.Topic_SystemParas, new BillSystemParameter
            {
                excelImportSetting = "{\"Billid\":[\"票据号码\"],\"Qty\":[\"票面金额\"]}"
            });
        }

        public void Dispose()
        {
            state.Dispose();
        }

        [Fact]
        public void TickedBillsAreReservedOnceUnderTheirBid()
        {
            // A fresh file for each test, so the Single below sees only this test's reservation.
            Consts.Xmlpath = state.TempFile(".config");
            // Three bills of 100 each; B3 is not ticked for export, so only B1 and B2 should be
            // reserved.
            var offer = new RalmetecBrokerBillOffer
            {
                Id = "V1", PriceNum = "1.80",
                OfferDetails = new ObservableCollection<RalmetecBrokerBillOfferdetail>(new[] { "B1", "B2", "B3" }.Select(b =>
                    new RalmetecBrokerBillOfferdetail { Billid = b, QtyNum = 100, IsToExport = b != "B3" }))
            };

            // Reserving the same bid twice must still leave one entry; the Single below fails if a
            // second one is written.
            BillOfferHandler.Instance.AddReservation("V1", new[] { offer });
            BillOfferHandler.Instance.AddReservation("V1", new[] { offer });

            // The root holds one element per bid, and the bid id is that element's first child.
            XElement bid = XDocument.Load(Consts.Xmlpath).Root.Elements().Single();
            Assert.Equal("BidId", ((XElement)bid.FirstNode).Name.LocalName);
            XElement reserved = bid.Element("RalmetecBrokerBillOffer");
            Assert.Equal(("V1", "1.80"), (reserved.Element("Id").Value, reserved.Element("PriceNum").Value));
            // Only the ticked bills are written, each as its own OfferDetails element, in list
            // order.
            Assert.Equal(new[] { "B1", "B2" }, reserved.Elements("OfferDetails").Select(d => d.Element("Billid").Value));
            Assert.Equal("100", reserved.Element("OfferDetails").Element("QtyNum").Value);
        }

        [Fact]
        public void XlsxWithoutKnownHeadersEndsWithoutBillColumns()
        {
            string file = state.TempFile(".xlsx");
            // The sheet's only header, 编号, matches neither header set in the constructor.
            using (var package = new ExcelPackage())
            {
                ExcelWorksheet ws = package.Workbook.Worksheets.Add("票据");
                ws.Cells[1, 1].Value = "编号";
                ws.Cells[2, 1].Value = "110000000001";
                File.WriteAllBytes(file, package.GetAsByteArray());
            }

            // The import runs on the thread pool and gets 30 seconds, so a hang fails the test
            // rather than blocking the run.
            Task<DataTable> import = Task.Run(() => new ExcelHelper().ReadExcelToDataTable(file, null, out int flag));

            Assert.True(import.Wait(TimeSpan.FromSeconds(30)));
            // With no header matched, the table ends up without a Billid column.
            Assert.False(import.Result.Columns.Contains("Billid"));
        }

        [Fact]
        public void WechatIdsAreReadApartAndSavedTogether()
        {
            // The server keeps the ids as one comma-joined string; the empty item between the two
            // commas is expected to be dropped on reading.
            state.Reply<object>("queryWechatnum", req => new WechatnumReply { Code = "0000", Data = new WechatnumBase { wechatnum = "wx1,,wx2" } });
            string saved = null;
            // Keeps what the update sends, so the test can check that the list goes out joined
            // exactly as given.
            state.Reply<WechatnumReplyPo>("updateWechatnum", req =>
            {
                saved = req.wechatnum;
                return new WechatnumReply { Code = "0000" };
            });

            Assert.Equal(new[] { "wx1", "wx2" }, BillOfferHandler.Instance.GetWechatnumInfo());
            Assert.Equal("0000", BillOfferHandler.Instance.UpdateWechatnumInfo("wx1,wx3").Code);
            Assert.Equal("wx1,wx3", saved);
        }
    }
}
