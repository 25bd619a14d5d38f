/*
 * Defines the "DcsBill" table and writes bill deal records to an Excel file using EPPlus
 * (OfficeOpenXml). CreateDataTable returns an empty DataTable with eight string columns.
 * ExportToExcel builds a one-sheet workbook in memory. It writes a row of 23 header labels, then
 * one row per DcsOrderModel with a serial number and 22 fields. Finally it saves the workbook to
 * the given path and reports success as a bool. The two methods are static and share no state.
 */
using RALMETEC.Bill.Plugin.Model.DcsModel;
using RALMETEC.Frame.Utils;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;

namespace RALMETEC.Bill.Plugin.Utils.DcsConsts
{
    public class DataTableHelper
    {
        /// <summary>
        /// 数据集合
        /// </summary>
        /// <returns></returns>
        public static DataTable CreateDataTable()
        {
            // The table is named DcsBill and starts with no rows; callers add them.
            DataTable table = new DataTable("DcsBill");

            try
            {
                #region 列头
                // All eight columns are typed string, so values such as price and volume are held
                // as text and any numeric parsing is left to the caller.
                table.Columns.Add(new DataColumn("Id", typeof(string)));
                table.Columns.Add(new DataColumn("orderNo", typeof(string)));
                table.Columns.Add(new DataColumn("relatedMsg", typeof(string)));
                table.Columns.Add(new DataColumn("createTime", typeof(string)));
                table.Columns.Add(new DataColumn("days", typeof(string)));
                table.Columns.Add(new DataColumn("tradeNote", typeof(string)));
                table.Columns.Add(new DataColumn("price", typeof(string)));
                table.Columns.Add(new DataColumn("volume", typeof(string)));
                #endregion

                // Because Id is a string column, the view sorts it as text: ids "10" and "2" come
                // out with "10" first.
                table.DefaultView.Sort = "Id ASC";
            }
            catch (Exception er)
            {
                // A failure is only logged, and the table is still returned with whatever columns
                // were added before the error.
                LogHelper.Error(er);
            }

            return table;
        }

        /// <summary>
        /// 导出excel
        /// </summary>
        /// <returns>导出结果</returns>
        public static bool ExportToExcel(string excelName, List<DcsOrderModel> dcsOrderModels)
        {
            //1.定义工作表头
            List<string> headers = new List<string>() {
                "序号", "成交单号", "过桥码", "成交时间", "交易日", "加权天数", "交易量翻倍", "利率", "金额", "Bid方机构简称", "Bid方交易员名称", "Bid方代付机构",
                "Ofr方机构简称", "Ofr方交易员名称", "Ofr方代付机构", "Bid方经纪人姓名", "Bid方佣金方式", "Bid方免佣原因", "Ofr方经纪人姓名",
                "Ofr方佣金方式", "Ofr方免佣原因", "Bid交易方式", "Ofr交易方式" };

            //2.表格式化
            ExcelPackage excelPackage = new ExcelPackage();
            string sheetName = "票据成交单";
            ExcelWorksheet worksheet = excelPackage.Workbook.Worksheets.Add(sheetName);
            //设置工作表名称
            worksheet.Name = sheetName;

            //设置单元格样式
            worksheet.Cells.Style.Font.Size = 12;
            // Font, size and centring are set on the sheet's whole Cells range, so they apply to
            // headers and data alike.
            worksheet.Cells.Style.Font.Name = "宋体";
            worksheet.Cells.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;

            //构建表头
            int columnCount = headers.Count;
            // rowCount counts data rows written so far. It is both the serial number in column 1
            // and, plus one, the worksheet row.
            int rowCount = 0;

            // EPPlus cell and column indexes are 1-based, so the first header goes in column 1.
            int columnIndex = 1;
            foreach (string header in headers)
            {
                worksheet.Cells[1, columnIndex].Value = header;
                //设置表头列宽度
                if (columnIndex == 1)
                {
                    // Column 1 (serial number) is 10 wide, column 4 (deal time) is 25, and every
                    // other column is 20.
                    worksheet.Column(columnIndex).Width = 10;
                }
                else if (columnIndex == 4)
                {
                    worksheet.Column(columnIndex).Width = 25;
                }
                else
                {
                    worksheet.Column(columnIndex).Width = 20;
                }

                columnIndex++;
            }

            //构建数据结构

            foreach (var item in dcsOrderModels)
            {
                rowCount = rowCount + 1;
                // k runs over all 23 header positions, and each case maps one position to one
                // model field. The header list and these cases must stay in step whenever a column
                // is added or moved.
                for (int k = 1; k <= columnCount; k++)
                {

                    switch (k)
                    {
                        case 1:
                            // Row 1 holds the headers, so the first model lands in row 2 with
                            // serial number 1 and the second in row 3 with serial number 2.
                            worksheet.Cells[rowCount + 1, k].Value = rowCount;
                            break;
                        case 2:
                            worksheet.Cells[rowCount + 1, k].Value = item.orderNo;
                            break;
                        case 3:
                            worksheet.Cells[rowCount + 1, k].Value = item.relatedMsg;
                            break;
                        case 4:
                            worksheet.Cells[rowCount + 1, k].Value = item.createTime;
                            break;
                        case 5:
                            // Only this column is converted before writing: dealTime goes through
                            // DateTimeHelper.Instance.ToDateTime, while every other field is
                            // written as it stands.
                            worksheet.Cells[rowCount + 1, k].Value = DateTimeHelper.Instance.ToDateTime(item.dealTime);
                            break;
                        case 6:
                            worksheet.Cells[rowCount + 1, k].Value = item.days;
                            break;
                        case 7:
                            worksheet.Cells[rowCount + 1, k].Value = item.tradeNote;
                            break;
                        case 8:
                            worksheet.Cells[rowCount + 1, k].Value = item.price;
                            break;
                        case 9:
                            worksheet.Cells[rowCount + 1, k].Value = item.volume;
                            break;
                        case 10:
                            worksheet.Cells[rowCount + 1, k].Value = item.bidBankName;
                            break;
                        case 11:
                            worksheet.Cells[rowCount + 1, k].Value = item.bidBankAgentName;
                            break;
                        case 12:
                            worksheet.Cells[rowCount + 1, k].Value = item.bidPayForName;
                            break;
                        case 13:
                            worksheet.Cells[rowCount + 1, k].Value = item.ofrBankName;
                            break;
                        case 14:
                            worksheet.Cells[rowCount + 1, k].Value = item.ofrBankAgentName;
                            break;
                        case 15:
                            worksheet.Cells[rowCount + 1, k].Value = item.ofrPayForName;
                            break;
                        case 16:
                            worksheet.Cells[rowCount + 1, k].Value = item.BrokerBidDisplay;
                            break;
                        case 17:
                            worksheet.Cells[rowCount + 1, k].Value = item.bidBrokerage;
                            break;
                        case 18:
                            worksheet.Cells[rowCount + 1, k].Value = item.brokerageCutNoteBid;
                            break;
                        case 19:
                            worksheet.Cells[rowCount + 1, k].Value = item.BrokerOfrDisplay;
                            break;
                        case 20:
                            worksheet.Cells[rowCount + 1, k].Value = item.ofrBrokerage;
                            break;
                        case 21:
                            worksheet.Cells[rowCount + 1, k].Value = item.brokerageCutNoteOfr;
                            break;
                        case 22:
                            worksheet.Cells[rowCount + 1, k].Value = item.bidChannel;
                            break;
                        case 23:
                            worksheet.Cells[rowCount + 1, k].Value = item.ofrChannel;
                            break;
                        // With 23 headers every k has a case, so default is not reached. A header
                        // added without a matching case would leave its column empty.
                        default:
                            break;
                    }
                }
            }

            // Only the file write is inside try. Exceptions thrown earlier, such as from a null
            // dcsOrderModels in the foreach, reach the caller instead of producing false.
            try
            {
                // FileMode.Create overwrites any existing file at excelName.
                using (var fs = new FileStream(excelName, FileMode.Create))
                {
                    // The whole workbook is serialized to a byte array in memory and written to
                    // the stream in one call.
                    byte[] bytes = excelPackage.GetAsByteArray();

                    fs.Write(bytes, 0, bytes.Length);
                    excelPackage.Dispose();
                    worksheet.Dispose();
                    fs.Close();
                }
            }
            catch (Exception er)
            {
                LogHelper.Error(er);
                // Write errors are logged and reported as false, so the caller sees no exception
                // for them.
                return false;
            }

            return true;
        }
    }
}
