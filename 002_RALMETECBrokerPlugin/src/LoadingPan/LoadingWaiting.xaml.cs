/*
 * A user control with no code of its own beyond loading its markup.
 */
using System.Windows.Controls;

namespace RALMETEC.Broker.Plugin.LoadingPan
{
    /// <summary>
    /// 等待中的遮罩，由所在窗口控制显示
    /// </summary>
    public partial class LoadingWaiting : UserControl
    {
        public LoadingWaiting()
        {
            InitializeComponent();
        }
    }
}
