/*
 * WPF user control code-behind with no logic of its own beyond loading its markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace RALMETEC.Bill.Plugin.BillQuote {
    /// <summary>
    /// ElseDateUI.xaml 的交互逻辑
    /// </summary>
    public partial class ElseDateUI : UserControl {
        public ElseDateUI() {
            // Builds the element tree from the paired XAML; without it the control stays empty.
            InitializeComponent();
        }
    }
}
