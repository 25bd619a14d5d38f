/*
 * A WPF window for editing one bill offer. CreateInstrance keeps a single static instance,
 * building it on first use and refilling it from a clone of each new offer. Loading turns "--"
 * placeholders into blanks and places own and opponent fields by Side. The OK handler writes the
 * boxes back onto that clone in the reverse layout, checks quantity and price, and sends a further
 * clone with scaled detail quantities through BillCEDASvr.addOrUpdateOffer. The broker boxes
 * search CRMDataHandler as the user types, with picks made from a popup grid by arrow keys, mouse
 * or Enter.
 */
using RALMETEC.Bill.Plugin.Model;
using RALMETEC.Bill.Plugin.Utils;
using RALMETEC.Common.CRM;
using RALMETEC.Frame.UI;
using RALMETEC.Frame.Utils;
using System;
using System.ComponentModel;
using System.Data;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace RALMETEC.Bill.Plugin.Bill
{
    /// <summary>
    /// EditBillWindow.xaml 的交互逻辑
    /// </summary>
    public partial class EditBillWindow : Window
    {
        /// <summary>
        /// Shared instance handed out by CreateInstrance; OnClosing sets it back to null so the
        /// next call builds a fresh window.
        /// </summary>
        private static EditBillWindow editBillWindow;
        /// <summary>
        /// Working clone loaded by ReshEditBillWindow and edited in place by btnOk_Click; field
        /// assignments go to it, not to the offer the caller passed.
        /// </summary>
        private RalmetecBrokerBillOffer _ralmetecBrokerBillOffer;
        /// <summary>
        /// Stays false while the constructor fills the boxes, so the broker TextChanged handlers do
        /// not search during the first load; CreateInstrance sets it to true afterwards.
        /// </summary>
        bool textChangeFlag = false;

        /// <summary>
        /// Raised with true when tbQuotingbanks is double-clicked.
        /// </summary>
        public event Action<bool> OnDoubleClickChild;

        private System.Data.DataTable instDT;
        /// <summary>
        /// Latest broker search result, shared by both broker boxes and replaced on each search.
        /// </summary>
        private System.Data.DataTable brokerDT;
        string strEmptContent = "--";
        CrmInst instpo = new CrmInst();

        public EditBillWindow(RalmetecBrokerBillOffer ralmetecBrokerBillOffer)
        {
            InitializeComponent();
            textChangeFlag = false;
            ReshEditBillWindow(ralmetecBrokerBillOffer);
        }
        /// <summary>
        /// isNewWin is true only when this call built a new window; otherwise the existing one is
        /// refilled with the given offer.
        /// </summary>
        public static EditBillWindow CreateInstrance(RalmetecBrokerBillOffer ralmetecBrokerBillOffer, out bool isNewWin)
        {
            isNewWin = false;
            if (editBillWindow == null)
            {
                editBillWindow = new EditBillWindow(ralmetecBrokerBillOffer);
                isNewWin = true;
            }
            else
            {
                editBillWindow.ReshEditBillWindow(ralmetecBrokerBillOffer);
                isNewWin = false;
            }
            editBillWindow.textChangeFlag = true;
            return editBillWindow;
        }

        private void ReshEditBillWindow(RalmetecBrokerBillOffer ralmetecBrokerBillOffer)
        {
            string emptContent = "--";
            // The boxes are loaded from a clone, and btnOk_Click assigns to that clone rather than
            // to the passed object.
            this._ralmetecBrokerBillOffer = ralmetecBrokerBillOffer.Clone() as RalmetecBrokerBillOffer;

            if (this._ralmetecBrokerBillOffer != null)
            {
                // QtyUnit carries number and unit together, e.g. "5亿" selects unit index 0 with
                // number "5", and "3千万" selects index 1 with "3"; any other value leaves both
                // controls as they were.
                if (_ralmetecBrokerBillOffer.QtyUnit.EndsWith("亿"))
                {
                    this.lbUnit.SelectedIndex = 0;
                    this.tbNumber.Text = _ralmetecBrokerBillOffer.QtyUnit.Replace("亿", "");
                }
                else if (_ralmetecBrokerBillOffer.QtyUnit.EndsWith("千万"))
                {
                    this.lbUnit.SelectedIndex = 1;
                    this.tbNumber.Text = _ralmetecBrokerBillOffer.QtyUnit.Replace("千万", "");
                }

                // "--" is the placeholder for an empty field; turning it into "" keeps it out of
                // the boxes and out of what OK later sends back.
                _ralmetecBrokerBillOffer.AcceptbankName = (_ralmetecBrokerBillOffer.AcceptbankName == emptContent) ? "" : (_ralmetecBrokerBillOffer.AcceptbankName);
                _ralmetecBrokerBillOffer.DirectbankName = (_ralmetecBrokerBillOffer.DirectbankName == emptContent) ? "" : (_ralmetecBrokerBillOffer.DirectbankName);
                _ralmetecBrokerBillOffer.Bankcode = (_ralmetecBrokerBillOffer.Bankcode == emptContent) ? "" : (_ralmetecBrokerBillOffer.Bankcode);
                _ralmetecBrokerBillOffer.QtyUnit = (_ralmetecBrokerBillOffer.QtyUnit == emptContent) ? "" : (_ralmetecBrokerBillOffer.QtyUnit);
                _ralmetecBrokerBillOffer.Remark = (_ralmetecBrokerBillOffer.Remark == emptContent) ? "" : (_ralmetecBrokerBillOffer.Remark);
                _ralmetecBrokerBillOffer.Trader = (_ralmetecBrokerBillOffer.Trader == emptContent) ? "" : (_ralmetecBrokerBillOffer.Trader);
                this.tbPrice.Text = (_ralmetecBrokerBillOffer.Price == "--") ? "" : (_ralmetecBrokerBillOffer.Price);

                _ralmetecBrokerBillOffer.Maturitydate = (_ralmetecBrokerBillOffer.Maturitydate == "--") ? ("") : (_ralmetecBrokerBillOffer.Maturitydate);
                // Speed is used directly as the list index, e.g. "1" selects the second item;
                // blank or non-numeric text falls back to index 0.
                if (string.IsNullOrWhiteSpace(_ralmetecBrokerBillOffer.Speed))
                {
                    lbClearingSpeed.SelectedIndex = 0;
                }
                else
                {
                    int intSpeed = -1;
                    if (int.TryParse(_ralmetecBrokerBillOffer.Speed, out intSpeed))
                    {
                        lbClearingSpeed.SelectedIndex = intSpeed;
                    }
                    else
                    {
                        lbClearingSpeed.SelectedIndex = 0;
                    }
                }

                // For "Bid" the offer's own bank, trader and broker go to the B-side boxes
                // (tbcollectbanks, tbjyyB, tbBrokerB) and the opponent's to the quoting-side
                // boxes; any other Side swaps them. btnOk_Click reads them back with the same
                // mapping.
                if (_ralmetecBrokerBillOffer.Side == "Bid")
                {
                    this.tbcollectbanks.Text = _ralmetecBrokerBillOffer.Bankcode;
                    this.tbjyyB.Text = _ralmetecBrokerBillOffer.Trader;
                    this.tbBrokerB.Text = _ralmetecBrokerBillOffer.Brokername;

                    this.tbQuotingbanks.Text = _ralmetecBrokerBillOffer.Opponentbank;
                    this.tbjyy.Text = _ralmetecBrokerBillOffer.Opponent;
                    this.tbBroker.Text = _ralmetecBrokerBillOffer.Opponentbroker;


                }
                else
                {

                    this.tbcollectbanks.Text = _ralmetecBrokerBillOffer.Opponentbank;
                    this.tbjyyB.Text = _ralmetecBrokerBillOffer.Opponent;
                    this.tbBrokerB.Text = _ralmetecBrokerBillOffer.Opponentbroker;

                    this.tbQuotingbanks.Text = _ralmetecBrokerBillOffer.Bankcode;
                    this.tbjyy.Text = _ralmetecBrokerBillOffer.Trader;
                    this.tbBroker.Text = _ralmetecBrokerBillOffer.Brokername;
                }


                if (string.IsNullOrWhiteSpace(_ralmetecBrokerBillOffer.Remark) || _ralmetecBrokerBillOffer.Remark == emptContent)
                {
                    this.tbRemark.Text = "";
                }
                else
                {
                    this.tbRemark.Text = _ralmetecBrokerBillOffer.Remark;
                }
            }

        }

        #region Event

        private void btnCloseWin_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// A closed WPF window cannot be shown again, so the static reference is dropped here.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            editBillWindow = null;
        }

       

        /// <summary>
        /// The edited clone is copied and checked before sending. Only a reply with Code "0000"
        /// closes the window. A failed check or failed reply leaves it open for another try.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // offer and _ralmetecBrokerBillOffer are the same reference, so writes through
                // either name change one object.
                RalmetecBrokerBillOffer offer = this._ralmetecBrokerBillOffer;
                offer.Action = "1";
                offer.Id = _ralmetecBrokerBillOffer.Id;
                offer.Side = _ralmetecBrokerBillOffer.Side;
                offer.Price = this.tbPrice.Text;
                offer.Qty = this.tbNumber.Text;
                // Unit and Speed come from the Tag of the selected ListBoxItem; with nothing
                // selected the cast gives null, the Tag access throws, and the catch only logs it.
                offer.Unit =((ListBoxItem) lbUnit.SelectedItem).Tag.ToString();
                offer.Speed = ((ListBoxItem)lbClearingSpeed.SelectedItem).Tag.ToString();
                offer.Remark = this.tbRemark.Text;

                // These are filled from the quoting-side boxes for every Side; for offers other
                // than "Bid" the branch below overwrites them from the B-side boxes.
                offer.Opponent = this.tbjyy.Text;
                offer.Opponentbroker = this.tbBroker.Text;
                offer.Opponentbank = this.tbQuotingbanks.Text;

                offer.OfferDetails = _ralmetecBrokerBillOffer.OfferDetails;
                if (_ralmetecBrokerBillOffer.Side == "Bid")
                {
                    _ralmetecBrokerBillOffer.Bankcode = this.tbcollectbanks.Text;
                    _ralmetecBrokerBillOffer.Trader = this.tbjyyB.Text;
                    _ralmetecBrokerBillOffer.Brokername = this.tbBrokerB.Text;
                    _ralmetecBrokerBillOffer.Opponentbank = this.tbQuotingbanks.Text;
                    _ralmetecBrokerBillOffer.Opponent = this.tbjyy.Text;
                    _ralmetecBrokerBillOffer.Opponentbroker = this.tbBroker.Text;
                    // Counterparty text is "bank.trader", e.g. bank "ABC" and trader "T1" give
                    // "ABC.T1"; Bid fills CpOfr/BrokerO, other sides CpBid/BrokerB.
                    offer.CpOfr = this.tbQuotingbanks.Text + "." + this.tbjyy.Text;
                    offer.BrokerO = this.tbBroker.Text;

                }
                else
                {
                    _ralmetecBrokerBillOffer.Opponentbank = this.tbcollectbanks.Text;
                    _ralmetecBrokerBillOffer.Opponent = this.tbjyyB.Text;
                    _ralmetecBrokerBillOffer.Opponentbroker = this.tbBrokerB.Text;
                    _ralmetecBrokerBillOffer.Bankcode = this.tbQuotingbanks.Text;
                    _ralmetecBrokerBillOffer.Trader = this.tbjyy.Text;
                    _ralmetecBrokerBillOffer.Brokername = this.tbBroker.Text;
                    offer.CpBid = this.tbcollectbanks.Text + "." + this.tbjyyB.Text;
                    offer.BrokerB = this.tbBrokerB.Text;
                }

                // Detail quantities are scaled by 10000 on the copy that is sent, so a retried OK
                // starts again from the edited values. For example, "1.5" becomes "15000.0" and a
                // blank becomes "0". Non-numeric text throws and ends in the catch below, so
                // nothing is sent.
                offer = offer.Clone() as RalmetecBrokerBillOffer;
                if (offer.OfferDetails != null && offer.OfferDetails.Count > 0)
                {
                    foreach (RalmetecBrokerBillOfferdetail item in offer.OfferDetails)
                    {
                        item.Qty = string.IsNullOrWhiteSpace(item.Qty) ? ("0") : ((decimal.Parse(item.Qty) * 10000).ToString());
                    }
                }

                // msg gathers the labels of fields that fail to parse: quantity first, then price
                // after a comma. Empty fields are not checked and pass.
                string msg = "";
                decimal number;
                if (!string.IsNullOrEmpty(offer.Qty))
                {
                    if (!decimal.TryParse(offer.Qty, out number))
                    {
                        msg = "数量";
                    }
                }

                decimal price;
                if (!string.IsNullOrEmpty(offer.Price))
                {
                    if (!decimal.TryParse(offer.Price, out price))
                    {
                        if (!string.IsNullOrEmpty(msg))
                        {
                            msg += ",价格";
                        }
                        else
                        {
                            msg = "价格";
                        }
                    }
                }

                if (!string.IsNullOrEmpty(msg))
                {
                    // Window.GetWindow(this) yields this edit window, so the warning is owned by
                    // it; returning afterwards means nothing is sent.
                    this.Dispatcher.Invoke(() =>
                    {
                        SysWarnGUI ErrorWin = new SysWarnGUI();
                        Window parentWin = Window.GetWindow(this);
                        if (parentWin != null)
                        {
                            ErrorWin.Owner = parentWin;
                        }
                        ErrorWin.tbTitle.Text = "错误提示";
                        ErrorWin.tbMsg.Text = string.Format("{0}录入不正确", msg);
                        ErrorWin.ShowDialog();
                    });
                    return;
                }

                // The scaled clone is sent, while _ralmetecBrokerBillOffer keeps the unscaled
                // edits for a retry.
                BillOfferReply reply = RALMETEC.Bill.Plugin.Utils.BillCEDASvr.Instance.addOrUpdateOffer(offer);

                // Success is only an exact ordinal match of Code with "0000"; a null reply or any
                // other code shows a warning and keeps the window open.
                if (reply != null && "0000".Equals(reply.Code, StringComparison.Ordinal))
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        this.Close();
                    });
                }
                else
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        SysWarnGUI mm = new SysWarnGUI();
                        mm.tbTitle.Text = "错误提示";
                        if (reply != null)
                        {
                            mm.tbMsg.Text = string.Format("成交录入错误:{0}", reply.Msg);
                        }
                        else
                        {
                            mm.tbMsg.Text = string.Format("成交录入错误");
                        }
                        mm.ShowDialog();
                    });
                    
                }
            }
            catch (Exception ex)
            {
                // Any exception, including parse failures above, is only logged; no message is
                // shown and the window stays open.
                LogHelper.Error(ex.Message, ex);
            }
        }

     


        #endregion
       
        /// <summary>
        /// Also called with null arguments from the Enter handler, so neither argument is read.
        /// </summary>
        private void dgBrokerResult_MouseUp(object sender, MouseButtonEventArgs e)
        {
            DataRowView row = this.dgBrokerResult.SelectedItem as DataRowView;
            this.tbBrokerPop.IsOpen = false;
            if (row != null)
            {
                this.tbBroker.Text = row["AccountName"].ToString();
                this.tbBrokerPop.IsOpen = false;
            }
        }

        private void lbUnit_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {

        }


        /// <summary>
        /// Blank or whitespace text clears the grid and closes the popup. A search with results
        /// binds them as the grid's DataContext and preselects the first row, so Enter alone takes
        /// the top match.
        /// </summary>
        private void tbBroker_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!textChangeFlag) return;
            string crmCompany = this.tbBroker.Text.Trim();
            if (!string.IsNullOrEmpty(crmCompany))
            {
                brokerDT = CRMDataHandler.Instance.SearchBillBroker(crmCompany, 10);
                if (brokerDT.Rows.Count > 0)
                {
                    LogHelper.Info("SearchBillBroker count is " + brokerDT.Rows.Count.ToString());
                    dgBrokerResult.DataContext = brokerDT;
                    tbBrokerPop.IsOpen = true;
                    dgBrokerResult.SelectedIndex = 0;
                }
                else
                {
                    LogHelper.Info("SearchBillBroker count is null");
                    dgBrokerResult.DataContext = null;
                    tbBrokerPop.IsOpen = false;
                }
            }
            else
            {
                dgBrokerResult.DataContext = null;
                tbBrokerPop.IsOpen = false;
            }

        }

        /// <summary>
        /// Up and Down move the popup selection within the first and last row and scroll it into
        /// view. e.Handled is not set, so the key still reaches the text box.
        /// </summary>
        private void tbBroker_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Up)
            {
                if (dgBrokerResult.SelectedIndex > 0)
                {
                    dgBrokerResult.SelectedIndex--;
                }
                dgBrokerResult.ScrollIntoView(dgBrokerResult.SelectedItem);
            }
            else if (e.Key == Key.Down)
            {
                if (dgBrokerResult.SelectedIndex < dgBrokerResult.Items.Count - 1)
                {
                    dgBrokerResult.SelectedIndex++;
                }
                dgBrokerResult.ScrollIntoView(dgBrokerResult.SelectedItem);
            }
        }

        /// <summary>
        /// Only digits and dots pass. The text that would result is built by inserting the new
        /// input at the caret and must parse to a value from 1 to 100 without a leading "0". E.g.
        /// "9" plus "5" gives "95" (kept), "100" plus "0" gives "1000" (rejected), "0.5" is
        /// rejected by the leading zero, and "1." parses as 1, so "1.5" can be typed.
        /// </summary>
        private void tbNumber_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("^[0-9.]+$");
            e.Handled = !regex.IsMatch(e.Text);
            if (e.Handled)
            {
            }
            else
            {
                int MaxNum = 100;
                int MixNum = 1;
                decimal inputNum = 0;

                String strNextinput = tbNumber.Text.Trim();
                // The caret index is clamped because the trimmed text can be shorter than the
                // box's raw text.
                int iCurSel = Math.Min(tbNumber.SelectionStart, strNextinput.Length);
                strNextinput = strNextinput.Insert(iCurSel, e.Text);

                if (strNextinput.Substring(0, 1).Equals("0"))
                {
                    e.Handled = true;
                    return;
                }

                if (decimal.TryParse(strNextinput, out inputNum))
                {
                    if (inputNum > MaxNum || inputNum < MixNum)
                    {
                        e.Handled = true;
                    }
                }
                else
                {
                    e.Handled = true;
                    return;
                }
            }
        }


        private void tbQuotingbanks_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                if (OnDoubleClickChild != null)
                {
                    OnDoubleClickChild(true);
                }
            }
        }

        /// <summary>
        /// Enter takes the highlighted popup row when the popup is open, then moves focus to
        /// visTextTextBox. e.Handled = false lets the key keep routing.
        /// </summary>
        private void tbBroker_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                e.Handled = false;
                if (tbBrokerPop.IsOpen)
                {
                    dgBrokerResult_MouseUp(null, null);
                }
                this.visTextTextBox.Focus();
            }
        }

        /// <summary>
        /// Price input is only limited to digits and dots, with no range check; whether the whole
        /// text parses is checked in btnOk_Click.
        /// </summary>
        private void tbPrice_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("^[0-9.]+$");
            e.Handled = !regex.IsMatch(e.Text);
        }

        /// <summary>
        /// Lets the window be dragged from any part that does not handle the mouse-down itself.
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        /// <summary>
        /// Counterpart of tbBroker_KeyDown for the B-side broker box and its popup.
        /// </summary>
        private void tbBrokerB_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                e.Handled = false;
                if (tbBrokerBPop.IsOpen)
                {
                    dgBrokerBResult_MouseUp(null, null);
                }
                this.visTextTextBox.Focus();
            }
        }

        /// <summary>
        /// Counterpart of tbBroker_PreviewKeyDown for the B-side popup grid.
        /// </summary>
        private void tbBrokerB_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Up)
            {
                if (dgBrokerBResult.SelectedIndex > 0)
                {
                    dgBrokerBResult.SelectedIndex--;
                }
                dgBrokerBResult.ScrollIntoView(dgBrokerBResult.SelectedItem);
            }
            else if (e.Key == Key.Down)
            {
                if (dgBrokerBResult.SelectedIndex < dgBrokerBResult.Items.Count - 1)
                {
                    dgBrokerBResult.SelectedIndex++;
                }
                dgBrokerBResult.ScrollIntoView(dgBrokerBResult.SelectedItem);
            }
        }

        /// <summary>
        /// Counterpart of tbBroker_TextChanged for the B-side box; it writes to the same brokerDT
        /// field.
        /// </summary>
        private void tbBrokerB_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!textChangeFlag) return;
            string crmCompany = this.tbBrokerB.Text.Trim();
            if (!string.IsNullOrEmpty(crmCompany))
            {
                brokerDT = CRMDataHandler.Instance.SearchBillBroker(crmCompany, 10);
                if (brokerDT.Rows.Count > 0)
                {
                    LogHelper.Info("SearchBillBroker count is " + brokerDT.Rows.Count.ToString());
                    dgBrokerBResult.DataContext = brokerDT;
                    tbBrokerBPop.IsOpen = true;
                    dgBrokerBResult.SelectedIndex = 0;
                }
                else
                {
                    LogHelper.Info("SearchBillBroker count is null");
                    dgBrokerBResult.DataContext = null;
                    tbBrokerBPop.IsOpen = false;
                }
            }
            else
            {
                dgBrokerBResult.DataContext = null;
                tbBrokerBPop.IsOpen = false;
            }

        }

        /// <summary>
        /// Counterpart of dgBrokerResult_MouseUp. The second close covers the popup reopened by the
        /// search that setting tbBrokerB.Text sets off.
        /// </summary>
        private void dgBrokerBResult_MouseUp(object sender, MouseButtonEventArgs e)
        {
            DataRowView row = this.dgBrokerBResult.SelectedItem as DataRowView;
            this.tbBrokerBPop.IsOpen = false;
            if (row != null)
            {
                this.tbBrokerB.Text = row["AccountName"].ToString();
                this.tbBrokerBPop.IsOpen = false;
            }
        }
    }
}
