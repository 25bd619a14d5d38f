/*
 * Handles the search-filter controls of the bill details view and copies every filter value into
 * three query objects, Defaultpo, Transpo and Deletepo, so the three lists filter alike. Date
 * pickers, status combo boxes and the reset button call refreshData at once, while bank and
 * relation list changes refresh only when status is true. refreshData receives true only when
 * rbTransaction and cbMyDeal are both checked. Text boxes only record their value, and Enter runs
 * the search. Multi-select bank lists keep an "all" item apart from the specific banks: mouse-up
 * handlers trim the selection, and SelectionChanged writes a comma-joined tag string. A drawer
 * quantity limit sums ticked bills per drawer for each of the three lists, then sets the export
 * mark again on every shown bill.
 */
using RALMETEC.Bill.Plugin.Model;
using RALMETEC.Bill.Plugin.Bill;
using RALMETEC.Bill.Plugin.Utils;
using Ats.CommonControls;
using RALMETEC.Common;
using RALMETEC.Common.Converters;
using RALMETEC.Frame;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RALMETEC.Bill.Plugin.Bill
{
    /// <summary>
    /// 汇票详情
    /// </summary>
    public partial class BillDetailsGUI : UserControl, INotifyPropertyChanged
    {
        #region 日期
        /// <summary>
        /// 指定日期后面日期不能早于前面日期
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dpMaturityDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            // Keeps the range ordered. If the end date is now before the new start, the end moves
            // up to it: a start of day 10 with an end of day 5 makes the end day 10. Setting
            // dpMaturityDateEnd raises its own SelectedDateChanged, which stores the end date and
            // refreshes as well.
            if (dpMaturityDate.SelectedDate != null && dpMaturityDateEnd.SelectedDate != null)
            {
                if (dpMaturityDateEnd.SelectedDate < dpMaturityDate.SelectedDate)
                {
                    dpMaturityDateEnd.SelectedDate = dpMaturityDate.SelectedDate;
                }
            }
            // The same start date goes into all three query objects so the default, transaction
            // and delete lists share one range; a cleared picker stores null.
            Defaultpo.Maturitydate = dpMaturityDate.SelectedDate == null ? (DateTime?)null : dpMaturityDate.SelectedDate.Value;
            Transpo.Maturitydate = dpMaturityDate.SelectedDate == null ? (DateTime?)null : dpMaturityDate.SelectedDate.Value;
            Deletepo.Maturitydate = dpMaturityDate.SelectedDate == null ? (DateTime?)null : dpMaturityDate.SelectedDate.Value;
            // This flag is true only when rbTransaction and cbMyDeal are both checked. The null
            // checks let the handler run before those controls exist, as can happen while the XAML
            // is still loading.
            bool RefreshTempOrDealer = false;
            if (rbTransaction != null && cbMyDeal != null)
            {
                if (rbTransaction.IsChecked == true && cbMyDeal.IsChecked == true)
                {
                    RefreshTempOrDealer = true;
                }
            }
            // Every date change refreshes; unlike the list handlers, this is not gated by status.
            refreshData(RefreshTempOrDealer);

        }

        /// <summary>
        /// Mirror of the start handler: an end date earlier than the start pulls the start down to
        /// it. For example, end day 5 with start day 10 sets the start to day 5, and that change
        /// re-enters the start handler.
        /// </summary>
        private void dpMaturityDateEnd_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            if (dpMaturityDate.SelectedDate != null && dpMaturityDateEnd.SelectedDate != null)
            {
                if (dpMaturityDateEnd.SelectedDate < dpMaturityDate.SelectedDate)
                {
                    dpMaturityDate.SelectedDate = dpMaturityDateEnd.SelectedDate;
                }
            }
            Defaultpo.Maturitydate2 = dpMaturityDateEnd.SelectedDate == null ? (DateTime?)null : dpMaturityDateEnd.SelectedDate.Value;
            Transpo.Maturitydate2 = dpMaturityDateEnd.SelectedDate == null ? (DateTime?)null : dpMaturityDateEnd.SelectedDate.Value;
            Deletepo.Maturitydate2 = dpMaturityDateEnd.SelectedDate == null ? (DateTime?)null : dpMaturityDateEnd.SelectedDate.Value;
            bool RefreshTempOrDealer = false;
            if (rbTransaction != null && cbMyDeal != null)
            {
                if (rbTransaction.IsChecked == true && cbMyDeal.IsChecked == true)
                {
                    RefreshTempOrDealer = true;
                }
            }
            refreshData(RefreshTempOrDealer);
        }
        /// <summary>
        /// Same ordering rule and three-way copy for the NoIncMaturitydate range, with this picker
        /// as its start.
        /// </summary>
        private void dpMatNotIncludeDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            if (dpMatNotIncludeDate.SelectedDate != null && dpMatNotIncludeDateEnd.SelectedDate != null)
            {
                if (dpMatNotIncludeDateEnd.SelectedDate < dpMatNotIncludeDate.SelectedDate)
                {
                    dpMatNotIncludeDateEnd.SelectedDate = dpMatNotIncludeDate.SelectedDate;
                }
            }
            Defaultpo.NoIncMaturitydate = dpMatNotIncludeDate.SelectedDate == null ? (DateTime?)null : dpMatNotIncludeDate.SelectedDate.Value;
            Transpo.NoIncMaturitydate = dpMatNotIncludeDate.SelectedDate == null ? (DateTime?)null : dpMatNotIncludeDate.SelectedDate.Value;
            Deletepo.NoIncMaturitydate = dpMatNotIncludeDate.SelectedDate == null ? (DateTime?)null : dpMatNotIncludeDate.SelectedDate.Value;
            bool RefreshTempOrDealer = false;
            if (rbTransaction != null && cbMyDeal != null)
            {
                if (rbTransaction.IsChecked == true && cbMyDeal.IsChecked == true)
                {
                    RefreshTempOrDealer = true;
                }
            }
            refreshData(RefreshTempOrDealer);
        }
        /// <summary>
        /// End picker of the NoIncMaturitydate range; an end earlier than the start pulls the start
        /// picker down to match, which raises the start handler too.
        /// </summary>
        private void dpMatNotIncludeDateEnd_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            if (dpMatNotIncludeDate.SelectedDate != null && dpMatNotIncludeDateEnd.SelectedDate != null)
            {
                if (dpMatNotIncludeDateEnd.SelectedDate < dpMatNotIncludeDate.SelectedDate)
                {
                    dpMatNotIncludeDate.SelectedDate = dpMatNotIncludeDateEnd.SelectedDate;
                }
            }
            Defaultpo.NoIncMaturitydate2 = dpMatNotIncludeDateEnd.SelectedDate == null ? (DateTime?)null : dpMatNotIncludeDateEnd.SelectedDate.Value;
            Transpo.NoIncMaturitydate2 = dpMatNotIncludeDateEnd.SelectedDate == null ? (DateTime?)null : dpMatNotIncludeDateEnd.SelectedDate.Value;
            Deletepo.NoIncMaturitydate2 = dpMatNotIncludeDateEnd.SelectedDate == null ? (DateTime?)null : dpMatNotIncludeDateEnd.SelectedDate.Value;
            bool RefreshTempOrDealer = false;
            if (rbTransaction != null && cbMyDeal != null)
            {
                if (rbTransaction.IsChecked == true && cbMyDeal.IsChecked == true)
                {
                    RefreshTempOrDealer = true;
                }
            }
            refreshData(RefreshTempOrDealer);
        }
        #endregion

        #region 重置与搜索
        /// <summary>
        /// 重置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClearCondition_Click(object sender, RoutedEventArgs e)
        {
            // The controls are reset first so the refresh that follows runs after the conditions
            // are cleared.
            clearControl();
            bool RefreshTempOrDealer = false;
            if (rbTransaction != null && cbMyDeal != null)
            {
                if (rbTransaction.IsChecked == true && cbMyDeal.IsChecked == true)
                {
                    RefreshTempOrDealer = true;
                }
            }
            refreshData(RefreshTempOrDealer);
        }
        /// <summary>
        /// 搜索
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
        }
        #endregion


        #region 接受方
        /// <summary>
        /// 接受方 多选
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lbAcceptingBank_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Joins the Tag of every selected item with commas, so tags A and B give "A,B". With
            // nothing selected, all three objects get an empty string.
            if (this.lbAcceptingBank.SelectedItems.Count > 0)
            {
                string all = "";
                for (int i = 0; i < lbAcceptingBank.SelectedItems.Count; i++)
                {
                    all += ((ListBoxItem)lbAcceptingBank.SelectedItems[i]).Tag.ToString() + ",";
                }
                if (!string.IsNullOrEmpty(all))
                {
                    // Drops the trailing comma; the loop ran at least once, so all holds at least
                    // one character.
                    Defaultpo.Acceptbank = all.Remove(all.Length - 1, 1);
                    Transpo.Acceptbank = all.Remove(all.Length - 1, 1);
                    Deletepo.Acceptbank = all.Remove(all.Length - 1, 1);
                }
            }
            else
            {
                Defaultpo.Acceptbank = "";
                Transpo.Acceptbank = "";
                Deletepo.Acceptbank = "";
            }
            // status gates the refresh; when it is false the filter values are stored but no query
            // runs.
            if (status)
            {
                bool RefreshTempOrDealer = false;
                if (rbTransaction != null && cbMyDeal != null)
                {
                    if (rbTransaction.IsChecked == true && cbMyDeal.IsChecked == true)
                    {
                        RefreshTempOrDealer = true;
                    }
                }
                if (string.IsNullOrEmpty(Defaultpo.Acceptbank))
                {
                    refreshData(RefreshTempOrDealer);
                }
                else
                {
                    // A selection that mixes "all" with specific tags is left for the mouse-up
                    // handlers to trim. Their removals raise this handler again, so here only a
                    // selection holding just the "all" item refreshes.
                    if (Defaultpo.Acceptbank.Contains("all"))
                    {
                        if (lbAcceptingBank.SelectedItems.Count == 1)
                        {
                            refreshData(RefreshTempOrDealer);
                        }
                    }
                    else
                    {
                        refreshData(RefreshTempOrDealer);
                    }
                }
            }
        }
        /// <summary>
        /// 接受方 多选2
        /// </summary>
        private void SetAcceptingBankMult()
        {
            // Runs after a specific bank is clicked. It deselects the "all" item so it cannot stay
            // selected beside a specific bank. If the click left nothing selected, it selects the
            // item at index 0 so the list is not left empty.
            if (this.lbAcceptingBank.SelectedItems.Count > 0)
            {
                for (int i = 0; i < this.lbAcceptingBank.SelectedItems.Count; i++)
                {
                    ListBoxItem item = this.lbAcceptingBank.SelectedItems[i] as ListBoxItem;
                    if ("all".Equals(item.Tag))
                    {
                        this.lbAcceptingBank.SelectedItems.Remove(item);
                        // Stops after the first removal, so the shifted collection is not indexed
                        // again.
                        break;
                    }
                }
            }
            else
            {
                this.lbAcceptingBank.SelectedIndex = 0;
            }
        }
        /// <summary>
        /// Clicking the "all" item while other items are also selected removes every item whose Tag
        /// is not "all". In any other case the clicked item is set to selected, so a click cannot
        /// deselect it.
        /// </summary>
        private void lbiAcceptBankAll_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ListBoxItem selectedItem = sender as ListBoxItem;
            if (selectedItem.IsSelected && this.lbAcceptingBank.SelectedItems.Count > 1)
            {
                for (int i = 0; i < this.lbAcceptingBank.SelectedItems.Count; i++)
                {
                    ListBoxItem item = this.lbAcceptingBank.SelectedItems[i] as ListBoxItem;
                    if (!"all".Equals(item.Tag))
                    {
                        this.lbAcceptingBank.SelectedItems.Remove(item);
                        // Steps back because Remove shifts the later items down one place; without
                        // it, every second item would be skipped.
                        i--;
                    }
                }
                return;
            }
            selectedItem.IsSelected = true;
        }

        /// <summary>
        /// Each specific bank item forwards its click to SetAcceptingBankMult; these handlers
        /// differ only in the item they are wired to.
        /// </summary>
        private void lbiAcceptBank6_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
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
        #endregion


        #region 汇票状态
        /// <summary>
        /// 汇票状态下拉框
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cbAccept_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Text is empty when no item is shown, and then nothing is stored or refreshed. The
            // selected item's Tag, not its display text, is the value copied to all three objects.
            if (!string.IsNullOrEmpty(cbAccept.Text))
            {
                Defaultpo.AcceptChooseStatus = ((ComboBoxItem)cbAccept.SelectedItem).Tag.ToString();
                Transpo.AcceptChooseStatus = ((ComboBoxItem)cbAccept.SelectedItem).Tag.ToString();
                Deletepo.AcceptChooseStatus = ((ComboBoxItem)cbAccept.SelectedItem).Tag.ToString();

                bool RefreshTempOrDealer = false;
                if (rbTransaction != null && cbMyDeal != null)
                {
                    if (rbTransaction.IsChecked == true && cbMyDeal.IsChecked == true)
                    {
                        RefreshTempOrDealer = true;
                    }
                }
                refreshData(RefreshTempOrDealer);
            }
        }
        #endregion


        #region 接受方查询
        /// <summary>
        /// Enter is what runs the search on the typed text; tbAcceptBank_TextChanged only records
        /// it.
        /// </summary>
        private void tbAcceptBank_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                bool RefreshTempOrDealer = false;
                if (rbTransaction != null && cbMyDeal != null)
                {
                    if (rbTransaction.IsChecked == true && cbMyDeal.IsChecked == true)
                    {
                        RefreshTempOrDealer = true;
                    }
                }
                refreshData(RefreshTempOrDealer);
            }
        }
        /// <summary>
        /// 接受方输入框文本更改时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tbAcceptBank_TextChanged(object sender, TextChangedEventArgs e)
        {
            // TextChangeFlag is set by PreviewTextInput and cleared by PreviewTextInputUpdate.
            // Text changes raised while an input method is still composing are ignored, and only
            // committed input is recorded.
            if (!TextChangeFlag) { return; }
            // A blank or whitespace-only box clears AcceptStr. Otherwise the untrimmed text is
            // stored only when rg.IsMatch accepts it, and rejected text leaves the earlier value
            // in place.
            if (string.IsNullOrEmpty(tbAcceptBank.Text.Trim()))
            {
                Defaultpo.AcceptStr = "";
                Transpo.AcceptStr = "";
                Deletepo.AcceptStr = "";
            }
            else
            {
                if (rg.IsMatch(tbAcceptBank.Text))
                {
                    Defaultpo.AcceptStr = tbAcceptBank.Text;
                    Transpo.AcceptStr = tbAcceptBank.Text;
                    Deletepo.AcceptStr = tbAcceptBank.Text;
                }
            }
        }

        private void tbAcceptBank_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Raised when input is committed. The flag then stays set for later edits such as
            // deletions, until the next composition update clears it.
            TextChangeFlag = true;
        }

        private void tbAcceptBank_PreviewTextInputUpdate(object sender, TextCompositionEventArgs e)
        {
            // Cleared on each composition update so half-composed text is not taken as a filter.
            TextChangeFlag = false;
        }
        #endregion


        #region 持票关系
        /// <summary>
        /// 持票关系
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lbRelative_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Computed up front because any of the three branches below may refresh.
            bool RefreshTempOrDealer = false;
            if (rbTransaction != null && cbMyDeal != null)
            {
                if (rbTransaction.IsChecked == true && cbMyDeal.IsChecked == true)
                {
                    RefreshTempOrDealer = true;
                }
            }
            // The three items are kept mutually exclusive and checked in this order, so a selected
            // All clears the other two and wins over them, then same province wins over same city.
            // All stores an empty RelativeArea; the other two store the Tag of
            // lbRelative.SelectedItem.
            if (lbiRelativeAll.IsSelected)
            {
                lbiSameProvince.IsSelected = false;
                lbiSameCity.IsSelected = false;
                Defaultpo.RelativeArea = "";
                Transpo.RelativeArea = "";
                Deletepo.RelativeArea = "";
                if (status)
                {
                    refreshData(RefreshTempOrDealer);
                }
            }
            if (lbiSameProvince.IsSelected)
            {
                lbiRelativeAll.IsSelected = false;
                lbiSameCity.IsSelected = false;
                Defaultpo.RelativeArea = ((ListBoxItem)lbRelative.SelectedItem).Tag.ToString();
                Transpo.RelativeArea = ((ListBoxItem)lbRelative.SelectedItem).Tag.ToString();
                Deletepo.RelativeArea = ((ListBoxItem)lbRelative.SelectedItem).Tag.ToString();
                if (status)
                {
                    refreshData(RefreshTempOrDealer);
                }
            }
            if (lbiSameCity.IsSelected)
            {
                lbiRelativeAll.IsSelected = false;
                lbiSameProvince.IsSelected = false;
                Defaultpo.RelativeArea = ((ListBoxItem)lbRelative.SelectedItem).Tag.ToString();
                Transpo.RelativeArea = ((ListBoxItem)lbRelative.SelectedItem).Tag.ToString();
                Deletepo.RelativeArea = ((ListBoxItem)lbRelative.SelectedItem).Tag.ToString();
                if (status)
                {
                    refreshData(RefreshTempOrDealer);
                }
            }
            // If the click left nothing selected, All is selected again so the list is not left
            // without a choice.
            if (!lbiRelativeAll.IsSelected && !lbiSameProvince.IsSelected && !lbiSameCity.IsSelected)
            {
                lbiRelativeAll.IsSelected = true;
            }
        }
        #endregion


        #region 付款行
        /// <summary>
        /// Same joining, "all" handling and status gate as the accepting bank list, writing
        /// Directbank instead; tags A and B give "A,B".
        /// </summary>
        private void lbDirectBank_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.lbDirectBank.SelectedItems.Count > 0)
            {
                string all = "";
                for (int i = 0; i < lbDirectBank.SelectedItems.Count; i++)
                {
                    all += ((ListBoxItem)lbDirectBank.SelectedItems[i]).Tag.ToString() + ",";
                }
                if (!string.IsNullOrEmpty(all))
                {
                    Defaultpo.Directbank = all.Remove(all.Length - 1, 1);
                    Transpo.Directbank = all.Remove(all.Length - 1, 1);
                    Deletepo.Directbank = all.Remove(all.Length - 1, 1);
                }
            }
            else
            {
                Defaultpo.Directbank = "";
                Transpo.Directbank = "";
                Deletepo.Directbank = "";
            }
            if (status)
            {
                bool RefreshTempOrDealer = false;
                if (string.IsNullOrEmpty(Defaultpo.Directbank))
                {
                    if (rbTransaction != null && cbMyDeal != null)
                    {
                        if (rbTransaction.IsChecked == true && cbMyDeal.IsChecked == true)
                        {
                            RefreshTempOrDealer = true;
                        }
                    }
                    refreshData(RefreshTempOrDealer);
                }
                else
                {
                    if (Defaultpo.Directbank.Contains("all"))
                    {
                        if (lbDirectBank.SelectedItems.Count == 1)
                        {
                            if (rbTransaction != null && cbMyDeal != null)
                            {
                                if (rbTransaction.IsChecked == true && cbMyDeal.IsChecked == true)
                                {
                                    RefreshTempOrDealer = true;
                                }
                            }
                            refreshData(RefreshTempOrDealer);
                        }
                    }
                    else
                    {
                        if (rbTransaction != null && cbMyDeal != null)
                        {
                            if (rbTransaction.IsChecked == true && cbMyDeal.IsChecked == true)
                            {
                                RefreshTempOrDealer = true;
                            }
                        }
                        refreshData(RefreshTempOrDealer);
                    }
                }
            }
        }
        /// <summary>
        /// Counterpart of SetAcceptingBankMult for lbDirectBank: it removes the "all" item after a
        /// specific bank is clicked, or selects index 0 when nothing is left selected.
        /// </summary>
        private void SetDirectBankMult()
        {
            if (this.lbDirectBank.SelectedItems.Count > 0)
            {
                for (int i = 0; i < this.lbDirectBank.SelectedItems.Count; i++)
                {
                    ListBoxItem item = this.lbDirectBank.SelectedItems[i] as ListBoxItem;
                    if ("all".Equals(item.Tag))
                    {
                        this.lbDirectBank.SelectedItems.Remove(item);
                        break;
                    }
                }
            }
            else
            {
                this.lbDirectBank.SelectedIndex = 0;
            }
        }
        /// <summary>
        /// Clicking "all" while other items are selected deselects every item whose Tag is not
        /// "all"; otherwise the clicked item is set to selected.
        /// </summary>
        private void lbiDirectBankAll_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ListBoxItem selectedItem = sender as ListBoxItem;
            if (selectedItem.IsSelected && this.lbDirectBank.SelectedItems.Count > 1)
            {
                for (int i = 0; i < this.lbDirectBank.SelectedItems.Count; i++)
                {
                    ListBoxItem item = this.lbDirectBank.SelectedItems[i] as ListBoxItem;
                    if (!"all".Equals(item.Tag))
                    {
                        this.lbDirectBank.SelectedItems.Remove(item);
                        // Makes up for the shift caused by Remove, so no selected item is skipped.
                        i--;
                    }
                }
                return;
            }
            selectedItem.IsSelected = true;
        }

        /// <summary>
        /// Specific items of lbDirectBank each forward their click to SetDirectBankMult.
        /// </summary>
        private void lbiDirectBank6_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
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
        #endregion


        #region 付款行状态
        /// <summary>
        /// 汇票状态（付款行）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cbDirect_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Same Tag copy and refresh as cbAccept, stored as DirectChooseStatus on all three
            // objects.
            if (!string.IsNullOrEmpty(cbDirect.Text))
            {
                Defaultpo.DirectChooseStatus = ((ComboBoxItem)cbDirect.SelectedItem).Tag.ToString();
                Transpo.DirectChooseStatus = ((ComboBoxItem)cbDirect.SelectedItem).Tag.ToString();
                Deletepo.DirectChooseStatus = ((ComboBoxItem)cbDirect.SelectedItem).Tag.ToString();

                bool RefreshTempOrDealer = false;
                if (rbTransaction != null && cbMyDeal != null)
                {
                    if (rbTransaction.IsChecked == true && cbMyDeal.IsChecked == true)
                    {
                        RefreshTempOrDealer = true;
                    }
                }
                refreshData(RefreshTempOrDealer);
            }
        }
        #endregion


        #region 付款行查询
        /// <summary>
        /// Enter runs the search with the text recorded by tbDirectBank_TextChanged.
        /// </summary>
        private void tbDirectBank_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                bool RefreshTempOrDealer = false;
                if (rbTransaction != null && cbMyDeal != null)
                {
                    if (rbTransaction.IsChecked == true && cbMyDeal.IsChecked == true)
                    {
                        RefreshTempOrDealer = true;
                    }
                }
                refreshData(RefreshTempOrDealer);
            }
        }
        /// <summary>
        /// 付款行输入框文本更改时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tbDirectBank_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Uses its own flag, TbDirectBankFlag, so composing in another box does not affect
            // this one. Empty text clears DirectStr, and text rejected by rg keeps the old value.
            if (!TbDirectBankFlag) { return; }
            if (string.IsNullOrEmpty(tbDirectBank.Text.Trim()))
            {
                Defaultpo.DirectStr = "";
                Transpo.DirectStr = "";
                Deletepo.DirectStr = "";
            }
            else
            {
                if (rg.IsMatch(tbDirectBank.Text))
                {
                    Defaultpo.DirectStr = tbDirectBank.Text;
                    Transpo.DirectStr = tbDirectBank.Text;
                    Deletepo.DirectStr = tbDirectBank.Text;
                }
            }
        }

        private void tbDirectBank_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            TbDirectBankFlag = true;
        }

        private void tbDirectBank_PreviewTextInputUpdate(object sender, TextCompositionEventArgs e)
        {
            TbDirectBankFlag = false;
        }
        #endregion


        #region 出票人
        /// <summary>
        /// 出票人下拉框
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cbDrawee_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Stores the selected Tag as DraweeChooseStatus on all three objects and refreshes; an
            // empty Text skips both steps.
            if (!string.IsNullOrEmpty(cbDrawee.Text))
            {
                Defaultpo.DraweeChooseStatus = ((ComboBoxItem)cbDrawee.SelectedItem).Tag.ToString();
                Transpo.DraweeChooseStatus = ((ComboBoxItem)cbDrawee.SelectedItem).Tag.ToString();
                Deletepo.DraweeChooseStatus = ((ComboBoxItem)cbDrawee.SelectedItem).Tag.ToString();

                bool RefreshTempOrDealer = false;
                if (rbTransaction != null && cbMyDeal != null)
                {
                    if (rbTransaction.IsChecked == true && cbMyDeal.IsChecked == true)
                    {
                        RefreshTempOrDealer = true;
                    }
                }
                refreshData(RefreshTempOrDealer);
            }
        }
        #endregion


        #region 出票人查询
        /// <summary>
        /// Enter applies the drawer name and drawer province text, which their TextChanged handlers
        /// only record.
        /// </summary>
        private void tbDrawerName_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                bool RefreshTempOrDealer = false;
                if (rbTransaction != null && cbMyDeal != null)
                {
                    if (rbTransaction.IsChecked == true && cbMyDeal.IsChecked == true)
                    {
                        RefreshTempOrDealer = true;
                    }
                }
                refreshData(RefreshTempOrDealer);
            }
        }
        /// <summary>
        /// 出票人输入框文本更改时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tbDrawerName_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Same composition guard as the other text boxes, here with TbDrawerFlag. Blank text
            // clears DraweeStr, and text failing rg keeps the previous value.
            if (!TbDrawerFlag) { return; }
            if (string.IsNullOrEmpty(tbDrawerName.Text.Trim()))
            {
                Defaultpo.DraweeStr = "";
                Transpo.DraweeStr = "";
                Deletepo.DraweeStr = "";
            }
            else
            {
                if (rg.IsMatch(tbDrawerName.Text))
                {
                    Defaultpo.DraweeStr = tbDrawerName.Text;
                    Transpo.DraweeStr = tbDrawerName.Text;
                    Deletepo.DraweeStr = tbDrawerName.Text;
                }
            }
        }

        private void tbDrawerName_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            TbDrawerFlag = true;
        }

        private void tbDrawerName_PreviewTextInputUpdate(object sender, TextCompositionEventArgs e)
        {
            TbDrawerFlag = false;
        }
        #endregion

        /// <summary>
        /// Enter applies the quantity limit; typing in tbDrawerQty alone does not re-evaluate the
        /// drawers.
        /// </summary>
        private void tbDrawerQty_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                setDrawerQtyBack();
            }
        }

        #region 输入控制
        /// <summary>
        /// 出票人数量输入时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tbDrawerQty_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Only digit input passes; letters, signs and separators are rejected before the text
            // changes.
            Regex regex = new Regex("^[0-9]+$"); //匹配数字
            e.Handled = !regex.IsMatch(e.Text);
            if (e.Handled) return;
            int maxNum = 999999;
            int minNum = 0;
            decimal num = 0;
            // Builds the text as it would read after this input by inserting it at the caret,
            // clamped to the trimmed length. For example, "99999" with the caret at the end and
            // "9" typed gives 999999, which is allowed. One more digit gives 9999991, above
            // maxNum, and that input is rejected.
            string preStr = tbDrawerQty.Text.Trim();
            int cursorPos = Math.Min(tbDrawerQty.SelectionStart, preStr.Length);
            if (decimal.TryParse(preStr.Insert(cursorPos, e.Text), out num))
            {
                if (num > maxNum || num < minNum)
                {
                    e.Handled = true;
                    return;
                }
            }
        }
        #endregion

        /// <summary>
        /// 出票人省份：回车时按它筛选（见 tbDrawerName_KeyDown）
        /// </summary>
        private void tbDraweeProvince_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Stored trimmed on every change, without the input flag or rg check the other text
            // boxes use, and without a refresh.
            Defaultpo.DraweeProvince = Transpo.DraweeProvince = Deletepo.DraweeProvince = tbDraweeProvince.Text.Trim();
        }

        #region 单个出票人上限
        /// <summary>
        /// Each list has its own ticked bills, per-drawer sums and over-limit dictionary; these
        /// three wrappers pair them for SumDraweeQty.
        /// </summary>
        private void setDraweeSumQtyDic()
        {
            SumDraweeQty(DraweeSumListDic, draweeSumQty, Consts.draweeMoreThanSumDic);
        }

        private void setTransDraweeSumQtyDic()
        {
            SumDraweeQty(TransDraweeSumListDic, TransdraweeSumQty, Consts.TransdraweeMoreThanSumDic);
        }

        private void setDeleteDraweeSumQtyDic()
        {
            SumDraweeQty(DeleteDraweeSumListDic, DeletedraweeSumQty, Consts.DeletedraweeMoreThanSumDic);
        }

        /// <summary>
        /// Sums the ticked bills (万) per drawer into sums, and keeps in moreThanSum the drawers over
        /// the limit in tbDrawerQty; a ticked bill of such a drawer is marked when its IsToExport is
        /// set next.
        /// </summary>
        private void SumDraweeQty(Dictionary<string, RalmetecBrokerBillOfferdetail> ticked, Dictionary<string, decimal> sums, Dictionary<string, decimal> moreThanSum)
        {
            // Sums are rebuilt from scratch on each call, so a drawer with no ticked bills left
            // drops out. Grouping by Drawee gives one entry per drawer: bills of 300 and 500 for
            // one drawer sum to 800.
            sums.Clear();
            foreach (var drawee in ticked.Values.GroupBy(d => d.Drawee))
            {
                sums[drawee.Key] = drawee.Sum(d => d.QtyNum);
            }
            // Cleared before the limit is parsed, so an empty or non-numeric tbDrawerQty leaves no
            // drawer over the limit.
            moreThanSum.Clear();
            decimal limit;
            if (decimal.TryParse(tbDrawerQty.Text.Trim(), out limit))
            {
                // The comparison is strict: with a limit of 600, a drawer at 800 is added and one
                // at exactly 600 is not. Keys come from sums, so Add never meets a duplicate.
                foreach (var sum in sums.Where(s => s.Value > limit))
                {
                    moreThanSum.Add(sum.Key, sum.Value);
                }
            }
        }

        /// <summary>
        /// Applies the limit in tbDrawerQty: the sums are taken again and every bill shown sets its mark.
        /// </summary>
        private void setDrawerQtyBack()
        {
            // All three over-limit dictionaries are rebuilt before any mark is set, so each bill's
            // setter sees the current limit.
            setDraweeSumQtyDic();
            setTransDraweeSumQtyDic();
            setDeleteDraweeSumQtyDic();
            foreach (RalmetecBrokerBillOfferdetail detail in DefaultOfferList.Concat(TransOfferList).Concat(DeleteOfferList).SelectMany(o => o.OfferDetails))
            {
                // Assigning IsToExport to itself runs its setter again with the unchanged value,
                // for every detail of every offer in the three lists.
                detail.IsToExport = detail.IsToExport;
            }
        }
        #endregion
    }
}
