/*
 * Binds a grid of cross-bridge config rows to BridgeConfigViewModel and registers the window as
 * the grid's drop target, so rows can be dragged into a new order. Each row's buttons find their
 * row through the button's DataContext. Removing a row and dropping one both call ResetPriority
 * afterwards, so priorities follow the list order. Save disables its button, waits for UpdateData
 * and then closes.
 */
using System.Windows;
using RALMETEC.Broker.Plugin.UI.UserControls;
using RALMETEC.Broker.Plugin.Utils.wpf;
using RALMETEC.Broker.Plugin.Utils.wpf.Interface;
using RALMETEC.Broker.Plugin.ViewModel.CrossBridge;
using DragDrop = RALMETEC.Broker.Plugin.Utils.wpf.DragDrop;

namespace RALMETEC.Broker.Plugin.UI.BridgeDesign
{
    /// <summary>
    /// 跨桥功能设置：每行一个机构-交易员(从本人的桥中选)、限额与黑名单；行可添加、删除、拖动排序，保存后关闭
    /// </summary>
    public partial class BridgeConfigWin : Window, IDropTarget
    {
        private readonly BridgeConfigViewModel viewModel;

        public BridgeConfigWin()
        {
            InitializeComponent();
            viewModel = new BridgeConfigViewModel(loading);
            DataContext = viewModel;
            DragDrop.Register(dgConfig, this);
        }

        private static BridgeConfigInfoViewModel RowOf(object sender)
        {
            // Returns null when the sender isn't a FrameworkElement or its DataContext isn't a
            // config row.
            return (sender as FrameworkElement)?.DataContext as BridgeConfigInfoViewModel;
        }

        /// <summary>
        /// 按输入的 key 换上这一行可选的桥
        /// </summary>
        private void PopTextBox_TextChanged(object sender, string key)
        {
            // The list is refilled in place, so the same collection instance gets the new items.
            PopTextBox.PopDataList.Clear();
            foreach (var item in viewModel.GetPopDataList(RowOf(sender), key))
            {
                PopTextBox.PopDataList.Add(item);
            }
        }

        private void btnBlackList_Click(object sender, RoutedEventArgs e)
        {
            var row = RowOf(sender);
            if (row != null)
            {
                // Modal and owned by this window; the black list window receives this same row
                // object.
                new BlackListWin(row) { Owner = this }.ShowDialog();
            }
        }

        private void btnRemove_Click(object sender, RoutedEventArgs e)
        {
            var row = RowOf(sender);
            if (row != null)
            {
                viewModel.RemoveOneRow(row);
                // Renumbers the priorities so they match the rows that remain.
                viewModel.ResetPriority();
            }
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            viewModel.AddOneRow();
        }

        private async void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Disabled before the await, so a second click can't start another save while
            // UpdateData runs.
            btnSave.IsEnabled = false;
            await viewModel.UpdateData();
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        public void DragOver(DropInfo dropInfo)
        {
            // A move is allowed only when a config row is dragged onto a different item; anything
            // else shows no drop effect.
            bool move = dropInfo.DragInfo.SourceItem is BridgeConfigInfoViewModel && dropInfo.TargetItem != dropInfo.DragInfo.SourceItem;
            dropInfo.Effects = move ? DragDropEffects.Move : DragDropEffects.None;
        }

        public void Drop(DropInfo dropInfo)
        {
            // from is -1 when the dragged item isn't in the list, and the check below then skips
            // the move.
            int from = viewModel.BridgeConfigInfos.IndexOf(dropInfo.DragInfo.SourceItem as BridgeConfigInfoViewModel);
            if (from >= 0 && dropInfo.InsertIndex >= 0 && from != dropInfo.InsertIndex)
            {
                viewModel.BridgeConfigInfos.Move(from, dropInfo.InsertIndex);
                viewModel.ResetPriority();
            }
        }
    }
}
