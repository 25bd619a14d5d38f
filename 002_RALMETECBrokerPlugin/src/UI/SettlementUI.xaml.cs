/*
 * Lets the user choose a settlement term in one of several ways: spot terms in lbSettle, or a
 * weekday in lbWeek or a calendar date in dpDate, each paired with a +0/+1 choice in lbAdd. The
 * trade and delivery dates that BrokerCEDAServer computes for the choice are shown in two text
 * blocks. The caller assigns SettlementPo and then calls setValue; until then IsInit keeps every
 * selection handler inert. Each handler clears the other modes and sends a request through
 * CalSettleDate, while the Is...Change flags stop handlers reacting to each other's selection
 * changes. OK or Enter encodes the selection as a new SettlementPo, raises OnSettyleChange with it
 * and closes the window.
 */
using RALMETEC.Broker.Plugin.Model;
using RALMETEC.Broker.Plugin.Utils;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RALMETEC.Broker.Plugin.UI
{
    /// <summary>
    /// SettlementUI.xaml 的交互逻辑
    /// </summary>
    public partial class SettlementUI : Window
    {
        //结算日期
        public SettlementPo SettlementPo;

        /// <summary>
        /// True until setValue runs, so every selection handler returns early while XAML loads and
        /// until the caller has supplied SettlementPo.
        /// </summary>
        private bool IsInit = true;

        /// <summary>
        /// Read only by lbSettle_SelectionChanged. setValue sets it while restoring a spot value
        /// with several keys, so the restored selections send no request and do not clear the other
        /// lists.
        /// </summary>
        private bool IsSpotInit = true;

        /// <summary>
        /// Set while lbSettle_SelectionChanged changes other controls, so the week, date and add
        /// handlers ignore the events that those changes raise.
        /// </summary>
        private bool IsSettleChange = false;

        /// <summary>
        /// Set while lbWeek_SelectionChanged runs, so its reset of the term list, date picker and
        /// add list does not trigger their handlers.
        /// </summary>
        private bool IsWeekChange = false;

        /// <summary>
        /// Set while dpDate_SelectedDateChanged clears the term and week lists, so their handlers
        /// stay quiet.
        /// </summary>
        private bool IsDateChange = false;
        /// <summary>
        /// The last date request sent. A reply to any other request is stale and is dropped.
        /// </summary>
        private CalSettleDateRequestPo lastSettleRequest;

        public SettlementUI()
        {
            InitializeComponent();
            // Past days cannot be picked, and setValue does not assign a saved date that has
            // already passed.
            dpDate.BlackoutDates.AddDatesInPast();
        }

        /// <summary>
        /// 给控件赋值
        /// </summary>
        public void setValue()
        {
            // Cleared first, so the selections made below fire the handlers. For example,
            // selecting a week item or a date sends a request, and that reply replaces the dates
            // copied from SettlementPo.
            IsInit = false;
            tbTradeDate.Text = SettlementPo.TradeDate;
            tbDeliveryDate.Text = SettlementPo.SettlementDate;
            if (SettlementPo.IsSpot)
            {
                // A spot Settle holds comma-separated keys. An entry that is empty between two
                // commas is dropped, so ",+1" counts as one key.
                string[] spotKeys = SettlementPo.Settle.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                IsSpotInit = spotKeys.Length > 1;
                // When lbt1 and lbtTomorrow0 are both among the keys, IsSpotInit is forced on
                // while both are selected, even for a single-key count check. This keeps the term
                // handler from firing in between.
                if (spotKeys.Contains(lbt1.Content?.ToString() ?? ""))
                {
                    if (spotKeys.Contains(lbtTomorrow0.Content?.ToString() ?? ""))
                    {
                        IsSpotInit = true;
                        lbt1.IsSelected = spotKeys.Contains(lbt1.Content?.ToString() ?? "");
                        lbtTomorrow0.IsSelected = spotKeys.Contains(lbtTomorrow0.Content?.ToString() ?? "");
                        IsSpotInit = false;
                    }
                    else
                    {
                        lbt1.IsSelected = spotKeys.Contains(lbt1.Content?.ToString() ?? "");
                        lbtTomorrow0.IsSelected = spotKeys.Contains(lbtTomorrow0.Content?.ToString() ?? "");
                    }
                }
                else
                {
                    lbt1.IsSelected = spotKeys.Contains(lbt1.Content?.ToString() ?? "");
                    lbtTomorrow0.IsSelected = spotKeys.Contains(lbtTomorrow0.Content?.ToString() ?? "");
                }
                lbt0.IsSelected = spotKeys.Contains(lbt0.Content?.ToString() ?? "");
                // From here on, only a single-key spot value has let the term handler run. That
                // handler makes the request for its dates.
                IsSpotInit = false;
                lbtAll.IsSelected = lbtTomorrow1.IsSelected = false;
                if (spotKeys.Length > 1)
                {
                    // Several spot keys have no single pair of dates, so both boxes are blanked
                    // instead of showing the stored dates.
                    tbDeliveryDate.Text = tbTradeDate.Text = string.Empty;
                }
                foreach (ListBoxItem item in lbWeek.Items)
                {
                    item.IsSelected = false;
                }
                foreach (ListBoxItem item in lbAdd.Items)
                {
                    item.IsSelected = false;
                }
                dpDate.Text = string.Empty;
                return;
            }
            IsSpotInit = false;
            // "明天+1" is its own mode with no weekday, date or +N part, so nothing else is
            // restored.
            if (SettlementPo.Settle.Equals("明天+1"))
            {
                lbtTomorrow1.IsSelected = true;
                return;
            }
            IsSpotInit = false;
            bool flag = false;
            foreach (ListBoxItem item in lbWeek.Items)
            {
                if (!string.IsNullOrEmpty(SettlementPo.Settle))
                {
                    // Selecting the week item fires lbWeek_SelectionChanged. That handler resets
                    // the add list to +0 and sends a "+0" request; the "+1" branch below then
                    // fires lbAdd_SelectionChanged, which sends the newer request with "+1".
                    if (SettlementPo.Settle.Contains(item.Content?.ToString() ?? ""))
                    {
                        item.IsSelected = true;
                        flag = true;
                        if (SettlementPo.Settle.Contains("+0"))
                        {
                            lbtAdd0.IsSelected = true;
                            lbtAdd1.IsSelected = false;
                        }
                        else if (SettlementPo.Settle.Contains("+1"))
                        {
                            lbtAdd0.IsSelected = false;
                            lbtAdd1.IsSelected = true;
                        }
                    }
                }
            }
            if (!flag)
            {
                // A calendar date is stored as "MM.dd+N", for example "03.05+1", which splits into
                // "03.05" and "1". The year is not stored, so the current year is assumed. A month
                // or day that this year does not have (such as 02.29) leaves no date selected.
                string[] strArray = SettlementPo.Settle.Split(new string[] { "+" }, StringSplitOptions.RemoveEmptyEntries);
                if (strArray != null && strArray.Length > 1)
                {
                    string[] strArray2 = strArray[0].Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);
                    int result = 0;
                    int day = 0;
                    if (strArray2 != null && strArray2.Length > 1 && int.TryParse(strArray2[0], out result) && int.TryParse(strArray2[1], out day))
                    {
                        try
                        {
                            DateTime date = new DateTime(DateTime.Now.Year, result, day);
                            // Setting SelectedDate fires dpDate_SelectedDateChanged, which selects
                            // lbtAdd0 and sends "MM.dd+0". Setting lbtAdd1 afterwards sends a
                            // second request with "+1", and that reply is the one shown.
                            if (!dpDate.BlackoutDates.Contains(date))
                            {
                                dpDate.SelectedDate = date;
                            }
                        }
                        catch (ArgumentOutOfRangeException)
                        {
                        }
                    }
                    // A suffix other than "0" or "1" leaves the add list as the date handler set
                    // it.
                    if (strArray[1].Equals("0"))
                    {
                        lbtAdd0.IsSelected = true;
                        lbtAdd1.IsSelected = false;
                    }
                    else if (strArray[1].Equals("1"))
                    {
                        lbtAdd0.IsSelected = false;
                        lbtAdd1.IsSelected = true;
                    }
                }
            }
        }

        /// <summary>
        /// Closing by either button skips OnSettyleChange, so the caller receives no result.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private string getAddZeroOrOne()
        {
            // Returns "+1" only when lbtAdd1 is selected and lbtAdd0 is not; any other state,
            // including neither selected, gives "+0".
            return !lbtAdd0.IsSelected ? (!lbtAdd1.IsSelected ? "+0" : "+1") : "+0";
        }

        //最后选择的结果
        public event Action<SettlementPo> OnSettyleChange;

        /// <summary>
        /// Modes are checked in a fixed priority: lbtAll, then lbtTomorrow1, then the term list,
        /// then a weekday, then a date. The first one that yields a value wins.
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            SettlementPo po = new SettlementPo();
            // The dates are taken as displayed. If a reply is still pending or the boxes were
            // cleared, they are passed on empty.
            po.SettlementDate = tbDeliveryDate.Text;
            po.TradeDate = tbTradeDate.Text;
            if (lbtAll.IsSelected)
            {
                // A fixed pair of keys is written instead of the item's own content.
                po.Settle = "+1,明天+0";
            }
            else if (lbtTomorrow1.IsSelected)
            {
                po.Settle = "明天+1";
            }
            else
            {
                foreach (ListBoxItem item in lbSettle.Items)
                {
                    if (item.IsSelected)
                    {
                        // Each selected term gets a leading comma. For example, "+0" and "+1" give
                        // ",+0,+1", and Substring(1) below trims this to "+0,+1".
                        po.Settle += "," + item.Content?.ToString();
                    }
                }
                if (!string.IsNullOrEmpty(po.Settle))
                {
                    po.Settle = po.Settle.Substring(1);
                }
                else
                {
                    foreach (ListBoxItem item in lbWeek.Items)
                    {
                        if (item.IsSelected)
                        {
                            // Only the first selected weekday is used.
                            po.Settle = item.Content?.ToString() + getAddZeroOrOne();
                            break;
                        }
                    }
                    if (string.IsNullOrEmpty(po.Settle))
                    {
                        var date = dpDate.SelectedDate;
                        if (date.HasValue)
                        {
                            // Month and day are padded to two digits. For example, March 5 with
                            // lbtAdd1 selected gives "03.05" followed by lbtAdd1's content. With
                            // no add item selected, "+0" is used.
                            po.Settle += date.Value.Month < 10 ? "0" + date.Value.Month : date.Value.Month.ToString();
                            po.Settle += ".";
                            if (date.Value.Day < 10)
                            {
                                po.Settle += "0" + date.Value.Day;
                            }
                            else
                            {
                                po.Settle += date.Value.Day.ToString();
                            }
                            if (lbtAdd0.IsSelected)
                            {
                                po.Settle += lbtAdd0.Content?.ToString();
                            }
                            else if (lbtAdd1.IsSelected)
                            {
                                po.Settle += lbtAdd1.Content?.ToString();
                            }
                            else
                            {
                                po.Settle += "+0";
                            }
                        }
                    }
                }
            }

            // Raised even when nothing was chosen; Settle is then left null.
            OnSettyleChange?.Invoke(po);
            Close();
        }

        private void lbSettle_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (IsInit || IsDateChange || IsWeekChange || IsSpotInit) return;
            IsSettleChange = true;
            // A term change outdates any reply still pending; a request sent below is the new one.
            lastSettleRequest = null;
            // When an item is only deselected, AddedItems is empty. In that case a still-selected
            // item decides the branch, and with none left, nothing happens.
            ListBoxItem item = e.AddedItems.Count > 0 ? e.AddedItems[0] as ListBoxItem : null;
            if (item == null || item.Content == null)
            {
                item = lbSettle.SelectedItem as ListBoxItem;
                if (item == null || item.Content == null)
                {
                    IsSettleChange = false;
                    return;
                }
            }
            // These terms can be combined with each other, so only the other modes are cleared
            // here, not the rest of the term list.
            if (item.Content.Equals("+0") || item.Content.Equals("+1") || item.Content.Equals("明天+0") || item.Content.Equals("不限"))
            {
                foreach (ListBoxItem na in lbWeek.Items)
                {
                    na.IsSelected = false;
                }
                foreach (ListBoxItem na in lbAdd.Items)
                {
                    na.IsSelected = false;
                }
                lbtTomorrow1.IsSelected = false;
                dpDate.Text = string.Empty;
                int count = 0;
                foreach (ListBoxItem na in lbSettle.Items)
                {
                    if (na.IsSelected)
                    {
                        count++;
                    }
                }
                // A request is sent only when exactly one term is selected and it is not "不限". A
                // combination of terms leaves both date boxes blank.
                if (count == 1 && !item.Content.Equals("不限"))
                {
                    CalSettleDateRequestPo po = new CalSettleDateRequestPo();
                    po.SettlementType = item.Content?.ToString() ?? "";
                    CalSettleDate(po);
                }
            }
            else if (item.Content.Equals("明天+1"))
            {
                foreach (ListBoxItem na in lbWeek.Items)
                {
                    na.IsSelected = false;
                }
                foreach (ListBoxItem na in lbSettle.Items)
                {
                    // "明天+1" is exclusive: every other term is deselected. IsSettleChange makes
                    // the events this raises return early.
                    na.IsSelected = item.Equals(na);
                }
                lbtAdd0.IsSelected = lbtAdd1.IsSelected = false;
                dpDate.Text = string.Empty;
                CalSettleDateRequestPo po = new CalSettleDateRequestPo();
                po.SettlementType = item.Content?.ToString() ?? "";
                CalSettleDate(po);
            }
            // Runs after CalSettleDate, yet it does not wipe the new dates. The reply is queued on
            // the dispatcher and is applied only after this handler returns.
            tbDeliveryDate.Text = tbTradeDate.Text = string.Empty;
            IsSettleChange = false;
        }

        private void lbWeek_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (IsInit || IsDateChange || IsSettleChange) return;
            IsWeekChange = true;
            ListBoxItem item = lbWeek.SelectedItem as ListBoxItem;
            if (item == null || item.Content == null)
            {
                IsWeekChange = false;
                return;
            }
            foreach (ListBoxItem na in lbWeek.Items)
            {
                // Keeps a single weekday selected whatever the list's own selection mode allows.
                na.IsSelected = item.Equals(na);
            }
            foreach (ListBoxItem na in lbSettle.Items)
            {
                na.IsSelected = false;
            }
            // Clearing the date raises dpDate_SelectedDateChanged, which returns because
            // IsWeekChange is set.
            dpDate.Text = string.Empty;
            // A new weekday always starts at +0, so the request below uses "+0", for example
            // "<weekday>+0".
            lbtAdd0.IsSelected = true;
            lbtAdd1.IsSelected = false;
            CalSettleDateRequestPo po = new CalSettleDateRequestPo();
            po.SettlementType = item.Content?.ToString() + "+0";
            CalSettleDate(po);
            IsWeekChange = false;
        }

        private void dpDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            if (IsInit || IsWeekChange || IsSettleChange) return;
            IsDateChange = true;
            foreach (ListBoxItem na in lbSettle.Items)
            {
                na.IsSelected = false;
            }
            foreach (ListBoxItem na in lbWeek.Items)
            {
                na.IsSelected = false;
            }
            lbtAdd1.IsSelected = false;
            lbtAdd0.IsSelected = true;
            var date = dpDate.SelectedDate;
            // Clearing the picker sends no request and leaves the displayed dates unchanged.
            if (date.HasValue)
            {
                CalSettleDateRequestPo po = new CalSettleDateRequestPo();
                // The request key is the two-digit month and day followed by "+0"; for example,
                // March 5 gives "03.05+0".
                po.SettlementType = date.Value.ToString("MM.dd") + "+0";
                CalSettleDate(po);
            }
            IsDateChange = false;
        }

        private void CalSettleDate(CalSettleDateRequestPo request)
        {
            // The service call blocks, so it runs on the thread pool and only the TextBlock
            // updates are marshalled back. Answers can arrive out of order, so only the answer to
            // the last request sent is shown.
            lastSettleRequest = request;
            System.Threading.ThreadPool.QueueUserWorkItem((o) =>
            {
                // Runs on a pool thread. The request object's identity, not its content, is what
                // ties the reply to lastSettleRequest.
                var result = BrokerCEDAServer.Instance.CalSettleDate(request);
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (request == lastSettleRequest && result != null && result.Data != null)
                    {
                        // A date of the form yyyyMMdd becomes yyyy-MM-dd. The first insert puts a
                        // dash at index 4, giving nine characters, and index 7 then falls between
                        // month and day. A value of seven characters or fewer leaves its box
                        // unchanged.
                        if (result.Data.dealDate.Length > 7)
                        {
                            tbTradeDate.Text = result.Data.dealDate.Insert(4, "-").Insert(7, "-");
                        }
                        if (result.Data.settlementDate.Length > 7)
                        {
                            tbDeliveryDate.Text = result.Data.settlementDate.Insert(4, "-").Insert(7, "-");
                        }
                    }
                }));
            });
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The window has no title bar (WindowStyle None), so a left-button press on it drags it.
            // DragMove throws if the left button is not the one held down.
            if (e.ChangedButton == MouseButton.Left)
            {
                this.DragMove();
            }
        }

        /// <summary>
        /// Picking +0 or +1 re-requests the dates for the chosen weekday, or failing that the
        /// chosen date. If neither is chosen, only the add selection changes.
        /// </summary>
        private void lbAdd_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (IsInit || IsWeekChange || IsSettleChange || IsDateChange) return;
            ListBoxItem item = lbAdd.SelectedItem as ListBoxItem;
            if (item == null) return;
            // Keeps exactly one of +0 and +1 selected. The resulting events re-enter this handler,
            // but each re-entry only re-selects the same item and sends another identical request.
            foreach (ListBoxItem na in lbAdd.Items)
            {
                na.IsSelected = item.Equals(na);
            }
            CalSettleDateRequestPo po = new CalSettleDateRequestPo();
            if (lbWeek.SelectedItem != null)
            {
                var weekItem = lbWeek.SelectedItem as ListBoxItem;
                // The add item's content is appended as the suffix, giving for example
                // "<weekday>+1".
                po.SettlementType = weekItem.Content?.ToString() + item.Content?.ToString();
                CalSettleDate(po);
            }
            else
            {
                var date = dpDate.SelectedDate;
                if (date.HasValue)
                {
                    po.SettlementType = date.Value.ToString("MM.dd") + item.Content?.ToString();
                    CalSettleDate(po);
                }
            }
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Enter confirms exactly as OK does. The null sender and arguments are never read
                // by btnOK_Click.
                btnOK_Click(null, null);
            }
        }
    }
}
