/*
 * Searches as the user types and shows the matches in a popup grid whose first row is preselected.
 * An empty box hides the popup. The other key, focus and double-click handlers are empty, so
 * typing is the only thing that triggers a search.
 */
using RALMETEC.Broker.Plugin.CRM;
using RALMETEC.Frame.Utils;
using System;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RALMETEC.Broker.Plugin.UI.CustomUI
{
    /// <summary>
    /// SearchInstUI.xaml 的交互逻辑
    /// </summary>
    public partial class SearchInstUI : UserControl
    {
        public SearchInstUI()
        {
            this.InitializeComponent();
        }

        private void tbInst_KeyDown(object sender, KeyEventArgs e)
        {
        }

        private void tbInst_PreviewKeyDown(object sender, KeyEventArgs e)
        {
        }

        private void tbInst_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(this.tbInst.Text))
            {
                // Apostrophes are stripped from the typed term before the search. Each text change
                // replaces the grid's DataContext with a fresh result set.
                this.dgInstResult.DataContext = CRMService.Instance.GetInstByNameTerm(tbInst.Text.Replace("'", ""), 20);
                this.dgInstResult.SelectedIndex = 0;
                this.tbInstPop.IsOpen = true;
            }
            else
            {
                // When the box is cleared, the popup closes and the last result set stays bound.
                this.tbInstPop.IsOpen = false;
            }
        }

        private void tbInst_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
        }

        private void tbInstPop_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void dgInstResult_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
        }
    }
}
