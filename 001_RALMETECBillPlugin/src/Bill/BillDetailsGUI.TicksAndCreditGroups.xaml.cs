/*
 * Handles ticking bills in the bill-detail view and the credit-group panel beside it. A tick on a
 * bill row flips that detail's export flag and updates the dictionaries of ticked details. It then
 * recomputes the offer's selected amount by summing ticked quantities and dividing by 10000, and
 * finally syncs the offer's all-check and the organisation amounts. Choosing a credit group,
 * either in the four-slot list box or in the popup grid of all groups, shows the organisation
 * panel and stores the group's organisations on Defaultpo. It also fills each organisation's
 * amount from the ticked bills of DefaultOfferList, matched by acceptor bank name, and refreshes
 * the data. The popup grid lists every group while the list box shows a window of four, so picking
 * from the grid reloads that window.
 */
using Ats.Foundation.Domain;
using Ats.Foundation.Utilities;
using RALMETEC.Bill.Plugin.Model;
using RALMETEC.Bill.Plugin.Utils;
using RALMETEC.Bill.Plugin.View;
using RALMETEC.Common;
using RALMETEC.Common.Config.ModuleConfig;
using RALMETEC.Common.Controllers;
using RALMETEC.Common.Factory;
using RALMETEC.Common.Helpers;
using RALMETEC.Common.Tools;
using RALMETEC.Frame;
using RALMETEC.Frame.Alerts;
using LinqToExcel.Extensions;
using Newtonsoft.Json;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Data.SQLite;
using System.Dynamic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RALMETEC.Bill.Plugin.Bill
{
    /// <summary>
    /// BillDetailsGUI.xaml 的交互逻辑
    /// </summary>
    public partial class BillDetailsGUI : UserControl, INotifyPropertyChanged
    {
        #region 新增汇票参数
        /// <summary>
        /// Runs when a bill row's check box is ticked or unticked. The detail's flag is flipped
        /// first, and the branch below then follows the check box's own state rather than the flag.
        /// In the deal or deleted view the method returns early, so HeaderCheckBoxCheck at the end
        /// runs only in the offer view, or when no detail was found.
        /// </summary>
        private void HeaderCellCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Divisor that turns a summed QtyNum into the figure shown with the "亿" suffix; for
            // example, a total of 20000 becomes "2亿".
            int wanPerYi = 10000;
            // The check box lives inside an Xceed grid row, so the row, and through it the detail,
            // is found by walking up the visual tree. The row is null if the box sits outside any
            // row.
            Xceed.Wpf.DataGrid.DataRow datarow = this.FindVisualParent<Xceed.Wpf.DataGrid.DataRow>(sender as CheckBox);
            //这一行数据
            CheckBox checkBox = (sender as CheckBox);
            //这行数据的
            RalmetecBrokerBillOfferdetail po = null;
            if (datarow != null)
            {
                po = datarow.DataContext as RalmetecBrokerBillOfferdetail;
            }

            if (po != null)
            {
                if (po.IsToExport)
                {
                    po.IsToExport = false;
                }
                else
                {
                    po.IsToExport = true;
                }
                // A tick in the deal or deleted view goes into that view's own sums, and the
                // marks follow them.
                if (rbBillOffer.IsChecked != true)
                {
                    MultiLineSelect(datarow);
                    setDrawerQtyBack();
                    return;
                }

                #region 得到明细化的数据
                if (checkBox.IsChecked.Value)
                {
                    // OldDefaultDetailsDic holds ticked details keyed by Id. Removing and
                    // re-adding replaces an entry already stored under that Id with the current
                    // object.
                    if (!OldDefaultDetailsDic.ContainsKey(po.Id))
                    {
                        OldDefaultDetailsDic.Add(po.Id, po);
                    }
                    else
                    {
                        OldDefaultDetailsDic.Remove(po.Id);
                        OldDefaultDetailsDic.Add(po.Id, po);
                    }

                    // DraweeSumListDic keeps at most one detail per Billid, and only details with
                    // a non-empty Drawee. Ticking a detail with no Drawee therefore removes any
                    // entry already stored for its bill and adds nothing.
                    if (!DraweeSumListDic.ContainsKey(po.Billid))
                    {
                        if (!string.IsNullOrEmpty(po.Drawee))
                            DraweeSumListDic.Add(po.Billid, po);
                    }
                    else
                    {
                        DraweeSumListDic.Remove(po.Billid);
                        if (!string.IsNullOrEmpty(po.Drawee))
                            DraweeSumListDic.Add(po.Billid, po);
                    }
                    // Recomputes the drawee sums from the dictionary just updated, so it must come
                    // after the dictionary changes above.
                    setDraweeSumQtyDic();
                    // Assigns the flag its current value through the property setter; the loops
                    // below do the same for entries in the dictionary.
                    po.IsToExport = po.IsToExport;
                    if (po.Backcolor)
                    {
                        // The keys are copied into a list first so they can be indexed. The
                        // dictionary is not changed inside the loop, so its Count stays equal to
                        // the list length.
                        List<string> keys = new List<string>(DraweeSumListDic.Keys);//数据列表
                        for (int i = 0; i < DraweeSumListDic.Count(); i++)
                        {
                            if (DraweeSumListDic.ContainsKey(keys[i]))
                            {
                                RalmetecBrokerBillOfferdetail _model = DraweeSumListDic[keys[i]];
                                if (_model.IsToExport)
                                {
                                    _model.IsToExport = _model.IsToExport;
                                }
                            }
                        }
                    }
                    // Only a bill of an offer in the offer view (not one ticked in the deal or
                    // deleted view) changes that offer's selected amount.
                    if (DefaultList.Count > 0 && DefaultOfferList.Any(o => o.Id.Equals(po.Offerid)))
                    {
                        // The first offer with a matching Id is used. Its amount is the sum of
                        // QtyNum over all of its ticked details divided by 10000, so two ticked
                        // bills of 30000 and 10000 give "4亿". This runs only when DefaultList is
                        // non-empty.
                        var item = DefaultOfferList.Where(o => o.Id.Equals(po.Offerid)).ToList()[0];
                        var _amount = item.OfferDetails.Where(x => x.IsToExport).Select(x => x.QtyNum).Sum();
                        _amount = _amount / wanPerYi;
                        item.SelectedAmount = _amount.ToString() + "亿";
                    }
                }
                else
                {
                    // On untick, the detail leaves both dictionaries before the sums are
                    // recomputed. Unlike the tick branch, every remaining drawee entry is then
                    // reassigned, whatever its flag and whatever Backcolor holds.
                    if (OldDefaultDetailsDic.ContainsKey(po.Id))
                        OldDefaultDetailsDic.Remove(po.Id);
                    if (DraweeSumListDic.ContainsKey(po.Billid))
                        DraweeSumListDic.Remove(po.Billid);
                    setDraweeSumQtyDic();
                    po.IsToExport = po.IsToExport;

                    List<string> keys1 = new List<string>(DraweeSumListDic.Keys);//数据列表
                    for (int i = 0; i < DraweeSumListDic.Count(); i++)
                    {
                        if (DraweeSumListDic.ContainsKey(keys1[i]))
                        {
                            RalmetecBrokerBillOfferdetail _model = DraweeSumListDic[keys1[i]];
                            _model.IsToExport = _model.IsToExport;
                        }
                    }

                    if (DefaultList.Count > 0 && DefaultOfferList.Any(o => o.Id.Equals(po.Offerid)))
                    {
                        var item = DefaultOfferList.Where(o => o.Id.Equals(po.Offerid)).ToList()[0];
                        var _amount = item.OfferDetails.Where(x => x.IsToExport).Select(x => x.QtyNum).Sum();
                        _amount = _amount / wanPerYi;
                        item.SelectedAmount = _amount.ToString() + "亿";
                    }
                }
                #endregion
            }
            // Syncs the offer's all-check and the selected group's organisation amounts with the
            // new tick.
            HeaderCheckBoxCheck(datarow);//执行行更新动作
        }




        #endregion

        #region 点击 我的成交
        /// <summary>
        /// Switches to the deal tab, index 1. The button set and the clearing of controls change
        /// only when the tab actually changes; a second click on the same tab goes straight to the
        /// refresh.
        /// </summary>
        private void cbMyDeal_Click(object sender, RoutedEventArgs e)
        {
            if (tabControl.SelectedIndex != 1)
            {
                tabControl.SelectedIndex = 1;
                btnExport.Visibility = Visibility.Visible;
                btnAdd.Visibility = Visibility.Hidden;
                btnDelete.Visibility = Visibility.Visible;
                btnDeal.Visibility = Visibility.Visible;
                btnDeal.Content = "取消成交";
                btnRollback.Visibility = Visibility.Hidden;
                btnEdit.Visibility = Visibility.Visible;
                clearControl();
            }
            // Refreshes only while status is set. The argument is true only when both the
            // transaction radio button and the "my deal" box are checked, and each control is
            // null-checked first.
            if (status)
            {
                bool isbackcolor = false; //判断成交显示为true
                if (rbTransaction != null && cbMyDeal != null)
                {
                    if (rbTransaction.IsChecked == true && cbMyDeal.IsChecked == true)
                    {
                        isbackcolor = true;
                    }
                }
                refreshData(isbackcolor);
            }
        }
        #endregion

        #region 授信组设置

        /// <summary>
        /// 授信组设置的点击动作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSetting_Click(object sender, RoutedEventArgs e)
        {
            // The model stays null when no group is selected, so the setting window opens without
            // a preselected group.
            bool isNew = false; ListBoxItem i = null;
            CreDitGroupingModel model = null;
            if (lbCreditGrouping.SelectedIndex != -1) //选中其中的一行
            {
                i = (lbCreditGrouping.SelectedItem as ListBoxItem); //得到选中的行
                model = i.DataContext as CreDitGroupingModel; //得到授信组的数据
            }

            // The window receives a new list holding the same group objects. isNew tells whether a
            // new window was created, which is shown, or an existing one was returned, which is
            // brought to the front.
            var view = CreditGroupingWindow.CreateInstrance(new List<CreDitGroupingModel>(sourceCreDitGroupingModelList), model, out isNew); //授信组设置页面
            if (isNew)
                view.Show();
            else
                view.Activate(); 
        }


        /// <summary>
        /// 选择组们的点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lbCreditGrouping_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The sender is the list box item itself, so a click on a selected item clears it
            // instead of leaving it selected.
            var _m = sender as ListBoxItem;
            if (_m != null)
            {
                if (_m.IsSelected)
                {
                    // The organisation column and panel are hidden only when no other item is
                    // still selected. In the offer view the organisation filter on Defaultpo is
                    // cleared and the data reloaded.
                    _m.IsSelected = false;
                    if (lbCreditGrouping.SelectedIndex == -1)
                    {
                        gdDatas.ColumnDefinitions[1].Width = new GridLength(0);
                        bdOrganList.Visibility = Visibility.Collapsed;
                    }
                    if (rbBillOffer.IsChecked == true)
                    {
                        Defaultpo.isAddOrganization = false;
                        Defaultpo.BankNames = new List<OrganizationInfoModel>();
                        refreshData(false);
                    }
                    // Marking the event handled stops the list box from selecting the item again
                    // on this same click.
                    e.Handled = true;
                }
                else
                {
                    // Selecting opens the organisation column at width 246 and shows the panel.
                    // The event is not marked handled here, so the list box processes the click as
                    // well.
                    _m.IsSelected = true;
                    gdDatas.ColumnDefinitions[1].Width = new GridLength(246);
                    bdOrganList.Visibility = Visibility.Visible;
                    if (_m.DataContext != null)
                    {
                        var i = (_m.DataContext as CreDitGroupingModel);
                        if (i != null && i.OrganizationInfoList != null && i.OrganizationInfoList.Count > 0)
                        {
                            // Only in the offer view are the organisation amounts filled from the
                            // ticked bills, and only when DefaultOfferList has offers. The
                            // returned list is not used; the amounts are written into the group's
                            // organisation objects in place.
                            if ((bool)rbBillOffer.IsChecked)
                            {
                                List<RalmetecBrokerBillOffer> _data = new List<RalmetecBrokerBillOffer>();
                                _data = new List<RalmetecBrokerBillOffer>(DefaultOfferList);

                                if (_data.Count > 0 )
                                {
                                    GetRalmetecBrokerBillOfferdetails(_data, i.OrganizationInfoList);
                                }
                            } 

                            organizationInfoModel = new ObservableCollection<OrganizationInfoModel>(i.OrganizationInfoList);
                            bdOrganList.DataContext = organizationInfoModel;
                            organizationInfoModel = new ObservableCollection<OrganizationInfoModel>(i.OrganizationInfoList);
                            bdOrganList.DataContext = organizationInfoModel;
                            // A group with organisations stores them as the filter on Defaultpo. A
                            // group without any stores an empty list but still sets
                            // isAddOrganization to true.
                            Defaultpo.isAddOrganization = true;
                            Defaultpo.BankNames = i.OrganizationInfoList;
                        }
                        else
                        {
                            organizationInfoModel = new ObservableCollection<OrganizationInfoModel>(new List<OrganizationInfoModel>());
                            bdOrganList.DataContext = organizationInfoModel;
                            Defaultpo.isAddOrganization = true;
                            Defaultpo.BankNames = new List<OrganizationInfoModel>();
                        }
                        // This reload happens in every view whenever the clicked item has a data
                        // context, unlike the deselect path, which reloads only in the offer view.
                        refreshData(false);
                    }
                }
            }
        }
        #endregion

        #region 任务组信息设计方法
        /// <summary>
        /// Collects the ticked details of all given offers and writes into each organisation's
        /// OrganizationMoney the sum of matching bills' QtyNum divided by 10000, kept as a string.
        /// The organisation objects are changed in place and the ticked list is returned. With no
        /// offers, or no ticked bills, every organisation's amount becomes "0".
        /// </summary>
        private List<RalmetecBrokerBillOfferdetail> GetRalmetecBrokerBillOfferdetails(List<RalmetecBrokerBillOffer> ralmetecBrokerBillOffers, List<OrganizationInfoModel> organizationInfoList)
        {
            int wanPerYi = 10000;
            List<RalmetecBrokerBillOfferdetail> result = new List<RalmetecBrokerBillOfferdetail>();
            if (ralmetecBrokerBillOffers.Count > 0)
            {
                for (int i = 0; i < ralmetecBrokerBillOffers.Count; i++)
                {
                    if (ralmetecBrokerBillOffers[i].OfferDetails != null && ralmetecBrokerBillOffers[i].OfferDetails.Count > 0)
                    {
                        foreach (var item in ralmetecBrokerBillOffers[i].OfferDetails)
                        {
                            // Contains keeps a detail from being counted twice when the same
                            // object appears under more than one offer.
                            if (item.IsToExport && !result.Contains(item))
                            {
                                result.Add(item);
                            }
                        }
                    }
                }
                #region 数据明细表
                if (result.Count > 0)
                {
                    foreach (OrganizationInfoModel organization in organizationInfoList)
                    {
                        // Each organisation starts from "0", so repeated calls recompute the
                        // amount rather than add to the previous one.
                        organization.OrganizationMoney = "0";

                        //organization.OrganizationName存在”银行“，则将organizationStr尾部多余的去除
                        string organizationStr = organization.OrganizationName;
                        if (!string.IsNullOrWhiteSpace(organization.OrganizationName))
                        {
                            // The organisation name is cut just after the first "银行"; for example,
                            // "甲银行某分行" becomes "甲银行". A name without "银行" is used whole, and an
                            // empty name is skipped and keeps "0".
                            int location = organization.OrganizationName.IndexOf("银行");
                            if (location != -1)
                            {
                                organizationStr = organization.OrganizationName.Substring(0, location) + "银行";
                            }
                        }

                        if (!string.IsNullOrWhiteSpace(organizationStr))
                        {
                            foreach (var item in result)
                            {
                                if (!string.IsNullOrWhiteSpace(item.Acceptbank))
                                {
                                    // An acceptor bank containing "银行" is cut the same way. It
                                    // matches when it equals the cut organisation name, passes
                                    // IsContainBank with the organisation's short names, or is
                                    // contained in the full organisation name.
                                    int location = item.Acceptbank.IndexOf("银行");
                                    if (location != -1)
                                    {
                                        string itemAcceptbank = item.Acceptbank.Substring(0, location) + "银行";
                                        if (itemAcceptbank == organizationStr || InstBankHandler.Instance.IsContainBank(organization.ShortNames, itemAcceptbank)
                                            || organization.OrganizationName.Contains(itemAcceptbank))
                                        {
                                            if (string.IsNullOrWhiteSpace(organization.OrganizationMoney))
                                            {
                                                organization.OrganizationMoney = "0";
                                            }

                                            decimal billQty = 0;
                                            if (decimal.TryParse(organization.OrganizationMoney, out billQty))
                                            {
                                                // Adds this bill's share to the amount parsed so
                                                // far. Two matching bills of 30000 each take "0" to
                                                // "3" and then to "6". One bill can be added to
                                                // several organisations if it matches each of them.
                                                organization.OrganizationMoney = (billQty + item.QtyNum / wanPerYi).ToString();
                                            }

                                        }
                                    }
                                    else
                                    {
                                        // An acceptor bank without "银行" matches when it contains
                                        // the full organisation name or passes IsContainBank.
                                        if (item.Acceptbank.Contains(organization.OrganizationName) || InstBankHandler.Instance.IsContainBank(organization.ShortNames, item.Acceptbank))
                                        {
                                            if (string.IsNullOrWhiteSpace(organization.OrganizationMoney))
                                            {
                                                organization.OrganizationMoney = "0";
                                            }

                                            decimal billQty = 0;
                                            if (decimal.TryParse(organization.OrganizationMoney, out billQty))
                                            {
                                                organization.OrganizationMoney = (billQty + item.QtyNum / wanPerYi).ToString();
                                            }

                                        }
                                    }
                                }
                            }

                            if (string.IsNullOrWhiteSpace(organization.OrganizationMoney))
                            {
                                organization.OrganizationMoney = "0";
                            }
                        }
                    }
                } 
                else
                {
                    foreach (var item in organizationInfoList)
                    {
                        item.OrganizationMoney = 0.ToString();
                    }
                }
                #endregion


            }

            else
            {
                foreach (var item in organizationInfoList)
                {
                    item.OrganizationMoney = 0.ToString();
                }
            }
            // Callers in this document ignore the returned list and use only the amounts written
            // into the organisations.
            return result;
        }
        #endregion

        #region 协议任务组设置
        /// <summary>
        /// 协议任务组设置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnGroupList_Click(object sender, RoutedEventArgs e)
        {
            // The button toggles the popup; a click while it is open closes it and does nothing
            // else.
            if (tbGroupListPop.IsOpen)
            {
                tbGroupListPop.IsOpen = false;
                return;
            }

            tbGroupListPop.IsOpen = true;
            // The grid shows every group, not just the four in the list box.
            dgGroupList.DataContext = sourceCreDitGroupingModelList;
            if (lbCreditGrouping.SelectedIndex != -1)
            {
                var _m = (lbCreditGrouping.SelectedItem as ListBoxItem);
                if (_m != null)
                {
                    var i = _m.DataContext as CreDitGroupingModel;
                    if (i != null)
                    {
                        // s counts every grid item, including any that are not group models, so it
                        // stays aligned with the grid's own indexes. The first item with the same
                        // GroupId is selected.
                        int s = 0;
                        foreach (var item in dgGroupList.Items)
                        {
                            var c = item as CreDitGroupingModel;
                            if (c != null)
                            {
                                if (i.GroupId == c.GroupId)
                                {
                                    dgGroupList.SelectedIndex = s;
                                    return;
                                }
                            }
                            s++;
                        }
                    }
                }

            }
        }

        private void dgGroupList_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Picking a group in the popup grid rebuilds the four list box slots around it,
            // selects its slot and loads its organisations.
            var groupcount = sourceCreDitGroupingModelList.Count;
            var _grid = sender as DataGrid;
            if (_grid != null)
            {
                var _m = _grid.SelectedItem as CreDitGroupingModel;
                if (_m != null)
                {
                    gdDatas.ColumnDefinitions[1].Width = new GridLength(236);
                    bdOrganList.Visibility = Visibility.Visible;
                    // The offset is how far the group sits from the end of the list in GroupIndex
                    // terms. A negative offset matches neither branch, so the slots and the list
                    // box selection stay as they were. When there are fewer than four groups, Skip
                    // gets a negative count and returns every group.
                    int _selectedIndex = groupcount - _m.GroupIndex;
                    if (_selectedIndex >= 0 && _selectedIndex <= 3)
                    {
                        // Within the newest four, the last four groups are shown and the slot is
                        // counted back from the last filled slot; for example with 10 groups and
                        // GroupIndex 9, the offset is 1 and slot 2 is selected, and with 2 groups
                        // and GroupIndex 1, slot 0 is selected.
                        creDitGroupingModelList = new ObservableCollection<CreDitGroupingModel>(sourceCreDitGroupingModelList.Skip(groupcount - 4).Take(4));
                        lbCreditGrouping.SelectedIndex = Math.Min(groupcount, 4) - 1 - _selectedIndex;
                    }
                    else if (_selectedIndex > 3)
                    {
                        // For older groups, the window starts at position GroupIndex - 1 and slot
                        // 0 is selected. For example, with 10 groups and GroupIndex 3 the offset
                        // is 7, Skip(2) shows positions 2 to 5, and slot 0 holds position 2.
                        lbCreditGrouping.SelectedIndex = 0;
                        creDitGroupingModelList = new ObservableCollection<CreDitGroupingModel>(sourceCreDitGroupingModelList.Skip(groupcount - _selectedIndex - 1).Take(4));
                    }

                    // The window is copied into the four fixed list box items in order. If it
                    // holds fewer than four groups, the remaining items keep whatever they showed
                    // before.
                    int i = 0;
                    foreach (var item in creDitGroupingModelList)
                    {
                        i++;
                        switch (i)
                        {
                            case 1:
                                lbCreditGrouping1.DataContext = item;
                                lbCreditGrouping1.Content = item.ToString();
                                break;
                            case 2:
                                lbCreditGrouping2.DataContext = item;
                                lbCreditGrouping2.Content = item.ToString();
                                break;
                            case 3:
                                lbCreditGrouping3.DataContext = item;
                                lbCreditGrouping3.Content = item.ToString();
                                break;
                            case 4:
                                lbCreditGrouping4.DataContext = item;
                                lbCreditGrouping4.Content = item.ToString();
                                break;
                        }
                    }

                    // Same organisation handling as a click in the list box: amounts are filled
                    // only in the offer view with offers present, then the panel is rebound and
                    // Defaultpo gets the organisation filter.
                    if (_m.OrganizationInfoList != null && _m.OrganizationInfoList.Count > 0)
                    {
                        if ((bool)rbBillOffer.IsChecked)
                        {
                            List<RalmetecBrokerBillOffer> _data = new List<RalmetecBrokerBillOffer>();
                            _data = new List<RalmetecBrokerBillOffer>(DefaultOfferList);
                            if (_data.Count > 0)
                            {
                                GetRalmetecBrokerBillOfferdetails(_data, _m.OrganizationInfoList);
                            }
                        }
                        organizationInfoModel = new ObservableCollection<OrganizationInfoModel>(_m.OrganizationInfoList);
                        bdOrganList.DataContext = organizationInfoModel;
                        Defaultpo.BankNames = _m.OrganizationInfoList;
                        Defaultpo.isAddOrganization = true;
                    }
                    else
                    {
                        organizationInfoModel = new ObservableCollection<OrganizationInfoModel>(new List<OrganizationInfoModel>());
                        bdOrganList.DataContext = organizationInfoModel;
                        Defaultpo.BankNames = new List<OrganizationInfoModel>();
                        Defaultpo.isAddOrganization = true;
                    }
                }
                else
                {
                    // With no row picked, the selection and the panel are cleared and the filter
                    // is switched off, while BankNames keeps its last list.
                    lbCreditGrouping.SelectedIndex = -1;
                    gdDatas.ColumnDefinitions[1].Width = new GridLength(0);
                    bdOrganList.Visibility = Visibility.Collapsed;
                    Defaultpo.isAddOrganization = false;
                }
                // Unlike the list box click, the popup reloads data only in the offer view.
                if ((bool)rbBillOffer.IsChecked)
                {
                    refreshData(false);
                }
            }
        }

        #endregion

        #region 单击明细数据的时候，便实现全选或则全不选的效果
        /// <summary>
        /// 单击明细数据的时候，便实现全选或则全不选的效果
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DetailConfiguration_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The sender's data context must be a detail; nothing else, such as the drawee sums,
            // the offer's amount or its all-check, is recomputed in this handler.
            var r = (sender as FrameworkElement).DataContext as RalmetecBrokerBillOfferdetail; //单击的是这个

            // Flips the tick of the detail whose row was clicked.
            if (r.IsToExport)
            {
                r.IsToExport = false;
            }
            else
            {
                r.IsToExport = true;
            }

        }
        #endregion

        /// <summary>
        /// After a bill is ticked: the offer's all-check follows whether all its bills are ticked,
        /// and the amounts of the selected group's organisations follow the ticks.
        /// </summary>
        private void HeaderCheckBoxCheck(Xceed.Wpf.DataGrid.DataRow datarow)
        {
            // The detail is taken from the grid row, so a null row or a row bound to anything else
            // leaves everything unchanged.
            RalmetecBrokerBillOfferdetail detail = datarow?.DataContext as RalmetecBrokerBillOfferdetail;
            if (detail == null)
            {
                return;
            }
            // The offer is searched in the offer, deal and deleted lists together, so the
            // all-check follows in whichever view the bill was ticked.
            foreach (RalmetecBrokerBillOffer offer in DefaultOfferList.Concat(TransOfferList).Concat(DeleteOfferList).Where(o => o.Id == detail.Offerid))
            {
                // All returns true for an offer with no details, so such an offer counts as fully
                // ticked.
                offer.IsAllCheck = offer.OfferDetails.All(d => d.IsToExport);
            }
            // The organisation amounts are always rebuilt from DefaultOfferList, the offer view's
            // data, whichever view the tick came from.
            ReflashOrganizationMoney(DefaultOfferList);
        }

        /// <summary>
        /// 按 offers 中勾选的票据重算所选授信分组各机构的金额（亿）
        /// </summary>
        private void ReflashOrganizationMoney(ObservableCollection<RalmetecBrokerBillOffer> offers)
        {
            // Nothing happens when no group is selected or the selected group has no organisation
            // list.
            var group = (lbCreditGrouping.SelectedItem as ListBoxItem)?.DataContext as CreDitGroupingModel;
            if (group == null || group.OrganizationInfoList == null)
            {
                return;
            }
            // The amounts are written into the group's own organisation objects, and the panel is
            // then rebound to a new collection over those same objects so it shows the new
            // figures.
            GetRalmetecBrokerBillOfferdetails(new List<RalmetecBrokerBillOffer>(offers), group.OrganizationInfoList);
            organizationInfoModel = new ObservableCollection<OrganizationInfoModel>(group.OrganizationInfoList);
            bdOrganList.DataContext = organizationInfoModel;
        }

        /// <summary>
        /// 最近的 T 类型的可视父元素
        /// </summary>
        private T FindVisualParent<T>(DependencyObject element) where T : DependencyObject
        {
            // The walk starts at the element's parent, so the element itself is never returned. It
            // climbs to the root and returns the nearest ancestor of type T, or null when the
            // element is null or has no such ancestor.
            for (DependencyObject parent = element == null ? null : System.Windows.Media.VisualTreeHelper.GetParent(element); parent != null; parent = System.Windows.Media.VisualTreeHelper.GetParent(parent))
            {
                if (parent is T found)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
