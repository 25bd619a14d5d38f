/*
 * Window whose code only loads its XAML layout and holds no logic of its own.
 */
using System.Windows;

namespace RALMETEC.Broker.Plugin.UI.Floating
{
    /// <summary>
    /// 浮动价格窗口：一只券的现券、远期与全部报价，由 GoodsPricingHandler.ShowGoodsPrice 填入并显示
    /// </summary>
    public partial class FindGoodsGUI : Window
    {
        public FindGoodsGUI()
        {
            InitializeComponent();
        }
    }
}
