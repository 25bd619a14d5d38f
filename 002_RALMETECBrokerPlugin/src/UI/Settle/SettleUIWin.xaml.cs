/*
 * A dialog that edits both sides of an order's settlement term, with one SettleUI per side and an
 * exchange checkbox (cbExchange). SetValue fills both controls from an order. Each control's
 * OnSettleChange lets the checkbox be used only while the two terms agree or one is empty. OK, or
 * the Enter key, joins both sides into one SettlementPo, raises OnSettyleChange and closes.
 */
using RALMETEC.Broker.Plugin.Model;
using RALMETEC.Broker.Plugin.Utils;
using System;
using System.Windows;
using System.Windows.Input;

namespace RALMETEC.Broker.Plugin.UI.Settle
{
    /// <summary>
    /// SettleUIWin.xaml 的交互逻辑
    /// </summary>
    public partial class SettleUIWin : Window
    {
        public SettleUIWin()
        {
            InitializeComponent();
            // Both controls report to the same handler; it reads both sides again and ignores the
            // arguments.
            settleOfr.OnSettleChange += SettleOfr_OnSettleChange;
            settleBid.OnSettleChange += SettleOfr_OnSettleChange;
        }
        private void SettleOfr_OnSettleChange(bool idBid, string settle)
        {
            SettlementPo bid = settleBid.GetSettle();
            SettlementPo ofr = settleOfr.GetSettle();
            // The checkbox is unchecked and disabled only when both sides have a term and the
            // terms differ.
            if (!string.IsNullOrEmpty(bid.Settle) && !string.IsNullOrEmpty(ofr.Settle) && !bid.Settle.Equals(ofr.Settle))
            {
                cbExchange.IsChecked = false;
                cbExchange.IsEnabled = false;
            }
            else
            {
                cbExchange.IsEnabled = true;
            }

        }
        /// <summary>
        /// The display term is computed with remarks emptied; the saved value is put back right
        /// after.
        /// </summary>
        public void SetValue(OrderDetailPo orderDetailPo)
        {
            string sideBid = "+1";
            string sideOfr = "+1";
            string remarks = orderDetailPo.remarks;
            orderDetailPo.remarks = string.Empty;
            string side = OrderHelper.TodayReceipt(orderDetailPo) ? OrderHelper.GetHistoryDisplaySettle(orderDetailPo) : OrderHelper.GetDisplaySettleForMain(orderDetailPo);
            orderDetailPo.remarks = remarks;
            // A term "A/B" gives A to the offer side and B to the bid side; a single part is used
            // for both; an empty term leaves both at "+1".
            string[] sides = side.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
            if (sides != null)
            {
                if (sides.Length > 1)
                {
                    sideOfr = sides[0];
                    sideBid = sides[1];
                }
                else if (sides.Length == 1)
                {
                    sideBid = sideOfr = sides[0];
                }
            }
            // This model, named bid, has IsBid false and the second date pair, and goes to
            // settleOfr; the one named ofr goes to settleBid.
            SettlementPo bid = new SettlementPo
            {
                IsBid = false,
                Settle = sideOfr,
                SettlementDate = ChangeDateStr(orderDetailPo.settlementdate2),
                TradeDate = ChangeDateStr(orderDetailPo.dealdate2)
            };

            SettlementPo ofr = new SettlementPo
            {
                IsBid = true,
                Settle = sideBid,
                SettlementDate = ChangeDateStr(orderDetailPo.settlementdate),
                TradeDate = ChangeDateStr(orderDetailPo.dealdate)
            };
            bool isToday = OrderHelper.TodayReceipt(orderDetailPo);
            // TodayReceipt is passed as the history flag, so a today-receipt order opens with the
            // term lists disabled.
            settleOfr.Init(bid, isToday);
            settleBid.Init(ofr, isToday);
            if (!string.IsNullOrEmpty(remarks))
            {
                cbExchange.IsEnabled = true;
                cbExchange.IsChecked = true;
            }
            else
            {
                // With no remarks and differing sides the checkbox is disabled and its checked
                // state left unchanged.
                if (!sideBid.Equals(sideOfr))
                {
                    cbExchange.IsEnabled = false;
                }
                else
                {
                    cbExchange.IsEnabled = true;
                    cbExchange.IsChecked = false;
                }
            }
        }
        /// <summary>
        /// Strings longer than seven characters get dashes at positions 4 and 7; empty or shorter
        /// ones come back unchanged.
        /// </summary>
        string ChangeDateStr(string date)
        {
            if (!string.IsNullOrEmpty(date) && date.Length > 7)
            {
                date = date.Insert(4, "-").Insert(7, "-");
            }
            return date;
        }
        public event Action<object, SettlementPo> OnSettyleChange;
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            SettlementPo settlement = new SettlementPo();
            SettlementPo bid = settleBid.GetSettle();
            SettlementPo ofr = settleOfr.GetSettle();
            // Offer values come from settleOfr's plain fields; bid values come from settleBid's
            // Bid fields, which GetSettle fills because that control's Init got IsBid true.
            settlement.Settle = ofr.Settle;
            settlement.TradeDate = ofr.TradeDate;
            settlement.SettlementDate = ofr.SettlementDate;
            settlement.BidSettle = bid.Settle;
            settlement.BidTradeDate = bid.BidTradeDate;
            settlement.BidSettlementDate = bid.BidSettlementDate;
            if (cbExchange.IsChecked != null && cbExchange.IsChecked == true)
            {
                // When checked, Remarks carries the checkbox's own content text.
                settlement.Remarks = cbExchange.Content.ToString();
            }
            else
            {
                settlement.Remarks = string.Empty;
            }
            OnSettyleChange?.Invoke(this, settlement);
            Close();
        }

        private void SettleUIWin_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                this.DragMove();
            }
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Enter runs the OK path with null arguments, so the dialog also closes.
                btnOK_Click(null, null);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
