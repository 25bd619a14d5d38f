/*
 * Keeps the order list: one RecordGroup per order id stacked in spOrders, with the groups
 * dictionary giving lookup by id. InitOrder appends in the given order, OnOrder refreshes an
 * existing group in place or inserts a new one on top, and a group whose NeedDelete is true is
 * dropped or never added. It also owns pop-up windows per order id opened through
 * OrderHandler.OnOpenOrder; each holds its own group built from RALMETECHelper.Copy of the order,
 * is refreshed when the same order arrives again, and OnClearShowWin closes them all.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using RALMETEC.Broker.Plugin.Model;
using RALMETEC.Broker.Plugin.Model.OperationRecord;
using RALMETEC.Broker.Plugin.OrderFlow;
using RALMETEC.Broker.Plugin.Utils;

namespace RALMETEC.Broker.Plugin.UI.OperationRecord
{
    /// <summary>
    /// 订单列表：每笔订单一个 RecordGroup，新订单在上；另管理订单弹窗(OrderHandler.OpenOrder)
    /// </summary>
    public partial class RecordDetail : UserControl
    {
        /// <summary>
        /// Keyed by order id; AddGroup and Refresh change it together with spOrders so lookups
        /// match the shown groups.
        /// </summary>
        private readonly Dictionary<string, RecordGroup> groups = new Dictionary<string, RecordGroup>();
        /// <summary>
        /// Open pop-ups by order id; an entry is removed when its window closes.
        /// </summary>
        private readonly Dictionary<string, TransactionFlowGUI> showWins = new Dictionary<string, TransactionFlowGUI>();

        public RecordDetail()
        {
            InitializeComponent();
            // Dispatcher.Invoke runs the handlers on the UI thread and blocks the raising thread
            // until they finish.
            OrderHandler.Instance.OnOpenOrder += (order, isActive) => Dispatcher.Invoke(() => OpenOrder(order, isActive));
            OrderHandler.Instance.OnClearShowWin += () => Dispatcher.Invoke(ClearShowWin);
        }

        /// <summary>
        /// 列表中的成交，每笔一行
        /// </summary>
        public List<OrderRecordData> orderDatas
        {
            // Rebuilt on every read, one row per execution of every listed order.
            get { return groups.Values.SelectMany(g => g.orderPo.execOrders.Select(d => new OrderRecordData(g.orderPo, d))).ToList(); }
        }

        public void Clear()
        {
            spOrders.Children.Clear();
            groups.Clear();
        }

        /// <summary>
        /// 按给定顺序加入订单
        /// </summary>
        public void InitOrder(List<OrderPo> list)
        {
            foreach (var order in list)
            {
                // Passing the current child count appends, so the first order in list ends up on
                // top.
                AddGroup(order, spOrders.Children.Count);
            }
        }

        /// <summary>
        /// 已在列表中的订单就地刷新，新订单加在最上面
        /// </summary>
        public void OnOrder(OrderPo order)
        {
            if (!Refresh(order))
            {
                AddGroup(order, 0);
            }
            // An open pop-up for the order is refreshed too, even when the order just left the
            // list.
            RefreshShowWin(order);
        }

        public void RefreshLookOver(OrderPo order)
        {
            Refresh(order);
            RefreshShowWin(order);
        }

        /// <summary>
        /// 滚动到序号为 seq 的成交；找不到时回到顶部
        /// </summary>
        public void SetScrollPosition(decimal seq)
        {
            foreach (var group in spOrders.Children.OfType<RecordGroup>())
            {
                // seq is compared as text, so its decimal form matters: 12.0m gives "12.0", not
                // "12".
                var detail = group.GetRecordDetailBySeq(seq.ToString());
                if (detail != null)
                {
                    detail.BringIntoView();
                    return;
                }
            }
            svMain.ScrollToTop();
        }

        public void SetScrollPositionByExecId(string execId)
        {
            var group = groups.Values.FirstOrDefault(g => g.orderPo.execOrders.Any(d => d.execId == execId));
            group?.BringIntoView();
        }

        private bool Refresh(OrderPo order)
        {
            RecordGroup group;
            if (!groups.TryGetValue(order.id, out group))
            {
                return false;
            }
            group.orderPo = order;
            group.RefreshForm();
            // An update that makes the order deletable removes its group, yet still returns true
            // so OnOrder does not add it again.
            if (group.NeedDelete())
            {
                spOrders.Children.Remove(group);
                groups.Remove(order.id);
            }
            return true;
        }

        private void AddGroup(OrderPo order, int index)
        {
            var group = NewGroup(order);
            if (!group.NeedDelete())
            {
                groups[order.id] = group;
                spOrders.Children.Insert(index, group);
            }
        }

        /// <summary>
        /// 建好订单的各笔成交，再刷新一次去掉已删除的
        /// </summary>
        private static RecordGroup NewGroup(OrderPo order)
        {
            var group = new RecordGroup
            {
                orderPo = order,
                Margin = new Thickness(0, 0, 0, 4),
                BorderBrush = Brushes.Gray,
                BorderThickness = new Thickness(1)
            };
            group.Init();
            group.RefreshForm();
            return group;
        }

        private void OpenOrder(OrderPo order, bool isActive)
        {
            TransactionFlowGUI win;
            if (showWins.TryGetValue(order.id, out win))
            {
                RefreshShowWin(order);
                if (isActive)
                {
                    win.Activate();
                }
                return;
            }
            // The title uses the first execution's ShowSeq and is only "订单 " when the order has no
            // executions.
            win = new TransactionFlowGUI
            {
                Title = "订单 " + order.execOrders.FirstOrDefault()?.ShowSeq,
                Content = NewGroup(RALMETECHelper.Copy(order)),
                SizeToContent = SizeToContent.WidthAndHeight,
                Owner = Window.GetWindow(this),
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            // Removing on Closed lets a later OpenOrder for the same id build a new window.
            win.Closed += (s, e) => showWins.Remove(order.id);
            showWins[order.id] = win;
            win.Show();
        }

        private void RefreshShowWin(OrderPo order)
        {
            TransactionFlowGUI win;
            if (showWins.TryGetValue(order.id, out win))
            {
                var group = (RecordGroup)win.Content;
                group.orderPo = RALMETECHelper.Copy(order);
                group.RefreshForm();
            }
        }

        private void ClearShowWin()
        {
            // ToList snapshots the windows because each Close runs the Closed handler that removes
            // from showWins.
            foreach (var win in showWins.Values.ToList())
            {
                win.Close();
            }
        }
    }
}
