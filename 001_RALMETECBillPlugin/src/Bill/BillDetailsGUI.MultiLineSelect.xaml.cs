/*
 * Applies one row's export flag to every row selected in an Xceed data grid and records the change
 * in the bookkeeping of the active mode. The radio buttons choose between three modes: offer,
 * transaction and delete. Each mode has two dictionaries, one of detail rows keyed by Id and one
 * of rows with a drawee keyed by Billid, and a refresh method that runs after every row. In offer
 * mode the parent offer's SelectedAmount text is recalculated each time. The header checkbox is
 * updated once, after the loop.
 */
using RALMETEC.Bill.Plugin.Model;
using RALMETEC.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Data.SQLite;
using System.Windows.Controls.Primitives;
using Xceed.Wpf.DataGrid;

namespace RALMETEC.Bill.Plugin.Bill
{
    /// <summary>
    /// BillDetailsGUI.xaml 的交互逻辑
    /// </summary>
    public partial class BillDetailsGUI : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// 多行选择时的逻辑
        /// </summary>
        /// <param name="sender"></param>
        private void MultiLineSelect(object sender)
        {
            // The summed QtyNum is divided by this value and "亿" is appended; for example, flagged
            // quantities 15000 and 10000 sum to 25000 and give "2.5亿".
            decimal wanPerYi = 10000;
            // The clicked row is kept so it can be passed to HeaderCheckBoxCheck after all
            // selected rows have been handled.
            Xceed.Wpf.DataGrid.DataRow dr = sender as Xceed.Wpf.DataGrid.DataRow;
            object t = dr.DataContext;

            // i counts the rows visited, so that only the first selected row sets isb.
            int i = 0;
            bool isb = false;
            // The selection comes from the grid context that owns the clicked row. Every item in
            // it must be a RalmetecBrokerBillOfferdetail, or the foreach cast throws
            // InvalidCastException.
            DataGridContext selectedItems = DataGridControl.GetDataGridContext(sender as DependencyObject);
            //遍历所有选中行
            foreach (RalmetecBrokerBillOfferdetail po in selectedItems.SelectedItems)
            {
                i++;
                if (i == 1)
                {
                    // The first row's IsToExport is read before it is written, so that row keeps
                    // its state and every later row is forced to match it; if the first is false,
                    // all selected rows are cleared.
                    if (po.IsToExport)
                    {
                        isb = true;
                    }
                    else
                    {
                        isb = false;
                    }
                }
                
                po.IsToExport = isb;
                // Exactly one branch runs, chosen by whichever radio button is checked; if none is
                // checked, only IsToExport changes.
                if (rbBillOffer.IsChecked == true)
                {
                    if (po.IsToExport)//将点击的行加入到list中
                    {
                        // Removing and then re-adding replaces any stored entry with the current
                        // object, so each Id appears once.
                        if (!OldDefaultDetailsDic.ContainsKey(po.Id))
                        {
                            OldDefaultDetailsDic.Add(po.Id, po);
                        }
                        else
                        {
                            OldDefaultDetailsDic.Remove(po.Id);
                            OldDefaultDetailsDic.Add(po.Id, po);
                        }
                        // One entry is kept per Billid, and the last row processed wins; only rows
                        // with a non-empty Drawee are stored, so an existing entry is dropped when
                        // the new row has none.
                        if (!DraweeSumListDic.ContainsKey(po.Billid))
                        {
                            if (!string.IsNullOrEmpty(po.Drawee))
                            {
                                DraweeSumListDic.Add(po.Billid, po);
                            }
                        }
                        else
                        {
                            DraweeSumListDic.Remove(po.Billid);
                            if (!string.IsNullOrEmpty(po.Drawee))
                            {
                                DraweeSumListDic.Add(po.Billid, po);
                            }
                        }
                        // This runs once for each selected row, after both dictionaries have
                        // changed.
                        setDraweeSumQtyDic();

                        // An offer whose Id equals po.Offerid must exist in DefaultOfferList,
                        // because indexing [0] on an empty result throws
                        // ArgumentOutOfRangeException.
                        if (DefaultList.Count > 0)
                        {
                            RalmetecBrokerBillOffer defaultlist = DefaultOfferList.Where(o => o.Id.Equals(po.Offerid)).ToList<RalmetecBrokerBillOffer>()[0];
                            // The sum covers every detail of the offer that is flagged IsToExport,
                            // not only the current selection; null QtyNum values are skipped, and
                            // an offer with no flagged details gives "0亿".
                            decimal? b = defaultlist.OfferDetails.Where(x => x.IsToExport).Select(x => x.QtyNum).Sum();
                            b = b / wanPerYi;
                            defaultlist.SelectedAmount = b.ToString() + "亿";
                        }
                    }
                    else
                    {
                        // Clearing removes the entry by Id and also the entry stored under this
                        // Billid, even if a different detail of the same bill put it there.
                        if (OldDefaultDetailsDic.ContainsKey(po.Id))
                        {
                            OldDefaultDetailsDic.Remove(po.Id);
                        }

                        if (DraweeSumListDic.ContainsKey(po.Billid))
                        {
                            DraweeSumListDic.Remove(po.Billid);
                        }
                        setDraweeSumQtyDic();

                        // The same recalculation is done here, so the offer's amount drops as soon
                        // as its details are cleared.
                        if (DefaultList.Count > 0)
                        {
                            RalmetecBrokerBillOffer ids = DefaultOfferList.Where(o => o.Id.Equals(po.Offerid)).ToList<RalmetecBrokerBillOffer>()[0];
                            decimal? b = ids.OfferDetails.Where(x => x.IsToExport).Select(x => x.QtyNum).Sum();
                            b = b / wanPerYi;
                            ids.SelectedAmount = b.ToString() + "亿";
                        }
                    }
                }
                else if (rbTransaction.IsChecked == true)
                {
                    // Transaction mode follows the offer logic with its own dictionaries and
                    // refresh method, but it sets no SelectedAmount.
                    if (po.IsToExport)//将点击的行加入到list中
                    {
                        if (!OldTransDetailsDic.ContainsKey(po.Id))
                        {
                            OldTransDetailsDic.Add(po.Id, po);
                        }
                        else
                        {
                            OldTransDetailsDic.Remove(po.Id);
                            OldTransDetailsDic.Add(po.Id, po);
                        }
                        if (!TransDraweeSumListDic.ContainsKey(po.Billid))
                        {
                            if (!string.IsNullOrEmpty(po.Drawee))
                            {
                                TransDraweeSumListDic.Add(po.Billid, po);
                            }
                        }
                        else
                        {
                            TransDraweeSumListDic.Remove(po.Billid);
                            if (!string.IsNullOrEmpty(po.Drawee))
                            {
                                TransDraweeSumListDic.Add(po.Billid, po);
                            }
                        }
                        setTransDraweeSumQtyDic();
                    }
                    else
                    {
                        if (OldTransDetailsDic.ContainsKey(po.Id))
                        {
                            OldTransDetailsDic.Remove(po.Id);
                        }

                        if (TransDraweeSumListDic.ContainsKey(po.Billid))
                        {
                            TransDraweeSumListDic.Remove(po.Billid);
                        }
                        setTransDraweeSumQtyDic();
                    }
                }
                else if (rbDelete.IsChecked == true)
                {
                    // Delete mode follows the same pattern with its own dictionaries, and it also
                    // sets no SelectedAmount.
                    if (po.IsToExport)//将点击的行加入到list中
                    {
                        if (!OldDeleteDetailsDic.ContainsKey(po.Id))
                        {
                            OldDeleteDetailsDic.Add(po.Id, po);
                        }
                        else
                        {
                            OldDeleteDetailsDic.Remove(po.Id);
                            OldDeleteDetailsDic.Add(po.Id, po);
                        }
                        if (!DeleteDraweeSumListDic.ContainsKey(po.Billid))
                        {
                            if (!string.IsNullOrEmpty(po.Drawee))
                            {
                                DeleteDraweeSumListDic.Add(po.Billid, po);
                            }
                        }
                        else
                        {
                            DeleteDraweeSumListDic.Remove(po.Billid);
                            if (!string.IsNullOrEmpty(po.Drawee))
                            {
                                DeleteDraweeSumListDic.Add(po.Billid, po);
                            }
                        }
                        setDeleteDraweeSumQtyDic();
                    }
                    else
                    {
                        if (OldDeleteDetailsDic.ContainsKey(po.Id))
                        {
                            OldDeleteDetailsDic.Remove(po.Id);
                        }

                        if (DeleteDraweeSumListDic.ContainsKey(po.Billid))
                        {
                            DeleteDraweeSumListDic.Remove(po.Billid);
                        }
                        setDeleteDraweeSumQtyDic();
                    }
                }
            }
            // This runs once after every selected row has been updated, using the clicked row.
            HeaderCheckBoxCheck(dr);
        }
    }
}
