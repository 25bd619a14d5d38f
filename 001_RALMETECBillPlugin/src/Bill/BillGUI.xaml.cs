/*
 * Shows bill offers in three DataGrids (default, transaction, deleted) and reloads them when the
 * control loads, when an offer event arrives, or when the MQ connection comes back.
 * UserControl_Initialized gives each of the three search objects its own Status, and refreshData
 * passes the matching one to QueryOfferDetails for whichever radio button is checked. LoadData
 * resets the radio button, tab and buttons on the UI thread before calling refreshData, optionally
 * after a delay on a pool thread. refreshData runs the offer query on a pool thread, then switches
 * to the dispatcher to query details, convert rows with toOfferPo and rebind the grid. The
 * collection fields are shared between those threads.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using RALMETEC.Bill.Plugin.Model;
using RALMETEC.Bill.Plugin.Utils;
using RALMETEC.Frame.Utils;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using RALMETEC.Bill.Plugin.CommonControl;
using System.Collections.ObjectModel;

namespace RALMETEC.Bill.Plugin.Bill
{
    /// <summary>
    /// BillGUI.xaml 的交互逻辑
    /// </summary>
    public partial class BillGUI : System.Windows.Controls.UserControl
    {
        #region 属性
        /// <summary>
        /// 订单ID
        /// </summary>
        private string offerid;
        /// <summary>
        /// 默认列表搜索参数
        /// </summary>
        private searchOfferDetailsPo Defaultpo = new searchOfferDetailsPo();
        /// <summary>
        /// 交易列表搜索参数
        /// </summary>
        private searchOfferDetailsPo Transpo = new searchOfferDetailsPo();
        /// <summary>
        /// 删除列表搜索参数
        /// </summary>
        private searchOfferDetailsPo Deletepo = new searchOfferDetailsPo();
        #region 导出相关变量
        /// <summary>
        /// 导出excel名称
        /// </summary>
        private string excelName = "";
        #endregion
        /// <summary>
        /// 公共列表集合
        /// </summary>
        private Dictionary<string, CommonDataGrid> commonDataGridDic = new Dictionary<string, CommonDataGrid>();
        /// <summary>
        /// 包含订单的列表
        /// </summary>
        private List<RalmetecBrokerBillOffer> ralmetecBrokerBillOffer = new List<RalmetecBrokerBillOffer>();
        /// <summary>
        /// 默认列表数据集合
        /// </summary>
        private List<RalmetecBrokerBillOffer> DefaultList = new List<RalmetecBrokerBillOffer>();
        /// <summary>
        /// 交易列表数据集合
        /// </summary>
        private List<RalmetecBrokerBillOffer> Translist = new List<RalmetecBrokerBillOffer>();
        /// <summary>
        /// 删除列表数据集合
        /// </summary>
        private List<RalmetecBrokerBillOffer> Deletelist = new List<RalmetecBrokerBillOffer>();
        /// <summary>
        /// 默认列表数据集合
        /// </summary>
        private ObservableCollection<RalmetecBrokerBillOffer> DefaultOfferList = new ObservableCollection<RalmetecBrokerBillOffer>();
        /// <summary>
        /// 默认列表数据集合
        /// </summary>
        private Dictionary<string, RalmetecBrokerBillOffer> DefaultOfferDic = new Dictionary<string, RalmetecBrokerBillOffer>();
        /// <summary>
        /// 旧默认列表数据集合
        /// </summary>
        private Dictionary<string, RalmetecBrokerBillOffer> OldDefaultOfferDic = new Dictionary<string, RalmetecBrokerBillOffer>();
        /// <summary>
        /// 旧默认明细列表集合
        /// </summary>
        private Dictionary<string, RalmetecBrokerBillOfferdetail> OldDefaultDetailsDic = new Dictionary<string, RalmetecBrokerBillOfferdetail>();
        /// <summary>
        /// 交易列表数据集合
        /// </summary>
        private ObservableCollection<RalmetecBrokerBillOffer> TransOfferList = new ObservableCollection<RalmetecBrokerBillOffer>();
        /// <summary>
        /// 交易列表数据集合
        /// </summary>
        private Dictionary<string, RalmetecBrokerBillOffer> TransOfferDic = new Dictionary<string, RalmetecBrokerBillOffer>();
        /// <summary>
        /// 删除列表数据集合
        /// </summary>
        private ObservableCollection<RalmetecBrokerBillOffer> DeleteOfferList = new ObservableCollection<RalmetecBrokerBillOffer>();
        /// <summary>
        /// 删除列表数据集合
        /// </summary>
        private Dictionary<string, RalmetecBrokerBillOffer> DeleteOfferDic = new Dictionary<string, RalmetecBrokerBillOffer>();
        /// <summary>
        /// 旧交易列表数据集合
        /// </summary>
        private Dictionary<string, RalmetecBrokerBillOffer> OldTransOfferDic = new Dictionary<string, RalmetecBrokerBillOffer>();
        /// <summary>
        /// 旧交易列表明细数据集合
        /// </summary>
        private Dictionary<string, RalmetecBrokerBillOfferdetail> OldTransDetailsDic = new Dictionary<string, RalmetecBrokerBillOfferdetail>();
        /// <summary>
        /// 旧删除列表数据集合
        /// </summary>
        private Dictionary<string, RalmetecBrokerBillOffer> OldDeleteOfferDic = new Dictionary<string, RalmetecBrokerBillOffer>();
        /// <summary>
        /// 旧删除列表数据集合
        /// </summary>
        private Dictionary<string, RalmetecBrokerBillOfferdetail> OldDeleteDetailsDic = new Dictionary<string, RalmetecBrokerBillOfferdetail>();
        /// <summary>
        /// 列表复选框集合
        /// </summary>
        private Dictionary<string, System.Windows.Controls.CheckBox> headCheckBoxDic = new Dictionary<string, System.Windows.Controls.CheckBox>();
        /// <summary>
        /// 默认列表父子节点中钞数
        /// </summary>
        private Dictionary<string, decimal> draweeSumQty = new Dictionary<string, decimal>();
        /// <summary>
        /// 交易列表父子节点中钞数
        /// </summary>
        private Dictionary<string, decimal> TransdraweeSumQty = new Dictionary<string, decimal>();
        /// <summary>
        /// 删除列表父子节点中钞数
        /// </summary>
        private Dictionary<string, decimal> DeletedraweeSumQty = new Dictionary<string, decimal>();
        /// <summary>
        /// 默认列表中钞调整列表
        /// </summary>
        private Dictionary<string, RalmetecBrokerBillOfferdetail> DraweeSumListDic = new Dictionary<string, RalmetecBrokerBillOfferdetail>();
        /// <summary>
        /// 交易列表中钞调整列表
        /// </summary>
        private Dictionary<string, RalmetecBrokerBillOfferdetail> TransDraweeSumListDic = new Dictionary<string, RalmetecBrokerBillOfferdetail>();
        /// <summary>
        /// 删除列表中钞调整列表
        /// </summary>
        private Dictionary<string, RalmetecBrokerBillOfferdetail> DeleteDraweeSumListDic = new Dictionary<string, RalmetecBrokerBillOfferdetail>();
        /// <summary>
        /// 默认列表中钞调整列表
        /// </summary>
        private List<RalmetecBrokerBillOfferdetail> DraweeSumList = new List<RalmetecBrokerBillOfferdetail>();
        /// <summary>
        /// 交易列表中钞调整列表
        /// </summary>
        private List<RalmetecBrokerBillOfferdetail> TransDraweeSumList = new List<RalmetecBrokerBillOfferdetail>();
        /// <summary>
        /// 删除列表中钞调整列表
        /// </summary>
        private List<RalmetecBrokerBillOfferdetail> DeleteDraweeSumList = new List<RalmetecBrokerBillOfferdetail>();
        /// <summary>
        /// 二级列表复选框
        /// </summary>
        private System.Windows.Controls.CheckBox headerCheckBox;
        /// <summary>
        /// 二级列表
        /// </summary>
        private DataGrid dgView2;
        /// <summary>
        /// 日期转换
        /// </summary>
        private DateTimeFormatInfo dtFormat = new DateTimeFormatInfo();
        /// <summary>
        /// 勾选保留金额变动屏蔽位 true  屏蔽
        /// </summary>
        private bool shieldHeaderCheck = false;
        /// <summary>
        /// 勾选保留金额变动屏蔽位 true  屏蔽
        /// </summary>
        private bool shieldCellCheck = false;
        /// <summary>
        /// 按钮删除的订单
        /// </summary>
        private List<RalmetecBrokerBillOffer> btnDeleteList = new List<RalmetecBrokerBillOffer>();
        /// <summary>
        /// 按钮成交的订单
        /// </summary>
        private List<RalmetecBrokerBillOffer> btnDeallist = new List<RalmetecBrokerBillOffer>();
        /// <summary>
        /// 回退列表
        /// </summary>
        private List<RalmetecBrokerBillOffer> backOfferList = new List<RalmetecBrokerBillOffer>();
        /// <summary>
        /// 查询-成交状态
        /// </summary>
        private bool status = false;
        /// <summary>
        /// 转交易列表明细第一次弹框点击否文本框顺序
        /// </summary>
        Regex rg = new Regex(@"[一-龥a-zA-Z0-9\s]");
        /// <summary>
        /// 文本框顺序调整
        /// </summary>     
        private bool TextChangeFlag = true;
        /// <summary>
        /// 直取行列表加载标志 true  为已加载
        /// </summary>
        private bool TbDirectBankFlag = false;
        /// <summary>
        /// 票贩加载标志  true 为已加载
        /// </summary>
        private bool TbDrawerFlag = false;
        /// <summary>
        /// 双击二级列表
        /// </summary>
        private bool DgView2In = false;
        private List<RalmetecBrokerBillOffer> RollbackList = new List<RalmetecBrokerBillOffer>();
        #endregion

        #region 构造方法
        /// <summary>
        /// Sets up the control and gives each of the three grids its own wheel handler, so each
        /// grid scrolls its own ScrollViewer.
        /// </summary>
        public BillGUI()
        {
            // Must run first, because dgView, dgTransView and dgDeleteView only exist once the
            // XAML is loaded, and the AddHandler calls below use them.
            InitializeComponent();
            // Loaded may be raised again if the control is re-attached to the visual tree. Each
            // time it is, the handler calls LoadData again and adds another MQ subscription.
            this.Loaded += BillGUI_Loaded;
            dgView.AddHandler(PreviewMouseWheelEvent, new System.Windows.Input.MouseWheelEventHandler(DgView_PreviewMouseWheel));
            dgTransView.AddHandler(PreviewMouseWheelEvent, new System.Windows.Input.MouseWheelEventHandler(dgTransView_PreviewMouseWheel));
            dgDeleteView.AddHandler(PreviewMouseWheelEvent, new System.Windows.Input.MouseWheelEventHandler(dgDeleteView_PreviewMouseWheel));
        }

        /// <summary>
        /// Scrolls the deleted-offer grid by one sixth of the wheel delta, using integer division.
        /// A standard notch of +120 moves the offset up by 20, and -120 moves it down by 20.
        /// e.Handled is not set, so the event still goes on to the grid's own handling.
        /// </summary>
        private void dgDeleteView_PreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            // Uses the ScrollViewer that GetVisualChild returns. If it returns null, the wheel
            // event is left to the grid alone.
            var scroll = GetVisualChild<ScrollViewer>(dgDeleteView);
            if (scroll != null)
            {
                // Updating the layout first means VerticalOffset reflects the current content
                // before the new offset is worked out from it.
                scroll.UpdateLayout();
                scroll.ScrollToVerticalOffset(scroll.VerticalOffset - (e.Delta / 6));
            }
        }

        /// <summary>
        /// Same scrolling rule as the deleted grid (offset minus Delta/6), applied to the
        /// transaction grid.
        /// </summary>
        private void dgTransView_PreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            var scroll = GetVisualChild<ScrollViewer>(dgTransView);
            if (scroll != null)
            {
                scroll.UpdateLayout();
                scroll.ScrollToVerticalOffset(scroll.VerticalOffset - (e.Delta / 6));

            }
        }

        /// <summary>
        /// Same scrolling rule as the other two grids (offset minus Delta/6), applied to the
        /// default offer grid.
        /// </summary>
        private void DgView_PreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            var scroll = GetVisualChild<ScrollViewer>(dgView);
            if (scroll != null)
            {
                scroll.UpdateLayout();
                scroll.ScrollToVerticalOffset(scroll.VerticalOffset - (e.Delta / 6));
            }
        }

        private void BillGUI_PreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
        }
        /// <summary>
        /// 界面顺序
        /// </summary>
        public int DisplayOrder
        {
            // A fixed value of 3, returned unchanged on every call.
            get { return 3; }
        }
        /// <summary>
        /// 借口标题
        /// </summary>
        public string Title
        {
            // A constant title string, returned as is.
            get { return "票仓"; }
        }
        /// <summary>
        /// 列表信息
        /// </summary>
        public List<RalmetecBrokerBillOffer> RalmetecBrokerBillOffer
        {
            // Hands out the field's own list reference, so callers change the same list this
            // control holds. The setter swaps in the caller's list.
            get { return ralmetecBrokerBillOffer; }
            set { ralmetecBrokerBillOffer = value; }
        }
        /// <summary>
        /// 订单ID
        /// </summary>
        public string Offerid
        {
            // If this is set before a refresh, refreshData expands that offer in the default grid
            // and scrolls to it, then clears the value.
            get { return offerid; }
            set { offerid = value; }
        }
        #endregion
        #region 界面初始化及加载
        /// <summary>
        /// Defaultpo, Transpo and Deletepo differ only in Status. refreshData picks one of them for
        /// QueryOfferDetails based on which radio button is checked.
        /// </summary>
        private void UserControl_Initialized(object sender, EventArgs e)
        {
            //搜索列表
            Defaultpo.Status = "0"; //默认
            Transpo.Status = "1";   //交易
            Deletepo.Status = "2";  //删除
                                    //tab默认标签
            tabControl.SelectedIndex = 0;   //默认标签
            // The default tab starts with export, delete and deal visible and import and rollback
            // hidden. LoadData applies the same visibility again on every reload.
            btnExport.Visibility = Visibility.Visible;  //导出按钮个性化
            btnDelete.Visibility = Visibility.Visible;
            btnDeal.Visibility = Visibility.Visible;
            btnImport.Visibility = Visibility.Hidden;
            btnRollback.Visibility = Visibility.Hidden;
            // Any offer event triggers a full refreshData. The DataTable passed with the event is
            // not used.
            BillOfferHandler.Instance.OnOffer += Instance_OnOffer;
        }
        /// <summary>
        /// The first load runs with no delay.
        /// </summary>
        private void BillGUI_Loaded(object sender, RoutedEventArgs e)
        {
            LoadData(0);

            // The MQ subscription is added from a pool thread, so it may be attached after the
            // first LoadData has already been queued.
            System.Threading.ThreadPool.QueueUserWorkItem((o) => {
                Atf.MQIII.MQIIIManager.Instance.MQConnectionEvent += Instance_MQConnectionEvent;
            });
        }

        /// <summary>
        /// Only CONNECTED does anything. A disconnect leaves the grids as they are until the
        /// connection is back.
        /// </summary>
        private void Instance_MQConnectionEvent(string appName, Atf.MQIII.MQIIIEventStatus status)
        {
            switch (status)
            {
                case Atf.MQIII.MQIIIEventStatus.DIS_CONNECT:
                    break;
                case Atf.MQIII.MQIIIEventStatus.CONNECTED:

                    // Reloads 3000 ms after reconnecting. The event may arrive on any thread;
                    // LoadData marshals its UI work to the dispatcher itself.
                    LogHelper.Info("{0} reconnect success, so reload order! wait 3s", appName);
                    LoadData(3000);
                    break;
            }
        }



        /// <summary>
        /// 加载数据
        /// </summary>
        /// <param name="delay"></param>
        public void LoadData(int delay)
        {

            // The wait happens on a pool thread, so LoadData(3000) returns straight away and the
            // caller's thread, possibly the UI thread, is never blocked by Thread.Sleep. A delay
            // of zero or less skips the sleep.
            System.Threading.ThreadPool.QueueUserWorkItem((o) =>
            {
                if (delay > 0)
                    Thread.Sleep(delay);

                // Invoke marshals the control and button changes onto the UI thread, which owns
                // these elements.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    // Forces the default radio button and first tab. refreshData checks the radio
                    // buttons to decide which grid to fill, so after a reload it always fills the
                    // default grid.
                    rbBillOffer.IsChecked = true;   //单选按钮默认
                    tabControl.SelectedIndex = 0;   //默认标签
                    btnExport.Visibility = Visibility.Visible;  //导出按钮个性化
                    btnDelete.Visibility = Visibility.Visible;
                    btnDeal.Visibility = Visibility.Visible;
                    // Restores the deal button's caption.
                    btnDeal.Content = "成交";
                    btnImport.Visibility = Visibility.Hidden;
                    btnRollback.Visibility = Visibility.Hidden;
                    // Search inputs are cleared before refreshData starts.
                    clearControl();//清除搜索条件
                    status = true;
                    refreshData();
                }));
            });
        }
        /// <summary>
        /// Reloads everything from the handler's queries instead of merging the event's table into
        /// the current lists.
        /// </summary>
        private void Instance_OnOffer(DataTable obj)
        {
            refreshData();
        }

        /// <summary>
        /// 清楚数据
        /// </summary>
        public void clearData()
        {
            // Clears only the three per-list sum dictionaries. The offer lists, snapshots and
            // adjustment lists are left unchanged.
            draweeSumQty.Clear();
            TransdraweeSumQty.Clear();
            DeletedraweeSumQty.Clear();
        }
        /// <summary>
        /// 刷新数据
        /// </summary>
        private void refreshData()
        {
            // The try block covers only the null check and queueing the work. Code run later on
            // the pool thread or the dispatcher runs outside it.
            try
            {
                // Returns only when all three grids are null; if any one grid exists, the refresh
                // goes ahead.
                if (dgView == null && dgTransView == null && dgDeleteView == null)
                {
                    return;
                }
                // The fields are reset on the pool thread. A grid that is still bound to an old
                // ObservableCollection keeps showing it until its DataContext is assigned again
                // below.
                System.Threading.ThreadPool.QueueUserWorkItem((o) =>
                 {
                     //重置集合
                     DefaultOfferList = new ObservableCollection<RalmetecBrokerBillOffer>();
                     // Replacing these references does not change what the transaction and deleted
                     // grids currently show; only the later DataContext assignments do.
                     TransOfferList = new ObservableCollection<RalmetecBrokerBillOffer>();
                     DeleteOfferList = new ObservableCollection<RalmetecBrokerBillOffer>();
                     DefaultOfferDic.Clear();
                     TransOfferDic.Clear();
                     DeleteOfferDic.Clear();
                     // DefaultList is cleared here, before toOfferPo may fill it again below.
                     DefaultList.Clear();
                     //票据信息
                     DataTable dtDefaultOffer = BillOfferHandler.Instance.QueryOffer("");
                     // BeginInvoke queues the UI work and lets the pool thread finish. The offer
                     // table is captured in the closure for use on the UI thread.
                     this.Dispatcher.BeginInvoke(new Action(() =>
                     {
                         // The start, query, toOfferPo and end timings are all written with the
                         // same millisecond format, so the log shows where the time went.
                         LogHelper.Info("refresh start time:" + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss:fff:fffff"));
                         //默认列表
                         if (rbBillOffer != null)
                         {
                             // Casting the nullable IsChecked to bool throws if it is null. The
                             // radio button must be in a checked or unchecked state here.
                             if ((bool)rbBillOffer.IsChecked)
                             {
                                 //票据订单存在
                                 if (dtDefaultOffer.Rows.Count > 0)
                                 {
                                     // The detail query runs inside the dispatched action, that is
                                     // on the UI thread, unlike the offer query above.
                                     LogHelper.Info("query start time:" + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss:fff:fffff"));
                                     //获取默认列表中钞信息
                                     DataTable dtDefaultOfferDetails = BillOfferHandler.Instance.QueryOfferDetails(Defaultpo);
                                     LogHelper.Info("query end time:" + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss:fff:fffff"));
                                     //存在订单明细
                                     if (dtDefaultOfferDetails.Rows != null && dtDefaultOfferDetails.Rows.Count > 0)
                                     {
                                         LogHelper.Info("toOfferPo start time:" + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss:fff:fffff"));
                                         // toOfferPo takes the offer table and this tab's detail
                                         // table. Its result is stored in DefaultList, while the
                                         // grid below binds DefaultOfferList.
                                         DefaultList = toOfferPo(dtDefaultOffer, dtDefaultOfferDetails);
                                         LogHelper.Info("toOfferPo end time:" + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss:fff:fffff"));
                                     }
                                     else
                                     {
                                         // When there are no detail rows, the grid gets a fresh,
                                         // empty collection, so no stale rows are shown.
                                         DefaultOfferList = new ObservableCollection<RalmetecBrokerBillOffer>();
                                     }

                                     // A pending offerid switches from scroll-to-top to expanding
                                     // that offer and scrolling to it. If no offer's Id matches,
                                     // the loop ends without rebinding and the grid keeps its
                                     // current DataContext.
                                     if (!string.IsNullOrEmpty(offerid))
                                     {
                                         for (int i = 0; i < DefaultOfferList.Count; i++)
                                         {
                                             if (DefaultOfferList[i].Id.Equals(offerid))
                                             {
                                                 // Expansion is set on the item before binding, so
                                                 // the row shows expanded once it is displayed.
                                                 DefaultOfferList[i].IsExpanded = true;
                                                 // This code already runs on the dispatcher thread,
                                                 // so Invoke runs the delegate at once. The captured
                                                 // i is still the matching index when the delegate
                                                 // uses it.
                                                 dgView.Dispatcher.Invoke(new Action(() =>
                                                 {
                                                     this.dgView.DataContext = DefaultOfferList;

                                                     // Keeps a single snapshot per offer Id, holding
                                                     // toOffer's copy of the item as just loaded. An
                                                     // existing entry is removed and added again, so the
                                                     // snapshot always matches the latest load.
                                                     if (!this.OldDefaultOfferDic.ContainsKey(DefaultOfferList[i].Id))
                                                     {
                                                         this.OldDefaultOfferDic.Add(DefaultOfferList[i].Id, toOffer(DefaultOfferList[i]));
                                                     }
                                                     else
                                                     {
                                                         this.OldDefaultOfferDic.Remove(DefaultOfferList[i].Id);
                                                         this.OldDefaultOfferDic.Add(DefaultOfferList[i].Id, toOffer(DefaultOfferList[i]));
                                                     }
                                                     // Refreshing the items and updating the layout
                                                     // before ScrollIntoView makes the scroll target the
                                                     // item set that was just bound.
                                                     dgView.Items.Refresh();
                                                     dgView.UpdateLayout();
                                                     if (dgView.Items.Count > 0)
                                                     {
                                                         //滚动列表到该订单
                                                         dgView.ScrollIntoView(DefaultOfferList[i]);
                                                     }
                                                 }));
                                                 // Stops at the first offer whose Id matches.
                                                 break;
                                             }
                                         }
                                         // Cleared after the search, whether or not an offer
                                         // matched, so the next refresh scrolls to the top again.
                                         offerid = "";
                                     }
                                     else
                                     {
                                         dgView.Dispatcher.Invoke(new Action(() =>
                                         {
                                             // Setting the DataContext to null first forces the
                                             // binding to update even when DefaultOfferList is the
                                             // same instance as before.
                                             this.dgView.DataContext = null;
                                             this.dgView.DataContext = DefaultOfferList;

                                             dgView.Items.Refresh();
                                             dgView.UpdateLayout();
                                             if (dgView.Items.Count > 0)
                                             {
                                                 //滚动列表到首位
                                                 dgView.ScrollIntoView(dgView.Items[0]);
                                             }
                                         }));
                                     }

                                 }
                                 else
                                 {
                                     // When there are no offers, the grid is unbound and shows
                                     // nothing.
                                     dgView.Dispatcher.Invoke(new Action(() =>
                                     {
                                         this.dgView.DataContext = null;
                                         dgView.Items.Refresh();
                                         dgView.UpdateLayout();
                                     }));
                                 }

                             }
                         }

                         //交易列表
                         if (rbTransaction != null)
                         {
                             // The transaction tab follows the default flow without offerid
                             // handling or snapshots, and always scrolls to the first row.
                             if ((bool)rbTransaction.IsChecked)
                             {
                                 //票据订单存在
                                 if (dtDefaultOffer.Rows.Count > 0)
                                 {
                                     // Transpo carries Status "1", so only transaction details are
                                     // returned.
                                     DataTable dtDefaultOfferDetails = BillOfferHandler.Instance.QueryOfferDetails(Transpo);
                                     //存在订单明细
                                     if (dtDefaultOfferDetails.Rows != null && dtDefaultOfferDetails.Rows.Count > 0)
                                     {
                                         // The result is kept in Translist, while the grid below
                                         // binds TransOfferList.
                                         Translist = toOfferPo(dtDefaultOffer, dtDefaultOfferDetails);
                                     }
                                     else
                                     {
                                         TransOfferList = new ObservableCollection<RalmetecBrokerBillOffer>();
                                     }

                                     // Unlike the default grid, this one is not set to null first,
                                     // so assigning the same instance again relies on
                                     // Items.Refresh to redraw.
                                     dgTransView.Dispatcher.Invoke(new Action(() =>
                                     {
                                         this.dgTransView.DataContext = TransOfferList;
                                         dgTransView.Items.Refresh();
                                         dgTransView.UpdateLayout();
                                         if (dgTransView.Items.Count > 0)
                                         {
                                             //滚动列表到首位
                                             dgTransView.ScrollIntoView(dgTransView.Items[0]);
                                         }
                                     }));
                                 }
                                 else
                                 {
                                     // When there are no offers, the transaction grid is unbound.
                                     // The Items.Count check guards the scroll if anything is
                                     // still listed.
                                     dgTransView.Dispatcher.Invoke(new Action(() =>
                                     {
                                         this.dgTransView.DataContext = null;
                                         dgTransView.Items.Refresh();
                                         dgTransView.UpdateLayout();
                                         if (dgTransView.Items.Count > 0)
                                         {
                                             dgTransView.ScrollIntoView(dgTransView.Items[0]);
                                         }
                                     }));
                                 }
                             }
                         }

                         //删除列表
                         if (rbDelete != null)
                         {
                             // The deleted tab follows the same flow as the transaction tab, using
                             // Deletepo with Status "2".
                             if ((bool)rbDelete.IsChecked)
                             {
                                 //票据订单存在
                                 if (dtDefaultOffer.Rows.Count > 0)
                                 {
                                     DataTable dtDefaultOfferDetails = BillOfferHandler.Instance.QueryOfferDetails(Deletepo);
                                     //存在订单明细
                                     if (dtDefaultOfferDetails.Rows != null && dtDefaultOfferDetails.Rows.Count > 0)
                                     {
                                         // The result is kept in Deletelist, while the grid below
                                         // binds DeleteOfferList.
                                         Deletelist = toOfferPo(dtDefaultOffer, dtDefaultOfferDetails);
                                     }
                                     else
                                     {
                                         DeleteOfferList = new ObservableCollection<RalmetecBrokerBillOffer>();
                                     }

                                     // Binds the deleted grid to DeleteOfferList and scrolls to
                                     // the first row when there is one.
                                     dgDeleteView.Dispatcher.Invoke(new Action(() =>
                                     {
                                         this.dgDeleteView.DataContext = DeleteOfferList;
                                         dgDeleteView.Items.Refresh();
                                         dgDeleteView.UpdateLayout();
                                         if (dgDeleteView.Items.Count > 0)
                                         {
                                             //滚动列表到首位
                                             dgDeleteView.ScrollIntoView(dgDeleteView.Items[0]);
                                         }
                                     }));
                                 }
                                 else
                                 {
                                     // When there are no offers, the deleted grid is unbound and
                                     // shows nothing.
                                     dgDeleteView.Dispatcher.Invoke(new Action(() =>
                                     {
                                         this.dgDeleteView.DataContext = null;
                                         dgDeleteView.Items.Refresh();
                                         dgDeleteView.UpdateLayout();
                                         if (dgDeleteView.Items.Count > 0)
                                         {
                                             dgDeleteView.ScrollIntoView(dgDeleteView.Items[0]);
                                         }
                                     }));
                                 }
                             }
                         }

                     // Logged inside the dispatched action, so the span from "refresh start"
                     // covers the UI-thread work, including the detail queries.
                     LogHelper.Info("refresh end time:" + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss:fff:fffff"));
                     }));
                 });
            }
            catch (Exception ex)
            {
                // Only exceptions raised before the work item is queued reach this handler. They
                // are logged and not rethrown.
                LogHelper.Error(ex);
            }
        }
        #endregion
    }
}
