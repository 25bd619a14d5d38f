/*
 * Code-behind for this panel; it only loads the XAML-defined content and adds no logic.
 */
using System.Windows.Controls;

namespace RALMETEC.Matching.Plugin.View
{
    /// <summary>
    /// MatchingPanel.xaml 的交互逻辑
    /// </summary>
    public partial class MatchingPanel : UserControl
    {
        public MatchingPanel()
        {
            InitializeComponent();
        }
    }
}
