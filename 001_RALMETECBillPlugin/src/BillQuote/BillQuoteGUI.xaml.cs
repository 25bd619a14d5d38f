using RALMETEC.Bill.Plugin.Bill;
using RALMETEC.Bill.Plugin.Model;
using RALMETEC.Bill.Plugin.Utils;
using RALMETEC.Bill.Plugin.View;
using RALMETEC.Frame.UI;
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace RALMETEC.Bill.Plugin.BillQuote
{
    /// <summary>
    /// 报价: the open offers of the live book, searched through BillOfferHandler.searchBillOffer
    /// with the board's filters and searched again on each offer push. It opens quote entry (new
    /// and edit), the inquiry on an offer, the offer's picture and the settings.
    /// </summary>
    public partial class BillQuoteGUI : UserControl
    {
        public string Title => "报价";

        public BillQuoteGUI()
        {
            InitializeComponent();
            // Month, quarter and other maturity tags: the Month column holds their labels.
            foreach (var tag in BillOfferHandler.Instance.monthUpperDic)
            {
                lbMonth.Items.Add(new ListBoxItem { Content = tag.Value, Tag = tag.Key });
            }
            elseDate.cbStar.Content = "到期区间";
            elseDate.cbStar.Click += Filter_Changed;
            elseDate.tbStar.TextChanged += Filter_Changed;
            elseDate.btnTips.Content = "?";
            elseDate.btnTips.ToolTip = "格式: 2025-03-01至2025-05-31";
            BillOfferHandler.Instance.OnOffer += dt => Dispatcher.BeginInvoke(new Action(Search));
            // The board is the plug-in's first tab: it loads the book when the plug-in starts.
            ThreadPool.QueueUserWorkItem(o =>
            {
                BillOfferHandler.Instance.Load();
                LoadData(0);
            });
        }

        /// <summary>Searches again after delay milliseconds.</summary>
        public void LoadData(int delay)
        {
            ThreadPool.QueueUserWorkItem(o =>
            {
                if (delay > 0)
                {
                    Thread.Sleep(delay);
                }
                Dispatcher.Invoke(new Action(Search));
            });
        }

        private void Filter_Changed(object sender, RoutedEventArgs e)
        {
            Search();
        }

        private static string[] Tags(ListBox list)
        {
            return list.SelectedItems.Count == 0 ? null : list.SelectedItems.Cast<ListBoxItem>().Select(i => i.Tag.ToString()).ToArray();
        }

        private void Search()
        {
            ListBoxItem[] months = lbMonth.SelectedItems.Cast<ListBoxItem>().ToArray();
            searchOfferPo po = new searchOfferPo
            {
                Side = string.Join(",", new[] { cbBid, cbOfr }.Where(c => c.IsChecked == true).Select(c => "'" + c.Content + "'")),
                priority = cbPriority.IsChecked == true,
                mybroker = cbMyBroker.IsChecked == true,
                Quotingbank = tbQuotingbank.Text.Trim().Replace("'", ""),
                Broker = tbBroker.Text.Trim(),
                Acceptbank = Tags(lbAcceptingBank),
                Directbank = Tags(lbDirectBank),
                Maturitydate = string.Join(",", months.Select(i => i.Content)),
                Maturitydate2 = string.Join(",", months.Select(i => i.Tag))
            };
            string[] window = elseDate.tbStar.Text.Split('至');
            DateTime start, end;
            if (elseDate.cbStar.IsChecked == true && window.Length == 2 && DateTime.TryParse(window[0], out start) && DateTime.TryParse(window[1], out end))
            {
                po.StartDate = start;
                po.EndDate = end;
            }
            string selected = (dgOffer.SelectedItem as DataRowView)?["Id"].ToString();
            DataView offers = BillOfferHandler.Instance.searchBillOffer(po).DefaultView;
            dgOffer.ItemsSource = offers;
            dgOffer.SelectedItem = offers.Cast<DataRowView>().FirstOrDefault(r => r["Id"].ToString() == selected);
        }

        /// <summary>The selected offer with its open bills, as the windows take it.</summary>
        private RalmetecBrokerBillOffer SelectedOffer()
        {
            DataRowView row = dgOffer.SelectedItem as DataRowView;
            if (row == null)
            {
                return null;
            }
            RalmetecBrokerBillOffer offer = RalmetecDao.Fill(new RalmetecBrokerBillOffer(), row.Row);
            offer.PriceNum = offer.Price;
            offer.OfferDetails = new ObservableCollection<RalmetecBrokerBillOfferdetail>(BillOfferHandler.Instance.QueryDetails(offer.Id, "0")
                .Rows.Cast<DataRow>().Select(r => RalmetecDao.Fill(new RalmetecBrokerBillOfferdetail(), r)));
            return offer;
        }

        /// <summary>The host's warning box over the window of owner.</summary>
        internal static void Warn(DependencyObject owner, string msg)
        {
            SysWarnGUI warn = new SysWarnGUI();
            warn.Owner = Window.GetWindow(owner);
            warn.tbTitle.Text = "提示";
            warn.tbMsg.Text = msg;
            warn.ShowDialog();
        }

        /// <summary>Quote entry: action "0" for a new quote, "1" to edit the offer.</summary>
        private void OpenInput(string action, RalmetecBrokerBillOffer offer)
        {
            bool isNew;
            InputUI input = InputUI.CreateInstrance(out isNew);
            input.Action = action;
            input.UpdateOffer = offer;
            if (!isNew)
            {
                // The shown window is refreshed again, now with this action and offer.
                InputUI.CreateInstrance(out isNew);
            }
            input.Show();
            input.Activate();
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            OpenInput("0", new RalmetecBrokerBillOffer());
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            RalmetecBrokerBillOffer offer = SelectedOffer();
            if (offer != null)
            {
                OpenInput("1", offer);
            }
        }

        private void btnInquiry_Click(object sender, RoutedEventArgs e)
        {
            RalmetecBrokerBillOffer offer = SelectedOffer();
            if (offer != null)
            {
                OpenMatching(offer);
            }
        }

        private void dgOffer_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            btnInquiry_Click(sender, e);
        }

        /// <summary>
        /// The inquiry on an offer: the bill store's view in add mode, its filters preset from the
        /// offer's bank classes and maturities.
        /// </summary>
        private void OpenMatching(RalmetecBrokerBillOffer offer)
        {
            BillDetailsGUI bills = new BillDetailsGUI
            {
                BidId = offer.Id,
                AcceptingBank = offer.Acceptbank,
                DirectBank = offer.Directbank,
                EndDate = offer.Maturitydate,
                BtnAddVisibility = Visibility.Visible
            };
            MatchingWin matching = new MatchingWin(bills, offer);
            // MatchingWin takes one off the count when it closes.
            BillOfferHandler.Instance.WinOpenCount++;
            matching.Show();
        }

        /// <summary>The offer's picture: gzip-compressed image bytes in Base64, as quote entry stores it.</summary>
        private void btnPicture_Click(object sender, RoutedEventArgs e)
        {
            RalmetecBrokerBillOffer offer = SelectedOffer();
            if (offer == null || string.IsNullOrEmpty(offer.Picture))
            {
                Warn(this, "该报价没有图片");
                return;
            }
            MemoryStream image = new MemoryStream();
            using (GZipStream zip = new GZipStream(new MemoryStream(Convert.FromBase64String(offer.Picture)), CompressionMode.Decompress))
            {
                zip.CopyTo(image);
            }
            image.Position = 0;
            BitmapImage bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.StreamSource = image;
            bitmap.EndInit();
            PictureShowWin picture = new PictureShowWin(bitmap);
            picture.Owner = Window.GetWindow(this);
            picture.Show();
        }

        private void btnSet_Click(object sender, RoutedEventArgs e)
        {
            SetWin set = new SetWin();
            set.Owner = Window.GetWindow(this);
            set.ShowDialog();
        }
    }
}
