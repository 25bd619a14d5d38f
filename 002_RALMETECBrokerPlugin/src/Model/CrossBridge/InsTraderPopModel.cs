using RALMETEC.Broker.Plugin.UI.UserControls;

namespace RALMETEC.Broker.Plugin.Model.CrossBridge
{
    /// <summary>
    /// 跨桥设置一行的机构-交易员：Item1 为机构，Item2 为交易员，PopShow 为显示的 "机构(交易员)"
    /// </summary>
    public class InsTraderPopModel : PopDataModel
    {
        public override string PopShow { get; set; }
    }
}
