/*
 * Loads bill offers for three views (the offer view, the transaction view and the delete view)
 * from local data on a pool thread, then merges them into per-view dictionaries and bound lists on
 * the UI thread. On the offer view it also shows at most four credit-group labels at a time. The
 * current offer dictionaries, the Old* snapshot dictionaries and the drawee-sum dictionaries are
 * shared by refreshData, toOfferValue and clearData. Selecting a group in UpdateCreDitGrouping
 * leads to refreshData, whose pool-thread work ends by calling InitData with the same SQL
 * condition. toOfferValue then restores expansion and tick state from the snapshots and refills
 * the drawee-sum dictionaries that the refresh passes read.
 */
using Atf.Data;
using Atf.MQIII;
using RALMETEC.Bill.Plugin.Model;
using RALMETEC.Bill.Plugin.Utils;
using RALMETEC.Frame.Utils;
using NPOI.OpenXmlFormats.Dml.Diagram;
using NPOI.SS.Formula.Functions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Linq.Dynamic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Xceed.Wpf.DataGrid;
using Xceed.Wpf.DataGrid.ValidationRules;

namespace RALMETEC.Bill.Plugin.Bill
{
    /// <summary>
    /// Interaction logic for BillDetailsGUI.xaml
    /// </summary>
    public partial class BillDetailsGUI : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Rebuilds the credit-group strip from sourceCreDitGroupingModelList. On the offer view it
        /// picks which groups fill the four fixed labels lbCreditGrouping1 to 4, then shows or
        /// hides the organization column depending on whether a label is selected. The whole body
        /// runs through Dispatcher.Invoke, so it may be called from any thread. When a group is
        /// selected it ends by calling refreshData(false), which reloads offers without the status
        /// and broker filter.
        /// </summary>
        void UpdateCreDitGrouping()
        {
            this.Dispatcher.Invoke(() =>
            {
                // IsChecked is a bool?, so .Value throws InvalidOperationException if the radio
                // button is in the indeterminate null state.
                if (rbBillOffer.IsChecked.Value)
                {
                    // The group header and the settings button are shown only on the offer view
                    // and are hidden again in the else branch at the end.
                    tbGroup.Visibility = Visibility.Visible;
                    btnSetting.Visibility = Visibility.Visible;

                    // Starts from the full source list; the more-than-four branch below may
                    // replace it with a four-item window.
                    creDitGroupingModelList = sourceCreDitGroupingModelList;
                    if (sourceCreDitGroupingModelList != null && sourceCreDitGroupingModelList.Count > 0)
                    {
                        lbCreditGrouping.Visibility = Visibility.Visible;
                        if (sourceCreDitGroupingModelList.Count <= 4)//如果总分组小于等于4，直接展示全部分组，不展示下拉按钮
                        {
                            // Four or fewer groups always fit the fixed labels, so the dropdown
                            // button and its popup are collapsed.
                            btnGroupList.Visibility = Visibility.Collapsed;
                            tbGroupListPop.Visibility = Visibility.Collapsed;
                            // Each count from 1 to 4 makes exactly that many leading labels
                            // visible and collapses the rest. The text and bound model of each
                            // visible label are set by the loop further down.
                            switch (creDitGroupingModelList.Count)
                            {
                                case 1:
                                    lbCreditGrouping1.Visibility = Visibility.Visible;
                                    lbCreditGrouping2.Visibility = Visibility.Collapsed;
                                    lbCreditGrouping3.Visibility = Visibility.Collapsed;
                                    lbCreditGrouping4.Visibility = Visibility.Collapsed;
                                    break;
                                case 2:
                                    lbCreditGrouping1.Visibility = Visibility.Visible;
                                    lbCreditGrouping2.Visibility = Visibility.Visible;
                                    lbCreditGrouping3.Visibility = Visibility.Collapsed;
                                    lbCreditGrouping4.Visibility = Visibility.Collapsed;
                                    break;
                                case 3:
                                    lbCreditGrouping1.Visibility = Visibility.Visible;
                                    lbCreditGrouping2.Visibility = Visibility.Visible;
                                    lbCreditGrouping3.Visibility = Visibility.Visible;
                                    lbCreditGrouping4.Visibility = Visibility.Collapsed;
                                    break;
                                case 4:
                                    lbCreditGrouping1.Visibility = Visibility.Visible;
                                    lbCreditGrouping2.Visibility = Visibility.Visible;
                                    lbCreditGrouping3.Visibility = Visibility.Visible;
                                    lbCreditGrouping4.Visibility = Visibility.Visible;
                                    break;
                            }
                        }
                        else//如果总分组大于4
                        {
                            if (lbCreditGrouping.SelectedIndex != -1)//如果有选中的分组
                            {
                                // SelectedIndex is the label slot (0 to 3) in lbCreditGrouping,
                                // not a position in the source list. The slot's DataContext gives
                                // the group actually shown there; any other index yields null.
                                CreDitGroupingModel selectm;
                                switch (lbCreditGrouping.SelectedIndex)
                                {
                                    case 0:
                                        selectm = lbCreditGrouping1.DataContext as CreDitGroupingModel;
                                        break;
                                    case 1:
                                        selectm = lbCreditGrouping2.DataContext as CreDitGroupingModel;
                                        break;
                                    case 2:
                                        selectm = lbCreditGrouping3.DataContext as CreDitGroupingModel;
                                        break;
                                    case 3:
                                        selectm = lbCreditGrouping4.DataContext as CreDitGroupingModel;
                                        break;
                                    default:
                                        selectm = null;
                                        break;
                                }
                                // If the selected slot has no CreDitGroupingModel bound,
                                // creDitGroupingModelList stays the full source list, and the
                                // binding loop fills the four labels from its first four entries.
                                if (selectm != null)
                                {
                                    //根据被选择的分组id重新获取四个分组
                                    var tempCreDitGroupingModelList = new List<CreDitGroupingModel>();
                                    // The window is rebuilt only if the selected group still
                                    // exists in the source list by GroupId. Otherwise the full
                                    // source list from above is kept.
                                    if (sourceCreDitGroupingModelList.Any(o => o.GroupId == selectm.GroupId))
                                    {

                                        // selectm_Index ends as the 1-based position of the first
                                        // source entry with the selected GroupId. Because the Any
                                        // check passed, the loop always breaks on a match, so the
                                        // value is at least 1.
                                        int selectm_Index = 0;
                                        foreach (var item in sourceCreDitGroupingModelList)
                                        {
                                            selectm_Index++;
                                            if (selectm.GroupId == item.GroupId)
                                                break;
                                        }
                                        if (selectm_Index != 0)
                                        {
                                            // Takes four consecutive source entries so the
                                            // selected group stays in the same slot. Example: the
                                            // selected group is the 7th source entry
                                            // (selectm_Index 7) and is shown in slot 2. SkipNum =
                                            // 7 - 2 - 1 = 4, and i runs 4, 5, 6, 7, so the
                                            // selected entry (zero-based 6) lands at position 2 of
                                            // the new window.
                                            int SkipNum = selectm_Index - lbCreditGrouping.SelectedIndex - 1;
                                            for (int i = SkipNum; i < selectm_Index - lbCreditGrouping.SelectedIndex + 3; i++)
                                            {
                                                tempCreDitGroupingModelList.Add(sourceCreDitGroupingModelList[i]);
                                            }
                                            // Only a completed four-item window replaces
                                            // creDitGroupingModelList; the labels are then rebound
                                            // from it below.
                                            creDitGroupingModelList = new ObservableCollection<CreDitGroupingModel>(tempCreDitGroupingModelList);
                                        }
                                    }
                                }
                            }
                            else//如果没有选中的分组
                            {
                                // With nothing selected the strip shows the first four groups in
                                // source order; Skip(0) leaves the sequence unchanged.
                                creDitGroupingModelList = new ObservableCollection<CreDitGroupingModel>(sourceCreDitGroupingModelList.Skip(0).Take(4));
                            }
                            // With more than four groups the dropdown button is shown so the other
                            // groups can be reached; tbGroupListPop is not changed on this path.
                            btnGroupList.Visibility = Visibility.Visible;
                        }

                        // counti is the 1-based slot. Only the first four items of
                        // creDitGroupingModelList are bound; items past four fall through the
                        // switch. Labels for slots that are not reached keep their previous
                        // DataContext and Content, and the visibility switch above collapses them
                        // when there are fewer than four groups.
                        int counti = 0;
                        foreach (var creDitGrouping in creDitGroupingModelList)
                        {
                            counti++;
                            switch (counti)
                            {
                                case 1:
                                    lbCreditGrouping1.DataContext = creDitGrouping;
                                    // Content shows the group's ToString() text, while DataContext
                                    // keeps the model itself so the selection code above can read
                                    // it back on the next call.
                                    lbCreditGrouping1.Content = creDitGrouping.ToString();
                                    break;
                                case 2:
                                    lbCreditGrouping2.DataContext = creDitGrouping;
                                    lbCreditGrouping2.Content = creDitGrouping.ToString();
                                    break;
                                case 3:
                                    lbCreditGrouping3.DataContext = creDitGrouping;
                                    lbCreditGrouping3.Content = creDitGrouping.ToString();
                                    break;
                                case 4:
                                    lbCreditGrouping4.DataContext = creDitGrouping;
                                    lbCreditGrouping4.Content = creDitGrouping.ToString();
                                    break;
                            }
                        }

                    }
                    else
                    {
                        // With no groups the strip and the dropdown button are hidden. The
                        // selection check below still runs against whatever SelectedIndex
                        // lbCreditGrouping holds.
                        lbCreditGrouping.Visibility = Visibility.Collapsed;
                        btnGroupList.Visibility = Visibility.Collapsed;
                    }

                    // Column 1 of gdDatas and bdOrganList always change together here: width 0
                    // plus collapsed when no label is selected, width 246 plus visible when one
                    // is.
                    if (lbCreditGrouping.SelectedIndex == -1)
                    {
                        gdDatas.ColumnDefinitions[1].Width = new GridLength(0);

                        bdOrganList.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        gdDatas.ColumnDefinitions[1].Width = new GridLength(246);
                        bdOrganList.Visibility = Visibility.Visible;
                        // The selected entry is read as a ListBoxItem whose DataContext is the
                        // group model assigned in the binding loop above.
                        var selctm = (lbCreditGrouping.SelectedItem as System.Windows.Controls.ListBoxItem).DataContext as CreDitGroupingModel;
                        if (selctm != null)
                        {
                            // A group without organizations gets an empty list, so the new
                            // collection and Defaultpo.BankNames never start from null.
                            if (selctm.OrganizationInfoList == null)
                            {
                                selctm.OrganizationInfoList = new List<OrganizationInfoModel>();
                            }
                            // organizationInfoModel is a new ObservableCollection filled from the
                            // group's list. Defaultpo.BankNames is given the group's list object
                            // itself, and isAddOrganization is set true only when a group model
                            // was found.
                            organizationInfoModel = new ObservableCollection<OrganizationInfoModel>(selctm.OrganizationInfoList);
                            Defaultpo.isAddOrganization = true;
                            Defaultpo.BankNames = selctm.OrganizationInfoList;
                        }
                        else
                        {
                            Defaultpo.isAddOrganization = false;
                        }
                        // refreshData(false) runs inside this Invoke, so its radio-button reads
                        // happen on the UI thread before it queues the database work.
                        refreshData(false);
                    }
                }
                else//非报价页面无需显示分组
                {
                    // Unlike the offer branch, this path leaves bdOrganList visibility and the
                    // Defaultpo fields as they are; only the column width of 0 hides that area.
                    lbCreditGrouping.Visibility = Visibility.Collapsed;
                    gdDatas.ColumnDefinitions[1].Width = new GridLength(0);
                    btnGroupList.Visibility = Visibility.Collapsed;
                    tbGroup.Visibility = Visibility.Collapsed;
                    btnSetting.Visibility = Visibility.Collapsed;
                }
            });
        }

        /// <summary>
        /// Handles MQ connection status changes. Only the Connected status triggers a reload,
        /// passing 3000 to LoadData, which the log line describes as a three-second wait; every
        /// other status is ignored.
        /// </summary>
        private void Instance_MQConnectionEvent(string appName, MQIIIEventStatus status)
        {
            if (status == MQIIIEventStatus.Connected)
            {
                LogHelper.Info("{0} reconnect success, so reload order! wait 3s", appName);
                LoadData(3000);
            }
        }

        #region public method
        /// <summary>
        /// 窗口关闭时清理控件资源
        /// </summary>
        public void clearControl()
        {
            // Runs inside Dispatcher.Invoke because it sets control properties. Text boxes are
            // emptied, date pickers set to no date, and list and combo boxes returned to their
            // first entry.
            this.Dispatcher.Invoke(() =>
            {
                tbox.Focus();
                tbQty.Text = "";
                tbQty2.Text = "";
                dpMaturityDate.SelectedDate = null;
                dpMaturityDateEnd.SelectedDate = null;
                dpMatNotIncludeDate.SelectedDate = null;
                dpMatNotIncludeDateEnd.SelectedDate = null;
                lbAcceptingBank.SelectedIndex = 0;
                lbDirectBank.SelectedIndex = 0;
                cbAccept.SelectedIndex = 0;
                tbAcceptBank.Text = "";
                lbRelative.SelectedIndex = 0;
                cbDirect.SelectedIndex = 0;
                tbDirectBank.Text = "";
                cbDrawee.SelectedIndex = 0;
                tbDrawerName.Text = "";
                tbDrawerQty.Text = "";
                tbDraweeProvince.Text = "";
                // detailsToggleStatus is set true here, while toOfferValue sets it false when
                // restoring row state.
                detailsToggleStatus = true;

                // The Consts drawee dictionaries for the offer, transaction and delete views are
                // emptied together with the controls.
                Consts.draweeMoreThanSumDic.Clear();
                Consts.TransdraweeMoreThanSumDic.Clear();
                Consts.DeletedraweeMoreThanSumDic.Clear();

                rbStatus = false;
                Defaultpo.offerId = "";

                // Deselecting the credit group, collapsing column 1 and hiding bdOrganList matches
                // the no-selection path of UpdateCreDitGrouping. BankNames gets a new empty list
                // rather than null.
                lbCreditGrouping.SelectedIndex = -1;
                gdDatas.ColumnDefinitions[1].Width = new GridLength(0);
                bdOrganList.Visibility = Visibility.Collapsed;
                Defaultpo.isAddOrganization = false;
                Defaultpo.BankNames = new List<OrganizationInfoModel>();
            });
        }

        /// <summary>
        /// Empties every per-view dictionary: the drawee sums, the current offers, the Old*
        /// snapshots of offers and details, and the drawee-sum lists. Unlike clearControl it does
        /// not go through the Dispatcher, and the bound lists such as DefaultOfferList are left
        /// untouched. After it runs, toOfferValue finds no snapshots, so every detail's IsToExport
        /// is reset to false and every offer is marked collapsed.
        /// </summary>
        public void clearData()
        {
            draweeSumQty.Clear();
            TransdraweeSumQty.Clear();
            DeletedraweeSumQty.Clear();

            // With the current offer dictionaries empty, the next refresh creates a fresh copy for
            // every offer id on the transaction and delete paths as well, instead of reusing
            // existing entries.
            DefaultOfferDic.Clear();
            TransOfferDic.Clear();
            DeleteOfferDic.Clear();

            OldDefaultOfferDic.Clear();
            OldDefaultDetailsDic.Clear();

            OldTransOfferDic.Clear();
            OldTransDetailsDic.Clear();

            OldDeleteOfferDic.Clear();
            OldDeleteDetailsDic.Clear();

            // The drawee-sum list dictionaries are the ones toOfferValue rebuilds and the refresh
            // passes compare OriginalQty against; emptying them turns off the drawee rule until
            // they are filled again.
            DraweeSumListDic.Clear();
            TransDraweeSumListDic.Clear();
            DeleteDraweeSumListDic.Clear();
        }
        /// <summary>
        /// These read-only properties return the live collections themselves, so callers see the
        /// same instances this control fills, filters and sorts.
        /// </summary>
        public ObservableCollection<RalmetecBrokerBillOffer> DefaultOffersList { get { return DefaultOfferList; } }
        public ObservableCollection<RalmetecBrokerBillOffer> TransOffersList { get { return TransOfferList; } }
        public ObservableCollection<RalmetecBrokerBillOffer> DeleteOffersList { get { return DeleteOfferList; } }
        #endregion

        #region 内部方法定义
        #region 获取报盘数据，并显示
        /// <summary>
        /// 刷新列表数据
        /// </summary>
        void refreshData(bool ischeck = false)
        {
            try
            {
                // Nothing is loaded unless at least one of the three grids exists.
                if (dgView != null || dgTransView != null || dgDeleteView != null)
                {
                    string sqlCondition = string.Empty;
                    // Single quotes in the user's full name are doubled before the name is spliced
                    // into the SQL text, so a name such as a'b appears as 'a''b' in the condition.
                    if (ischeck) sqlCondition = " Status='1' AND (Brokername='" + LocalEnv.UserInfo.FullName.Replace("'", "''") + "' OR Opponentbroker='" + LocalEnv.UserInfo.FullName.Replace("'", "''") + "')  ";
                    // The database work runs on a thread-pool thread. Every change to bound
                    // collections or grid state goes back through Dispatcher.Invoke; the views
                    // are read here, on the UI thread.
                    bool offerView = rbBillOffer.IsChecked.Value, transView = rbTransaction.IsChecked.Value, deleteView = rbDelete.IsChecked.Value;
                    // The work item reads the captured flags and sqlCondition. It also reads
                    // LocalEnv.UserInfo and the shared offer and drawee dictionaries directly from
                    // the pool thread.
                    System.Threading.ThreadPool.QueueUserWorkItem(state =>
                    {
                        try
                        {
                            //取本地数据
                            #region bill

                            Dictionary<string, List<RalmetecBrokerBillOfferdetail>> DbilldetailDict = new Dictionary<string, List<RalmetecBrokerBillOfferdetail>>();
                            // DbilldetailDict groups local detail rows by offer id, and DbillDict
                            // groups offer rows by offer id. Rows that share an id are appended to
                            // the same list, not replaced.
                            Dictionary<string, List<RalmetecBrokerBillOffer>> DbillDict = new Dictionary<string, List<RalmetecBrokerBillOffer>>();
                            List<RalmetecBrokerBillOfferdetail> billdetailList = new List<RalmetecBrokerBillOfferdetail>();
                            if (offerView)
                            {
                                List<RalmetecBrokerBillOffer> offerRows = new List<RalmetecBrokerBillOffer>();
                                // A full name containing a backslash skips the detail query,
                                // leaving billdetailList empty; the offer rows below are still
                                // loaded.
                                if (!LocalEnv.UserInfo.FullName.Contains(@"\"))//不是处理ptm订阅推送过来的消息转存在本地的产品别名
                                {
                                    if (Consts.M_USER == LocalEnv.UserInfo.FullName)
                                    {
                                        //当集成“做市类报价”时，做市员登录后所有的客户端都能看到全市场报价，包括自己与自己的间报报价
                                        billdetailList = RalmetecDao.GetAllRalmetecBrokerBillOfferdetail(sqlCondition);
                                    }
                                    else
                                    {
                                        // Any user other than Consts.M_USER gets details through
                                        // the MQ query, which also takes the user name.
                                        billdetailList = RalmetecDao.GetRalmetecBrokerBillOfferdetailFromMQ(sqlCondition, LocalEnv.UserInfo.FullName);
                                    }
                                }

                                if (billdetailList != null && billdetailList.Count > 0)
                                {
                                    foreach (var item in billdetailList)
                                    {
                                        // Each detail is matched in its own try block, so a row
                                        // that throws is logged with the match-error text and
                                        // skipped without stopping the others. For example, a null
                                        // Offerid makes the ContainsKey call on DbilldetailDict
                                        // throw at the latest.
                                        try
                                        {
                                            // item2 is built from the detail's group id, bill
                                            // rating and bill type. Its Grouptype is computed from
                                            // the detail after Limitratingvarieties has been set
                                            // by the branch below.
                                            CreDitGroupingModel item2 = new CreDitGroupingModel();
                                            item2.GroupId = item.GroupId;
                                            item2.BillRating = item.Billrating;
                                            item2.BillType = item.Billtype;
                                            RalmetecBrokerBillOffer offer;
                                            // When the detail's offer is already known in
                                            // DefaultOfferDic, the offer's Limitratingvarieties is
                                            // used and the detail's GroupId is cleared. A detail
                                            // whose offer is not yet known takes its own bill type
                                            // instead. A detail with an empty Billid but a known
                                            // offer matches neither branch and keeps its values.
                                            if (!string.IsNullOrEmpty(item.Billid) && !string.IsNullOrEmpty(item.Offerid)
                                                && DefaultOfferDic.TryGetValue(item.Offerid, out offer))
                                            {
                                                item.Limitratingvarieties = offer.Limitratingvarieties;
                                                {
                                                    //清空选中分组
                                                    item.GroupId = null;
                                                }
                                            }
                                            else
                                            {
                                                if (DefaultOfferDic.ContainsKey(item.Offerid) == false)
                                                {
                                                    item.Limitratingvarieties = item2.BillType;
                                                }
                                            }
                                            item2.Grouptype = CreditUtil.GetGrouptype(item);
                                            // Details are grouped by Offerid. The offer pass
                                            // further down reads only the first detail of each
                                            // group for the Stime replacement.
                                            if (!DbilldetailDict.ContainsKey(item.Offerid))
                                            {
                                                DbilldetailDict.Add(item.Offerid, new List<RalmetecBrokerBillOfferdetail>() { item });
                                            }
                                            else
                                            {
                                                DbilldetailDict[item.Offerid].Add(item);
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            LogHelper.Error(e, "本地数据匹配报错！");
                                        }
                                    }
                                }

                                // Offer rows are read with the condition prefixed by "And " and
                                // grouped by Id into DbillDict; later steps use only the first row
                                // of each group.
                                offerRows = RalmetecDao.GetRalmetecBrokerBillOffer("And " + sqlCondition);
                                if (offerRows != null && offerRows.Count > 0)
                                {
                                    foreach (var item in offerRows)
                                    {
                                        if (!DbillDict.ContainsKey(item.Id))
                                        {
                                            DbillDict.Add(item.Id, new List<RalmetecBrokerBillOffer>() { item });
                                        }
                                        else
                                        {
                                            DbillDict[item.Id].Add(item);
                                        }
                                    }
                                }
                            }
                            #endregion

                            #region Trans
                            Dictionary<string, List<RalmetecBrokerBillOfferdetail>> DbilldetailDict2 = new Dictionary<string, List<RalmetecBrokerBillOfferdetail>>();
                            Dictionary<string, List<RalmetecBrokerBillOffer>> DbillDict2 = new Dictionary<string, List<RalmetecBrokerBillOffer>>();
                            if (transView)
                            {
                                // The transaction detail and offer queries also take the condition
                                // prefixed by "And ", and additionally the user's full name.
                                List<RalmetecBrokerBillOfferdetail> billdetailList2 = RalmetecDao.GetRalmetecBrokerBillOfferdetail2("And " + sqlCondition, LocalEnv.UserInfo.FullName);
                                if (billdetailList2 != null && billdetailList2.Count > 0)
                                {
                                    foreach (var item in billdetailList2)
                                    {
                                        if (!DbilldetailDict2.ContainsKey(item.Offerid))
                                        {
                                            DbilldetailDict2.Add(item.Offerid, new List<RalmetecBrokerBillOfferdetail>() { item });
                                        }
                                        else
                                        {
                                            DbilldetailDict2[item.Offerid].Add(item);
                                        }
                                    }
                                }
                                // Transaction offer rows are grouped by Id into DbillDict2, which
                                // drives the transaction shaping loop below.
                                var transOfferRows = RalmetecDao.GetRalmetecBrokerBillOffer2("And " + sqlCondition, LocalEnv.UserInfo.FullName);
                                if (transOfferRows != null && transOfferRows.Count > 0)
                                {
                                    foreach (var item in transOfferRows)
                                    {
                                        if (!DbillDict2.ContainsKey(item.Id))
                                        {
                                            DbillDict2.Add(item.Id, new List<RalmetecBrokerBillOffer>() { item });
                                        }
                                        else
                                        {
                                            DbillDict2[item.Id].Add(item);
                                        }
                                    }
                                }
                            }
                            #endregion

                            #region delete
                            Dictionary<string, List<RalmetecBrokerBillOfferdetail>> DbilldetailDict3 = new Dictionary<string, List<RalmetecBrokerBillOfferdetail>>();
                            Dictionary<string, List<RalmetecBrokerBillOffer>> DbillDict3 = new Dictionary<string, List<RalmetecBrokerBillOffer>>();
                            if (deleteView)
                            {
                                // The delete queries take the bare condition, with no "And "
                                // prefix and no user name.
                                List<RalmetecBrokerBillOfferdetail> billdetailList3 = RalmetecDao.GetRalmetecBrokerBillOfferdetail3(sqlCondition);
                                if (billdetailList3 != null && billdetailList3.Count > 0)
                                {
                                    foreach (var item in billdetailList3)
                                    {
                                        if (!DbilldetailDict3.ContainsKey(item.Offerid))
                                        {
                                            DbilldetailDict3.Add(item.Offerid, new List<RalmetecBrokerBillOfferdetail>() { item });
                                        }
                                        else
                                        {
                                            DbilldetailDict3[item.Offerid].Add(item);
                                        }
                                    }
                                }
                                // Delete offer rows are grouped by Id into DbillDict3, which
                                // drives the delete shaping loop below.
                                var deleteOfferRows = RalmetecDao.GetRalmetecBrokerBillOffer3(sqlCondition);
                                if (deleteOfferRows != null && deleteOfferRows.Count > 0)
                                {
                                    foreach (var item in deleteOfferRows)
                                    {
                                        if (!DbillDict3.ContainsKey(item.Id))
                                        {
                                            DbillDict3.Add(item.Id, new List<RalmetecBrokerBillOffer>() { item });
                                        }
                                        else
                                        {
                                            DbillDict3[item.Id].Add(item);
                                        }
                                    }
                                }
                            }
                            #endregion

                            List<RalmetecBrokerBillOffer> listOffer = new List<RalmetecBrokerBillOffer>();
                            // loadedOffers collects the shaped offer objects of the single view
                            // processed below, for the UI-thread step that follows.
                            List<RalmetecBrokerBillOffer> loadedOffers = new List<RalmetecBrokerBillOffer>();
                            // Only one view is shaped per call. The transaction flag is tested
                            // first, then offer, then delete, so if several were true only the
                            // first in that order would be processed.
                            if (transView)
                            {
                                #region 交易传统

                                foreach (var d in DbillDict2)
                                {
                                    // An offer id already in TransOfferDic keeps its existing
                                    // object. Only a new id gets a copy of its first row, with Qty
                                    // set to "0".
                                    if (!TransOfferDic.ContainsKey(d.Key))
                                    {
                                        RalmetecBrokerBillOffer newOffer = toOffer(d.Value.FirstOrDefault());
                                        newOffer.Qty = "0";
                                        TransOfferDic.Add(d.Key, newOffer);
                                    }
                                    // Details come from the OfferDetails of the first row with
                                    // this id; further rows that share the id are not read.
                                    var offerDetails = d.Value.FirstOrDefault().OfferDetails.Cast<RalmetecBrokerBillOfferdetail>().ToList();
                                    DateTime date;
                                    var tempOfferDetails = new ObservableCollection<RalmetecBrokerBillOfferdetail>();
                                    foreach (var item in offerDetails)
                                    {
                                        // Each detail is wrapped in a new
                                        // RalmetecBrokerBillOfferdetail built from the row. The
                                        // edits below apply to that new object, and the edited
                                        // objects form a new collection.
                                        var det = new RalmetecBrokerBillOfferdetail(item);
                                        // An empty Por falls back to the accept bank name, and an
                                        // empty Pod falls back to the direct bank name.
                                        if (string.IsNullOrEmpty(det.Por))
                                        {
                                            det.Por = det.Acceptbankname;
                                        }
                                        if (string.IsNullOrEmpty(det.Pod))
                                        {
                                            det.Pod = det.Directbankname;
                                        }
                                        // The drawee check reads DraweeSumListDic, which
                                        // toOfferValue fills for the offer view. When this
                                        // detail's OriginalQty is at least the stored detail's,
                                        // the drawee name moves into Bankname and Rating and
                                        // Drawee are emptied. For example, stored 500 and current
                                        // 500 moves it; current 499 does not.
                                        if (!string.IsNullOrEmpty(det.Drawee) && DraweeSumListDic.ContainsKey(det.Billid))
                                        {
                                            if (DraweeSumListDic.ContainsKey(det.Billid))
                                            {
                                                if (det.OriginalQty >= DraweeSumListDic[det.Billid].OriginalQty)
                                                {
                                                    det.Bankname = det.Drawee;
                                                    det.Rating = string.Empty;
                                                    det.Drawee = string.Empty;
                                                }
                                            }
                                        }
                                        // Maturity dates before LocalEnv.TradeDate_S, or equal to
                                        // DateTime.MinValue, are cleared. A lifted comparison with
                                        // a null Maturitydate2 is false, so a null value reaches
                                        // .Value, which throws; the outer catch then logs it and
                                        // the rest of the pass is skipped.
                                        if (det.Maturitydate2 < Frame.Utils.LocalEnv.TradeDate_S || det.Maturitydate2.Value == DateTime.MinValue)
                                        {
                                            det.Maturitydate = null;
                                            det.Maturitydate2 = null;
                                        }
                                        // Maturitydate is rewritten as yyyy-MM-dd text when it
                                        // parses as a date under the current culture, and set to
                                        // null otherwise, including after the clearing above.
                                        det.Maturitydate = DateTime.TryParse(det.Maturitydate, out date) ? date.ToString("yyyy-MM-dd") : null;
                                        tempOfferDetails.Add(det);
                                    }
                                    // The dictionary entry, whether new or existing, receives the
                                    // new detail collection and is queued for the UI step.
                                    TransOfferDic.TryGetValue(d.Key, out RalmetecBrokerBillOffer OfferValueS);
                                    OfferValueS.OfferDetails = tempOfferDetails;
                                    loadedOffers.Add(OfferValueS);//整理成真实的数据并存数据字典
                                }

                                // Everything that touches TransOfferList, the grid or the snapshot
                                // dictionary runs through Dispatcher.Invoke. Invoke is
                                // synchronous, so the pool thread waits here before moving on to
                                // InitData.
                                this.Dispatcher.Invoke(() =>
                                {
                                    #region 数据显示
                                    object isExpanded;
                                    object isToExport;

                                    // Adds only loaded ids that are not in TransOfferDic; entries
                                    // already present are kept unchanged.
                                    foreach (var item in loadedOffers)
                                    {
                                        if (!TransOfferDic.ContainsKey(item.Id))
                                            TransOfferDic.Add(item.Id, item);
                                    }
                                    // Offers already shown in TransOfferList are dropped from loadedOffers,
                                    // leaving only offers not yet on screen.
                                    if(TransOfferList!= null)
                                    foreach (RalmetecBrokerBillOffer order in TransOfferList)
                                            {
                                        // ToList() iterates a copy, so removing from loadedOffers
                                        // inside this loop does not disturb the enumeration.
                                        foreach (RalmetecBrokerBillOffer loaded in loadedOffers.ToList())
                                        {
                                            if (loaded != null && order.Id == loaded.Id)
                                            {
                                                loadedOffers.Remove(loaded);
                                            }
                                        }
                                    }
                                    if (TransOfferList != null)
                                    {
                                                //移除被删除的询价数据
                                                var deleteOfferDicId = TransOfferDic;
                                        // Every loaded offer is in TransOfferDic, so removeItems
                                        // covers each on-screen offer whose id is in the
                                        // dictionary. ToList() fixes that set before any row is
                                        // removed from TransOfferList.
                                        var removeItems = TransOfferList.Where(p => deleteOfferDicId.ContainsKey(p.Id));
                                        foreach (var item in removeItems.ToList())
                                        {
                                            // A failure reading one row's detail template is
                                            // logged, and the remaining rows are still checked.
                                            try
                                            {
                                                dgTransView.TryGetDetailTemplateProperty(item, "IsExpanded", out isExpanded);
                                                dgTransView.TryGetDetailTemplateProperty(item, "IsToExport", out isToExport);
                                                // The template value is unboxed as bool?. Only an
                                                // explicit false removes the row; true, or null when
                                                // the value is unset, keeps it.
                                                if ((bool?)isToExport == false)
                                                {
                                                    TransOfferList.Remove(item);
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                LogHelper.Error(ex);
                                            }
                                        }
                                        }
                                        // The offers left in loadedOffers are those whose ids were
                                        // not shown in TransOfferList before the removal step.
                                        // Each is stored in OldTransOfferDic under its id,
                                        // overwriting any earlier snapshot.
                                        foreach (var OfferValueS in loadedOffers.ToList())
                                    {
                                            OldTransOfferDic[OfferValueS.Id] = OfferValueS;

                                            // IsAllCheck is true only when every detail has
                                            // IsToExport true. An offer with no details counts 0
                                            // of 0 and is marked all-checked; three details with
                                            // two ticked give false.
                                            int ct = 0;
                                            foreach (RalmetecBrokerBillOfferdetail odt in OfferValueS.OfferDetails)
                                            {
                                                if (odt.IsToExport == true)
                                                    ct++;
                                            }
                                            if (ct == OfferValueS.OfferDetails.Count)
                                                OfferValueS.IsAllCheck = true;
                                            else
                                                OfferValueS.IsAllCheck = false;
                                            // The transaction limit rating is applied by
                                            // PubMethod.SetTransLimitRating after IsAllCheck is
                                            // set.
                                            PubMethod.SetTransLimitRating(OfferValueS);
                                    }
                                        // TransOfferList is re-sorted by quantity after the
                                        // removals, on the UI thread.
                                        comparer.sort(TransOfferList, SortType.Qty);
                                    #endregion
                                });

                                #endregion
                            }
                            else if (offerView)
                            {
                                #region 询价
                                //获取query值，将同一条询价下面的询价详情给放到询价list对应的属性中
                                foreach (var d2 in DbillDict)
                                {
                                    {
                                        // Unlike the transaction path, each offer id is removed
                                        // and re-added, so DefaultOfferDic always receives a fresh
                                        // copy of the first row with Qty "0" instead of keeping
                                        // the earlier object.
                                        DefaultOfferDic.Remove(d2.Key);
                                        RalmetecBrokerBillOffer newOffer = toOffer(d2.Value.FirstOrDefault());
                                        newOffer.Qty = "0";
                                        DefaultOfferDic.Add(d2.Key, newOffer);
                                    }
                                    // As on the transaction path, only the first row's
                                    // OfferDetails are shaped for each offer id.
                                    var offerDetails2 = d2.Value.FirstOrDefault().OfferDetails.Cast<RalmetecBrokerBillOfferdetail>().ToList();

                                    ObservableCollection<RalmetecBrokerBillOfferdetail> tempOfferDetails = new ObservableCollection<RalmetecBrokerBillOfferdetail>();
                                    foreach (var item in offerDetails2)
                                    {
                                        var det = new RalmetecBrokerBillOfferdetail(item);
                                        if (string.IsNullOrEmpty(det.Por))
                                        {
                                            det.Por = det.Acceptbankname;
                                        }
                                        if (string.IsNullOrEmpty(det.Pod))
                                        {
                                            det.Pod = det.Directbankname;
                                        }
                                        // o is the offer just stored under the detail's Offerid.
                                        // The replacement below runs only when the local detail
                                        // rows include this offer, the offer's Status is "0", the
                                        // first local row has a non-empty Stime and that same
                                        // first row has this detail's Billid; later local rows are
                                        // not compared.
                                        DefaultOfferDic.TryGetValue(det.Offerid, out RalmetecBrokerBillOffer o);
                                        //询价详情内的被修改过的数据去更新之前的数据（数据状态更改状态Stime记录）
                                        if (DbilldetailDict.ContainsKey(o.Id) && DbilldetailDict[o.Id].FirstOrDefault() != null && o.Status == "0" &&
                                            !string.IsNullOrEmpty(DbilldetailDict[o.Id].FirstOrDefault().Stime) && det.Billid == DbilldetailDict[o.Id].FirstOrDefault().Billid)
                                        {
                                            // PubMethod.ReplaceDraweeBankC2 receives the shaped
                                            // detail and the first local detail row for the offer.
                                            var obj = DbilldetailDict[o.Id].FirstOrDefault();
                                            PubMethod.ReplaceDraweeBankC2(det, obj);
                                        }
                                        // The same OriginalQty rule as on the transaction path,
                                        // also read from DraweeSumListDic.
                                        if (!string.IsNullOrEmpty(det.Drawee) && DraweeSumListDic.ContainsKey(det.Billid))
                                        {
                                            if (DraweeSumListDic.ContainsKey(det.Billid))
                                            {
                                                if (det.OriginalQty >= DraweeSumListDic[det.Billid].OriginalQty)
                                                {
                                                    det.Bankname = det.Drawee;
                                                    det.Rating = string.Empty;
                                                    det.Drawee = string.Empty;
                                                }
                                            }
                                        }
                                        // The offer view clears maturity dates against
                                        // LocalEnv.DefultQueryDate rather than TradeDate_S, and it
                                        // does not rewrite Maturitydate as yyyy-MM-dd text.
                                        if (det.Maturitydate2 < Frame.Utils.LocalEnv.DefultQueryDate || det.Maturitydate2.Value == DateTime.MinValue)
                                        {
                                            det.Maturitydate = null;
                                            det.Maturitydate2 = null;
                                        }

                                        tempOfferDetails.Add(det);
                                        // Dictionary keys cannot be null, so this test passes for
                                        // every detail. PubMethod.OutStringBuilder runs whenever
                                        // PubMethod.OutStrMethod accepts the detail, and it
                                        // receives the offer id.
                                        if (!d2.Key.Equals(null))
                                        {
                                            if (PubMethod.OutStrMethod(det))
                                            {
                                                PubMethod.OutStringBuilder(det, d2.Key);
                                            }
                                        }
                                    }
                                    // The copy just added to DefaultOfferDic receives the shaped
                                    // details and is queued for the UI step.
                                    DefaultOfferDic.TryGetValue(d2.Key, out RalmetecBrokerBillOffer OfferValueS);
                                    OfferValueS.OfferDetails = tempOfferDetails;
                                    loadedOffers.Add(OfferValueS);//整理成真实的数据并存数据字典
                                }
                                // The offer view's UI step only snapshots and flags the loaded
                                // offers and sorts DefaultOfferList. Unlike the transaction and
                                // delete paths, it neither removes rows from the list nor filters
                                // out offers already shown.
                                this.Dispatcher.Invoke(() =>
                                {
                                    #region 数据显示
                                        foreach (var OfferValueS in loadedOffers.ToList())
                                    {
                                            // Each loaded offer becomes the snapshot under its id
                                            // in OldDefaultOfferDic, which toOfferValue reads to
                                            // restore IsExpanded.
                                            OldDefaultOfferDic[OfferValueS.Id] = OfferValueS;
                                            // tickedCount follows the same all-ticked rule as the
                                            // transaction path; an empty detail list also yields
                                            // IsAllCheck true.
                                            int tickedCount = 0;
                                            foreach (RalmetecBrokerBillOfferdetail odt in OfferValueS.OfferDetails)
                                            {
                                                if (odt.IsToExport == true)
                                                    tickedCount++;
                                            }
                                            if (tickedCount == OfferValueS.OfferDetails.Count)
                                                OfferValueS.IsAllCheck = true;
                                            else
                                                OfferValueS.IsAllCheck = false;
                                            // The offer limit rating is applied by
                                            // PubMethod.SetOfferLimitRating after IsAllCheck is
                                            // set.
                                            PubMethod.SetOfferLimitRating(OfferValueS);
                                    }
                                    // DefaultOfferList is sorted by quantity, inside the same
                                    // Invoke.
                                    comparer.sort(DefaultOfferList, SortType.Qty);
                                    #endregion
                                });

                                #endregion
                            }
                            #region 删除
                            else if (deleteView)
                            {
                                #region 交易传统

                                // The delete view follows the transaction path step by step, using
                                // DeleteOfferDic, DeleteOfferList and dgDeleteView. Existing
                                // dictionary entries are kept, and a new id gets a copy of its
                                // first row with Qty "0".
                                foreach (var d in DbillDict3)
                                {
                                    if (!DeleteOfferDic.ContainsKey(d.Key))
                                    {
                                        RalmetecBrokerBillOffer newOffer = toOffer(d.Value.FirstOrDefault());
                                        newOffer.Qty = "0";
                                        DeleteOfferDic.Add(d.Key, newOffer);
                                    }
                                    var offerDetails = d.Value.FirstOrDefault().OfferDetails.Cast<RalmetecBrokerBillOfferdetail>().ToList();
                                    DateTime date;
                                    var tempOfferDetails = new ObservableCollection<RalmetecBrokerBillOfferdetail>();
                                    foreach (var item in offerDetails)
                                    {
                                        var det = new RalmetecBrokerBillOfferdetail(item);
                                        if (string.IsNullOrEmpty(det.Por))
                                        {
                                            det.Por = det.Acceptbankname;
                                        }
                                        if (string.IsNullOrEmpty(det.Pod))
                                        {
                                            det.Pod = det.Directbankname;
                                        }
                                        // The drawee check here also reads DraweeSumListDic and
                                        // applies the same OriginalQty comparison.
                                        if (!string.IsNullOrEmpty(det.Drawee) && DraweeSumListDic.ContainsKey(det.Billid))
                                        {
                                            if (DraweeSumListDic.ContainsKey(det.Billid))
                                            {
                                                if (det.OriginalQty >= DraweeSumListDic[det.Billid].OriginalQty)
                                                {
                                                    det.Bankname = det.Drawee;
                                                    det.Rating = string.Empty;
                                                    det.Drawee = string.Empty;
                                                }
                                            }
                                        }
                                        // Maturity dates before TradeDate_S or equal to MinValue
                                        // are cleared. The remaining text is then rewritten as
                                        // yyyy-MM-dd, as on the transaction path.
                                        if (det.Maturitydate2 < Frame.Utils.LocalEnv.TradeDate_S || det.Maturitydate2.Value == DateTime.MinValue)
                                        {
                                            det.Maturitydate = null;
                                            det.Maturitydate2 = null;
                                        }
                                        det.Maturitydate = DateTime.TryParse(det.Maturitydate, out date) ? date.ToString("yyyy-MM-dd") : null;
                                        tempOfferDetails.Add(det);
                                    }
                                    // The delete dictionary entry receives the new detail
                                    // collection and is queued for the UI step.
                                    DeleteOfferDic.TryGetValue(d.Key, out RalmetecBrokerBillOffer OfferValueS);
                                    OfferValueS.OfferDetails = tempOfferDetails;
                                    loadedOffers.Add(OfferValueS);//整理成真实的数据并存数据字典
                                }


                                // The delete UI step drops loaded offers already in
                                // DeleteOfferList, removes on-screen rows whose template
                                // IsToExport is false, then snapshots and flags the remaining
                                // offers. No sort runs on this list.
                                this.Dispatcher.Invoke(() =>
                                {
                                    #region 数据显示
                                    object isExpanded;
                                    object isToExport;
                                    foreach (var item in loadedOffers)
                                    {
                                        if(!DeleteOfferDic.ContainsKey(item.Id))
                                            DeleteOfferDic.Add(item.Id, item);

                                    }
                                    if (DeleteOfferList != null)
                                        foreach (RalmetecBrokerBillOffer order in DeleteOfferList)
                                        {
                                            // The list copy lets loadedOffers shrink while it is
                                            // being scanned.
                                            foreach (RalmetecBrokerBillOffer loaded in loadedOffers.ToList())
                                            {
                                                if (loaded != null && order.Id == loaded.Id)
                                                {
                                                    loadedOffers.Remove(loaded);
                                                }
                                            }
                                        }
                                    if (DeleteOfferList != null)
                                    {
                                        //移除被删除的询价数据
                                        var deleteOfferDicId = DeleteOfferDic;
                                        var removeItems = DeleteOfferList.Where(p => deleteOfferDicId.ContainsKey(p.Id));
                                        foreach (var item in removeItems.ToList())
                                        {
                                            try
                                            {
                                                dgDeleteView.TryGetDetailTemplateProperty(item, "IsExpanded", out isExpanded);
                                                dgDeleteView.TryGetDetailTemplateProperty(item, "IsToExport", out isToExport);
                                                // As on the transaction path, only an explicit false
                                                // removes the row; null keeps it.
                                                if ((bool?)isToExport == false)
                                                {
                                                    DeleteOfferList.Remove(item);
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                LogHelper.Error(ex);
                                            }
                                        }
                                    }
                                        // Offers not already on screen are stored in
                                        // OldDeleteOfferDic and flagged with the same all-ticked
                                        // rule before SetDeleteLimitRating runs.
                                        foreach (var OfferValueS in loadedOffers.ToList())
                                        {
                                        OldDeleteOfferDic[OfferValueS.Id] = OfferValueS;
                                        int tickedCount = 0;
                                        foreach (RalmetecBrokerBillOfferdetail odt in OfferValueS.OfferDetails)
                                        {
                                            if (odt.IsToExport == true)
                                                tickedCount++;
                                        }
                                        if (tickedCount == OfferValueS.OfferDetails.Count)
                                            OfferValueS.IsAllCheck = true;
                                        else
                                            OfferValueS.IsAllCheck = false;
                                        PubMethod.SetDeleteLimitRating(OfferValueS);
                                    }
                                    #endregion
                                });

                                #endregion
                            }
                            #endregion
                        }
                        catch (Exception ex)
                        {
                            // A failure anywhere in the pool-thread pass is logged here, and
                            // execution then continues to InitData.
                            LogHelper.Error("{0}", ex);
                        }
                        // The grids are filled from the same condition once the pass above is done.
                        InitData(sqlCondition);
                    });
                }
            }
            catch (Exception ex)
            {
                // This outer catch covers only the work done before queueing, such as building the
                // condition and reading the radio buttons. Exceptions on the pool thread are
                // handled inside the work item.
                LogHelper.Error(ex);

            }
        }
        /// <summary>
        /// Builds a new offer object with the listed properties taken from po; properties that are
        /// not listed keep their defaults. The groups passed in always hold at least one row, since
        /// each is created with its first row. Callers then set Qty to "0" and replace
        /// OfferDetails.
        /// </summary>
        private RalmetecBrokerBillOffer toOffer(RalmetecBrokerBillOffer po)
        {
            return new RalmetecBrokerBillOffer
            {
                Id = po.Id,
                Side = po.Side,
                Priority = po.Priority,
                Acceptbank = po.Acceptbank,
                Directbank = po.Directbank,
                AcceptbankName = po.AcceptbankName,
                DirectbankName = po.DirectbankName,
                Maturitydate = po.Maturitydate,
                Maturitydate2 = po.Maturitydate2,
                Qty = po.Qty,
                Unit = po.Unit,
                Price = po.Price,
                Bankid = po.Bankid,
                Bankcode = po.Bankcode,
                Brokerid = po.Brokerid,
                Brokername = po.Brokername,
                Opponent = po.Opponent,
                Opponentbank = po.Opponentbank,
                Opponentbroker = po.Opponentbroker,
                Status = po.Status,
                Detailsflag = po.Detailsflag,
                Companyid = po.Companyid,
                Terminal = po.Terminal,
                Createtime = po.Createtime,
                Updatetime = po.Updatetime,
                Closeby = po.Closeby,
                Brokerip = po.Brokerip,
                OfferDetails = po.OfferDetails,
                IsExpanded = po.IsExpanded,
                Action = po.Action,
                QtyUnit = po.QtyUnit,
                IsAllCheck = po.IsAllCheck
            };
        }
        /// <summary>
        /// Restores per-row UI state for the checked view after a reload. Expansion comes from the
        /// Old*OfferDic snapshot and each detail's IsToExport from the Old*DetailsDic snapshot, and
        /// the matching drawee-sum dictionary is rebuilt from the restored details. It sets
        /// detailsToggleStatus false first and calls the grids without Dispatcher.Invoke, so it has
        /// to run on the UI thread.
        /// </summary>
        private void toOfferValue()
        {
            detailsToggleStatus = false;
            // Only one view is processed, tested in the order offer, transaction, delete.
            if (rbBillOffer.IsChecked == true)
            {
                foreach (RalmetecBrokerBillOffer OfferValue in DefaultOfferList)
                {
                    RalmetecBrokerBillOffer OfferValueO = null;
                    List<RalmetecBrokerBillOffer> ltemp = null;
                    if (rbBillOffer.IsChecked == true)
                    {
                        // A snapshot found by offer id becomes OfferValueO and supplies the
                        // earlier expansion state.
                        if (OldDefaultOfferDic.ContainsKey(OfferValue.Id))
                        {
                            OldDefaultOfferDic.TryGetValue(OfferValue.Id, out OfferValueO);
                        }
                    }
                    if (ltemp != null && ltemp.Count > 0)
                    {
                        OfferValueO = ltemp.First();
                    }
                    // With a snapshot the details are collapsed, IsExpanded is copied from the
                    // snapshot, and ExpandDetails is called. Without one the offer is only marked
                    // collapsed.
                    if (OfferValueO != null)
                    {
                        dgView.CollapseDetails(OfferValue);
                        OfferValue.IsExpanded = OfferValueO.IsExpanded;
                        dgView.ExpandDetails(OfferValue);
                    }
                    else
                    {
                        OfferValue.IsExpanded = false;
                    }
                    int cc = 0;
                    foreach (RalmetecBrokerBillOfferdetail det in OfferValue.OfferDetails)
                    {
                        RalmetecBrokerBillOfferdetail det2 = null;
                        if (rbBillOffer.IsChecked == true)
                        {
                            // A detail with a snapshot in OldDefaultDetailsDic keeps its earlier
                            // tick; a detail without one is unticked.
                            if (OldDefaultDetailsDic.ContainsKey(det.Id))
                            {
                                OldDefaultDetailsDic.TryGetValue(det.Id, out det2);
                            }
                        }
                        if (det2 != null)
                        {
                            det.IsToExport = det2.IsToExport;
                            // DraweeSumListDic holds at most one detail per Billid. Any earlier
                            // entry is dropped, and the current detail is stored only if it has a
                            // drawee, so a detail whose drawee was emptied removes its Billid.
                            // Details without a snapshot leave the dictionary unchanged. The
                            // refresh passes compare OriginalQty against these entries.
                            if (!DraweeSumListDic.ContainsKey(det.Billid))
                            {
                                if (!string.IsNullOrEmpty(det.Drawee))
                                {
                                    DraweeSumListDic.Add(det.Billid, det);
                                }
                            }
                            else
                            {
                                DraweeSumListDic.Remove(det.Billid);
                                if (!string.IsNullOrEmpty(det.Drawee))
                                {
                                    DraweeSumListDic.Add(det.Billid, det);
                                }
                            }
                        }
                        else
                        {
                            det.IsToExport = false;
                        }
                        if (det.IsToExport == true)
                            cc++;
                    }
                    // IsAllCheck is recomputed from the restored ticks: true when every detail is
                    // ticked, including when there are none.
                    if (OfferValue.OfferDetails.Count == cc)
                        OfferValue.IsAllCheck = true;
                    else
                        OfferValue.IsAllCheck = false;
                }
            }
            else if (rbTransaction.IsChecked == true)
            {
                // Transaction view: the same restore using OldTransOfferDic, OldTransDetailsDic,
                // dgTransView and TransDraweeSumListDic.
                foreach (RalmetecBrokerBillOffer OfferValue in TransOfferList)
                {
                    RalmetecBrokerBillOffer OfferValueO = null;
                    List<RalmetecBrokerBillOffer> ltemp = null;
                    if (rbTransaction.IsChecked == true)
                    {
                        if (OldTransOfferDic.ContainsKey(OfferValue.Id))
                        {
                            OldTransOfferDic.TryGetValue(OfferValue.Id, out OfferValueO);
                        }
                    }
                    if (ltemp != null && ltemp.Count > 0)
                    {
                        OfferValueO = ltemp.First();
                    }
                    if (OfferValueO != null)
                    {
                        // Expansion is restored on dgTransView in the same collapse, copy, expand
                        // order as on the offer view.
                        dgTransView.CollapseDetails(OfferValue);
                        OfferValue.IsExpanded = OfferValueO.IsExpanded;
                        dgTransView.ExpandDetails(OfferValue);
                    }
                    else
                    {
                        OfferValue.IsExpanded = false;
                    }
                    int cc = 0;
                    foreach (RalmetecBrokerBillOfferdetail det in OfferValue.OfferDetails)
                    {
                        RalmetecBrokerBillOfferdetail det2 = null;
                        if (rbTransaction.IsChecked == true)
                        {
                            if (OldTransDetailsDic.ContainsKey(det.Id))
                            {
                                OldTransDetailsDic.TryGetValue(det.Id, out det2);
                            }
                        }
                        if (det2 != null)
                        {
                            det.IsToExport = det2.IsToExport;
                            // TransDraweeSumListDic is rebuilt with the same one-entry-per-Billid
                            // rule; the refresh pass above reads DraweeSumListDic for its drawee
                            // check.
                            if (!TransDraweeSumListDic.ContainsKey(det.Billid))
                            {
                                if (!string.IsNullOrEmpty(det.Drawee))
                                {
                                    TransDraweeSumListDic.Add(det.Billid, det);
                                }
                            }
                            else
                            {
                                TransDraweeSumListDic.Remove(det.Billid);
                                if (!string.IsNullOrEmpty(det.Drawee))
                                {
                                    TransDraweeSumListDic.Add(det.Billid, det);
                                }
                            }
                        }
                        else
                        {
                            det.IsToExport = false;
                        }
                        if (det.IsToExport == true)
                            cc++;
                    }
                    // The transaction offer's IsAllCheck follows the same all-ticked rule.
                    if (OfferValue.OfferDetails.Count == cc)
                        OfferValue.IsAllCheck = true;
                    else
                        OfferValue.IsAllCheck = false;
                }
            }
            else if (rbDelete.IsChecked == true)
            {
                // Delete view: the same restore using OldDeleteOfferDic, OldDeleteDetailsDic,
                // dgDeleteView and DeleteDraweeSumListDic.
                foreach (RalmetecBrokerBillOffer OfferValue in DeleteOfferList)
                {
                    RalmetecBrokerBillOffer OfferValueO = null;
                    List<RalmetecBrokerBillOffer> ltemp = null;
                    if (rbDelete.IsChecked == true)
                    {
                        if (OldDeleteOfferDic.ContainsKey(OfferValue.Id))
                        {
                            OldDeleteOfferDic.TryGetValue(OfferValue.Id, out OfferValueO);
                        }
                    }
                    if (ltemp != null && ltemp.Count > 0)
                    {
                        OfferValueO = ltemp.First();
                    }
                    if (OfferValueO != null)
                    {
                        // Expansion is restored on dgDeleteView in the same collapse, copy, expand
                        // order.
                        dgDeleteView.CollapseDetails(OfferValue);
                        OfferValue.IsExpanded = OfferValueO.IsExpanded;
                        dgDeleteView.ExpandDetails(OfferValue);
                    }
                    else
                    {
                        OfferValue.IsExpanded = false;
                    }
                    int cc = 0;
                    foreach (RalmetecBrokerBillOfferdetail det in OfferValue.OfferDetails)
                    {
                        RalmetecBrokerBillOfferdetail det2 = null;
                        if (rbDelete.IsChecked == true)
                        {
                            if (OldDeleteDetailsDic.ContainsKey(det.Id))
                            {
                                OldDeleteDetailsDic.TryGetValue(det.Id, out det2);
                            }
                        }
                        if (det2 != null)
                        {
                            det.IsToExport = det2.IsToExport;
                            // DeleteDraweeSumListDic keeps at most one detail per Billid, replaced
                            // on each restore and kept only when the detail has a drawee.
                            if (!DeleteDraweeSumListDic.ContainsKey(det.Billid))
                            {
                                if (!string.IsNullOrEmpty(det.Drawee))
                                {
                                    DeleteDraweeSumListDic.Add(det.Billid, det);
                                }
                            }
                            else
                            {
                                DeleteDraweeSumListDic.Remove(det.Billid);
                                if (!string.IsNullOrEmpty(det.Drawee))
                                {
                                    DeleteDraweeSumListDic.Add(det.Billid, det);
                                }
                            }
                        }
                        else
                        {
                            det.IsToExport = false;
                        }
                        if (det.IsToExport == true)
                            cc++;
                    }
                    // The delete offer's IsAllCheck is true only when every restored detail is
                    // ticked, or when it has no details.
                    if (OfferValue.OfferDetails.Count == cc)
                        OfferValue.IsAllCheck = true;
                    else
                        OfferValue.IsAllCheck = false;
                }
            }
        }
        #endregion

        #endregion
    }
}
