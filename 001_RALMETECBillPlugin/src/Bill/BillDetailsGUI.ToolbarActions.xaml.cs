/*
 * Implements the toolbar handlers of a bill-offer details control that has three tabs: offers,
 * deals and deleted bills. The tab radio handlers set tabControl's index and show or hide the
 * toolbar buttons. When the status field is set, they reload through refreshData. Export, delete,
 * deal, rollback and edit all start from the ticked bills (IsToExport) in DefaultOfferList,
 * TransOfferList or DeleteOfferList. toEditOffer and CollectTicked trim these to per-offer copies
 * that carry only the ticked details. Server changes go through BillCEDASvr.addOrUpdateOffer or
 * PubMethod.RestoreDetails, and a reply code of "0000" is the only one treated as success, after
 * which matching entries leave the Old*Dic caches. Downloads, exports and imports run on the
 * thread pool and show their SysWarnGUI dialogs through Dispatcher.Invoke.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Data;
using RALMETEC.Frame.CustomControl;
using RALMETEC.Frame.Utils;
using Microsoft.Win32;
using RALMETEC.Bill.Plugin.BillQuote;
using RALMETEC.Bill.Plugin.Utils;
using RALMETEC.Frame.UI;
using RALMETEC.Bill.Plugin.Model;
using RALMETEC.Bill.Plugin.View;
using System.Collections.ObjectModel;
using System.IO;
using Newtonsoft.Json.Linq;
using Ats.Foundation;

namespace RALMETEC.Bill.Plugin.Bill
{
    public partial class BillDetailsGUI : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// 票面报价
        /// </summary>
        private void rbBillOffer_Click(object sender, RoutedEventArgs e)
        {
            // Clicking the tab that is already selected returns at once, so the toolbar reset,
            // clearControl and the reload below run only on a real tab change.
            if (tabControl.SelectedIndex == 0)
                return;
            else
                tabControl.SelectedIndex = 0;

            // btnAdd takes its visibility from the btnvisibility field, while the other buttons
            // get fixed values for the offer tab: export, delete and deal are shown, and rollback,
            // my-deals and edit are hidden.
            btnAdd.Visibility = btnvisibility;
            btnExport.Visibility = Visibility.Visible;
            btnDelete.Visibility = Visibility.Visible;
            btnDeal.Visibility = Visibility.Visible;
            // One btnDeal button serves two tabs. btnDeal_Click decides from rbBillOffer which
            // action runs, so this label and the one set in rbTransaction_Click must stay in step
            // with that check.
            btnDeal.Content = "成交";
            btnRollback.Visibility = Visibility.Hidden;
            cbMyDeal.Visibility = Visibility.Hidden;
            btnEdit.Visibility = Visibility.Hidden;
            clearControl();
            // A reload happens only when status is set. myDealsOnly is true only while the deal tab and
            // "my deals" are both checked, which cannot happen when this tab is chosen, so it is
            // normally false here.
            if (status)
            {
                rbStatus = false;
                bool myDealsOnly = false;
                if (rbTransaction != null && cbMyDeal != null)
                {
                    if (rbTransaction.IsChecked == true && cbMyDeal.IsChecked == true)
                    {
                        myDealsOnly = true;
                    }
                }
                // Of the three tab handlers, only this one calls LoadCreditGroupingData before
                // refreshData. The deal and deleted handlers hide the grouping controls instead.
                LoadCreditGroupingData();
                refreshData(myDealsOnly);
            }
        }

        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            // Offerids collects the distinct ids of offers that have at least one ticked bill.
            // Billids collects the distinct ticked bill ids across all of those offers. The
            // Contains checks keep each id once.
            List<string> Offerids = new List<string>();//导出选中的行id
            List<string> Billids = new List<string>();//导出选中的明细Id
            // Only the offer and deal tabs are scanned. On any other tab both lists stay empty and
            // the select-something warning below is shown.
            if (rbBillOffer.IsChecked == true)
            {
                if (DefaultOfferList != null && DefaultOfferList.Count > 0)
                {
                    foreach (RalmetecBrokerBillOffer offer in DefaultOfferList)
                    {
                        if (offer.OfferDetails.Count > 0)
                        {
                            foreach (RalmetecBrokerBillOfferdetail item in offer.OfferDetails)
                            {
                                if (item.IsToExport == true)//导出选中的
                                {
                                    if (!Offerids.Contains(offer.Id))
                                    {
                                        Offerids.Add(offer.Id);
                                    }
                                    if (!Billids.Contains(item.Billid))
                                    {
                                        Billids.Add(item.Billid);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else if (rbTransaction.IsChecked == true)
            {
                // This is the same scan as the offer branch, run over the deal list.
                if (TransOfferList != null && TransOfferList.Count > 0)
                {
                    foreach (RalmetecBrokerBillOffer offer in TransOfferList)
                    {
                        if (offer.OfferDetails.Count > 0)
                        {
                            foreach (RalmetecBrokerBillOfferdetail item in offer.OfferDetails)
                            {
                                if (item.IsToExport == true)//导出选中的
                                {
                                    if (!Offerids.Contains(offer.Id))
                                    {
                                        Offerids.Add(offer.Id);
                                    }
                                    if (!Billids.Contains(item.Billid))
                                    {
                                        Billids.Add(item.Billid);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // The branch depends on how many offers have ticked bills. None gives a warning.
            // Exactly one offer on the offer tab is downloaded as a server file if IsSingleFile
            // allows it. Every other case is built locally by ExportMultiple. Example: bills
            // ticked in offers A and B give Offerids.Count 2, so ExportMultiple runs.
            if (Offerids.Count == 0)
            {
                // This runs from a click handler, so the call already happens on the UI thread.
                // The dialog is modal and owned by the hosting window when there is one.
                Dispatcher.Invoke(new Action(() =>
                {
                    SysWarnGUI sys = new SysWarnGUI();
                    Window parentWindow = Window.GetWindow(this);
                    if (parentWindow != null)
                    {
                        sys.Owner = parentWindow;
                    }
                    sys.tbTitle.Text = "错误提示";
                    sys.tbMsg.Text = "请选中要导出的信息";
                    sys.ShowDialog();
                }));
            }
            else if (Offerids.Count == 1)
            {
                if (rbBillOffer.IsChecked == true)
                {
                    // IsSingleFile is asked about the one offer id. When it returns true, that id
                    // and all the collected ticked bill ids go to the download path.
                    if (BillOfferHandler.Instance.IsSingleFile(Offerids[0]))
                    {
                        ExportSingle(Offerids[0], Billids);
                    }
                    else
                    {
                        ExportMultiple();
                    }
                }
                else
                {
                    // On the deal tab even a single offer goes through ExportMultiple. The
                    // server-file download is used only for the offer tab.
                    ExportMultiple();
                }
            }
            else
            {
                ExportMultiple();
            }

        }
        /// <summary>
        /// 导出单个
        /// </summary>
        /// <param name="offerid"></param>
        private void ExportSingle(string offerid, List<string> offerids)
        {
            // The save dialog runs on the UI thread. The download is then queued to the thread
            // pool, and the worker reads dialog.FileName after the dialog has closed.
            var dialog = new Microsoft.Win32.SaveFileDialog();
            dialog.Filter = "所有文件(*.*)|*.*";
            if (dialog.ShowDialog() == true)
            {
                ThreadPool.QueueUserWorkItem(o =>
                {
                    // The session id is read from LocalEnv.UserInfo on the worker thread and
                    // URL-encoded before being passed to DownLoadFile with the download URL.
                    var sessionid = System.Web.HttpUtility.UrlEncode(LocalEnv.UserInfo.SessionID);
                    // DownLoadFile returns a bool: false shows the failure dialog and true the
                    // success dialog. Both are marshalled to the UI thread because this code runs
                    // on a pool thread. The parameter named offerids here carries the bill ids
                    // collected in Billids.
                    if (!ExcelHelper.Instance.DownLoadFile(BillOfferHandler.Instance.BillHttpDownLoadUrl, dialog.FileName, offerid, sessionid, offerids))
                    {
                        Dispatcher.Invoke(new Action(() =>
                        {
                            SysWarnGUI ss = new SysWarnGUI();
                            Window parentWindow = Window.GetWindow(this);
                            if (parentWindow != null)
                            {
                                ss.Owner = parentWindow;
                            }
                            ss.tbTitle.Text = "错误提示";
                            ss.tbMsg.Text = "导出失败";
                            ss.ShowDialog();
                        }));
                    }
                    else
                    {
                        Dispatcher.Invoke(new Action(() =>
                        {
                            SysWarnGUI mb = new SysWarnGUI();
                            Window parentWindow = Window.GetWindow(this);
                            if (parentWindow != null)
                            {
                                mb.Owner = parentWindow;
                            }
                            mb.tbTitle.Text = "提示";
                            mb.tbMsg.Text = "文件导出成功";
                            mb.ShowDialog();
                        }));
                    }

                });

            }

        }
        private void ExportMultiple()
        {
            bool IsTransaction = false;
            try
            {
                // The ExcelHelper flag is false only when the deal tab is checked, and true for
                // the offer tab and any other state. The template in dtDetails then sets which
                // columns the export has.
                ExcelHelper excel;
                if (rbBillOffer.IsChecked == true)
                {
                    excel = new ExcelHelper(true);
                }
                else if (rbTransaction.IsChecked == true)
                {
                    excel = new ExcelHelper(false);
                }
                else
                {
                    excel = new ExcelHelper(true);
                }
                DataTable dt = new DataTable();
                // Clone copies the column layout and constraints of dtDetails but none of its
                // rows. AddRow looks rows up with Rows.Find, which needs whatever primary key this
                // carries over.
                dt = excel.dtDetails.Clone();
                DateTime e = DateTime.Now;
                if (rbBillOffer.IsChecked == true)
                {
                    if (DefaultOfferList != null && DefaultOfferList.Count > 0)
                    {
                        foreach (RalmetecBrokerBillOffer offer in DefaultOfferList)
                        {
                            if (offer.OfferDetails.Count > 0)
                            {
                                foreach (RalmetecBrokerBillOfferdetail item in offer.OfferDetails)
                                {
                                    if (item.IsToExport == true)
                                    {
                                        // Offer-level values (remark, bank code, broker name,
                                        // trader) are written onto each ticked detail before the
                                        // row is built. AddRow fills columns only from detail
                                        // properties, so this is how they reach the sheet. These
                                        // are the live detail objects in the list.
                                        item.Remark = offer.Remark;
                                        item.Bankcode = offer.Bankcode;
                                        item.Brokername = offer.Brokername;
                                        item.Bankcode = offer.Bankcode;
                                        item.Trader = offer.Trader;
                                        // A detail whose Id is already in the table overwrites
                                        // that row rather than adding a second one. AddRow's
                                        // return value is not used here.
                                        AddRow(item, dt);
                                    }
                                }
                            }
                        }
                    }
                }
                else if (rbTransaction.IsChecked == true)
                {
                    if (TransOfferList != null && TransOfferList.Count > 0)
                    {
                        foreach (RalmetecBrokerBillOffer offer in TransOfferList)
                        {
                            if (offer.OfferDetails.Count > 0)
                            {
                                foreach (RalmetecBrokerBillOfferdetail item in offer.OfferDetails)
                                {
                                    if (item.IsToExport == true)
                                    {
                                        // These are the same offer-to-detail copies as in the
                                        // offer branch, made for the deal list.
                                        item.Remark = offer.Remark;
                                        item.Bankcode = offer.Bankcode;
                                        item.Brokername = offer.Brokername;
                                        item.Bankcode = offer.Bankcode;
                                        item.Trader = offer.Trader;
                                        AddRow(item, dt);
                                    }
                                }
                            }
                        }
                        IsTransaction = true;
                    }
                }
                // An empty table means no bill was ticked in the scanned list. The user is then
                // warned instead of being asked for a file.
                if (dt.Rows.Count > 0)
                {
                    SaveFileDialog saveFileDialog = new SaveFileDialog();
                    saveFileDialog.Filter = "Excel(*.XLSX)|*.xlsx";
                    bool? result = saveFileDialog.ShowDialog();
                    // ShowDialog returns true only when the user confirms a file name. Cancelling
                    // writes nothing and shows no message.
                    if (result.Value)
                    {
                        try
                        {
                            // The file is written on a pool thread, so the UI stays usable during
                            // a large export. The worker captures excel, dt and the dialog.
                            ThreadPool.QueueUserWorkItem(o =>
                            {
                                // When BillType is "2", the ExportSingle overload writes the file
                                // and reports success or failure in a dialog. For any other type,
                                // ExportToExcel writes the file and no message is shown.
                                if (excel.BillType == "2")
                                {
                                    ExportSingle(excel, dt, saveFileDialog);
                                }
                                else
                                {
                                    excel.ExportToExcel(saveFileDialog.FileName, dt);
                                }
                            });
                        }
                        catch (Exception oe)
                        {
                            Dispatcher.Invoke(new Action(() =>
                            {
                                SysWarnGUI ss = new SysWarnGUI();
                                Window parentWindow = Window.GetWindow(this);
                                if (parentWindow != null)
                                {
                                    ss.Owner = parentWindow;
                                }
                                ss.tbTitle.Text = "错误提示";
                                ss.tbMsg.Text = "导出失败";
                                ss.ShowDialog();
                            }));
                            LogHelper.Error(oe);
                        }
                    }
                }
                else
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        SysWarnGUI sys = new SysWarnGUI();
                        Window parentWindow = Window.GetWindow(this);
                        if (parentWindow != null)
                        {
                            sys.Owner = parentWindow;
                        }
                        sys.tbTitle.Text = "错误提示";
                        sys.tbMsg.Text = "请选中要导出的数据";
                        sys.ShowDialog();
                    }));
                }

            }
            catch (Exception oe)
            {
                // The outer catch logs anything thrown while building the table or asking for the
                // file, and shows the user nothing.
                LogHelper.Error(oe);
            }
        }

        /// <summary>
        /// 导入
        /// </summary>
        private void btnImport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The dialog accepts a single .xlsx file and opens on the desktop folder.
                OpenFileDialog openExcelDialog = new OpenFileDialog();
                openExcelDialog.Filter = "Excel(*.XLSX)|*.xlsx";
                openExcelDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                openExcelDialog.Multiselect = false;
                if (openExcelDialog.ShowDialog() == true)
                {
                    // Reading the workbook and sending offers both happen on a pool thread.
                    // excelName is a shared field assigned from this thread.
                    ThreadPool.QueueUserWorkItem(delegate
                    {
                        var strFileName = openExcelDialog.FileName;
                        excelName = Path.GetFileName(strFileName);
                        int type = 0;
                        // ReadExcelToDataTable also reports a status through type. It is read only
                        // in the no-usable-data branch below to choose between its two messages.
                        DataTable dt = ExcelHelper.Instance.ReadExcelToDataTable(strFileName, null, out type);
                        // Import needs at least one row and an Offerid column, because rows are
                        // grouped by offer id to build the offers.
                        if (dt != null && dt.Rows != null && dt.Rows.Count > 0 && dt.Columns.Contains("Offerid"))
                        {
                            var groupDetails = dt.AsEnumerable().GroupBy(t => t.Field<string>("Offerid")).Count();
                            // Each Offerid group becomes one offer, with Action "3" and the
                            // group's rows as its details. Example: rows with offer ids A, A, B
                            // give two server calls, the first with two details and the second
                            // with one.
                            var groupDetails1 = dt.AsEnumerable().GroupBy(t => t.Field<string>("Offerid")).ToList();
                            Console.WriteLine(groupDetails1);
                            Dictionary<string, RalmetecBrokerBillOffer> DuplicateOfferList = new Dictionary<string, RalmetecBrokerBillOffer>();
                            foreach (var offergroup in groupDetails1)
                            {
                                RalmetecBrokerBillOffer importProp = new RalmetecBrokerBillOffer();
                                importProp.Id = offergroup.Key;
                                importProp.Action = "3";
                                ObservableCollection<RalmetecBrokerBillOfferdetail> DetailsList = new ObservableCollection<RalmetecBrokerBillOfferdetail>();
                                IList<DataRow> borrowInfoG = offergroup.ToList<DataRow>();
                                foreach (DataRow dr in borrowInfoG)
                                {
                                    RalmetecBrokerBillOfferdetail bill = new RalmetecBrokerBillOfferdetail();
                                    // Each field is copied only when its column exists, so a sheet
                                    // with no Drawee column leaves Drawee at its default. Values
                                    // are taken with ToString, so an empty cell (DBNull) becomes
                                    // an empty string.
                                    if (dt.Columns.Contains("Billid"))
                                    {
                                        bill.Billid = dr["Billid"].ToString();
                                    }
                                    if (dt.Columns.Contains("Issuedate"))
                                    {
                                        bill.Issuedate = dr["Issuedate"].ToString();
                                    }
                                    if (dt.Columns.Contains("Maturitydate"))
                                    {
                                        bill.Maturitydate = dr["Maturitydate"].ToString();
                                    }
                                    if (dt.Columns.Contains("Pay"))
                                    {
                                        bill.Pay = dr["Pay"].ToString();
                                    }
                                    if (dt.Columns.Contains("Profit"))
                                    {
                                        // Profit is the only parsed field. An empty or unparsable
                                        // cell becomes 0 instead of stopping the import.
                                        bill.Profit = decimal.TryParse(dr["Profit"].ToString(), out decimal profit) ? profit : 0;
                                    }
                                    if (dt.Columns.Contains("Qty"))
                                    {
                                        bill.Qty = dr["Qty"].ToString();
                                    }
                                    if (dt.Columns.Contains("Drawee"))
                                    {
                                        bill.Drawee = dr["Drawee"].ToString();
                                    }
                                    if (dt.Columns.Contains("Payee"))
                                    {
                                        bill.Payee = dr["Payee"].ToString();
                                    }
                                    if (dt.Columns.Contains("Acceptbank"))
                                    {
                                        bill.Acceptbank = dr["Acceptbank"].ToString();
                                    }
                                    if (dt.Columns.Contains("Acceptbanknum"))
                                    {
                                        bill.Acceptbanknum = dr["Acceptbanknum"].ToString();
                                    }
                                    if (dt.Columns.Contains("Directbank"))
                                    {
                                        bill.Directbank = dr["Directbank"].ToString();
                                    }
                                    if (dt.Columns.Contains("Directbanknum"))
                                    {
                                        bill.Directbanknum = dr["Directbanknum"].ToString();
                                    }
                                    if (dt.Columns.Contains("Adjust"))
                                    {
                                        bill.Adjust = dr["Adjust"].ToString();
                                    }
                                    // This test always passes, because the outer check required an
                                    // Offerid column. That is why the detail is added to the list
                                    // inside it.
                                    if (dt.Columns.Contains("Offerid"))
                                    {
                                        bill.Offerid = dr["Offerid"].ToString();
                                        DetailsList.Add(bill);
                                    }
                                }
                                importProp.OfferDetails = DetailsList;
                                // Groups are sent one at a time, synchronously. A failed group
                                // shows an error dialog, and Dispatcher.Invoke blocks the worker
                                // until that dialog is closed; the loop then goes on to the next
                                // group.
                                if (importProp.OfferDetails.Count > 0)
                                {
                                    BillOfferReply reply = BillCEDASvr.Instance.addOrUpdateOffer(importProp);
                                    if (reply != null && "0000".Equals(reply.Code))
                                    {
                                        RalmetecBrokerBillOffer oldPropItem = new RalmetecBrokerBillOffer();
                                        // The cached offer is dropped only when its cached detail
                                        // count equals the number of imported rows. Example: 3
                                        // cached details and 3 rows remove it, while 2 rows leave
                                        // it in the cache.
                                        if (OldDefaultOfferDic.ContainsKey(importProp.Id))
                                        {
                                            if (OldDefaultOfferDic.TryGetValue(importProp.Id, out oldPropItem))
                                            {
                                                if (oldPropItem.OfferDetails.Count == importProp.OfferDetails.Count)
                                                {
                                                    OldDefaultOfferDic.Remove(importProp.Id);
                                                }
                                            }
                                        }
                                        foreach (RalmetecBrokerBillOfferdetail it in importProp.OfferDetails)
                                        {
                                            // Imported details are built from spreadsheet columns
                                            // and never get an Id assigned here. This lookup
                                            // therefore uses whatever default Id
                                            // RalmetecBrokerBillOfferdetail has.
                                            if (OldDefaultDetailsDic.ContainsKey(it.Id))
                                            {
                                                OldDefaultDetailsDic.Remove(it.Id);

                                            }
                                        }
                                        continue;
                                    }
                                    else
                                    {
                                        Dispatcher.Invoke(new Action(() =>
                                        {
                                            SysWarnGUI ss = new SysWarnGUI();
                                            Window parentWindow = Window.GetWindow(this);
                                            if (parentWindow != null)
                                            {
                                                ss.Owner = parentWindow;
                                            }
                                            ss.tbTitle.Text = "错误提示";
                                            // The null-conditional keeps the error dialog working
                                            // when the server returned no reply; the message then
                                            // has an empty suffix.
                                            ss.tbMsg.Text = "数据出错:" + reply?.Msg;
                                            ss.ShowDialog();
                                        }));
                                    }
                                }
                            }
                        }
                        else
                        {
                            // This is reached when no table came back, the table had no rows, or
                            // it had no Offerid column.
                            Dispatcher.Invoke(new Action(() =>
                            {
                                SysWarnGUI ss = new SysWarnGUI();
                                Window parentWindow = Window.GetWindow(this);
                                if (parentWindow != null)
                                {
                                    ss.Owner = parentWindow;
                                }
                                ss.tbTitle.Text = "错误提示";

                                /*
                                 * 用于确定数据不一致的状态 
                                 * 0表示无结果，99表示多个sheet页数据格式不一样，都不符合
                                 */
                                if (type == 99)
                                {
                                    ss.tbMsg.Text = "多个sheet格式不一致";
                                }
                                else
                                {
                                    ss.tbMsg.Text = "未识别到有效数据";
                                }

                                ss.ShowDialog();
                            }));
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }

        /// <summary>
        /// 删除
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // btnDeleteList is shared with DeleteDetails, which runs later from the confirmation
            // dialog. It is rebuilt from scratch on every click so earlier selections are not
            // resent.
            btnDeleteList.Clear();
            if (rbBillOffer.IsChecked == true)//票面报价
            {
                if (DefaultOfferList != null && DefaultOfferList.Count > 0)
                {
                    foreach (var item in DefaultOfferList)
                    {
                        if (item.OfferDetails.Count > 0)
                        {
                            // toEditOffer returns an offer holding only the ticked bills. Offers
                            // with none ticked are skipped by the count check that follows.
                            RalmetecBrokerBillOffer deleteProp = toEditOffer(item);
                            if (deleteProp.OfferDetails.Count > 0)
                            {
                                btnDeleteList.Add(deleteProp);
                            }
                        }
                    }
                }
            }
            else if(rbTransaction.IsChecked == true)
            {
                if (TransOfferList != null && TransOfferList.Count > 0)
                {
                    foreach (var item in TransOfferList)
                    {
                        if (item.OfferDetails.Count > 0)
                        {
                            // The deal tab builds the same trimmed copies from TransOfferList.
                            RalmetecBrokerBillOffer deleteProp = toEditOffer(item);
                            if (deleteProp.OfferDetails.Count > 0)
                            {
                                btnDeleteList.Add(deleteProp);
                            }
                        }
                    }
                }
            }


            // The confirmation is modeless (Show, not ShowDialog). DeleteDetails runs from its MOK
            // event and reads btnDeleteList and the checked tab as they are at that moment.
            if (btnDeleteList.Count > 0)
            {
                MessageBoxGUI messageBoxGUI = new MessageBoxGUI();
                messageBoxGUI.setWarnMsg("确认删除票据?");
                // Each click creates a new MessageBoxGUI, so the MOK and MClosed handlers are
                // attached once per dialog and never pile up.
                messageBoxGUI.MOK += DeleteDetails;
                messageBoxGUI.MClosed += MessageBoxGUI_MClosed;
                Window parentWindow = Window.GetWindow(this);
                // When the control is not hosted in a window, the dialog is owned by the
                // application's main window instead.
                if (parentWindow == null)
                {
                    messageBoxGUI.Owner = Application.Current.MainWindow;
                }
                else
                {
                    messageBoxGUI.Owner = parentWindow;
                }
                messageBoxGUI.Show();
            }
            else
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    SysWarnGUI ss = new SysWarnGUI();
                    Window parentWindow = Window.GetWindow(this);
                    if (parentWindow != null)
                    {
                        ss.Owner = parentWindow;
                    }
                    ss.tbTitle.Text = "提示";
                    ss.tbMsg.Text = "请选择要删除的票据";
                    ss.ShowDialog();
                }));
            }
        }
        /// <summary>
        /// 删除
        /// </summary>
        private void DeleteDetails()
        {
            try
            {
                // The tab is checked again when OK is pressed, not when the list was built. The
                // offer tab updates the OldDefault caches and the deal tab the OldTrans caches.
                // Any other tab sends nothing, and the finally block still clears the list.
                if (rbBillOffer.IsChecked == true)//票面报价
                {
                    if (btnDeleteList != null && btnDeleteList.Count > 0)
                    {
                        foreach (var item in btnDeleteList)
                        {
                            if (item.OfferDetails.Count > 0)
                            {
                                // Each trimmed offer is sent with Action "4" and only its ticked
                                // details. This is one synchronous server call per offer, made on
                                // the thread that raised MOK.
                                item.Action = "4";
                                BillOfferReply reply = BillCEDASvr.Instance.addOrUpdateOffer(item);
                                if (reply != null && "0000".Equals(reply.Code))
                                {
                                    RalmetecBrokerBillOffer oldPropItem = new RalmetecBrokerBillOffer();
                                    // As in the import, the cached offer is removed only when the
                                    // count of deleted details equals its cached count. Each
                                    // deleted detail is also removed from the details cache by Id.
                                    if (OldDefaultOfferDic.ContainsKey(item.Id))
                                    {
                                        if (OldDefaultOfferDic.TryGetValue(item.Id, out oldPropItem))
                                        {
                                            if (oldPropItem.OfferDetails.Count == item.OfferDetails.Count)
                                            {
                                                OldDefaultOfferDic.Remove(item.Id);
                                            }
                                        }
                                    }
                                    foreach (RalmetecBrokerBillOfferdetail it in item.OfferDetails)
                                    {
                                        if (OldDefaultDetailsDic.ContainsKey(it.Id))
                                        {
                                            OldDefaultDetailsDic.Remove(it.Id);
                                        }
                                    }
                                }
                                else
                                {
                                    Dispatcher.Invoke(new Action(() =>
                                    {
                                        SysWarnGUI ss = new SysWarnGUI();
                                        Window parentWindow = Window.GetWindow(this);
                                        if (parentWindow != null)
                                        {
                                            ss.Owner = parentWindow;
                                        }
                                        ss.tbTitle.Text = "错误提示";
                                        // A failed offer shows its own dialog, and the loop
                                        // continues with the remaining offers.
                                        ss.tbMsg.Text = "票据删除失败:" + reply?.Msg;
                                        ss.ShowDialog();
                                    }));
                                }
                            }
                        }
                    }
                }
                else if (rbTransaction.IsChecked == true)//成交
                {
                    if (btnDeleteList != null && btnDeleteList.Count > 0)
                    {
                        foreach (var item in btnDeleteList)
                        {
                            if (item.OfferDetails.Count > 0)
                            {
                                item.Action = "4";
                                BillOfferReply reply = BillCEDASvr.Instance.addOrUpdateOffer(item);
                                if (reply != null && "0000".Equals(reply.Code))
                                {
                                    RalmetecBrokerBillOffer oldPropItem = new RalmetecBrokerBillOffer();
                                    // The deal tab applies the same count rule to the deal caches.
                                    if (OldTransOfferDic.ContainsKey(item.Id))
                                    {
                                        if (OldTransOfferDic.TryGetValue(item.Id, out oldPropItem))
                                        {
                                            if (oldPropItem.OfferDetails.Count == item.OfferDetails.Count)
                                            {
                                                OldTransOfferDic.Remove(item.Id);
                                            }
                                        }
                                    }
                                    foreach (RalmetecBrokerBillOfferdetail it in item.OfferDetails)
                                    {
                                        if (OldTransDetailsDic.ContainsKey(it.Id))
                                        {
                                            OldTransDetailsDic.Remove(it.Id);
                                        }
                                    }
                                }
                                else
                                {
                                    Dispatcher.Invoke(new Action(() =>
                                    {
                                        SysWarnGUI ss = new SysWarnGUI();
                                        Window parentWindow = Window.GetWindow(this);
                                        if (parentWindow != null)
                                        {
                                            ss.Owner = parentWindow;
                                        }
                                        ss.tbTitle.Text = "错误提示";
                                        ss.tbMsg.Text = "票据删除失败:" + reply?.Msg;
                                        ss.ShowDialog();
                                    }));
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
            finally
            {
                // The finally block clears the list after success, failure or an exception.
                // Pressing OK again, or a later click, therefore cannot resend these offers.
                btnDeleteList.Clear();
            }
        }

        private void MessageBoxGUI_MClosed()
        {
        }

        /// <summary>
        /// 成交（报价视图：录入勾选票据的成交）/ 取消成交（成交视图）
        /// </summary>
        private void btnDeal_Click(object sender, RoutedEventArgs e)
        {
            // isOffer chooses both the source list and the action. On the offer tab the deal-entry
            // window opens; any other checked tab leads to the cancel-deal confirmation.
            bool isOffer = rbBillOffer.IsChecked == true;
            CollectTicked(isOffer ? DefaultOfferList : TransOfferList, btnDeallist);
            // When nothing is ticked the click returns quietly, with no warning like the one the
            // delete button shows.
            if (btnDeallist.Count == 0)
            {
                return;
            }
            if (isOffer)
            {
                // The deal entry takes one offer: the first one with ticked bills.
                bool isNew;
                // CreateInstrance reports through isNew whether it built a new window. An existing
                // window is brought forward with Activate instead of a second one being opened.
                var view = ClinchADealTheEntryWin.CreateInstrance(btnDeallist[0], btnDeallist[0].OfferDetails, out isNew);
                if (isNew)
                    view.Show();
                else
                    view.Activate();
            }
            else
            {
                // Cancelling a deal uses the same restore path as rollback: after confirmation,
                // each ticked deal offer goes through PubMethod.RestoreDetails.
                ConfirmRestore("确认取消成交?", "取消成交失败:", btnDeallist);
            }
        }

        /// <summary>
        /// 撤回：已删除视图中勾选的票据回到报价
        /// </summary>
        private void btnRollback_Click(object sender, RoutedEventArgs e)
        {
            // Rollback collects from DeleteOfferList into RollbackList. ConfirmRestore clears that
            // list once the restore has run, and when nothing is ticked no dialog appears.
            CollectTicked(DeleteOfferList, RollbackList);
            if (RollbackList.Count > 0)
            {
                ConfirmRestore("确认撤回票据?", "票据撤回失败:", RollbackList);
            }
        }

        /// <summary>
        /// into 换成 offers 中有勾选票据的报价，各只带其勾选的票据
        /// </summary>
        private void CollectTicked(IEnumerable<RalmetecBrokerBillOffer> offers, List<RalmetecBrokerBillOffer> into)
        {
            // The target list is cleared and refilled in place rather than replaced, because
            // callers and the confirmation handler keep references to these shared lists.
            into.Clear();
            // Example: offer A with 2 of its 3 bills ticked and offer B with none give a list
            // holding one copy of A with 2 details.
            into.AddRange(offers.Select(toEditOffer).Where(o => o.OfferDetails.Count > 0));
        }

        /// <summary>
        /// 确认后把 offers 中勾选的票据放回报价；回复不是 0000 时提示错误
        /// </summary>
        private void ConfirmRestore(string question, string failure, List<RalmetecBrokerBillOffer> offers)
        {
            MessageBoxGUI messageBoxGUI = new MessageBoxGUI();
            messageBoxGUI.setWarnMsg(question);
            // The handler captures the offers list by reference, so whatever the list holds when
            // OK is pressed is restored. Each offer is one synchronous RestoreDetails call, and a
            // failure shows a dialog without stopping the loop.
            messageBoxGUI.MOK += () =>
            {
                foreach (var item in offers)
                {
                    BillOfferReply reply = PubMethod.RestoreDetails(item);
                    if (reply == null || !"0000".Equals(reply.Code))
                    {
                        Dispatcher.Invoke(new Action(() =>
                        {
                            SysWarnGUI ss = new SysWarnGUI();
                            // GetWindow returns null when the control is not hosted in a window.
                            // The dialog then has no owner, unlike the confirmation, which falls
                            // back to the main window.
                            ss.Owner = Window.GetWindow(this);
                            ss.tbTitle.Text = "错误提示";
                            ss.tbMsg.Text = failure + reply?.Msg;
                            ss.ShowDialog();
                        }));
                    }
                }
                // The list is emptied after every attempt, whether the calls succeeded or failed,
                // so the next CollectTicked starts from nothing.
                offers.Clear();
            };
            // The confirmation is owned by the hosting window, or by the application's main window
            // when the control has none.
            messageBoxGUI.Owner = Window.GetWindow(this) ?? Application.Current.MainWindow;
            messageBoxGUI.Show();
        }

        /// <summary>
        /// 交易记录
        /// </summary>
        private void rbTransaction_Click(object sender, RoutedEventArgs e)
        {
            // As with the other tabs, choosing the current tab again does nothing.
            if (tabControl.SelectedIndex == 1)
                return;
            else
                tabControl.SelectedIndex = 1;
            btnExport.Visibility = Visibility.Visible;
            // The deal tab hides Add and shows Edit and the my-deals checkbox. It hides the
            // grouping label, group list, group text and settings button, and collapses grouping
            // column 1 of gdDatas to zero width.
            btnAdd.Visibility = Visibility.Hidden;
            btnDelete.Visibility = Visibility.Visible;
            btnDeal.Visibility = Visibility.Visible;
            btnDeal.Content = "取消成交";
            btnRollback.Visibility = Visibility.Hidden;
            cbMyDeal.Visibility = Visibility.Visible;
            btnEdit.Visibility = Visibility.Visible;
            lbCreditGrouping.Visibility = Visibility.Hidden;
            gdDatas.ColumnDefinitions[1].Width = new GridLength(0);
            btnGroupList.Visibility = Visibility.Hidden;
            tbGroup.Visibility = Visibility.Hidden;
            btnSetting.Visibility = Visibility.Hidden;
            clearControl();
            if (status)
            {
                rbStatus = false;
                bool myDealsOnly = false;
                // isclearCheck is set only by this tab handler, and always before refreshData
                // runs.
                isclearCheck = true;
                if (rbTransaction != null && cbMyDeal != null)
                {
                    // myDealsOnly becomes true only when the deal tab and the my-deals checkbox
                    // are both checked, which limits refreshData to the user's own deals.
                    if (rbTransaction.IsChecked == true && cbMyDeal.IsChecked == true)
                    {
                        myDealsOnly = true;
                    }
                }
                refreshData(myDealsOnly);
            }
        }

        /// <summary>
        /// 回滚票据
        /// </summary>
        private void rbDelete_Click(object sender, RoutedEventArgs e)
        {
            if (tabControl.SelectedIndex == 2)
                return;
            else
                tabControl.SelectedIndex = 2;

            // The deleted tab leaves Rollback as the only visible action button and hides the
            // grouping controls, as the deal tab does.
            btnAdd.Visibility = Visibility.Hidden;
            btnExport.Visibility = Visibility.Hidden;
            btnDelete.Visibility = Visibility.Hidden;
            btnDeal.Visibility = Visibility.Hidden;
            btnRollback.Visibility = Visibility.Visible;
            cbMyDeal.Visibility = Visibility.Hidden;
            btnEdit.Visibility = Visibility.Hidden;
            lbCreditGrouping.Visibility = Visibility.Hidden;
            gdDatas.ColumnDefinitions[1].Width = new GridLength(0);
            btnGroupList.Visibility = Visibility.Hidden;
            tbGroup.Visibility = Visibility.Hidden;
            btnSetting.Visibility = Visibility.Hidden;
            clearControl();
            if (status)
            {
                rbStatus = false;
                bool myDealsOnly = false;
                if (rbTransaction != null && cbMyDeal != null)
                {
                    if (rbTransaction.IsChecked == true && cbMyDeal.IsChecked == true)
                    {
                        myDealsOnly = true;
                    }
                }
                refreshData(myDealsOnly);
            }
        }

        /// <summary>
        /// Writes a ticked bill into the export table, column by column as ExcelHelper.dtDetails
        /// names them: a column takes the bill's value of the same name (Traders its trader), Qty
        /// in 元. A row with the same Id is overwritten; returns whether it was there.
        /// </summary>
        private bool AddRow(RalmetecBrokerBillOfferdetail detail, DataTable dt)
        {
            // The lock on the row collection's SyncRoot makes the find, fill and add steps run as
            // one unit for any caller locking the same table.
            lock (dt.Rows.SyncRoot)
            {
                // Find searches the table's primary key for detail.Id and returns null when there
                // is no such row.
                DataRow row = dt.Rows.Find(detail.Id);
                bool isExist = row != null;
                row = row ?? dt.NewRow();
                foreach (DataColumn column in dt.Columns)
                {
                    // Columns are matched to detail properties by name through reflection, with
                    // "Traders" mapped to Trader. A column with no matching property is left
                    // untouched, which means empty for a new row.
                    var property = typeof(RalmetecBrokerBillOfferdetail).GetProperty(column.ColumnName == "Traders" ? "Trader" : column.ColumnName);
                    if (property != null)
                    {
                        // Convert.ToString turns a null property value into an empty string, so
                        // every matched cell holds a string.
                        row[column] = Convert.ToString(property.GetValue(detail));
                    }
                }
                // Qty is overwritten after the loop with QtyNum × 10000 to two decimals; for
                // example, QtyNum 1.5 gives "15000.00". The table must have a Qty column, or the
                // indexer throws.
                row["Qty"] = (detail.QtyNum * 10000).ToString("0.00");
                // A new row joins the table only after it is fully filled. An existing row has
                // already been updated in place.
                if (!isExist)
                {
                    dt.Rows.Add(row);
                }
                return isExist;
            }
        }

        /// <summary>
        /// 导出勾选的票据到选定的文件，并提示结果
        /// </summary>
        private void ExportSingle(ExcelHelper excel, DataTable dt, SaveFileDialog dialog)
        {
            // This runs on the pool thread queued by ExportMultiple. Only the result dialog is
            // marshalled to the UI thread, and the message depends on the bool that ExportToExcel
            // returns.
            string msg = excel.ExportToExcel(dialog.FileName, dt) ? "文件导出成功" : "导出失败";
            Dispatcher.Invoke(() =>
            {
                // Owner is null when the control is not hosted in a window, which leaves the
                // dialog unowned.
                SysWarnGUI warn = new SysWarnGUI { Owner = Window.GetWindow(this) };
                warn.tbTitle.Text = "提示";
                warn.tbMsg.Text = msg;
                warn.ShowDialog();
            });
        }

        /// <summary>
        /// A copy of the offer that carries only its ticked bills.
        /// </summary>
        private RalmetecBrokerBillOffer toEditOffer(RalmetecBrokerBillOffer po)
        {
            // Only OfferDetails is replaced on the offer from toOffer. It gets a new collection of
            // the IsToExport details in their original order, and it is empty when none are
            // ticked, which is why callers filter on the count.
            RalmetecBrokerBillOffer offer = toOffer(po);
            offer.OfferDetails = new ObservableCollection<RalmetecBrokerBillOfferdetail>(po.OfferDetails.Where(d => d.IsToExport));
            return offer;
        }

        /// <summary>
        /// 新增：询价中勾选的票据预约给该询价(BidId)
        /// </summary>
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            // The bidid field and the whole offer list are passed on unfiltered. Any choice of
            // ticked bills happens inside AddReservation.
            BillOfferHandler.Instance.AddReservation(bidid, DefaultOfferList);
        }

        /// <summary>
        /// 编辑：成交视图中选中的成交
        /// </summary>
        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            // Edit acts on the grid row that is selected, not on ticked bills. Nothing happens
            // when no row is selected or the selected item is not an offer.
            if (dgTransView.SelectedItem is RalmetecBrokerBillOffer offer)
            {
                bool isNew;
                // This follows the same single-window rule as the deal entry: an existing edit
                // window is activated rather than opened again.
                var view = EditBillWindow.CreateInstrance(offer, out isNew);
                if (isNew)
                    view.Show();
                else
                    view.Activate();
            }
        }
    }
}
