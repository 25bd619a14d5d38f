/*
 * Warns when one drawee's total goes over a limit, and drives the per-batch select-all checkboxes,
 * for three outer grids: dgView, dgTransView and dgDeleteView. Each outer row hosts a nested
 * detail grid named dgView2 with a header checkbox. Toggling that checkbox sets IsToExport on
 * every detail of the batch and updates per-tab dictionaries, including one that keeps each bill
 * under its Billid. When the box is checked, the matching set...SumQtyDic method totals those
 * bills by Drawee, and setdgViewBack paints exported details whose drawee total exceeds the limit
 * typed in tbDrawerQty. The radio buttons rbBillOffer, rbTransaction and rbDelete pick the grid
 * and dictionaries. The shared fields dgView2 and headerCheckBox are overwritten by each lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using RALMETEC.Bill.Plugin.Model;
using RALMETEC.Frame.Util;
using RALMETEC.Frame.Entity;
using RALMETEC.Bill.Plugin.Bill;
using Newtonsoft.Json;
using System.Data.SQLite;
using Xceed.Wpf.DataGrid;
using DataGrid = System.Windows.Controls.DataGrid;
using TextBox = System.Windows.Controls.TextBox;
using TextBlock = System.Windows.Controls.TextBlock;
using Button = System.Windows.Controls.Button;
using ContextMenu = System.Windows.Controls.ContextMenu;
using RALMETEC.Frame.Util.Extension;
using System.Windows.Markup;

namespace RALMETEC.Bill.Plugin.Bill
{
    /// <summary>
    /// BillGUI.xaml 的交互逻辑
    /// </summary>
    public partial class BillGUI : System.Windows.Controls.UserControl, IComponentConnector
    {
        #region ==汇票设定额度高亮提示==
        /// <summary>
        /// Paints the fifth cell of exported detail rows whose drawee total exceeds the limit in
        /// tbDrawerQty, in the tab chosen by the radio buttons. It relies on the sum dictionaries
        /// having been rebuilt beforehand.
        /// </summary>
        private void setdgViewBack()
        {
            decimal drawerQty = 0m;
            // The text is trimmed before parsing, so " 500 " gives 500. Empty or non-numeric text
            // such as "abc" ends the method with no cell touched.
            if (!decimal.TryParse(this.tbDrawerQty.Text.Trim(), out drawerQty))
            {
                return;
            }
            // Only the tab whose radio button is checked is scanned. The three branches differ
            // only in the outer grid and the sum dictionary they read.
            if (rbBillOffer.IsChecked.Value)
            {
                // Walks every outer batch row, then every detail row of that batch's nested grid.
                for (int i = 0; i < dgView.Items.Count; i++)
                {
                    // The outer rows are not scrolled into view first, so ContainerFromIndex
                    // yields a row only for containers already generated.
                    DataGridRow ros = (DataGridRow)dgView.ItemContainerGenerator.ContainerFromIndex(i);
                    // Overwrites the shared dgView2 field with this batch's nested grid. A batch
                    // where none is found is skipped by the null check.
                    dgView2 = this.FindVisualChildByName<System.Windows.Controls.DataGrid>(ros, "dgView2");
                    if (dgView2 != null)
                    {
                        for (int j = 0; j < dgView2.Items.Count; j++)
                        {
                            // Selecting row j is how the detail item is fetched, through
                            // SelectedItem. As a side effect, the nested grid's selection ends on
                            // its last row.
                            dgView2.SelectedIndex = j;
                            DataGridRow row = (DataGridRow)dgView2.ItemContainerGenerator.ContainerFromIndex(j);
                            RALMETEC.Bill.Plugin.Model.RalmetecBrokerBillOfferdetail detail = dgView2.SelectedItem as RALMETEC.Bill.Plugin.Model.RalmetecBrokerBillOfferdetail;
                            // A null container means the row has not been generated yet, for
                            // example when it is virtualized. The else branch makes it exist
                            // before styling it.
                            if (row != null)
                            {
                                // Reaches column index 4, the fifth cell, through the row's
                                // DataGridCellsPresenter. This is the only cell the warning
                                // paints.
                                var cell = (DataGridCell)GetVisualChild<System.Windows.Controls.Primitives.DataGridCellsPresenter>(row).ItemContainerGenerator.ContainerFromIndex(4);
                                decimal sumQty = 0m;
                                // A drawee with no entry in the totals leaves the cell unchanged.
                                // This happens, for example, when none of that drawee's bills is
                                // tracked.
                                if (draweeSumQty.Count > 0 && draweeSumQty.ContainsKey(detail.Drawee) && draweeSumQty.TryGetValue(detail.Drawee, out sumQty))
                                {
                                    // The test is strictly greater than. With a limit of 500, a
                                    // total of 500 is not flagged but 500.01 is. Details not
                                    // marked IsToExport are skipped even when their drawee is
                                    // over.
                                    if (sumQty > drawerQty && detail.IsToExport)
                                    {
                                        // This method only paints cells and never resets them, so
                                        // a cell stays painted after its total drops. Clearing
                                        // goes through setdgViewBackClear. The tooltip shows the
                                        // entered limit, for example 500.
                                        cell.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#760000"));
                                        cell.ToolTip = string.Format("单个出票人上限超{0}万", drawerQty);
                                    }
                                }
                            }
                            else
                            {
                                // UpdateLayout and ScrollIntoView make the grid generate the
                                // container for item j, so the second ContainerFromIndex call can
                                // return it.
                                dgView2.UpdateLayout();
                                dgView2.ScrollIntoView(dgView2.Items[j]);
                                row = (DataGridRow)dgView2.ItemContainerGenerator.ContainerFromIndex(j);
                                var cell = (DataGridCell)GetVisualChild<System.Windows.Controls.Primitives.DataGridCellsPresenter>(row).ItemContainerGenerator.ContainerFromIndex(4);
                                decimal sumQty = 0m;
                                if (draweeSumQty.Count > 0 && draweeSumQty.ContainsKey(detail.Drawee) && draweeSumQty.TryGetValue(detail.Drawee, out sumQty))
                                {
                                    if (sumQty > drawerQty && detail.IsToExport)
                                    {
                                        cell.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#760000"));
                                        cell.ToolTip = string.Format("单个出票人上限超{0}万", drawerQty);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else if (rbTransaction.IsChecked.Value)
            {
                // Transaction tab: same scan over dgTransView, judged against the
                // TransdraweeSumQty totals.
                for (int i = 0; i < dgTransView.Items.Count; i++)
                {
                    DataGridRow ros = (DataGridRow)dgTransView.ItemContainerGenerator.ContainerFromIndex(i);
                    dgView2 = this.FindVisualChildByName<System.Windows.Controls.DataGrid>(ros, "dgView2");
                    if (dgView2 != null)
                    {
                        for (int b = 0; b < dgView2.Items.Count; b++)
                        {
                            dgView2.SelectedIndex = b;
                            DataGridRow row = (DataGridRow)dgView2.ItemContainerGenerator.ContainerFromIndex(b);
                            RALMETEC.Bill.Plugin.Model.RalmetecBrokerBillOfferdetail detail = dgView2.SelectedItem as RALMETEC.Bill.Plugin.Model.RalmetecBrokerBillOfferdetail;
                            if (row != null)
                            {
                                var cell = (DataGridCell)GetVisualChild<System.Windows.Controls.Primitives.DataGridCellsPresenter>(row).ItemContainerGenerator.ContainerFromIndex(4);
                                decimal sumQty = 0m;
                                if (TransdraweeSumQty.Count > 0 && TransdraweeSumQty.ContainsKey(detail.Drawee) && TransdraweeSumQty.TryGetValue(detail.Drawee, out sumQty))
                                {
                                    if (sumQty > drawerQty && detail.IsToExport)
                                    {
                                        cell.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#760000"));
                                        cell.ToolTip = string.Format("单个出票人上限超{0}万", drawerQty);
                                    }
                                }
                            }
                            else
                            {
                                // Same forced generation of a missing row container as in the
                                // offer branch.
                                dgView2.UpdateLayout();
                                dgView2.ScrollIntoView(dgView2.Items[b]);
                                row = (DataGridRow)dgView2.ItemContainerGenerator.ContainerFromIndex(b);
                                var cell = (DataGridCell)GetVisualChild<System.Windows.Controls.Primitives.DataGridCellsPresenter>(row).ItemContainerGenerator.ContainerFromIndex(4);
                                decimal sumQty = 0m;
                                if (TransdraweeSumQty.Count > 0 && TransdraweeSumQty.ContainsKey(detail.Drawee) && TransdraweeSumQty.TryGetValue(detail.Drawee, out sumQty))
                                {
                                    if (sumQty > drawerQty && detail.IsToExport)
                                    {
                                        cell.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#760000"));
                                        cell.ToolTip = string.Format("单个出票人上限超{0}万", drawerQty);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else if (rbDelete.IsChecked.Value)
            {
                // Deleted tab: same scan over dgDeleteView, judged against the DeletedraweeSumQty
                // totals.
                for (int i = 0; i < dgDeleteView.Items.Count; i++)
                {
                    DataGridRow ros = (DataGridRow)dgDeleteView.ItemContainerGenerator.ContainerFromIndex(i);
                    dgView2 = this.FindVisualChildByName<System.Windows.Controls.DataGrid>(ros, "dgView2");
                    if (dgView2 != null)
                    {
                        for (int k = 0; k < dgView2.Items.Count; k++)
                        {
                            dgView2.SelectedIndex = k;
                            DataGridRow row = (DataGridRow)dgView2.ItemContainerGenerator.ContainerFromIndex(k);
                            RALMETEC.Bill.Plugin.Model.RalmetecBrokerBillOfferdetail detail = dgView2.SelectedItem as RALMETEC.Bill.Plugin.Model.RalmetecBrokerBillOfferdetail;
                            if (row != null)
                            {
                                var cell = (DataGridCell)GetVisualChild<System.Windows.Controls.Primitives.DataGridCellsPresenter>(row).ItemContainerGenerator.ContainerFromIndex(4);
                                decimal sumQty = 0m;
                                if (DeletedraweeSumQty.Count > 0 && DeletedraweeSumQty.ContainsKey(detail.Drawee) && DeletedraweeSumQty.TryGetValue(detail.Drawee, out sumQty))
                                {
                                    if (sumQty > drawerQty && detail.IsToExport)
                                    {
                                        cell.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#760000"));
                                        cell.ToolTip = string.Format("单个出票人上限超{0}万", drawerQty);
                                    }
                                }
                            }
                            else
                            {
                                dgView2.UpdateLayout();
                                dgView2.ScrollIntoView(dgView2.Items[k]);
                                row = (DataGridRow)dgView2.ItemContainerGenerator.ContainerFromIndex(k);
                                var cell = (DataGridCell)GetVisualChild<System.Windows.Controls.Primitives.DataGridCellsPresenter>(row).ItemContainerGenerator.ContainerFromIndex(4);
                                decimal sumQty = 0m;
                                if (DeletedraweeSumQty.Count > 0 && DeletedraweeSumQty.ContainsKey(detail.Drawee) && DeletedraweeSumQty.TryGetValue(detail.Drawee, out sumQty))
                                {
                                    if (sumQty > drawerQty && detail.IsToExport)
                                    {
                                        cell.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#760000"));
                                        cell.ToolTip = string.Format("单个出票人上限超{0}万", drawerQty);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region ==报价单批次全选==
        /// <summary>
        /// Checks the nested header checkbox of every offer batch flagged IsAllCheck. Through
        /// HeaderCheckBox_Checked, this marks all of that batch's details for export.
        /// </summary>
        private void setAllCheck()
        {
            if (dgView != null && dgView.Items != null)
            {
                for (int i = 0; i < dgView.Items.Count; i++)
                {
                    // Batches with IsAllCheck false are left as they are. Nothing is unchecked
                    // here.
                    if ((dgView.Items[i] as RALMETEC.Bill.Plugin.Model.RalmetecBrokerBillOffer).IsAllCheck)
                    {
                        // Layout is updated and the batch scrolled into view, so its row container
                        // and the nested grid inside it exist before they are searched.
                        dgView.UpdateLayout();
                        if (dgView.Items.Count > 0)
                        {
                            dgView.ScrollIntoView(dgView.Items[i]);
                        }
                        DataGridRow ros = (DataGridRow)dgView.ItemContainerGenerator.ContainerFromIndex(i);
                        dgView2 = this.FindVisualChildByName<System.Windows.Controls.DataGrid>(ros, "dgView2");
                        // The header checkbox is searched inside the nested grid and stored in the
                        // shared headerCheckBox field.
                        this.headerCheckBox = this.FindVisualChildByName<System.Windows.Controls.CheckBox>(dgView2, "headerCheckBox");
                        if (headerCheckBox != null)
                        {
                            // The outer selection must be set before the box is checked.
                            // HeaderCheckBox_Checked finds its batch through the outer grid's
                            // SelectedIndex, so reversing these two lines would update whichever
                            // batch was selected before.
                            dgView.SelectedIndex = i;
                            // WPF raises Checked only when IsChecked actually changes. A header
                            // box that is already checked is therefore not processed again.
                            headerCheckBox.IsChecked = true;
                        }
                    }
                }
            }

        }
        #endregion

        #region ==成交单批次全选==
        /// <summary>
        /// Same as setAllCheck, for dgTransView. Which branch of HeaderCheckBox_Checked runs
        /// depends on the radio buttons, not on which method checked the box.
        /// </summary>
        private void setTransAllCheck()
        {
            if (dgTransView != null && dgTransView.Items != null)
            {
                for (int i = 0; i < dgTransView.Items.Count; i++)
                {
                    if ((dgTransView.Items[i] as RALMETEC.Bill.Plugin.Model.RalmetecBrokerBillOffer).IsAllCheck)
                    {
                        dgTransView.UpdateLayout();
                        if (dgTransView.Items.Count > 0)
                        {
                            dgTransView.ScrollIntoView(dgTransView.Items[i]);
                        }
                        DataGridRow ros = (DataGridRow)dgTransView.ItemContainerGenerator.ContainerFromIndex(i);
                        dgView2 = this.FindVisualChildByName<System.Windows.Controls.DataGrid>(ros, "dgView2");
                        this.headerCheckBox = this.FindVisualChildByName<System.Windows.Controls.CheckBox>(dgView2, "headerCheckBox");
                        if (headerCheckBox != null)
                        {
                            // Selected before checking, for the same reason as in setAllCheck.
                            dgTransView.SelectedIndex = i;
                            headerCheckBox.IsChecked = true;
                        }
                    }
                }
            }

        }
        #endregion

        #region ==已删除批次全选==
        /// <summary>
        /// Same as setAllCheck, for dgDeleteView.
        /// </summary>
        private void setDeleteAllCheck()
        {
            if (dgDeleteView != null && dgDeleteView.Items != null)
            {
                for (int i = 0; i < dgDeleteView.Items.Count; i++)
                {
                    if ((dgDeleteView.Items[i] as RALMETEC.Bill.Plugin.Model.RalmetecBrokerBillOffer).IsAllCheck)
                    {
                        dgDeleteView.UpdateLayout();
                        if (dgDeleteView.Items.Count > 0)
                        {
                            dgDeleteView.ScrollIntoView(dgDeleteView.Items[i]);
                        }
                        DataGridRow ros = (DataGridRow)dgDeleteView.ItemContainerGenerator.ContainerFromIndex(i);
                        dgView2 = this.FindVisualChildByName<System.Windows.Controls.DataGrid>(ros, "dgView2");
                        this.headerCheckBox = this.FindVisualChildByName<System.Windows.Controls.CheckBox>(dgView2, "headerCheckBox");
                        if (headerCheckBox != null)
                        {
                            dgDeleteView.SelectedIndex = i;
                            headerCheckBox.IsChecked = true;
                        }
                    }
                }
            }
        }
        #endregion

        #region ==用户点击当前批次全选设置==
        /// <summary>
        /// Applies the nested header checkbox's current state to every detail of the selected batch
        /// in the active tab and updates that tab's tracking dictionaries. It reads IsChecked
        /// rather than the event, so the same body handles checking and unchecking. Only checking
        /// rebuilds totals and repaints warnings.
        /// </summary>
        private void HeaderCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // The batch is the outer grid's selected row. With no selection (SelectedIndex -1),
            // nothing happens for that tab.
            if (rbBillOffer.IsChecked.Value && dgView.SelectedIndex >= 0)
            {
                // The row container must already exist. setAllCheck scrolls the row into view
                // before checking the box, which makes the container available here.
                DataGridRow ros = (DataGridRow)dgView.ItemContainerGenerator.ContainerFromIndex(dgView.SelectedIndex);
                dgView2 = this.FindVisualChildByName<System.Windows.Controls.DataGrid>(ros, "dgView2");
                this.headerCheckBox = this.FindVisualChildByName<System.Windows.Controls.CheckBox>(dgView2, "headerCheckBox");
                // shieldHeaderCheck is true while this method sets the box itself further down, so
                // a re-entrant call returns here instead of repeating the work.
                if (shieldHeaderCheck || dgView2 == null || headerCheckBox == null)
                {
                    return;
                }
                // The nested grid's DataContext is the batch offer whose OfferDetails are updated.
                var offer = dgView2.DataContext as RalmetecBrokerBillOffer;
                foreach (var detail in offer.OfferDetails)
                {
                    // Every detail takes the header's state: checking selects the whole batch and
                    // unchecking clears it.
                    detail.IsToExport = headerCheckBox.IsChecked.Value;
                    if (detail.IsToExport)
                    {
                        // OldDefaultDetailsDic holds the exported details keyed by Id. Removing
                        // and re-adding replaces any earlier entry with the current detail object,
                        // so each Id appears once.
                        if (OldDefaultDetailsDic.ContainsKey(detail.Id) == false)
                        {
                            OldDefaultDetailsDic.Add(detail.Id, detail);
                        }
                        else
                        {
                            OldDefaultDetailsDic.Remove(detail.Id);
                            OldDefaultDetailsDic.Add(detail.Id, detail);
                        }
                    }
                    else
                    {
                        // Details no longer exported are dropped. An Id that is absent is simply
                        // ignored.
                        if (OldDefaultDetailsDic.ContainsKey(detail.Id))
                        {
                            OldDefaultDetailsDic.Remove(detail.Id);
                        }
                    }
                    if (headerCheckBox.IsChecked.Value)
                    {
                        // DraweeSumListDic is keyed by Billid. Two details sharing a Billid are
                        // counted once in the totals, and the one added last wins.
                        if (DraweeSumListDic.ContainsKey(detail.Billid) == false)
                        {
                            // Details without a drawee are not counted in any drawee total.
                            if (!string.IsNullOrEmpty(detail.Drawee))
                            {
                                DraweeSumListDic.Add(detail.Billid, detail);
                            }
                        }
                        else
                        {
                            // The old entry for this Billid is removed first. If the current
                            // detail has no drawee, the bill is left with no entry at all.
                            DraweeSumListDic.Remove(detail.Billid);
                            if (!string.IsNullOrEmpty(detail.Drawee))
                            {
                                DraweeSumListDic.Add(detail.Billid, detail);
                            }
                        }
                    }
                    else
                    {
                        // Unchecking removes the batch's bills from the totals source. Totals and
                        // highlights are recomputed only on the checked path below.
                        if (DraweeSumListDic.ContainsKey(detail.Billid))
                        {
                            DraweeSumListDic.Remove(detail.Billid);
                        }
                    }
                }
                if (offer != null)
                {
                    // Stores toOffer's result for the batch under offer.Id, replacing any earlier
                    // one, so OldDefaultOfferDic holds one entry per batch.
                    if (OldDefaultOfferDic.ContainsKey(offer.Id) == false)
                    {
                        OldDefaultOfferDic.Add(offer.Id, toOffer(offer));
                    }
                    else
                    {
                        OldDefaultOfferDic.Remove(offer.Id);
                        OldDefaultOfferDic.Add(offer.Id, toOffer(offer));
                    }
                }
                // Refresh makes the nested grid re-read the IsToExport values the loop just
                // changed.
                dgView2.Items.Refresh();
                if (headerCheckBox.IsChecked.Value)
                {
                    // Totals must be rebuilt before setdgViewBack runs, because it reads
                    // draweeSumQty to decide which cells to paint.
                    setDraweeSumQtyDic();
                    setdgViewBack();
                    // The box is set again under the shield. If this assignment brings control
                    // back into this method, it returns at the shield check.
                    shieldHeaderCheck = true;
                    headerCheckBox.IsChecked = true;
                    shieldHeaderCheck = false;
                }
                else
                {
                    // The unchecked path only reasserts the box state under the shield. No totals
                    // are rebuilt and no cell is cleared here.
                    shieldHeaderCheck = true;
                    headerCheckBox.IsChecked = false;
                    shieldHeaderCheck = false;
                }
            }
            else if (rbTransaction.IsChecked.Value && dgTransView.SelectedIndex >= 0)
            {
                // Transaction tab: same steps using OldTransDetailsDic, TransDraweeSumListDic and
                // OldTransOfferDic.
                DataGridRow ros = (DataGridRow)dgTransView.ItemContainerGenerator.ContainerFromIndex(dgTransView.SelectedIndex);
                dgView2 = this.FindVisualChildByName<System.Windows.Controls.DataGrid>(ros, "dgView2");
                this.headerCheckBox = this.FindVisualChildByName<System.Windows.Controls.CheckBox>(dgView2, "headerCheckBox");
                if (shieldHeaderCheck || dgView2 == null || headerCheckBox == null)
                {
                    return;
                }
                var offer = dgView2.DataContext as RalmetecBrokerBillOffer;
                foreach (var detail in offer.OfferDetails)
                {
                    detail.IsToExport = headerCheckBox.IsChecked.Value;
                    if (detail.IsToExport)
                    {
                        if (OldTransDetailsDic.ContainsKey(detail.Id) == false)
                        {
                            OldTransDetailsDic.Add(detail.Id, detail);
                        }
                        else
                        {
                            OldTransDetailsDic.Remove(detail.Id);
                            OldTransDetailsDic.Add(detail.Id, detail);
                        }
                    }
                    else
                    {
                        if (OldTransDetailsDic.ContainsKey(detail.Id))
                        {
                            OldTransDetailsDic.Remove(detail.Id);
                        }
                    }
                    // As in the offer branch, only details with a drawee enter
                    // TransDraweeSumListDic, keyed by Billid.
                    if (headerCheckBox.IsChecked.Value)
                    {
                        if (TransDraweeSumListDic.ContainsKey(detail.Billid) == false)
                        {
                            if (!string.IsNullOrEmpty(detail.Drawee))
                            {
                                TransDraweeSumListDic.Add(detail.Billid, detail);
                            }
                        }
                        else
                        {
                            TransDraweeSumListDic.Remove(detail.Billid);
                            if (!string.IsNullOrEmpty(detail.Drawee))
                            {
                                TransDraweeSumListDic.Add(detail.Billid, detail);
                            }
                        }
                    }
                    else
                    {
                        if (TransDraweeSumListDic.ContainsKey(detail.Billid))
                        {
                            TransDraweeSumListDic.Remove(detail.Billid);
                        }
                    }
                }
                if (offer != null)
                {
                    if (OldTransOfferDic.ContainsKey(offer.Id) == false)
                    {
                        OldTransOfferDic.Add(offer.Id, toOffer(offer));
                    }
                    else
                    {
                        OldTransOfferDic.Remove(offer.Id);
                        OldTransOfferDic.Add(offer.Id, toOffer(offer));
                    }
                }

                dgView2.Items.Refresh();
                if (headerCheckBox.IsChecked.Value)
                {
                    // In the transaction tab, setdgViewBack reads TransdraweeSumQty, so that
                    // dictionary is rebuilt first.
                    setTransDraweeSumQtyDic();
                    setdgViewBack();
                    shieldHeaderCheck = true;
                    headerCheckBox.IsChecked = true;
                    shieldHeaderCheck = false;
                }
                else
                {
                    shieldHeaderCheck = true;
                    headerCheckBox.IsChecked = false;
                    shieldHeaderCheck = false;
                }
            }
            else if (rbDelete.IsChecked.Value && dgDeleteView.SelectedIndex >= 0)
            {
                // Deleted tab: same steps using OldDeleteDetailsDic, DeleteDraweeSumListDic and
                // OldDeleteOfferDic.
                DataGridRow ros = (DataGridRow)dgDeleteView.ItemContainerGenerator.ContainerFromIndex(dgDeleteView.SelectedIndex);
                dgView2 = this.FindVisualChildByName<System.Windows.Controls.DataGrid>(ros, "dgView2");
                this.headerCheckBox = this.FindVisualChildByName<System.Windows.Controls.CheckBox>(dgView2, "headerCheckBox");
                if (shieldHeaderCheck || dgView2 == null || headerCheckBox == null)
                {
                    return;
                }
                var offer = dgView2.DataContext as RalmetecBrokerBillOffer;
                foreach (var detail in offer.OfferDetails)
                {
                    detail.IsToExport = headerCheckBox.IsChecked.Value;
                    if (detail.IsToExport)
                    {
                        if (OldDeleteDetailsDic.ContainsKey(detail.Id) == false)
                        {
                            OldDeleteDetailsDic.Add(detail.Id, detail);
                        }
                        else
                        {
                            OldDeleteDetailsDic.Remove(detail.Id);
                            OldDeleteDetailsDic.Add(detail.Id, detail);
                        }
                    }
                    else
                    {
                        if (OldDeleteDetailsDic.ContainsKey(detail.Id))
                        {
                            OldDeleteDetailsDic.Remove(detail.Id);
                        }
                    }
                    if (headerCheckBox.IsChecked.Value)
                    {
                        // Bills enter DeleteDraweeSumListDic once per Billid, and only when they
                        // have a drawee.
                        if (DeleteDraweeSumListDic.ContainsKey(detail.Billid) == false)
                        {
                            if (!string.IsNullOrEmpty(detail.Drawee))
                            {
                                DeleteDraweeSumListDic.Add(detail.Billid, detail);
                            }
                        }
                        else
                        {
                            DeleteDraweeSumListDic.Remove(detail.Billid);
                            if (!string.IsNullOrEmpty(detail.Drawee))
                            {
                                DeleteDraweeSumListDic.Add(detail.Billid, detail);
                            }
                        }
                    }
                    else
                    {
                        if (DeleteDraweeSumListDic.ContainsKey(detail.Billid))
                        {
                            DeleteDraweeSumListDic.Remove(detail.Billid);
                        }
                    }
                }
                if (offer != null)
                {
                    if (OldDeleteOfferDic.ContainsKey(offer.Id) == false)
                    {
                        OldDeleteOfferDic.Add(offer.Id, toOffer(offer));
                    }
                    else
                    {
                        OldDeleteOfferDic.Remove(offer.Id);
                        OldDeleteOfferDic.Add(offer.Id, toOffer(offer));
                    }
                }
                dgView2.Items.Refresh();
                if (headerCheckBox.IsChecked.Value)
                {
                    // In the deleted tab, setdgViewBack reads DeletedraweeSumQty, so that
                    // dictionary is rebuilt first.
                    setDeleteDraweeSumQtyDic();
                    setdgViewBack();
                    shieldHeaderCheck = true;
                    headerCheckBox.IsChecked = true;
                    shieldHeaderCheck = false;
                }
                else
                {
                    shieldHeaderCheck = true;
                    headerCheckBox.IsChecked = false;
                    shieldHeaderCheck = false;
                }
            }
        }
        #endregion

        #region ==设置出票人总额统计字典==
        /// <summary>
        /// Rebuilds draweeSumQty from scratch by summing QtyNum per drawee over the tracked bills.
        /// Example: bills 1 (drawee X, 300), 2 (X, 250) and 3 (Y, 100) give X = 550 and Y = 100.
        /// With a limit of 500, only X's exported cells are painted.
        /// </summary>
        private void setDraweeSumQtyDic()
        {
            DraweeSumList = null;
            // The list is a fresh snapshot of DraweeSumListDic's values, holding one detail per
            // Billid.
            DraweeSumList = new List<RalmetecBrokerBillOfferdetail>(DraweeSumListDic.Values);
            // Groups on Drawee alone. The anonymous-type key compares by value, so equal drawee
            // strings fall into one group.
            var SumList = from d in DraweeSumList
                          group d by new { d.Drawee } into g
                          select new
                          {
                              Drawee = g.Key.Drawee,
                              QtyCal = g.Sum(d => d.QtyNum)
                          };
            // Clearing first means a drawee with no remaining tracked bills disappears instead of
            // keeping its old total.
            draweeSumQty.Clear();
            SumList.ToList().ForEach(q =>
            {
                // Each group yields one drawee. The guard keeps only the first total if the
                // dictionary treats two group keys as the same.
                if (draweeSumQty.ContainsKey(q.Drawee) == false)
                {
                    draweeSumQty.Add(q.Drawee, q.QtyCal);
                }
            });
        }
        /// <summary>
        /// Same totalling for the transaction tab: TransDraweeSumListDic feeds TransdraweeSumQty.
        /// </summary>
        private void setTransDraweeSumQtyDic()
        {
            TransDraweeSumList = null;
            TransDraweeSumList = new List<RalmetecBrokerBillOfferdetail>(TransDraweeSumListDic.Values);
            var SumList = from d in TransDraweeSumList
                          group d by new { d.Drawee } into g
                          select new
                          {
                              Drawee = g.Key.Drawee,
                              QtyCal = g.Sum(d => d.QtyNum)
                          };
            // TransdraweeSumQty is cleared first, so drawees that no longer have tracked bills
            // leave the totals.
            TransdraweeSumQty.Clear();
            SumList.ToList().ForEach(q =>
            {
                if (TransdraweeSumQty.ContainsKey(q.Drawee) == false)
                {
                    TransdraweeSumQty.Add(q.Drawee, q.QtyCal);
                }
            });
        }
        /// <summary>
        /// Same totalling for the deleted tab: DeleteDraweeSumListDic feeds DeletedraweeSumQty.
        /// </summary>
        private void setDeleteDraweeSumQtyDic()
        {
            DeleteDraweeSumList = null;
            DeleteDraweeSumList = new List<RalmetecBrokerBillOfferdetail>(DeleteDraweeSumListDic.Values);
            var SumList = from d in DeleteDraweeSumList
                          group d by new { d.Drawee } into g
                          select new
                          {
                              Drawee = g.Key.Drawee,
                              QtyCal = g.Sum(d => d.QtyNum)
                          };
            // DeletedraweeSumQty is cleared first, so only the current tracked bills are totalled.
            DeletedraweeSumQty.Clear();
            SumList.ToList().ForEach(q =>
            {
                if (DeletedraweeSumQty.ContainsKey(q.Drawee) == false)
                {
                    DeletedraweeSumQty.Add(q.Drawee, q.QtyCal);
                }
            });
        }

        #endregion

        #region ==出票人总额统计恢复和背景显示处理==
        /// <summary>
        /// When the active tab's total for po's drawee is at or below the limit passed as text,
        /// passes every nested detail grid found in that tab to setCellBackClear together with po.
        /// Example: with limit "500", a total of 480 proceeds and 520 does nothing.
        /// </summary>
        private void setdgViewBackClear(RalmetecBrokerBillOfferdetail po, string drawerQty)
        {
            decimal drawerQtyM = 0m;
            // A limit that does not parse as a decimal ends the method with nothing passed on.
            if (!decimal.TryParse(drawerQty, out drawerQtyM))
            {
                return;
            }
            decimal sumQty = 0m;
            if (rbBillOffer.IsChecked.Value)
            {
                // A drawee with no total in the dictionary is not passed on at all, for example
                // after all its bills left the totals.
                if (draweeSumQty.ContainsKey(po.Drawee) && draweeSumQty.TryGetValue(po.Drawee, out sumQty))
                {
                    // At or below is the complement of setdgViewBack's strict greater-than test. A
                    // total exactly equal to the limit is therefore never painted there and is
                    // eligible here.
                    if (sumQty <= drawerQtyM)
                    {
                        // Outer rows are not scrolled into view, so only rows whose containers
                        // already exist can yield a nested grid.
                        for (int i = 0; i < dgView.Items.Count; i++)
                        {
                            DataGridRow ros = (DataGridRow)dgView.ItemContainerGenerator.ContainerFromIndex(i);
                            // A local variable is used here, so the shared dgView2 field keeps its
                            // value.
                            var outdgView2 = this.FindVisualChildByName<System.Windows.Controls.DataGrid>(ros, "dgView2");
                            if (outdgView2 != null)
                            {
                                setCellBackClear(outdgView2, po);
                            }
                        }
                    }
                }
            }
            else if (rbTransaction.IsChecked.Value)
            {
                // Transaction tab: same check against TransdraweeSumQty, walking dgTransView.
                if (TransdraweeSumQty.ContainsKey(po.Drawee) && TransdraweeSumQty.TryGetValue(po.Drawee, out sumQty))
                {
                    if (sumQty <= drawerQtyM)
                    {
                        for (int i = 0; i < dgTransView.Items.Count; i++)
                        {
                            DataGridRow ros = (DataGridRow)dgTransView.ItemContainerGenerator.ContainerFromIndex(i);
                            var outdgView2 = this.FindVisualChildByName<System.Windows.Controls.DataGrid>(ros, "dgView2");
                            if (outdgView2 != null)
                            {
                                setCellBackClear(outdgView2, po);
                            }
                        }
                    }
                }
            }
            else if (rbDelete.IsChecked.Value)
            {
                // Deleted tab: same check against DeletedraweeSumQty, walking dgDeleteView.
                if (DeletedraweeSumQty.ContainsKey(po.Drawee) && DeletedraweeSumQty.TryGetValue(po.Drawee, out sumQty))
                {
                    if (sumQty <= drawerQtyM)
                    {
                        for (int i = 0; i < dgDeleteView.Items.Count; i++)
                        {
                            DataGridRow ros = (DataGridRow)dgDeleteView.ItemContainerGenerator.ContainerFromIndex(i);
                            var outdgView2 = this.FindVisualChildByName<System.Windows.Controls.DataGrid>(ros, "dgView2");
                            if (outdgView2 != null)
                            {
                                setCellBackClear(outdgView2, po);
                            }
                        }
                    }
                }
            }
        }
        #endregion

    }
}
