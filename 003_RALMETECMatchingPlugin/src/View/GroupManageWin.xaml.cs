/*
 * Code-behind for the group window; it loads the layout from XAML and does nothing else.
 */
using System.Windows;

namespace RALMETEC.Matching.Plugin.View
{
    /// <summary>
    /// GroupManageWin.xaml 的交互逻辑
    /// </summary>
    public partial class GroupManageWin : Window
    {
        public GroupManageWin()
        {
            InitializeComponent();
        }
    }
}
