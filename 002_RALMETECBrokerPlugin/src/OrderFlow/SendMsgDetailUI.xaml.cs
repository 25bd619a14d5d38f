/*
 * Hosts editors for an order's amount and price, and reports edits through the AmountChanged and
 * PriceChanged events. The amount is held in raw units but shown in thousands, so a stored 3000
 * displays as "3". The plus and minus buttons and typed values are kept within MinAmount and
 * MaxAmount. Input filters limit what may be typed, and pasting is refused in both boxes. On load
 * the fields are filled from orderDetailPo, or editing is disabled when it has no quantity.
 */
using RALMETEC.Broker.Plugin.Model;
using RALMETEC.Common.Helpers;
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RALMETEC.Broker.Plugin.OrderFlow
{
    /// <summary>
    /// SendMsgDetailUI.xaml 的交互逻辑
    /// </summary>
    public partial class SendMsgDetailUI : UserControl
    {
        #region 数据
        public OrderDetailPo orderDetailPo { get; set; }
        /// <summary>
        /// Only its default of zero is used here, and amounts must stay strictly above it.
        /// </summary>
        private decimal MinAmount;
        private decimal maxAmount = decimal.MaxValue;
        /// <summary>
        /// Setting it re-evaluates the buttons right away, so a new limit disables plus as soon as
        /// one more step would pass it.
        /// </summary>
        public decimal MaxAmount
        {
            get { return maxAmount; }
            set
            {
                maxAmount = value;
                SetButtonEnable();
            }
        }
        private decimal amount;
        /// <summary>
        /// Step size and display divisor: one button press moves 1000 raw units, and the text box
        /// shows the amount divided by it.
        /// </summary>
        public decimal AmountUnit
        {
            get
            { return 1000M; }
        }
        public event Action<decimal> AmountChanged;
        public event Action<decimal> PriceChanged;
        public bool isEmpty
        {
            get
            {
                return string.IsNullOrWhiteSpace(tbAmount.Text);
            }
        }
        private void AmountChange()
        {
            AmountChanged?.Invoke(amount);
        }
        private void PriceChange(decimal newPrice)
        {
            PriceChanged?.Invoke(newPrice);
        }
        /// <summary>
        /// The text box is only rewritten when it lacks focus, so a value the user is still typing
        /// is not overwritten. Dispatcher.Invoke lets this setter run from a non-UI thread.
        /// </summary>
        public decimal Amount
        {
            get { return amount; }
            set
            {
                amount = value;
                if (!tbAmount.IsFocused)
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        tbAmount.Text = (amount / AmountUnit).ToString() ?? "";
                    });
                }
                SetButtonEnable();
            }
        }
        /// <summary>
        /// Minus stays enabled only while one step down stays above MinAmount, so with MinAmount 0
        /// an amount of 1000 cannot be lowered to zero.
        /// </summary>
        private void SetButtonEnable()
        {
            this.Dispatcher.Invoke(() =>
            {
                btnAdd.IsEnabled = (amount + AmountUnit) <= MaxAmount;
                btnSubtraction.IsEnabled = (amount - AmountUnit) > MinAmount;
            });
        }
        #endregion

        public SendMsgDetailUI()
        {
            InitializeComponent();
            DataObject.AddPastingHandler(tbAmount, OnPaste);
            DataObject.AddPastingHandler(tbPrice, OnPaste);
        }

        /// <summary>
        /// The event is raised only when the step is taken, so a refused click notifies no one.
        /// </summary>
        private void btnSubtraction_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if((Amount - AmountUnit) > MinAmount)
            {
                Amount -= AmountUnit;
                AmountChange();
            }
        }

        private void btnAdd_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if ((Amount + AmountUnit) <= MaxAmount)
            {
                Amount += AmountUnit;
                AmountChange();
            }
        }
        #region UI事件

        /// <summary>
        /// Only typing by the user is handled, because setter writes happen while unfocused. A
        /// typed "5" becomes 5000 if it lies in (MinAmount, MaxAmount]. Otherwise the old value is
        /// put back and the caret moved to the end. Text that does not parse is left as typed.
        /// </summary>
        private void tbAmount_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (tbAmount.IsFocused)
            {
                if (decimal.TryParse(tbAmount.Text, out decimal amount))
                {
                    if ((amount * AmountUnit) <= MaxAmount && (amount * AmountUnit) > MinAmount)
                    {
                        Amount = (amount * AmountUnit);
                        AmountChange();
                    }
                    else
                    {
                        tbAmount.Text = (Amount / AmountUnit).ToString() ?? "";
                        tbAmount.Select(tbAmount.Text.Length, 0);
                    }

                }
            }
        }

        private void tbPrice_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (tbPrice.IsFocused)
            {
                if (decimal.TryParse(tbPrice.Text, out decimal c))
                {
                    PriceChange(c);
                }
            }
        }

        /// <summary>
        /// Accepts input ending in a digit, or a single dot when none is present yet.
        /// </summary>
        private void tbPrice_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            bool bDot = false;
            if (".".Equals(e.Text) && !((TextBox)sender).Text.Contains("."))
                bDot = true;
            var previousInputIsDigit = Char.IsDigit(e.Text, e.Text.Length - 1); //Users might be forcing text as well, like entering multiple characters all at once
            if (!(previousInputIsDigit || bDot))
            {
                e.Handled = true;
            }

            // Once more than three digits follow the dot, further typing after the dot is refused
            // unless a selection would replace text.
            if (tbPrice.Text.Contains("."))
            {
                string[] tmpSplit = tbPrice.Text.Split('.');  //validate for number after decimal point
                if (tmpSplit.Length == 2 && tmpSplit[1].Length > 3 && tbPrice.SelectionStart > tbPrice.Text.IndexOf('.') && tbPrice.SelectionLength == 0)
                {
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Input must be digits starting with 1-9. A lone "0" is accepted only when the caret is
        /// past the start, which prevents a leading zero.
        /// </summary>
        private void tbAmount_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("^[1-9]\\d*$"); //正则表达式
            if (!regex.IsMatch(e.Text))
            {
                if ("0".Equals(e.Text) && tbAmount.SelectionStart > 0)
                {
                    e.Handled = false;
                }
                else
                {
                    e.Handled = true;
                }
            }
            else
            {
                e.Handled = false;
            }
        }

        /// <summary>
        /// Pasting is cancelled so that text cannot bypass the input filters.
        /// </summary>
        private void OnPaste(object sender, DataObjectPastingEventArgs e)
        {
            e.CancelCommand();
            e.Handled = true;
        }

        /// <summary>
        /// Space is stopped at key level, in addition to the text-input filter.
        /// </summary>
        private void tbAmount_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                e.Handled = true;
            }
        }
        #endregion

        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (orderDetailPo != null)
            {
                tbTraderB.Text = orderDetailPo.TraderBInfo;
                // qty goes through the Amount setter, so its raw value is shown divided by 1000.
                if (orderDetailPo.qty.HasValue && orderDetailPo.qty.Value != decimal.Zero)
                {
                    Amount = orderDetailPo.qty.Value;
                    tbPrice.Text = orderDetailPo.price.ToString() ?? "";
                }
                else
                {
                    // With no usable quantity, both boxes show zero and every editing control is
                    // turned off.
                    tbAmount.Text = "0";
                    tbPrice.Text = "0";
                    tbAmount.IsEnabled = false;
                    tbPrice.IsEnabled = false;
                    btnAdd.IsEnabled = false;
                    btnSubtraction.IsEnabled = false;
                }
                tbrQuotePrice.Text = orderDetailPo.inf3;
                tbrQuoteQty.Text = orderDetailPo.quoteqty.ToString() ?? "";
                tbrSettle.Text = orderDetailPo.SettleDisplay;
                // Internal quotes get the scbActualPrice brush at full opacity, and others get the
                // default brush at half opacity.
                if (orderDetailPo.IsInternalQuote)
                {
                    tbrQuotePrice.Foreground = (System.Windows.Media.Brush)FindResource("scbActualPrice");
                    tbrQuotePrice.Opacity = 1;
                }
                else
                {
                    tbrQuotePrice.Foreground = (System.Windows.Media.Brush)FindResource("scbDefault");
                    tbrQuotePrice.Opacity = 0.5;
                }
                // Listeners receive the loaded amount, which is zero when qty was missing.
                AmountChange();
            }
        }
    }
}
