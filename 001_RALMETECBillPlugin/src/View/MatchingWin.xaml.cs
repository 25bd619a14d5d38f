/*
 * Shows one broker bill offer in a window the user can drag with the left mouse button. The
 * constructor stores the offer and places a separate display object in Billcontent, and the load
 * handler copies the offer's fields into the text boxes. The reservation and deal buttons each
 * open a modal dialog on the same offer. Closing the window lowers a shared counter on
 * BillOfferHandler.
 */
using RALMETEC.Bill.Plugin.Model;
using RALMETEC.Bill.Plugin.Utils;
using System;
using System.Windows;
using System.Windows.Input;

namespace RALMETEC.Bill.Plugin.View
{
    /// <summary>
    /// MatchingWin.xaml 的交互逻辑
    /// </summary>
    public partial class MatchingWin : Window
    {
        /// <summary>
        /// The constructor replaces this default with the caller's offer, which the load handler
        /// and both dialogs then read.
        /// </summary>
        private RalmetecBrokerBillOffer brokerBillOffer = new RalmetecBrokerBillOffer();
        public MatchingWin(object obj, RalmetecBrokerBillOffer ralmetec)
        {
            this.InitializeComponent();
            this.MouseLeftButtonDown += MatchingWin_MouseLeftButtonDown;
            this.brokerBillOffer = ralmetec;
            // The passed object is shown as-is and is separate from the offer fields filled in on
            // load.
            Billcontent.Content = obj;
        }

        private void MatchingWin_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove requires the left button to be held, which this event guarantees.
            this.DragMove();
        }

        private void btnCloseWin_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Lowers the shared BillOfferHandler.Instance.WinOpenCount by one for each window that
            // closes.
            BillOfferHandler.Instance.WinOpenCount--;

        }

        /// <summary>
        /// 询价窗口加载初始方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            txtcdh.Text = this.brokerBillOffer.AcceptbankName;
            txtzth.Text = this.brokerBillOffer.DirectbankName;
            txtdq.Text = this.brokerBillOffer.Maturitydate;
            // A blank or whitespace price, such as " ", displays "--", and the next check then
            // collapses tbuitp.
            txtprice.Text = string.IsNullOrWhiteSpace(this.brokerBillOffer.PriceNum) ? "--" : this.brokerBillOffer.PriceNum;
            if (string.IsNullOrWhiteSpace(this.brokerBillOffer.PriceNum))
            {
                this.tbuitp.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                this.tbuitp.Visibility = System.Windows.Visibility.Visible;
            }
            txtnum.Text = this.brokerBillOffer.QtyUnit;
            txtbroker.Text = this.brokerBillOffer.Brokername;
            txtbjh.Text = this.brokerBillOffer.Bankcode;
            //优先权标记
            this.imgTraderB.Visibility = brokerBillOffer.Priority == "1" ? Visibility.Visible : Visibility.Collapsed;

        }

        /// <summary>
        /// 预约按钮点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btReservation_Click(object sender, RoutedEventArgs e)
        {
            MyReservationWin myReservationWin = new MyReservationWin(this.brokerBillOffer);
            // ShowDialog blocks until the reservation window closes.
            myReservationWin.ShowDialog();
        }

        /// <summary>
        /// 成交按钮点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btClinch_Click(object sender, RoutedEventArgs e)
        {
            // Only the offer is passed, with null as the second argument.
            ClinchADealTheEntryWin clinchADealTheEntryWin = new ClinchADealTheEntryWin(this.brokerBillOffer, null);
            clinchADealTheEntryWin.ShowDialog();
        }
    }
}
