/*
 * Highlights detail rows in the bill grids whose drawee's summed amount exceeds the single-drawer
 * limit typed into tbDrawerQty, and filters keystrokes in the search text boxes. Pressing Return
 * in tbDrawerQty runs setDrawerQtyBack, which picks one of three outer grids by whichever radio
 * button is checked first (offer, transaction, delete). It walks each outer row's nested "dgView2"
 * grid and recolours the fifth cell of matching detail rows using that mode's drawee-to-sum
 * dictionary. The two visual-tree helpers at the end do the nested lookups. The shared field
 * dgView2 is overwritten on every outer row visited, so after a pass it holds the last nested grid
 * found.
 */
using Ats.Foundation;
using RALMETEC.Bill.Plugin.Model;
using RALMETEC.Bill.Plugin.Utils;
using RALMETEC.Frame.SDK.Controls;
using RALMETEC.Frame.SDK.Utils;
using RALMETEC.Frame.SDK.Win32;
using RALMETEC.FutureCommission.CEDA.API;
using RALMETEC.FutureCommission.CEDA.Entity.OilSearch.Model;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace RALMETEC.Bill.Plugin.Bill
{
    /// <summary>
    /// BillGUI.xaml 的交互逻辑
    /// </summary>
    public partial class BillGUI : UserControl
    {
        #region 汇票金额
        #region 单个出票人上限
        /// <summary>
        /// Applies or clears the over-limit highlight; the drawee sum dictionaries are only read
        /// here. Only rows whose containers currently exist are touched, because ContainerFromIndex
        /// returns null for items without a generated row, and cells whose drawee is absent from
        /// the dictionary keep whatever styling they had.
        /// </summary>
        private void setDrawerQtyBack()
        {
            string drawerQty = tbDrawerQty.Text.Trim();
            // An empty limit clears the highlight for every exported detail whose drawee appears
            // in the active mode's dictionary, then returns before any parsing.
            if (string.IsNullOrEmpty(drawerQty))
            {
                // The radio checks run in order, so if several were checked only the first branch
                // would run; a null or empty outer grid skips the reset entirely.
                if (rbBillOffer.IsChecked == true && dgView != null && dgView.Items != null)
                {
                    for (int i = 0; i < dgView.Items.Count; i++)
                    {
                        // The cast accepts a null container, and FindVisualChildByName then
                        // returns null for it, so an ungenerated outer row is simply skipped.
                        DataGridRow dataGridRow = (DataGridRow)dgView.ItemContainerGenerator.ContainerFromIndex(i);
                        // Each outer row carries its own nested detail grid, found by name; the
                        // shared field is replaced on every iteration.
                        dgView2 = FindVisualChildByName<DataGrid>(dataGridRow, "dgView2");//第二层Grid的明细
                        if (dgView2 != null)
                        {
                            for (int j = 0; j < dgView2.Items.Count; j++)
                            {
                                DataGridRow dataGridRow2 = (DataGridRow)dgView2.ItemContainerGenerator.ContainerFromIndex(j);

                                // The outer row exists but the nested row may not, so this guard
                                // mirrors the outer one.
                                if (dataGridRow2 != null)
                                {
                                    RalmetecBrokerBillOfferdetail ralmetecBrokerBillOfferdetail = dataGridRow2.DataContext as RalmetecBrokerBillOfferdetail;
                                    // Column index 4 is the cell that receives the highlight;
                                    // GetVisualChild finds the row's cells presenter, whose
                                    // generator yields that cell.
                                    DataGridCell dataGridCell = (DataGridCell)GetVisualChild<DataGridCellsPresenter>(dataGridRow2).ItemContainerGenerator.ContainerFromIndex(4);
                                   // Only details flagged IsToExport are reset; others are left
                                   // alone even if their drawee is listed.
                                   if (ralmetecBrokerBillOfferdetail != null && draweeSumQty.ContainsKey(ralmetecBrokerBillOfferdetail.Drawee) && ralmetecBrokerBillOfferdetail.IsToExport)
                                    { 
                                        // A default-constructed brush replaces the highlight, and
                                        // the tooltip goes back to the cell's own displayed text,
                                        // which assumes the cell content is a TextBlock.
                                        dataGridCell.Background = new SolidColorBrush();
                                        dataGridCell.ToolTip = ((dataGridCell.Content as TextBlock).Text);
                                    }
                                }
                            }
                        }
                    }
                }
                else if (rbTransaction.IsChecked == true && dgTransView != null && dgTransView.Items != null)
                {
                    // Same reset as the offer branch but driven by TransdraweeSumQty and the
                    // transaction grid.
                    for (int i = 0; i < dgTransView.Items.Count; i++)
                    {
                        DataGridRow dataGridRow = (DataGridRow)dgTransView.ItemContainerGenerator.ContainerFromIndex(i);
                        dgView2 = FindVisualChildByName<DataGrid>(dataGridRow, "dgView2");//第二层Grid的明细
                        if (dgView2 != null)
                        {
                            for (int j = 0; j < dgView2.Items.Count; j++)
                            {
                                DataGridRow dataGridRow2 = (DataGridRow)dgView2.ItemContainerGenerator.ContainerFromIndex(j);

                                if (dataGridRow2 != null)
                                {
                                    RalmetecBrokerBillOfferdetail ralmetecBrokerBillOfferdetail = dataGridRow2.DataContext as RalmetecBrokerBillOfferdetail;
                                    DataGridCell dataGridCell = (DataGridCell)GetVisualChild<DataGridCellsPresenter>(dataGridRow2).ItemContainerGenerator.ContainerFromIndex(4);
                                    if (ralmetecBrokerBillOfferdetail != null && TransdraweeSumQty.ContainsKey(ralmetecBrokerBillOfferdetail.Drawee) && ralmetecBrokerBillOfferdetail.IsToExport)
                                    {
                                        dataGridCell.Background = new SolidColorBrush();
                                        dataGridCell.ToolTip = ((dataGridCell.Content as TextBlock).Text);
                                    }
                                }
                            }
                        }
                    }
                }
                else if (rbDelete.IsChecked == true && dgDeleteView != null && dgDeleteView.Items != null)
                {
                    // Same reset again, driven by DeletedraweeSumQty and the delete grid.
                    for (int i = 0; i < dgDeleteView.Items.Count; i++)
                    {
                        DataGridRow dataGridRow = (DataGridRow)dgDeleteView.ItemContainerGenerator.ContainerFromIndex(i);
                        dgView2 = FindVisualChildByName<DataGrid>(dataGridRow, "dgView2");//第二层Grid的明细
                        if (dgView2 != null)
                        {
                            for (int j = 0; j < dgView2.Items.Count; j++)
                            {
                                DataGridRow dataGridRow2 = (DataGridRow)dgView2.ItemContainerGenerator.ContainerFromIndex(j);

                                if (dataGridRow2 != null)
                                {
                                    RalmetecBrokerBillOfferdetail ralmetecBrokerBillOfferdetail = dataGridRow2.DataContext as RalmetecBrokerBillOfferdetail;
                                    DataGridCell dataGridCell = (DataGridCell)GetVisualChild<DataGridCellsPresenter>(dataGridRow2).ItemContainerGenerator.ContainerFromIndex(4);
                                    if (ralmetecBrokerBillOfferdetail != null && DeletedraweeSumQty.ContainsKey(ralmetecBrokerBillOfferdetail.Drawee) && ralmetecBrokerBillOfferdetail.IsToExport)
                                    {
                                        dataGridCell.Background = new SolidColorBrush();
                                        dataGridCell.ToolTip = ((dataGridCell.Content as TextBlock).Text);
                                    }
                                }
                            }
                        }
                    }
                }
                // Returning here keeps the empty string from reaching the parse, which would fail
                // anyway and leave old highlights in place.
                return;
            }
            // A limit that fails to parse leaves every cell unchanged; the input handler below
            // normally keeps the text to digits between 1 and 999999.
            decimal drawerQtyUp=default(decimal);
            if (decimal.TryParse(drawerQty, out drawerQtyUp))
            {
                // Only the grid matching the checked mode is repainted; the other grids keep their
                // previous state.
                if(rbBillOffer.IsChecked == true && dgView != null && dgView.Items != null)
                { 
                    // Each drawee is handled on its own pass over every row, so the cost is
                    // drawees times outer rows times detail rows.
                    foreach (KeyValuePair<string, decimal> kvp in draweeSumQty)
                    {
                        // The limit itself is allowed: with a limit of 500, a drawee summing 500
                        // or 300 is cleared and one summing 800 is highlighted.
                        if (kvp.Value <= drawerQtyUp)
                        {
                            // Clearing branch: restores the plain background and text tooltip for
                            // this drawee's exported details, undoing any earlier highlight from a
                            // lower limit.
                            for (int iNew = 0; iNew < dgView.Items.Count; iNew++)
                            {
                                DataGridRow dataGridRow = (DataGridRow)dgView.ItemContainerGenerator.ContainerFromIndex(iNew);
                                dgView2 = FindVisualChildByName<DataGrid>(dataGridRow, "dgView2");//第二层Grid的明细
                                if (dgView2 != null)
                                {
                                    for (int j = 0; j < dgView2.Items.Count; j++)
                                    {
                                        DataGridRow dataGridRow2 = (DataGridRow)dgView2.ItemContainerGenerator.ContainerFromIndex(j);
                                        if (dataGridRow2 != null)
                                        {
                                            RalmetecBrokerBillOfferdetail ralmetecBrokerBillOfferdetail = dataGridRow2.DataContext as RalmetecBrokerBillOfferdetail;
                                            // The cell is fetched before the null check on the
                                            // detail, so GetVisualChild must find a presenter in
                                            // every generated nested row.
                                            DataGridCell dataGridCell = (DataGridCell)GetVisualChild<DataGridCellsPresenter>(dataGridRow2).ItemContainerGenerator.ContainerFromIndex(4);
                                            if (ralmetecBrokerBillOfferdetail != null && kvp.Key.Equals(ralmetecBrokerBillOfferdetail.Drawee) && ralmetecBrokerBillOfferdetail.IsToExport)
                                            { 
                                                // The key match uses string Equals, so drawee names
                                                // must match the dictionary keys exactly, including
                                                // case.
                                                dataGridCell.Background = new SolidColorBrush();
                                                dataGridCell.ToolTip = ((dataGridCell.Content as TextBlock).Text);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Highlight branch: the same walk as above, but marking this
                            // over-limit drawee's exported details.
                            for (int iNew = 0; iNew < dgView.Items.Count; iNew++)
                            {
                                DataGridRow dataGridRow = (DataGridRow)dgView.ItemContainerGenerator.ContainerFromIndex(iNew);
                                dgView2 = FindVisualChildByName<DataGrid>(dataGridRow, "dgView2");//第二层Grid的明细
                                if (dgView2 != null)
                                {
                                    for (int j = 0; j < dgView2.Items.Count; j++)
                                    {
                                        DataGridRow dataGridRow2 = (DataGridRow)dgView2.ItemContainerGenerator.ContainerFromIndex(j);
                                        if (dataGridRow2 != null)
                                        {
                                            RalmetecBrokerBillOfferdetail ralmetecBrokerBillOfferdetail = dataGridRow2.DataContext as RalmetecBrokerBillOfferdetail;
                                            DataGridCell dataGridCell = (DataGridCell)GetVisualChild<DataGridCellsPresenter>(dataGridRow2).ItemContainerGenerator.ContainerFromIndex(4);
                                            if (ralmetecBrokerBillOfferdetail != null && kvp.Key.Equals(ralmetecBrokerBillOfferdetail.Drawee) && ralmetecBrokerBillOfferdetail.IsToExport)
                                            {
                                                // The fixed hex colour marks the cell as over the
                                                // limit.
                                                dataGridCell.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#760000"));
                                                // The tooltip embeds the parsed limit, so with a
                                                // limit of 500 it shows 500 inside the message text.
                                                dataGridCell.ToolTip = string.Format("单个出票人上限超{0}万", drawerQtyUp);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else if (rbTransaction.IsChecked == true && dgTransView != null && dgTransView.Items != null)
                {
                    // Transaction-mode equivalent of the offer loop, comparing TransdraweeSumQty
                    // against the same parsed limit.
                    foreach (KeyValuePair<string, decimal> kvp in TransdraweeSumQty)
                    {
                        // Same inclusive comparison: equal to the limit is cleared, above it is
                        // highlighted.
                        if (kvp.Value <= drawerQtyUp)
                        {
                            for (int iNew = 0; iNew < dgTransView.Items.Count; iNew++)
                            {
                                DataGridRow dataGridRow = (DataGridRow)dgTransView.ItemContainerGenerator.ContainerFromIndex(iNew);
                                dgView2 = FindVisualChildByName<DataGrid>(dataGridRow, "dgView2");//第二层Grid的明细
                                if (dgView2 != null)
                                {
                                    for (int j = 0; j < dgView2.Items.Count; j++)
                                    {
                                        DataGridRow dataGridRow2 = (DataGridRow)dgView2.ItemContainerGenerator.ContainerFromIndex(j);
                                        if (dataGridRow2 != null)
                                        {
                                            RalmetecBrokerBillOfferdetail ralmetecBrokerBillOfferdetail = dataGridRow2.DataContext as RalmetecBrokerBillOfferdetail;
                                            DataGridCell dataGridCell = (DataGridCell)GetVisualChild<DataGridCellsPresenter>(dataGridRow2).ItemContainerGenerator.ContainerFromIndex(4);
                                            if (ralmetecBrokerBillOfferdetail != null && kvp.Key.Equals(ralmetecBrokerBillOfferdetail.Drawee) && ralmetecBrokerBillOfferdetail.IsToExport)
                                            {
                                                dataGridCell.Background = new SolidColorBrush();
                                                dataGridCell.ToolTip = ((dataGridCell.Content as TextBlock).Text);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Highlights exported details of this transaction-mode drawee whose
                            // sum exceeds the limit.
                            for (int iNew = 0; iNew < dgTransView.Items.Count; iNew++)
                            {
                                DataGridRow dataGridRow = (DataGridRow)dgTransView.ItemContainerGenerator.ContainerFromIndex(iNew);
                                dgView2 = FindVisualChildByName<DataGrid>(dataGridRow, "dgView2");//第二层Grid的明细
                                if (dgView2 != null)
                                {
                                    for (int j = 0; j < dgView2.Items.Count; j++)
                                    {
                                        DataGridRow dataGridRow2 = (DataGridRow)dgView2.ItemContainerGenerator.ContainerFromIndex(j);
                                        if (dataGridRow2 != null)
                                        {
                                            RalmetecBrokerBillOfferdetail ralmetecBrokerBillOfferdetail = dataGridRow2.DataContext as RalmetecBrokerBillOfferdetail;
                                            DataGridCell dataGridCell = (DataGridCell)GetVisualChild<DataGridCellsPresenter>(dataGridRow2).ItemContainerGenerator.ContainerFromIndex(4);
                                            if (ralmetecBrokerBillOfferdetail != null && kvp.Key.Equals(ralmetecBrokerBillOfferdetail.Drawee) && ralmetecBrokerBillOfferdetail.IsToExport)
                                            {
                                                // Same colour and tooltip as the offer branch, so
                                                // all three modes look identical.
                                                dataGridCell.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#760000"));
                                                dataGridCell.ToolTip = string.Format("单个出票人上限超{0}万", drawerQtyUp);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else if (rbDelete.IsChecked == true && dgDeleteView != null && dgDeleteView.Items != null)
                {
                    // Delete-mode equivalent, using DeletedraweeSumQty and dgDeleteView.
                    foreach (KeyValuePair<string, decimal> kvp in DeletedraweeSumQty)
                    {
                        // Inclusive comparison as in the other modes.
                        if (kvp.Value <= drawerQtyUp)
                        {
                            for (int iNew = 0; iNew < dgDeleteView.Items.Count; iNew++)
                            {
                                DataGridRow dataGridRow = (DataGridRow)dgDeleteView.ItemContainerGenerator.ContainerFromIndex(iNew);
                                dgView2 = FindVisualChildByName<DataGrid>(dataGridRow, "dgView2");//第二层Grid的明细
                                if (dgView2 != null)
                                {
                                    for (int j = 0; j < dgView2.Items.Count; j++)
                                    {
                                        DataGridRow dataGridRow2 = (DataGridRow)dgView2.ItemContainerGenerator.ContainerFromIndex(j);
                                        if (dataGridRow2 != null)
                                        {
                                            RalmetecBrokerBillOfferdetail ralmetecBrokerBillOfferdetail = dataGridRow2.DataContext as RalmetecBrokerBillOfferdetail;
                                            DataGridCell dataGridCell = (DataGridCell)GetVisualChild<DataGridCellsPresenter>(dataGridRow2).ItemContainerGenerator.ContainerFromIndex(4);
                                            if (ralmetecBrokerBillOfferdetail != null && kvp.Key.Equals(ralmetecBrokerBillOfferdetail.Drawee) && ralmetecBrokerBillOfferdetail.IsToExport)
                                            {
                                                dataGridCell.Background = new SolidColorBrush();
                                                dataGridCell.ToolTip = ((dataGridCell.Content as TextBlock).Text);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Highlights exported details of this delete-mode drawee whose sum
                            // exceeds the limit.
                            for (int iNew = 0; iNew < dgDeleteView.Items.Count; iNew++)
                            {
                                DataGridRow dataGridRow = (DataGridRow)dgDeleteView.ItemContainerGenerator.ContainerFromIndex(iNew);
                                dgView2 = FindVisualChildByName<DataGrid>(dataGridRow, "dgView2");//第二层Grid的明细
                                if (dgView2 != null)
                                {
                                    for (int j = 0; j < dgView2.Items.Count; j++)
                                    {
                                        DataGridRow dataGridRow2 = (DataGridRow)dgView2.ItemContainerGenerator.ContainerFromIndex(j);
                                        if (dataGridRow2 != null)
                                        {
                                            RalmetecBrokerBillOfferdetail ralmetecBrokerBillOfferdetail = dataGridRow2.DataContext as RalmetecBrokerBillOfferdetail;
                                            DataGridCell dataGridCell = (DataGridCell)GetVisualChild<DataGridCellsPresenter>(dataGridRow2).ItemContainerGenerator.ContainerFromIndex(4);
                                            if (ralmetecBrokerBillOfferdetail != null && kvp.Key.Equals(ralmetecBrokerBillOfferdetail.Drawee) && ralmetecBrokerBillOfferdetail.IsToExport)
                                            {
                                                dataGridCell.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#760000"));
                                                dataGridCell.ToolTip = string.Format("单个出票人上限超{0}万", drawerQtyUp);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// The highlight is recomputed only when Return is pressed in the limit box, not as the
        /// text changes.
        /// </summary>
        private void tbDrawerQty_KeyDown(object sender, KeyEventArgs e)
        {
            // Other keys pass through untouched and do not set e.Handled.
            if (e.Key == Key.Return)
            {
                setDrawerQtyBack();
            }
        }

        /// <summary>
        /// Rejects a keystroke unless the text it would produce is all digits and parses to a value
        /// from 1 to 999999.
        /// </summary>
        private void tbDrawerQty_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Each incoming chunk must be digits only, which excludes signs, decimal points and
            // spaces, so the parsed limit is always a whole number.
            Regex regex = new Regex("^[0-9]+$");
            e.Handled = !regex.IsMatch(e.Text);
            if (e.Handled)
            {
                return;
            }
            // The bounds apply to the predicted whole value, not to the single keystroke.
            int iMax=999999;
            int iMin = 1;
            decimal iNum;
            iNum= default(decimal);
            // The prediction works on trimmed text, so surrounding spaces do not count toward the
            // value.
            string text = tbDrawerQty.Text.Trim();
            // The caret index is clamped to the trimmed length so Insert cannot throw when
            // trimming shortened the text.
            int index = Math.Min(tbDrawerQty.SelectionStart, text.Length);
            // Worked example: with "99999" and the caret at the end, typing 9 gives 999999 and is
            // allowed; typing one more gives 9999999, which is above the maximum and rejected;
            // typing 0 into an empty box gives 0, below the minimum, and is rejected.
            if (decimal.TryParse(text.Insert(index, e.Text), out iNum))
            {
                // A value that fails to parse is not rejected here; only a parsed value outside
                // the range blocks the input.
                if (iNum > iMax|| iNum < iMin)
                {
                    e.Handled = true;
                    return;
                }
            }
        }
        #endregion
        #endregion
        #region 总计
        /// <summary>
        /// Caps the accepting-bank box at 20 characters by predicting the text after insertion at
        /// the caret.
        /// </summary>
        private void tbAcceptBank_PreviewTextInput_1(object sender, TextCompositionEventArgs e)
        {
            string sNew = tbAcceptBank.Text.Trim();
            int index = Math.Min(tbAcceptBank.SelectionStart, sNew.Length);
            // Example: 19 characters plus a two-character paste gives 21 and is rejected whole; a
            // single character reaching exactly 20 is accepted.
            if (sNew.Insert(index, e.Text).Length > 20)
            {
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// Same 20-character cap for the direct-bank box, computed the same way.
        /// </summary>
        private void tbDirectBank_PreviewTextInput_1(object sender, TextCompositionEventArgs e)
        {
            string sNew = tbDirectBank.Text.Trim();
            int index = Math.Min(tbDirectBank.SelectionStart, sNew.Length);
            if (sNew.Insert(index, e.Text).Length > 20)
            {
                e.Handled = true;
                return;
            }
        }
        private void tbDrawerName_PreviewTextInput_1(object sender, TextCompositionEventArgs e)
        {
            string sNew = tbDrawerName.Text.Trim();
            int index = Math.Min(tbDrawerName.SelectionStart, sNew.Length);
            int iLenth = sNew.Insert(index, e.Text).Length;
        }
        #endregion

        /// <summary>
        /// 清空搜索条件
        /// </summary>
        private void clearControl()
        {
            // Resets every search box to empty, including the drawer limit box.
            tbQty.Text = tbQty2.Text = tbAcceptBank.Text = tbDirectBank.Text = tbDrawerName.Text = tbDrawerQty.Text = "";
            // Clearing both ends of each date range removes the maturity filter and the
            // excluded-maturity filter.
            dpMaturityDate.SelectedDate = dpMaturityDateEnd.SelectedDate = null;
            dpMatNotIncludeDate.SelectedDate = dpMatNotIncludeDateEnd.SelectedDate = null;
            // Index 0 puts each of the three lists back on its first entry rather than on no
            // selection.
            lbAcceptingBank.SelectedIndex = lbDirectBank.SelectedIndex = lbRelative.SelectedIndex = 0;
        }

        /// <summary>
        /// 名为 name 的第一个 T 类型的可视子元素
        /// </summary>
        private T FindVisualChildByName<T>(DependencyObject parent, string name) where T : FrameworkElement
        {
            // Depth-first, pre-order search: each child is tested before its own subtree, and
            // siblings are tried left to right. A null parent ends the loop at once and returns
            // null.
            for (int i = 0; parent != null && i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                // A child that has the right type but a different name is still searched, so a
                // matching element nested inside it can be found.
                T found = child is T named && named.Name == name ? named : FindVisualChildByName<T>(child, name);
                if (found != null)
                {
                    return found;
                }
            }
            // Null means no element of type T with that name exists under parent, which the
            // callers treat as a row to skip.
            return null;
        }

        /// <summary>
        /// 第一个 T 类型的可视子元素
        /// </summary>
        private T GetVisualChild<T>(Visual parent) where T : Visual
        {
            // Same depth-first order as FindVisualChildByName, but the first element of type T
            // wins regardless of name.
            for (int i = 0; parent != null && i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                // A child that is not a Visual becomes null here, and the recursive call then
                // returns null for it at once.
                Visual child = VisualTreeHelper.GetChild(parent, i) as Visual;
                // The child itself is preferred over its descendants, so the outermost match on
                // the leftmost branch is returned.
                T found = child as T ?? GetVisualChild<T>(child);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
