/*
 * Moves bill-offer tables between Excel workbooks, DataTables and a remote service. Two configured
 * readers, ReadExcelByLinqToExcel with a progress UI and ReadExcelToDataTable with an out flag,
 * import sheets that carry a recognised header row. They find that row by matching cell text
 * against the dictionaries in BillOfferHandler.Instance.excelPo, map the matched sheet columns to
 * fixed names, keep only rows with a usable Billid and Qty, and merge the accepted sheets through
 * GetAllDataTable. The plain readers take the first row as headers and copy everything. Header
 * detection writes the private unit field, which the row loop that follows reads to scale
 * quantities, so detection must run before that sheet's rows are read and the field is cleared
 * afterwards. Export writes a DataTable to one EPPlus sheet with labels from offerDetailsDic, and
 * the two download methods stream an HTTP response body into a local file.
 */
using RALMETEC.Frame.Utils;
using LinqToExcel;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using RALMETEC.Common;

using Newtonsoft.Json;

using OfficeOpenXml;
using OfficeOpenXml.Style;

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;


using RALMETEC.Bill.Plugin.Model;
using RALMETEC.Bill.Plugin.BillQuote;

namespace RALMETEC.Bill.Plugin.Utils
{
    /// <summary>
    /// Each instance holds one detail-table layout plus per-import state in unit and ui, so imports
    /// that run on the same instance share that state.
    /// </summary>
    public class ExcelHelper
    {
        /// <summary>
        /// Schema-only table built once by the constructor: fourteen string columns keyed by Id,
        /// plus optional columns chosen from ExportKeywords. Readonly fixes the reference only;
        /// columns and rows can still be changed through it.
        /// </summary>
        public readonly DataTable dtDetails = new DataTable();

        /// <summary>
        /// 导出的票据类型：为 "2" 时票仓经 ExportSingle 导出，否则直接写成 Excel 文件
        /// </summary>
        public string BillType { get; set; }

        /// <summary>
        /// Matches any single character from 一 to 龻, the CJK ideograph range. An import row whose
        /// Billid contains such a character is dropped, so text lines such as a repeated Chinese
        /// header are not taken as bills.
        /// </summary>
        private Regex regNum = new Regex("[一-龻]");

        /// <summary>
        /// Quantity unit read from the current sheet's Qty header: "万" when that header contains
        /// the character, otherwise empty. It is set by setColumnName and getColumnName and read by
        /// the row loops that follow them; a non-empty value multiplies each rounded quantity by
        /// 10000.
        /// </summary>
        private string unit = "";

        /// <summary>
        /// Progress sink for imports. It is replaced only when a caller passes a non-null UI, so an
        /// earlier one keeps receiving progress from later calls that pass null.
        /// </summary>
        private IProcessUI ui;

        public IProcessUI Ui
        {
            get { return ui; }
            set { ui = value; }
        }

        /// <summary>
        /// Shared instance created during type initialization with the default constructor. Its
        /// optional columns reflect the ExportKeywords setting at that moment and do not follow
        /// later changes to the setting.
        /// </summary>
        public static ExcelHelper Instance
        {
            get { return hepler; }
        }

        private static ExcelHelper hepler = new ExcelHelper();

        /// <summary>
        /// 初始化
        /// </summary>
        public ExcelHelper()
        {
            // Builds the full layout, including the keyword columns.
            InitOfferDetails();
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public ExcelHelper(bool isAdd)
        {
            // With false only the fourteen base columns are built; with true the keyword columns
            // are added as well.
            InitOfferDetails(isAdd);
        }

        /// <summary>
        /// 初始化报价明细表结构
        /// </summary>
        private void InitOfferDetails()
        {
            InitOfferDetails(true);
        }

        /// <summary>
        /// 初始化报价明细表结构
        /// </summary>
        /// <param name="isContian">是否追加导出关键字对应的列</param>
        private void InitOfferDetails(bool isContian)
        {
            // Any failure is logged and swallowed, for example invalid settings JSON or a keyword
            // listed twice in ExportKeywords, where the second Add of the same column name throws.
            // dtDetails then keeps the columns added so far, and the sort below is not set.
            try
            {
                string bankCodeTxt = "报价行";
                string tradersTxt = "交易员";
                string brokerTxt = "经纪人";
                string remarkTxt = "备注";
                // Starts from an empty SettingParameter, and the stored JSON replaces it only when
                // non-blank. JSON that is literally null deserializes to null, which the param !=
                // null test below covers.
                SettingParameter param = new SettingParameter();
                string paramValue = BillOfferHandler.Instance.paramVlaue;
                if (!string.IsNullOrWhiteSpace(paramValue))
                {
                    param = JsonConvert.DeserializeObject<SettingParameter>(paramValue);
                }
                dtDetails.TableName = "BillOfferDetails";
                dtDetails.Columns.Add(new DataColumn("Id", typeof(string)));
                dtDetails.Columns.Add(new DataColumn("Billid", typeof(string)));
                dtDetails.Columns.Add(new DataColumn("Qty", typeof(string)));
                dtDetails.Columns.Add(new DataColumn("Maturitydate", typeof(string)));
                dtDetails.Columns.Add(new DataColumn("Issuedate", typeof(string)));
                dtDetails.Columns.Add(new DataColumn("Acceptbank", typeof(string)));
                dtDetails.Columns.Add(new DataColumn("Acceptbanknum", typeof(string)));
                dtDetails.Columns.Add(new DataColumn("Directbank", typeof(string)));
                dtDetails.Columns.Add(new DataColumn("Directbanknum", typeof(string)));
                dtDetails.Columns.Add(new DataColumn("Drawee", typeof(string)));
                dtDetails.Columns.Add(new DataColumn("Payee", typeof(string)));
                dtDetails.Columns.Add(new DataColumn("Adjust", typeof(string)));
                dtDetails.Columns.Add(new DataColumn("Profit", typeof(string)));
                dtDetails.Columns.Add(new DataColumn("Pay", typeof(string)));
                // Id is the primary key, so adding a row whose Id is null or already present
                // throws.
                dtDetails.PrimaryKey = new DataColumn[] { dtDetails.Columns["Id"] };
                // Each keyword is compared exactly with the four Chinese labels above. Any other
                // text is ignored, and matched columns are appended in the order the keywords
                // appear.
                if (isContian && param != null && param.ExportKeywords != null && param.ExportKeywords.Count > 0)
                {
                    foreach (string keyword in param.ExportKeywords)
                    {
                        if (keyword == bankCodeTxt)
                        {
                            dtDetails.Columns.Add(new DataColumn("Bankcode", typeof(string)));
                        }
                        else if (keyword == tradersTxt)
                        {
                            dtDetails.Columns.Add(new DataColumn("Traders", typeof(string)));
                        }
                        else if (keyword == brokerTxt)
                        {
                            dtDetails.Columns.Add(new DataColumn("Brokername", typeof(string)));
                        }
                        else if (keyword == remarkTxt)
                        {
                            dtDetails.Columns.Add(new DataColumn("Remark", typeof(string)));
                        }
                    }
                }
                // The default view sorts by Id as a string, so "10" comes before "9".
                dtDetails.DefaultView.Sort = "Id ASC";
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }

        #region excel 操作相关
        /// <summary>
        /// 加载Excel并读取其数据
        /// </summary>
        /// <param name="pPath">文件路径</param>
        public Dictionary<string, DataTable> LoadExcel(string pPath)
        {
            // Reads every sheet of a workbook through OLE DB into one DataTable per sheet, keyed
            // by the cleaned sheet name.
            Dictionary<string, DataTable> dataTable = new Dictionary<string, DataTable>();
            string extension = System.IO.Path.GetExtension(pPath);
            // A path without an extension returns null rather than an empty dictionary.
            if (string.IsNullOrEmpty(extension))
            {
                return null;
            }
            string connectionString = "";
            // ".xls" goes through the Jet 4.0 provider and any other extension through ACE 12.0,
            // and the matching provider has to be installed on the machine. HDR=YES makes the
            // first sheet row the column names, and IMEX=1 asks the driver to read mixed-type
            // columns as text.
            if (extension == ".xls")
            {
                connectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data source=" + pPath + ";Extended Properties='Excel 8.0;HDR=YES;IMEX=1'";
            }
            else
            {
                connectionString = "Provider=Microsoft.Ace.OleDb.12.0;data source=" + pPath + ";Extended Properties='Excel 12.0; HDR=Yes; IMEX=1'";
            }
            // The schema table lists one TABLE_NAME row per table the provider reports. It is read
            // on a separate connection that is closed before it returns.
            DataTable dt = GetExcelFirstTableName(connectionString);
            int index = dt.Columns.IndexOf("TABLE_NAME");
            // Only the first entry is checked for an empty name. A schema with no rows makes this
            // indexer throw before the try below, so that exception reaches the caller unchanged.
            string tableName1 = dt.Rows[0][index].ToString();
            if (string.IsNullOrEmpty(tableName1))
            {
                return null;
            }
            // This connection is opened and closed around the loop, but each adapter below is
            // built from the connection string and manages its own connection.
            OleDbConnection connection = new OleDbConnection(connectionString);

            try
            {
                connection.Open();

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    DataTable dataTable2 = new DataTable();
                    string tableName = dt.Rows[i][index].ToString();
                    // Sheet names arrive in OLE DB form, such as Sheet1$, and are bracketed so
                    // they work as a table name in the query.
                    var cmd = new OleDbDataAdapter($"select * from [{tableName}]", connectionString);
                    cmd.Fill(dataTable2);

                    // The name is cleaned only after the query, because the query needs the raw
                    // provider name.
                    tableName = tableNameCheck(tableName);

                    // Two sheets whose cleaned names are equal make Add throw, and the catch turns
                    // that into the generic error.
                    dataTable.Add(tableName, dataTable2);
                    cmd.Dispose();
                }
                return dataTable;
            }
            catch (Exception)
            {
                // Any failure while reading sheets is replaced by this one message, so the caller
                // does not receive the original exception.
                throw new Exception("从Excel文件中获取数据时发生错误！");
            }
            finally
            {
                if (connection.State == ConnectionState.Open)
                {
                    connection.Close();
                }
                connection = null;
            }
        }

        private void RemoveNULLColumns(DataTable data)
        {
            try
            {
                for (int x = data.Columns.Count - 1; x >= 0; x--)
                {
                    foreach (DataRow r in data.Rows)
                    {
                        bool isNull = r.IsNull(data.Columns[x]);
                    }
                    data.Columns.RemoveAt(x);

                }
            }
            catch
            {
            }

        }

        /// <summary>
        /// 获取Excel文件的表信息
        /// </summary>
        /// <param name="connectstring">连接字符串</param>
        private DataTable GetExcelFirstTableName(string connectstring)
        {
            // Opens its own connection only to fetch the sheet schema. A null schema result
            // becomes an empty table, so the method does not return null.
            using (OleDbConnection objConn = new OleDbConnection(connectstring))
            {
                if (objConn.State == ConnectionState.Closed)
                {
                    objConn.Open();
                }
                DataTable dtSheetName = objConn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, null);
                if (dtSheetName == null)
                {
                    dtSheetName = new DataTable();
                }
                return dtSheetName;
            }
        }

        /// <summary>
        /// Turns an OLE DB sheet name into a dictionary key. For "'My Sheet$'", trimming, dropping
        /// every apostrophe and cutting one trailing $ gives "My Sheet". Null or empty input comes
        /// back unchanged.
        /// </summary>
        private string tableNameCheck(string tableName)
        {
            if (!string.IsNullOrEmpty(tableName))
            {
                tableName = tableName.Trim();
                if (tableName.Contains("'"))
                {
                    tableName = tableName.Replace("'", "");
                }
                if (tableName.EndsWith("$"))
                {
                    tableName = tableName.Substring(0, tableName.Length - 1);
                }
            }
            return tableName;
        }

        /// <summary>
        /// 表格导出到excel
        /// </summary>
        /// <param name="excelName"></param>
        /// <param name="dataTable"></param>
        public bool ExportToExcel(string excelName, DataTable dataTable, bool isShow = false)
        {
            // Builds the workbook in memory. Row 1 holds headers and data starts at row 2. All
            // cells default to size 11 宋体 and left alignment before the header cells are centred
            // and bolded.
            using (ExcelPackage package = new ExcelPackage())
            {
                var workSheet = package.Workbook.Worksheets.Add("sheet1");
                workSheet.Name = "sheet1";
                workSheet.Cells.Style.Font.Size = 11; //默认字体大小为11
                workSheet.Cells.Style.Font.Name = "宋体"; //默认字体为宋体
                workSheet.Cells.Style.HorizontalAlignment = ExcelHorizontalAlignment.Left; //设置默认内容左对齐

                // colTotal counts the table's columns, while colIndex counts only the headers
                // actually written. Header positions on the sheet therefore close up past any
                // column that gets no header.
                int colTotal = dataTable.Columns.Count;
                int rowIndex = 0;
                Dictionary<int, string> deteConfigKeyDic = new Dictionary<int, string>();
                rowIndex++;

                int colIndex = 0;
                for (int col = 0; col < colTotal; col++)
                {
                    string deteColumnValue = dataTable.Columns[col].ColumnName;


                    // A header is written only when the column name is in this list and is also a
                    // key in BillOfferHandler.Instance.offerDetailsDic; the cell shows that
                    // dictionary's value as its label. Id is not in the list, so the dtDetails key
                    // column gets no header.
                    if (deteColumnValue.Equals("Billid") ||
                            deteColumnValue.Equals("Issuedate") ||
                            deteColumnValue.Equals("Acceptbank") ||
                            deteColumnValue.Equals("Directbank") ||
                            deteColumnValue.Equals("Maturitydate") ||
                                deteColumnValue.Equals("Acceptbanknum") ||
                                deteColumnValue.Equals("Directbanknum") ||
                                deteColumnValue.Equals("Adjust") ||
                                deteColumnValue.Equals("Qty") ||
                                deteColumnValue.Equals("Drawee") ||
                                deteColumnValue.Equals("Payee") ||
                                deteColumnValue.Equals("Offerid") ||
                                deteColumnValue.Equals("Brokername") ||
                                deteColumnValue.Equals("Profit") ||
                                deteColumnValue.Equals("Pay") ||
                                deteColumnValue.Equals("Bankcode") ||
                                deteColumnValue.Equals("Traders") ||
                                deteColumnValue.Equals("Remark"))
                    {
                        foreach (KeyValuePair<string, string> keyvalue in BillOfferHandler.Instance.offerDetailsDic)
                        {
                            if (keyvalue.Key.Equals(deteColumnValue))
                            {
                                workSheet.Cells[rowIndex, colIndex + 1].Value = keyvalue.Value;
                                workSheet.Cells[rowIndex, colIndex + 1].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                                workSheet.Cells[rowIndex, colIndex + 1].Style.Font.Bold = true;
                                // Widths depend on the header's position on the sheet, not its
                                // name. With every dtDetails column labelled, Billid lands at
                                // position 0 and gets width 35, Qty at 1 gets 20, Acceptbank at 4
                                // gets 45, and Profit at 11 falls through to the default of 20.
                                if (colIndex == 5 || colIndex == 7)
                                {
                                    workSheet.Column(colIndex + 1).Width = 25;
                                }
                                else if (colIndex == 0)
                                {
                                    workSheet.Column(colIndex + 1).Width = 35;
                                }
                                else if (colIndex == 1)
                                {
                                    workSheet.Column(colIndex + 1).Width = 20;
                                }
                                else if (colIndex == 2 || colIndex == 3 || colIndex == 10 || colIndex == 12)
                                {
                                    workSheet.Column(colIndex + 1).Width = 15;
                                }
                                else if (colIndex == 4 || colIndex == 6 || colIndex == 8 || colIndex == 9)
                                {
                                    workSheet.Column(colIndex + 1).Width = 45;
                                }
                                else
                                {
                                    #region 批量询价
                                    // Positions 11 and 13 onward reach this branch. With isShow,
                                    // positions 13 and 14 get width 15 and the rest get 20;
                                    // without it, all of them get 20.
                                    if (isShow)
                                    {
                                        if (colIndex == 13 || colIndex == 14)
                                        {
                                            workSheet.Column(colIndex + 1).Width = 15;
                                        }
                                        else
                                        {
                                            workSheet.Column(colIndex + 1).Width = 20;
                                        }
                                    }
                                    #endregion
                                    else
                                    {
                                        workSheet.Column(colIndex + 1).Width = 20;
                                    }
                                }


                                // Keyword columns override the position-based width afterwards,
                                // wherever they land.
                                if (deteColumnValue.Equals("Bankcode") || deteColumnValue.Equals("Remark"))
                                {
                                    workSheet.Column(colIndex + 1).Width = 45;
                                }
                                else if (deteColumnValue.Equals("Traders") || deteColumnValue.Equals("Brokername"))
                                {
                                    workSheet.Column(colIndex + 1).Width = 20;
                                }

                                deteConfigKeyDic.Add(col, deteColumnValue);
                                colIndex++;
                            }
                        }
                    }
                }

                rowIndex++;

                // Data rows copy table columns 1 onward into sheet columns 1 onward, so table
                // column 0 is never written. Values line up under their headers when column 0 is
                // the only column without a header, as in the dtDetails layout with every other
                // name labelled. Each value is written as a string, and DBNull becomes an empty
                // string.
                for (int row = 0; row < dataTable.Rows.Count; row++)
                {
                    int colBind = 0;
                    for (int colIndex2 = 1; colIndex2 < colTotal; colIndex2++)
                    {
                        workSheet.Cells[rowIndex + row, colBind + 1].Value = dataTable.Rows[row][colIndex2].ToString();
                        colBind++;

                    }
                }

                try
                {
                    // FileMode.Create replaces any existing file. An IO failure, such as a target
                    // opened elsewhere, is logged and reported as false.
                    FileStream fs = new FileStream(excelName, FileMode.Create);
                    using (fs)
                    {
                        byte[] buffer = package.GetAsByteArray();
                        fs.Write(buffer, 0, buffer.Length);
                        // 释放内存。
                        package.Dispose();
                        workSheet.Dispose();
                        fs.Close();
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    LogHelper.Error(ex);
                    return false;
                }
            }
        }
        #endregion

        #region excel的导入解析功能
        /// <summary>
        /// Scans rows from columnRow for a header row and maps each recognised cell's 0-based
        /// position to a target column name, adding that column to dt. The cell text must be a key
        /// of one of the settings dictionaries, and the target name is that dictionary's first
        /// value; the text 报价ID maps straight to Offerid. The first row that maps at least one cell
        /// ends the scan and its index is returned. If no row maps, the result is query.Count(); a
        /// null query returns columnRow.
        /// </summary>
        private int setColumnName(RowNoHeader[] query, int columnRow, DataTable dt, Dictionary<int, string> col_NameDic)
        {
            // Settings are read once for each sheet scanned.
            ExcelImportSettingPo po = BillOfferHandler.Instance.excelPo;
            int columnfirstrow = columnRow;
            if (query != null)
            {
                for (columnfirstrow = columnRow; columnfirstrow < query.Count(); columnfirstrow++)
                {
                    var row = query[columnfirstrow];
                    for (int colClName = 0; colClName < row.Count; colClName++)
                    {
                        // Only Trim is applied here, whereas getColumnName also strips inner
                        // spaces, tabs and line breaks. A header with an inner space therefore
                        // matches only if that exact text is a key.
                        string cellValue = row[colClName].ToString().Trim();
                        if (!string.IsNullOrEmpty(cellValue))
                        {
                            // Each target column is added at most once. A second matching cell is
                            // ignored because dt already holds the name, and a cell that is
                            // already mapped keeps its first target.
                            if (po.BillidDic.ContainsKey(cellValue))
                            {
                                //判断当前的列名称是否已经包含了Billid列，如果已经包含了，则不再拼接，之前拼接的还是能完全满足数据需求；否则，必须再加1列
                                if (!dt.Columns.Contains(po.BillidDic.Values.First()))
                                {
                                    if (!col_NameDic.ContainsKey(colClName))
                                    {
                                        dt.Columns.Add(po.BillidDic.Values.First());
                                        col_NameDic.Add(colClName, po.BillidDic.Values.First());
                                    }
                                }
                            }
                            if (po.IssuedateDic.ContainsKey(cellValue))
                            {
                                if (!dt.Columns.Contains(po.IssuedateDic.Values.First()))
                                {
                                    if (!col_NameDic.ContainsKey(colClName))
                                    {
                                        dt.Columns.Add(po.IssuedateDic.Values.First());
                                        col_NameDic.Add(colClName, po.IssuedateDic.Values.First());

                                    }
                                }
                            }
                            if (po.MaturitydateDic.ContainsKey(cellValue))
                            {
                                if (!dt.Columns.Contains(po.MaturitydateDic.Values.First()))
                                {
                                    if (!col_NameDic.ContainsKey(colClName))
                                    {
                                        dt.Columns.Add(po.MaturitydateDic.Values.First());
                                        col_NameDic.Add(colClName, po.MaturitydateDic.Values.First());
                                    }
                                }
                            }

                            // The Qty header also sets the unit. A matched header containing 万
                            // sets unit so the row loop scales quantities by 10000; any other
                            // matched Qty header clears it.
                            if (po.QtyDic.Keys.Contains(cellValue))
                            {
                                if (!dt.Columns.Contains(po.QtyDic.Values.First()))
                                {
                                    if (!col_NameDic.ContainsKey(colClName))
                                    {
                                        if (cellValue.Contains("万"))
                                        {
                                            unit = "万";
                                        }
                                        else
                                        {
                                            unit = "";
                                        }
                                        dt.Columns.Add(po.QtyDic.Values.First());
                                        col_NameDic.Add(colClName, po.QtyDic.Values.First());
                                    }
                                }
                            }
                            if (po.DraweeDic.ContainsKey(cellValue))
                            {
                                if (!dt.Columns.Contains(po.DraweeDic.Values.First()))
                                {
                                    if (!col_NameDic.ContainsKey(colClName))
                                    {
                                        dt.Columns.Add(po.DraweeDic.Values.First());
                                        col_NameDic.Add(colClName, po.DraweeDic.Values.First());
                                    }
                                }
                            }

                            if (po.DraweeinstidDic.ContainsKey(cellValue))
                            {
                                if (!dt.Columns.Contains(po.DraweeinstidDic.Values.First()))
                                {
                                    if (!col_NameDic.ContainsKey(colClName))
                                    {
                                        dt.Columns.Add(po.DraweeinstidDic.Values.First());
                                        col_NameDic.Add(colClName, po.DraweeinstidDic.Values.First());
                                    }
                                }
                            }
                            if (po.PayeeDic.ContainsKey(cellValue))
                            {
                                if (!dt.Columns.Contains(po.PayeeDic.Values.First()))
                                {
                                    if (!col_NameDic.ContainsKey(colClName))
                                    {
                                        dt.Columns.Add(po.PayeeDic.Values.First());
                                        col_NameDic.Add(colClName, po.PayeeDic.Values.First());
                                    }
                                }
                            }

                            if (po.PayeeinstidDic.ContainsKey(cellValue))
                            {
                                if (!dt.Columns.Contains(po.PayeeinstidDic.Values.First()))
                                {
                                    if (!col_NameDic.ContainsKey(colClName))
                                    {
                                        dt.Columns.Add(po.PayeeinstidDic.Values.First());
                                        col_NameDic.Add(colClName, po.PayeeinstidDic.Values.First());
                                    }
                                }
                            }
                            if (po.AcceptbankDic.ContainsKey(cellValue))
                            {
                                if (!dt.Columns.Contains(po.AcceptbankDic.Values.First()))
                                {
                                    if (!col_NameDic.ContainsKey(colClName))
                                    {
                                        dt.Columns.Add(po.AcceptbankDic.Values.First());
                                        col_NameDic.Add(colClName, po.AcceptbankDic.Values.First());
                                    }
                                }
                            }

                            if (po.AcceptbanknumDic.ContainsKey(cellValue))
                            {
                                if (!dt.Columns.Contains(po.AcceptbanknumDic.Values.First()))
                                {
                                    if (!col_NameDic.ContainsKey(colClName))
                                    {
                                        dt.Columns.Add(po.AcceptbanknumDic.Values.First());
                                        col_NameDic.Add(colClName, po.AcceptbanknumDic.Values.First());
                                    }
                                }
                            }

                            if (po.DirectbankDic.ContainsKey(cellValue))
                            {
                                if (!dt.Columns.Contains(po.DirectbankDic.Values.First()))
                                {
                                    if (!col_NameDic.ContainsKey(colClName))
                                    {
                                        dt.Columns.Add(po.DirectbankDic.Values.First());
                                        col_NameDic.Add(colClName, po.DirectbankDic.Values.First());
                                    }
                                }
                            }

                            if (po.DirectbanknumDic.ContainsKey(cellValue))
                            {
                                if (!dt.Columns.Contains(po.DirectbanknumDic.Values.First()))
                                {
                                    if (!col_NameDic.ContainsKey(colClName))
                                    {
                                        dt.Columns.Add(po.DirectbanknumDic.Values.First());
                                        col_NameDic.Add(colClName, po.DirectbanknumDic.Values.First());
                                    }
                                }
                            }

                            if (po.AdjustDic.ContainsKey(cellValue))
                            {
                                if (!dt.Columns.Contains(po.AdjustDic.Values.First()))
                                {
                                    if (!col_NameDic.ContainsKey(colClName))
                                    {
                                        dt.Columns.Add(po.AdjustDic.Values.First());
                                        col_NameDic.Add(colClName, po.AdjustDic.Values.First());
                                    }
                                }
                            }

                            // Offerid is matched by this literal header text, not by a settings
                            // dictionary.
                            if (cellValue.Equals("报价ID"))
                            {
                                if (!dt.Columns.Contains("Offerid"))
                                {
                                    if (!col_NameDic.ContainsKey(colClName))
                                    {
                                        dt.Columns.Add("Offerid");
                                        col_NameDic.Add(colClName, "Offerid");
                                    }
                                }
                            }
                        }

                    }

                    // The check runs after the whole row, so every recognised header on that row
                    // is mapped, but rows after the first matching one are never scanned.
                    if (col_NameDic.Count > 0)
                    {
                        return columnfirstrow;
                    }
                }
            }
            return columnfirstrow;
        }
        /// <summary>
        /// Configured LinqToExcel import. Each sheet is read without a header row, mapped with
        /// setColumnName and filtered row by row; sheets lacking the Billid or Qty mapping are
        /// skipped, and the rest are merged by GetAllDataTable. Any exception, including a Qty that
        /// decimal.Parse rejects, is logged and returns null.
        /// </summary>
        public DataTable ReadExcelByLinqToExcel(string path, IProcessUI inputui)
        {
            Dictionary<string, DataTable> dataTable = new Dictionary<string, DataTable>();
            try
            {
                if (inputui != null)
                {
                    ui = inputui;
                }
                var linq = new ExcelQueryFactory(path);
                var sheetnames = linq.GetWorksheetNames();
                foreach (var sheetname in sheetnames)
                {
                    DataTable dt = new DataTable();
                    // WorksheetNoHeader yields every row as positional cells, so the indexes here
                    // are 0-based and the header row is found by its content.
                    var excelColumns = linq.WorksheetNoHeader(sheetname);
                    Dictionary<int, string> col_NameDic = new Dictionary<int, string>();

                    var vrows = from bill in excelColumns select bill;
                    int columnfirstrow = 0;
                    // The rows are materialised once so they can be indexed and counted
                    // repeatedly.
                    var rows = vrows.ToArray();

                    columnfirstrow = setColumnName(rows, columnfirstrow, dt, col_NameDic);

                    // Acceptance checks the literal names Billid and Qty, and the row filter below
                    // reads the same names. The first values of BillidDic and QtyDic must be
                    // exactly these for any sheet to be imported.
                    bool flag = col_NameDic.Values.Contains("Billid");
                    bool flag2 = col_NameDic.Values.Contains("Qty");
                    if (flag && flag2)
                    {
                        // Data rows are the ones after the header. With 10 rows and the header at
                        // index 2 there are 7 data rows, indexes 3 to 9, and SetProcess receives
                        // those absolute indexes.
                        int allrow = rows.Count() - (columnfirstrow + 1);
                        if (ui != null)
                        {
                            ui.SetMaxProcess(allrow);
                        }

                        for (int processRow = columnfirstrow + 1; processRow < rows.Count(); processRow++)
                        {
                            var row = rows[processRow];
                            var newRow = dt.NewRow();
                            for (int col = 0; col < row.Count(); col++)
                            {
                                try
                                {
                                    if (col_NameDic.ContainsKey(col))
                                    {
                                        string type = "";
                                        if (col_NameDic.TryGetValue(col, out type))
                                        {
                                            if (row[col].Value != null)
                                            {
                                                // Every space is removed from each value, inner ones
                                                // included. Cells at positions without a mapping are
                                                // ignored.
                                                newRow[type] = row[col].Value.ToString().Replace(" ", "");
                                            }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    LogHelper.Error(ex);
                                }
                            }

                            // A row is kept only when its Billid is non-empty and contains no CJK
                            // ideograph, and its Qty is non-empty.
                            if ((!string.IsNullOrEmpty(newRow["Billid"].ToString()) && !regNum.IsMatch(newRow["Billid"].ToString())) && !string.IsNullOrEmpty(newRow["Qty"].ToString()))
                            {
                                // The "0" format rounds Qty to a whole number. For example 12.6
                                // becomes 13, and with unit 万 it becomes 130000.
                                string decmoalQty = string.Format("{0:0}", decimal.Parse(newRow["Qty"].ToString()));
                                newRow["Qty"] = decmoalQty;
                                if (!string.IsNullOrEmpty(unit))
                                {
                                    newRow["Qty"] = (decimal.Parse(decmoalQty) * 10000).ToString();
                                }
                                dt.Rows.Add(newRow);
                            }
                            if (ui != null)
                            {
                                ui.SetProcess(processRow);
                            }
                        }
                        dataTable.Add(sheetname, dt);

                        // unit is cleared so the next sheet's header decides its own unit.
                        unit = "";

                    }

                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
                return null;
            }
            // All accepted sheets are merged into one table; with none accepted there is no data.
            return dataTable.Count > 0 ? GetAllDataTable(dataTable.Values.ToList()) : null;
        }

        /// <summary>
        /// excel转换成table
        /// </summary>
        /// <param name="path">文件路径</param>
        public DataTable ReadExcelToDataTable(string path, IProcessUI inputui, out int flag)
        {
            // flag stays 0 unless it is set to 99, which means two consecutive sheets produced
            // tables with different column counts. A null result with flag 0 means a read error or
            // a workbook with nothing to merge.
            flag = 0;
            if (inputui != null)
            {
                ui = inputui;
            }

            FileInfo fi = new FileInfo(path);
            Dictionary<string, DataTable> dataTable = new Dictionary<string, DataTable>();
            ExcelPackage excelPackage = null;

            ExcelWorkbook excelWorkbook = null;

            try
            {
                excelPackage = new ExcelPackage(fi);
                excelWorkbook = excelPackage.Workbook;

                if (excelWorkbook != null && excelWorkbook.Worksheets.Count > 0)
                {
                    DataTable fristDataTable = null;
                    foreach (ExcelWorksheet wk in excelWorkbook.Worksheets)
                    {
                        DataTable dataTable2 = null;
                        // Worksheets with no used range yield null and are left out of the merge
                        // and of the column-count comparison.
                        dataTable2 = WorksheetToTable(wk);

                        if (dataTable2 != null)
                        {
                            // Each table is compared with the one kept just before it, because
                            // fristDataTable is replaced after every kept sheet. A sheet missing
                            // Billid or Qty still yields a table holding whichever columns were
                            // mapped, and that table takes part in the comparison.
                            if (fristDataTable != null)
                            {
                                if (fristDataTable.Columns.Count != dataTable2.Columns.Count)
                                {
                                    flag = 99; //多个sheet对应的表头列数不相同导致导入失败处理的业务逻辑
                                    return null;
                                }

                            }
                            dataTable.Add(wk.Name, dataTable2);
                            fristDataTable = dataTable2.Clone();
                        }
                        wk.Dispose();
                    }
                    // When no sheet was kept the list is empty, GetAllDataTable's ds[0] throws,
                    // and the catch returns null.
                    return GetAllDataTable(dataTable.Values.ToList());
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
                return null;
            }
            finally
            {
                if (excelWorkbook != null)
                    excelWorkbook.Dispose();

                if (excelPackage != null)
                    excelPackage.Dispose();
            }
            return null;
        }

        /// <summary>
        /// Merges tables by position. The result takes the first table's schema, and each source
        /// row's values are copied into one shared buffer in column order and added as a new row.
        /// Every table must therefore keep the first table's column order and have no more columns
        /// than it; an empty list throws on ds[0].
        /// </summary>
        public DataTable GetAllDataTable(List<DataTable> ds)
        {
            DataTable dt = ds[0].Clone();
            object[] obj = new object[dt.Columns.Count];

            for (int i = 0; i < ds.Count; i++)
            {
                for (int j = 0; j < ds[i].Rows.Count; j++)
                {
                    ds[i].Rows[j].ItemArray.CopyTo(obj, 0);
                    dt.Rows.Add(obj);
                }
            }
            return dt;
        }

        /// <summary>
        /// Worksheet cells are 1-based. Rows are scanned from the given row until some cell matches
        /// a configured header, or up to the sheet's last row. The return value is the row after
        /// the header row, where data starts.
        /// </summary>
        private int getColumnName(ExcelWorksheet worksheet, DataTable dt, int cols, Dictionary<int, string> col_NameDic, int row)
        {
            // When no row matches, the loop runs past the last row and returns End.Row + 1, so the
            // caller's data loop runs zero times. The caller must ensure Dimension is not null.
            int columnfirstrow = row;
            while (col_NameDic.Count == 0 && columnfirstrow <= worksheet.Dimension.End.Row)
            {
                // Settings are read again for every row scanned.
                ExcelImportSettingPo po = BillOfferHandler.Instance.excelPo;
                for (int j = 1; j < cols + 1; j++)
                {
                    string title = "";
                    if (worksheet.Cells[columnfirstrow, j].Value != null)
                    {
                        // Line breaks, tabs and every space are stripped before matching, so a
                        // wrapped header "票据\n号码" is compared as "票据号码".
                        title = worksheet.Cells[columnfirstrow, j].Value.ToString()
                                    .Replace("\n", "").Replace(" ", "").Replace("\t", "").Replace("\r", "").Trim();
                    }
                    if (string.IsNullOrEmpty(title))
                    {
                        continue;
                    }

                    // Same mapping rules as setColumnName, except that keys are 1-based sheet
                    // column numbers.
                    if (po.BillidDic.ContainsKey(title))
                    {
                        //判断当前的列名称是否已经包含了Billid列，如果已经包含了，则不再拼接，之前拼接的还是能完全满足数据需求；否则，必须再加1列
                        if (!dt.Columns.Contains(po.BillidDic.Values.First()))
                        {
                            if (!col_NameDic.ContainsKey(j))
                            {
                                dt.Columns.Add(po.BillidDic.Values.First());
                                col_NameDic.Add(j, po.BillidDic.Values.First());
                            }
                        }
                    }
                    if (po.IssuedateDic.ContainsKey(title))
                    {
                        if (!dt.Columns.Contains(po.IssuedateDic.Values.First()))
                        {
                            if (!col_NameDic.ContainsKey(j))
                            {
                                dt.Columns.Add(po.IssuedateDic.Values.First());
                                col_NameDic.Add(j, po.IssuedateDic.Values.First());

                            }
                        }
                    }
                    if (po.MaturitydateDic.ContainsKey(title))
                    {
                        if (!dt.Columns.Contains(po.MaturitydateDic.Values.First()))
                        {
                            if (!col_NameDic.ContainsKey(j))
                            {
                                dt.Columns.Add(po.MaturitydateDic.Values.First());
                                col_NameDic.Add(j, po.MaturitydateDic.Values.First());
                            }
                        }
                    }

                    // As in setColumnName, a matched Qty header containing 万 sets unit and any
                    // other matched Qty header clears it.
                    if (po.QtyDic.Keys.Contains(title))
                    {
                        if (!dt.Columns.Contains(po.QtyDic.Values.First()))
                        {
                            if (!col_NameDic.ContainsKey(j))
                            {
                                if (title.Contains("万"))
                                {
                                    unit = "万";
                                }
                                else
                                {
                                    unit = "";
                                }
                                dt.Columns.Add(po.QtyDic.Values.First());
                                col_NameDic.Add(j, po.QtyDic.Values.First());
                            }
                        }
                    }
                    if (po.DraweeDic.ContainsKey(title))
                    {
                        if (!dt.Columns.Contains(po.DraweeDic.Values.First()))
                        {
                            if (!col_NameDic.ContainsKey(j))
                            {
                                dt.Columns.Add(po.DraweeDic.Values.First());
                                col_NameDic.Add(j, po.DraweeDic.Values.First());
                            }
                        }
                    }

                    if (po.DraweeinstidDic.ContainsKey(title))
                    {
                        if (!dt.Columns.Contains(po.DraweeinstidDic.Values.First()))
                        {
                            if (!col_NameDic.ContainsKey(j))
                            {
                                dt.Columns.Add(po.DraweeinstidDic.Values.First());
                                col_NameDic.Add(j, po.DraweeinstidDic.Values.First());
                            }
                        }
                    }
                    if (po.PayeeDic.ContainsKey(title))
                    {
                        if (!dt.Columns.Contains(po.PayeeDic.Values.First()))
                        {
                            if (!col_NameDic.ContainsKey(j))
                            {
                                dt.Columns.Add(po.PayeeDic.Values.First());
                                col_NameDic.Add(j, po.PayeeDic.Values.First());
                            }
                        }
                    }

                    if (po.PayeeinstidDic.ContainsKey(title))
                    {
                        if (!dt.Columns.Contains(po.PayeeinstidDic.Values.First()))
                        {
                            if (!col_NameDic.ContainsKey(j))
                            {
                                dt.Columns.Add(po.PayeeinstidDic.Values.First());
                                col_NameDic.Add(j, po.PayeeinstidDic.Values.First());
                            }
                        }
                    }
                    if (po.AcceptbankDic.ContainsKey(title))
                    {
                        if (!dt.Columns.Contains(po.AcceptbankDic.Values.First()))
                        {
                            if (!col_NameDic.ContainsKey(j))
                            {
                                dt.Columns.Add(po.AcceptbankDic.Values.First());
                                col_NameDic.Add(j, po.AcceptbankDic.Values.First());
                            }
                        }
                    }

                    if (po.AcceptbanknumDic.ContainsKey(title))
                    {
                        if (!dt.Columns.Contains(po.AcceptbanknumDic.Values.First()))
                        {
                            if (!col_NameDic.ContainsKey(j))
                            {
                                dt.Columns.Add(po.AcceptbanknumDic.Values.First());
                                col_NameDic.Add(j, po.AcceptbanknumDic.Values.First());
                            }
                        }
                    }

                    if (po.DirectbankDic.ContainsKey(title))
                    {
                        if (!dt.Columns.Contains(po.DirectbankDic.Values.First()))
                        {
                            if (!col_NameDic.ContainsKey(j))
                            {
                                dt.Columns.Add(po.DirectbankDic.Values.First());
                                col_NameDic.Add(j, po.DirectbankDic.Values.First());
                            }
                        }
                    }

                    if (po.DirectbanknumDic.ContainsKey(title))
                    {
                        if (!dt.Columns.Contains(po.DirectbanknumDic.Values.First()))
                        {
                            if (!col_NameDic.ContainsKey(j))
                            {
                                dt.Columns.Add(po.DirectbanknumDic.Values.First());
                                col_NameDic.Add(j, po.DirectbanknumDic.Values.First());
                            }
                        }
                    }

                    if (po.AdjustDic.ContainsKey(title))
                    {
                        if (!dt.Columns.Contains(po.AdjustDic.Values.First()))
                        {
                            if (!col_NameDic.ContainsKey(j))
                            {
                                dt.Columns.Add(po.AdjustDic.Values.First());
                                col_NameDic.Add(j, po.AdjustDic.Values.First());
                            }
                        }
                    }

                    if (title.Equals("报价ID"))
                    {
                        if (!dt.Columns.Contains("Offerid"))
                        {
                            if (!col_NameDic.ContainsKey(j))
                            {
                                dt.Columns.Add("Offerid");
                                col_NameDic.Add(j, "Offerid");
                            }
                        }
                    }
                }
                columnfirstrow++;
            }
            return columnfirstrow;
        }

        /// <summary>
        /// Converts one sheet using the configured header mapping and returns null only when the
        /// sheet has no used range. When Billid or Qty is unmapped, it returns a table with the
        /// mapped columns and no rows.
        /// </summary>
        private DataTable WorksheetToTable(ExcelWorksheet worksheet)
        {
            DataTable dt = null;
            //dimension为data range，当表格为空时dimension为null
            if (worksheet.Dimension == null) return null;
            int rows = worksheet.Dimension.End.Row;
            int cols = worksheet.Dimension.End.Column;

            dt = new DataTable(worksheet.Name);
            int columffirstrow = 1;


            int colIndex = 1;

            Dictionary<int, string> col_NameDic = new Dictionary<int, string>();
            if (col_NameDic.Count == 0)
            {
                // colIndex receives the first data row number, not a column.
                colIndex = getColumnName(worksheet, dt, cols, col_NameDic, columffirstrow);
            }
            bool flag = col_NameDic.Values.Contains("Billid");
            bool flag2 = col_NameDic.Values.Contains("Qty");
            if (flag && flag2)
            {
                if (ui != null)
                {
                    // The maximum is the sheet's last row number, and SetProcess below reports
                    // absolute row numbers starting at the first data row.
                    ui.SetMaxProcess(rows);
                }

                // r counts data rows whose Billid cell is empty across the whole sheet, not only
                // consecutive ones.
                int r = 0;
                for (int i = colIndex; i <= rows; i++)
                {
                    ///row 的数据存储
                    var newRow = dt.NewRow();
                    for (int j = 1; j <= cols; j++)
                    {
                        try
                        {
                            if (col_NameDic.ContainsKey(j))
                            {
                                string type = "";
                                if (col_NameDic.TryGetValue(j, out type))
                                {

                                    if (worksheet.Cells[i, j].Value != null)
                                    {
                                        // Every space is removed from the value, inner ones
                                        // included.
                                        newRow[type] = worksheet.Cells[i, j].Value.ToString().Replace(" ", "");
                                    }
                                    else
                                    {
                                        if (type.Equals("Billid"))
                                        {
                                            r = r + 1;
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Error(ex);
                        }
                    }

                    // Same filter and rounding as the LinqToExcel reader. A Qty that decimal.Parse
                    // rejects is not caught here; it ends the whole import in
                    // ReadExcelToDataTable's catch, which returns null.
                    if ((!string.IsNullOrEmpty(newRow["Billid"].ToString()) && !regNum.IsMatch(newRow["Billid"].ToString())) && !string.IsNullOrEmpty(newRow["Qty"].ToString()))
                    {
                        string decmoalQty = string.Format("{0:0}", decimal.Parse(newRow["Qty"].ToString()));
                        newRow["Qty"] = decmoalQty;
                        if (!string.IsNullOrEmpty(unit))
                        {
                            newRow["Qty"] = (decimal.Parse(decmoalQty) * 10000).ToString();
                        }
                        dt.Rows.Add(newRow);
                    }

                    if (ui != null)
                    {
                        // From the fourth empty Billid, progress jumps to its maximum and reading
                        // stops; for example, blanks at rows 10, 15, 20 and 25 end the sheet after
                        // row 25. The stop is inside the UI check, so with no UI every row up to
                        // the last is read.
                        if (r > 3)
                        {
                            ui.SetProcess(rows);
                            break;
                        }
                        else
                        {
                            ui.SetProcess(i);
                        }
                    }
                }
            }
            // unit is cleared on every path that returns a table, so the next sheet starts without
            // a unit.
            unit = "";
            return dt;
        }


        /// <summary>
        /// excel转换成table
        /// </summary>
        /// <param name="path">文件路径</param>
        public DataTable ReadExcelToDataTable(string path)
        {
            // Plain import: every worksheet goes through WorksheetConvertToTable with no header
            // matching, filtering or progress, and the results are merged by position. It returns
            // null on any exception, including a first row with an empty or repeated header, and
            // also when the workbook has no worksheets.
            DataTable dataTable = null;
            FileInfo fi = new FileInfo(path);
            Dictionary<string, DataTable> dataTable2 = new Dictionary<string, DataTable>();
            ExcelPackage excelPackage = null;
            ExcelWorkbook excelWorkbook = null;
            try
            {
                excelPackage = new ExcelPackage(fi);
                excelWorkbook = excelPackage.Workbook;

                if (excelWorkbook != null && excelWorkbook.Worksheets.Count > 0)
                {
                    foreach (ExcelWorksheet wk in excelWorkbook.Worksheets)
                    {
                        DataTable dataTable3 = null;
                        dataTable3 = WorksheetConvertToTable(wk);
                        if (dataTable3 != null)
                        {
                            dataTable2.Add(wk.Name, dataTable3);
                        }
                        wk.Dispose();
                    }
                    // Sheets are merged by position, so they need the first sheet's header layout.
                    // A workbook whose sheets are all empty throws on ds[0], and the catch returns
                    // null.
                    return GetAllDataTable(dataTable2.Values.ToList());
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
                return null;
            }
            finally
            {
                if (excelWorkbook != null)
                    excelWorkbook.Dispose();

                if (excelPackage != null)
                    excelPackage.Dispose();
            }
            return dataTable;
        }

        /// <summary>
        /// Treats row 1 as the header for every column up to the used range's last column, with
        /// spaces removed from the names, and copies each later row as strings. A blank header cell
        /// makes Value.ToString() throw and a repeated name makes Columns.Add throw; both reach the
        /// caller's catch. Every row in the range is added, fully blank ones included.
        /// </summary>
        private DataTable WorksheetConvertToTable(ExcelWorksheet worksheet)
        {
            DataTable dt = null;
            //dimension为data range，当表格为空时dimension为null
            if (worksheet.Dimension == null) return null;
            int rows = worksheet.Dimension.End.Row;
            int cols = worksheet.Dimension.End.Column;

            dt = new DataTable(worksheet.Name);
            int columnfirstrow = 1;
            // Data starts at row 2, directly below the header row.
            int rowCount = 2;

            Dictionary<int, string> col_NameDic = new Dictionary<int, string>();
            if (col_NameDic.Count == 0)
            {
                for (int colIndex = 1; colIndex <= cols; colIndex++)
                {
                    string column_Name = worksheet.Cells[columnfirstrow, colIndex].Value.ToString().Replace(" ", "");
                    dt.Columns.Add(column_Name);
                    col_NameDic.Add(colIndex, column_Name);
                }
            }

            if (col_NameDic.Count > 0)
            {
                for (int rowIndex = rowCount; rowIndex <= rows; rowIndex++)
                {
                    ///row 的数据存储
                    var newRow = dt.NewRow();
                    for (int j = 1; j <= cols; j++)
                    {
                        try
                        {
                            if (col_NameDic.ContainsKey(j))
                            {
                                string type = "";
                                if (col_NameDic.TryGetValue(j, out type))
                                {

                                    if (worksheet.Cells[rowIndex, j].Value != null)
                                    {
                                        newRow[type] = worksheet.Cells[rowIndex, j].Value.ToString().Replace(" ", "");
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Error(ex);
                        }
                    }
                    dt.Rows.Add(newRow);
                }
            }
            return dt;
        }


        //引用linqtoexcel
        /// <summary>
        /// excel转换成table
        /// </summary>
        /// <param name="path">文件路径</param>
        public DataTable ReadExcelByLinqToExcel(string path)
        {
            // Plain LinqToExcel import: row 0 supplies the column names and every later row is
            // copied, with no filtering, unit scaling or progress. Sheets with no rows are skipped
            // and the rest are merged by position.
            Dictionary<string, DataTable> dataTable = new Dictionary<string, DataTable>();
            try
            {
                var linq = new ExcelQueryFactory(path);
                var sheetnames = linq.GetWorksheetNames();
                foreach (var sheetname in sheetnames)
                {
                    DataTable dt = new DataTable();
                    var excelColumns = linq.WorksheetNoHeader(sheetname);
                    Dictionary<int, string> col_NameDic = new Dictionary<int, string>();
                    var vrows = from bill in excelColumns select bill;
                    int columnfirstrow = 0;
                    var rows = vrows.ToArray();
                    int rowCount = 1;
                    if (vrows.Count() > 0)
                    {
                        var row = rows[columnfirstrow];
                        for (int colClName = 0; colClName < row.Count; colClName++)
                        {
                            string cellValue = row[colClName].ToString().Trim();
                            // A repeated header text maps two positions to one column, so in each
                            // row the later cell's value overwrites the earlier one.
                            col_NameDic.Add(colClName, cellValue);
                            if (!dt.Columns.Contains(cellValue))
                            {
                                dt.Columns.Add(cellValue);
                            }
                        }
                    }

                    if (col_NameDic.Count > 0)
                    {
                        // rowCount of 1 starts the copy at the row right after the header row.
                        for (int processRow = columnfirstrow + rowCount; processRow < rows.Count(); processRow++)
                        {
                            var row = rows[processRow];
                            var newRow = dt.NewRow();
                            for (int col = 0; col < row.Count(); col++)
                            {
                                try
                                {
                                    if (col_NameDic.ContainsKey(col))
                                    {
                                        string type = "";
                                        if (col_NameDic.TryGetValue(col, out type))
                                        {
                                            if (row[col].Value != null)
                                            {
                                                newRow[type] = row[col].Value.ToString().Replace(" ", "");
                                            }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    LogHelper.Error(ex);
                                }
                            }
                            dt.Rows.Add(newRow);
                        }
                        dataTable.Add(sheetname, dt);
                    }

                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
                return null;
            }
            return dataTable.Count > 0 ? GetAllDataTable(dataTable.Values.ToList()) : null;
        }

        /// <summary>
        /// 导出报价结果
        /// </summary>
        /// <param name="url"></param>
        /// <param name="fileName"></param>
        /// <param name="offers"></param>
        /// <returns></returns>
        public bool ExportExcel(string url, string fileName, List<string> offers)
        {
            // Downloads the url with a GET and copies the response body into fileName 1 KB at a
            // time until Read returns 0. Any exception, including the WebException that an HTTP
            // error status raises, yields false.
            try
            {
                // FileMode.Create replaces any existing file with the downloaded bytes.
                FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
                Stream ms = ((HttpWebResponse)((HttpWebRequest)WebRequest.Create(url)).GetResponse()).GetResponseStream();
                //1k的缓冲
                byte[] buffer = new byte[1024];

                int read = ms.Read(buffer, 0, buffer.Length);
                while (read > 0)
                {
                    //写文件
                    fs.Write(buffer, 0, read);
                    read = ms.Read(buffer, 0, buffer.Length);
                }
                fs.Close();
                ms.Close();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 下载报价结果文件
        /// </summary>
        /// <returns></returns>
        public bool DownLoadFile(string url, string fileName, string offerId, string sid, List<string> offers)
        {
            // Posts offerId, sid and the bill ids as a form body and saves the response to
            // fileName. It returns true only when at least one byte was written.
            bool download = false;
            try
            {
                Dictionary<string, string> paramDic = new Dictionary<string, string>();
                paramDic.Add("offerId", offerId);
                paramDic.Add("sid", sid);
                string billids = string.Empty;
                // offers ["A1", "B2"] become "A1,B2", and an empty list gives an empty billIds
                // value.
                foreach (string item in offers)
                {
                    billids += item + ",";
                }
                billids = billids.TrimEnd(',');
                paramDic.Add("billIds", billids);
                HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(url);
                webRequest.Method = "POST";
                webRequest.ContentType = "application/x-www-form-urlencoded";

                var strBuilder = new StringBuilder();
                // tag places & only between pairs and never before the first one.
                int tag = 0;
                foreach (var item in paramDic)
                {
                    if (tag > 0)
                    {
                        strBuilder.Append("&");
                    }
                    strBuilder.AppendFormat("{0}={1}", item.Key, item.Value);
                    tag++;
                }
                // ContentLength is the UTF-8 byte count, which is larger than the character count
                // when a value holds non-ASCII text.
                var data = Encoding.UTF8.GetBytes(strBuilder.ToString());
                webRequest.ContentLength = data.Length;
                using (var stream = webRequest.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                    stream.Close();
                }


                var webResponse = (HttpWebResponse)webRequest.GetResponse();
                // Only 200 and 206 are read; any other success code returns false without creating
                // a file. Error statuses make GetResponse throw, and the catch logs that and
                // returns false.
                if (webResponse.StatusCode == HttpStatusCode.OK || webResponse.StatusCode == HttpStatusCode.PartialContent)
                {
                    Stream respStream = webResponse.GetResponseStream();
                    byte[] buffer = new byte[1024];
                    int read = respStream.Read(buffer, 0, buffer.Length);
                    // The first chunk is read before any file is created, so an empty body leaves
                    // no file behind.
                    if (read <= 0)
                    {
                        download = false;
                    }
                    else
                    {
                        // When fileName does not end in .xls or .xlsx, the extension comes from
                        // Content-Disposition. "attachment; filename=result.xlsx" splits into two
                        // parts, and the text from the last dot, ".xlsx", is appended. If the
                        // header has no filename= part, splits into another number of parts, or
                        // names a file without a dot, fileName is left as given and the ".xlsx"
                        // default is not applied.
                        if (!(fileName.ToLower().EndsWith(".xlsx") || fileName.ToLower().EndsWith(".xls")))
                        {
                            string extn = ".xlsx";
                            //获取或设置从服务器返回的 Content-Disposition 报头的内容。 
                            string fileNameSuffix = webResponse.GetResponseHeader("Content-Disposition");

                            if (fileNameSuffix.IndexOf("filename=") != -1)
                            {
                                string[] temp = fileNameSuffix.Split(new string[] { "filename=" }, StringSplitOptions.RemoveEmptyEntries);
                                if (temp.Length == 2)
                                {
                                    int index = temp[1].LastIndexOf('.');
                                    if (index != -1)
                                    {
                                        extn = temp[1].Substring(index);
                                        fileName = fileName + extn;
                                    }
                                }
                            }
                        }

                        // FileMode.Create overwrites an existing file, and the chunk already in
                        // the buffer is written first.
                        using (Stream writeStream = new FileStream(fileName, FileMode.Create))
                        {
                            while (read > 0)
                            {
                                writeStream.Write(buffer, 0, read);
                                read = respStream.Read(buffer, 0, buffer.Length);
                            }
                            download = true;
                        }
                    }
                    respStream.Close();
                }
                else
                {
                    download = false;
                }

            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
                return false;
            }
            return download;
        }
        #endregion
    }
}
