/*
 * Loads every institution with its groups and traders from BrokerCEDAServer and shows them in
 * three linked parts: the institution list GroupList, one InstGroupUI tile per group of the chosen
 * institution in wp_GroupInfo, and the chosen group's traders in InstDataGrid. The fields
 * selectIndex, _instGroupInfoSelect and selectGroup carry the current institution and group
 * between handlers. Each successful add, rename or delete request for an institution, group or
 * trader reloads everything through InitData. The group tiles are rebuilt in the selection-change
 * handler, which keeps at most five visible tiles by hiding the new-group button.
 */
using RALMETEC.Broker.Plugin.Model;
using RALMETEC.Broker.Plugin.Model.TransactionDetails;
using RALMETEC.Broker.Plugin.Utils;
using RALMETEC.Frame.UI;
using RALMETEC.Frame.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace RALMETEC.Broker.Plugin.CopyUI
{
    /// <summary>
    /// InstGroupSetting.xaml 的交互逻辑
    /// </summary>
    public partial class InstGroupSetting : Window
    {
        /// <summary>
        /// Replaced by a new collection on each load rather than updated in place, so the list is
        /// rebound every time.
        /// </summary>
        private ObservableCollection<InstGroupInfo> creDitGroupingModelList = new ObservableCollection<InstGroupInfo>();
        private ObservableCollection<TraderInfo> SelecttraderList = new ObservableCollection<TraderInfo>();
        private InstGroupInfo _instGroupInfoSelect;
        private GroupInfo selectGroup;
        /// <summary>
        /// Index of the institution to reselect after a reload; the constructor sets it to 0 before
        /// the first load.
        /// </summary>
        private int selectIndex = -1;
        public InstGroupSetting()
        {
            InitializeComponent();
            selectIndex = 0;
            InitData();
        }

        /// <summary>
        /// Async void and not awaited by the constructor, so the window opens before the data
        /// arrives and any exception from the query is not caught here.
        /// </summary>
        private async void InitData()
        {
            var modelPo = new BaseRequestPo();
            var infoModel = await BrokerCEDAServer.Instance.QueryInstGroupInfos(modelPo);
            if (infoModel != null && infoModel.formatInfos != null && infoModel.formatInfos.Count > 0)
            {
                // Clamps a stale index to the last item, for example after deleting the last of
                // four institutions: selectIndex 3 with 3 items becomes 2.
                if (selectIndex < 0 || selectIndex >= infoModel.formatInfos.Count)
                {
                    selectIndex = infoModel.formatInfos.Count - 1;
                }
                creDitGroupingModelList = new ObservableCollection<InstGroupInfo>(infoModel.formatInfos);
                GroupList.DataContext = creDitGroupingModelList;
                GroupList.SelectedIndex = selectIndex;
                // Set directly as well, so adding a group works even before any selection event
                // has run.
                _instGroupInfoSelect = infoModel.formatInfos[selectIndex];

            }
            else
            {
                // On a null or empty reply the list, its selection and the current institution are
                // all cleared.
                creDitGroupingModelList = new ObservableCollection<InstGroupInfo>();
                GroupList.DataContext = creDitGroupingModelList;
                GroupList.SelectedIndex = -1;
                _instGroupInfoSelect = null;
            }
        }
        /// <summary>
        /// 删除机构
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void btnDeleteImage_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The delete button sits inside a list row, so its DataContext is that row's
                // institution.
                var value = (sender as Button).DataContext as InstGroupInfo;
                var request = new DetailInstRequestPo()
                {
                    operateType = (int)EditOperationType.Delete,
                    formatInstId = value.formatInstId
                };
                // On success the whole tree is reloaded instead of removing the row locally.
                var reply = await BrokerCEDAServer.Instance.AddOrDeleteInst(request);
                if (reply.IsSuccess())
                {
                    InitData();
                }
                else
                {
                    // On failure the server's message is shown in a modal warning owned by this
                    // window, and the data stays as it was.
                    var winGui = new SysWarnGUI();
                    var owner = Window.GetWindow(this);
                    if (owner != null)
                    {
                        winGui.Owner = owner;
                    }
                    winGui.setWarnMsg(reply.Msg);
                    winGui.ShowDialog();
                }
            }
            catch (Exception ep)
            {
                // Errors are only logged; the user sees no message.
                LogHelper.Error(ep.ToString());
            }
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Rebuilds the group tiles whenever the chosen institution changes, including the
        /// reselection made by InitData after a reload.
        /// </summary>
        private void GroupList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (GroupList.SelectedItem != null)
            {
                var selectValue = GroupList.SelectedItem as InstGroupInfo;
                _instGroupInfoSelect = selectValue;
                // The strip is cleared first, so an institution with no groups also empties the
                // trader grid, then returns.
                wp_GroupInfo.Children.Clear();
                if (selectValue == null || selectValue.groupInfos == null || selectValue.groupInfos.Count == 0)
                {
                    selectGroup = null;
                    SetTradeInfo();
                    // The index is remembered even when the institution has no groups, so the next
                    // reload returns to it.
                    selectIndex = GroupList.SelectedIndex;
                    btn_addGroup.Visibility = Visibility.Visible;
                    return;
                }

                foreach (var group in selectValue.groupInfos)
                {
                    // The previous selectGroup is compared by id, so after a reload the same group
                    // is highlighted again if it still exists.
                    var groupUi = new InstGroupUI(group);
                    groupUi.DataContext = group;
                    groupUi.tb_groupName.Text = group.formatGroupName;
                    if (this.selectGroup != null && (this.selectGroup.formatGroupId == group.formatGroupId))
                    {
                        groupUi.isSelect = true;
                    }
                    // Each tile reports selection clicks and add, rename or delete requests back
                    // to this window.
                    groupUi.OnOperation += InstGroupUI_OnOperation;
                    groupUi.OnSelectChanged += InstGroupUI_OnSelectChanged;
                    wp_GroupInfo.Children.Add(groupUi);
                }

                selectIndex = GroupList.SelectedIndex;
                // Picks the highlighted tile, or falls back to the first tile, and binds its
                // traders.
                SetControlStyle();
            }
            // Deleted tiles hide themselves and stay in Children until the reload, so only visible
            // tiles are counted against the limit.
            List<UIElement> vblist = new List<UIElement>();
            //操作过后，有的组隐藏，所以要判断是否继续显示新建组
            foreach (UIElement vbelement in this.wp_GroupInfo.Children)
            {
                if (vbelement.Visibility == Visibility.Visible)
                {
                    vblist.Add(vbelement);
                }
            }

            // Five visible tiles hide the new-group button; four show it.
            if (vblist.Count >= 5)
            {
                btn_addGroup.Visibility = Visibility.Hidden;
            }
            else
            {
                btn_addGroup.Visibility = Visibility.Visible;
            }
        }


        /// <summary>
        /// Needs at least one tile in wp_GroupInfo and assumes every child is an InstGroupUI. The
        /// first tile with isSelect set wins and is repainted. If no tile is set, the first tile
        /// becomes selected, so some group is always bound to the trader grid.
        /// </summary>
        private void SetControlStyle()
        {
            bool isSelecttedClick = false;
            foreach (var temp in wp_GroupInfo.Children)
            {
                var groupUi = temp as InstGroupUI;
                if (groupUi.isSelect)
                {
                    isSelecttedClick = true;
                    groupUi.ReSelectstatus();
                    selectGroup = groupUi._groupInfo;
                    SetTradeInfo();
                    break;
                }
            }
            if (!isSelecttedClick)
            {
                var groupUi = wp_GroupInfo.Children[0] as InstGroupUI;
                groupUi.isSelect = true;
                groupUi.ReSelectstatus();
                selectGroup = groupUi._groupInfo;
                SetTradeInfo();
            }
        }

        /// <summary>
        /// Rebinds InstDataGrid to a fresh copy of the selected group's traders, or to an empty
        /// list when there is no group or it has no traders.
        /// </summary>
        private void SetTradeInfo()
        {
            if (selectGroup != null && selectGroup.traderInfos != null)
            {
                SelecttraderList = new ObservableCollection<TraderInfo>(selectGroup.traderInfos);
            }
            else
            {
                SelecttraderList = new ObservableCollection<TraderInfo>();
            }
            InstDataGrid.DataContext = SelecttraderList;
        }

        private void GroupList_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {            
        }

        /// <summary>
        /// Opens the add-institution dialog and reloads only when that dialog reports true.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            var addinstsWin = new AddInstsWin();
            addinstsWin.OnUpdateData += AddInstsWin_OnUpdateData;
            addinstsWin.ShowDialog();
        }

        private void AddInstsWin_OnUpdateData(bool obj)
        {
            if (obj)
            {
                InitData();
            }
        }

        private void cb_all_Click(object sender, RoutedEventArgs e)
        {
            
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            
        }

        private void ManagerInstTrader(object sender, MouseButtonEventArgs e)
        {
         
        }

        /// <summary>
        /// Adds a draft tile already in rename mode with an empty name and the Add operation.
        /// Nothing is sent to the server until the user presses Enter in that tile. The draft has
        /// only the institution id; its group id stays unset.
        /// </summary>
        private void btn_addGroup_Click(object sender, RoutedEventArgs e)
        {
            if (_instGroupInfoSelect == null)
            {
                return;
            }
            var groupInfo = new GroupInfo();
            groupInfo.formatInstId = _instGroupInfoSelect.formatInstId;
            var groupUi = new InstGroupUI(groupInfo);
            groupUi.tb_groupName.Visibility = Visibility.Hidden;
            groupUi.txt_groupName.Visibility = Visibility.Visible;
            groupUi.txt_groupName.Text = "";
            groupUi.OperationType = (int)EditOperationType.Add;
            groupUi.DataContext = groupInfo;
            groupUi.OnOperation += InstGroupUI_OnOperation;
            groupUi.OnSelectChanged += InstGroupUI_OnSelectChanged;
            wp_GroupInfo.Children.Add(groupUi);
            //新建组，五个时不可新建
            List<UIElement> vblist = new List<UIElement>();
            foreach (UIElement vbelement in this.wp_GroupInfo.Children)
            {
                if (vbelement.Visibility == Visibility.Visible)
                {
                    vblist.Add(vbelement);
                }
            }
            if (vblist.Count >= 5)
            {
                btn_addGroup.Visibility = Visibility.Hidden;
            }
            else
            {
                btn_addGroup.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// 机构组选择联动
        /// </summary>
        /// <param name="arg1"></param>
        /// <param name="arg2"></param>
        private void InstGroupUI_OnSelectChanged(GroupInfo arg1, bool arg2)
        {
            if (arg2)
            {
                foreach (var temp in wp_GroupInfo.Children)
                {
                    var groupUi = temp as InstGroupUI;
                    if (groupUi._groupInfo.formatGroupId != arg1.formatGroupId)
                    {
                        groupUi.isSelect = false;
                        groupUi.ReSelectstatus();
                    }
                    else
                    {
                        selectGroup = groupUi._groupInfo;
                        SetTradeInfo();
                    }
                }
            }
            else
            {
                foreach (var temp in wp_GroupInfo.Children)
                {
                    var groupUi = temp as InstGroupUI;
                    groupUi.isSelect = false;
                    groupUi.ReSelectstatus();
                }
                
                
            }
            // In the selected case this finds the tile just chosen and rebinds its traders a
            // second time.
            SetControlStyle();
        }
        /// <summary>
        /// 分组编辑或新增
        /// </summary>
        /// <param name="obj"></param>
        private async void InstGroupUI_OnOperation(int obj, GroupInfo groupInfo)
        {
            try
            {
                var request = new DetailGroupRequest()
                {
                    operateType = obj,
                    formatInstId = groupInfo.formatInstId,
                    formatGroupId = groupInfo.formatGroupId,
                    formatGroupName = groupInfo.formatGroupName
                };
                var reply = await BrokerCEDAServer.Instance.AddOrDeleteGroup(request);
                if (reply.IsSuccess())
                {
                    InitData();
                }
                else
                {
                    var winGui = new SysWarnGUI();
                    var owner = Window.GetWindow(this);
                    if (owner != null)
                    {
                        winGui.Owner = owner;
                    }
                    winGui.setWarnMsg(reply.Msg);
                    winGui.ShowDialog();
                }
            }
            catch (Exception ep)
            {
                LogHelper.Error(ep.ToString());
            }
        }

        private void Window_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void btn_AddTrader_Click(object sender, RoutedEventArgs e)
        {
            // The trader dialog receives the current group and institution. selectGroup can be
            // null when the institution has no groups.
            var instTraderWin = new AddTraderWin(selectGroup, _instGroupInfoSelect);
            instTraderWin.OnTraderChange += AddTraderWin_OnTraderChange;           
            instTraderWin.ShowDialog();
        }

        /// <summary>
        /// Reloads on any change notification, whatever the flag says.
        /// </summary>
        private void AddTraderWin_OnTraderChange(bool obj)
        {
            InitData();
        }

        /// <summary>
        /// 删除交易员
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void btnDeleteTraderImage_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var value = (sender as Button).DataContext as TraderInfo;
                if (value == null)
                {
                    return;
                }
                var traderList = new List<string>();
                traderList.Add(value.formatTraderId);
                var request = new DetailTraderRequest()
                {
                    operateType = (int)EditOperationType.Delete,
                    formatTraderIdList = traderList,
                    formatGroupId = selectGroup.formatGroupId,
                };
                var reply = await BrokerCEDAServer.Instance.AddOrDeleteTrader(request);
                if (reply.IsSuccess())
                {
                    InitData();
                }
                else
                {
                    var winGui = new SysWarnGUI();
                    var owner = Window.GetWindow(this);
                    if (owner != null)
                    {
                        winGui.Owner = owner;
                    }
                    winGui.setWarnMsg(reply.Msg);
                    winGui.ShowDialog();
                }
            }
            catch (Exception ep)
            {
                LogHelper.Error(ep.ToString());
            }
        }
    }
}
