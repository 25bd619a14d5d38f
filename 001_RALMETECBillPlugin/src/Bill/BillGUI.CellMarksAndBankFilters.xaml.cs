/*
 * Handles the bill grids' drawee highlighting, the detail row check boxes and the quantity and
 * bank filter controls. When a detail row's check box changes, HeaderCellCheckBox_Checked decides
 * which mode is active from the rbBillOffer, rbTransaction and rbDelete radio buttons. It then
 * updates that mode's detail, offer-snapshot and drawee-sum dictionaries and calls setViewBack to
 * paint cells whose drawee total is over the limit typed in tbDrawerQty. It also keeps the nested
 * grid's header check box in step, raising shieldHeaderCheck around each programmatic change. The
 * filter handlers copy quantity bounds and comma-joined bank tags into Defaultpo, Transpo and
 * Deletepo together, so all three modes share one filter state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Ats.Foundation;
using RALMETEC.Bill.Plugin.Model;
using RALMETEC.Common;
using RALMETEC.Frame;
using Newtonsoft.Json;

namespace RALMETEC.Bill.Plugin.Bill
{
    public partial class BillGUI : UserControl
    {
        #region 一级处理

        /// <summary>
        /// 出票人上限判断颜色置空
        /// </summary>
        /// <param name="dgViewBack"></param>
        /// <param name="po"></param>
        private void setCellBackClear(DataGrid dgViewBack, RalmetecBrokerBillOfferdetail po)
        {
            // Walks every item of one nested detail grid and resets column 4 on each row whose
            // column 5 text equals po.Drawee and whose item is flagged IsToExport. This undoes
            // what setCellBack paints.
            for (int j = 0; j < dgViewBack.Items.Count; j++)
            {
                // ContainerFromIndex returns null for rows that have not been realised, for
                // example rows virtualised off screen; such rows are skipped.
                DataGridRow row = (DataGridRow)dgViewBack.ItemContainerGenerator.ContainerFromIndex(j);
                if (row == null) { continue; }
                // The bound item supplies the IsToExport flag, while the drawee value is read from
                // the rendered cell text in column 5 rather than from the item.
                RalmetecBrokerBillOfferdetail sel = dgViewBack.Items[j] as RalmetecBrokerBillOfferdetail;
                DataGridCellsPresenter presenter = GetVisualChild<DataGridCellsPresenter>(row);
                // Column index 5 holds the drawee text compared against po.Drawee, and column
                // index 4 is the cell that gets coloured. Both indexes must match the grid's
                // column layout.
                DataGridCell c = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(5);
                DataGridCell cg = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(4);
                if ((c.Content as TextBlock).Text.Equals(po.Drawee) && sel.IsToExport)
                {
                    // A parameterless SolidColorBrush has the default Color, which is fully
                    // transparent. The tooltip is put back to the cell's own text, replacing the
                    // over-limit message.
                    cg.Background = new SolidColorBrush();
                    cg.ToolTip = (cg.Content as TextBlock).Text;
                }
            }
        }
        /// <summary>
        /// 出票人上限判断颜色
        /// </summary>
        /// <param name="po"></param>
        /// <param name="drawerQty"></param>
        private void setViewBack(RalmetecBrokerBillOfferdetail po, string drawerQty, int index)
        {
            // drawerQty is the limit typed by the user. If it does not parse as a decimal, nothing
            // is painted at all.
            decimal dQty = 0;
            if (decimal.TryParse(drawerQty, out dQty))
            {
                decimal _sumQty = 0;
                // Only one radio button is expected to be checked. Each branch reads the drawee
                // totals for its own mode: draweeSumQty, TransdraweeSumQty or DeletedraweeSumQty.
                if ((bool)rbBillOffer.IsChecked)
                {
                    // Highlighting happens only when the summed quantity is strictly greater than
                    // the limit. For example, with limit 500, a total of 620 paints the cell, a
                    // total of 500 does not, and a drawee missing from the dictionary is skipped.
                    if (draweeSumQty.ContainsKey(po.Drawee) && draweeSumQty.TryGetValue(po.Drawee, out _sumQty) && _sumQty > dQty)
                    {
                        // index is the row in the nested grid currently held in the dgView2 field,
                        // which the caller has just located under the selected master row.
                        DataGridRow row = (DataGridRow)dgView2.ItemContainerGenerator.ContainerFromIndex(index);
                        DataGridCellsPresenter presenter = GetVisualChild<DataGridCellsPresenter>(row);
                        DataGridCell c = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(4);
                        c.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#760000"));
                        // The tooltip shows the limit value dQty, not the summed total.
                        c.ToolTip = string.Format("单个出票人上限超{0}万", dQty);
                        // After marking the clicked row, every realised master row is searched for
                        // its own nested "dgView2" grid, so matching drawee cells under other
                        // offers are painted too. Master rows whose nested grid is not found are
                        // skipped.
                        for (int i = 0; i < dgView.Items.Count; i++)
                        {
                            DataGridRow dgRow = (DataGridRow)dgView.ItemContainerGenerator.ContainerFromIndex(i);
                            DataGrid dgViewBack = FindVisualChildByName<DataGrid>(dgRow, "dgView2");
                            if (dgViewBack != null)
                            {
                                setCellBack(dgViewBack, po);
                            }
                        }
                        // Returning here ends the method once the over-limit case has been
                        // painted. A total at or under the limit leaves every cell unchanged.
                        return;
                    }
                }
                else if ((bool)rbTransaction.IsChecked)
                {
                    // Same over-limit test as the bill-offer branch, using the transaction-mode
                    // totals and the dgTransView master grid.
                    if (TransdraweeSumQty.ContainsKey(po.Drawee) && TransdraweeSumQty.TryGetValue(po.Drawee, out _sumQty) && _sumQty > dQty)
                    {

                        DataGridRow row = (DataGridRow)dgView2.ItemContainerGenerator.ContainerFromIndex(index);
                        DataGridCellsPresenter presenter = GetVisualChild<DataGridCellsPresenter>(row);
                        DataGridCell c = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(4);
                        c.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#760000"));
                        c.ToolTip = string.Format("单个出票人上限超{0}万", dQty);
                        for (int i = 0; i < dgTransView.Items.Count; i++)
                        {
                            DataGridRow dgRow = (DataGridRow)dgTransView.ItemContainerGenerator.ContainerFromIndex(i);
                            DataGrid dgViewBack = FindVisualChildByName<DataGrid>(dgRow, "dgView2");
                            if (dgViewBack != null)
                            {
                                setCellBack(dgViewBack, po);
                            }
                        }
                        return;
                    }
                }
                else if ((bool)rbDelete.IsChecked)
                {
                    // Same over-limit test again, using the delete-mode totals and the
                    // dgDeleteView master grid.
                    if (DeletedraweeSumQty.ContainsKey(po.Drawee) && DeletedraweeSumQty.TryGetValue(po.Drawee, out _sumQty) && _sumQty > dQty)
                    {
                        DataGridRow row = (DataGridRow)dgView2.ItemContainerGenerator.ContainerFromIndex(index);
                        DataGridCellsPresenter presenter = GetVisualChild<DataGridCellsPresenter>(row);
                        DataGridCell c = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(4);
                        c.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#760000"));
                        c.ToolTip = string.Format("单个出票人上限超{0}万", dQty);
                        for (int i = 0; i < dgDeleteView.Items.Count; i++)
                        {
                            DataGridRow dgRow = (DataGridRow)dgDeleteView.ItemContainerGenerator.ContainerFromIndex(i);
                            DataGrid dgViewBack = FindVisualChildByName<DataGrid>(dgRow, "dgView2");
                            if (dgViewBack != null)
                            {
                                setCellBack(dgViewBack, po);
                            }
                        }
                        return;
                    }
                }

            }
        }
        /// <summary>
        /// 出票人上限判断颜色
        /// </summary>
        /// <param name="dgViewBack"></param>
        /// <param name="po"></param>
        private void setCellBack(DataGrid dgViewBack, RalmetecBrokerBillOfferdetail po)
        {
            // Paints column 4 of each realised row whose drawee text in column 5 equals po.Drawee
            // and whose item has IsToExport set. Rows that are not flagged for export keep their
            // current background, even when they share the drawee.
            for (int j = 0; j < dgViewBack.Items.Count; j++)
            {
                DataGridRow row = (DataGridRow)dgViewBack.ItemContainerGenerator.ContainerFromIndex(j);
                // Rows that have no generated container (for example rows that are not realised)
                // return null and are skipped.
                if (row == null) { continue; }
                RalmetecBrokerBillOfferdetail sel = dgViewBack.Items[j] as RalmetecBrokerBillOfferdetail;
                DataGridCellsPresenter presenter = GetVisualChild<DataGridCellsPresenter>(row);
                DataGridCell c = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(5);
                DataGridCell cg = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(4);
                if ((c.Content as TextBlock).Text.Equals(po.Drawee) && sel.IsToExport)
                {
                    cg.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#760000"));
                }
            }
        }
        /// <summary>
        /// Builds a new RalmetecBrokerBillOffer with the listed properties assigned from po. The
        /// Old*OfferDic dictionaries therefore store a separate offer object rather than the
        /// instance bound to the grid.
        /// </summary>
        private RalmetecBrokerBillOffer toOffer(RalmetecBrokerBillOffer po)
        {
            return new RalmetecBrokerBillOffer
            {
                Id = po.Id,
                Side = po.Side,
                Priority = po.Priority,
                Acceptbank = po.Acceptbank,
                Directbank = po.Directbank,
                Maturitydate = po.Maturitydate,
                Maturitydate2 = po.Maturitydate2,
                Qty = po.Qty,
                Unit = po.Unit,
                Price = po.Price,
                Bankid = po.Bankid,
                Bankcode = po.Bankcode,
                Brokerid = po.Brokerid,
                Brokername = po.Brokername,
                Status = po.Status,
                Detailsflag = po.Detailsflag,
                Companyid = po.Companyid,
                Terminal = po.Terminal,
                Createtime = po.Createtime,
                Updatetime = po.Updatetime,
                Closeby = po.Closeby,
                Brokerip = po.Brokerip,
                OfferDetails = po.OfferDetails,
                IsExpanded = po.IsExpanded,
                Action = po.Action,
                QtyUnit = po.QtyUnit,
                IsAllCheck = po.IsAllCheck,
            };
        }
        /// <summary>
        /// 出票人上限选择颜色更新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HeaderCellCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Three near-identical branches follow, one per mode. Each first finds the selected
            // master row and the nested "dgView2" grid and "headerCheckBox" inside it, then stores
            // them in fields that setViewBack and the header logic read later.
            if ((bool)rbBillOffer.IsChecked && dgView.SelectedIndex >= 0)
            {
                DataGridRow r = (DataGridRow)dgView.ItemContainerGenerator.ContainerFromIndex(dgView.SelectedIndex);
                dgView2 = FindVisualChildByName<DataGrid>(r, "dgView2");
                headerCheckBox = FindVisualChildByName<CheckBox>(dgView2, "headerCheckBox");

                // The fields above are refreshed even when shieldCellCheck is set. Only the
                // dictionary and colour work below is skipped.
                if (shieldCellCheck)
                {
                    return;
                }

                var cb = sender as CheckBox;
                if (dgView2 != null)
                {
                    //根据出票人字段找到未放入剪切板且未设置导出的，
                    //操作当前报价下循环是否这个出票人，背景色更改，而后调用表头全选事件
                    int selIndex = dgView2.SelectedIndex;
                    // This placeholder is replaced by the selected detail when selIndex >= 0.
                    // Every later use of sel sits behind the same selIndex >= 0 check.
                    RalmetecBrokerBillOfferdetail sel = new RalmetecBrokerBillOfferdetail();
                    if (selIndex >= 0)
                    {
                        var od = dgView2.DataContext as RalmetecBrokerBillOffer;//报价记录
                        // The check box state is written back to the bound detail first. Every
                        // dictionary update below then reads sel.IsToExport, so this assignment
                        // must come first.
                        od.OfferDetails[selIndex].IsToExport = (bool)cb.IsChecked;
                        sel = od.OfferDetails[selIndex];



                        // OldDefaultDetailsDic holds the checked details by Id. Remove followed by
                        // Add replaces an existing entry with the current object. Unchecking drops
                        // the entry, and an Id that is not present is ignored.
                        if (sel.IsToExport)
                        {
                            //选择增加默认报价Dic
                            if (!OldDefaultDetailsDic.ContainsKey(sel.Id))
                            {
                                OldDefaultDetailsDic.Add(sel.Id, sel);
                            }
                            else
                            {
                                OldDefaultDetailsDic.Remove(sel.Id);
                                OldDefaultDetailsDic.Add(sel.Id, sel);
                            }
                        }
                        else
                        {
                            if (OldDefaultDetailsDic.ContainsKey(sel.Id))
                            {
                                OldDefaultDetailsDic.Remove(sel.Id);
                            }

                        }
                        // The offer snapshot is refreshed on every click, whether checked or
                        // unchecked, so the stored copy always reflects the latest IsToExport
                        // change.
                        if (!OldDefaultOfferDic.ContainsKey(od.Id))
                        {
                            OldDefaultOfferDic.Add(od.Id, toOffer(od));
                        }
                        else
                        {
                            //更新
                            OldDefaultOfferDic.Remove(od.Id);
                            OldDefaultOfferDic.Add(od.Id, toOffer(od));
                        }



                        // DraweeSumListDic is keyed by Billid, not Id, so two details sharing a
                        // Billid occupy one slot. Details with an empty Drawee are never added,
                        // and if one is already present it is only removed.
                        if ((bool)cb.IsChecked)
                        {
                            if (!DraweeSumListDic.ContainsKey(sel.Billid))
                            {
                                if (!string.IsNullOrEmpty(sel.Drawee))
                                {
                                    DraweeSumListDic.Add(sel.Billid, sel);
                                }
                            }
                            else
                            {
                                DraweeSumListDic.Remove(sel.Billid);
                                if (!string.IsNullOrEmpty(sel.Drawee))
                                {
                                    DraweeSumListDic.Add(sel.Billid, sel);
                                }
                            }
                        }
                        else
                        {
                            if (DraweeSumListDic.ContainsKey(sel.Billid))
                            {
                                DraweeSumListDic.Remove(sel.Billid);
                            }
                        }
                        // Called after DraweeSumListDic has been updated, so it sees this click's
                        // change before setViewBack reads draweeSumQty below.
                        setDraweeSumQtyDic();

                    }

                    if ((bool)cb.IsChecked)
                    {
                        if (selIndex >= 0)
                        {
                            // The limit is read only when painting. When the box is empty, no cell
                            // is coloured, but the header state is still updated.
                            string drawerQty = tbDrawerQty.Text.Trim();

                            if (!string.IsNullOrEmpty(drawerQty))
                            {
                                setViewBack(sel, drawerQty, selIndex);
                            }

                            //设置表头全选是否更新
                            bool isCheckAll = true;
                            // isCheckAll stays true unless some detail of the offer matching the
                            // master row's Id lacks IsToExport. If no offer in DefaultOfferList
                            // matches, or the match has no details, the header is still checked.
                            foreach (RalmetecBrokerBillOffer item in DefaultOfferList)
                            {
                                if (item.OfferDetails.Count > 0 && (r.DataContext as RalmetecBrokerBillOffer).Id.Equals(item.Id))
                                {
                                    foreach (RalmetecBrokerBillOfferdetail items in item.OfferDetails)
                                    {
                                        if (!items.IsToExport)
                                        {
                                            isCheckAll = false;
                                            break;
                                        }
                                    }
                                }
                            }
                            if (isCheckAll)
                            {
                                // shieldHeaderCheck is raised only for the duration of the header
                                // assignment, so code that reads the flag can tell this change
                                // came from here and not from a user click.
                                shieldHeaderCheck = true;
                                headerCheckBox.IsChecked = true;
                                shieldHeaderCheck = false;
                            }
                            return;
                        }
                    }
                    else
                    {
                        if (selIndex >= 0)
                        {
                            string drawerQty = tbDrawerQty.Text.Trim();
                            if (!string.IsNullOrEmpty(drawerQty))
                            {
                                // On uncheck with a limit present, the clicked row's column 4
                                // colour and tooltip are reset directly, and setdgViewBackClear is
                                // passed the same detail and limit.
                                DataGridRow row = (DataGridRow)dgView2.ItemContainerGenerator.ContainerFromIndex(selIndex);
                                DataGridCellsPresenter presenter = GetVisualChild<DataGridCellsPresenter>(row);
                                DataGridCell c = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(4);
                                c.Background = new SolidColorBrush();
                                c.ToolTip = (c.Content as TextBlock).Text;
                                setdgViewBackClear(sel, drawerQty);
                            }
                            // Unchecking any detail always unchecks the header, because not every
                            // detail can still be selected.
                            shieldHeaderCheck = true;
                            headerCheckBox.IsChecked = false;
                            shieldHeaderCheck = false;
                        }
                        return;
                    }
                }
            }
            else if ((bool)rbTransaction.IsChecked && dgTransView.SelectedIndex >= 0)
            {
                // Transaction-mode branch, using dgTransView, OldTransDetailsDic,
                // OldTransOfferDic, TransDraweeSumListDic and TransOfferList in the same order as
                // the bill-offer branch.
                DataGridRow r = (DataGridRow)dgTransView.ItemContainerGenerator.ContainerFromIndex(dgTransView.SelectedIndex);
                dgView2 = FindVisualChildByName<DataGrid>(r, "dgView2");
                headerCheckBox = FindVisualChildByName<CheckBox>(dgView2, "headerCheckBox");

                if (shieldCellCheck)
                {
                    return;
                }

                var cb = sender as CheckBox;
                if (dgView2 != null)
                {
                    //根据出票人字段找到未放入剪切板且未设置导出的，
                    //操作当前报价下循环是否这个出票人，背景色更改，而后调用表头全选事件
                    RalmetecBrokerBillOfferdetail sel = new RalmetecBrokerBillOfferdetail();
                    // A selIndex below zero means no detail row is selected, so the dictionaries
                    // are left untouched.
                    int selIndex = dgView2.SelectedIndex;
                    if (selIndex >= 0)
                    {
                        var od = dgView2.DataContext as RalmetecBrokerBillOffer;//报价记录
                        // The write-back to IsToExport must come before the dictionary updates
                        // below, which read it.
                        od.OfferDetails[selIndex].IsToExport = (bool)cb.IsChecked;
                        sel = od.OfferDetails[selIndex];



                        if (sel.IsToExport)
                        {
                            //选择增加默认报价Dic
                            if (!OldTransDetailsDic.ContainsKey(sel.Id))
                            {
                                OldTransDetailsDic.Add(sel.Id, sel);
                            }
                            else
                            {
                                OldTransDetailsDic.Remove(sel.Id);
                                OldTransDetailsDic.Add(sel.Id, sel);
                            }
                        }
                        else
                        {
                            if (OldTransDetailsDic.ContainsKey(sel.Id))
                            {
                                OldTransDetailsDic.Remove(sel.Id);
                            }

                        }
                        // As in the other modes, the offer snapshot is replaced on every click so
                        // it carries the current detail flags.
                        if (!OldTransOfferDic.ContainsKey(od.Id))
                        {
                            OldTransOfferDic.Add(od.Id, toOffer(od));
                        }
                        else
                        {
                            //更新
                            OldTransOfferDic.Remove(od.Id);
                            OldTransOfferDic.Add(od.Id, toOffer(od));
                        }


                        if ((bool)cb.IsChecked)
                        {
                            // Billid keys mean a second detail with the same Billid replaces the
                            // first here. Details with an empty Drawee are never added.
                            if (!TransDraweeSumListDic.ContainsKey(sel.Billid))
                            {
                                if (!string.IsNullOrEmpty(sel.Drawee))
                                {
                                    TransDraweeSumListDic.Add(sel.Billid, sel);
                                }
                            }
                            else
                            {
                                TransDraweeSumListDic.Remove(sel.Billid);
                                if (!string.IsNullOrEmpty(sel.Drawee))
                                {
                                    TransDraweeSumListDic.Add(sel.Billid, sel);
                                }
                            }
                        }
                        else
                        {
                            if (TransDraweeSumListDic.ContainsKey(sel.Billid))
                            {
                                TransDraweeSumListDic.Remove(sel.Billid);
                            }
                        }
                        // The transaction totals are recomputed only after TransDraweeSumListDic
                        // has changed, before setViewBack reads TransdraweeSumQty.
                        setTransDraweeSumQtyDic();
                    }

                    if ((bool)cb.IsChecked)
                    {
                        if (selIndex >= 0)
                        {
                            string drawerQty = tbDrawerQty.Text.Trim();

                            if (!string.IsNullOrEmpty(drawerQty))
                            {
                                setViewBack(sel, drawerQty, selIndex);
                            }
                            //设置表头全选是否更新
                            bool isCheckAll = true;
                            // TransOfferList is scanned for the offer under the selected master
                            // row, with the same all-exported test as in bill-offer mode.
                            foreach (RalmetecBrokerBillOffer item in TransOfferList)
                            {
                                if (item.OfferDetails.Count > 0 && (r.DataContext as RalmetecBrokerBillOffer).Id.Equals(item.Id))
                                {
                                    foreach (RalmetecBrokerBillOfferdetail items in item.OfferDetails)
                                    {
                                        if (!items.IsToExport)
                                        {
                                            isCheckAll = false;
                                            break;
                                        }
                                    }
                                }
                            }
                            if (isCheckAll)
                            {
                                shieldHeaderCheck = true;
                                headerCheckBox.IsChecked = true;
                                shieldHeaderCheck = false;
                            }
                            return;
                        }
                    }
                    else
                    {
                        if (selIndex >= 0)
                        {
                            // On uncheck, the cell is cleared only when a limit is present. The
                            // header is unchecked in either case.
                            string drawerQty = tbDrawerQty.Text.Trim();
                            if (!string.IsNullOrEmpty(drawerQty))
                            {
                                DataGridRow row = (DataGridRow)dgView2.ItemContainerGenerator.ContainerFromIndex(selIndex);
                                DataGridCellsPresenter presenter = GetVisualChild<DataGridCellsPresenter>(row);
                                DataGridCell c = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(4);
                                c.Background = new SolidColorBrush();
                                c.ToolTip = (c.Content as TextBlock).Text;
                                setdgViewBackClear(sel, drawerQty);
                            }
                            shieldHeaderCheck = true;
                            headerCheckBox.IsChecked = false;
                            shieldHeaderCheck = false;
                            return;
                        }
                    }
                }
            }
            else if ((bool)rbDelete.IsChecked && dgDeleteView.SelectedIndex >= 0)
            {
                // Delete-mode branch, using dgDeleteView, OldDeleteDetailsDic, OldDeleteOfferDic,
                // DeleteDraweeSumListDic and DeleteOfferList.
                DataGridRow r = (DataGridRow)dgDeleteView.ItemContainerGenerator.ContainerFromIndex(dgDeleteView.SelectedIndex);
                dgView2 = FindVisualChildByName<DataGrid>(r, "dgView2");
                headerCheckBox = FindVisualChildByName<CheckBox>(dgView2, "headerCheckBox");

                if (shieldCellCheck)
                {
                    return;
                }

                var cb = sender as CheckBox;
                if (dgView2 != null)
                {
                    //根据出票人字段找到未放入剪切板且未设置导出的，
                    //操作当前报价下循环是否这个出票人，背景色更改，而后调用表头全选事件
                    RalmetecBrokerBillOfferdetail sel = new RalmetecBrokerBillOfferdetail();
                    int selIndex = dgView2.SelectedIndex;
                    if (selIndex >= 0)
                    {
                        var od = dgView2.DataContext as RalmetecBrokerBillOffer;//报价记录
                        // As in the other modes, the write-back happens before IsToExport is read
                        // for the dictionary updates.
                        od.OfferDetails[selIndex].IsToExport = (bool)cb.IsChecked;
                        sel = od.OfferDetails[selIndex];



                        if (sel.IsToExport)
                        {
                            //选择增加默认报价Dic
                            if (!OldDeleteDetailsDic.ContainsKey(sel.Id))
                            {
                                OldDeleteDetailsDic.Add(sel.Id, sel);
                            }
                            else
                            {
                                OldDeleteDetailsDic.Remove(sel.Id);
                                OldDeleteDetailsDic.Add(sel.Id, sel);
                            }
                        }
                        else
                        {
                            if (OldDeleteDetailsDic.ContainsKey(sel.Id))
                            {
                                OldDeleteDetailsDic.Remove(sel.Id);
                            }

                        }
                        // The delete-mode offer snapshot is replaced on each click through
                        // toOffer.
                        if (!OldDeleteOfferDic.ContainsKey(od.Id))
                        {
                            OldDeleteOfferDic.Add(od.Id, toOffer(od));
                        }
                        else
                        {
                            //更新
                            OldDeleteOfferDic.Remove(od.Id);
                            OldDeleteOfferDic.Add(od.Id, toOffer(od));
                        }


                        if ((bool)cb.IsChecked)
                        {
                            // Billid-keyed entries are added only for details with a non-empty
                            // Drawee, and a repeated Billid replaces the earlier entry.
                            if (!DeleteDraweeSumListDic.ContainsKey(sel.Billid))
                            {
                                if (!string.IsNullOrEmpty(sel.Drawee))
                                {
                                    DeleteDraweeSumListDic.Add(sel.Billid, sel);
                                }
                            }
                            else
                            {
                                DeleteDraweeSumListDic.Remove(sel.Billid);
                                if (!string.IsNullOrEmpty(sel.Drawee))
                                {
                                    DeleteDraweeSumListDic.Add(sel.Billid, sel);
                                }
                            }
                        }
                        else
                        {
                            if (DeleteDraweeSumListDic.ContainsKey(sel.Billid))
                            {
                                DeleteDraweeSumListDic.Remove(sel.Billid);
                            }
                        }
                        // Recomputes the delete-mode totals after DeleteDraweeSumListDic has
                        // changed, before setViewBack reads DeletedraweeSumQty.
                        setDeleteDraweeSumQtyDic();
                    }

                    if ((bool)cb.IsChecked)
                    {
                        if (selIndex >= 0)
                        {
                            string drawerQty = tbDrawerQty.Text.Trim();

                            if (!string.IsNullOrEmpty(drawerQty))
                            {
                                setViewBack(sel, drawerQty, selIndex);
                            }
                            //设置表头全选是否更新
                            bool isCheckAll = true;
                            // The header is set to checked only if every detail of the matching
                            // offer in DeleteOfferList is flagged for export.
                            foreach (RalmetecBrokerBillOffer item in DeleteOfferList)
                            {
                                if (item.OfferDetails.Count > 0 && (r.DataContext as RalmetecBrokerBillOffer).Id.Equals(item.Id))
                                {
                                    foreach (RalmetecBrokerBillOfferdetail items in item.OfferDetails)
                                    {
                                        if (!items.IsToExport)
                                        {
                                            isCheckAll = false;
                                            break;
                                        }
                                    }
                                }
                            }
                            if (isCheckAll)
                            {
                                shieldHeaderCheck = true;
                                headerCheckBox.IsChecked = true;
                                shieldHeaderCheck = false;
                            }
                            return;
                        }
                    }
                    else
                    {
                        if (selIndex >= 0)
                        {
                            // As in the other modes, clearing the colour depends on a limit being
                            // entered, but unchecking the header does not.
                            string drawerQty = tbDrawerQty.Text.Trim();
                            if (!string.IsNullOrEmpty(drawerQty))
                            {
                                DataGridRow row = (DataGridRow)dgView2.ItemContainerGenerator.ContainerFromIndex(selIndex);
                                DataGridCellsPresenter presenter = GetVisualChild<DataGridCellsPresenter>(row);
                                DataGridCell c = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(4);
                                c.Background = new SolidColorBrush();
                                c.ToolTip = (c.Content as TextBlock).Text;
                                setdgViewBackClear(sel, drawerQty);
                            }
                            shieldHeaderCheck = true;
                            headerCheckBox.IsChecked = false;
                            shieldHeaderCheck = false;
                            return;
                        }
                    }
                }
            }
        }
        #endregion
        #region 二级处理

        /// <summary>
        /// 列表展开折叠按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Expander_Click(object sender, RoutedEventArgs e)
        {
            // The button text follows IsChecked: "∨" when checked and ">" when not.
            var toggleButton = sender as System.Windows.Controls.Primitives.ToggleButton;
            if ((bool)toggleButton.IsChecked)
            {
                toggleButton.Content = "∨";
            }
            else
            {
                toggleButton.Content = ">";
            }
        }
        /// <summary>
        /// 数量起始输入框
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tbQty_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The same trimmed start bound goes to all three mode filters, so switching mode keeps
            // the quantity range.
            Defaultpo.QtyStart = tbQty.Text.Trim();
            Transpo.QtyStart = tbQty.Text.Trim();
            Deletepo.QtyStart = tbQty.Text.Trim();
        }
        /// <summary>
        /// 数量结束输入框
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tbQty2_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The end bound is mirrored into all three filters in the same way as the start bound.
            Defaultpo.QtyEnd = tbQty2.Text.Trim();
            Transpo.QtyEnd = tbQty2.Text.Trim();
            Deletepo.QtyEnd = tbQty2.Text.Trim();
        }
        /// <summary>
        /// 数量输入框只能输入数字
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tbQty_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // The pattern allows only one or more ASCII digits. Any typed text containing another
            // character, such as "." or "-", is rejected by marking the event handled, which stops
            // it from reaching the box.
            Regex re = new Regex("^[0-9]+$");
            e.Handled = !re.IsMatch(e.Text);
        }
        /// <summary>
        /// 数量输入框只能输入数字
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tbQty2_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Same digit-only rule for the end quantity box.
            Regex re = new Regex("^[0-9]+$");
            e.Handled = !re.IsMatch(e.Text);
        }
        /// <summary>
        /// 承兑行Mult列表
        /// </summary>
        private void SetAcceptingBankMult()
        {
            // Called after a specific bank item is clicked. If the "all"-tagged item is among the
            // selection, it is deselected, so picking a real bank replaces "all". For example, a
            // selection of {all, 6} becomes {6}.
            if (lbAcceptingBank.SelectedItems.Count > 0)
            {
                for (int i = 0; i < lbAcceptingBank.SelectedItems.Count; i++)
                {
                    ListBoxItem item = (ListBoxItem)lbAcceptingBank.SelectedItems[i];
                    if ("all".Equals(item.Tag))
                    {
                        lbAcceptingBank.SelectedItems.Remove(item);
                        // Returns right after the removal, because the collection has just been
                        // changed and only one "all" item is expected.
                        return;
                    }
                }
            }
            else
            {
                // With nothing selected, the first item is selected again, so the list is never
                // left empty.
                lbAcceptingBank.SelectedIndex = 0;
            }
        }
        private void lbiAcceptBankAll_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Clicking the "all" item while other items are selected removes every item except
            // "all". Otherwise the item is forced to selected, so a click can never leave it
            // deselected.
            var selCtl = sender as ListBoxItem;
            if (selCtl.IsSelected && lbAcceptingBank.SelectedItems.Count > 1)
            {
                for (int i = 0; i < lbAcceptingBank.SelectedItems.Count; i++)
                {
                    ListBoxItem item = (ListBoxItem)lbAcceptingBank.SelectedItems[i];
                    if ("all".Equals(item.Tag))
                    {
                        continue;
                    }
                    lbAcceptingBank.SelectedItems.Remove(item);
                    // The index is stepped back because removal shifts later items down. For
                    // example, {6, all, 9}: 6 is removed and i returns to 0, "all" is skipped at
                    // 0, then 9 is removed at 1, which leaves {all}.
                    i--;
                }
            }
            else
            {
                selCtl.IsSelected = true;
            }
        }
        private void lbiAcceptBank6_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Each individual accepting-bank item uses the shared rule in SetAcceptingBankMult.
            SetAcceptingBankMult();
        }
        private void lbiAcceptBank9_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            SetAcceptingBankMult();
        }
        private void lbiAcceptBank3_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            SetAcceptingBankMult();
        }
        private void lbiAcceptBank5_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            SetAcceptingBankMult();
        }
        private void lbiAcceptBankCityStock_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            SetAcceptingBankMult();
        }
        private void lbiAcceptBankFarmerStock_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            SetAcceptingBankMult();
        }
        private void lbiAcceptBankOther_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            SetAcceptingBankMult();
        }
        private void SetDirectBankMult()
        {
            // Same rule as SetAcceptingBankMult, applied to lbDirectBank: a specific pick
            // deselects "all", and an empty selection falls back to the first item.
            if (lbDirectBank.SelectedItems.Count > 0)
            {
                for (int i = 0; i < lbDirectBank.SelectedItems.Count; i++)
                {
                    ListBoxItem item = (ListBoxItem)lbDirectBank.SelectedItems[i];
                    if ("all".Equals(item.Tag))
                    {
                        lbDirectBank.SelectedItems.Remove(item);
                        return;
                    }
                }
            }
            else
            {
                lbDirectBank.SelectedIndex = 0;
            }
        }
        private void lbiDirectBankAll_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Same exclusive-select behaviour as the accepting-bank "all" item, applied to
            // lbDirectBank.
            var selCtl = sender as ListBoxItem;
            if (selCtl.IsSelected && lbDirectBank.SelectedItems.Count > 1)
            {
                for (int i = 0; i < lbDirectBank.SelectedItems.Count; i++)
                {
                    ListBoxItem item = (ListBoxItem)lbDirectBank.SelectedItems[i];
                    if ("all".Equals(item.Tag))
                    {
                        continue;
                    }
                    lbDirectBank.SelectedItems.Remove(item);
                    // Steps back after each removal, for the same reason as the accepting-bank
                    // loop.
                    i--;
                }
            }
            else
            {
                selCtl.IsSelected = true;
            }
        }
        private void lbiDirectBank6_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Each individual direct-bank item uses the shared rule in SetDirectBankMult.
            SetDirectBankMult();
        }
        private void lbiDirectBank9_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            SetDirectBankMult();
        }
        private void lbiDirectBank3_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            SetDirectBankMult();
        }
        private void lbiDirectBank5_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            SetDirectBankMult();
        }
        private void lbiDirectBankCityStock_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            SetDirectBankMult();
        }
        private void lbiDirectBankFarmerStock_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            SetDirectBankMult();
        }
        private void lbiDirectBankOther_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            SetDirectBankMult();
        }
        private void SetRelativeCity()
        {
            // Only removes the "all"-tagged item from the lbRelative selection. Unlike the bank
            // lists, it does not reselect the first item when the selection becomes empty.
            for (int i = 0; i < lbRelative.SelectedItems.Count; i++)
            {
                ListBoxItem item = (ListBoxItem)lbRelative.SelectedItems[i];
                if ("all".Equals(item.Tag))
                {
                    lbRelative.SelectedItems.Remove(item);
                    return;
                }
            }
        }
        private void lbAcceptingBank_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lbAcceptingBank.SelectedItems.Count > 0)
            {
                // Joins the selected items' Tag values with commas and then strips the trailing
                // comma. For example, tags "6" and "9" give "6,9". An empty selection sets all
                // three filters to "".
                string acceptbank = "";
                for (int i = 0; i < lbAcceptingBank.SelectedItems.Count; i++)
                {
                    acceptbank += ((ListBoxItem)lbAcceptingBank.SelectedItems[i]).Tag.ToString() + ",";
                }
                if (!string.IsNullOrEmpty(acceptbank))
                {
                    Defaultpo.Acceptbank = acceptbank.Remove(acceptbank.Length - 1, 1);
                    Transpo.Acceptbank = acceptbank.Remove(acceptbank.Length - 1, 1);
                    Deletepo.Acceptbank = acceptbank.Remove(acceptbank.Length - 1, 1);
                }
            }
            else
            {
                Defaultpo.Acceptbank = "";
                Transpo.Acceptbank = "";
                Deletepo.Acceptbank = "";
            }
            // A refresh happens only while status is true. An empty filter always refreshes.
            if (status)
            {
                if (string.IsNullOrEmpty(Defaultpo.Acceptbank))
                {
                    refreshData();
                }
                else
                {
                    // When "all" is in the joined string, the refresh waits until it is the only
                    // selected item. Removing the other items one by one fires this handler with
                    // several items still selected, and only the last event, with {all} alone,
                    // triggers refreshData.
                    if (Defaultpo.Acceptbank.Contains("all"))
                    {
                        if (lbAcceptingBank.SelectedItems.Count == 1)
                        {
                            refreshData();
                        }
                    }
                    else
                    {
                        // Any selection without "all" refreshes immediately.
                        refreshData();
                    }
                }
            }
        }
        #endregion 二级处理
    }
}
