using System.Windows;

namespace RALMETEC.Broker.Plugin.OrderFlow
{
    /// <summary>
    /// 成交流程的弹窗，内容(发送成交、订单等)由打开者放入
    /// </summary>
    public partial class TransactionFlowGUI : Window
    {
        public TransactionFlowGUI()
        {
            InitializeComponent();
        }
    }
}
