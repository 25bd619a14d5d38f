using System.Linq;
using System.Windows;
using RALMETEC.Broker.Plugin.Utils;

namespace RALMETEC.Broker.Plugin.UI.BridgeDesign
{
    /// <summary>
    /// 过桥：本人与他人过桥订单中未删除的成交及其桥；运行在自己的界面线程上
    /// </summary>
    public partial class BridgeWinNew : Window
    {
        public BridgeWinNew()
        {
            InitializeComponent();
            ReFlash();
        }

        public void ReFlash()
        {
            dgBridge.ItemsSource = OrderHandler.Instance.GetAllOrder(true)
                .OrderByDescending(o => o.createTime)
                .SelectMany(o => o.execOrders.Where(d => string.IsNullOrEmpty(d.delflag)))
                .ToList();
        }

        public void OnClear()
        {
            dgBridge.ItemsSource = null;
        }
    }
}
