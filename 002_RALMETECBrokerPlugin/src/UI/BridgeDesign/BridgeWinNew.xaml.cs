/*
 * Keeps the bridge window's three panes in step with pushes. Order updates and bridge-state pushes
 * rebuild the deal list only while the window is visible. Bridge-list changes rebuild the bridge
 * rows, and review pushes replace or add a review line. Each push handler moves onto the window's
 * Dispatcher before it touches controls. Text the user edits for a deal is kept by execId in
 * editMemory and editedTexts, so a rebuild preserves it until the deal leaves the bridge list or
 * OnClear wipes everything.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using RALMETEC.Broker.Plugin.Model;
using RALMETEC.Broker.Plugin.Model.CrossBridge;
using RALMETEC.Broker.Plugin.UI.BridgeDesign.EditMemory;
using RALMETEC.Broker.Plugin.Utils;
using RALMETEC.Frame.Utils;

namespace RALMETEC.Broker.Plugin.UI.BridgeDesign
{
    /// <summary>
    /// 过桥：上为本人的桥，每行输入成交内码后添加或预留；中为本人与他人过桥订单中有桥的成交及其过桥文本，
    /// 可筛选、分组；下为桥审核。运行在自己的界面线程上，关闭时只隐藏，再次过桥时刷新后显示
    /// </summary>
    public partial class BridgeWinNew : Window
    {
        /// <summary>
        /// Records which execIds hold user-edited text; editedTexts holds the text itself.
        /// </summary>
        private readonly BridgeEditMemory editMemory = new BridgeEditMemoryImpl();
        /// <summary>
        /// The rows bound to the grid; ReFlash reads them to save edited text before replacing
        /// them.
        /// </summary>
        private List<BridgeOrderDetail> rows = new List<BridgeOrderDetail>();
        private readonly Dictionary<string, string> editedTexts = new Dictionary<string, string>();

        public BridgeWinNew()
        {
            InitializeComponent();
            // Every EFilterType member is offered as a filter, starting with 全部.
            cbFilter.ItemsSource = Enum.GetValues(typeof(EFilterType));
            cbFilter.SelectedItem = EFilterType.全部;

            var server = BrokerCEDAServer.Instance;
            server.OnBridgeReviewChange += Server_OnBridgeReviewChange;
            server.OnBridgeStateChange += Server_OnBridgeStateChange;
            // Review pushes come on a topic built from the topic prefix and this session's id.
            server.SubScribe(new string[] { server.Topic_Prefix_BridgeReview + LocalEnv.UserInfo.SessionID });
            OrderHandler.Instance.UpdateOrder += Instance_UpdateOrder;
            // The window is hidden rather than closed, so these handlers keep serving the same
            // instance.
            UserBridgeHandler.Instance.BridgesChanged += Instance_BridgesChanged;

            // Bridges are loaded first because ShowBridges lists them and ReFlash looks up bridge
            // names among them.
            UserBridgeHandler.Instance.Load();
            ShowBridges();
            LoadReviews();
            ReFlash();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Closing only hides the window; ReFlash and OnClear keep working on the hidden
            // instance.
            e.Cancel = true;
            Hide();
        }

        /// <summary>
        /// 按当前订单重排过桥列表；本人改过文本的成交保留所改的文本
        /// </summary>
        public void ReFlash()
        {
            // A text being edited is committed first: the grid's source can't be replaced during an edit.
            dgBridge.CommitEdit(DataGridEditingUnit.Row, true);
            // Saves the current text of every row still flagged as edited before the list is
            // rebuilt.
            foreach (var r in rows.Where(r => editMemory.CheckEditStatus(r.execId)))
            {
                editedTexts[r.execId] = r.OrderTxt;
            }
            var orders = OrderHandler.Instance.GetAllOrder(true);
            // A null filter selection falls back to 全部; grouping follows the checkbox.
            var list = BridgeHelper.GetBridgeOrders(orders, (EFilterType)(cbFilter.SelectedItem ?? EFilterType.全部), tbFilter.Text, cbGroup.IsChecked == true);
            foreach (var d in list)
            {
                // When the bridge isn't one of the user's own, the names stored on the bridge
                // order are used, so the text still names the bridge.
                var bridge = UserBridgeHandler.Instance.GetBridgeById(d.bridgeOrder.instId, d.bridgeOrder.instTradeId)
                    ?? new UserBridge { bankName = d.bridgeOrder.instName, bankAgentName = d.bridgeOrder.instTradeName };
                // The sequence shown, two spaces, then the bridge text, for example "12  240210.IB
                // 24国开10 2.15 5000 +1 甲 出给 桥(张三) 出给 乙".
                d.OldOrderTxt = $"{d.ShowSeq}  {BridgeHelper.CreateBridgeTxt(d, "B,O", bridge)}";
                // Saved text is reused only when the deal is flagged and a saved text exists.
                // Otherwise the text is rebuilt from OldOrderTxt plus fee, recipient, channel and
                // remark.
                d.OrderTxt = editMemory.CheckEditStatus(d.execId) && editedTexts.TryGetValue(d.execId, out var text) ? text : BridgeHelper.GetBridgeTxt(d, bridge, d.OldOrderTxt);
            }
            // An edited text is forgotten once its deal leaves the bridge list, not when a filter hides it.
            var live = BridgeHelper.GetBridgeOrders(orders, EFilterType.全部, null, false).Select(d => d.execId);
            // ToList copies the stale keys first, because the dictionary is changed inside the
            // loop; each stale key is dropped from both stores.
            foreach (var key in editedTexts.Keys.Except(live).ToList())
            {
                editMemory.DeleteByKey(key);
                editedTexts.Remove(key);
            }
            rows = list;
            // A new list is assigned each time, so the grid rebinds to it.
            dgBridge.ItemsSource = rows;
        }

        /// <summary>
        /// 清算重载订单之后：忘掉改过的文本，重新加载桥与审核，显示重载的订单
        /// </summary>
        public void OnClear()
        {
            // Both edit stores are wiped and rows is emptied before ReFlash, so it has no edited
            // text to keep.
            editMemory.Clear();
            editedTexts.Clear();
            rows = new List<BridgeOrderDetail>();
            UserBridgeHandler.Instance.Load();
            LoadReviews();
            ReFlash();
        }

        private void Filter_Changed(object sender, RoutedEventArgs e)
        {
            ReFlash();
        }

        private void Instance_UpdateOrder(OrderPo order)
        {
            // Order pushes arrive off the UI thread. The visibility check runs on the Dispatcher,
            // so a hidden window skips the rebuild.
            Dispatcher.BeginInvoke(new Action(() => { if (IsVisible) ReFlash(); }));
        }

        private void Server_OnBridgeStateChange(BridgeReserveState state)
        {
            Dispatcher.BeginInvoke(new Action(() => { if (IsVisible) ReFlash(); }));
        }

        private void Instance_BridgesChanged()
        {
            // Bridge rows are rebuilt even while the window is hidden.
            Dispatcher.BeginInvoke(new Action(ShowBridges));
        }

        private void ShowBridges()
        {
            // All bridge rows are created again from UserBridgeHandler's current bridges.
            spBridges.Children.Clear();
            foreach (var bridge in UserBridgeHandler.Instance.Bridges)
            {
                var ui = new BridgeInfoUI();
                ui.Init(bridge);
                // Each closure captures the bridge of its own iteration, so a row's Add and
                // Reserve act on that row's bridge.
                ui.OnAddBridge += seq => SendBridge(bridge, seq, ECommandType.添加桥);
                ui.OnReserveBridge += seq => SendBridge(bridge, seq, ECommandType.预约桥);
                spBridges.Children.Add(ui);
            }
        }

        private void SendBridge(UserBridge bridge, string seq, ECommandType commandType)
        {
            // Null covers both a seq that doesn't parse and a seq with no live deal.
            if (BridgeHelper.SendBridge(seq, bridge, commandType) == null)
            {
                Warn("找不到内码为 " + seq + " 的成交");
            }
        }

        private void Warn(string msg)
        {
            var warn = new Frame.UI.SysWarnGUI { Owner = this };
            warn.tbTitle.Text = "过桥";
            warn.tbMsg.Text = msg;
            warn.Show();
        }

        private void dgBridge_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            // A deal is marked as edited only when an edit of the order-text column is committed;
            // cancelled edits and other columns don't mark it.
            if (e.Column == colOrderTxt && e.EditAction == DataGridEditAction.Commit && e.Row.Item is BridgeOrderDetail d)
            {
                editMemory.Add(d.execId, true);
            }
        }

        private void btnBatch_Click(object sender, RoutedEventArgs e)
        {
            // Non-modal, whereas the config window below is modal and blocks this window until it
            // closes.
            new BatchCrossBridgeWin { Owner = this }.Show();
        }

        private void btnConfig_Click(object sender, RoutedEventArgs e)
        {
            new BridgeConfigWin { Owner = this }.ShowDialog();
        }

        #region 桥审核
        private void LoadReviews()
        {
            // The query runs synchronously on the calling thread.
            var reply = BrokerCEDAServer.Instance.QueryBridgeReviews();
            // The list is cleared before the reply is checked, so a failed query leaves it empty
            // and only logs.
            lbReview.Items.Clear();
            if (reply == null || !reply.IsSuccess() || reply.datas == null)
            {
                LogHelper.Warn("queryBridgeReviews failed: " + (reply == null ? "no reply" : reply.Msg));
                return;
            }
            foreach (var review in reply.datas)
            {
                lbReview.Items.Add(ReviewItem(review));
            }
        }

        private ListBoxItem ReviewItem(BridgeReserveReviews review)
        {
            var bridge = UserBridgeHandler.Instance.GetBridgeById(review.instId, review.instTradeId);
            string text = string.Join(" ", review.createTime, review.createBy, review.operateTypeEnum, "成交:" + review.execId, bridge?.InstTraderShow, review.bridgeStateEnum);
            // Tag keeps the review, so removal and double-click can find it.
            return new ListBoxItem { Content = text, Tag = review };
        }

        /// <summary>
        /// 同一审核的推送替换原来的一行，新的审核放在最上面
        /// </summary>
        private void Server_OnBridgeReviewChange(BridgeReserveReviews review)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                RemoveReview(review.reviewId);
                // The line goes to index 0 even when it updates an existing review, so the latest
                // change is always on top.
                lbReview.Items.Insert(0, ReviewItem(review));
            }));
        }

        private void RemoveReview(string reviewId)
        {
            // The cast holds because every item is built by ReviewItem with a review in its Tag.
            var item = lbReview.Items.OfType<ListBoxItem>().FirstOrDefault(i => ((BridgeReserveReviews)i.Tag).reviewId == reviewId);
            if (item != null)
            {
                lbReview.Items.Remove(item);
            }
        }

        private void lbReview_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (lbReview.SelectedItem is ListBoxItem item && item.Tag is BridgeReserveReviews review)
            {
                // Sends the review id with the review's institution and trader ids. On success the
                // line is removed here, without waiting for a push.
                var reply = BrokerCEDAServer.Instance.CheckBridge(new CheckBridgeRequestPo { reviewid = review.reviewId, inst_id = review.instId, inst_trade_id = review.instTradeId });
                if (reply != null && reply.IsSuccess())
                {
                    RemoveReview(review.reviewId);
                }
                else
                {
                    Warn("审核查看失败: " + (reply == null ? "服务无应答" : reply.Msg));
                }
            }
        }
        #endregion
    }
}
