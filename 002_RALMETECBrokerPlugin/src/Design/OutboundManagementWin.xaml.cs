/*
 * Uses the same panel as the payment settings window, bound to the outbound-send institution query
 * and its add/delete call. The list loads on construction.
 */
using System.Windows;
using RALMETEC.Broker.Plugin.Model;
using RALMETEC.Broker.Plugin.Utils;

namespace RALMETEC.Broker.Plugin.Design
{
    /// <summary>
    /// 外发设置
    /// </summary>
    public partial class OutboundManagementWin : Window
    {
        public OutboundManagementWin()
        {
            InitializeComponent();
            panel.Init(() => BrokerCEDAServer.Instance.QueryOutSendInst(new BaseRequestPo()), BrokerCEDAServer.Instance.AddOrDeleteoutSendInst);
        }
    }
}
