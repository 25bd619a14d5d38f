/*
 * Edits one order side's settlement term through four control groups: a term list (lbSettle),
 * weekday items (lbWeek), a date picker (dpDate) and a +0/+1 choice (lbAdd). Init fills the
 * controls from a SettlementPo. The selection handlers then keep the groups from mixing, using
 * flags so that the changes one handler makes are ignored by the others. Each user choice sends a
 * term string to CalSettleDate, which fills the trade and delivery date boxes from the server
 * reply, and raises OnSettleChange. GetSettle reads the controls back into a term string with the
 * two dates.
 */
using RALMETEC.Broker.Plugin.Model;
using RALMETEC.Broker.Plugin.Utils;
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace RALMETEC.Broker.Plugin.UI.Settle
{
    /// <summary>
    /// SettleUI.xaml 的交互逻辑
    /// </summary>
    public partial class SettleUI : UserControl
    {
        /// <summary>
        /// Set only by Init, when the model passed in is the bid side; it picks which date fields
        /// GetSettle fills and is passed with every OnSettleChange.
        /// </summary>
        private bool IsBid;
        /// <summary>
        /// True until the end of Init; while set, every handler returns at once, so selections made
        /// by Init send no requests and raise no events.
        /// </summary>
        private bool IsInit = true;
        /// <summary>
        /// Read only by lbSettle_SelectionChanged, which ignores changes while it is true; the
        /// history branch of Init never clears it, so after a history Init the term list stays
        /// inert.
        /// </summary>
        private bool IsSpotInit = true;
        /// <summary>
        /// Set for the length of lbSettle_SelectionChanged so that the weekday, date and lbAdd
        /// handlers ignore the deselections it makes in their groups.
        /// </summary>
        private bool IsSettleChange;
        /// <summary>
        /// Set for the length of lbWeek_SelectionChanged; the term list, date and lbAdd handlers
        /// then skip the changes it makes.
        /// </summary>
        private bool IsWeekChange;
        /// <summary>
        /// Set for the length of dpDate_SelectedDateChanged; the other three handlers skip the
        /// changes it makes.
        /// </summary>
        private bool IsDateChange;
        /// <summary>
        /// The last date request sent. A reply to any other request is stale and is dropped.
        /// </summary>
        private CalSettleDateRequestPo lastSettleRequest;

        public SettleUI()
        {
            InitializeComponent();
            // Dates before today cannot be picked in dpDate.
            dpDate.BlackoutDates.AddDatesInPast();
        }
        /// <summary>
        /// Must run before the user edits; it chooses one of three layouts: history, spot (comma
        /// list of term names), or a single weekday, date or "明天+1" term.
        /// </summary>
        public void Init(SettlementPo SettlementPo, bool isHistory)
        {
            if (SettlementPo.IsBid)
            {
                IsBid = true;
                tbSide.Text = "Bid方";
                tbSide.Foreground = (Brush)FindResource("ColorBrush.Orange1");
            }
            else
            {
                tbSide.Text = "Ofr方";
                tbSide.Foreground = (Brush)FindResource("ColorBrush.Blue1");
            }
            tbTradeDate.Text = SettlementPo.TradeDate;
            tbDeliveryDate.Text = SettlementPo.SettlementDate;
            if (isHistory)
            {
                // In history mode the term and weekday lists are cleared and disabled, and only
                // the date and +0/+1 parts are shown.
                foreach (ListBoxItem item in lbSettle.Items)
                {
                    item.IsSelected = item.IsEnabled = false;
                }
                foreach (ListBoxItem item in lbWeek.Items)
                {
                    item.IsSelected = item.IsEnabled = false;
                }
                // The term is read as "MM.dd+N": "03.15+1" splits into "03.15" and "1", which
                // selects March 15 of the current year and the +1 item.
                string[] afterSplit = SettlementPo.Settle.Split(new string[] { "+" }, StringSplitOptions.RemoveEmptyEntries);
                if (afterSplit != null && afterSplit.Length > 0)
                {
                    string[] afterSplitInner = afterSplit[0].Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);
                    int month = 0;
                    int day = 0;
                    if (afterSplitInner != null && afterSplitInner.Length > 1 && int.TryParse(afterSplitInner[0], out month) && int.TryParse(afterSplitInner[1], out day))
                    {
                        try
                        {
                            // A day that this year does not have (such as 02.29), or a date
                            // before today, which is blacked out, throws, and no date is then
                            // selected.
                            DateTime datetime = new DateTime(DateTime.Now.Year, month, day);
                            dpDate.SelectedDate = datetime;
                        }
                        catch (Exception)
                        {
                        }
                    }
                    if (afterSplit.Length > 1)
                    {
                        // A suffix other than "0" or "1" leaves the lbAdd items as they were.
                        if (afterSplit[1].Equals("0"))
                        {
                            lbtAdd0.IsSelected = true;
                            lbtAdd1.IsSelected = false;
                        }
                        else if (afterSplit[1].Equals("1"))
                        {
                            lbtAdd0.IsSelected = false;
                            lbtAdd1.IsSelected = true;
                        }
                    }
                }
            }
            else if (SettlementPo.IsSpot)
            {
                // Settle is a comma list whose parts are matched exactly against the item texts; a
                // null item text is matched as "".
                string[] managers = SettlementPo.Settle.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                IsSpotInit = false;
                // The pairs lbt1 with lbtTomorrow0, or lbt1 with lbt0, are selected together; lbt0
                // is then set again below in every case.
                if (managers.Contains(lbt1.Content?.ToString() ?? "") && managers.Contains(lbtTomorrow0.Content?.ToString() ?? ""))
                {
                    IsSpotInit = true;
                    lbt1.IsSelected = managers.Contains(lbt1.Content?.ToString() ?? "");
                    lbtTomorrow0.IsSelected = managers.Contains(lbtTomorrow0.Content?.ToString() ?? "");
                    IsSpotInit = false;
                }
                else if (managers.Contains(lbt1.Content?.ToString() ?? "") && managers.Contains(lbt0.Content?.ToString() ?? ""))
                {
                    IsSpotInit = true;
                    lbt1.IsSelected = managers.Contains(lbt1.Content?.ToString() ?? "");
                    lbt0.IsSelected = managers.Contains(lbt0.Content?.ToString() ?? "");
                    IsSpotInit = false;
                }
                else
                {
                    lbt1.IsSelected = managers.Contains(lbt1.Content?.ToString() ?? "");
                    lbtTomorrow0.IsSelected = managers.Contains(lbtTomorrow0.Content?.ToString() ?? "");
                }
                lbt0.IsSelected = managers.Contains(lbt0.Content?.ToString() ?? "");
                // With two or more terms the trade and delivery boxes are emptied; a single term
                // keeps the model's dates.
                if (managers.Length > 1)
                {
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
            }
            else
            {
                IsSpotInit = false;
                // Any text other than "明天+1" is first tried as a weekday term, then as a "MM.dd+N"
                // date.
                if (SettlementPo.Settle.Equals("明天+1"))
                {
                    lbtTomorrow1.IsSelected = true;
                }
                else
                {
                    IsSpotInit = false;
                    bool weekok = false;
                    foreach (ListBoxItem item in lbWeek.Items)
                    {
                        if (!string.IsNullOrEmpty(SettlementPo.Settle))
                        {
                            // A substring test: any weekday item whose text occurs in Settle is
                            // selected, and "+0" or "+1" in Settle picks the lbAdd item.
                            if (SettlementPo.Settle.Contains(item.Content?.ToString() ?? ""))
                            {
                                item.IsSelected = true;
                                weekok = true;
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

                    // No weekday matched, so the term is parsed as a date with the same rules as
                    // the history branch.
                    if (!weekok)
                    {
                        string[] afterSplit = SettlementPo.Settle.Split(new string[] { "+" }, StringSplitOptions.RemoveEmptyEntries);
                        if (afterSplit != null && afterSplit.Length > 0)
                        {
                            string[] afterSplitInner = afterSplit[0].Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);
                            int month = 0;
                            int day = 0;
                            if (afterSplitInner != null && afterSplitInner.Length > 1 && int.TryParse(afterSplitInner[0], out month) && int.TryParse(afterSplitInner[1], out day))
                            {
                                try
                                {
                                    DateTime datetime = new DateTime(DateTime.Now.Year, month, day);
                                    dpDate.SelectedDate = datetime;
                                }
                                catch (Exception)
                                {
                                }
                            }
                            if (afterSplit.Length > 1)
                            {
                                if (afterSplit[1].Equals("0"))
                                {
                                    lbtAdd0.IsSelected = true;
                                    lbtAdd1.IsSelected = false;
                                }
                                else if (afterSplit[1].Equals("1"))
                                {
                                    lbtAdd0.IsSelected = false;
                                    lbtAdd1.IsSelected = true;
                                }
                            }
                        }
                    }
                }
            }
            // Cleared last, so the handlers start reacting only after every selection above is in
            // place.
            IsInit = false;
        }
        /// <summary>
        /// Returns "+0" when neither item is selected.
        /// </summary>
        string getAddZeroOrOne()
        {
            if (lbtAdd0.IsSelected)
            {
                return "+0";
            }
            else if (lbtAdd1.IsSelected)
            {
                return "+1";
            }
            return "+0";
        }
        /// <summary>
        /// Builds a new model from the controls. The first source that yields a term wins: "明天+1",
        /// then the selected term-list items, then the first selected weekday with its suffix, then
        /// the picker date. With nothing chosen, Settle is never assigned.
        /// </summary>
        public SettlementPo GetSettle()
        {
            SettlementPo SettlementPo = new SettlementPo();
            if (IsBid)
            {
                // The two date boxes go to the Bid fields or the plain fields according to IsBid;
                // the other pair stays unset.
                SettlementPo.BidSettlementDate = tbDeliveryDate.Text;
                SettlementPo.BidTradeDate = tbTradeDate.Text;
            }
            else
            {
                SettlementPo.SettlementDate = tbDeliveryDate.Text;
                SettlementPo.TradeDate = tbTradeDate.Text;
            }
            if (lbtTomorrow1.IsSelected)
            {
                SettlementPo.Settle = "明天+1";
            }
            else
            {
                foreach (ListBoxItem item in lbSettle.Items)
                {
                    if (item.IsSelected)
                    {
                        // Each selected item adds a comma and its text: "+0" and "明天+0" give
                        // ",+0,明天+0", and the leading comma is cut below to "+0,明天+0".
                        SettlementPo.Settle += "," + item.Content?.ToString();
                    }
                }
                if (!string.IsNullOrEmpty(SettlementPo.Settle))
                {
                    SettlementPo.Settle = SettlementPo.Settle.Substring(1);

                }
                else
                {
                    foreach (ListBoxItem item in lbWeek.Items)
                    {
                        if (item.IsSelected)
                        {
                            SettlementPo.Settle = item.Content?.ToString() + getAddZeroOrOne();
                            break;
                        }
                    }
                    if (string.IsNullOrEmpty(SettlementPo.Settle))
                    {
                        DateTime? dpdate = dpDate.SelectedDate;
                        if (dpdate != null)
                        {
                            // Month and day are zero-padded: May 3 gives "05.03", then the lbAdd
                            // item text or "+0" is appended, e.g. "05.03+1".
                            SettlementPo.Settle = (dpdate.Value.Month < 10 ? "0" + dpdate.Value.Month.ToString() : dpdate.Value.Month.ToString()) + "." + (dpdate.Value.Day < 10 ? "0" + dpdate.Value.Day.ToString() : dpdate.Value.Day.ToString());

                            if (lbtAdd0.IsSelected)
                            {
                                SettlementPo.Settle += lbtAdd0.Content?.ToString();
                            }
                            else if (lbtAdd1.IsSelected)
                            {
                                SettlementPo.Settle += lbtAdd1.Content?.ToString();
                            }
                            else
                            {
                                SettlementPo.Settle += "+0";
                            }
                        }
                    }
                }
            }
            return SettlementPo;
        }

        /// <summary>
        /// Raised after each user change with the side flag and the term text just chosen; it is
        /// not raised by Init.
        /// </summary>
        public event Action<bool, string> OnSettleChange;

        private void lbSettle_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Also ignored while IsSpotInit is true; see that field.
            if (IsInit || IsDateChange || IsWeekChange || IsSpotInit)
            {
                return;
            }
            IsSettleChange = true;
            // A term change outdates any reply still pending; a request sent below is the new one.
            lastSettleRequest = null;

            // The item just added is preferred; a change that only removed items falls back to
            // SelectedItem, and with no selection nothing is sent or raised.
            ListBoxItem selectItem = e.AddedItems.Count > 0 ? (e.AddedItems[0] as ListBoxItem) : null;
            if (selectItem == null || selectItem.Content == null)
            {
                selectItem = (lbSettle.SelectedItem as ListBoxItem);
                if (selectItem == null || selectItem.Content == null)
                {
                    IsSettleChange = false;
                    return;
                }
            }
            // These four may be selected together; choosing one clears the weekday, lbAdd, "明天+1"
            // and date groups.
            if (selectItem.Content.Equals("+0") || selectItem.Content.Equals("+1") || selectItem.Content.Equals("明天+0") || selectItem.Content.Equals("不限"))
            {

                foreach (ListBoxItem item in lbWeek.Items)
                {
                    item.IsSelected = false;
                }
                foreach (ListBoxItem item in lbAdd.Items)
                {
                    item.IsSelected = false;
                }
                lbtTomorrow1.IsSelected = false;
                dpDate.Text = string.Empty;
                int select = 0;
                foreach (ListBoxItem item in lbSettle.Items)
                {
                    if (item.IsSelected)
                    {
                        select++;
                    }
                }
                // A request is sent only when exactly one item is selected and it is not "不限":
                // picking "+1" while "+0" is still selected counts 2, sends nothing, and leaves
                // the date boxes empty.
                if (select == 1 && !selectItem.Content.Equals("不限"))
                {
                    CalSettleDateRequestPo request = new CalSettleDateRequestPo();
                    request.SettlementType = selectItem.Content?.ToString() ?? "";
                    CalSettleDate(request);
                }
            }
            else if (selectItem.Content.Equals("明天+1"))
            {
                foreach (ListBoxItem item in lbWeek.Items)
                {
                    item.IsSelected = false;
                }
                foreach (ListBoxItem item in lbSettle.Items)
                {
                    item.IsSelected = selectItem.Equals(item);
                }
                lbtAdd0.IsSelected = lbtAdd1.IsSelected = false;
                dpDate.Text = string.Empty;
                CalSettleDateRequestPo request = new CalSettleDateRequestPo();
                request.SettlementType = selectItem.Content?.ToString() ?? "";
                CalSettleDate(request);
            }
            // The boxes are cleared here, before any reply: the reply is posted to the Dispatcher
            // and cannot run until this handler returns on the UI thread.
            tbDeliveryDate.Text = tbTradeDate.Text = string.Empty;
            OnSettleChange?.Invoke(IsBid, selectItem.Content?.ToString() ?? "");
            IsSettleChange = false;
        }

        /// <summary>
        /// A weekday stands alone: it clears the term list and the date, forces +0, and requests
        /// "&lt;weekday&gt;+0". Unlike the term-list handler it does not check IsSpotInit.
        /// </summary>
        private void lbWeek_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (IsInit || IsDateChange || IsSettleChange)
            {
                return;
            }
            IsWeekChange = true;
            ListBoxItem selectItem = lbWeek.SelectedItem as ListBoxItem;
            if (selectItem == null || selectItem.Content == null)
            {
                IsWeekChange = false;
                return;
            }
            foreach (ListBoxItem item in lbWeek.Items)
            {
                item.IsSelected = selectItem.Equals(item);
            }
            foreach (ListBoxItem item in lbSettle.Items)
            {
                item.IsSelected = false;
            }
            // The deselections and the cleared date raise events whose handlers return early
            // because IsWeekChange is set.
            dpDate.Text = string.Empty;
            lbtAdd0.IsSelected = true;
            lbtAdd1.IsSelected = false;
            CalSettleDateRequestPo request = new CalSettleDateRequestPo();
            request.SettlementType = selectItem.Content?.ToString() + "+0";
            CalSettleDate(request);
            OnSettleChange?.Invoke(IsBid, selectItem.Content.ToString());
            IsWeekChange = false;
        }

        /// <summary>
        /// A picked date clears the term list and the weekdays, forces +0, and requests e.g.
        /// "01.09+0" for January 9. When the date is cleared only the other groups are reset;
        /// nothing is sent or raised.
        /// </summary>
        private void dpDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            if (IsInit || IsWeekChange || IsSettleChange)
            {
                return;
            }
            IsDateChange = true;
            foreach (ListBoxItem item in lbSettle.Items)
            {
                item.IsSelected = false;
            }
            foreach (ListBoxItem item in lbWeek.Items)
            {
                item.IsSelected = false;
            }
            lbtAdd1.IsSelected = false;
            lbtAdd0.IsSelected = true;
            DateTime? dpdate = dpDate.SelectedDate;
            if (dpdate != null)
            {
                CalSettleDateRequestPo request = new CalSettleDateRequestPo();
                request.SettlementType = dpdate.Value.ToString("MM.dd") + "+0";
                CalSettleDate(request);
                OnSettleChange?.Invoke(IsBid, dpdate.Value.ToString("MM.dd") + "+0");
            }
            IsDateChange = false;
        }

        private void CalSettleDate(CalSettleDateRequestPo request)
        {
            // The server call runs on a pool thread so the dialog does not block. The text boxes
            // are written only through the Dispatcher, and only the reply to the last request
            // sent is applied.
            lastSettleRequest = request;
            ThreadPool.QueueUserWorkItem(o =>
            {
                CalSettleDateReplyPo result = BrokerCEDAServer.Instance.CalSettleDate(request);
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // A reply that is null, has no data, or answers an older request is dropped,
                    // and the boxes keep what they hold.
                    if (request == lastSettleRequest && result != null && result.Data != null)
                    {
                        // Dates arrive as compact digits; Insert(4) then Insert(7) turns yyyyMMdd
                        // into yyyy-MM-dd. A string of seven characters or fewer leaves its box
                        // unchanged.
                        if (result.Data.dealDate.Length > 7)
                        {
                            this.tbTradeDate.Text = result.Data.dealDate.Insert(4, "-").Insert(7, "-");
                        }
                        if (result.Data.settlementDate.Length > 7)
                        {
                            this.tbDeliveryDate.Text = result.Data.settlementDate.Insert(4, "-").Insert(7, "-");
                        }
                    }
                }));
            });
        }

        /// <summary>
        /// Switches between +0 and +1 and joins the choice to the selected weekday, or else to the
        /// picker date, e.g. "&lt;weekday&gt;+1" or "05.03+1". With neither, no request is sent and
        /// OnSettleChange is raised with "".
        /// </summary>
        private void lbAdd_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (IsInit || IsWeekChange || IsSettleChange || IsDateChange)
            {
                return;
            }
            ListBoxItem selectItem = lbAdd.SelectedItem as ListBoxItem;
            if (selectItem == null)
            {
                return;
            }
            foreach (ListBoxItem item in lbAdd.Items)
            {
                item.IsSelected = selectItem.Equals(item);
            }
            CalSettleDateRequestPo request = new CalSettleDateRequestPo();
            string settle = string.Empty;
            if (lbWeek.SelectedItem != null)
            {
                // The local lbSettle holds the selected weekday item, not the term list.
                ListBoxItem lbSettle = lbWeek.SelectedItem as ListBoxItem;
                request.SettlementType = lbSettle.Content?.ToString() + selectItem.Content?.ToString();
                settle = request.SettlementType;
                CalSettleDate(request);
            }
            else
            {
                DateTime? dpdate = dpDate.SelectedDate;
                if (dpdate != null)
                {
                    request.SettlementType = dpdate.Value.ToString("MM.dd") + selectItem.Content?.ToString();
                    settle = request.SettlementType;
                    CalSettleDate(request);

                }
            }
            OnSettleChange?.Invoke(IsBid, settle);
        }
    }
}
