/*
 * Cancels every close and hides the window instead, so the same instance survives and can be shown
 * again.
 */
using System.ComponentModel;
using System.Windows;

namespace RALMETEC.Broker.Plugin.Quote
{
    /// <summary>
    /// 报价窗口，内容为 QuoteUI；关闭时只隐藏，定价表再次打开时换上新的 QuoteUI
    /// </summary>
    public partial class QuoteWindow : Window
    {
        public QuoteWindow()
        {
            InitializeComponent();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            e.Cancel = true;
            Hide();
        }
    }
}
