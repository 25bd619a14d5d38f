/*
 * A window that pages through historical deleted orders for a chosen date range and shows them in
 * a data grid. The two date pickers only edit the pending request and keep the range ordered; a
 * query runs only when the search button is pressed or the pager changes page. QueryOrder sends
 * the request on a background task, turns the reply into the bound collection, then updates the
 * pager and grid through the Dispatcher. The current page lives in the currentPage string, which
 * QueryOrder reads both when building the request and when refreshing the pager.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using RALMETEC.Broker.Plugin.Model;
using RALMETEC.Broker.Plugin.Utils;
using RALMETEC.Frame.Utils;
using RALMETEC.Broker.Plugin.UI.CustomUI;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using RALMETEC.Frame;

namespace RALMETEC.Broker.Plugin.OrderSearch
{
    /// <summary>
    /// OrderWin.xaml 的交互逻辑
    /// </summary>
    public partial class OrderWin : Window, INotifyPropertyChanged
    {
        #region 常量
        private const string _dateFormat = "yyyy-MM-dd";
        /// <summary>
        /// Rows per page, used both as the request page size and as the divisor for the page count.
        /// </summary>
        private const int PageSize = 40;
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// 成交数据监听集合
        /// </summary>
        public ObservableCollection<OrderDetailPo> OrderInfoModels
        {
            get
            {
                return orderInfoModels;
            }

            set
            {
                if (orderInfoModels != value)
                {
                    orderInfoModels = value;
                    NotifyPropertyChanged("OrderInfoModels");
                }
            }
        }
        private HisOrderRequestPo oldRequest = new HisOrderRequestPo
        {
            pageSize = PageSize,
            pageNum = 1,
            ownOrder = "N"
        };

        /// <summary>
        /// The request actually sent by QueryOrder; the date handlers and the pager write into it.
        /// </summary>
        private HisOrderRequestPo newRequest = new HisOrderRequestPo
        {
            pageSize = PageSize,
            pageNum = 1,
            ownOrder = "N"
        };
        private ObservableCollection<OrderDetailPo> orderInfoModels = new ObservableCollection<OrderDetailPo>();
        /// <summary>
        /// Kept as a string and converted with Convert.ToInt32 wherever a number is needed;
        /// resetting it to "1" makes the next query start from the first page.
        /// </summary>
        string currentPage = "1";
        private bool _isReflashRro = true;
        private bool _isReflashRTo = true;
        public OrderWin()
        {
            InitializeComponent();

            // Both pickers start on the server date, and the request dates are formatted as
            // yyyy-MM-dd from them, falling back to the local date if a picker is empty.
            dpFrom.SelectedDate = DateTimeEx.ServerTime;
            dpTo.SelectedDate = DateTimeEx.ServerTime;
            string toDate = DateTime.Today.ToString(_dateFormat);
            newRequest.startDate = oldRequest.startDate = dpFrom.SelectedDate == null ?
                toDate : dpFrom.SelectedDate.Value.ToString(_dateFormat);
            newRequest.endDate = oldRequest.endDate = dpTo.SelectedDate == null ?
                toDate : dpTo.SelectedDate.Value.ToString(_dateFormat);

            pageControl.FirstPage = 1;
            pageControl.LastPage = 1;
            QueryOrder();

            // The handlers are attached only after the pickers and pager have been set up, so the
            // setup above does not fire them.
            pageControl.CurrentPageChangeEvent += PageControl_CurrentPageChangeEvent;
            dpFrom.SelectedDateChanged += DpFrom_SelectedDateChanged;
            dpTo.SelectedDateChanged += DpTo_SelectedDateChanged;
        }

        /// <summary>
        /// If the end date moves before the start date, the start date is pulled to match. That
        /// assignment raises DpFrom_SelectedDateChanged, which also refreshes newRequest.startDate.
        /// </summary>
        private void DpTo_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            if(dpFrom.SelectedDate != null && dpTo.SelectedDate != null)
            {
                if (dpTo.SelectedDate.Value < dpFrom.SelectedDate.Value)
                {
                    _isReflashRro = false;
                    dpFrom.SelectedDate = dpTo.SelectedDate.Value;
                }
            }


            // Changing a date only resets the page and edits the request; no query is sent until
            // the search button is pressed.
            currentPage = "1";
            string toDate = DateTime.Today.ToString(_dateFormat);

            newRequest.endDate =
                dpTo.SelectedDate == null ? toDate : dpTo.SelectedDate.Value.ToString(_dateFormat);
        }

        /// <summary>
        /// Mirrors the end-date handler: a start date later than the end date pushes the end date
        /// forward, whose handler then updates newRequest.endDate.
        /// </summary>
        private void DpFrom_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            if (dpFrom.SelectedDate != null && dpTo.SelectedDate != null)
            {
                if (dpTo.SelectedDate.Value < dpFrom.SelectedDate.Value)
                {
                    _isReflashRTo = false;

                    dpTo.SelectedDate = dpFrom.SelectedDate.Value;
                }
            }

            currentPage = "1";
            string toDate = DateTime.Today.ToString(_dateFormat);

            newRequest.startDate =
                dpFrom.SelectedDate == null ? toDate : dpFrom.SelectedDate.Value.ToString(_dateFormat);
        }
        #region 其他方法

        /// <summary>
        /// 分页改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PageControl_CurrentPageChangeEvent(object sender, CurrentPageChangeEventArgs e)
        {
            // currentPage is what QueryOrder uses as the page number, because it overwrites
            // newRequest.pageNum from it.
            currentPage = pageControl.CurrentPage.ToString();
            int page = e.CurrentPage;
            newRequest.pageNum = page;
            pageControl.tb_CurrentPage.Text = Convert.ToInt32(currentPage).ToString();
            QueryOrder();
        }
        /// <summary>
        /// 窗体加载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OrderWin_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// 请求订单数据
        /// </summary>
        private void QueryOrder()
        {
            // The server call runs on a worker task so the window stays responsive; anything that
            // touches controls is marshalled back with Dispatcher.BeginInvoke.
            Task.Factory.StartNew(() =>
            {
                List<OrderDetailPo> dataTemp = new List<OrderDetailPo>();
                int count = 0;
                newRequest.pageNum = Convert.ToInt32(currentPage);
                newRequest.pageSize = PageSize;

                var replyPo = BrokerCEDAServer.Instance.QueryDeleteHisOrders(newRequest);
                // A reply counts as a hit only when it is non-null, its Code equals "0000" by
                // ordinal comparison and data holds at least one row; any other reply shows an
                // empty grid with a single page.
                if (replyPo != null && "0000".Equals(replyPo.Code, StringComparison.Ordinal) && replyPo.data != null && replyPo.data.Any())
                {
                    {
                        count = replyPo.total;
                        dataTemp = replyPo.data.ToList();

                        // The new collection is built on the worker task and the grid's
                        // DataContext is then pointed at it from the UI thread.
                        OrderInfoModels = new ObservableCollection<OrderDetailPo>(dataTemp);
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            waterMark.Width = wd_delOrder.ActualWidth + 120;
                            pageControl.FirstPage = 1;
                            pageControl.tb_CurrentPage.Text = Convert.ToInt32(currentPage).ToString();
                            // Ceiling of total rows over PageSize, with at least one page. For
                            // example, total 85 gives 85 / 40 = 2 with remainder 5, so 3 pages;
                            // total 80 gives exactly 2; total 0 gives 1.
                            pageControl.LastPage = count <= 0 ? 1 : (count % Convert.ToInt32(PageSize) == 0 ? count / Convert.ToInt32(PageSize) : (count / Convert.ToInt32(PageSize)) + 1);
                            pageControl.tb_PageCount.Text = pageControl.LastPage.ToString();

                            pageControl.RefalshPage();
                            dgRecords.Visibility = Visibility.Visible;
                            dgRecords.DataContext = OrderInfoModels;
                        }));
                    }
                }
                else
                {
                    // An empty collection clears the grid, and the pager is cut down to a single
                    // page.
                    OrderInfoModels = new ObservableCollection<OrderDetailPo>();
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        waterMark.Width = wd_delOrder.ActualWidth + 120;
                        oldRequest.pageNum = 1;
                        pageControl.tb_CurrentPage.Text = Convert.ToInt32(currentPage).ToString();
                        pageControl.LastPage = 1;
                        pageControl.RefalshPage();
                        dgRecords.Visibility = Visibility.Visible;
                        dgRecords.DataContext = OrderInfoModels;
                    }));
                }
            });
        }
        #endregion

        #region 界面事件
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        /// <summary>
        /// Holding the left button while moving over the background drags the window.
        /// </summary>
        private void BackGround_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }


        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Searching always starts again from page 1 using whatever dates the pickers have put
            // into newRequest.
            currentPage = "1";
            QueryOrder();
        }

        private void wd_delOrder_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The watermark is kept 120 units wider than the window's actual width, matching the
            // same calculation made after each query.
            waterMark.Width = wd_delOrder.ActualWidth + 120;
        }
        #endregion 
    }
}
