/*
 * Lists the CRM contacts of one institution and, on OK, adds every selected contact to the given
 * group in a single request. The window closes and OnTraderChange fires only when the server
 * confirms the add. Otherwise the reply message is shown and the user can retry with the same
 * selection.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;
using RALMETEC.Broker.Plugin.Model.TransactionDetails;
using RALMETEC.Broker.Plugin.Utils;
using RALMETEC.Common.CRM;

namespace RALMETEC.Broker.Plugin.CopyUI
{
    /// <summary>
    /// 从机构的 CRM 交易员中选择，加入所选分组
    /// </summary>
    public partial class AddTraderWin : Window
    {
        private readonly GroupInfo group;

        /// <summary>
        /// 交易员加入成功时为 true
        /// </summary>
        public event Action<bool> OnTraderChange;

        public AddTraderWin(GroupInfo group, InstGroupInfo inst)
        {
            InitializeComponent();
            this.group = group;
            // With a null inst or group, the null-conditional parts become empty and only the
            // separating space remains.
            tbTitle.Text = inst?.formatInstName + " " + group?.formatGroupName;
            if (inst != null)
            {
                // Loads at most 200 contacts. Binding the DefaultView is why btnOk_Click reads the
                // selected items as DataRowView.
                lbTrader.ItemsSource = CRMDataHandler.Instance.SearchContactByInstId(inst.formatInstId, 200).DefaultView;
            }
        }

        private async void btnOk_Click(object sender, RoutedEventArgs e)
        {
            var traderIds = lbTrader.SelectedItems.Cast<DataRowView>().Select(r => r["idbkey"].ToString()).ToList();
            // With no group or no selection nothing is sent and no message is shown.
            if (group == null || traderIds.Count == 0)
            {
                return;
            }
            var reply = await BrokerCEDAServer.Instance.AddOrDeleteTrader(new DetailTraderRequest { operateType = (int)EditOperationType.Add, formatTraderIdList = traderIds, formatGroupId = group.formatGroupId });
            if (reply != null && reply.IsSuccess())
            {
                OnTraderChange?.Invoke(true);
                Close();
            }
            else
            {
                tbMsg.Text = reply == null ? "服务无响应" : reply.Msg;
            }
        }
    }
}
