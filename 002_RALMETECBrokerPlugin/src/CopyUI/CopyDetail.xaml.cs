/*
 * Shows today's executions as rows flattened out of orders, newest order first, with each order's
 * shown executions kept together. Every change to rows runs through Dispatcher.Invoke, so a caller
 * on another thread blocks until the window's thread has applied it. Addline and
 * UpdateLookOverOrder first pass the order through RALMETECHelper.Copy and insert the result's
 * execution objects. Double-clicking a row raises GoToRecordDetial with that row's execId.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using RALMETEC.Broker.Plugin.Model;
using RALMETEC.Broker.Plugin.Utils;

namespace RALMETEC.Broker.Plugin.CopyUI
{
    /// <summary>
    /// 当天成交明细，一笔成交一行，新订单在上；运行在自己的界面线程上，公开方法可从任何线程调用
    /// </summary>
    public partial class CopyDetail : Window
    {
        private readonly ObservableCollection<OrderDetailPo> rows = new ObservableCollection<OrderDetailPo>();

        /// <summary>
        /// 参数为双击的成交 execId
        /// </summary>
        public event Action<string> GoToRecordDetial;

        public CopyDetail()
        {
            InitializeComponent();
            dgDetail.ItemsSource = rows;
            // Fills the grid as soon as the window is built.
            refresh();
        }

        public void Clear()
        {
            Dispatcher.Invoke(() => rows.Clear());
        }

        public void refresh()
        {
            // The order query and the sort run on the calling thread; only the rebuild of the
            // collection is marshalled.
            var orders = OrderHandler.Instance.GetAllOrder(false).OrderByDescending(o => o.createTime).ToList();
            Dispatcher.Invoke(() =>
            {
                rows.Clear();
                foreach (var order in orders)
                {
                    // Appending at rows.Count keeps the newest-first order produced by the sort.
                    AddRows(order, rows.Count);
                }
            });
        }

        public void Addline(OrderPo order)
        {
            var copy = RALMETECHelper.Copy(order);
            Dispatcher.Invoke(() =>
            {
                // Removing the order's old rows first keeps a re-sent order from appearing twice;
                // its executions then go to the top.
                RemoveRows(copy.id);
                AddRows(copy, 0);
            });
        }

        /// <summary>
        /// 订单的成交在原位置更新
        /// </summary>
        public void UpdateLookOverOrder(OrderPo order)
        {
            var copy = RALMETECHelper.Copy(order);
            Dispatcher.Invoke(() =>
            {
                int index = RemoveRows(copy.id);
                // Reuses the position of the order's first old row, so an update doesn't move it.
                // For example, if rows 3 and 4 are removed, index is 3 and the new executions are
                // inserted from 3 on. An order not yet shown goes to the top.
                AddRows(copy, index < 0 ? 0 : index);
            });
        }

        /// <summary>
        /// 返回被删的第一行的位置，没有时为 -1
        /// </summary>
        private int RemoveRows(string orderId)
        {
            int first = -1;
            // Walking backwards means RemoveAt doesn't shift rows that are still to be checked.
            // The last assignment is the lowest index, so first ends as the topmost removed row.
            for (int i = rows.Count - 1; i >= 0; i--)
            {
                if (rows[i].orderId == orderId)
                {
                    rows.RemoveAt(i);
                    first = i;
                }
            }
            return first;
        }

        private void AddRows(OrderPo order, int index)
        {
            // Executions with any delflag value are left out of the grid.
            foreach (var detail in order.execOrders.Where(d => string.IsNullOrEmpty(d.delflag)))
            {
                // Stamps the owning order's id so RemoveRows can later find these rows.
                detail.orderId = order.id;
                detail.SettleDisplay = OrderHelper.GetDisplaySettleForMain(detail);
                // index++ inserts the order's executions in their list order, one after another.
                rows.Insert(index++, detail);
            }
        }

        private void dgDetail_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var detail = dgDetail.SelectedItem as OrderDetailPo;
            if (detail != null)
            {
                GoToRecordDetial?.Invoke(detail.execId);
            }
        }
    }
}
