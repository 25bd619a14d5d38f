/*
 * Code-behind for the monitor panel; it only loads the XAML-defined content and has no logic of
 * its own.
 */
using System.Windows.Controls;

namespace RALMETEC.Matching.Plugin.View
{
    /// <summary>
    /// SessionMonitorPanel.xaml 的交互逻辑
    /// </summary>
    public partial class SessionMonitorPanel : UserControl
    {
        public SessionMonitorPanel()
        {
            InitializeComponent();
        }
    }
}
