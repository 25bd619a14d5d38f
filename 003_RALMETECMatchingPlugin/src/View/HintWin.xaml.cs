/*
 * Code-behind that loads this hint window's XAML layout and nothing more.
 */
using System.Windows;

namespace RALMETEC.Matching.Plugin.View
{
    /// <summary>
    /// HintWin.xaml 的交互逻辑
    /// </summary>
    public partial class HintWin : Window
    {
        public HintWin()
        {
            InitializeComponent();
        }
    }
}
