/*
 * Reads the first sheet of an Excel workbook into a DataTable, using one of three parallel readers
 * built on EPPlus, LinqToExcel or NPOI. The bill readers find a header row through the name
 * dictionaries in BillOfferHandler.Instance.excelPo. They check every row that has a bill id
 * against the trading date, store the day gap in Pdays, and pass the result through GetAllData to
 * keep four columns. A failed row check returns null with flag 99 and a message naming the row and
 * column. Progress goes to the shared DcsDealUI, which must be set before the NPOI and LinqToExcel
 * bill readers run. Two generic readers copy every column for CheckTitle to validate, and small
 * helpers read files and the user account.
 */
using RALMETEC.Bill.Plugin.Model;
using RALMETEC.Frame.Utils;
using LinqToExcel;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using OfficeOpenXml;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace RALMETEC.Bill.Plugin.Utils.DcsConsts
{
    /// <summary>
    /// Used as a process-wide singleton, so a DcsDealUI set through Instance by one caller is the
    /// one every later read reports progress to.
    /// </summary>
    public class DcsDataHelper
    {
        /// <summary>
        /// Lock object that guards only the first creation of the shared instance.
        /// </summary>
        private static readonly object lockObj = new object();

        private static DcsDataHelper hepler = null;

        /// <summary>
        /// Lazily creates the one shared helper on first access and returns the same object
        /// afterwards.
        /// </summary>
        public static DcsDataHelper Instance
        {
            get
            {
                // Double-checked creation. The unlocked test avoids taking the lock once the
                // instance exists. The second test inside the lock stops two threads that both saw
                // null from each building an instance.
                if (hepler == null)
                {
                    lock (lockObj)
                    {
                        if (hepler == null)
                        {
                            hepler = new DcsDataHelper();
                        }
                    }
                }
                return hepler;
            }
        }

        private Regex regNum = new Regex(@"^[0-9]\d*$");

        /// <summary>
        /// Private, so Instance is the only way to obtain the helper.
        /// </summary>
        private DcsDataHelper()
        {

        }

        private BillDCS.DcsDealDetailsUI dcsDealDetailsUI;
        /// <summary>
        /// UI that receives progress. Each bill reader calls Instance_ProgressBarChanged with 2 and
        /// the row total before scanning, then with 1 and the running count at each tick. The
        /// EPPlus bill reader skips these calls when this is null. The LinqToExcel and NPOI bill
        /// readers call it directly, so when it is unset their catch turns the exception into a
        /// null result.
        /// </summary>
        public BillDCS.DcsDealDetailsUI DcsDealUI
        {
            get
            {
                return dcsDealDetailsUI;
            }
            set
            {
                dcsDealDetailsUI = value;
            }
        }

        /// <summary>  
        /// excel进度条监听事件
        /// </summary>  
        public event Action<int, int> ProgressBarChanged;

        /// <summary>
        /// excel转换为DataTable
        /// </summary>
        /// <param name="path">excel路径</param>
        /// <param name="tradingdate">交易日</param>
        /// <param name="flag">是否有汇总计算错误</param>
        /// <param name="msg">返回值</param>
        /// <returns></returns>
        public DataTable ReadExcelToDataTable(string path, string tradingdate, out int flag, out string msg)
        {
            // flag and msg start clear. WorksheetToTable overwrites them, and they stay 0 and
            // empty when the workbook has no worksheets.
            flag = 0; msg = string.Empty;
            FileInfo file = new FileInfo(path);
            // Keyed by sheet name. Only one sheet is ever added, but GetAllData takes a list of
            // tables.
            Dictionary<string, DataTable> dicDt = new Dictionary<string, DataTable>();
            // Declared outside the try so the finally block can dispose the package and workbook
            // on every exit path, including the early returns.
            ExcelPackage package = null;
            ExcelWorkbook workbook = null;
            try
            {
                package = new ExcelPackage(file);
                workbook = package.Workbook;
                // Only the first worksheet is read, even when it is hidden. ReadExcelFile, by
                // contrast, searches for the first visible one.
                if (workbook != null && workbook.Worksheets.Count > 0)
                {
                    int maxTotalCount = 0;//excel中数据总行数
                    int currentCount = 0;//是否已读取excel行数，用来刷新读取进度条
                    double keduSize = 1;//进度条刻度总数
                    ExcelWorksheet item = workbook.Worksheets.FirstOrDefault();//第一个sheet
                    if (item.Dimension != null)
                    {
                        // Counts every used row below row 1, on the assumption that row 1 is the
                        // header. Dimension is null for an empty sheet, which leaves the total at
                        // 0 and skips the progress start.
                        maxTotalCount += item.Dimension.End.Row - 1;//需要统计的行数
                    }
                    if (maxTotalCount > 0)
                    {
                        // The bar advances in five steps. keduSize is a fifth of the total, and
                        // WorksheetToTable reports when its count reaches the rounded 1x to 5x
                        // multiples or the total. With 12 rows, keduSize is 2.4, so reports fire
                        // at 2, 5, 7, 10 and 12. With 5 or fewer rows, keduSize is 1 and each of
                        // the first five rows reports.
                        if (maxTotalCount <= 5)
                        {
                            keduSize = 1d;//刻度
                        }
                        else
                        {
                            keduSize = Convert.ToDouble(maxTotalCount) / 5d;//刻度
                        }
                        // Tells the UI the total before any row is counted. The null-conditional
                        // call makes a missing UI harmless in this reader.
                        DcsDealUI?.Instance_ProgressBarChanged(2, maxTotalCount);
                    }
                    DataTable dt = null;
                    // currentCount is passed by ref so the running progress count is shared with
                    // the callee. flag and msg are reset there and come back holding the first
                    // failure found.
                    dt = this.WorksheetToTable(item, tradingdate, out msg, out flag, ref currentCount, keduSize, maxTotalCount);//将excel的sheet赋值给datatable
                    // A null table means the sheet was empty, a required column was missing, or a
                    // row failed validation. flag and msg from WorksheetToTable go back to the
                    // caller unchanged.
                    if (dt != null)
                    {
                        dicDt.Add(item.Name, dt);
                        dt.Clone();
                    }
                    else
                    {
                        return null;
                    }
                    item.Dispose();
                    // Flag 99 can be set while a table is still returned, when reading a single
                    // cell threw inside WorksheetToTable. The whole import is then rejected here
                    // with msg left empty.
                    if (dicDt.Values.Count == 0 || flag == 99)
                    {
                        return null;
                    }
                    // Cuts the table down to Billid, Maturitydate, Qty and Pdays before returning
                    // it.
                    return GetAllData(dicDt.Values.ToList());
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a file EPPlus cannot open as a package or a tradingdate
                // that Convert.ToDateTime rejects, ends here with a null result.
                LogHelper.Error(ex);
                return null;
            }
            finally
            {
                // Runs on every exit, including the returns inside the try, so the package is
                // released even when validation fails.
                if (workbook != null)
                {
                    workbook.Dispose();
                }
                if (package != null)
                {
                    package.Dispose();
                }
            }
            // Reached when the workbook is null or has no worksheets.
            return null;

        }

        /// <summary>
        /// excel转换为datatable
        /// </summary>
        /// <param name="worksheet"></param>
        /// <param name="tradingdate"></param>
        /// <param name="msg"></param>
        /// <param name="flag"></param>
        /// <returns></returns>
        private DataTable WorksheetToTable(ExcelWorksheet worksheet, string tradingdate, out string msg, out int flag, ref int currentCount, double keduSize, int maxCount)
        {
            // Builds a table with one string column per recognised header plus Pdays. Only rows
            // whose bill id passes VerificationHelper.IsNumberInt are added. The first bad row
            // stops the scan with flag 99 and a message giving its 1-based sheet row and column.
            flag = 0; msg = string.Empty;
            DataTable dt = null;
            //判断sheet不为空
            if (worksheet.Dimension == null)
            {
                // Flag 109 marks an empty sheet, which keeps it distinct from the 99 used for
                // missing columns and bad rows.
                flag = 109;
                msg = "sheet格式不正确";
                return null;
            }
            // Dimension.End gives the last used row and column, both 1-based, and bounds every
            // loop below.
            int rows = worksheet.Dimension.End.Row;//行数
            int cols = worksheet.Dimension.End.Column;//列数            

            dt = new DataTable(worksheet.Name);
            // The header search starts on row 1. columnRow then receives the row after the header,
            // which is where data begins.
            int firstrow = 1;//获取列名的开始行 行数
            int columnRow = 1;//获取excel列名所在行的行号
            Dictionary<int, string> col_NameDic = new Dictionary<int, string>();//获取相应的列名

            // The dictionary was just created, so this test always passes and the header search
            // always runs.
            if (col_NameDic.Count == 0)
            {
                // GetColumnName fills dt's columns and col_NameDic (sheet column number to field
                // name) in one pass, so every mapped name already exists as a column before any
                // value is written.
                columnRow = GetColumnName(worksheet, dt, cols, col_NameDic, firstrow);
            }

            // Pdays is not read from the sheet. It is computed for each kept row from the trading
            // date and the maturity date.
            dt.Columns.Add("Pdays");
            // These are the three field names the row checks read by name. If any one is missing,
            // the sheet is rejected as a whole and no row is looked at.
            if (col_NameDic.Values.Contains("Billid") && col_NameDic.Values.Contains("Qty") && col_NameDic.Values.Contains("Maturitydate"))
            {
                // Each holds the 1-based sheet column used in error messages. Each is set the
                // first time its mapped column is met, whatever the cell holds, and then kept for
                // every later row.
                int maturitydateCol = -1;
                int billidCol = -1;
                int qtyCol = -1;

                // Starts right after the header row. Rows hidden in Excel are skipped here, before
                // the progress counter moves.
                for (int i = columnRow; i <= rows; i++)
                {
                    if (worksheet.Row(i).Hidden)
                    {
                        continue;
                    }
                    // Fields that are never assigned stay DBNull, whose ToString is an empty
                    // string. The emptiness checks after the cell loop rely on this.
                    DataRow row = dt.NewRow();
                    for (int j = 1; j <= cols; j++)
                    {
                        try
                        {
                            if (col_NameDic.ContainsKey(j))
                            {
                                string dcsconColName = "";
                                if (col_NameDic.TryGetValue(j, out dcsconColName))
                                {
                                    if (worksheet.Cells[i, j].Value != null)
                                    {
                                        // Every space is removed from the cell text, so an amount
                                        // written as '1 000' reaches the parser as '1000'. Empty
                                        // cells are left unassigned rather than set to an empty
                                        // string.
                                        row[dcsconColName] = worksheet.Cells[i, j].Value.ToString().Replace(" ", "");
                                    }
                                    if (maturitydateCol == -1 && dcsconColName == "Maturitydate")
                                    {
                                        maturitydateCol = j;
                                    }
                                    else if (billidCol == -1 && dcsconColName == "Billid")
                                    {
                                        billidCol = j;
                                    }
                                    else if (qtyCol == -1 && dcsconColName == "Qty")
                                    {
                                        qtyCol = j;
                                    }
                                }
                            }

                        }
                        catch (Exception ex)
                        {
                            // A failing cell does not stop the row. The flag is raised and the
                            // scan moves on, and ReadExcelToDataTable later throws away the whole
                            // result because of the 99.
                            LogHelper.Error(ex);
                            flag = 99;
                            continue;
                        }
                    }
                    // Each row has three possible outcomes. A numeric bill id with a maturity and
                    // an amount is validated and kept. A numeric bill id missing either value
                    // fails the read. A row whose bill id is empty or not numeric, such as a blank
                    // line, is skipped without a message.
                    if (!string.IsNullOrEmpty(row["Billid"].ToString()) &&VerificationHelper.IsNumberInt(row["Billid"].ToString()) && !string.IsNullOrEmpty(row["Maturitydate"].ToString()) && !string.IsNullOrEmpty(row["Qty"].ToString()))
                    {
                        // DateTimeHelper returns the date as a string and a blank one when it
                        // cannot read it. A blank result is reported as a format error showing the
                        // original cell text.
                        string maturitydateDate = DateTimeHelper.Instance.ToDateTime(row["Maturitydate"].ToString());
                        if (string.IsNullOrWhiteSpace(maturitydateDate))
                        {
                            msg = "第" + i.ToString() + "行第" + maturitydateCol.ToString() + "列到期日(" + row["Maturitydate"].ToString() + ")格式错误";
                            flag = 99;
                            return null;
                        }
                        // The day count from the trading date to the maturity comes from
                        // DateTimeEx.DateDiff. Convert.ToDateTime parses both strings with the
                        // current culture and throws on an unreadable tradingdate, which the
                        // caller's catch turns into null.
                        int diffDay = DateTimeEx.DateDiff(Convert.ToDateTime(tradingdate),Convert.ToDateTime(maturitydateDate));
                        // A negative result, meaning maturity before the trading date, rejects the
                        // row. A result of 0 is accepted and stored.
                        if (diffDay < 0)
                        {
                            msg = "第" + i.ToString() + "行第" + maturitydateCol.ToString() + "列到期日(" + row["Maturitydate"].ToString() + ")小于交易日(" + tradingdate + ")";
                            flag = 99;
                            return null;
                        }
                        else
                        {
                            // Pdays was added as a string column, so the int is stored as its
                            // text. For example, 30 days becomes "30".
                            row["Pdays"] = diffDay;
                        }
                        // The amount is only checked to parse as a decimal under the current
                        // culture. The value stored stays the space-stripped text, not a number.
                        string qty = row["Qty"].ToString();
                        if (!string.IsNullOrWhiteSpace(qty))
                        {
                            decimal f = 0;
                            if (!decimal.TryParse(row["Qty"].ToString(), out f))
                            {
                                msg = "第" + i.ToString() + "行第" + qtyCol.ToString() + "列金额(" + row["Qty"].ToString() + ")格式错误";
                                flag = 99;
                                return null;
                            }
                        }
                        else
                        {
                            msg = "第" + i.ToString() + "行第" + qtyCol.ToString() + "列金额为空";
                            flag = 99;
                            return null;
                        }
                        row["Qty"] = qty;
                        dt.Rows.Add(row);
                    }
                    else if(!string.IsNullOrEmpty(row["Billid"].ToString()) && VerificationHelper.IsNumberInt(row["Billid"].ToString()))
                    {
                        if (string.IsNullOrEmpty(row["Maturitydate"].ToString()))
                        {
                            msg = "第" + i.ToString() + "行第" + maturitydateCol.ToString() + "列到期日为空";
                            flag = 99;
                            return null;
                        }
                        if (string.IsNullOrEmpty(row["Qty"].ToString()))
                        {
                            msg = "第" + i.ToString() + "行第" + qtyCol.ToString() + "列金额为空";
                            flag = 99;
                            return null;
                        }
                    }
                    // Counts every visible row after the header, kept or skipped. This matches the
                    // caller's total when the header is on row 1 and no rows are hidden.
                    currentCount++;
                    // The UI hears about progress only when the count hits one of the five rounded
                    // multiples of keduSize or the full total. Counts in between produce no call.
                    if (currentCount == Convert.ToInt32(keduSize) || currentCount == Convert.ToInt32(keduSize * 2) || currentCount == Convert.ToInt32(keduSize * 3) || currentCount == Convert.ToInt32(keduSize * 4) || currentCount == Convert.ToInt32(keduSize * 5) || currentCount == maxCount)
                    {
                        DcsDealUI?.Instance_ProgressBarChanged(1, currentCount);
                    }
                }
            }
            else
            {
                // Each missing required column appends its own text to msg, so one message can
                // name two or three columns.
                if (!col_NameDic.Values.Contains("Billid"))
                {
                    msg = msg + "表中缺少票号列";
                    flag = 99;
                }
                if (!col_NameDic.Values.Contains("Maturitydate"))
                {
                    msg = msg + "表中缺少到期日列;";
                    flag = 99;
                }
                if (!col_NameDic.Values.Contains("Qty"))
                {
                    msg = msg + "表中缺少金额列";
                    flag = 99;
                }
                dt = null;
                return null;
            }
            return dt;
        }

        /// <summary>
        /// Scans down from row until a row gives at least one recognised header, and returns the
        /// row after it. Each cell's text, with line breaks, tabs and every space removed, is
        /// looked up in the excelPo dictionaries, whose keys are accepted header texts. A hit adds
        /// that dictionary's first value as the column name. The literal header 报价ID maps to
        /// Offerid. Without any match, the result is one past the sheet's last used row.
        /// </summary>
        private int GetColumnName(ExcelWorksheet worksheet, DataTable dt, int cols, Dictionary<int, string> col_NameDic, int row)
        {
            int columnRow = row;
            // A single match ends the search. A line above the real header that holds one
            // recognised word would therefore be taken as the header row.
            while (col_NameDic.Count == 0 && columnRow <= worksheet.Dimension.End.Row)
            {
                //获取表头，与DataColumn相对应  
                ExcelImportSettingPo excelPo = BillOfferHandler.Instance.excelPo;
                for (int j = 1; j < cols + 1; j++)
                {
                    string name = "";
                    if (worksheet.Cells[columnRow, j].Value != null)
                    {
                        name = worksheet.Cells[columnRow, j].Value.ToString().Replace("\n", "").Replace(" ", "").Replace("\t", "").Replace("\r", "").Trim();
                    }
                    if (!string.IsNullOrEmpty(name))
                    {
                        //判断如果是符合要求的表头则添加表头名到datatable
                        if (excelPo.BillidDic.ContainsKey(name))
                        {
                            // Two guards apply to every mapping. Each field name is added once,
                            // from the leftmost sheet column carrying a matching header. Each
                            // sheet column maps to at most one field, namely the first in this
                            // check order whose dictionary holds its text.
                            if (!dt.Columns.Contains(excelPo.BillidDic.Values.First()) && !col_NameDic.ContainsKey(j))
                            {
                                dt.Columns.Add(excelPo.BillidDic.Values.First());
                                col_NameDic.Add(j, excelPo.BillidDic.Values.First());
                            }
                        }
                        if (excelPo.IssuedateDic.ContainsKey(name))
                        {
                            if (!dt.Columns.Contains(excelPo.IssuedateDic.Values.First()) && !col_NameDic.ContainsKey(j))
                            {
                                dt.Columns.Add(excelPo.IssuedateDic.Values.First());
                                col_NameDic.Add(j, excelPo.IssuedateDic.Values.First());
                            }
                        }
                        if (excelPo.MaturitydateDic.ContainsKey(name))
                        {
                            if (!dt.Columns.Contains(excelPo.MaturitydateDic.Values.First()) && !col_NameDic.ContainsKey(j))
                            {
                                dt.Columns.Add(excelPo.MaturitydateDic.Values.First());
                                col_NameDic.Add(j, excelPo.MaturitydateDic.Values.First());
                            }
                        }
                        if (excelPo.QtyDic.Keys.Contains(name))
                        {
                            if (!dt.Columns.Contains(excelPo.QtyDic.Values.First()) && !col_NameDic.ContainsKey(j))
                            {
                                dt.Columns.Add(excelPo.QtyDic.Values.First());
                                col_NameDic.Add(j, excelPo.QtyDic.Values.First());
                            }
                        }
                        if (excelPo.DraweeDic.ContainsKey(name))
                        {
                            if (!dt.Columns.Contains(excelPo.DraweeDic.Values.First()) && !col_NameDic.ContainsKey(j))
                            {
                                dt.Columns.Add(excelPo.DraweeDic.Values.First());
                                col_NameDic.Add(j, excelPo.DraweeDic.Values.First());
                            }
                        }
                        if (excelPo.DraweeinstidDic.ContainsKey(name))
                        {
                            if (!dt.Columns.Contains(excelPo.DraweeinstidDic.Values.First()) && !col_NameDic.ContainsKey(j))
                            {
                                dt.Columns.Add(excelPo.DraweeinstidDic.Values.First());
                                col_NameDic.Add(j, excelPo.DraweeinstidDic.Values.First());
                            }
                        }
                        if (excelPo.PayeeDic.ContainsKey(name))
                        {
                            if (!dt.Columns.Contains(excelPo.PayeeDic.Values.First()) && !col_NameDic.ContainsKey(j))
                            {
                                dt.Columns.Add(excelPo.PayeeDic.Values.First());
                                col_NameDic.Add(j, excelPo.PayeeDic.Values.First());
                            }
                        }
                        if (excelPo.PayeeinstidDic.ContainsKey(name))
                        {
                            if (!dt.Columns.Contains(excelPo.PayeeinstidDic.Values.First()) && !col_NameDic.ContainsKey(j))
                            {
                                dt.Columns.Add(excelPo.PayeeinstidDic.Values.First());
                                col_NameDic.Add(j, excelPo.PayeeinstidDic.Values.First());
                            }
                        }
                        if (excelPo.AcceptbankDic.ContainsKey(name))
                        {
                            if (!dt.Columns.Contains(excelPo.AcceptbankDic.Values.First()) && !col_NameDic.ContainsKey(j))
                            {
                                dt.Columns.Add(excelPo.AcceptbankDic.Values.First());
                                col_NameDic.Add(j, excelPo.AcceptbankDic.Values.First());
                            }
                        }
                        if (excelPo.AcceptbanknumDic.ContainsKey(name))
                        {
                            if (!dt.Columns.Contains(excelPo.AcceptbanknumDic.Values.First()) && !col_NameDic.ContainsKey(j))
                            {
                                dt.Columns.Add(excelPo.AcceptbanknumDic.Values.First());
                                col_NameDic.Add(j, excelPo.AcceptbanknumDic.Values.First());
                            }
                        }
                        if (excelPo.DirectbankDic.ContainsKey(name))
                        {
                            if (!dt.Columns.Contains(excelPo.DirectbankDic.Values.First()) && !col_NameDic.ContainsKey(j))
                            {
                                dt.Columns.Add(excelPo.DirectbankDic.Values.First());
                                col_NameDic.Add(j, excelPo.DirectbankDic.Values.First());
                            }
                        }
                        if (excelPo.DirectbanknumDic.ContainsKey(name))
                        {
                            if (!dt.Columns.Contains(excelPo.DirectbanknumDic.Values.First()) && !col_NameDic.ContainsKey(j))
                            {
                                dt.Columns.Add(excelPo.DirectbanknumDic.Values.First());
                                col_NameDic.Add(j, excelPo.DirectbanknumDic.Values.First());
                            }
                        }
                        if (excelPo.AdjustDic.ContainsKey(name))
                        {
                            if (!dt.Columns.Contains(excelPo.AdjustDic.Values.First()) && !col_NameDic.ContainsKey(j))
                            {
                                dt.Columns.Add(excelPo.AdjustDic.Values.First());
                                col_NameDic.Add(j, excelPo.AdjustDic.Values.First());
                            }
                        }
                        // Matched by its literal text rather than through an excelPo dictionary,
                        // and always named Offerid.
                        if (name.Equals("报价ID"))
                        {
                            if (!dt.Columns.Contains("Offerid") && !col_NameDic.ContainsKey(j))
                            {
                                dt.Columns.Add("Offerid");
                                col_NameDic.Add(j, "Offerid");
                            }
                        }
                    }
                }
                // Advances even after a successful row, which is why the caller receives the first
                // data row rather than the header row.
                columnRow++;
            }
            return columnRow;
        }
        public DataTable ReadExcelByLinqToExcel(string path, string tradingdate, out int flag, out string msg)
        {
            // Runs the same bill checks through LinqToExcel, with some differences. Rows are
            // header-less arrays with zero-based indexes, and hidden rows are not skipped. Any
            // non-empty bill id counts, without the IsNumberInt test. Cell errors are only logged,
            // and DcsDealUI is called without a null check.
            flag = 0; msg = ""; Dictionary<string, DataTable> dicdt = new Dictionary<string, DataTable>();
            try
            {
                    ExcelQueryFactory excel = new ExcelQueryFactory(path);
                    var results = excel.Worksheet(0);
                    var spreadsheet = excel.Worksheet();
                    var sheetNames = excel.GetWorksheetNames();
                    // Used only to decide whether there is a first sheet to read.
                    int sheetCount = sheetNames.Count();
                    int maxTotalCount = 0;//excel中数据总行数
                    int currentCount = 0;//是否已读取excel行数，用来刷新读取进度条
                    double keduSize = 1;//进度条刻度总数
                    if (sheetCount > 0)
                    {
                        string sheetName = sheetNames.FirstOrDefault();//第一个sheet                      
                        // Reads every row of the first sheet as a RowNoHeader, so the header row
                        // comes back as ordinary data and has to be located by SetColumnName.
                        RowNoHeader[] worksheet = excel.WorksheetNoHeader(sheetName).Select(bill => bill).ToArray();//第一个sheet另一种形式
                        if (worksheet != null && worksheet.Length != 0)
                        {
                            // Every row except one, which is taken to be the header.
                            maxTotalCount += worksheet.Length - 1;
                        }
                        if (maxTotalCount > 0)
                        {
                            if (maxTotalCount <= 5)
                            {
                                keduSize = 1d;//刻度
                            }
                            else
                            {
                                keduSize = Convert.ToDouble(maxTotalCount) / 5d;//刻度
                            }
                            // Called directly, so DcsDealUI must be set before this reader runs on
                            // a sheet with more than one row.
                            DcsDealUI.Instance_ProgressBarChanged(2, maxTotalCount);
                        }
                        DataTable dt = new DataTable();
                        Dictionary<int, string> col_NameDic = new Dictionary<int, string>();//获取相应的列名
                        int columnRow = 0;
                        // Returns the zero-based index of the header row itself, unlike
                        // GetColumnName, so the data loop starts at columnRow + 1.
                        columnRow = SetColumnName(worksheet, columnRow, dt, col_NameDic);
                        dt.Columns.Add("Pdays");
                        // With fewer than three mapped columns, nothing is added and no message is
                        // set. The method then ends with null, flag 0 and an empty msg.
                        if (col_NameDic.Count >= 3)
                        {
                            if (col_NameDic.Values.Contains("Billid") && col_NameDic.Values.Contains("Maturitydate") && col_NameDic.Values.Contains("Qty"))
                            {
                                int rows = worksheet.Count();//行数
                                // i is the zero-based array index and j the zero-based cell index.
                                // Both appear unadjusted in the error messages.
                                for (int i = columnRow + 1; i < worksheet.Count(); i++)
                                {
                                    RowNoHeader row = worksheet[i];
                                    DataRow rownew = dt.NewRow();
                                    // Reset for every row, so each row's messages use column
                                    // numbers gathered from that row's own cells.
                                    int maturitydateCol = -1;
                                    int billidCol = -1;
                                    int qtyCol = -1;
                                    for (int j = 0; j < row.Count(); j++)
                                    {
                                        try
                                        {
                                            if (col_NameDic.ContainsKey(j))
                                            {
                                                string dcsconColName = "";
                                                if (col_NameDic.TryGetValue(j, out dcsconColName))
                                                {
                                                    if (row[j].Value != null)
                                                    {
                                                        // Spaces are stripped as in the EPPlus reader, so
                                                        // amounts and ids lose any internal spacing.
                                                        rownew[dcsconColName] = row[j].Value.ToString().Replace(" ", "");
                                                    }
                                                    if (maturitydateCol == -1 && dcsconColName == "Maturitydate")
                                                    {
                                                        maturitydateCol = j;
                                                    }
                                                    else if (billidCol == -1 && dcsconColName == "Billid")
                                                    {
                                                        billidCol = j;
                                                    }
                                                    else if (qtyCol == -1 && dcsconColName == "Qty")
                                                    {
                                                        qtyCol = j;
                                                    }
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            // Only logged. The row carries on with whatever was
                                            // copied, and no flag is raised.
                                            LogHelper.Error(ex);
                                        }
                                    }
                                    // A bill id with both values is validated and kept. A bill id
                                    // missing a value fails the read. A row without a bill id is
                                    // skipped. Any non-empty bill id qualifies here.
                                    if (!string.IsNullOrEmpty(rownew["Billid"].ToString()) && !string.IsNullOrEmpty(rownew["Maturitydate"].ToString()) && !string.IsNullOrEmpty(rownew["Qty"].ToString()))
                                    {
                                        // A blank string from DateTimeHelper means the maturity
                                        // text could not be read as a date.
                                        string maturitydateDate = DateTimeHelper.Instance.ToDateTime(rownew["Maturitydate"].ToString());
                                        if (string.IsNullOrWhiteSpace(maturitydateDate))
                                        {
                                            msg = "第" + i.ToString() + "行第" + maturitydateCol.ToString() + "列到期日格式错误";
                                            flag = 99;
                                            return null;
                                        }
                                        // Same day count as the EPPlus reader. Convert.ToDateTime
                                        // throwing on tradingdate lands in the catch below and
                                        // gives null.
                                        int diffDay = DateTimeEx.DateDiff(Convert.ToDateTime(tradingdate), Convert.ToDateTime(maturitydateDate));
                                        if (diffDay < 0)
                                        {
                                            msg = "第" + i.ToString() + "行第" + maturitydateCol.ToString() + "列到期日小于交易日";
                                            flag = 99;
                                            return null;
                                        }
                                        else
                                        {
                                            rownew["Pdays"] = diffDay;
                                        }
                                        // Only parsed for validation. The text is what ends up
                                        // stored.
                                        string qty = rownew["Qty"].ToString();
                                        if (!string.IsNullOrWhiteSpace(qty))
                                        {
                                            decimal f = 0;
                                            if (!decimal.TryParse(rownew["Qty"].ToString(), out f))
                                            {
                                                msg = "第" + i.ToString() + "行第" + qtyCol.ToString() + "列金额错误";
                                                flag = 99;                                                 
                                                return null;
                                            }
                                        }
                                        else
                                        {
                                            msg = "第" + i.ToString() + "行第" + qtyCol.ToString() + "列金额错误";
                                            flag = 99;                                            
                                            return null;
                                        }                                        
                                        rownew["Qty"] = qty;
                                        dt.Rows.Add(rownew);
                                    }
                                    else if (!string.IsNullOrEmpty(rownew["Billid"].ToString()))
                                    {
                                        if (string.IsNullOrEmpty(rownew["Maturitydate"].ToString()))
                                        {
                                            msg = "第" + i.ToString() + "行第" + maturitydateCol.ToString() + "列到期日格式错误";
                                            flag = 99;
                                            return null;
                                        }
                                        if (string.IsNullOrEmpty(rownew["Qty"].ToString()))
                                        {
                                            msg = "第" + i.ToString() + "行第" + qtyCol.ToString() + "列金额错误";
                                            flag = 99;                                            
                                            return null;
                                        }
                                    }
                                    // Counts every data row after the header, including skipped
                                    // ones, against the total of rows minus one.
                                    currentCount++;
                                    if (currentCount == Convert.ToInt32(keduSize) || currentCount == Convert.ToInt32(keduSize * 2) || currentCount == Convert.ToInt32(keduSize * 3) || currentCount == Convert.ToInt32(keduSize * 4) || currentCount == Convert.ToInt32(keduSize * 5) || currentCount == maxTotalCount)
                                    {
                                        DcsDealUI.Instance_ProgressBarChanged(1, currentCount);
                                    }
                                }
                                // Added only after every row has passed. Any early return leaves
                                // dicdt empty.
                                dicdt.Add(sheetName, dt);
                            }
                            else
                            {
                                // Only one missing column is named, with maturity taking
                                // precedence over amount. A missing bill id column alone leaves
                                // msg empty, and flag stays 0 in this branch.
                                if (!col_NameDic.Values.Contains("Maturitydate"))
                                {
                                    msg = "表中缺少到期日列";
                                }
                                else if (!col_NameDic.Values.Contains("Qty"))
                                {
                                    msg = "表中缺少金额列";
                                }
                                return null;
                            }
                        }                      
                    }
                }
            catch (Exception ex)
            {
                // Covers a file LinqToExcel cannot open and an unset DcsDealUI. Because every path
                // that sets a message returns first, this ends with null, flag 0 and an empty msg.
                LogHelper.Error(ex);
                return null;
            }

            // Reached empty when the workbook had no sheets or too few headers matched.
            if (dicdt.Values.Count == 0)
            {
                return null;
            }
            return this.GetAllData(dicdt.Values.ToList());
        }
        /// <summary>
        /// 将批量文件转换为DataTable
        /// </summary>
        /// <param name="ds"></param>
        /// <returns></returns>
        private DataTable GetAllData(List<DataTable> ds)
        {
            // Merges the given tables, in list and row order, into one table with four string
            // columns. Every other mapped field, such as Offerid or the drawee columns, is
            // dropped. Each source table must carry Billid, Maturitydate, Qty and Pdays, which the
            // bill readers ensure by passing only tables that passed their column check.
            DataTable dt = new DataTable();
            dt.Columns.Add("Billid");
            dt.Columns.Add("Maturitydate");
            dt.Columns.Add("Qty");
            dt.Columns.Add("Pdays");
            foreach (DataTable item in ds)
            {
                foreach (DataRow row in item.Rows)
                {
                    DataRow newRow = dt.NewRow();
                    newRow["Billid"] = row["Billid"];
                    newRow["Maturitydate"] = row["Maturitydate"];
                    newRow["Qty"] = row["Qty"];
                    newRow["Pdays"] = row["Pdays"];
                    dt.Rows.Add(newRow);
                }
            }
            return dt;
        }
        /// <summary>
        /// Searches query from index columnRow for the first row that maps at least one header, and
        /// returns that row's zero-based index. It returns query's length when nothing matches and
        /// columnRow when query is null. Cell text is only trimmed, so unlike GetColumnName, a
        /// header with inner spaces must appear that way among the excelPo keys. The mapping rules
        /// are otherwise the same.
        /// </summary>
        private int SetColumnName(RowNoHeader[] query, int columnRow, DataTable dt, Dictionary<int, string> col_NameDic)
        {
            ExcelImportSettingPo excelPo = BillOfferHandler.Instance.excelPo;
            int row = columnRow;
            if (query != null)
            {
                row = columnRow;
                for (; row < query.Count(); row++)
                {
                    RowNoHeader worksheetrow = query[row];
                    for (int j = 0; j < worksheetrow.Count; j++)
                    {
                        string name = worksheetrow[j].ToString().Trim();
                        if (!string.IsNullOrEmpty(name))
                        {
                            if (excelPo.BillidDic.ContainsKey(name))
                            {
                                if (!dt.Columns.Contains(excelPo.BillidDic.Values.First()) && !col_NameDic.ContainsKey(j))
                                {
                                    dt.Columns.Add(excelPo.BillidDic.Values.First());
                                    col_NameDic.Add(j, excelPo.BillidDic.Values.First());
                                }
                            }
                            if (excelPo.IssuedateDic.ContainsKey(name))
                            {
                                if (!dt.Columns.Contains(excelPo.IssuedateDic.Values.First()) && !col_NameDic.ContainsKey(j))
                                {
                                    dt.Columns.Add(excelPo.IssuedateDic.Values.First());
                                    col_NameDic.Add(j, excelPo.IssuedateDic.Values.First());
                                }
                            }
                            if (excelPo.MaturitydateDic.ContainsKey(name))
                            {
                                if (!dt.Columns.Contains(excelPo.MaturitydateDic.Values.First()) && !col_NameDic.ContainsKey(j))
                                {
                                    dt.Columns.Add(excelPo.MaturitydateDic.Values.First());
                                    col_NameDic.Add(j, excelPo.MaturitydateDic.Values.First());
                                }
                            }
                            if (excelPo.QtyDic.Keys.Contains(name))
                            {
                                if (!dt.Columns.Contains(excelPo.QtyDic.Values.First()) && !col_NameDic.ContainsKey(j))
                                {
                                    dt.Columns.Add(excelPo.QtyDic.Values.First());
                                    col_NameDic.Add(j, excelPo.QtyDic.Values.First());
                                }
                            }
                            if (excelPo.DraweeDic.ContainsKey(name))
                            {
                                if (!dt.Columns.Contains(excelPo.DraweeDic.Values.First()) && !col_NameDic.ContainsKey(j))
                                {
                                    dt.Columns.Add(excelPo.DraweeDic.Values.First());
                                    col_NameDic.Add(j, excelPo.DraweeDic.Values.First());
                                }
                            }
                            if (excelPo.DraweeinstidDic.ContainsKey(name))
                            {
                                if (!dt.Columns.Contains(excelPo.DraweeinstidDic.Values.First()) && !col_NameDic.ContainsKey(j))
                                {
                                    dt.Columns.Add(excelPo.DraweeinstidDic.Values.First());
                                    col_NameDic.Add(j, excelPo.DraweeinstidDic.Values.First());
                                }
                            }
                            if (excelPo.PayeeDic.ContainsKey(name))
                            {
                                if (!dt.Columns.Contains(excelPo.PayeeDic.Values.First()) && !col_NameDic.ContainsKey(j))
                                {
                                    dt.Columns.Add(excelPo.PayeeDic.Values.First());
                                    col_NameDic.Add(j, excelPo.PayeeDic.Values.First());
                                }
                            }
                            if (excelPo.PayeeinstidDic.ContainsKey(name))
                            {
                                if (!dt.Columns.Contains(excelPo.PayeeinstidDic.Values.First()) && !col_NameDic.ContainsKey(j))
                                {
                                    dt.Columns.Add(excelPo.PayeeinstidDic.Values.First());
                                    col_NameDic.Add(j, excelPo.PayeeinstidDic.Values.First());
                                }
                            }
                            if (excelPo.AcceptbankDic.ContainsKey(name))
                            {
                                if (!dt.Columns.Contains(excelPo.AcceptbankDic.Values.First()) && !col_NameDic.ContainsKey(j))
                                {
                                    dt.Columns.Add(excelPo.AcceptbankDic.Values.First());
                                    col_NameDic.Add(j, excelPo.AcceptbankDic.Values.First());
                                }
                            }
                            if (excelPo.AcceptbanknumDic.ContainsKey(name))
                            {
                                if (!dt.Columns.Contains(excelPo.AcceptbanknumDic.Values.First()) && !col_NameDic.ContainsKey(j))
                                {
                                    dt.Columns.Add(excelPo.AcceptbanknumDic.Values.First());
                                    col_NameDic.Add(j, excelPo.AcceptbanknumDic.Values.First());
                                }
                            }
                            if (excelPo.DirectbankDic.ContainsKey(name))
                            {
                                if (!dt.Columns.Contains(excelPo.DirectbankDic.Values.First()) && !col_NameDic.ContainsKey(j))
                                {
                                    dt.Columns.Add(excelPo.DirectbankDic.Values.First());
                                    col_NameDic.Add(j, excelPo.DirectbankDic.Values.First());
                                }
                            }
                            if (excelPo.DirectbanknumDic.ContainsKey(name))
                            {
                                if (!dt.Columns.Contains(excelPo.DirectbanknumDic.Values.First()) && !col_NameDic.ContainsKey(j))
                                {
                                    dt.Columns.Add(excelPo.DirectbanknumDic.Values.First());
                                    col_NameDic.Add(j, excelPo.DirectbanknumDic.Values.First());
                                }
                            }
                            if (excelPo.AdjustDic.ContainsKey(name))
                            {
                                if (!dt.Columns.Contains(excelPo.AdjustDic.Values.First()) && !col_NameDic.ContainsKey(j))
                                {
                                    dt.Columns.Add(excelPo.AdjustDic.Values.First());
                                    col_NameDic.Add(j, excelPo.AdjustDic.Values.First());
                                }
                            }
                            if (name.Equals("报价ID"))
                            {
                                if (!dt.Columns.Contains("Offerid") && !col_NameDic.ContainsKey(j))
                                {
                                    dt.Columns.Add("Offerid");
                                    col_NameDic.Add(j, "Offerid");
                                }
                            }
                        }
                    }
                    // Checked after the whole row is scanned, so every header in the matching row
                    // is mapped. The break skips row++, leaving row on the header itself.
                    if (col_NameDic.Count > 0)
                    {
                        break;
                    }
                }
            }
            return row;
        }

        #region 文件转字节流   
        /// <summary>
        /// 文件转字节流
        /// </summary>
        /// <param name="path">文件路径</param>
        public static byte[] File2Bytes(string path)
        {
            // A missing path gives an empty array rather than an exception.
            if (!System.IO.File.Exists(path))
            {
                return new byte[] { };
            }

            FileInfo fi = new FileInfo(path);
            // The buffer is sized from FileInfo.Length and filled by a single read of the whole
            // stream.
            byte[] buff = new byte[fi.Length];

            FileStream fs = fi.OpenRead();
            fs.Read(buff, 0, Convert.ToInt32(fs.Length));
            fs.Close();

            return buff;
        }

        /// <summary>
        /// 文件转base64字符串
        /// </summary>
        /// <param name="path">文件路径</param>
        public string ConvertFileToString(string path)
        {
            // Reads the whole file as File2Bytes does and returns it as Base64. A missing file
            // gives an empty string.
            if (!System.IO.File.Exists(path))
            {
                return "";
            }

            FileInfo fi = new FileInfo(path);
            byte[] buff = new byte[fi.Length];

            FileStream fs = fi.OpenRead();
            fs.Read(buff, 0, Convert.ToInt32(fs.Length));
            fs.Close();
            return Convert.ToBase64String(buff);
        }
        #endregion

        public string GetUserEmail()
        {
            // Returns the Account of the broker record that CRMService finds for the logged-in
            // user id. The result is an empty string when there is no user id or no broker record
            // is found.
            string email = "";
            if (!string.IsNullOrWhiteSpace(LocalEnv.UserInfo.UserId))
            {
                var objBroker = CRM.CRMService.Instance.GetBrokerInfoById(LocalEnv.UserInfo.UserId);
                if (objBroker != null)
                {
                    email = objBroker.Account;
                }
            }
            return email;
        }


        /// <summary>
        /// excel转换成DataTable
        /// </summary>
        /// <param name="path"></param>
        /// <param name="tradingdate"></param>
        /// <param name="flag"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public DataTable ReadExcelNPOI(string path, string tradingdate, out int flag, out string msg)
        {
            // NPOI version of the bill import, which reads .xls as well as .xlsx. The first sheet,
            // hidden or not, is scanned from the header found by SetColumnNameNp. Only the Billid,
            // Maturitydate and Qty cells are read for each row. Messages give 1-based Excel row
            // numbers.
            flag = 0; msg = "";
            Dictionary<string, DataTable> dicdt = new Dictionary<string, DataTable>();
            try
            {
                // The stream stays open for the whole read, and the using block closes it on every
                // return, including the early ones.
                using (FileStream fs = File.OpenRead(path))
                {
                    string tabelName = string.Empty;
                    IWorkbook work = null;
                    // The extension comparison is exact and case-sensitive. '.XLSX', like any
                    // other extension, returns null with flag 0.
                    if (Path.GetExtension(fs.Name) == ".xls")
                    {
                        work = new HSSFWorkbook(fs);
                    }
                    else if (Path.GetExtension(fs.Name) == ".xlsx")
                    {
                        work = new XSSFWorkbook(fs);
                    }
                    else
                    {
                        return null;
                    }
                    // With no sheets, nothing is added and the method returns null at the end.
                    if (work.NumberOfSheets > 0)
                    {
                        ISheet sheet = work.GetSheetAt(0);
                        tabelName = sheet.SheetName;
                        int maxTotalCount = 0;
                        int currentCount = 0;
                        double keduSize = 1;
                        // LastRowNum is the zero-based index of the last row, so it equals the
                        // number of rows below the first. A sheet with a single row gives 0, and
                        // the progress start is skipped.
                        if (sheet.LastRowNum > 0)
                        {
                            maxTotalCount += sheet.LastRowNum;
                        }
                        if (maxTotalCount > 0)
                        {
                            if (maxTotalCount <= 5)
                            {
                                keduSize = 1d;//刻度
                            }
                            else
                            {
                                keduSize = Convert.ToDouble(maxTotalCount) / 5d;//刻度
                            }
                            DcsDealUI.Instance_ProgressBarChanged(2, maxTotalCount);
                        }
                        DataTable dt = new DataTable();
                        Dictionary<int, string> col_NameDic = new Dictionary<int, string>();//获取相应的列名
                        int columnRow = 0;
                        // Returns the zero-based index of the header row. Data starts on the next
                        // index.
                        columnRow = SetColumnNameNp(sheet, columnRow, dt, col_NameDic);
                        dt.Columns.Add("Pdays");

                        /*列读取完，开始从数据的第二行开始读取 */
                        int actualRowNum = columnRow;

                        if (col_NameDic.Values.Contains("Billid") && col_NameDic.Values.Contains("Maturitydate") && col_NameDic.Values.Contains("Qty"))
                        {
                            // i runs over zero-based indexes up to and including LastRowNum. Rows
                            // never written in the file come back null from GetRow and are skipped
                            // without moving the progress count.
                            for (int i = (columnRow + 1); i < (sheet.LastRowNum + 1); i++)
                            {
                                // Converts to the number Excel shows, so index 1 is reported as
                                // row 2.
                                actualRowNum = i + 1;//获取实际行数
                                IRow row = sheet.GetRow(i);
                                if (row != null)
                                {
                                    // Only .xls rows are tested for the hidden flag. Hidden rows
                                    // in .xlsx files are read like any other.
                                    if (row is HSSFRow && ((HSSFRow)row).IsHidden)
                                    {
                                        continue;
                                    }
                                    //创建DataTable的Row
                                    DataRow dr = dt.NewRow();
                                    // Start as zero-based cell indexes from the header map.
                                    // maturitydateCol and qtyCol switch to Excel's 1-based number
                                    // when their cell exists in the row, so index 2 is reported as
                                    // column 3.
                                    int maturitydateCol = col_NameDic.Where(a => a.Value == "Maturitydate").FirstOrDefault().Key;
                                    int billidCol = col_NameDic.Where(a => a.Value == "Billid").FirstOrDefault().Key;
                                    int qtyCol = col_NameDic.Where(a => a.Value == "Qty").FirstOrDefault().Key;
                                    try
                                    {
                                        foreach (var item in col_NameDic)
                                        {
                                            // Only the three required fields are read. Other
                                            // mapped columns, such as Offerid, stay empty and are
                                            // dropped by GetAllData in any case.
                                            if (item.Value != "Maturitydate" && item.Value != "Qty" && item.Value != "Billid")
                                            {
                                                continue;
                                            }
                                            var col = item.Key;//列号
                                            string colname = item.Value;//字段名
                                            ICell cell = row.GetCell(col);
                                            if (cell != null)
                                            {
                                                if (colname == "Maturitydate")
                                                {
                                                    maturitydateCol = col + 1;
                                                    if (!string.IsNullOrWhiteSpace(cell.ToString().Trim()))
                                                    {
                                                        // Numeric cells with a date format become DateTime
                                                        // text. Numeric cells in the default format 0 give
                                                        // the bare number as text, which DateTimeHelper must
                                                        // then interpret. Strings are taken as written. Any
                                                        // other cell type, formulas included, becomes empty
                                                        // and fails the row as a missing maturity when the
                                                        // bill id is valid.
                                                        if (cell.CellType == CellType.Numeric)
                                                        {
                                                            if (cell.CellStyle.DataFormat != 0)
                                                            {
                                                                if (DateUtil.IsCellDateFormatted(cell))
                                                                {
                                                                    dr[colname] = cell.DateCellValue.ToString();
                                                                }
                                                                else
                                                                {
                                                                    dr[colname] = cell.NumericCellValue.ToString();
                                                                }
                                                            }
                                                            else
                                                            {
                                                                dr[colname] = cell.NumericCellValue.ToString();
                                                            }
                                                        }
                                                        else if (cell.CellType == CellType.String)
                                                        {
                                                            dr[colname] = cell.StringCellValue;
                                                        }
                                                        else
                                                        {
                                                            dr[colname] = "";
                                                        }
                                                    }
                                                    else
                                                    {
                                                        dr[colname] = "";
                                                    }
                                                }
                                                else if (colname == "Billid")
                                                {
                                                    dr[colname] = cell.ToString().Replace(" ", "");
                                                }
                                                else if (colname == "Qty")
                                                {
                                                    qtyCol = col + 1;
                                                    dr[colname] = cell.ToString().Replace(" ", "");
                                                }
                                                else
                                                {
                                                    dr[colname] = cell.ToString().Replace(" ", "");
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // Logged only. The row continues with whatever fields were
                                        // filled before the failure.
                                        LogHelper.Error(ex);
                                    }
                                    // Same three outcomes as the EPPlus reader. A numeric bill id
                                    // with both values is kept, a numeric bill id missing a value
                                    // fails, and anything else is skipped silently.
                                    if (!string.IsNullOrEmpty(dr["Billid"].ToString()) && VerificationHelper.IsNumberInt(dr["Billid"].ToString()) && !string.IsNullOrEmpty(dr["Maturitydate"].ToString())  && !string.IsNullOrEmpty(dr["Qty"].ToString()))
                                    {
                                        string maturitydateDate = DateTimeHelper.Instance.ToDateTime(dr["Maturitydate"].ToString());
                                        if (string.IsNullOrWhiteSpace(maturitydateDate))
                                        {
                                            msg = "第" + actualRowNum.ToString() + "行第" + maturitydateCol.ToString() + "列到期日("+ dr["Maturitydate"].ToString() + ")格式错误";
                                            flag = 99;
                                            return null;
                                        }
                                        int diffDay = DateTimeEx.DateDiff(Convert.ToDateTime(tradingdate), Convert.ToDateTime(maturitydateDate));
                                        if (diffDay < 0)
                                        {
                                            // This message shows the parsed maturity string rather
                                            // than the cell text.
                                            msg = "第" + actualRowNum.ToString() + "行第" + maturitydateCol.ToString() + "列到期日("+ maturitydateDate + ")小于交易日("+ tradingdate + ")";
                                            flag = 99;
                                            return null;
                                        }
                                        else
                                        {
                                            dr["Pdays"] = diffDay;
                                        }
                                        string qty = dr["Qty"].ToString();
                                        if (!string.IsNullOrWhiteSpace(qty))
                                        {
                                            decimal f = 0;
                                            // Validates the amount under the current culture, but
                                            // the text is what gets stored.
                                            if (!decimal.TryParse(dr["Qty"].ToString(), out f))
                                            {
                                                msg = "第" + actualRowNum.ToString() + "行第" + qtyCol.ToString() + "列金额(" + dr["Qty"].ToString() + ")格式错误";
                                                flag = 99;
                                                return null;
                                            }
                                        }
                                        else
                                        {
                                            msg = "第" + actualRowNum.ToString() + "行第" + qtyCol.ToString() + "列金额(" + dr["Qty"].ToString() + ")格式错误";
                                            flag = 99;
                                            return null;
                                        }
                                        dr["Qty"] = qty;
                                        dt.Rows.Add(dr);
                                    }
                                    else if (!string.IsNullOrEmpty(dr["Billid"].ToString()) && VerificationHelper.IsNumberInt(dr["Billid"].ToString()))
                                    {
                                        if (string.IsNullOrEmpty(dr["Maturitydate"].ToString()))
                                        {
                                            msg = "第" + actualRowNum.ToString() + "行第" + maturitydateCol.ToString() + "列到期日为空";
                                            flag = 99;
                                            return null;
                                        }
                                        if (string.IsNullOrEmpty(dr["Qty"].ToString()))
                                        {
                                            msg = "第" + actualRowNum.ToString() + "行第" + qtyCol.ToString() + "列金额为空";
                                            flag = 99;
                                            return null;
                                        }
                                    }
                                    // Counts visible, existing rows after the header, measured
                                    // against the LastRowNum total.
                                    currentCount++;
                                    if (currentCount == Convert.ToInt32(keduSize) || currentCount == Convert.ToInt32(keduSize * 2) || currentCount == Convert.ToInt32(keduSize * 3) || currentCount == Convert.ToInt32(keduSize * 4) || currentCount == Convert.ToInt32(keduSize * 5) || currentCount == maxTotalCount)
                                    {
                                        DcsDealUI.Instance_ProgressBarChanged(1, currentCount);
                                    }
                                }
                            }
                            // Keyed by sheet name. It is reached only after every row passed.
                            dicdt.Add(tabelName, dt);
                        }
                        else
                        {
                            // msg ends up naming a single column, because later checks overwrite
                            // earlier ones. For example, a sheet missing both the bill id and the
                            // maturity reports only the maturity. flag stays 0 here.
                            if (!col_NameDic.Values.Contains("Billid"))
                            {
                                msg = "表中缺少票号列";
                            }
                            if (!col_NameDic.Values.Contains("Maturitydate"))
                            {
                                msg = "表中缺少到期日列";
                            }
                            else if (!col_NameDic.Values.Contains("Qty"))
                            {
                                msg = "表中缺少金额列";
                            }
                            return null;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any read or parse failure, including an unset DcsDealUI, ends as null.
                LogHelper.Error(ex);
                return null;
            }
            if (dicdt.Values.Count == 0)
            {
                return null;
            }
            return this.GetAllData(dicdt.Values.ToList());
        }

        /// <summary>
        /// excel转换为table
        /// </summary>
        /// <param name="path"></param>
        /// <param name="flag"></param>
        /// <param name="msg"></param>
        /// <returns></returns>  
        public DataTable ReadExcelNPOI(string path, out int flag, out string msg)
        {
            // Generic reader with no bill rules. It takes the first visible sheet and makes a
            // string column for each header cell of row index 0, after a leading Excel行号 column.
            // It then copies every row below. flag and msg are never changed from 0 and empty.
            flag = 0; msg = string.Empty;
            DataTable dt = null;
            FileInfo file = new FileInfo(path); Dictionary<string, DataTable> dicdt = new Dictionary<string, DataTable>();
            try
            {
                using (FileStream fs = File.OpenRead(path))
                {
                    string tabelName = string.Empty;
                    IWorkbook work = null;
                    ISheet sheet = null;

                    // Same exact, case-sensitive extension test as the bill reader. Other files
                    // give null.
                    if (Path.GetExtension(fs.Name) == ".xls")
                    {
                        work = new HSSFWorkbook(fs);
                    }
                    else if (Path.GetExtension(fs.Name) == ".xlsx")
                    {
                        work = new XSSFWorkbook(fs);
                    }
                    else
                    {
                        return null;
                    }
                    if (work.NumberOfSheets > 0)
                    {
                        // Stops at the first sheet that is not hidden, whether or not it has rows.
                        // If every sheet is hidden, sheet stays null and the result is null.
                        for (int i = 0; i < work.NumberOfSheets; i++)
                        {
                            if (!work.IsSheetHidden(i))
                            {
                                sheet = work.GetSheetAt(i);
                                tabelName = sheet.SheetName;
                                int maxTotalCount = 0;
                                if (sheet.LastRowNum <= 0)
                                {
                                    break;
                                }
                                else
                                {
                                    maxTotalCount += sheet.LastRowNum;
                                }
                                break;
                            }
                        }
                        if (sheet == null)
                        {
                            return null;
                        }

                        dt = new DataTable(tabelName);
                        //第一列是行号 
                        dt.Columns.Add("Excel行号", typeof(string));
                        /*第一行，也就是excel的第一列，当做创建mytable的列 */
                        IRow headerRow = sheet.GetRow(0);
                        // Header text is cleaned of line breaks, tabs and spaces. A missing or
                        // blank header cell is named by its 1-based position, so an empty third
                        // cell gives column '3'. Row index 0 must exist, and two headers with the
                        // same cleaned name make Columns.Add throw, which the catch turns into
                        // null.
                        for (int j = 0; j < headerRow.LastCellNum; j++)
                        {
                            ICell cell = headerRow.GetCell(j);
                            if (cell != null)
                            {
                                string cellvalue = cell.ToString().Replace("\n", "").Replace(" ", "").Replace("\t", "").Replace("\r", "").Trim();
                                if (!string.IsNullOrWhiteSpace(cellvalue))
                                {
                                    dt.Columns.Add(cellvalue, typeof(string));
                                }
                                else
                                {
                                    dt.Columns.Add((j + 1).ToString(), typeof(string));
                                }
                            }
                            else
                            {
                                dt.Columns.Add((j + 1).ToString(), typeof(string));
                            }
                        }
                        // Data starts at row index 1 and includes LastRowNum. Null rows, and
                        // hidden rows in .xls files only, are skipped.
                        for (int i = 1; i <= (sheet.LastRowNum); i++)
                        {
                            IRow row = sheet.GetRow(i);
                            if (row != null)
                            {
                                if (row is HSSFRow && ((HSSFRow)row).IsHidden)
                                {
                                    continue;
                                }
                                //创建DataTable的Row
                                DataRow datarow = dt.NewRow();
                                // Stores the zero-based NPOI index, so the second Excel row is
                                // numbered 1 here. ReadExcelFile, by contrast, stores the Excel
                                // row number itself.
                                datarow[0] = i;
                                // Cell j goes to column j + 1, as every header position adds a
                                // column.
                                for (int j = 0; j < row.LastCellNum; j++)
                                {
                                    // A non-null cell beyond the header row's last cell has no
                                    // column j + 1, so the indexer throws and the catch returns
                                    // null for the whole sheet.
                                    ICell cell = row.GetCell(j);
                                    if (cell != null)
                                    {
                                        if (!string.IsNullOrWhiteSpace(cell.ToString().Trim()))
                                        {
                                            // Same conversion as the maturity cell in the bill
                                            // reader. Date-formatted numbers become DateTime text,
                                            // other numbers their numeric text, and strings stay
                                            // as written. Every other type, formulas included,
                                            // becomes an empty string.
                                            if (cell.CellType == CellType.Numeric)
                                            {
                                                if (cell.CellStyle.DataFormat != 0)
                                                {
                                                    if (DateUtil.IsCellDateFormatted(cell))
                                                    {
                                                        datarow[j + 1] = cell.DateCellValue.ToString();
                                                    }
                                                    else
                                                    {
                                                        datarow[j + 1] = cell.NumericCellValue.ToString();
                                                    }
                                                }
                                                else
                                                {
                                                    datarow[j + 1] = cell.NumericCellValue.ToString();
                                                }
                                            }
                                            else if (cell.CellType == CellType.String)
                                            {
                                                datarow[j + 1] = cell.StringCellValue;
                                            }
                                            else
                                            {
                                                datarow[j + 1] = "";
                                            }
                                        }
                                        else
                                        {
                                            datarow[j + 1] = "";
                                        }
                                    }
                                }
                                // A row that exists but has no cells is still added, with only its
                                // index filled.
                                dt.Rows.Add(datarow);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
                return null;
            }
            return dt;
        }
        /// <summary>
        /// Finds the zero-based index of the first row, from columnRow on, that maps at least one
        /// header, using GetColumnName's rules with only Trim applied. i and row advance together:
        /// i bounds the scan, and row is what is read and returned. Rows before LastRowNum are
        /// checked, so a header on the very last row is not found. Starting from 0 with no match,
        /// the result is LastRowNum.
        /// </summary>
        private int SetColumnNameNp(ISheet sheet, int columnRow, DataTable dt, Dictionary<int, string> col_NameDic)
        {
            ExcelImportSettingPo excelPo = BillOfferHandler.Instance.excelPo;
            int row = columnRow;
            if (sheet != null)
            {
                for (int i = row; i < sheet.LastRowNum; i++)
                {
                    IRow firstrow = sheet.GetRow(row);
                    if (firstrow == null)
                    {
                        // A null row advances row here, because continue skips the increment at
                        // the bottom of the loop.
                        row++;
                        continue;
                    }
                    for (int j = 0; j < firstrow.LastCellNum; j++)
                    {
                        ICell cell = firstrow.GetCell(j);
                        if (cell != null)
                        {
                            string name = cell.ToString().Trim();
                            if (!string.IsNullOrEmpty(name))
                            {
                                if (excelPo.BillidDic.ContainsKey(name))
                                {
                                    if (!dt.Columns.Contains(excelPo.BillidDic.Values.First()) && !col_NameDic.ContainsKey(j))
                                    {
                                        dt.Columns.Add(excelPo.BillidDic.Values.First());
                                        col_NameDic.Add(j, excelPo.BillidDic.Values.First());
                                    }
                                }
                                if (excelPo.IssuedateDic.ContainsKey(name))
                                {
                                    if (!dt.Columns.Contains(excelPo.IssuedateDic.Values.First()) && !col_NameDic.ContainsKey(j))
                                    {
                                        dt.Columns.Add(excelPo.IssuedateDic.Values.First());
                                        col_NameDic.Add(j, excelPo.IssuedateDic.Values.First());
                                    }
                                }
                                if (excelPo.MaturitydateDic.ContainsKey(name))
                                {
                                    if (!dt.Columns.Contains(excelPo.MaturitydateDic.Values.First()) && !col_NameDic.ContainsKey(j))
                                    {
                                        dt.Columns.Add(excelPo.MaturitydateDic.Values.First());
                                        col_NameDic.Add(j, excelPo.MaturitydateDic.Values.First());
                                    }
                                }
                                if (excelPo.QtyDic.Keys.Contains(name))
                                {
                                    if (!dt.Columns.Contains(excelPo.QtyDic.Values.First()) && !col_NameDic.ContainsKey(j))
                                    {
                                        dt.Columns.Add(excelPo.QtyDic.Values.First());
                                        col_NameDic.Add(j, excelPo.QtyDic.Values.First());
                                    }
                                }
                                if (excelPo.DraweeDic.ContainsKey(name))
                                {
                                    if (!dt.Columns.Contains(excelPo.DraweeDic.Values.First()) && !col_NameDic.ContainsKey(j))
                                    {
                                        dt.Columns.Add(excelPo.DraweeDic.Values.First());
                                        col_NameDic.Add(j, excelPo.DraweeDic.Values.First());
                                    }
                                }
                                if (excelPo.DraweeinstidDic.ContainsKey(name))
                                {
                                    if (!dt.Columns.Contains(excelPo.DraweeinstidDic.Values.First()) && !col_NameDic.ContainsKey(j))
                                    {
                                        dt.Columns.Add(excelPo.DraweeinstidDic.Values.First());
                                        col_NameDic.Add(j, excelPo.DraweeinstidDic.Values.First());
                                    }
                                }
                                if (excelPo.PayeeDic.ContainsKey(name))
                                {
                                    if (!dt.Columns.Contains(excelPo.PayeeDic.Values.First()) && !col_NameDic.ContainsKey(j))
                                    {
                                        dt.Columns.Add(excelPo.PayeeDic.Values.First());
                                        col_NameDic.Add(j, excelPo.PayeeDic.Values.First());
                                    }
                                }
                                if (excelPo.PayeeinstidDic.ContainsKey(name))
                                {
                                    if (!dt.Columns.Contains(excelPo.PayeeinstidDic.Values.First()) && !col_NameDic.ContainsKey(j))
                                    {
                                        dt.Columns.Add(excelPo.PayeeinstidDic.Values.First());
                                        col_NameDic.Add(j, excelPo.PayeeinstidDic.Values.First());
                                    }
                                }
                                if (excelPo.AcceptbankDic.ContainsKey(name))
                                {
                                    if (!dt.Columns.Contains(excelPo.AcceptbankDic.Values.First()) && !col_NameDic.ContainsKey(j))
                                    {
                                        dt.Columns.Add(excelPo.AcceptbankDic.Values.First());
                                        col_NameDic.Add(j, excelPo.AcceptbankDic.Values.First());
                                    }
                                }
                                if (excelPo.AcceptbanknumDic.ContainsKey(name))
                                {
                                    if (!dt.Columns.Contains(excelPo.AcceptbanknumDic.Values.First()) && !col_NameDic.ContainsKey(j))
                                    {
                                        dt.Columns.Add(excelPo.AcceptbanknumDic.Values.First());
                                        col_NameDic.Add(j, excelPo.AcceptbanknumDic.Values.First());
                                    }
                                }
                                if (excelPo.DirectbankDic.ContainsKey(name))
                                {
                                    if (!dt.Columns.Contains(excelPo.DirectbankDic.Values.First()) && !col_NameDic.ContainsKey(j))
                                    {
                                        dt.Columns.Add(excelPo.DirectbankDic.Values.First());
                                        col_NameDic.Add(j, excelPo.DirectbankDic.Values.First());
                                    }
                                }
                                if (excelPo.DirectbanknumDic.ContainsKey(name))
                                {
                                    if (!dt.Columns.Contains(excelPo.DirectbanknumDic.Values.First()) && !col_NameDic.ContainsKey(j))
                                    {
                                        dt.Columns.Add(excelPo.DirectbanknumDic.Values.First());
                                        col_NameDic.Add(j, excelPo.DirectbanknumDic.Values.First());
                                    }
                                }
                                if (excelPo.AdjustDic.ContainsKey(name))
                                {
                                    if (!dt.Columns.Contains(excelPo.AdjustDic.Values.First()) && !col_NameDic.ContainsKey(j))
                                    {
                                        dt.Columns.Add(excelPo.AdjustDic.Values.First());
                                        col_NameDic.Add(j, excelPo.AdjustDic.Values.First());
                                    }
                                }
                                if (name.Equals("报价ID"))
                                {
                                    if (!dt.Columns.Contains("Offerid") && !col_NameDic.ContainsKey(j))
                                    {
                                        dt.Columns.Add("Offerid");
                                        col_NameDic.Add(j, "Offerid");
                                    }
                                }
                            }
                        }
                    }
                    // Breaking before row++ leaves row on the header row itself.
                    if (col_NameDic.Count > 0)
                    {
                        break;
                    }
                    row++;
                }
            }
            return row;
        }

        /// <summary>
        /// excel转table
        /// </summary>
        /// <param name="path"></param>
        /// <param name="flag"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public DataTable ReadExcelFile(string path, out int flag, out string msg)
        {
            // EPPlus generic reader. It takes the first visible worksheet and uses row 1 as
            // headers. Every later visible row is copied as text with spaces removed, after a
            // leading Excel行号 column that holds the sheet row number. flag and msg change only
            // when no visible sheet exists.
            flag = 0; msg = string.Empty;
            DataTable dt = null;
            FileInfo file = new FileInfo(path); Dictionary<string, DataTable> dicdt = new Dictionary<string, DataTable>();
            ExcelPackage package = null;
            ExcelWorkbook workbook = null;
            try
            {
                package = new ExcelPackage(file);
                workbook = package.Workbook;
                ExcelWorksheet item = null;
                if (workbook != null && workbook.Worksheets.Count > 0)
                {
                    foreach (var sheet in workbook.Worksheets)
                    {
                        // Anything other than Visible is passed over, so very hidden sheets are
                        // skipped as well.
                        if (sheet.Hidden != eWorkSheetHidden.Visible)
                        {
                            continue;
                        }
                        item = sheet;
                        break;
                    }
                    if (item == null)
                    {
                        flag = 99;
                        msg = "未找到有效sheet";
                        return null;
                    }
                    // Dimension is null for an empty sheet, so an empty first visible sheet throws
                    // here and the catch returns null.
                    int rows = item.Dimension.End.Row;//行数
                    int cols = item.Dimension.End.Column;//列数
                    dt = new DataTable(item.Name);
                    dt.Columns.Add("Excel行号", typeof(string));
                    // Blank header cells are named by their 1-based column number, such as '4'.
                    // Duplicate cleaned names make Columns.Add throw, and the read returns null.
                    for (int j = 1; j <= cols; j++)
                    {
                        string nameRow = "";
                        if (item.Cells[1, j].Value != null)
                        {
                            nameRow = item.Cells[1, j].Value.ToString().Replace("\n", "").Replace(" ", "").Replace("\t", "").Replace("\r", "").Trim();
                        }
                        if (!string.IsNullOrWhiteSpace(nameRow))
                        {
                            dt.Columns.Add(nameRow, typeof(string));
                        }
                        else
                        {
                            dt.Columns.Add(j.ToString(), typeof(string));
                        }
                    }
                    // Data starts on sheet row 2, whatever row the real header may be on. Rows
                    // hidden in Excel are left out.
                    for (int i = 2; i <= rows; i++)
                    {
                        if (item.Row(i).Hidden)
                        {
                            continue;
                        }
                        DataRow row = dt.NewRow();
                        // i is the 1-based sheet row, so the first data row is stored as "2" in
                        // the string column.
                        row[0] = i;
                        // Column 0 holds the row number, so sheet column j lands in table column j
                        // without any shift.
                        for (int j = 1; j <= cols; j++)
                        {
                            if (item.Cells[i, j].Value != null)
                            {
                                row[j] = item.Cells[i, j].Value.ToString().Replace(" ", "");
                            }
                        }
                        // Visible rows are added even when all their cells are empty.
                        dt.Rows.Add(row);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
                return null;
            }
            finally
            {
                // Runs on every exit, so the package is released after failures as well.
                if (workbook != null)
                {
                    workbook.Dispose();
                }
                if (package != null)
                {
                    package.Dispose();
                }
            }
            // Null when the workbook has no worksheets.
            return dt;
        }

        /// <summary>
        /// 验证导入的Excel是否符合规范
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public bool CheckTitle(DataTable dt, ExcelTitleSetting excelTitle, out string msg)
        {
            // Checks eleven header groups in a fixed order: Price, DealTime, MaturityDate, Days,
            // Volume, BidBrokerNameA, OfrBrokerNameA, BidBankAgentName, OfrBankAgentName,
            // BidBankName and OfrBankName. A group passes when any name in its first entry's Value
            // is a column of dt. The first failing group sets msg and returns false, so one call
            // reports one missing group.
            msg = "";

            bool isSucess = false;
            bool exist = false;
            // Only the first entry of each group is consulted. An empty group has no Value to
            // enumerate and makes the check throw.
            foreach (string item in excelTitle.Price.FirstOrDefault().Value)
            {
                if (dt.Columns.Contains(item))
                {
                    exist = true;
                    break;
                }
            }
            if (!exist)
            {
                msg = "缺少价格列"; return isSucess;
            }
            // exist is reset before every group so that one group's match cannot carry over to the
            // next.
            exist = false;
            foreach (string item in excelTitle.DealTime.FirstOrDefault().Value)
            {
                if (dt.Columns.Contains(item))
                {
                    exist = true;
                    break;
                }
            }
            if (!exist)
            {
                msg = "缺少交易日列"; return isSucess;
            }
            exist = false;
            foreach (string item in excelTitle.MaturityDate.FirstOrDefault().Value)
            {
                if (dt.Columns.Contains(item))
                {
                    exist = true;
                    break;
                }
            }
            if (!exist)
            {
                msg = "缺少到期日列"; return isSucess;
            }
            exist = false;
            foreach (string item in excelTitle.Days.FirstOrDefault().Value)
            {
                if (dt.Columns.Contains(item))
                {
                    exist = true;
                    break;
                }
            }
            if (!exist)
            {
                msg = "缺少加权天数列"; return isSucess;
            }
            exist = false;
            foreach (string item in excelTitle.Volume.FirstOrDefault().Value)
            {
                if (dt.Columns.Contains(item))
                {
                    exist = true;
                    break;
                }
            }
            if (!exist)
            {
                msg = "缺少券面总额列"; return isSucess;
            }
            exist = false;
            foreach (string item in excelTitle.BidBrokerNameA.FirstOrDefault().Value)
            {
                if (dt.Columns.Contains(item))
                {
                    exist = true;
                    break;
                }
            }
            if (!exist)
            {
                msg = "缺少机构(B)Broker列"; return isSucess;
            }
            exist = false;
            foreach (string item in excelTitle.OfrBrokerNameA.FirstOrDefault().Value)
            {
                if (dt.Columns.Contains(item))
                {
                    exist = true;
                    break;
                }
            }
            if (!exist)
            {
                msg = "缺少校验机构(O)Broker列"; return isSucess;
            }
            exist = false;
            foreach (string item in excelTitle.BidBankAgentName.FirstOrDefault().Value)
            {
                if (dt.Columns.Contains(item))
                {
                    exist = true;
                    break;
                }
            }
            if (!exist)
            {
                msg = "缺少机构(B)交易员列"; return isSucess;
            }
            exist = false;
            foreach (string item in excelTitle.OfrBankAgentName.FirstOrDefault().Value)
            {
                if (dt.Columns.Contains(item))
                {
                    exist = true;
                    break;
                }
            }
            if (!exist)
            {
                msg = "缺少机构(O)交易员列"; return isSucess;
            }
            exist = false;
            foreach (string item in excelTitle.BidBankName.FirstOrDefault().Value)
            {
                if (dt.Columns.Contains(item))
                {
                    exist = true;
                    break;
                }
            }
            if (!exist)
            {
                msg = "缺少机构(B)列"; return isSucess;
            }
            exist = false;
            foreach (string item in excelTitle.OfrBankName.FirstOrDefault().Value)
            {
                if (dt.Columns.Contains(item))
                {
                    exist = true;
                    break;
                }
            }
            if (!exist)
            {
                msg = "缺少机构(O)列"; return isSucess;
            }
            // Reached only when all eleven groups found a matching column.
            return true;
        }
    }
}
