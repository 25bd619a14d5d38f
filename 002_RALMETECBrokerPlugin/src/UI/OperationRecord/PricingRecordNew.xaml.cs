/*
 * A WPF user control that shows the pricing record of orders in the rdDetail list and keeps it in
 * step with OrderHandler. LoadData reloads every order on a pool thread under a lock, with the
 * update handlers detached. It then filters by date when asked and passes the list to InitRecord,
 * which sorts it and fills rdDetail on the UI thread. Live updates enter through
 * Instance_UpdateOrder: orders passing IsLookOver go to a queue and dictionary drained by the
 * DoLookOverForMainWin loop, and the rest go to DealOrder on the dispatcher. The control also
 * opens and tracks several child windows, and reloads after clear messages, MQ reconnects and
 * power resume.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using RALMETEC.Broker.Plugin.CopyUI;
using RALMETEC.Broker.Plugin.UI.BridgeDesign;
using RALMETEC.Broker.Plugin.Handler;
using RALMETEC.Frame.Utils.MultiUI;
using RALMETEC.Frame.Utils.Cfg;
using RALMETEC.Frame.Utils;
using System.Threading;
using System.Threading.Tasks;
using RALMETEC.Broker.Plugin.UI.UnderLineExec;
using RALMETEC.Broker.Plugin.Utils;
using RALMETEC.Broker.Plugin.Model;
using RALMETEC.Broker.Plugin.Quote;
using System.Windows.Threading;
using System.Text.RegularExpressions;
using RALMETEC.Frame;
using RALMETEC.Broker.Plugin.UI.Message;
using RALMETEC.Broker.Plugin.Model.Message.ServerDataModel;
using Microsoft.Win32;
using RALMETEC.Broker.Plugin.OrderSearch;
using RALMETEC.Broker.Plugin.Model.Manual;
using RALMETEC.Broker.Plugin.Model.OperationRecord;
using RALMETEC.Broker.Plugin.Model.CrossBridge;

namespace RALMETEC.Broker.Plugin.UI.OperationRecord
{
    /// <summary>
    /// PricingRecordNew.xaml 的交互逻辑
    /// </summary>
    public partial class PricingRecordNew : UserControl, RALMETEC.Frame.Utils.Cfg.IObserver<string>
    {
        string currentSeq = string.Empty;
        /// <summary>
        /// Odd and even row brushes come from the "scbOdd" and "scbEven" resources in
        /// PricingRecord_Initialized.
        /// </summary>
        Brush brushOdd;
        Brush brushEven;
        /// <summary>
        /// Reset to brushOdd in InitRecord so row alternation restarts with each full reload.
        /// </summary>
        Brush firstBackgroud;
        /// <summary>
        /// Detail window built on the "OrderDetail" dispatcher; it is null until first opened and
        /// set back to null when it closes, so every use checks it first.
        /// </summary>
        public CopyDetail copyUI;
        BridgeWinNew bridgeWin;
        QuoteWindow quoteWindow;
        /// <summary>
        /// Written from pool threads and the UI thread, hence volatile. When set, the detail window
        /// missed updates while hidden, and the next btnDetail_Click refreshes it.
        /// </summary>
        volatile bool isNeedUpdateCopyUI;
        OrderMessageWin orderMessageWin;
        Window1 win;
        OrderWin orderWin;
        Task taskHandleOrder;
        /// <summary>
        /// Ids of orders waiting for a look-over refresh, in arrival order. The same id may be
        /// queued more than once.
        /// </summary>
        private BlockingCollection<string> refreshQueue = new BlockingCollection<string>();
        /// <summary>
        /// Latest OrderPo per queued id. Because DoLookOverForMainWin removes the entry on first
        /// Take, each burst of updates for one id is refreshed once with the newest object, and the
        /// later duplicate ids find nothing and are skipped.
        /// </summary>
        private ConcurrentDictionary<string, OrderPo> refreshDic = new ConcurrentDictionary<string, OrderPo>();

        /// <summary>
        /// Cancelled when the main window closes; its token is passed to the task that runs
        /// DoLookOverForMainWin.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
        /// <summary>
        /// Serializes the detach, load and reattach steps of LoadData, so reloads from clear,
        /// reconnect and resume running at once don't interleave.
        /// </summary>
        private readonly object loadLock = new object();

        /// <summary>
        /// 新订单定价表
        /// </summary>
        public PricingRecordNew()
        {
            // Registers for ETopic.Copy so that IObserver Action receives the menu strings handled
            // near the end of the class.
            SysEventManage.Subscribe(ETopic.Copy, this);
            InitializeComponent();
            Application.Current.MainWindow.LocationChanged += MainWindow_LocationChanged;
            setQuoteBtnVisual();
            SystemEvents.PowerModeChanged += SystemEvents_PowerModeChanged;
            // Starts the consumer loop for refreshQueue; it blocks in Take and runs for the life
            // of the control.
            Task.Factory.StartNew(() =>
            {
                DoLookOverForMainWin();
            }, cancellationTokenSource.Token);
            Application.Current.MainWindow.Closed += (a, b) =>
            {
                cancellationTokenSource.Cancel();
            };
        }

        private void SystemEvents_PowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            // Only Resume triggers work: a reload after 3000 ms with isClear true. The other modes
            // are only logged.
            switch (e.Mode)
            {
                case PowerModes.Resume:
                    LogHelper.Info("===>" + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + "  Resume");
                    LogHelper.Info("receive a Resume msg,so reload order");
                    LoadData(3000, true);
                    break;
                case PowerModes.StatusChange:
                    LogHelper.Info("===>" + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + "  StatusChange");
                    break;
                case PowerModes.Suspend:
                    LogHelper.Info("===>" + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + "  Suspend");
                    break;
                default:
                    break;
            }

        }

        private void PricingRecord_Initialized(object sender, EventArgs e)
        {
            // FindResource throws if either key is missing from the resource lookup chain.
            brushOdd = (Brush)this.FindResource("scbOdd");
            brushEven = (Brush)this.FindResource("scbEven");
            firstBackgroud = brushOdd;
            ClearHandler.Instance.OnClear += Instance_OnClear;
            // The date filter defaults to today, so checking cbDate without picking a date shows
            // today's orders.
            dpMaturityDate.SelectedDate = DateTime.Now.Date;
        }

        private void PricingRecord_Loaded(object sender, RoutedEventArgs e)
        {
            // Unhooks itself so the setup below runs only on the first Loaded event, even if the
            // control is later reloaded into the tree.
            this.Loaded -= PricingRecord_Loaded;
            LoadData(0, false);
            Atf.MQIII.MQIIIManager.Instance.MQConnectionEvent += Instance_MQConnectionEvent;
            SubscribeBridgeState(LocalEnv.UserInfo.SessionID);
            // OrderHelper.HandleOrder runs on its own task and is kept in taskHandleOrder.
            taskHandleOrder = Task.Factory.StartNew(() =>
            {
                OrderHelper.HandleOrder();
            });
            if (LocalEnv.ConfInfo.IsShowMessage)
            {
                // Fetches the first page of 10 messages only to read the unreviewed count, then
                // subscribes for pushed messages.
                Task.Factory.StartNew(() =>
                {
                    List<RALMETEC.Broker.Plugin.Model.Message.MeaasgeInfoModel> list = new List<Model.Message.MeaasgeInfoModel>();
                    int unReviewSize = 0;
                    var request = new MessageRequestPo()
                    {
                        page = 1,
                        pageSize = 10,
                        brokerId = LocalEnv.UserInfo.UserId
                    };
                    var replyPo = BrokerCEDAServer.Instance.QueryMessageInfo(request);
                    // The count is used only when the reply code is "0000" and at least one
                    // message came back. A null reply, another code or an empty page all publish
                    // "0".
                    if (replyPo != null && "0000".Equals(replyPo.Code) && replyPo.datas != null && replyPo.datas.Any())
                    {
                        unReviewSize = replyPo.UnReviewSize;
                    }
                    else
                    {
                        unReviewSize = 0;
                    }
                    SysEventManage.Publish(ETopic.MessageNotice, unReviewSize.ToString());
                    SubscribeMessage(LocalEnv.UserInfo.SessionID);
                });
            }
        }

        private void setQuoteBtnVisual()
        {
            if (LocalEnv.ConfInfo.QuoteBtnVisual) btnQuote.Visibility = Visibility.Visible; else btnQuote.Visibility = Visibility.Collapsed;
        }

        private void SubscribeMessage(string sid)
        {
            // The topic is the server's message prefix followed by the session id, so a prefix P
            // and session S give PS.
            var topResponse = string.Format("{0}{1}", BrokerCEDAServer.Instance.TopicQueryMessage, sid);
            BrokerCEDAServer.Instance.OnMessageSend += Instance_OnMessageSend;
            BrokerCEDAServer.Instance.SubScribe(new string[] { topResponse });
        }

        private void Instance_OnMessageSend(MessageInfoPo obj)
        {
            // Pushes publish "+" instead of a number, so MessageNotice listeners receive either a
            // count string or "+".
            SysEventManage.Publish(ETopic.MessageNotice, "+");
        }


        private void Instance_MQConnectionEvent(string appName, Atf.MQIII.MQIIIEventStatus status)
        {
            switch (status)
            {
                // Only Reconnected is acted on; it reloads after a 3000 ms wait, with isClear
                // true.
                case Atf.MQIII.MQIIIEventStatus.Reconnected:
                    LogHelper.Info("{0} reconnect success, so reload order! wait 3s", appName);
                    LoadData(3000, true);
                    break;
            }
        }

        private void Instance_OnClear(Common.Model.Base.ClearPo obj)
        {
            // Only a clear message whose IsClear is exactly "Y" resets the view.
            if (obj != null && "Y".Equals(obj.IsClear))
            {
                LogHelper.Info("receive a clear msg,so reload order");
                OrderHandler.Instance.ClearShowWin();
                if (copyUI != null) copyUI.Clear();

                // Passing isClear true makes LoadData also empty the order-id box and clear the
                // bridge window once the reload is done.
                LoadData(0, true);

                // Runs synchronously on the UI thread, after LoadData has been queued but not
                // necessarily finished.
                Dispatcher.Invoke(new Action(() =>
                {
                    RALMETECHandler.Instance.OnClickPrice(ClickPriceType.Fwd, null, false);
                }));
            }
        }

        private void LoadData(int delay, bool isClear)
        {
            // All work runs on a pool thread, and the delay (3000 ms on reconnect or resume)
            // sleeps that thread and not the UI.
            ThreadPool.QueueUserWorkItem(o =>
            {
                try
                {
                    if (delay > 0) Thread.Sleep(delay);
                    ConvertTextHelper.GetNextDate();
                    lock (loadLock)
                    {
                        // Handlers are detached before Load so updates raised during loading
                        // aren't applied to a half-built list. Because the finally block does one
                        // += for each -=, repeated reloads never stack duplicate handlers, and a
                        // first call with nothing attached ends with exactly one.
                        OrderHandler.Instance.UpdateOrder -= Instance_UpdateOrder;
                        OrderHandler.Instance.UpdateLookOverOrder -= UpdateLookOverOrder;
                        try
                        {
                            OrderHandler.Instance.Load();
                            var list = OrderHandler.Instance.GetAllOrder(false);
                            bool filterByDate = false;
                            string date = null;
                            // cbDate and dpMaturityDate belong to the UI thread, so their values
                            // are read through a synchronous Invoke.
                            Dispatcher.Invoke(new Action(() =>
                            {
                                filterByDate = cbDate.IsChecked == true;
                                date = dpMaturityDate.SelectedDate?.ToShortDateString();
                            }));
                            // With no date selected, date is null and no order matches, so the
                            // list becomes empty.
                            if (filterByDate)
                            {
                                list = list.Where(a => DateTimeEx.GetDatetime(a.createTime.Value).ToShortDateString() == date).ToList();
                            }
                            // InitRecord blocks this thread until the UI has been refilled, and
                            // only then is the detail window cleared and refreshed.
                            InitRecord(list);
                            if (copyUI != null) { copyUI.Clear(); copyUI.refresh(); }
                        }
                        finally
                        {
                            OrderHandler.Instance.UpdateOrder += Instance_UpdateOrder;
                            OrderHandler.Instance.UpdateLookOverOrder += UpdateLookOverOrder;
                        }
                    }
                    if (isClear)
                    {
                        Dispatcher.Invoke(new Action(() =>
                        {
                            tbOrderId.Text = string.Empty;
                        }));
                        if (bridgeWin != null)
                        {
                            MultDispaterHelper.InvokeByModelName("OrderBridge", new Action(() =>
                            {
                                bridgeWin.OnClear();
                            }));
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Error(ex);
                }
            });
        }

        private void UpdateLookOverOrder(OrderPo obj)
        {
            // Every look-over update is queued, and duplicates are collapsed by refreshDic as
            // described on that field.
            refreshQueue.Add(obj.id);
            refreshDic.AddOrUpdate(obj.id, obj, (key, value) => { return obj; });
        }

        private void Instance_UpdateOrder(OrderPo obj)
        {
            // Look-over orders take only the queued path and never reach DealOrder.
            if (IsLookOver(obj))
            {
                refreshQueue.Add(obj.id);
                refreshDic.AddOrUpdate(obj.id, obj, (key, value) => { return obj; });
                return;
            }
            else
            {
                // For any other order, a pending look-over entry for the same id is dropped so an
                // older queued snapshot can't overwrite this newer update. The seq logged comes
                // from the first exec order, and only when one exists.
                if (refreshDic.TryRemove(obj.id, out var rm) && rm.execOrders.Count > 0)
                {
                    LogHelper.Debug($"移除重复刷新订单,seq={rm.execOrders[0].seq}");
                }
            }
            // BeginInvoke at Input priority returns at once, so the OrderHandler thread is not
            // held up by UI work.
            Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() =>
            {
                DealOrder(obj);
            }));
            if (copyUI != null && copyUI.IsVisible)
            {
                copyUI.Addline(obj);
            }
            else
            {
                // The detail window is closed or hidden, so it is marked stale instead of being
                // updated.
                isNeedUpdateCopyUI = true;
            }
        }

        /// <summary>
        /// 订单是否需要看
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static bool IsLookOver(OrderPo obj)
        {
            // Null execOrders or an empty list both give false. True needs at least one exec order
            // with status "G" and isConfirmOperation equal to 1.
            if (obj.execOrders == null) return false;
            return obj.execOrders.Any(o => o.orderStatus.Equals("G") && o.isConfirmOperation == 1);
        }

        private void DoLookOverForMainWin()
        {
            // IsCompleted is checked once. After that the loop never exits on its own, because
            // Take blocks until an id is added.
            if (!refreshQueue.IsCompleted)
            {
                while (true)
                {
                    var id = refreshQueue.Take();
                    // An id whose entry was already removed, by a duplicate or by
                    // Instance_UpdateOrder, is skipped.
                    if (refreshDic.TryRemove(id, out var order))
                    {
                        // The synchronous Invoke at Background priority handles one refresh at a
                        // time and lets input and rendering go first.
                        Dispatcher.Invoke(new Action(() =>
                        {
                            rdDetail.RefreshLookOver(order);
                            if (copyUI != null && copyUI.IsVisible)
                            {
                                copyUI.UpdateLookOverOrder(order);
                            }
                            else
                            {
                                isNeedUpdateCopyUI = true;
                            }
                        }), DispatcherPriority.Background);
                    }
                }
            }
        }
        private void DealOrder(OrderPo obj)
        {
            // Exec orders in status "E" are sent on as "G" when OrderHelper says they confirm
            // automatically and broker A is the current user. This runs before the date filter, so
            // it also happens for orders that are not shown.
            foreach (var o in obj.execOrders)
            {
                if ("E".Equals(o.orderStatus))
                {
                    if (OrderHelper.AIsAutoConfirm(o) && LocalEnv.UserInfo.IsMyself(o.brokerIdA))
                    {
                        RecordDetailDomain.sendOrder(o, "G");
                    }
                }
            }
            // With the date filter on, an order created on another day is neither added to
            // rdDetail nor counted.
            if (cbDate.IsChecked == true)
            {
                var orderDate = DateTimeEx.GetDatetime((long)obj.createTime.Value).ToShortDateString();
                var selectDate = dpMaturityDate.SelectedDate?.ToShortDateString();
                if (orderDate != selectDate)
                {
                    return;
                }
            }
            rdDetail.OnOrder(obj);
            ComputeOrderNum();
        }
        private void ComputeOrderNum()
        {
            // The count depends on CreateTime text containing today's date in yyyy-MM-dd form;
            // rows written in another format never match.
            var now = DateTime.Now.ToString("yyyy-MM-dd");
            var list = rdDetail.orderDatas.Where((orderDetail) =>
            {
                // A row counts when the current user is broker A or broker B, its status is "G"
                // and it was created today.
                if (LocalEnv.UserInfo.IsMyself(orderDetail.BrokerIdA) || LocalEnv.UserInfo.IsMyself(orderDetail.BrokerIdB))
                {
                    if (orderDetail.OrderStatus.Equals("G") && orderDetail.CreateTime.Contains(now))
                    {
                        return true;
                    }
                }
                return false;
            }).ToList();
            this.tbOrderNum.Text = string.Format("{0}", list.Count);
        }
        private void InitRecord(List<OrderPo> list)
        {
            // The synchronous Invoke means callers on pool threads wait until the list is rebuilt.
            this.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    rdDetail.Clear();
                    firstBackgroud = brushOdd;
                    var sDate = DateTime.Now;
                    // The comparison is negated so the newest come first. With createTime 200 and
                    // 100, CompareTo gives 1, the negation gives -1, and 200 sorts ahead. The
                    // caller's list is sorted in place.
                    list.Sort((x, y) => { return -(x.createTime.Value.CompareTo(y.createTime.Value)); });
                    rdDetail.InitOrder(list);
                    ComputeOrderNum();
                    var timeSpan = DateTime.Now - sDate;
                    LogHelper.Info("receive a clear msg,so InitRecord");
                }
                catch (Exception ex)
                {
                    LogHelper.Error(ex);
                }
            }));
        }
        private void MainWindow_LocationChanged(object sender, EventArgs e)
        {
        }
        private void btnClosePrice_Click(object sender, RoutedEventArgs e)
        {
        }


        private void popup_LostMouseCapture(object sender, MouseEventArgs e)
        {
        }

        private async void btnDetail_Click(object sender, RoutedEventArgs e)
        {
            // The first click creates the detail window on the "OrderDetail" dispatcher and clears
            // the stale flag.
            if (copyUI == null)
            {
                isNeedUpdateCopyUI = false;
                await MultDispaterHelper.InvokeByModelName("OrderDetail", new Action(() =>
                {
                    copyUI = new CopyDetail();
                    copyUI.Closed += CopyUI_Closed;
                    copyUI.GoToRecordDetial += GoToRecordDetial;
                    copyUI.Show();
                }));
            }
            else
            {
                // Later clicks refresh only a hidden window marked stale, then restore and bring
                // it forward.
                await MultDispaterHelper.InvokeByModelName("OrderDetail", new Action(() =>
                {
                    if (!copyUI.IsVisible && isNeedUpdateCopyUI)
                    {
                        copyUI.refresh();
                        isNeedUpdateCopyUI = false;
                    }
                    copyUI.Activate();
                    copyUI.WindowState = WindowState.Normal;
                    copyUI.Show();
                }));
            }
        }

        public void GoToRecordDetial(string id)
        {
            // Called from the detail and message windows. It scrolls rdDetail to the exec id and
            // brings this control's window back to normal state and to the front.
            Dispatcher.Invoke(new Action(() =>
            {
                rdDetail.SetScrollPositionByExecId(id);
                var window = Window.GetWindow(this);
                window.WindowState = WindowState.Normal;
                window.Activate();
            }));
        }

        private void CopyUI_Closed(object sender, EventArgs e)
        {
            // Closed is raised on the detail window's thread, so the cleanup is marshalled to this
            // control's dispatcher. Setting copyUI to null makes the next detail click build a new
            // window.
            Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    if (copyUI != null)
                    {
                        copyUI.Closed -= CopyUI_Closed;
                        copyUI = null;
                        var window = Window.GetWindow(this);
                        // Focus returns to the host window, or to the main window if this control
                        // is not hosted in one.
                        if (window != null)
                            window.Focus();
                        else if (Application.Current.MainWindow != null)
                            Application.Current.MainWindow.Focus();
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Error(ex);
                }
            }));
        }


        /// <summary>
        /// Stops a second exec window from opening; set to false again in ExecWin_Closed.
        /// </summary>
        private bool IsExecShow = false;
        private void btnExec_Click(object sender, RoutedEventArgs e)
        {
            // Moves keyboard focus off the clicked button onto btSpare, as other handlers here
            // also do.
            this.btSpare.Focus();
            if (!IsExecShow)
            {
                var win = new UnderLineExecWin();
                win.Closed += ExecWin_Closed;
                var w = Window.GetWindow(this);
                // Owner falls back to the main window when this control is not inside a window.
                if (w == null)
                {
                    win.Owner = Application.Current.MainWindow;
                }
                else
                {
                    win.Owner = w;
                }
                win.Show();
                IsExecShow = true;
            }
        }
        private void ExecWin_Closed(object sender, EventArgs e)
        {
            var w = sender as UnderLineExecWin;
            if (w != null)
            {
                w.Closed -= ExecWin_Closed;
                IsExecShow = false;
            }
        }
        private void tbOrderId_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                decimal orderId;
                // Text that doesn't parse, such as an empty box, scrolls with 0.
                if (decimal.TryParse(this.tbOrderId.Text, out orderId))
                {
                    rdDetail.SetScrollPosition(orderId);
                }
                else
                {
                    rdDetail.SetScrollPosition(0);
                }
                tbOrderId.Focus();
            }
        }
        private void tbOrderId_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Each piece of typed text must be digits only, so "12" passes and "a" or "-" is
            // rejected. Pasted text is not checked here.
            Regex re = new Regex("^[0-9]+$");
            e.Handled = !re.IsMatch(e.Text);
        }
        private void tbOrderId_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The space key is blocked at key level, in addition to the digit filter on text
            // input.
            e.Handled = e.Key == Key.Space;
        }
        private void btnQuote_Click(object sender, RoutedEventArgs e)
        {
            this.btSpare.Focus();
            // One QuoteWindow is reused, but every click gives it a fresh QuoteUI as content and
            // sets its owner again.
            if (this.quoteWindow == null)
            {
                this.quoteWindow = new QuoteWindow();
                var win = new QuoteUI();
                this.quoteWindow.Content = win;
                this.quoteWindow.Owner = Window.GetWindow(this);
                this.quoteWindow.Show();
            }
            else
            {
                this.quoteWindow.Content = null;
                var win = new QuoteUI();
                this.quoteWindow.Content = win;
                this.quoteWindow.Owner = Window.GetWindow(this);
                this.quoteWindow.Show();
            }
        }

        private async void btnBrige_Click(object sender, RoutedEventArgs e)
        {
            // The bridge window lives on the "OrderBridge" dispatcher. A hidden window is
            // refreshed before it is shown, and a visible one is only activated.
            if (this.bridgeWin == null)
            {
                await MultDispaterHelper.InvokeByModelName("OrderBridge", new Action(() =>
                {
                    this.bridgeWin = new BridgeWinNew();
                    this.bridgeWin.Closed += BridgeWin_Closed;
                    this.bridgeWin.Show();
                }));
            }
            else
            {
                await MultDispaterHelper.InvokeByModelName("OrderBridge", new Action(() =>
                {
                    if (this.bridgeWin.Visibility != Visibility.Visible)
                    {
                        this.bridgeWin.ReFlash();
                        this.bridgeWin.Show();
                    }
                    else
                        this.bridgeWin.Activate();
                }));
            }
            // Until other users' bridge orders have loaded, LoadedOtherOrders is hooked so the
            // bridge window refreshes when they arrive.
            if (!OrderHandler.Instance.LoadedOtherBridgeOrders)
            {
                OrderHandler.Instance.LoadedOtherBridgeOrdersEvent += LoadedOtherOrders;
            }
        }
        /// <summary>
        /// 加载其他不是自己创建的订单到过桥
        /// </summary>
        public async void LoadedOtherOrders()
        {
            // Refreshes the bridge window on its own dispatcher, and it needs bridgeWin to have
            // been created first.
            await MultDispaterHelper.InvokeByModelName("OrderBridge", new Action(() =>
            {
                this.bridgeWin.ReFlash();
            }));
        }
        private void btn_Message_Click(object sender, RoutedEventArgs e)
        {
            // Creates the message window once; later clicks reload its message list before showing
            // or activating it.
            if (orderMessageWin == null)
            {
                this.orderMessageWin = new OrderMessageWin();
                this.orderMessageWin.Closed += OrderMessageWin_Closed;
                orderMessageWin.GoToRecordDetial += GoToRecordDetial;
            }
            else
            {
                this.orderMessageWin.ReflashMessageInfo();
            }
            if (this.orderMessageWin.Visibility != Visibility.Visible)
            {
                this.orderMessageWin.Show();
                this.orderMessageWin.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            else
            {
                this.orderMessageWin.Activate();
            }
        }

        private void btn_DeleteOrder_Click(object sender, RoutedEventArgs e)
        {
            // Keeps a single deleted-orders window; OrderWin_Closed sets the field back to null so
            // the next click creates a new one.
            if (this.orderWin == null)
            {
                this.orderWin = new OrderWin();
                this.orderWin.Closed += OrderWin_Closed;
                this.orderWin.Show();
            }
            else
            {
                orderWin.Activate();
            }
        }

        private void OrderWin_Closed(object sender, EventArgs e)
        {
            // Unhooking and clearing the reference lets the closed window be collected and makes
            // the next click create a new one.
            this.orderWin.Closed -= OrderWin_Closed;
            this.orderWin = null;
        }

        private void OrderMessageWin_Closed(object sender, EventArgs e)
        {
            // Same reset as OrderWin_Closed, for the message window.
            this.orderMessageWin.Closed -= OrderMessageWin_Closed;
            this.orderMessageWin = null;
        }

        private bool IsShowBridge = false;
        private void BridgeWin_Closed(object sender, EventArgs e)
        {
            IsShowBridge = false;
        }

        private void BtnReadAll_Click(object sender, RoutedEventArgs e)
        {
            btSpare.Focus();
            // The button stays disabled for 30 seconds, so repeated clicks can't resend the
            // request.
            DisableButtonForSeconds(this.btnReadAll, 30);
            var orders = OrderHandler.Instance.GetAllOrder(false);
            var request = new List<UpdateOrderRequestPo>();
            if (orders.Count() > 0)
            {
                // Only orders with at least one exec order unread by the current user are
                // considered.
                foreach (var item in orders.Where((o) => { return o.execOrders.Count(d => LocalEnv.UserInfo.IsContainsUserId(d.brokerunread)) > 0; }))
                {
                    var order = new UpdateOrderRequestPo();
                    order.id = item.id;
                    order.execOrders = new List<UpdateExecOrderPo>();
                    foreach (var record in item.execOrders.Where((d) => { return LocalEnv.UserInfo.IsContainsUserId(d.brokerunread) && d.orderStatus == "G"; }))
                    {
                        // Records closed by the current user are skipped unless that user is both
                        // broker A and broker B.
                        if (LocalEnv.UserInfo.IsMyself(record.closebyidbkey))
                        {
                            if (!(LocalEnv.UserInfo.IsMyself(record.brokerIdA) && LocalEnv.UserInfo.IsMyself(record.brokerIdB)))
                            {
                                continue;
                            }
                        }
                        var execOrder = new UpdateExecOrderPo();
                        execOrder.execId = record.execId;
                        // Each remaining unread "G" record is marked read with brokerreadflag "1"
                        // and commandType 1.
                        execOrder.brokerreadflag = "1";
                        execOrder.commandType = 1;
                        order.execOrders.Add(execOrder);
                    }
                    // Orders left with no exec orders are not sent, and no request is made when
                    // nothing remains.
                    if (order.execOrders.Count > 0)
                    {
                        request.Add(order);
                    }
                }
            }
            if (request.Count() > 0)
            {
                OrderHelper.ChangeOrderEx(request);
            }
        }

        void RALMETEC.Frame.Utils.Cfg.IObserver<string>.Action(string str)
        {
            // The menu text published on ETopic.Copy maps to the matching button handler. Those
            // handlers don't read sender or e, so null is passed, and unknown text is ignored.
            switch (str)
            {
                case "明细":
                    btnDetail_Click(null, null);
                    break;
                case "过桥":
                    btnBrige_Click(null, null);
                    break;
                case "消息":
                    btn_Message_Click(null, null);
                    break;
                case "已删除的订单":
                    btn_DeleteOrder_Click(null, null);
                    break;
                default:
                    break;
            }
        }
        private void DisableButtonForSeconds(Button o, int s)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                // The label is replaced with the fixed text and a countdown, and whatever content
                // the button had before is not restored.
                o.Content = "一键查看" + "(" + s.ToString() + ")";
                o.IsEnabled = false;
            }));
            System.Windows.Threading.DispatcherTimer _timer = new System.Windows.Threading.DispatcherTimer();
            _timer.Interval = TimeSpan.FromSeconds(1);
            // s is captured and counted down once a second. With 30, the label shows (30), then
            // (29) down to (1), and on the 30th tick it returns to the plain text, the button is
            // enabled and the timer stops.
            _timer.Tick += (sender, e) =>
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    if ((--s) <= 0)
                    {
                        o.Content = "一键查看";
                        o.IsEnabled = true;
                        _timer.Stop();
                    }
                    else
                    {
                        o.Content = "一键查看" + "(" + s.ToString() + ")";
                    }
                }));
            };
            _timer.Start();
        }
        private void SubscribeBridgeState(string sid)
        {
            // Topic is the bridge-state prefix plus the session id; every state change is passed
            // on to OrderHandler.ReviewProcessOrder.
            var topResponse = string.Format("{0}{1}", BrokerCEDAServer.Instance.Topic_Prefix_BridgeState, sid);
            BrokerCEDAServer.Instance.OnBridgeStateChange += BridgeStateChange;
            BrokerCEDAServer.Instance.SubScribe(new string[] { topResponse });
        }

        private void BridgeStateChange(BridgeReserveState obj) => OrderHandler.Instance.ReviewProcessOrder(obj);

        private void dpMaturityDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            btSpare.Focus();
            // Re-filters the orders already held by OrderHandler without calling Load; with cbDate
            // unchecked, a date change does nothing.
            if (this.cbDate.IsChecked == true)
            {
                var date = this.dpMaturityDate.SelectedDate?.ToShortDateString();
                var list = OrderHandler.Instance.GetAllOrder(false);
                list = list.Where(a => DateTimeEx.GetDatetime(a.createTime.Value).ToShortDateString() == date).ToList();
                InitRecord(list);
            }
        }

        private void cbAll_Click(object sender, RoutedEventArgs e)
        {
            if (this.cbDate.IsChecked == true)
            {
                var date = this.dpMaturityDate.SelectedDate?.ToShortDateString();
                var list = OrderHandler.Instance.GetAllOrder(false);
                list = list.Where(a => DateTimeEx.GetDatetime(a.createTime.Value).ToShortDateString() == date).ToList();
                InitRecord(list);
            }
            // When both boxes are checked, InitRecord runs twice and the unfiltered list applied
            // last is the one shown.
            if (cbAll.IsChecked == true)
            {
                var list = OrderHandler.Instance.GetAllOrder(false);
                InitRecord(list);
            }
        }

        private void btnSendLog_Click(object sender, RoutedEventArgs e)
        {
            BrokerCEDAServer.Instance.Test();
        }
    }
}
