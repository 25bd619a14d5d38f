/*
 * Code-behind for the summary panel; it loads the XAML layout and adds no behaviour.
 */
using System.Windows.Controls;

namespace RALMETEC.Matching.Plugin.View
{
    /// <summary>
    /// SummaryPanel.xaml 的交互逻辑
    /// </summary>
    public partial class SummaryPanel : UserControl
    {
        public SummaryPanel()
        {
            InitializeComponent();
        }
    }
}
