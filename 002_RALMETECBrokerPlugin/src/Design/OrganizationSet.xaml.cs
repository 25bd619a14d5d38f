/*
 * Hosts the shared PaymentInstPanel, wired to the proxy-institution query and its matching
 * add/delete call. Init loads the list straight away.
 */
using System.Windows;
using RALMETEC.Broker.Plugin.Model;
using RALMETEC.Broker.Plugin.Utils;

namespace RALMETEC.Broker.Plugin.Design
{
    /// <summary>
    /// 支付信息设置
    /// </summary>
    public partial class OrganizationSet : Window
    {
        public OrganizationSet()
        {
            InitializeComponent();
            panel.Init(() => BrokerCEDAServer.Instance.QueryProxyInst(new BaseRequestPo()), BrokerCEDAServer.Instance.AddOrDeleteIns);
        }
    }
}
