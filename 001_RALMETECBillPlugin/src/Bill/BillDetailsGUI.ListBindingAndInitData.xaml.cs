/*
 * Fills one of three offer grids (default offers, transaction offers and deleted offers) from
 * database queries, and provides clear and rebind helpers for each grid's list, lookup dictionary
 * and collection view source. InitData runs the offer query on a thread-pool thread, then posts
 * the rest to the UI dispatcher. There the first checked radio button, in the order bill offer,
 * transaction, deleted, chooses which grid is loaded with detail rows through QueryOfferDetails
 * and toOfferPo. For the default-offer grid it also applies one-shot values held in fields:
 * offerid reopens and selects a row, acceptingbank and directbank preselect bank list items, and
 * enddate sets the maturity-date pickers, each reset to empty after use. Clearing always empties
 * the dictionary and list together before detaching the grid, and each branch ends with
 * toOfferValue.
 */
using RALMETEC.Bill.Plugin.Model;
using RALMETEC.Bill.Plugin.Utils;
using RALMETEC.Common;
using RALMETEC.Frame.Utils;
using RALMETEC.Frame.UI.Utils;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Window = System.Windows.Window;
using System.Windows.Media.Animation;
using RALMETEC.Frame.UI;

namespace RALMETEC.Bill.Plugin.Bill
{
    /// <summary>
    /// Interaction logic for BillDetailsGUI.xaml
    /// </summary>
    public partial class BillDetailsGUI : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Resets the default-offer grid: the dictionary and the list behind it are emptied, then
        /// the DataContext is detached and Items.Refresh makes the DataGrid redraw with no rows.
        /// bindingBillOfferList is the counterpart that reattaches the list afterward.
        /// </summary>
        private void emptyBillOfferList()
        {
            DefaultOfferDic.Clear();
            DefaultOfferList.Clear();
            dgView.DataContext = null;
            dgView.Items.Refresh();
        }

        /// <summary>
        /// Points both the collection view source and the grid's DataContext at the same
        /// DefaultOfferList instance, so the view source and the grid show one list; call it after
        /// the list has been refilled.
        /// </summary>
        private void bindingBillOfferList()
        {
            itemCollectionViewSource.Source = DefaultOfferList;
            dgView.DataContext = DefaultOfferList;

        }

        /// <summary>
        /// Performs exactly the same steps as emptyBillOfferList, in the same order, on the
        /// default-offer grid.
        /// </summary>
        private void emptyBillOfferList1()
        {
            DefaultOfferDic.Clear();
            DefaultOfferList.Clear();
            dgView.DataContext = null;
            dgView.Items.Refresh();


        }
        /// <summary>
        /// Transaction-grid twin of emptyBillOfferList: TransOfferDic and TransOfferList are
        /// cleared together so the dictionary holds no entries missing from the list, then
        /// dgTransView is detached and refreshed.
        /// </summary>
        private void emptyTransOfferList()
        {
            TransOfferDic.Clear();
            TransOfferList.Clear();
            dgTransView.DataContext = null;
            dgTransView.Items.Refresh();
        }

        /// <summary>
        /// Reattaches TransOfferList to both TransitemCollectionViewSource and dgTransView,
        /// mirroring bindingBillOfferList.
        /// </summary>
        private void bindingTransOfferList()
        {
            TransitemCollectionViewSource.Source = TransOfferList;
            dgTransView.DataContext = TransOfferList;

        }

        /// <summary>
        /// Same steps as emptyTransOfferList.
        /// </summary>
        private void emptyTransOfferList1()
        {
            TransOfferDic.Clear();
            TransOfferList.Clear();
            dgTransView.DataContext = null;
            dgTransView.Items.Refresh();
        }
        //-------------------------------------
        private void emptyDeleteOfferList()
        {
            // Deleted-offer version of the clear routine: dictionary and list are emptied first,
            // then dgDeleteView is detached and refreshed.
            DeleteOfferDic.Clear();
            DeleteOfferList.Clear();
            dgDeleteView.DataContext = null;
            dgDeleteView.Items.Refresh();
        }

        private void bindingDeleteOfferList()
        {
            // Binds DeleteOfferList to DeleteitemCollectionViewSource and dgDeleteView, the
            // deleted-offer counterpart of bindingBillOfferList.
            DeleteitemCollectionViewSource.Source = DeleteOfferList;
            dgDeleteView.DataContext = DeleteOfferList;
        }

        private void emptyDeleteOfferList1()
        {
            // Same steps as emptyDeleteOfferList.
            DeleteOfferDic.Clear();
            DeleteOfferList.Clear();
            dgDeleteView.DataContext = null;
            dgDeleteView.Items.Refresh();
        }

        #region query 查询

        /// <summary>
        /// Refreshes whichever grid the checked radio button selects, using sqlCondition to pick
        /// the offers. The method returns at once and all UI updates happen later, so callers must
        /// not expect the grids or pickers to be updated when it returns.
        /// </summary>
        public void InitData(string sqlCondition)
        {
            // Only the resets and the first offer query run on this thread-pool thread, so the UI
            // thread is not held while that query runs.
            System.Threading.ThreadPool.QueueUserWorkItem(o =>
            {
                // detailsToggleStatus is set and the three drawee-sum dictionaries are cleared on
                // the worker thread before the query, so each refresh starts them empty.
                detailsToggleStatus = true;
                DraweeSumListDic.Clear();
                TransDraweeSumListDic.Clear();
                DeleteDraweeSumListDic.Clear();
                var dtDefaultOffer = BillOfferHandler.Instance.QueryOffer(sqlCondition);

                // BeginInvoke queues the rest on the control's dispatcher, because radio buttons,
                // list boxes, pickers and grids may only be touched from the UI thread; everything
                // inside, including the detail queries, runs there.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // The format adds milliseconds and five fractional-second digits so each phase
                    // of the refresh can be timed in the log.
                    LogHelper.Info("refresh start time:" + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss:fff:fffff"));
                    // The first checked branch wins, and the bill-offer and transaction branches
                    // return early, so only one grid is refreshed per call.
                    if (rbBillOffer != null)
                    {
                        if (rbBillOffer.IsChecked.Value)
                        {
                            // When the query finds no offers, the else branch below empties the
                            // default grid and leaves offerid, acceptingbank, directbank and
                            // enddate untouched for a later refresh.
                            if (dtDefaultOffer.Rows.Count > 0)
                            {
                                LogHelper.Info("query start time:" + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss:fff:fffff"));
                                // The detail query is narrowed by the remembered offer id; offerid
                                // may be empty here when no row is to be reopened.
                                Defaultpo.offerId = offerid;
                                DataTable ds = BillOfferHandler.Instance.QueryOfferDetails(Defaultpo);
                                LogHelper.Info("query end time:" + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss:fff:fffff"));
                                if (ds.Rows != null && ds.Rows.Count > 0)
                                {
                                    LogHelper.Info("toOfferPo start time:" + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss:fff:fffff"));
                                    // toOfferPo combines the offer rows with their detail rows;
                                    // note that the row search below reads DefaultOfferList, not
                                    // this returned value.
                                    DefaultList = toOfferPo(dtDefaultOffer, ds);

                                    LogHelper.Info("toOfferPo end time:" + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss:fff:fffff"));
                                }
                                else
                                {
                                    // No detail rows: clear the grid with the same steps as
                                    // emptyBillOfferList.
                                    dgView.Dispatcher.Invoke(() =>
                                    {
                                        DefaultOfferDic.Clear();
                                        DefaultOfferList.Clear();
                                        dgView.DataContext = null;
                                        dgView.Items.Refresh();
                                    });
                                }

                                // A non-empty offerid marks a row to reopen after the refresh; it
                                // is reset to empty below, so the next refresh does not reopen it
                                // again.
                                if (!string.IsNullOrEmpty(offerid))
                                {
                                    // Id is compared with offerid through Equals and the loop
                                    // stops at the first match; if no row matches, nothing is
                                    // expanded and the grid is not rebound in this branch.
                                    for (int i = 0; i < DefaultOfferList.Count; i++)
                                    {
                                        if (DefaultOfferList[i].Id.Equals(offerid))
                                        {
                                            DefaultOfferList[i].IsExpanded = true;
                                            // Dispatcher.Invoke is synchronous, so the lambda
                                            // still sees the matched index i before the break
                                            // below leaves the loop.
                                            dgView.Dispatcher.Invoke(() =>
                                            {
                                                dgView.ExpandDetails(DefaultOfferList[i]);
                                                itemCollectionViewSource.Source = DefaultOfferList;
                                                dgView.DataContext = DefaultOfferList;
                                                // OldDefaultOfferDic keeps a toOffer snapshot of the
                                                // reopened row keyed by Id; an existing entry is
                                                // removed and re-added so the snapshot reflects the
                                                // freshly loaded data.
                                                if (OldDefaultOfferDic.ContainsKey(DefaultOfferList[i].Id) == false)
                                                {
                                                    OldDefaultOfferDic.Add(DefaultOfferList[i].Id, toOffer(DefaultOfferList[i]));
                                                }
                                                else
                                                {
                                                    OldDefaultOfferDic.Remove(DefaultOfferList[i].Id);
                                                    OldDefaultOfferDic.Add(DefaultOfferList[i].Id, toOffer(DefaultOfferList[i]));
                                                }

                                                // Selection moves to the row after the reopened one,
                                                // e.g. a match at index 3 of 10 selects index 4;
                                                // when the match is the last row, the row itself is
                                                // selected to stay in range.
                                                if ((i + 1) < DefaultOfferList.Count())
                                                {
                                                    dgView.SelectedItem = DefaultOfferList[i + 1];
                                                    dgView.CurrentItem = DefaultOfferList[i + 1];
                                                }
                                                else
                                                {
                                                    dgView.SelectedItem = DefaultOfferList[i];
                                                    dgView.CurrentItem = DefaultOfferList[i];
                                                }
                                            });
                                            break;
                                        }
                                    }
                                    offerid = "";
                                }
                                else
                                {
                                    dgView.Dispatcher.Invoke(() =>
                                    {
                                        itemCollectionViewSource.Source = DefaultOfferList;
                                        dgView.DataContext = DefaultOfferList;
                                    });
                                }
                                // Each list item whose Tag is a code contained in acceptingbank
                                // gets selected, after first clearing the current selection; e.g.
                                // "X,D" selects the items tagged X and D. The items must be
                                // ListBoxItem instances for the casts to succeed.
                                if (!string.IsNullOrEmpty(acceptingbank))
                                {
                                    lbAcceptingBank.SelectedItem = null;
                                    foreach (var item in lbAcceptingBank.Items)
                                    {
                                        // Single letters are matched with Contains(char), while
                                        // the combined tag is matched as a substring with a
                                        // full-width comma, so it only matches if acceptingbank
                                        // contains that exact sequence.
                                        if ((acceptingbank.Contains('X') && ((ListBoxItem)item).Tag.Equals("X"))
                                            || (acceptingbank.Contains('D') && ((ListBoxItem)item).Tag.Equals("D"))
                                            || (acceptingbank.Contains('S') && ((ListBoxItem)item).Tag.Equals("S"))
                                            || (acceptingbank.Contains('B') && ((ListBoxItem)item).Tag.Equals("B"))
                                            || (acceptingbank.Contains('C') && ((ListBoxItem)item).Tag.Equals("C"))
                                            || (acceptingbank.Contains('R') && ((ListBoxItem)item).Tag.Equals("R"))
                                            || (acceptingbank.Contains("I，F") && ((ListBoxItem)item).Tag.Equals("I，F")))

                                        {
                                            ((ListBoxItem)item).IsSelected = true;
                                        }

                                    }
                                    // Cleared after use so the preselection is applied only once.
                                    acceptingbank = "";
                                }
                                // Same preselection as for acceptingbank, applied to lbDirectBank
                                // from directbank, which is then cleared.
                                if (!string.IsNullOrEmpty(directbank))
                                {
                                    lbDirectBank.SelectedItem = null;
                                    foreach (var item in lbDirectBank.Items)
                                    {
                                        if ((directbank.Contains('X') && ((ListBoxItem)item).Tag.Equals("X"))
                                            || (directbank.Contains('D') && ((ListBoxItem)item).Tag.Equals("D"))
                                            || (directbank.Contains('S') && ((ListBoxItem)item).Tag.Equals("S"))
                                            || (directbank.Contains('B') && ((ListBoxItem)item).Tag.Equals("B"))
                                            || (directbank.Contains('C') && ((ListBoxItem)item).Tag.Equals("C"))
                                            || (directbank.Contains('R') && ((ListBoxItem)item).Tag.Equals("R"))
                                            || (directbank.Contains("I，F") && ((ListBoxItem)item).Tag.Equals("I，F")))
                                        {
                                            ((ListBoxItem)item).IsSelected = true;
                                        }

                                    }
                                    directbank = "";

                                }

                                // enddate is a comma-separated list of tokens that drives the
                                // maturity-date pickers: month tokens give a month range, and any
                                // other value is matched as a whole string.
                                if (!string.IsNullOrEmpty(enddate))
                                {
                                    string[] enddatearry = enddate.Split(',');
                                    btnvisibility = Visibility.Collapsed;
                                    // isMonth stays true only if every token is one of the twelve
                                    // month cases; year starts at today's year, and month ends as
                                    // the last month token seen.
                                    bool isMonth = true;
                                    int year = DateTime.Now.Year;
                                    int month = DateTime.Now.Month;
                                    List<int> list = new List<int>();
                                    foreach (var item in enddatearry)
                                    {
                                        switch (item)
                                        {
                                            case "一月":
                                                month = 1;
                                                list.Add(1);
                                                break;
                                            case "二月":
                                                month = 2;
                                                list.Add(2);
                                                break;
                                            case "三月":
                                                month = 3;
                                                list.Add(3);
                                                break;
                                            case "四月":
                                                month = 4;
                                                list.Add(4);
                                                break;
                                            case "五月":
                                                month = 5;
                                                list.Add(5);
                                                break;
                                            case "六月":
                                                month = 6;
                                                list.Add(6);
                                                break;
                                            case "七月":
                                                month = 7;
                                                list.Add(7);
                                                break;
                                            case "八月":
                                                month = 8;
                                                list.Add(8);
                                                break;
                                            case "九月":
                                                month = 9;
                                                list.Add(9);
                                                break;
                                            case "十月":
                                                month = 10;
                                                list.Add(10);
                                                break;
                                            case "十一月":
                                                month = 11;
                                                list.Add(11);
                                                break;
                                            case "十二月":
                                                month = 12;
                                                list.Add(12);
                                                break;
                                            // Any token outside the twelve month cases turns off
                                            // month handling, and the months already collected in
                                            // list are then ignored.
                                            default:
                                                isMonth = false;
                                                break;
                                        }
                                    }
                                    if (isMonth == true)
                                    {
                                        DateTime dateTime;
                                        DateTime dateTimeEnd;
                                        // With several months, the range runs from the first day
                                        // of the first month in the chosen run to the last day of
                                        // its final month.
                                        if (list.Count > 1)
                                        {
                                            list.Sort();
                                            // When both January and December are chosen, the run of
                                            // months wraps over year end and starts after the gap.
                                            int startIdx = 0;
                                            if (list[0] == 1 && list[list.Count - 1] == 12)
                                            {
                                                for (int k = 1; k < list.Count; k++)
                                                {
                                                    // The start is the month just after the last gap
                                                    // larger than one; e.g. sorted {1,2,11,12} has its
                                                    // gap between 2 and 11, so startIdx is 2 and the run
                                                    // is 11, 12, 1, 2.
                                                    if (list[k] - list[k - 1] > 1) { startIdx = k; }
                                                }
                                            }
                                            // mon is the element just before startIdx in circular
                                            // order, the last month of the run: for {1,2,11,12}
                                            // with startIdx 2 it is list[1] = 2; with no wrap,
                                            // startIdx is 0 and mon is the largest month.
                                            int mon = list[(startIdx + list.Count - 1) % list.Count];
                                            // A final month already reached this year (mon at or
                                            // before the current month) moves the range into next
                                            // year; e.g. in May with {3,4}: 4 < 6, so the range is
                                            // 1 March to 30 April of next year.
                                            if (mon < DateTime.Now.Month + 1)

                                            {
                                                year++;
                                            }
                                            // A wrapped run starts in the year before the end
                                            // year: in May of year Y, {1,2,11,12} ends in
                                            // February, 2 < 6 makes year Y+1, so the range is 1
                                            // November Y to the last day of February Y+1.
                                            dateTime = new DateTime(startIdx > 0 ? year - 1 : year, list[startIdx], 1);
                                            // The first day of the month after mon, minus one day,
                                            // gives mon's last day, whether the month has 28, 29,
                                            // 30 or 31 days.
                                            dateTimeEnd = new DateTime(year, mon, 1).AddMonths(1).AddDays(-1);
                                        }
                                        else
                                        {
                                            // Single month, same rule: in May, choosing May or
                                            // earlier picks that month next year, while choosing
                                            // June or later picks it this year.
                                            if (month < DateTime.Now.Month + 1)

                                            {
                                                year++;
                                            }
                                            dateTime = new DateTime(year, month, 1);
                                            dateTimeEnd = new DateTime(year, month, 1).AddMonths(1).AddDays(-1);
                                        }

                                        dpMaturityDate.SelectedDate = dateTime;
                                        dpMaturityDateEnd.SelectedDate = dateTimeEnd;
                                    }
                                    else
                                    {
                                        // Non-month values are matched against the whole enddate
                                        // string; a value matching no case leaves both dates at
                                        // the DateTime default, and those are still assigned to
                                        // the pickers below.
                                        DateTime dateTime = new DateTime();
                                        DateTime dateTimeEnd = new DateTime();
                                        switch (enddate)
                                        {
                                            // This case spans the current calendar month, from its
                                            // first to its last day.
                                            case "托收":
                                                month = DateTime.Now.Month;
                                                dateTime = new DateTime(year, month, 1);
                                                dateTimeEnd = new DateTime(year, month, 1).AddMonths(1).AddDays(-1);
                                                break;
                                            // The four quarter cases span months 1–3, 4–6, 7–9 and
                                            // 10–12 of the current year, without the next-year
                                            // shift used for month tokens.
                                            case "一季度":
                                                dateTime = new DateTime(year, 1, 1);
                                                dateTimeEnd = new DateTime(year, 3, 1).AddMonths(1).AddDays(-1);
                                                break;
                                            case "二季度":
                                                dateTime = new DateTime(year, 4, 1);
                                                dateTimeEnd = new DateTime(year, 6, 1).AddMonths(1).AddDays(-1);
                                                break;
                                            case "三季度":
                                                dateTime = new DateTime(year, 7, 1);
                                                dateTimeEnd = new DateTime(year, 9, 1).AddMonths(1).AddDays(-1);
                                                break;
                                            case "四季度":
                                                dateTime = new DateTime(year, 10, 1);
                                                dateTimeEnd = new DateTime(year, 12, 1).AddMonths(1).AddDays(-1);
                                                break;
                                            // Spans the fourth through seventh months after the
                                            // current one: in May of year Y, the start is 1
                                            // September Y and the end is 31 December Y.
                                            case "半年":
                                                month = DateTime.Now.Month;
                                                dateTime = new DateTime(year, month, 1).AddMonths(4);
                                                dateTimeEnd = new DateTime(year, month, 1).AddMonths(8).AddDays(-1);
                                                break;
                                            // Spans the tenth month after the current one through
                                            // the current month a year on: in May of year Y, the
                                            // start is 1 March Y+1 and the end is 31 May Y+1.
                                            case "足年":
                                                month = DateTime.Now.Month;
                                                dateTime = new DateTime(year, month, 1).AddMonths(10);
                                                dateTimeEnd = new DateTime(year, month, 1).AddYears(1).AddMonths(1).AddDays(-1);
                                                break;
                                            default:
                                                break;
                                        }
                                        dpMaturityDate.SelectedDate = dateTime;
                                        dpMaturityDateEnd.SelectedDate = dateTimeEnd;
                                    }
                                    // Cleared so the date range is applied only once.
                                    enddate = "";

                                }
                            }
                            else
                            {

                                // No offers matched sqlCondition: clear the default grid the same
                                // way as emptyBillOfferList.
                                dgView.Dispatcher.Invoke(() =>
                                {
                                    DefaultOfferDic.Clear();
                                    DefaultOfferList.Clear();
                                    dgView.DataContext = null;
                                    dgView.Items.Refresh();
                                });
                            }
                            // Runs after the grid is filled or cleared; ReflashOrganizationMoney
                            // then works from DefaultOfferList, and this is the only branch that
                            // calls it.
                            toOfferValue();
                            ReflashOrganizationMoney(DefaultOfferList);
                            LogHelper.Info("refresh end time:" + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss:fff:fffff"));
                            // Returning here keeps the transaction and deleted branches from also
                            // running.
                            return;
                        }
                    }
                    if (rbTransaction != null)
                    {
                        if (rbTransaction.IsChecked.Value)
                        {
                            if (dtDefaultOffer.Rows.Count > 0)
                            {
                                // Unlike the default branch, the transaction list and dictionary
                                // are emptied before the detail query, and Transpo is used without
                                // setting an offer id.
                                TransOfferList.Clear();
                                TransOfferDic.Clear();
                                DataTable ds = BillOfferHandler.Instance.QueryOfferDetails(Transpo);
                                if (ds.Rows != null && ds.Rows.Count > 0)
                                {
                                    Translist = toOfferPo(dtDefaultOffer, ds);
                                }
                                else
                                {
                                    dgTransView.Dispatcher.Invoke(() =>
                                    {
                                        TransOfferDic.Clear();
                                        TransOfferList.Clear();
                                        dgTransView.DataContext = null;
                                        dgTransView.Items.Refresh();
                                    });
                                }
                                // The transaction grid is rebound whether or not detail rows were
                                // found.
                                dgTransView.Dispatcher.Invoke(() =>
                                {
                                    TransitemCollectionViewSource.Source = TransOfferList;
                                    dgTransView.DataContext = TransOfferList;
                                });
                            }
                            else
                            {

                                // No offers: clear the transaction grid like emptyTransOfferList.
                                dgTransView.Dispatcher.Invoke(() =>
                                {
                                    TransOfferDic.Clear();
                                    TransOfferList.Clear();
                                    dgTransView.DataContext = null;
                                    dgTransView.Items.Refresh();
                                });
                            }
                            // The transaction branch ends with toOfferValue and its own end log,
                            // then returns.
                            toOfferValue();
                            LogHelper.Info("refresh end time:" + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss:fff:fffff"));
                            return;
                        }
                    }
                    if (rbDelete != null)
                    {

                        if (rbDelete.IsChecked.Value)
                        {
                            if (dtDefaultOffer.Rows.Count > 0)
                            {
                                // Detail rows for the deleted grid come from Deletepo; the list is
                                // not cleared before this query.
                                DataTable dt = BillOfferHandler.Instance.QueryOfferDetails(Deletepo);
                                if (dt.Rows != null && dt.Rows.Count > 0)
                                {
                                    Deletelist = toOfferPo(dtDefaultOffer, dt);
                                }
                                else
                                {
                                    dgDeleteView.Dispatcher.Invoke(() =>
                                    {
                                        DeleteOfferDic.Clear();
                                        DeleteOfferList.Clear();
                                        dgDeleteView.DataContext = null;
                                        dgDeleteView.Items.Refresh();
                                    });
                                }

                                // Rebinds the deleted grid whether or not detail rows were found.
                                dgDeleteView.Dispatcher.Invoke(() =>
                                {
                                    DeleteitemCollectionViewSource.Source = DeleteOfferList;
                                    dgDeleteView.DataContext = DeleteOfferList;
                                });
                            }
                            else
                            {

                                // No offers: clear like emptyDeleteOfferList.
                                dgDeleteView.Dispatcher.Invoke(() =>
                                {
                                    DeleteOfferDic.Clear();
                                    DeleteOfferList.Clear();
                                    dgDeleteView.DataContext = null;
                                    dgDeleteView.Items.Refresh();
                                });
                            }
                            // The deleted branch does not return, so it falls through to the
                            // shared end log below.
                            toOfferValue();
                        }
                    }

                    // Reached after the deleted branch or when none of the three radio buttons is
                    // checked; in the latter case no grid is touched.
                    LogHelper.Info("refresh end time:" + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss:fff:fffff"));
                }));
            });
        }
        #endregion
    }
}
