/*
 * Turns offer and offer-detail tables into offer objects with nested details, then registers each
 * offer in the list and dictionary of whichever tab radio button is checked. Expansion and export
 * checkmarks from a previous load are kept. The four date pickers write a maturity range and an
 * excluded-maturity range into all three query objects Defaultpo, Transpo and Deletepo, then call
 * refreshData, so the tabs share one set of filters. The tab buttons switch the page, choose which
 * action buttons show, clear the controls, and refresh only while status is true. Export copies
 * the checked details of DefaultOfferList through AddRow into an empty copy of the detail table
 * and writes it to an .xlsx file on a pool thread.
 */
using RALMETEC.Bill.Plugin.Model;
using RALMETEC.Bill.Plugin.Utils;
using RALMETEC.Common.Util;
using RALMETEC.Frame.UI;
using RALMETEC.Frame.Utils;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace RALMETEC.Bill.Plugin.Bill
{
    /// <summary>
    /// RALMETEC.Bill.Plugin  BillGUI.xaml 的交互逻辑
    /// </summary>
    public partial class BillGUI : UserControl
    {
        ///<summary>
        ///将DataTable转成list集合
        ///</summary>
        private List<RalmetecBrokerBillOffer> toOfferPo(DataTable dtOffer, DataTable dtDetails)
        {
            // Only offer rows with at least one matching detail row become offers; the rest are
            // neither returned nor registered. The returned list can hold an offer whose Id is
            // already in the tab dictionary, because only the dictionary and its list reject
            // duplicates.
            List<RalmetecBrokerBillOffer> offerls = new List<RalmetecBrokerBillOffer>();
            if (dtOffer.Rows.Count > 0)
            {
                foreach (DataRow dro in dtOffer.Rows)
                {
                    // Single quotes are doubled so an Id containing an apostrophe still forms a
                    // valid DataTable.Select expression, e.g. O'1 becomes 'O''1'.
                    DataRow[] dr1 = dtDetails.Select(string.Format("Offerid = '{0}'", dro["Id"].ToString().Replace("'", "''")));
                    if (dr1.Length == 0)
                    {
                        continue;
                    }
                    RalmetecBrokerBillOffer offerpo = new RalmetecBrokerBillOffer();
                    offerpo.Id = dro["Id"].ToString();
                    offerpo.Side = dro["Side"].ToString();
                    offerpo.Priority = dro["Priority"].ToString();
                    // Acceptbank holds comma-separated bank codes that are translated to names
                    // through bankDic, and unknown codes are dropped: "A,X,B" with only A and B
                    // known gives "nameA,nameB". If no code is known, Acceptbank keeps the
                    // object's default value and not the raw codes.
                    if (!string.IsNullOrEmpty(dro["Acceptbank"].ToString()))
                    {
                        string[] acceptbank = dro["Acceptbank"].ToString().Split(',');
                        if (acceptbank != null && acceptbank.Length > 0)
                        {
                            string acceptBankName = "";
                            for (int s = 0; s < acceptbank.Length; s++)
                            {
                                string bankname = "";
                                if (BillOfferHandler.Instance.bankDic.TryGetValue(acceptbank[s], out bankname))
                                {
                                    acceptBankName += bankname + ",";
                                }
                            }
                            if (!string.IsNullOrEmpty(acceptBankName))
                            {
                                // Removes the comma appended after the last name.
                                offerpo.Acceptbank = acceptBankName.Substring(0, acceptBankName.Length - 1);
                            }
                        }
                    }
                    else
                    {
                        // An empty column is copied through unchanged.
                        offerpo.Acceptbank = dro["Acceptbank"].ToString();
                    }
                    // Directbank goes through the same code-to-name translation as Acceptbank,
                    // with the same rule when no code is known.
                    if (!string.IsNullOrEmpty(dro["Directbank"].ToString()))
                    {
                        string[] directbank = dro["Directbank"].ToString().Split(',');
                        if (directbank != null && directbank.Length > 0)
                        {
                            string directBankName = "";
                            for (int d = 0; d < directbank.Length; d++)
                            {
                                string bankname = "";
                                if (BillOfferHandler.Instance.bankDic.TryGetValue(directbank[d], out bankname))
                                {
                                    directBankName += bankname + ",";
                                }
                            }
                            if (!string.IsNullOrEmpty(directBankName))
                            {
                                offerpo.Directbank = directBankName.Substring(0, directBankName.Length - 1);
                            }
                        }
                    }
                    else
                    {
                        offerpo.Directbank = dro["Directbank"].ToString();
                    }
                    offerpo.Maturitydate = dro["Maturitydate"].ToString();
                    offerpo.Maturitydate2 = dro["Maturitydate2"].ToString();
                    offerpo.Qty = dro["Qty"].ToString();
                    offerpo.Unit = dro["Unit"].ToString();
                    offerpo.Price = dro["Price"].ToString();
                    offerpo.Bankid = dro["Bankid"].ToString();
                    offerpo.Bankcode = dro["Bankcode"].ToString();
                    offerpo.Brokerid = dro["Brokerid"].ToString();
                    offerpo.Brokername = dro["Brokername"].ToString();
                    offerpo.Status = dro["Status"].ToString();
                    offerpo.Detailsflag = dro["Detailsflag"].ToString();
                    offerpo.Companyid = dro["Companyid"].ToString();
                    offerpo.Terminal = dro["Terminal"].ToString();
                    offerpo.Createtime = dro["Createtime"].ToString();
                    offerpo.Updatetime = dro["Updatetime"].ToString();
                    offerpo.Closeby = dro["Closeby"].ToString();
                    offerpo.Brokerip = dro["Brokerip"].ToString();
                    offerpo.QtyUnit = dro["QtyUnit"].ToString();
                    offerpo.Remark = dro["Remark"].ToString();

                    ObservableCollection<RalmetecBrokerBillOfferdetail> dtls = new ObservableCollection<RalmetecBrokerBillOfferdetail>();
                    // The previous object with this Id is looked up only in the dictionaries of
                    // the checked tab. When found, its expansion state replaces the table value,
                    // so a reload keeps rows the user had opened.
                    RalmetecBrokerBillOffer oldBillOffer = null;
                    if (rbBillOffer.IsChecked.Value && OldDefaultOfferDic.ContainsKey(offerpo.Id))
                    {
                        OldDefaultOfferDic.TryGetValue(offerpo.Id, out oldBillOffer);
                    }
                    else if (rbTransaction.IsChecked.Value && OldTransOfferDic.ContainsKey(offerpo.Id))
                    {
                        OldTransOfferDic.TryGetValue(offerpo.Id, out oldBillOffer);
                    }
                    else if (rbDelete.IsChecked.Value && OldDeleteOfferDic.ContainsKey(offerpo.Id))
                    {
                        OldDeleteOfferDic.TryGetValue(offerpo.Id, out oldBillOffer);
                    }

                    if (oldBillOffer != null)
                    {
                        offerpo.IsExpanded = oldBillOffer.IsExpanded;
                    }
                    else
                    {
                        // The comparison is exact and case-sensitive, so "True" or "1" count as
                        // not expanded.
                        offerpo.IsExpanded = dro["IsExpanded"].ToString().Equals("true");
                    }
                    // i counts the details marked for export and is compared with the detail count
                    // below to set IsAllCheck.
                    int i = 0;
                    foreach (DataRow dr in dr1)
                    {
                        RalmetecBrokerBillOfferdetail dtl = new RalmetecBrokerBillOfferdetail();
                        dtl.Id = dr["Id"].ToString();
                        dtl.Offerid = dr["Offerid"].ToString();
                        dtl.Billid = dr["Billid"].ToString();
                        dtl.Issuedate = DateTimeHelper.Instance.ToDateTime(dr["Issuedate"].ToString());
                        dtl.Acceptbank = dr["Acceptbank"].ToString();
                        dtl.Directbank = dr["Directbank"].ToString();
                        dtl.Acceptbankid = dr["Acceptbankid"].ToString();
                        dtl.Directbankid = dr["Directbankid"].ToString();
                        dtl.Maturitydate = DateTimeHelper.Instance.ToDateTime(dr["Maturitydate"].ToString());
                        dtl.Drawee = dr["Drawee"].ToString();
                        dtl.Payee = dr["Payee"].ToString();
                        dtl.Draweeinstid = dr["Draweeinstid"].ToString();
                        dtl.Payeeinstid = dr["Payeeinstid"].ToString();
                        dtl.Acceptbanknum = dr["Acceptbanknum"].ToString();
                        dtl.Directbanknum = dr["Directbanknum"].ToString();
                        dtl.Adjust = dr["Adjust"].ToString();
                        dtl.Qty = dr["Qty"].ToString();
                        dtl.Brokerid = dr["Brokerid"].ToString();
                        dtl.Brokername = dr["Brokername"].ToString();
                        dtl.Status = dr["Status"].ToString();
                        dtl.Companyid = dr["Companyid"].ToString();
                        dtl.Terminal = dr["Terminal"].ToString();
                        dtl.Createtime = dr["Createtime"].ToString();
                        dtl.Updatetime = dr["Updatetime"].ToString();
                        dtl.Closeby = dr["Closeby"].ToString();
                        dtl.Brokerip = dr["Brokerip"].ToString();
                        dtl.Acceptbanktype = dr["Acceptbanktype"].ToString();
                        dtl.Directbanktype = dr["Directbanktype"].ToString();
                        RalmetecBrokerBillOfferdetail oldBillDtl = null;
                        // Detail checkmarks follow the same rule as offer expansion, keyed by
                        // detail Id in the checked tab's detail dictionary.
                        if (rbBillOffer.IsChecked.Value && OldDefaultDetailsDic.ContainsKey(dtl.Id))
                        {
                            OldDefaultDetailsDic.TryGetValue(dtl.Id, out oldBillDtl);
                        }
                        else if (rbTransaction.IsChecked.Value && OldTransDetailsDic.ContainsKey(dtl.Id))
                        {
                            OldTransDetailsDic.TryGetValue(dtl.Id, out oldBillDtl);
                        }
                        else if (rbDelete.IsChecked.Value && OldDeleteDetailsDic.ContainsKey(dtl.Id))
                        {
                            OldDeleteDetailsDic.TryGetValue(dtl.Id, out oldBillDtl);
                        }
                        if (oldBillDtl != null)
                        {
                            dtl.IsToExport = oldBillDtl.IsToExport;
                        }
                        else
                        {
                            // As with IsExpanded, only the exact text "true" marks a detail for
                            // export.
                            dtl.IsToExport = dr["IsToExport"].ToString().Equals("true");
                        }

                        // decimal.Parse throws on an empty or non-numeric QtyCal, which stops the
                        // whole conversion at this offer.
                        dtl.QtyNum = decimal.Parse(dr["QtyCal"].ToString());
                        dtls.Add(dtl);
                        if (dtl.IsToExport)
                        {
                            i++;
                        }
                    }
                    offerpo.OfferDetails = dtls;
                    // Every offer kept here has at least one detail, so IsAllCheck is true only
                    // when all of them are checked, e.g. 3 details with 2 checked gives false.
                    if (offerpo.OfferDetails.Count == i)
                    {
                        offerpo.IsAllCheck = true;
                    }
                    else
                    {
                        offerpo.IsAllCheck = false;
                    }
                    offerls.Add(offerpo);
                    // When an Id is already registered, the earlier object stays in the tab list
                    // and dictionary, and this new offerpo appears only in the returned list.
                    if (rbBillOffer.IsChecked.Value)
                    {
                        if (!DefaultOfferDic.ContainsKey(offerpo.Id))
                        {
                            DefaultOfferList.Add(offerpo);
                            DefaultOfferDic.Add(offerpo.Id, offerpo);
                        }
                    }
                    else if (rbTransaction.IsChecked.Value)
                    {
                        if (!TransOfferDic.ContainsKey(offerpo.Id))
                        {
                            TransOfferList.Add(offerpo);
                            TransOfferDic.Add(offerpo.Id, offerpo);
                        }
                    }
                    else if (rbDelete.IsChecked.Value)
                    {
                        if (!DeleteOfferDic.ContainsKey(offerpo.Id))
                        {
                            DeleteOfferList.Add(offerpo);
                            DeleteOfferDic.Add(offerpo.Id, offerpo);
                        }
                    }

                }
            }

            return offerls;
        }
        //=================================================================================
        #region 搜索事件
        //到期日查询条件改变
        private void dpMaturityDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            // Keeps start no later than end by moving the end picker up to the new start. Setting
            // the other picker raises its SelectedDateChanged, so its handler stores its value and
            // calls refreshData before this handler finishes.
            if (dpMaturityDate.SelectedDate != null && dpMaturityDateEnd.SelectedDate!=null)
            {
                if (dpMaturityDateEnd.SelectedDate.Value < dpMaturityDate.SelectedDate.Value)
                {
                    dpMaturityDateEnd.SelectedDate = dpMaturityDate.SelectedDate.Value;
                }
            }
            // A cleared picker stores null, which drops that bound from all three tabs' queries.
            Defaultpo.Maturitydate = dpMaturityDate.SelectedDate == null ? (DateTime?)null : dpMaturityDate.SelectedDate.Value;
            Transpo.Maturitydate = dpMaturityDate.SelectedDate == null ? (DateTime?)null : dpMaturityDate.SelectedDate.Value;
            Deletepo.Maturitydate = dpMaturityDate.SelectedDate == null ? (DateTime?)null : dpMaturityDate.SelectedDate.Value;
            refreshData();
        }

        //到期日截止查询条件改变
        private void dpMaturityDateEnd_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            // The mirror of the start handler: an end earlier than the start pulls the start back
            // to it, which also triggers the start handler.
            if (dpMaturityDate.SelectedDate != null && dpMaturityDateEnd.SelectedDate != null)
            {
                if (dpMaturityDateEnd.SelectedDate.Value < dpMaturityDate.SelectedDate.Value)
                {
                    dpMaturityDate.SelectedDate = dpMaturityDateEnd.SelectedDate.Value;
                }
            }
            // The end bound goes into Maturitydate2 of all three query objects.
            Defaultpo.Maturitydate2 = dpMaturityDateEnd.SelectedDate == null ? (DateTime?)null : dpMaturityDateEnd.SelectedDate.Value;
            Transpo.Maturitydate2 = dpMaturityDateEnd.SelectedDate == null ? (DateTime?)null : dpMaturityDateEnd.SelectedDate.Value;
            Deletepo.Maturitydate2 = dpMaturityDateEnd.SelectedDate == null ? (DateTime?)null : dpMaturityDateEnd.SelectedDate.Value;
            refreshData();
        }

        //不含到期日查询条件改变
        private void dpMatNotIncludeDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            // The excluded-maturity range keeps the same start-before-end rule, through its own
            // pair of pickers.
            if (dpMatNotIncludeDate.SelectedDate != null && dpMatNotIncludeDateEnd.SelectedDate != null)
            {
                if (dpMatNotIncludeDateEnd.SelectedDate.Value < dpMatNotIncludeDate.SelectedDate.Value)
                {
                    dpMatNotIncludeDateEnd.SelectedDate = dpMatNotIncludeDate.SelectedDate.Value;
                }
            }
            // Stored in NoIncMaturitydate, which is separate from the inclusive maturity range,
            // for all three tabs.
            Defaultpo.NoIncMaturitydate = dpMatNotIncludeDate.SelectedDate == null ? (DateTime?)null : dpMatNotIncludeDate.SelectedDate.Value;
            Transpo.NoIncMaturitydate = dpMatNotIncludeDate.SelectedDate == null ? (DateTime?)null : dpMatNotIncludeDate.SelectedDate.Value;
            Deletepo.NoIncMaturitydate = dpMatNotIncludeDate.SelectedDate == null ? (DateTime?)null : dpMatNotIncludeDate.SelectedDate.Value;
            refreshData();
        }

        //不含到期日截止查询条件改变
        private void dpMatNotIncludeDateEnd_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            // An end earlier than the excluded start pulls that start back, which triggers the
            // start handler and its refresh.
            if (dpMatNotIncludeDate.SelectedDate != null && dpMatNotIncludeDateEnd.SelectedDate != null)
            {
                if (dpMatNotIncludeDateEnd.SelectedDate.Value < dpMatNotIncludeDate.SelectedDate.Value)
                {
                    dpMatNotIncludeDate.SelectedDate = dpMatNotIncludeDateEnd.SelectedDate.Value;
                }
            }
            // The excluded end bound goes into NoIncMaturitydate2 of all three query objects.
            Defaultpo.NoIncMaturitydate2 = dpMatNotIncludeDateEnd.SelectedDate == null ? (DateTime?)null : dpMatNotIncludeDateEnd.SelectedDate.Value;
            Transpo.NoIncMaturitydate2 = dpMatNotIncludeDateEnd.SelectedDate == null ? (DateTime?)null : dpMatNotIncludeDateEnd.SelectedDate.Value;
            Deletepo.NoIncMaturitydate2 = dpMatNotIncludeDateEnd.SelectedDate == null ? (DateTime?)null : dpMatNotIncludeDateEnd.SelectedDate.Value;
            refreshData();
        }
        #endregion

        //===================================================================================== 
        #region Tab切换事件
        //票据报价
        private void rbBillOffer_Click(object sender, RoutedEventArgs e)
        {
            // The bill offer tab is page 0 and shows export, delete and deal. The deal button
            // reads "成交" here and "取消成交" on the transaction tab.
            tabControl.SelectedIndex = 0;
            btnExport.Visibility = Visibility.Visible;
            btnDelete.Visibility = Visibility.Visible;
            btnDeal.Visibility = Visibility.Visible;
            btnDeal.Content = "成交";
            btnImport.Visibility = Visibility.Hidden;
            btnRollback.Visibility = Visibility.Hidden;
            clearControl();
            // While status is false, only the UI switches and no data is loaded.
            if (status)
            {
                refreshData();
            }
        }
        //票据成交
        private void rbTransaction_Click(object sender, RoutedEventArgs e)
        {
            // The transaction tab is page 1. Import replaces export here, and the same deal button
            // is relabelled.
            tabControl.SelectedIndex = 1;
            btnExport.Visibility = Visibility.Hidden;
            btnImport.Visibility = Visibility.Visible;
            btnDelete.Visibility = Visibility.Visible;
            btnDeal.Visibility = Visibility.Visible;
            btnDeal.Content = "取消成交";
            btnRollback.Visibility = Visibility.Hidden;
            clearControl();
            if (status)
            {
                refreshData();
            }
        }
        //已删除
        private void rbDelete_Click(object sender, RoutedEventArgs e)
        {
            // The deleted tab is page 2 and hides every action except rollback.
            tabControl.SelectedIndex = 2;
            btnExport.Visibility = Visibility.Hidden;
            btnImport.Visibility = Visibility.Hidden;
            btnDelete.Visibility = Visibility.Hidden;
            btnDeal.Visibility = Visibility.Hidden;
            btnRollback.Visibility = Visibility.Visible;
            clearControl();
            if (status)
            {
                refreshData();
            }
        }
        #endregion

        //导出
        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            // Only DefaultOfferList is read, so the export always contains the bill offer tab's
            // checked details, the only tab on which this button is shown.
            SaveFileDialog saveFileDialog;
            try
            {
                DataTable dt = new DataTable();
                // Clone copies the columns and constraints but no rows. AddRow writes by column
                // position, so the column order of dtOfferDetails must match indexes 0 to 28.
                dt = BillOfferHandler.Instance.dtOfferDetails.Clone();

                if (DefaultOfferList != null && DefaultOfferList.Count > 0)
                {
                    foreach (RalmetecBrokerBillOffer idcbo in DefaultOfferList)
                    {
                        if (idcbo.OfferDetails.Count > 0)
                        {
                            foreach (RalmetecBrokerBillOfferdetail i in idcbo.OfferDetails)
                            {
                                // Unchecked details are skipped, so an offer contributes only the
                                // rows the user ticked.
                                if (!i.IsToExport)
                                {
                                    continue;
                                }
                                AddRow(i, dt);
                            }
                        }
                    }

                }
                // With nothing checked, no file dialog opens and the user gets a prompt instead.
                if (dt.Rows.Count > 0)
                {
                    saveFileDialog = new SaveFileDialog();
                    saveFileDialog.Filter = "Excel(*.XLSX)|*.xlsx";

                    // Cancelling the dialog returns false and nothing is written.
                    if ((bool)saveFileDialog.ShowDialog())
                    {
                        try
                        {
                            // The file is written on a pool thread, so this method returns before
                            // the export ends. A false result from ExportToExcel is sent back
                            // through Dispatcher.Invoke because the warning window must be built
                            // on the UI thread.
                            ThreadPool.QueueUserWorkItem((o) =>
                            {
                                if (!ExcelHelper.Instance.ExportToExcel(saveFileDialog.FileName, dt, false))
                                {
                                    this.Dispatcher.Invoke(() =>
                                    {
                                        SysWarnGUI syswarngui = new SysWarnGUI();
                                        Window win = Window.GetWindow(this);
                                        if (win != null)
                                        {
                                            syswarngui.Owner = win;
                                        }
                                        syswarngui.tbTitle.Text = "错误提示";
                                        syswarngui.tbMsg.Text = "导出失败";
                                        syswarngui.ShowDialog();
                                    });
                                }
                            });
                        }
                        catch (Exception ex)
                        {
                            // Reached only if queuing the work item throws. The worker's own
                            // failure is reported inside the lambda above.
                            this.Dispatcher.Invoke(() =>
                            {
                                SysWarnGUI syswarngui = new SysWarnGUI();
                                Window win = Window.GetWindow(this);
                                if (win != null)
                                {
                                    syswarngui.Owner = win;
                                }
                                syswarngui.tbTitle.Text = "错误提示";
                                syswarngui.tbMsg.Text = "导出失败";
                                syswarngui.ShowDialog();
                            });
                            LogHelper.Error(ex);
                        }

                    }
                }
                else
                {
                    // The click handler already runs on the UI thread, so Invoke runs this prompt
                    // synchronously.
                    this.Dispatcher.Invoke(() =>
                    {
                        SysWarnGUI syswarngui = new SysWarnGUI();
                        Window win = Window.GetWindow(this);
                        if (win != null)
                        {
                            syswarngui.Owner = win;
                        }
                        syswarngui.tbTitle.Text = "提示";
                        syswarngui.tbMsg.Text = "请选择导出的数据";
                        syswarngui.ShowDialog();
                    });
                }

            }
            catch (Exception ex)
            {
                // Failures while building the table are only logged and show no message to the
                // user.
                LogHelper.Error(ex);
            }
        }

        //添加一行数据到DataTable
        private bool AddRow(RalmetecBrokerBillOfferdetail i, DataTable dt)
        {
            // dtFormat is a shared field. Setting the pattern before parsing makes Maturitydate
            // read as year-month-day.
            dtFormat.ShortDatePattern = "yyyy-MM-dd";
            bool IsExist = false;
            // Locks the row collection so concurrent callers cannot add the same Id twice between
            // the Contains check and Add.
            lock (dt.Rows.SyncRoot)
            {
                // A fresh row is created even when the Id exists, and it is replaced by the found
                // row in that case.
                DataRow dr = dt.NewRow();

                // Rows.Contains and Rows.Find search by primary key, so the table needs one. An
                // existing row is overwritten in place, not duplicated.
                if (dt.Rows.Contains(i.Id))
                {
                    IsExist = true;
                    dr = dt.Rows.Find(i.Id);
                }
                dr[0] = i.Id;
                dr[1] = i.Offerid;
                dr[2] = i.Billid;
                dr[3] = i.Issuedate;
                dr[4] = i.Acceptbank;
                dr[5] = i.Directbank;
                dr[6] = i.Acceptbankid;
                dr[7] = i.Directbankid;
                if (!string.IsNullOrEmpty(i.Maturitydate))
                {
                    // With an empty Maturitydate, column 8 stays DBNull on a new row or keeps its
                    // old value on an existing one.
                    dr[8] = Convert.ToDateTime(i.Maturitydate, dtFormat);
                }
                dr[9] = i.Drawee;
                dr[10] = i.Payee;
                dr[11] = i.Draweeinstid;
                dr[12] = i.Payeeinstid;
                dr[13] = i.Acceptbanknum;
                dr[14] = i.Directbanknum;
                dr[15] = i.Adjust;
                if (!string.IsNullOrEmpty(i.Qty))
                {
                    // Qty is scaled by 10000 and stored as text, e.g. "2.5" gives 25000.0 and is
                    // written as "25000.0". decimal.Parse throws on non-numeric text.
                    dr[16] = (decimal.Parse(i.Qty) * 10000).ToString();
                }
                dr[17] = i.Brokerid;
                dr[18] = i.Brokername;
                dr[19] = i.Status;
                dr[20] = i.Companyid;
                dr[21] = i.Terminal;
                dr[22] = i.Createtime;
                dr[23] = i.Updatetime;
                dr[24] = i.Closeby;
                dr[25] = i.Brokerip;
                dr[26] = i.Acceptbanktype;
                dr[27] = i.Directbanktype;
                // Column 28 is set to true for every exported row.
                dr[28] = true;
                // Only a new row is added here, since an existing row was already updated through
                // Find.
                if (!dt.Rows.Contains(i.Id))
                {
                    dt.Rows.Add(dr);
                }
              
            }
            // True when the Id was already in the table. btnExport ignores this result.
            return IsExist;
        }
    }
}
