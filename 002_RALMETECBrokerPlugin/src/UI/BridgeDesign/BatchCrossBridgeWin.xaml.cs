/*
 * Hands itself and the loading indicator to the view model, which runs the batch, ticks rows and
 * confirms. The selected index of the bridge list is how the view model knows which bridge to act
 * on. After each action that can change the right-hand list, the select-all box is recomputed from
 * the view model.
 */
using System.Windows;
using System.Windows.Controls;
using RALMETEC.Broker.Plugin.ViewModel.CrossBridge;

namespace RALMETEC.Broker.Plugin.UI.BridgeDesign
{
    /// <summary>
    /// 一键过桥：左为各桥及其已用/限额，右为选中桥的待确认成交；运行、勾选、确认都交给 BatchCrossBridgeWinViewModel
    /// </summary>
    public partial class BatchCrossBridgeWin : Window
    {
        private readonly BatchCrossBridgeWinViewModel viewModel;

        public BatchCrossBridgeWin()
        {
            InitializeComponent();
            viewModel = new BatchCrossBridgeWinViewModel(this, loading);
            DataContext = viewModel;
        }

        private void lsBridge_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged also fires when the selection clears (index -1). Then no bridge
            // data is loaded, but the select-all box is still refreshed.
            if (lsBridge.SelectedIndex >= 0)
            {
                viewModel.ChangeBirdgeData(lsBridge.SelectedIndex);
            }
            ShowCheckAll();
        }

        private void ShowCheckAll()
        {
            // An empty order list always shows the box unticked, whatever NeedCheckAll returns.
            cbAll.IsChecked = viewModel.BridgeOrderInfos.Count > 0 && viewModel.NeedCheckAll();
        }

        private void cbAll_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is nullable; only true selects all, and false or null clears all.
            viewModel.SetAllBridgeOrderIsSelected(lsBridge.SelectedIndex, cbAll.IsChecked == true);
        }

        private void cbOrder_Click(object sender, RoutedEventArgs e)
        {
            ShowCheckAll();
        }

        private async void btnRun_Click(object sender, RoutedEventArgs e)
        {
            await viewModel.RunBatchCrossBridge();
            ShowCheckAll();
        }

        private async void btnConfirm_Click(object sender, RoutedEventArgs e)
        {
            await viewModel.ConfirmBrigeOrder(lsBridge.SelectedIndex);
            ShowCheckAll();
        }
    }
}
