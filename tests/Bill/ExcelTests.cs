/*
 * Checks that bill lists with a title row above the headers and a total row below are read from
 * .xlsx and .xls into the same DataTable, and that bills are written back out. The constructor
 * pushes an excelImportSetting that maps column names to header texts. Both import tests build the
 * one sheet array in their own format and share AssertImported. The export tests cover downloading
 * a finished list over HTTP and writing a table to a workbook.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using OfficeOpenXml;
using RALMETEC.Bill.Plugin.Model;
using RALMETEC.Bill.Plugin.Utils;
using Xunit;

namespace RALMETEC.Tests.Bill
{
    /// <summary>
    /// Bill lists imported from .xlsx (EPPlus) and .xls (LinqToExcel) with the headers of the
    /// excelImportSetting parameter, and exported.
    /// </summary>
    [Collection("bus")]
    public class ExcelTests : IDisposable
    {
        /// <summary>
        /// Row one is a title, row two the headers named in the import setting, then two bills and
        /// a total row; only the two bills should come out.
        /// </summary>
        private static readonly string[][] sheet =
        {
            new[] { "票据清单", null, null, null },
            new[] { "票据号码", "票面金额(万元)", "到期日", "承兑人" },
            new[] { "110000000001", "500", "2025-06-30", "工商银行" },
            new[] { "110000000002", "12.4", "2025-07-31", "招商银行" },
            new[] { "合计", "512.4", null, null }
        };

        private readonly SharedState state = BillTestEnv.Join();

        public ExcelTests()
        {
            BillTestEnv.Push(BillCEDASvr.Instance.Topic_SystemParas, new BillSystemParameter
            {
                excelImportSetting = "{\"Billid\":[\"票据号码\"],\"Qty\":[\"票面金额(万元)\"],\"Maturitydate\":[\"到期日\"],\"Acceptbank\":[\"承兑人\"]}"
            });
        }

        public void Dispose()
        {
            state.Dispose();
        }

        private static void AssertImported(DataTable dt)
        {
            // Two rows only: the title, header and total rows are all skipped.
            Assert.Equal(new[] { "110000000001", "110000000002" }, dt.Rows.Cast<DataRow>().Select(r => r["Billid"].ToString()));
            // Amounts come out in single units rather than the sheet's ten thousands: 500 in the
            // sheet reads as 5000000.
            Assert.Equal(new[] { "5000000", "120000" }, dt.Rows.Cast<DataRow>().Select(r => r["Qty"].ToString()));
            Assert.Equal("招商银行", dt.Rows[1]["Acceptbank"]);
            // The maturity date stays the text written in the sheet.
            Assert.Equal("2025-06-30", dt.Rows[0]["Maturitydate"]);
        }

        [Fact]
        public void XlsxImportMapsHeadersAndScalesTenThousands()
        {
            string file = state.TempFile(".xlsx");
            using (var package = new ExcelPackage())
            {
                ExcelWorksheet ws = package.Workbook.Worksheets.Add("票据");
                for (int r = 0; r < sheet.Length; r++)
                {
                    for (int c = 0; c < sheet[r].Length; c++)
                    {
                        // EPPlus cells are 1-based while the array is 0-based; null entries leave
                        // the cell empty.
                        ws.Cells[r + 1, c + 1].Value = sheet[r][c];
                    }
                }
                File.WriteAllBytes(file, package.GetAsByteArray());
            }

            AssertImported(new ExcelHelper().ReadExcelToDataTable(file, null, out int flag));
            Assert.Equal(0, flag);
        }

        [Fact]
        public void XlsImportMapsHeadersAndScalesTenThousands()
        {
            string file = state.TempFile(".xls");
            var workbook = new HSSFWorkbook();
            ISheet ws = workbook.CreateSheet("票据");
            for (int r = 0; r < sheet.Length; r++)
            {
                IRow row = ws.CreateRow(r);
                for (int c = 0; c < sheet[r].Length; c++)
                {
                    // Amounts that parse are stored as numeric cells, so the .xls reader sees
                    // numbers there; the header text in that column fails to parse and stays a
                    // string.
                    if (c == 1 && double.TryParse(sheet[r][c], out double qty))
                    {
                        row.CreateCell(c).SetCellValue(qty);
                    }
                    else if (sheet[r][c] != null)
                    {
                        row.CreateCell(c).SetCellValue(sheet[r][c]);
                    }
                }
            }
            using (var fs = File.Create(file))
            {
                workbook.Write(fs);
            }

            AssertImported(new ExcelHelper().ReadExcelByLinqToExcel(file, null));
        }

        [Fact]
        public void AnXlsWithoutABillListReadsAsNoData()
        {
            string file = state.TempFile(".xls");
            var workbook = new HSSFWorkbook();
            workbook.CreateSheet("空");
            using (var fs = File.Create(file))
            {
                workbook.Write(fs);
            }

            // A workbook whose only sheet has no rows reads as null through both overloads.
            Assert.Null(new ExcelHelper().ReadExcelByLinqToExcel(file, null));
            Assert.Null(new ExcelHelper().ReadExcelByLinqToExcel(file));
        }

        [Fact]
        public void ExportExcelDownloadsTheGivenUrlInPlaceOfAnOlderFile()
        {
            int port = SharedState.FreePort();
            using (var server = new HttpListener())
            {
                server.Prefixes.Add("http://127.0.0.1:" + port + "/");
                server.Start();
                // Serves a single request with two bytes; the listener is disposed with the using
                // block.
                Task.Run(() =>
                {
                    HttpListenerContext context = server.GetContext();
                    context.Response.OutputStream.Write(new byte[] { 1, 2 }, 0, 2);
                    context.Response.Close();
                });
                string file = state.TempFile(".xlsx");
                // Pre-filled with three bytes so the assertion can tell an overwrite from an
                // append or a skipped download.
                File.WriteAllBytes(file, new byte[] { 9, 9, 9 });

                Assert.True(new ExcelHelper().ExportExcel("http://127.0.0.1:" + port + "/list.xlsx", file, null));
                Assert.Equal(new byte[] { 1, 2 }, File.ReadAllBytes(file));
            }
        }

        [Fact]
        public void ExportWritesCaptionsAndBills()
        {
            string file = state.TempFile(".xlsx");
            // Clone copies the detail table's columns without its rows; the values below follow
            // that column order.
            DataTable dt = new ExcelHelper(false).dtDetails.Clone();
            dt.Rows.Add("1", "110000000001", "5000000", "2025-06-30", "2025-01-01", "中国工商银行北京分行");

            Assert.True(new ExcelHelper().ExportToExcel(file, dt));

            using (var package = new ExcelPackage(new FileInfo(file)))
            {
                ExcelWorksheet ws = package.Workbook.Worksheets.First();
                // Captions go in row one; the table's first column, here "1", is not among the
                // five exported cells.
                Assert.Equal(new object[] { "票号", "票面金额", "到期日", "出票日", "承兑行" }, Enumerable.Range(1, 5).Select(c => ws.Cells[1, c].Value));
                // The amount is written as given, with no scaling.
                Assert.Equal(new object[] { "110000000001", "5000000", "2025-06-30", "2025-01-01", "中国工商银行北京分行" }, Enumerable.Range(1, 5).Select(c => ws.Cells[2, c].Value));
            }
        }
    }
}
