/*
 * Drives a three-level drill-down over the send settings, each step a Query with a different
 * QueryType. Loading the window fetches groups, picking a group fetches its institutions, and
 * picking an institution fetches its traders. Changing group clears the trader grid before the
 * institution list reloads. Double-clicking a trader opens EditContactsWin with that trader and
 * the current traders list. When that window raises ReflachAction, the traders are fetched from
 * the server again.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RALMETEC.Broker.Plugin.Model.SendOrderSetting;
using RALMETEC.Broker.Plugin.Utils;
using RALMETEC.Broker.Plugin.ViewModel.SendInstSetting;

namespace RALMETEC.Broker.Plugin.Design
{
    /// <summary>
    /// 发送设置：发单组、组内机构与机构的交易员；双击交易员修改其交易所联系人
    /// </summary>
    public partial class InstSettingWin : Window
    {
        /// <summary>
        /// Replaced rather than modified on each load; the grid and EditContactsWin hold whichever
        /// list was current when they got it.
        /// </summary>
        private List<InstTraderViewModel> traders = new List<InstTraderViewModel>();

        public InstSettingWin()
        {
            InitializeComponent();
        }

        private async System.Threading.Tasks.Task<QueryIssueInstReply> Query(QueryType queryType, string groupId, string instId)
        {
            var reply = await BrokerCEDAServer.Instance.QueryIssueInstInfos(new QueryIssueInstRequest { QueryType = (int)queryType, GroupId = groupId, InstId = instId });
            // Every query sets the message line: blank on success, the reply text on failure, and
            // a no-response notice when the reply is null.
            tbMsg.Text = reply == null ? "服务无响应" : (reply.IsSuccess() ? string.Empty : reply.Msg);
            // Returns null both for no reply and for a failed reply, so callers need only a null
            // check.
            return reply != null && reply.IsSuccess() ? reply : null;
        }

        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // On failure the list is bound to null and stays empty.
            lbGroup.ItemsSource = (await Query(QueryType.GroupSearch, null, null))?.GroupInfos;
        }

        private async void lbGroup_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var group = lbGroup.SelectedItem as IssueGroup;
            // Cleared before the await so the previous group's traders aren't shown while
            // institutions load.
            dgTrader.ItemsSource = null;
            lbInst.ItemsSource = group == null ? null : (await Query(QueryType.InstSearch, group.GroupId, null))?.InstInfos;
        }

        private void lbInst_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            LoadTraders();
        }

        private async void LoadTraders()
        {
            var inst = lbInst.SelectedItem as IssueInst;
            // Reset before the await, so with no institution selected or a failed query the grid
            // ends up empty.
            traders = new List<InstTraderViewModel>();
            if (inst != null)
            {
                var reply = await Query(QueryType.InstTraderSearch, inst.GroupId, inst.InstId);
                if (reply != null && reply.InstTraders != null)
                {
                    traders = reply.InstTraders.Select(t => new InstTraderViewModel
                    {
                        InstId = t.InstId,
                        ContactId = t.InstTraderId,
                        Contact = t.InstTraderName,
                        IssuerId = t.InstIssueId,
                        ExchangeContactId = t.InstExchangeContactsId,
                        ExchangeContact = t.InstExchangeContactsName,
                        ExchangeQQ = t.InstExchangeContactsQQ
                    }).ToList();
                }
            }
            dgTrader.ItemsSource = traders;
        }

        private void dgTrader_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var trader = dgTrader.SelectedItem as InstTraderViewModel;
            if (trader == null)
            {
                return;
            }
            var win = new EditContactsWin(trader, traders) { Owner = this };
            // Reloads whatever bool the edit window passes.
            win.ReflachAction += ok => LoadTraders();
            win.ShowDialog();
        }
    }
}
