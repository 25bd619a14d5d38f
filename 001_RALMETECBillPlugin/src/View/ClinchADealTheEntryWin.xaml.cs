/*
 * Drives a WPF window for entering a deal against an existing quote. It shows the quote's summary
 * and lets the user set price, amount, unit, clearing speed, counterparty institution and broker.
 * The user can also import bill details from an Excel file, and the whole entry is then sent as
 * one offer. A single shared window is kept in a static field: CreateInstrance builds it or
 * refreshes it with a new quote, and closing clears it. Excel import runs on a thread-pool thread,
 * marshals its control updates through the Dispatcher, and splits rows into already-traded ones
 * and ones placed in detailsList. The broker and institution boxes search the CRM as the user
 * types and fill brokerpo or instpo from the chosen popup row.
 */
using RALMETEC.Bill.Plugin.BillQuote;
using RALMETEC.Bill.Plugin.Model;
using RALMETEC.Bill.Plugin.Utils;
using RALMETEC.Common.CRM;
using RALMETEC.Frame.Utils;
using RALMETEC.Frame.UI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RALMETEC.Bill.Plugin.View
{
    /// <summary>
    /// 成交录入窗口
    /// </summary>
    public partial class ClinchADealTheEntryWin : Window
    {
        /// <summary>
        /// File name, without its folder, of the last imported workbook; used only to build the
        /// status texts shown after an import or a cancel.
        /// </summary>
        private string excelName = "";
        /// <summary>
        /// Bill details sent with the deal as OfferDetails: either a copy of the list passed in by
        /// the caller, or the imported rows whose bill number is not yet traded.
        /// </summary>
        private ObservableCollection<RalmetecBrokerBillOfferdetail> detailsList = new ObservableCollection<RalmetecBrokerBillOfferdetail>();
        private RalmetecBrokerBillOffer brokerBillOffer = new RalmetecBrokerBillOffer();
        /// <summary>
        /// Recreated on each construction and refresh; reads .xlsx and .xls files into a DataTable
        /// for ImportFile.
        /// </summary>
        private ExcelHelper _excelHelper;
        /// <summary>
        /// Imported rows whose bill number QueryTransDetailsIsExist reports as existing; they are
        /// counted in the status text but are not sent.
        /// </summary>
        private List<RalmetecBrokerBillOfferdetail> transDetailsList = new List<RalmetecBrokerBillOfferdetail>();
        private List<RalmetecBrokerBillOfferdetail> existDetailsList = new List<RalmetecBrokerBillOfferdetail>();
        /// <summary>
        /// Filled from the chosen broker popup row, and replaced by an empty object whenever the
        /// broker text changes without typed input.
        /// </summary>
        BrokerInfoPo brokerpo = new BrokerInfoPo();
        /// <summary>
        /// Same pattern as brokerpo, for the counterparty institution chosen in the quoting-bank
        /// popup.
        /// </summary>
        CrmInst instpo = new CrmInst();
        /// <summary>
        /// Last institution and broker search results, bound as DataContext of the two popup grids.
        /// </summary>
        DataTable InstDT;
        DataTable brokerDT;
        /// <summary>
        /// 实例对象
        /// </summary>
        private static ClinchADealTheEntryWin clinchADealTheEntryWin = null;

        /// <summary>
        /// 导入数量汇总
        /// </summary>
        private decimal ImprotQtyCount = 0;

        /// <summary>
        /// 导入条数
        /// </summary>
        private int importCount = 0;

        /// <summary>
        /// 经纪人检测文本改变事件
        /// </summary>
        private bool BrokerFlag = false;

        /// <summary>
        /// 交易员检测文本改变事件
        /// </summary>
        private bool IsChangeTraderA = false;

        /// <summary>
        /// 对手方检测文本改变事件
        /// </summary>
        private bool TextChangeFlag = false;
        private bool IsDoubleClick = false;
        /// <summary>
        /// Set only by the ShowDialog wrapper; btnOk_Click checks it before assigning DialogResult,
        /// which WPF accepts only on a window shown modally.
        /// </summary>
        private bool isDialog = false;

        /// <summary>
        /// Opens the window modally and notes it, so that a deal sent sets the DialogResult.
        /// </summary>
        public new bool? ShowDialog()
        {
            // This method hides Window.ShowDialog rather than overriding it, so only calls made
            // through a ClinchADealTheEntryWin reference set the flag; a call through a Window
            // reference opens the dialog with isDialog left false.
            isDialog = true;
            return base.ShowDialog();
        }
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="ralmetec">主票</param>
        /// <param name="offerdetails">报价明细</param>
        public ClinchADealTheEntryWin(RalmetecBrokerBillOffer ralmetec, ObservableCollection<RalmetecBrokerBillOfferdetail> offerdetails = null)
        {
            InitializeComponent();

            // The quote is kept by reference; btnOk_Click reads its Id and Window_Loaded its
            // summary fields.
            this.brokerBillOffer = ralmetec;
            if (offerdetails != null)
            {
                // The ObservableCollection constructor copies the items, so the Clear calls in
                // ImportFile and MessageBoxGUI_MClosed do not empty the caller's collection; with
                // null the field keeps its empty initial collection.
                this.detailsList = new ObservableCollection<RalmetecBrokerBillOfferdetail>(offerdetails);
            }
            _excelHelper = new ExcelHelper();

            if (brokerBillOffer != null)
            {
                // A price of "--" means no price and leaves the box empty; the unit marker tbuit
                // is shown only when some price text remains.
                this.tbPrice.Text = brokerBillOffer.Price == "--" ? "" : brokerBillOffer.Price;

                if (string.IsNullOrWhiteSpace(tbPrice.Text))
                {
                    tbuit.Visibility = Visibility.Collapsed;
                }
                else
                {
                    tbuit.Visibility = Visibility.Visible;
                }

                // The amount unit comes from the suffix of QtyUnit: "5亿" selects the first unit
                // item and puts "5" in tbNumber, while "3千万" selects the second item with "3". Any
                // other ending leaves both controls unchanged.
                if (brokerBillOffer.QtyUnit.EndsWith("亿"))
                {
                    lbUnit.SelectedIndex = 0;
                    tbNumber.Text = brokerBillOffer.QtyUnit.Replace("亿", "");
                }
                else if (brokerBillOffer.QtyUnit.EndsWith("千万"))
                {
                    lbUnit.SelectedIndex = 1;
                    tbNumber.Text = brokerBillOffer.QtyUnit.Replace("千万", "");
                }
            }

            // The broker box starts with the logged-in user's full name; BrokerFlag is still false
            // here, so tbBroker_TextChanged only resets brokerpo instead of searching on this
            // text.
            this.tbBroker.Text = LocalEnv.UserInfo.FullName;
            // A left-button press anywhere on the window starts dragging it.
            this.MouseLeftButtonDown += ClinchADealTheEntryWin_MouseLeftButtonDown;
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="ralmetec">主票</param>
        /// <param name="offerdetails">报价明细</param>
        /// <param name="isNewWin">是否创建窗口</param>
        /// <returns></returns>
        public static ClinchADealTheEntryWin CreateInstrance(RalmetecBrokerBillOffer ralmetec, ObservableCollection<RalmetecBrokerBillOfferdetail> offerdetails, out bool isNewWin)
        {
            // Only one window exists at a time. The first call builds it and reports isNewWin
            // true; later calls reuse it, refresh it with the new quote and report false.
            isNewWin = false;
            if (clinchADealTheEntryWin == null)
            {
                clinchADealTheEntryWin = new ClinchADealTheEntryWin(ralmetec, offerdetails);
                isNewWin = true;
            }
            else
            {
                clinchADealTheEntryWin.ReshClinchADealTheEntryWin(ralmetec, offerdetails);
                isNewWin = false;
            }
            return clinchADealTheEntryWin;
        }

        /// <summary>
        /// 刷新窗口内容
        /// </summary>
        private void ReshClinchADealTheEntryWin(RalmetecBrokerBillOffer ralmetec, ObservableCollection<RalmetecBrokerBillOfferdetail> offerdetails)
        {
            this.brokerBillOffer = ralmetec;
            if (offerdetails != null)
            {
                // When no details are passed, the details from the previous quote stay in
                // detailsList.
                this.detailsList = new ObservableCollection<RalmetecBrokerBillOfferdetail>(offerdetails);
            }
            _excelHelper = new ExcelHelper();

            if (brokerBillOffer != null)
            {
                // The price and its unit marker are reset from the new quote, as in the
                // constructor.
                this.tbPrice.Text = brokerBillOffer.Price == "--" ? "" : brokerBillOffer.Price;
                tbuit.Visibility = string.IsNullOrWhiteSpace(tbPrice.Text) ? Visibility.Collapsed : Visibility.Visible;
                if (brokerBillOffer.QtyUnit.EndsWith("亿"))
                {
                    lbUnit.SelectedIndex = 0;
                    tbNumber.Text = brokerBillOffer.QtyUnit.Replace("亿", "");
                }
                else if (brokerBillOffer.QtyUnit.EndsWith("千万"))
                {
                    lbUnit.SelectedIndex = 1;
                    tbNumber.Text = brokerBillOffer.QtyUnit.Replace("千万", "");
                }
            }
            // The broker box is reset to the current user, dropping any broker typed for the
            // previous quote.
            this.tbBroker.Text = LocalEnv.UserInfo.FullName;
            // The summary and the side that the deal is sent with show the new quote.
            Window_Loaded(this, null);
        }

        private void btnCloseWin_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Clearing the static instance here makes the next CreateInstrance build a fresh
            // window instead of refreshing a closed one.
            clinchADealTheEntryWin = null;
        }

        private void ClinchADealTheEntryWin_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        /// <summary>
        /// 导入
        /// </summary>
        private void btnImport_Click(object sender, RoutedEventArgs e)
        {
            // Counters are reset before the dialog, so a cancelled pick leaves them at zero.
            ImprotQtyCount = 0;
            importCount = 0;
            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
            openFileDialog.Filter = "(Excel文件)|*.xls;*.xlsx";
            // Consts.path holds the folder of the last imported file, stored by ImportFile, so the
            // dialog reopens there; with no stored folder it opens on the desktop.
            if (!string.IsNullOrEmpty(Consts.path))
            {
                openFileDialog.InitialDirectory = Consts.path;
            }
            else
            {
                openFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            }
            openFileDialog.Multiselect = false;
            var dr = (bool)openFileDialog.ShowDialog();
            if (dr == true)
            {
                ImportFile(openFileDialog.FileName);
            }
            else
            {
                // Cancelling restores the idle layout: the import button is shown, and the
                // progress bar, give-up button and info text are hidden.
                this.Dispatcher.Invoke(() =>
                {
                    this.btnImport.Visibility = Visibility.Visible;
                    this.pbExport.Visibility = Visibility.Collapsed;
                    this.btnGiveUp.Visibility = Visibility.Collapsed;
                    this.tbInfo.Visibility = Visibility.Collapsed;
                });
            }

        }

        /// <summary>
        /// 导入文件
        /// </summary>
        /// <param name="fileName"></param>
        private void ImportFile(string fileName)
        {
            // The whole import runs on a thread-pool thread, so the window stays responsive while
            // the file is read and each bill number is looked up. Control changes go through
            // Dispatcher.Invoke, which blocks this thread until the UI thread has run them.
            ThreadPool.QueueUserWorkItem(o =>
            {
                try
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        // The progress bar replaces the import button while the file is read.
                        this.btnImport.Visibility = Visibility.Collapsed;
                        this.pbExport.Visibility = Visibility.Visible;
                        this.btnGiveUp.Visibility = Visibility.Collapsed;
                        this.tbInfo.Visibility = Visibility.Collapsed;
                    });

                    // The folder is shared through Consts.path, so the next open dialog starts in
                    // it.
                    Consts.path = System.IO.Path.GetDirectoryName(fileName);

                    // Lists from any earlier import are emptied first, so a second import replaces
                    // rather than appends; this also drops details that were passed in by the
                    // caller.
                    this.detailsList.Clear();
                    this.existDetailsList.Clear();
                    this.transDetailsList.Clear();


                    string path = fileName;
                    excelName = System.IO.Path.GetFileName(path);
                    string strFileType = System.IO.Path.GetExtension(path);
                    DataTable dt = null;
                    int flag = 0;
                    // The reader is chosen by exact extension: ".xlsx"/".XLSX" go to
                    // ReadExcelToDataTable, which also sets flag, and ".xls"/".XLS" go to
                    // ReadExcelByLinqToExcel. Any other spelling, such as ".Xlsx", leaves dt null
                    // and ends in the no-valid-data warning.
                    if (strFileType.Equals(".xlsx") || strFileType.Equals(".XLSX"))
                    {
                        dt = _excelHelper.ReadExcelToDataTable(path, null, out flag);
                    }
                    else if (strFileType.Equals(".xls") || strFileType.Equals(".XLS"))
                    {
                        dt = _excelHelper.ReadExcelByLinqToExcel(path, null);
                    }
                    if (dt != null && dt.Rows != null && dt.Rows.Count > 0)
                    {
                        // importCount counts every row, traded or not; ImportDetails shows it and
                        // compares it with transDetailsList.Count.
                        importCount = dt.Rows.Count;
                        foreach (DataRow dr in dt.Rows)
                        {
                            RalmetecBrokerBillOfferdetail ralmetec = new RalmetecBrokerBillOfferdetail();
                            // Each field is copied only when the table has a column of exactly
                            // that name; a missing column leaves the property at its default.
                            if (dt.Columns.Contains("Billid"))
                            {
                                ralmetec.Billid = dr["Billid"].ToString();
                            }
                            if (dt.Columns.Contains("Issuedate"))
                            {
                                ralmetec.Issuedate = DateTimeHelper.Instance.ToDateTime(dr["Issuedate"].ToString());
                            }
                            if (dt.Columns.Contains("Maturitydate"))
                            {
                                ralmetec.Maturitydate = DateTimeHelper.Instance.ToDateTime(dr["Maturitydate"].ToString());
                            }
                            if (dt.Columns.Contains("Qty"))
                            {
                                ralmetec.Qty = dr["Qty"].ToString();
                                // Qty is kept as text on the detail, and its parsed value is added
                                // to ImprotQtyCount; a cell that does not parse adds 0. For
                                // example, rows "1000000", "abc" and "2500000" give 3500000.
                                decimal rs = 0;
                                decimal.TryParse(dr["Qty"].ToString(), out rs);
                                this.ImprotQtyCount += rs;
                            }
                            if (dt.Columns.Contains("Drawee"))
                            {
                                ralmetec.Drawee = dr["Drawee"].ToString();
                            }
                            if (dt.Columns.Contains("Payee"))
                            {
                                ralmetec.Payee = dr["Payee"].ToString();
                            }
                            if (dt.Columns.Contains("Acceptbank"))
                            {
                                ralmetec.Acceptbank = dr["Acceptbank"].ToString();
                            }
                            if (dt.Columns.Contains("Acceptbanknum"))
                            {
                                ralmetec.Acceptbanknum = dr["Acceptbanknum"].ToString();
                            }
                            if (dt.Columns.Contains("Directbank"))
                            {
                                ralmetec.Directbank = dr["Directbank"].ToString();
                            }
                            if (dt.Columns.Contains("Directbanknum"))
                            {
                                ralmetec.Directbanknum = dr["Directbanknum"].ToString();
                            }
                            if (dt.Columns.Contains("Adjust"))
                            {
                                ralmetec.Adjust = dr["Adjust"].ToString();
                            }
                            // Each detail records the running application's assembly version as
                            // Terminal.
                            ralmetec.Terminal = Application.ResourceAssembly.GetName().Version.ToString();
                            // One lookup is made per row. A bill number reported as existing under
                            // "1" goes to transDetailsList and is left out of the deal; all others
                            // go to detailsList.
                            if (BillOfferHandler.Instance.QueryTransDetailsIsExist(ralmetec.Billid, "1"))
                            {
                                this.transDetailsList.Add(ralmetec);
                            }

                            else
                            {
                                this.detailsList.Add(ralmetec);
                            }
                        }
                        // Missing-column check: for each of seven fields, the first value of the
                        // matching dictionary in excelPo must be a column name of dt, and each
                        // missing one adds its label plus "、". Values.First throws on an empty
                        // dictionary, and that exception is handled by the catch below.
                        string msg = "";
                        if (dt.Columns.Count > 0)
                        {
                            var excelSetting = BillOfferHandler.Instance.excelPo;
                            if (!dt.Columns.Contains(excelSetting.BillidDic.Values.First()))
                            {
                                msg += "票号、";
                            }
                            if (!dt.Columns.Contains(excelSetting.IssuedateDic.Values.First()))
                            {
                                msg += "出票日、";
                            }
                            if (!dt.Columns.Contains(excelSetting.MaturitydateDic.Values.First()))
                            {
                                msg += "到期日、";
                            }
                            if (!dt.Columns.Contains(excelSetting.QtyDic.Values.First()))
                            {
                                msg += "票面金额、";
                            }
                            if (!dt.Columns.Contains(excelSetting.DraweeDic.Values.First()))
                            {
                                msg += "出票人、";
                            }
                            if (!dt.Columns.Contains(excelSetting.AcceptbankDic.Values.First()))
                            {
                                msg += "承兑行、";
                            }
                            if (!dt.Columns.Contains(excelSetting.DirectbankDic.Values.First()))
                            {
                                msg += "直贴行、";
                            }
                        }

                        if (!string.IsNullOrEmpty(msg))
                        {
                            this.Dispatcher.Invoke(() =>
                            {
                                MessageBoxGUI tipWin = new MessageBoxGUI();
                                // Substring drops the final "、": missing 票号 and 出票日 give
                                // "票号、出票日未成功识别，是否继续导入？".
                                tipWin.setWarnMsg(msg.Substring(0, msg.Length - 1) + "未成功识别，是否继续导入？");
                                // Confirming runs ImportDetails on the rows already split. Closing
                                // the box runs MessageBoxGUI_MClosed, which empties detailsList
                                // and reports the import as cancelled.
                                tipWin.MOK += ImportDetails;//确认
                                tipWin.MClosed += MessageBoxGUI_MClosed;
                                // The owner is the window hosting this one when there is one, else
                                // the application's main window.
                                var Windows = Window.GetWindow(this);
                                if (Windows == null)
                                {
                                    tipWin.Owner = Application.Current.MainWindow;
                                }
                                else
                                {
                                    tipWin.Owner = Windows;
                                }

                                // Show is modeless, so the work item ends here, and the rest
                                // happens in the box's callbacks.
                                tipWin.Show();

                            });
                        }
                        else
                        {
                            // All expected columns were found, so the rows are applied without
                            // asking.
                            ImportDetails();
                        }

                    }
                    else
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            this.btnImport.Visibility = Visibility.Visible;
                            this.pbExport.Visibility = Visibility.Collapsed;
                            this.btnGiveUp.Visibility = Visibility.Collapsed;
                            this.tbInfo.Visibility = Visibility.Collapsed;
                            SysWarnGUI wariWin = new SysWarnGUI();
                            var windows = Window.GetWindow(this);
                            if (windows != null)
                            {
                                wariWin.Owner = windows;
                            }
                            wariWin.tbTitle.Text = "提示";
                            // flag is set only by the .xlsx reader: 99 selects the message that
                            // several sheets differ in layout, and any other value selects the
                            // general no-valid-data message.
                            if (flag == 99)
                            {
                                wariWin.tbMsg.Text = "多个sheet格式不一致";
                            }
                            else
                            {
                                wariWin.tbMsg.Text = string.Format("未识别到有效数据");
                            }
                            wariWin.ShowDialog();
                        });

                    }
                }
                catch (Exception ex)
                {
                    // Any failure while reading or looking up rows is logged, the idle layout is
                    // restored and the general warning is shown; rows already added to the lists
                    // remain there.
                    LogHelper.Error(ex);
                    this.Dispatcher.Invoke(() =>
                    {
                        this.btnImport.Visibility = Visibility.Visible;
                        this.pbExport.Visibility = Visibility.Collapsed;
                        this.btnGiveUp.Visibility = Visibility.Collapsed;
                        this.tbInfo.Visibility = Visibility.Collapsed;
                        SysWarnGUI wariWin = new SysWarnGUI();
                        var windows = Window.GetWindow(this);
                        if (windows != null)
                        {
                            wariWin.Owner = windows;
                        }
                        wariWin.tbTitle.Text = "提示";
                        wariWin.tbMsg.Text = string.Format("未识别到有效数据");
                        wariWin.ShowDialog();
                    });
                }
            });
        }

        private void MessageBoxGUI_MClosed()
        {
            // ImportFile had already put the rows into detailsList, so clearing it keeps them out
            // of the deal; transDetailsList keeps its content.
            this.detailsList.Clear();
            this.Dispatcher.Invoke(() =>
            {
                this.btnImport.Visibility = Visibility.Visible;
                this.pbExport.Visibility = Visibility.Collapsed;
                this.btnGiveUp.Visibility = Visibility.Collapsed;
                this.tbInfo.Visibility = Visibility.Visible;
                tbInfo.Text = excelName + "已取消导入";
            });
        }

        private void lbUnit_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Stores the chosen unit in the shared Consts.unit: 0 when the selected item's Tag is
            // "亿", and 1 for any other tag.
            Consts.unit = ((ListBoxItem)this.lbUnit.SelectedItem).Tag.ToString().Equals("亿") ? 0 : 1;
        }

        private void tbNumber_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Each keystroke must consist of digits and dots only; the code then builds the text
            // as it would read with the new characters inserted at the caret.
            Regex re = new Regex("^[0-9.]+$");
            e.Handled = !re.IsMatch(e.Text);
            if (e.Handled) return;
            int max = 100;
            int min = 1;
            decimal d = 0;
            string num = this.tbNumber.Text.Trim();
            //需要判断的值
            int selectionStart = Math.Min(this.tbNumber.SelectionStart, num.Length);//光标所在位置       
            num = num.Insert(selectionStart, e.Text);//插入字符
            // A leading zero is refused, so neither "0" nor "0.5" can be typed.
            if (num.Substring(0, 1).Equals("0"))
            {
                e.Handled = true;
                return;
            }
            // The candidate must parse and lie between 1 and 100. With "9" typed, "5" gives "95"
            // and is accepted; with "10" typed, "0" gives "100" and is accepted, while one more
            // "0" gives "1000" and is refused. "1..2" does not parse and is refused.
            if (decimal.TryParse(num, out d))
            {
                if (d > max || d < min)
                {
                    e.Handled = true;
                    return;
                }
            }
            else
            {
                e.Handled = true;
                return;
            }


        }

        private void tbPrice_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Only digit and dot keystrokes pass, with no format check here; text like "1.2.3" can
            // be entered, and the decimal parse in btnOk_Click then reports the price as wrong.
            Regex re = new Regex("^[0-9.]+$");
            e.Handled = !re.IsMatch(e.Text);
            if (e.Handled) return;
        }


        /// <summary>
        /// 按键上下
        /// </summary>
        private void tbQuotingbanks_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Up and Down in the search box move the highlighted popup row, stopping at the first
            // and last rows, and scroll it into view, so a row can be chosen without leaving the
            // text box.
            if (e.Key == Key.Up)
            {
                if (dgQuotingbanksResult.SelectedIndex > 0)
                {
                    dgQuotingbanksResult.SelectedIndex--;
                }
                dgQuotingbanksResult.ScrollIntoView(dgQuotingbanksResult.SelectedItem);
            }
            else if (e.Key == Key.Down)
            {
                if (dgQuotingbanksResult.SelectedIndex < dgQuotingbanksResult.Items.Count - 1)
                {
                    dgQuotingbanksResult.SelectedIndex++;
                }
                dgQuotingbanksResult.ScrollIntoView(dgQuotingbanksResult.SelectedItem);
            }
        }
        /// <summary>
        /// 经纪人
        /// </summary>
        private void tbBroker_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Enter is left unhandled. With the popup open, it commits the highlighted row
                // through the same handler a mouse click uses, then moves focus to the window.
                e.Handled = false;
                if (tbBrokerPop.IsOpen)
                {
                    dgBrokerResult_MouseUp(null, null);
                }
                var a = Window.GetWindow(this);
                if (a != null)
                {
                    a.Focus();
                }
            }
        }

        private void tbBroker_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                // A double-click raises OnDoubleClickChild with true; its subscribers decide what
                // follows.
                this.OnDoubleClickChild?.Invoke(true);
            }
        }
        private void tbBroker_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Only changes preceded by typed input start a search. Any other change, such as
            // assigning the text in code, drops the chosen broker by replacing brokerpo with an
            // empty one.
            if (BrokerFlag == false)
            {
                this.brokerpo = new BrokerInfoPo();
                return;
            }
            string cond = this.tbBroker.Text.Trim();
            if (!string.IsNullOrEmpty(cond))
            {
                // Each typed change queries the CRM with the trimmed text, passing 10, and opens
                // the popup with its first row selected; no match closes the popup. Text that
                // trims to empty leaves the popup and grid as they were.
                brokerDT = CRMDataHandler.Instance.SearchBillBroker(cond, 10);
                if (brokerDT.Rows.Count > 0)
                {
                    LogHelper.Info("SearchBillBroker count is " + brokerDT.Rows.Count.ToString());
                    this.dgBrokerResult.DataContext = brokerDT;
                    this.tbBrokerPop.IsOpen = true;
                    this.dgBrokerResult.SelectedIndex = 0;
                }
                else
                {
                    LogHelper.Info("SearchBillBroker count is null");
                    this.dgBrokerResult.DataContext = null;
                    this.tbBrokerPop.IsOpen = false;
                }
            }
        }

        private void tbBroker_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Typed input marks the following text change as a search trigger.
            BrokerFlag = true;
        }

        private void tbBroker_PreviewTextInputUpdate(object sender, TextCompositionEventArgs e)
        {
            // Clears the search trigger, so the next text change is treated as not typed.
            BrokerFlag = false;
        }
        private void dgBrokerResult_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // SelectedItem is null when nothing is selected; then only the popup closes and
            // brokerpo is left as it was.
            DataRowView row = this.dgBrokerResult.SelectedItem as DataRowView;
            tbBrokerPop.IsOpen = false;
            if (row != null)
            {
                IsChangeTraderA = true;
                // The text is set before toBrokerPo runs. So when BrokerFlag is false, the reset
                // of brokerpo done by tbBroker_TextChanged happens first, and the chosen broker's
                // values survive.
                this.tbBroker.Text = row["AccountName"].ToString();
                tbBrokerPop.IsOpen = false;
                toBrokerPo(row);
            }
            else
            {
                IsChangeTraderA = false;
            }
        }
        /// <summary>
        /// Copies seven columns of a broker search row into the shared brokerpo; a row lacking any
        /// of these columns makes the indexer throw.
        /// </summary>
        private void toBrokerPo(DataRow dv)
        {
            brokerpo.Idb_key = dv["Idb_key"].ToString();
            brokerpo.AccountId = dv["AccountId"].ToString();
            brokerpo.AccountName = dv["AccountName"].ToString();
            brokerpo.Account = dv["Account"].ToString();
            brokerpo.UpdateTime = dv["UpdateTime"].ToString();
            brokerpo.PinYin = dv["PinYin"].ToString();
            brokerpo.Term_ids = dv["Term_ids"].ToString();
        }
        /// <summary>
        /// Same mapping as the DataRow overload; this is the form the popup grid supplies, since
        /// its SelectedItem is a DataRowView.
        /// </summary>
        private void toBrokerPo(DataRowView dv)
        {

            brokerpo.Idb_key = dv["Idb_key"].ToString();
            brokerpo.AccountId = dv["AccountId"].ToString();
            brokerpo.AccountName = dv["AccountName"].ToString();
            brokerpo.Account = dv["Account"].ToString();
            brokerpo.UpdateTime = dv["UpdateTime"].ToString();
            brokerpo.PinYin = dv["PinYin"].ToString();
            brokerpo.Term_ids = dv["Term_ids"].ToString();

        }
        /// <summary>
        /// 回车
        /// </summary>
        private void tbQuotingbanks_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Enter behaves as in the broker box: with the popup open, it commits the
                // highlighted institution, then focuses the window.
                e.Handled = false;
                if (tbQuotingbanksPop.IsOpen)
                {
                    dgQuotingbanksResult_MouseUp(null, null);
                }
                var a = Window.GetWindow(this);
                if (a != null)
                {
                    a.Focus();
                }
            }

        }

        /// <summary>
        /// 对手机构
        /// </summary>
        private void dgQuotingbanksResult_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // With no selected row, only the popup closes and instpo keeps its values.
            DataRowView row = this.dgQuotingbanksResult.SelectedItem as DataRowView;
            tbQuotingbanksPop.IsOpen = false;
            if (row != null)
            {
                IsChangeTraderA = true;
                // As for the broker, the text is set before toInstPo, so a reset by
                // tbQuotingbanks_TextChanged cannot wipe the institution just chosen.
                this.tbQuotingbanks.Text = row["shortnamecn"].ToString();
                tbQuotingbanksPop.IsOpen = false;
                toInstPo(row);
            }
            else
            {
                IsChangeTraderA = false;
            }
        }

        /// <summary>
        /// Copies eleven columns of an institution search row into the shared instpo; a missing
        /// column makes the indexer throw.
        /// </summary>
        private void toInstPo(DataRow dv)
        {
            instpo.idbkey = dv["idbkey"].ToString();
            instpo.shortnamecn = dv["shortnamecn"].ToString();
            instpo.shortnameen = dv["shortnameen"].ToString();
            instpo.instcode = dv["instcode"].ToString();
            instpo.cityvalue = dv["cityvalue"].ToString();
            instpo.insttypevalue = dv["insttypevalue"].ToString();
            instpo.createtime = dv["createtime"].ToString();
            instpo.updatetime = dv["updatetime"].ToString();
            instpo.pinyin = dv["pinyin"].ToString();
            instpo.pinyinfull = dv["pinyinfull"].ToString();
            instpo.taglist = dv["taglist"].ToString();
        }
        /// <summary>
        /// Same mapping for the DataRowView items of the popup grid.
        /// </summary>
        private void toInstPo(DataRowView dv)
        {
            instpo.idbkey = dv["idbkey"].ToString();
            instpo.shortnamecn = dv["shortnamecn"].ToString();
            instpo.shortnameen = dv["shortnameen"].ToString();
            instpo.instcode = dv["instcode"].ToString();
            instpo.cityvalue = dv["cityvalue"].ToString();
            instpo.insttypevalue = dv["insttypevalue"].ToString();
            instpo.createtime = dv["createtime"].ToString();
            instpo.updatetime = dv["updatetime"].ToString();
            instpo.pinyin = dv["pinyin"].ToString();
            instpo.pinyinfull = dv["pinyinfull"].ToString();
            instpo.taglist = dv["taglist"].ToString();
        }
        private void tbQuotingbanks_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Typed input marks the next institution text change as a search trigger.
            TextChangeFlag = true;
        }

        private void tbQuotingbanks_PreviewTextInputUpdate(object sender, TextCompositionEventArgs e)
        {
            TextChangeFlag = false;
        }
        /// <summary>
        /// Raised with true when either search box is double-clicked.
        /// </summary>
        public event Action<bool> OnDoubleClickChild;
        private void tbQuotingbanks_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                this.OnDoubleClickChild?.Invoke(true);
            }
        }
        private void tbQuotingbanks_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Same rule as the broker box: a change without typed input replaces instpo with an
            // empty institution.
            if (TextChangeFlag == false)
            {
                this.instpo = new CrmInst();
                return;
            }
            string cond = this.tbQuotingbanks.Text.Trim();
            if (!string.IsNullOrEmpty(cond))
            {
                // The institution search takes only the trimmed text; with rows, the popup opens
                // on the first one, and with none it closes.
                InstDT = CRMDataHandler.Instance.SearchBillInst(cond);
                if (InstDT.Rows.Count > 0)
                {
                    LogHelper.Info("SearchBillInst count is " + InstDT.Rows.Count.ToString());
                    this.dgQuotingbanksResult.DataContext = InstDT;
                    this.tbQuotingbanksPop.IsOpen = true;
                    this.dgQuotingbanksResult.SelectedIndex = 0;
                }
                else
                {
                    LogHelper.Info("SearchBillInst count is null");
                    this.dgQuotingbanksResult.DataContext = null;
                    this.tbQuotingbanksPop.IsOpen = false;
                }
            }
        }

        /// <summary>
        /// 经纪人 按键事件
        /// </summary>
        private void tbBroker_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Up)
            {
                if (dgBrokerResult.SelectedIndex > 0)
                {
                    dgBrokerResult.SelectedIndex--;
                }
                dgBrokerResult.ScrollIntoView(dgBrokerResult.SelectedItem);
            }
            else if (e.Key == Key.Down)
            {
                if (dgBrokerResult.SelectedIndex < dgBrokerResult.Items.Count - 1)
                {
                    dgBrokerResult.SelectedIndex++;
                }
                dgBrokerResult.ScrollIntoView(dgBrokerResult.SelectedItem);
            }
        }

        /// <summary>
        /// 导入明细
        /// </summary>
        private void ImportDetails()
        {
            // Runs on the UI thread whether it is reached from the import worker or from the
            // confirmation box.
            this.Dispatcher.Invoke(() =>
            {
                // Hides the title and brings back the import button, so another file can replace
                // this import.
                this.txttile.Visibility = Visibility.Collapsed;
                this.btnImport.Visibility = Visibility.Visible;
                this.pbExport.Visibility = Visibility.Collapsed;
                this.btnGiveUp.Visibility = Visibility.Collapsed;
                this.tbInfo.Visibility = Visibility.Visible;
                // When some rows were already traded, the status names the file, the row count and
                // the traded count; 5 rows with 2 traded in a.xlsx read " a.xlsx已识别5条" followed by
                // ",包含2条已成交".
                if (transDetailsList.Count > 0)
                {
                    string msg = string.Format(" {0}已识别{1}条", excelName, importCount);
                    if (transDetailsList.Count > 0)
                    {
                        msg = string.Format(" {0},包含{1}条已成交", msg, transDetailsList.Count);
                    }
                    this.tbInfo.Text = msg;
                    // If every row was already traded, a warning says no valid data was found; in
                    // this branch tbNumber is not changed.
                    if (importCount.Equals(transDetailsList.Count))
                    {
                        SysWarnGUI wariWin = new SysWarnGUI();
                        var windows = Window.GetWindow(this);
                        if (windows != null)
                        {
                            wariWin.Owner = windows;
                        }
                        wariWin.tbTitle.Text = "提示";
                        wariWin.tbMsg.Text = string.Format("未识别到有效数据！");
                        wariWin.ShowDialog();
                    }
                }
                else
                {
                    tbInfo.Text = excelName + "已识别" + importCount + "条";
                    // Otherwise the summed face amount is divided by 100000000 into tbNumber: a
                    // total of 250000000 shows "2.5", and 30000000 shows "0.3". lbUnit is not
                    // changed here.
                    this.tbNumber.Text = (ImprotQtyCount / 100000000).ToString();
                }
            });
        }

        private void Window_Drop(object sender, DragEventArgs e)
        {
            // Only the first dropped file is imported, and the counters are reset as in
            // btnImport_Click.
            var fileList = e.Data.GetData(System.Windows.DataFormats.FileDrop);
            var importFileName = ((Array)fileList).GetValue(0).ToString();
            ImprotQtyCount = 0;
            importCount = 0;
            ImportFile(importFileName);
        }

        private void Window_DragEnter(object sender, DragEventArgs e)
        {
            // Drops carrying files get the link effect; anything else is refused.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effects = DragDropEffects.Link;
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }
        }

        /// <summary>
        /// 确定
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string msg = "--";
                // OK stays disabled while sending; the finally block re-enables it on every path,
                // including the early return after a validation error.
                setEnable(false);
                RalmetecBrokerBillOffer ralmetec = new RalmetecBrokerBillOffer();
                // A new offer object is sent, carrying Action "3" and the original quote's Id,
                // rather than the quote itself.
                ralmetec.Action = "3";
                ralmetec.Id = brokerBillOffer.Id;
                ralmetec.Side = this.txtside.Text;
                ralmetec.Price = this.tbPrice.Text;
                ralmetec.Qty = this.tbNumber.Text;
                // Unit and Speed come from the Tag of the selected list items; a list with nothing
                // selected throws here, and the exception is only logged.
                ralmetec.Unit = ((ListBoxItem)this.lbUnit.SelectedItem).Tag.ToString();
                ralmetec.Speed = ((ListBoxItem)this.lbClearingSpeed.SelectedItem).Tag.ToString();
                ralmetec.Remark = this.tbRemark.Text;
                ralmetec.Opponent = this.tbjyy.Text;
                ralmetec.Opponentbroker = this.tbBroker.Text;
                ralmetec.Opponentbank = this.tbQuotingbanks.Text;
                // The live detailsList is sent, so the deal carries whatever the last import or
                // the caller left in it.
                ralmetec.OfferDetails = this.detailsList;

                // Any of these fields equal to "--" is sent as an empty string; of them only
                // Remark is filled from the UI above.
                ralmetec.AcceptbankName = ralmetec.AcceptbankName == msg ? "" : ralmetec.AcceptbankName;
                ralmetec.DirectbankName = ralmetec.DirectbankName == msg ? "" : ralmetec.DirectbankName;
                ralmetec.Bankcode = ralmetec.Bankcode == msg ? "" : ralmetec.Bankcode;
                ralmetec.QtyUnit = ralmetec.QtyUnit == msg ? "" : ralmetec.QtyUnit;
                ralmetec.Remark = ralmetec.Remark == msg ? "" : ralmetec.Remark;
                ralmetec.Trader = ralmetec.Trader == msg ? "" : ralmetec.Trader;

                ralmetec.Maturitydate = ralmetec.Maturitydate == "--" ? "" : ralmetec.Maturitydate;
                decimal rs = 0;
                string s = "";
                // Quantity and price may be empty, but non-empty text must parse as a decimal. Qty
                // "abc" with Price "1.2.3" reports "数量,价格录入不正确", while Qty "" with Price "3.1"
                // passes.
                if (!string.IsNullOrEmpty(ralmetec.Qty))
                {
                    if (!decimal.TryParse(ralmetec.Qty, out rs))
                    {
                        s = "数量";
                    }
                }

                decimal res = 0;
                if (!string.IsNullOrEmpty(ralmetec.Price))
                {
                    if (!decimal.TryParse(ralmetec.Price, out res))
                    {
                        if (!string.IsNullOrEmpty(s))
                        {
                            s += ",价格";
                        }
                        else
                        {
                            s = "价格";
                        }
                    }
                }

                if (!string.IsNullOrEmpty(s))
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        SysWarnGUI wariWin = new SysWarnGUI();
                        var windows = Window.GetWindow(this);
                        if (windows != null)
                        {
                            wariWin.Owner = windows;
                        }
                        wariWin.tbTitle.Text = "错误提示";
                        wariWin.tbMsg.Text = string.Format("{0}录入不正确", s);
                        wariWin.ShowDialog();
                    });
                    return;
                }

                // The offer is sent synchronously from the click handler; only a reply whose Code
                // is exactly "0000" by ordinal comparison counts as accepted.
                BillOfferReply reply = BillCEDASvr.Instance.addOrUpdateOffer(ralmetec);
                if (reply != null && "0000".Equals(reply.Code, StringComparison.Ordinal))
                {
                    if (isDialog)
                    {
                        // Setting DialogResult also ends a modal window; the isDialog check keeps
                        // it off a window opened with Show, where WPF would throw
                        // InvalidOperationException.
                        this.DialogResult = true;
                    }
                    this.Dispatcher.Invoke(() =>
                    {
                        Close();
                    });
                }
                else
                {
                    // A rejected or missing reply keeps the window open; the message includes
                    // reply.Msg when a reply came back.
                    this.Dispatcher.Invoke(() =>
                    {
                        SysWarnGUI wariWin = new SysWarnGUI();
                        wariWin.tbTitle.Text = "错误提示";
                        if (reply != null)
                        {
                            wariWin.tbMsg.Text = string.Format("成交录入错误:{0}", reply.Msg);
                        }
                        else
                        {
                            wariWin.tbMsg.Text = string.Format("成交录入错误");
                        }
                        wariWin.ShowDialog();
                    });
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged, and no message is shown to the user.
                LogHelper.Error(ex.Message, ex);
            }
            finally
            {
                setEnable(true);
            }
        }

        private void setEnable(bool status)
        {
            // Goes through the Dispatcher, so it can be called from any thread.
            this.Dispatcher.Invoke(() =>
            {
                this.btnOk.IsEnabled = status;
            });
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Each summary label shows "--" when its quote field is blank.
            this.txtcdh.Text = string.IsNullOrWhiteSpace(brokerBillOffer.AcceptbankName) ? "--" : brokerBillOffer.AcceptbankName;
            this.txtzth.Text = string.IsNullOrWhiteSpace(brokerBillOffer.DirectbankName) ? "--" : brokerBillOffer.DirectbankName;
            this.txtdq.Text = string.IsNullOrWhiteSpace(brokerBillOffer.Maturitydate) ? "--" : brokerBillOffer.Maturitydate;
            this.txtprice.Text = string.IsNullOrWhiteSpace(brokerBillOffer.Price) ? "--" : brokerBillOffer.Price;
            this.txtnum.Text = string.IsNullOrWhiteSpace(brokerBillOffer.QtyUnit) ? "--" : brokerBillOffer.QtyUnit;
            this.txtbroker.Text = string.IsNullOrWhiteSpace(brokerBillOffer.Brokername) ? "--" : brokerBillOffer.Brokername;
            this.txtbjh.Text = string.IsNullOrWhiteSpace(brokerBillOffer.Bankcode) ? "--" : brokerBillOffer.Bankcode;
            if (this.txtside != null && !string.IsNullOrWhiteSpace(brokerBillOffer.Side))
            {
                // Any side other than "Bid" switches the labels to the receiving-side wording and
                // the B-side trader and broker captions; "Bid" sets them back, for a window
                // reused from another quote.
                if ("Bid".Equals(brokerBillOffer.Side))
                {
                    this.txtside.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)(System.Windows.Media.ColorConverter.ConvertFromString("#FF9200")));
                    this.txtname.Text = "出票方：";
                    this.txtname1.Text = "Trader(A)：";
                    this.txtname2.Text = "Broker(A)：";
                }
                else
                {
                    this.txtside.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)(System.Windows.Media.ColorConverter.ConvertFromString("#12A1FF")));
                    this.txtname.Text = "收票方：";
                    this.txtname1.Text = "Trader(B)：";
                    this.txtname2.Text = "Broker(B)：";

                }
            }
            // Details passed in with the quote hide the import button and title; nothing here
            // shows them again when a refreshed quote has no details.
            if (detailsList != null && detailsList.Count > 0)
            {
                btnImport.Visibility = Visibility.Collapsed;
                txttile.Visibility = Visibility.Collapsed;
            }
            // txtside carries the quote's Side, and btnOk_Click sends this text as the deal's
            // Side.
            txtside.Text = brokerBillOffer.Side;
        }
    }
}
