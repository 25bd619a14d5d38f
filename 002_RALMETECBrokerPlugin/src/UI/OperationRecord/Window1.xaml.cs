/*
 * Empty window whose code only loads its XAML layout.
 */
using System.Windows;

namespace RALMETEC.Broker.Plugin.UI.OperationRecord
{
    /// <summary>
    /// 定价表保留的空窗口字段的类型，没有打开者
    /// </summary>
    public partial class Window1 : Window
    {
        public Window1()
        {
            InitializeComponent();
        }
    }
}
