/*
 * Lets the user search institutions, pick one from a popup and add it to the black list of one
 * bridge config row held by BlackListViewModel. OK calls Confirm and closes; Cancel closes without
 * calling Confirm. The picking flag makes the search handler ignore text changes while code sets
 * the display text.
 */
using System.Windows;
using System.Windows.Input;
using RALMETEC.Broker.Plugin.Model.DesignModel;
using RALMETEC.Broker.Plugin.ViewModel.CrossBridge;

namespace RALMETEC.Broker.Plugin.UI.BridgeDesign
{
    /// <summary>
    /// 跨桥黑名单：搜索机构加入，点叉去掉，确定后写回跨桥设置的这一行
    /// </summary>
    public partial class BlackListWin : Window
    {
        private readonly BlackListViewModel viewModel;

        /// <summary>
        /// 选中机构写回搜索框时不再搜索
        /// </summary>
        private bool picking;

        public BlackListWin(BridgeConfigInfoViewModel bridgeConfigInfo)
        {
            InitializeComponent();
            viewModel = new BlackListViewModel(bridgeConfigInfo);
            DataContext = viewModel;
        }

        private void tbSearch_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            if (picking)
            {
                return;
            }
            // Any typed change clears the chosen key, so text no longer tied to a picked
            // institution carries no key into AddOne.
            viewModel.SearchInsKey = string.Empty;
            if (string.IsNullOrWhiteSpace(tbSearch.Text))
            {
                popSearch.IsOpen = false;
                return;
            }
            viewModel.SetPopDataList(tbSearch.Text.Trim());
            // The first match is preselected so that Return picks it straight away.
            lbPop.SelectedIndex = 0;
            // The popup opens only when the search returned matches.
            popSearch.IsOpen = viewModel.PopData.Count > 0;
        }

        private void tbSearch_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Up and Down move through the popup list and stop at the first and last items.
            if (e.Key == Key.Down && lbPop.SelectedIndex < lbPop.Items.Count - 1)
            {
                lbPop.SelectedIndex++;
            }
            else if (e.Key == Key.Up && lbPop.SelectedIndex > 0)
            {
                lbPop.SelectedIndex--;
            }
            else if (e.Key == Key.Return)
            {
                // Return picks from an open popup; with the popup closed it adds the current pick,
                // just like the Add button.
                if (popSearch.IsOpen)
                {
                    Pick();
                }
                else
                {
                    btnAdd_Click(null, null);
                }
            }
        }

        private void lbPop_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Pick();
        }

        private void Pick()
        {
            if (lbPop.SelectedItem is InstitutionalInfo inst)
            {
                // Set around both writes, so the text change from SearchInsShow doesn't clear the
                // key just set or start a new search.
                picking = true;
                viewModel.SearchInsKey = inst.Idbkey;
                viewModel.SearchInsShow = inst.Shortnamecn;
                picking = false;
            }
            // Closes the popup even when the selected item is not an institution.
            popSearch.IsOpen = false;
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            viewModel.AddOne();
            // Clearing the box after an add is guarded the same way, so the search handler ignores
            // it.
            picking = true;
            viewModel.SearchInsShow = string.Empty;
            picking = false;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Only this path calls Confirm, which writes the list back to the config row.
            viewModel.Confirm();
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
