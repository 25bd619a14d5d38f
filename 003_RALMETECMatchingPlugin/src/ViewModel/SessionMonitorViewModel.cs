/*
 * Keeps three observable session lists for a WPF monitor screen: in progress (status "1"),
 * preheating (status "0") and lost (status "2" or "3"). It also opens the create, edit, terminate,
 * delete and group dialogs. The constructor subscribes to three MatchingHandler.Instance events. A
 * full list replaces all three collections, a single MatchingModel update adds a new session to
 * preheating or moves or replaces an existing one, and an order event rewrites one detail row's
 * order count. A shared one-second DispatcherTimer rewrites the countdown of each in-progress
 * item, and SessionItem is the row type, carrying the monitor's commands so each row can act on
 * itself.
 */
using RALMETEC.Frame.Model;
using RALMETEC.Frame.Utils;
using RALMETEC.Matching.Plugin.Model;
using RALMETEC.Matching.Plugin.Utils;
using RALMETEC.Matching.Plugin.View;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace RALMETEC.Matching.Plugin.ViewModel
{
    /// <summary>
    /// View model behind the session monitor; its lists are only ever changed by the three event
    /// handlers, and the command handlers act through dialogs or the server.
    /// </summary>
    public class SessionMonitorViewModel : BaseViewModel
    {
        /// <summary>
        /// 进行中的session
        /// </summary>
        private ObservableCollection<SessionItem> sessionlist = new ObservableCollection<SessionItem>();
        /// <summary>
        /// 预热中的session
        /// </summary>
        private ObservableCollection<SessionItem> sessionPreheatinglist = new ObservableCollection<SessionItem>();
        /// <summary>
        /// 失效中的session
        /// </summary>
        private ObservableCollection<SessionItem> sessionLostlist = new ObservableCollection<SessionItem>();
        /// <summary>
        /// 见面窗体
        /// </summary>
        private CreateSessionWin editwin = new CreateSessionWin();
        /// <summary>
        /// 见面窗体正在编辑的Session
        /// </summary>
        private string EditSessionId = "";
        #region 窗口属性
        /// <summary>
        /// 进行中Session无数据提示是否显示
        /// </summary>
        private Visibility visibilitySession;
        /// <summary>
        /// Visible when Sessionlist is empty, so the "no data" hint shows; Collapsed once at least
        /// one in-progress session exists.
        /// </summary>
        public Visibility VisibilitySession
        {
            get { return visibilitySession; }
            set { Set(() => VisibilitySession, ref visibilitySession, value); }
        }
        /// <summary>
        /// 预热中Session无数据提示是否显示
        /// </summary>
        private Visibility visibilityPreheating;
        /// <summary>
        /// Same rule as VisibilitySession, applied to SessionPreheatinglist.
        /// </summary>
        public Visibility VisibilityPreheating
        {
            get { return visibilityPreheating; }
            set { Set(() => VisibilityPreheating, ref visibilityPreheating, value); }
        }
        /// <summary>
        /// 失效中Session无数据提示是否显示
        /// </summary>
        private Visibility visibilityLost;
        /// <summary>
        /// Same rule as VisibilitySession, applied to SessionLostlist.
        /// </summary>
        public Visibility VisibilityLost
        {
            get { return visibilityLost; }
            set { Set(() => VisibilityLost, ref visibilityLost, value); }
        }
        /// <summary>
        /// 可点击见面的SessionID
        /// </summary>
        private string sessionID;
        public string SessionID
        {
            get { return sessionID; }
            set { Set(() => SessionID, ref sessionID, value); }
        }
        /// <summary>
        /// 折叠式面板请求接受时间
        /// </summary>
        private string thebidtime;
        public string TheBidTime
        {
            get { return thebidtime; }
            set { Set(() => TheBidTime, ref thebidtime, value); }
        }
        /// <summary>
        /// 进行中的session集合
        /// </summary>
        public ObservableCollection<SessionItem> Sessionlist
        {
            get { return sessionlist; }
            // Instance_OnSession assigns a brand-new collection here rather than clearing the old
            // one, so bindings see a property change instead of per-item collection changes.
            set { Set(() => Sessionlist, ref sessionlist, value); }
        }
        /// <summary>
        /// 预热中的session集合
        /// </summary>
        public ObservableCollection<SessionItem> SessionPreheatinglist
        {
            get { return sessionPreheatinglist; }
            set { Set(() => SessionPreheatinglist, ref sessionPreheatinglist, value); }
        }
        /// <summary>
        /// 失效中的session集合
        /// </summary>
        public ObservableCollection<SessionItem> SessionLostlist
        {
            get { return sessionLostlist; }
            set { Set(() => SessionLostlist, ref sessionLostlist, value); }
        }
        #endregion

        #region 指令
        /// <summary>
        /// 终止
        /// </summary>
        public ICommand TerminationCommand
        {
            // A new RelayCommand is built on every read; SessionItem instances keep whichever
            // instance they received when they were created.
            get
            {
                return new RelayCommand<SessionItem>((o) =>
                {
                    OnTerminationExecute(o);
                }
                );
            }
        }

        /// <summary>
        /// 撤销
        /// </summary>
        public ICommand DeleteSessionCommand
        {
            get
            {
                return new RelayCommand<SessionItem>((o) =>
                {
                    OnDeleteSessionExecute(o);
                }
                );
            }
        }

        /// <summary>
        /// 编辑
        /// </summary>
        public ICommand EditSessionCommand
        {
            get
            {
                return new RelayCommand<SessionItem>((o) =>
                {
                    OnTEditSessionExecute(o);
                }
                );
            }
        }

        /// <summary>
        /// 创建Session
        /// </summary>
        public ICommand CreateSessionCommand
        {
            get
            {
                // CanCreateSessionCommand returns true unconditionally, so creation is always
                // enabled.
                return new RelayCommand(OnCreateSessionCommandExecute, CanCreateSessionCommand);
            }
        }

        /// <summary>
        /// 用户组管理
        /// </summary>
        public ICommand GroupSetCommand
        {
            get
            {
                return new RelayCommand(OnGroupSetCommandExecute);
            }
        }
        #endregion
        /// <summary>
        /// The handlers are attached once per instance and never detached in this class.
        /// </summary>
        public SessionMonitorViewModel()
        {
            MatchingHandler.Instance.OnSessionjk += Instance_OnSession;
            MatchingHandler.Instance.OnSessionModeljk += Instance_OnSessionModeljk;
            MatchingHandler.Instance.OnSendSession += Instance_OnSendSession;
            // readDataTimer is static, so each new monitor instance adds one more Tick handler to
            // the same timer and restarts it.
            readDataTimer.Tick += timeCycle;
            // One-second interval; this is how often timeCycle refreshes the countdown text.
            readDataTimer.Interval = new TimeSpan(0, 0, 0, 1);
            readDataTimer.Start();
        }

        /// <summary>
        /// IsOpen is set to false before true, so the final assignment is always a change from
        /// false to true, even when IsOpen was already true.
        /// </summary>
        public void Instance_Set(object obj)
        {
            IsOpen = false;
            IsOpen = true;
        }
        /// <summary>
        /// 更新订单回执数量
        /// </summary>
        /// <param name="obj"></param>
        private void Instance_OnSendSession(Sessiondetail obj)
        {
            // A detail without orders is ignored, leaving the displayed count untouched.
            if (obj.sessionorders == null)
            {
                return;
            }
            // The outer loop does not stop at the first matching session, so every item with that
            // SessionID has its matching detail updated; within one item, only the first detail
            // with the id is changed.
            for (int j = 0; j < Sessionlist.Count; j++)
            {
                if (Sessionlist[j].SessionID == obj.sessionid)
                {
                    for (int i = 0; i < Sessionlist[j].SessionInfolist.Count; i++)
                    {
                        if (Sessionlist[j].SessionInfolist[i].Id == obj.id)
                        {
                            // The result is the number of orders whose status is "0", not the sum
                            // of their qty. For example, orders with status "0", "0", "1" and qty
                            // 100, 200, 300 give 2. ToList still runs decimal.ToInt32 on each qty,
                            // which throws OverflowException for a value outside the Int32 range.
                            int ordercont = obj.sessionorders.Where(x => x.status == "0").Select(x => decimal.ToInt32(x.qty)).ToList().Count();
                            Sessionlist[j].SessionInfolist[i].OrderQuantity = ordercont.ToString();
                            break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 当session更新时
        /// </summary>
        /// <param name="obj"></param>
        private void Instance_OnSessionModeljk(MatchingModel obj)
        {
            // All work is queued to a pool thread that then hands it straight back to the UI
            // dispatcher, so the event source is not blocked while the lists change.
            ThreadPool.QueueUserWorkItem((o) =>
            {
                // The pool thread gets a DispatcherSynchronizationContext, so that Send below runs
                // the lambda synchronously on the application's UI thread. Exceptions thrown there
                // are rethrown on this thread and reach the catch.
                SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext(Application.Current.Dispatcher));
                try
                {
                SynchronizationContext.Current.Send((pl) =>
                {
                    List<SessionModel> l = new List<SessionModel>();
                    // Builds one SessionModel row per detail, numbered from 1 in arrival order; a
                    // detail with null sessionorders shows "0".
                    for (int i = 0; i < obj.sessiondetails.Count; i++)
                    {
                        int ordercont = 0;
                        if (obj.sessiondetails[i].sessionorders != null)
                        {
                            ordercont = obj.sessiondetails[i].sessionorders.Where(x => x.status == "0").Select(x => decimal.ToInt32(x.qty)).ToList().Count();
                        }
                        l.Add(new SessionModel()
                        {
                            SerialNo = (i + 1).ToString(),
                            Id = obj.sessiondetails[i].id,
                            ProductNm = obj.sessiondetails[i].goodscode,
                            Deadline = obj.sessiondetails[i].tenor,
                            Price = obj.sessiondetails[i].price,
                            OrderQuantity = ordercont.ToString(),
                        });
                    }

                    // DateTime.Parse throws on a time string it cannot read; the catch then logs
                    // it and the whole update is dropped. Thebidtime is the start and end clock
                    // times joined by "~", e.g. "09:30~10:15". CountDown starts with fixed text
                    // that only timeCycle replaces, and only for items in Sessionlist.
                    SessionItem si = new SessionItem()
                    {
                        Groups = obj.groups,
                        SessionID = obj.id,
                        SerialNo = obj.seq.ToString(),
                        SessionStatus = obj.status,
                        Starttime = DateTime.Parse(obj.sessionfromtime),
                        Endtime = DateTime.Parse(obj.sessiontotime),
                        Thebidtime = DateTime.Parse(obj.sessionfromtime).ToString("HH:mm") + "~" + DateTime.Parse(obj.sessiontotime).ToString("HH:mm"),
                        CountDown = "4分25秒",
                        SessionInfolist = l,
                        TerminationCommand = this.TerminationCommand,
                        DeleteSessionCommand = this.DeleteSessionCommand,
                        EditSessionCommand = this.EditSessionCommand
                    };
                    // A session is treated as new when no entry in
                    // MatchingHandler.Instance.MatchingData has its id. Instance_OnSession does
                    // not fill MatchingData, so this check depends only on what earlier updates
                    // added.
                    if (MatchingHandler.Instance.MatchingData.Where(x => x.id == obj.id).ToList().Count == 0)
                    {
                       // A new session always goes to the preheating list, whatever its status.
                       SessionPreheatinglist.Add(si);
                        MatchingHandler.Instance.MatchingData.Add(obj);
                        // NextSessionID becomes the largest stored seq plus one; stored seq values
                        // 3 and 7 give "8".
                        MatchingHandler.Instance.NextSessionID = (MatchingHandler.Instance.MatchingData.Select(x => x.seq).Max() + 1).ToString();

                        // Only the preheating hint is refreshed on this branch, because only that
                        // list changed.
                        VisibilityPreheating = SessionPreheatinglist.Count <= 0 ? Visibility.Visible : Visibility.Collapsed;
                    }
                    else
                    {
                        // EditSessionId is set by OnTEditSessionExecute; closing editwin keeps the
                        // open edit dialog from working on a session that has just changed.
                        if (obj.id == EditSessionId)
                        {
                            // 如果在编辑时该Session被修改，则关闭编辑见面窗口
                            editwin.Close();
                        }
                        // The preheating list is searched first. A match is handled and the method
                        // returns, so Sessionlist is never searched for the same id.
                        for (int i = 0; i < SessionPreheatinglist.Count; i++)
                        {
                            if (SessionPreheatinglist[i].SessionID == obj.id)
                            {
                                // Status "0" replaces the row in place, "1" moves it to
                                // in-progress, and "2" or "3" moves it to lost. Any other status
                                // leaves the old row where it is.
                                if (obj.status == "0")
                                {
                                    SessionPreheatinglist[i] = si;
                                }
                                else if (obj.status == "1")
                                {
                                    // The new item is added before the old one is removed, and
                                    // removal is by reference to the old item.
                                    Sessionlist.Add(si);
                                    SessionPreheatinglist.Remove(SessionPreheatinglist[i]);
                                }
                                else if (obj.status == "2" || obj.status == "3")
                                {
                                    SessionLostlist.Add(si);
                                    SessionPreheatinglist.Remove(SessionPreheatinglist[i]);
                                }
                                // All three hints are refreshed, since a move can change up to two
                                // list counts.
                                VisibilitySession = Sessionlist.Count <= 0 ? Visibility.Visible : Visibility.Collapsed;
                                VisibilityPreheating = SessionPreheatinglist.Count <= 0 ? Visibility.Visible : Visibility.Collapsed;
                                VisibilityLost = SessionLostlist.Count <= 0 ? Visibility.Visible : Visibility.Collapsed;
                                return;
                            }
                        }
                        // Only reached when the id is not in preheating. A session that is found
                        // in neither list, such as one already in the lost list, is left
                        // unchanged.
                        for (int i = 0; i < Sessionlist.Count; i++)
                        {
                            if (Sessionlist[i].SessionID == obj.id)
                            {
                                // Status "1" replaces the row and "2" or "3" moves it to lost. Any
                                // other status, including "0", drops it from every list.
                                if (obj.status == "1")
                                {
                                    Sessionlist[i] = si;
                                }
                                else if (obj.status == "2" || obj.status == "3")
                                {
                                    SessionLostlist.Add(si);
                                    Sessionlist.Remove(Sessionlist[i]);
                                }
                                else
                                {
                                    // Only the in-progress and lost hints are refreshed below,
                                    // because the preheating list is not touched on this path.
                                    Sessionlist.Remove(Sessionlist[i]);
                                }
                                VisibilitySession = Sessionlist.Count <= 0 ? Visibility.Visible : Visibility.Collapsed;
                                VisibilityLost = SessionLostlist.Count <= 0 ? Visibility.Visible : Visibility.Collapsed;
                                return;
                            }
                        }
                    }
                }, null);
                }
                catch (Exception err)
                {
                    // The existing entry in MatchingHandler.Instance.MatchingData is not replaced
                    // on any path, so it keeps the first version of the session.
                    LogHelper.Error("get session error," + err.Message, err);
                }
            });
        }

        /// <summary>
        /// 初次进去窗口赋session
        /// </summary>
        /// <param name="sessionlist"></param>
        private void Instance_OnSession(List<MatchingModel> sessionlist)
        {
            try
            {
                // On a null list the three collections are replaced with empty ones. The
                // Visibility properties are not recomputed here and keep their previous values.
                if (sessionlist == null)
                {
                    LogHelper.Info("session is not null");
                    Sessionlist = new ObservableCollection<SessionItem>();
                    SessionPreheatinglist = new ObservableCollection<SessionItem>();
                    SessionLostlist = new ObservableCollection<SessionItem>();
                    return;
                }
                // The try/catch around this only covers queuing the work item. Exceptions thrown
                // while building the lists happen on the pool thread and are caught inside it.
                ThreadPool.QueueUserWorkItem((m) =>
                {
                    try
                    {
                    List<SessionItem> sl = new List<SessionItem>();//进行中
                    List<SessionItem> sl1 = new List<SessionItem>();
                    List<SessionItem> sl2 = new List<SessionItem>();
                    // The lists are built on the pool thread from the plain sessionlist data; only
                    // the final assignment needs the UI thread.
                    for (int j = 0; j < sessionlist.Count; j++)
                    {
                        List<SessionModel> l = new List<SessionModel>();
                        for (int i = 0; i < sessionlist[j].sessiondetails.Count; i++)
                        {
                            int ordercont = 0;
                            if (sessionlist[j].sessiondetails[i].sessionorders != null)
                            {
                                ordercont = sessionlist[j].sessiondetails[i].sessionorders.Where(x => x.status == "0").Select(x => decimal.ToInt32(x.qty)).ToList().Count();
                            }
                            l.Add(new SessionModel()
                            {
                                SerialNo = (i + 1).ToString(),
                                Id = sessionlist[j].sessiondetails[i].id,
                                ProductNm = sessionlist[j].sessiondetails[i].goodscode,
                                Deadline = sessionlist[j].sessiondetails[i].tenor,
                                Price = sessionlist[j].sessiondetails[i].price,
                                OrderQuantity = ordercont.ToString(),
                            });
                        }
                        SessionItem si = new SessionItem()
                        {
                            Groups = sessionlist[j].groups,
                            SessionID = sessionlist[j].id,
                            SessionStatus = sessionlist[j].status,
                            SerialNo = sessionlist[j].seq.ToString(),
                            Starttime = DateTime.Parse(sessionlist[j].sessionfromtime),
                            Endtime = DateTime.Parse(sessionlist[j].sessiontotime),
                            Thebidtime = DateTime.Parse(sessionlist[j].sessionfromtime).ToString("HH:mm") + "~" + DateTime.Parse(sessionlist[j].sessiontotime).ToString("HH:mm"),
                            CountDown = "4分25秒",
                            SessionInfolist = l,
                            TerminationCommand = this.TerminationCommand,
                            DeleteSessionCommand = this.DeleteSessionCommand,
                            EditSessionCommand = this.EditSessionCommand
                        };
                        // Sessions are routed by status: "1" goes to in-progress (sl), "0" to
                        // preheating (sl1), and "2" or "3" to lost (sl2).
                        switch (sessionlist[j].status)
                        {
                            case "1":
                                sl.Add(si);
                                break;
                            case "0":
                                sl1.Add(si);
                                break;
                            case "2":
                            case "3":
                                sl2.Add(si);
                                break;
                            // Any other status, such as "4" or "5" in SessionItem's status list,
                            // is left out of all three lists.
                            default:
                                break;
                        }
                    }
                    // The three collections and the three hints are assigned together in one
                    // Invoke, so the UI never shows a mix of old and new lists. An exception from
                    // the lambda comes back through Invoke to the catch below.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        Sessionlist = new ObservableCollection<SessionItem>(sl);
                        SessionPreheatinglist = new ObservableCollection<SessionItem>(sl1);
                        SessionLostlist = new ObservableCollection<SessionItem>(sl2);
                        VisibilitySession = Sessionlist.Count <= 0 ? Visibility.Visible : Visibility.Collapsed;
                        VisibilityPreheating = SessionPreheatinglist.Count <= 0 ? Visibility.Visible : Visibility.Collapsed;
                        VisibilityLost = SessionLostlist.Count <= 0 ? Visibility.Visible : Visibility.Collapsed;
                    });
                    }
                    catch (Exception err)
                    {
                        LogHelper.Error("get session error," + err.Message, err);
                    }
                });
            }
            catch (Exception err)
            {
                LogHelper.Error("get session error," + err.Message, err);
            }
        }

        /// <summary>
        /// Created when the type is first used, so it is bound to the dispatcher of that thread and
        /// its Tick runs there.
        /// </summary>
        private static DispatcherTimer readDataTimer = new DispatcherTimer();

        /// <summary>
        /// Rewrites CountDown for in-progress sessions only; preheating and lost rows keep the text
        /// they were built with.
        /// </summary>
        public void timeCycle(object sender, EventArgs e)
        {
            for (int i = 0; i < Sessionlist.Count; i++)
            {
                // The remaining time is computed from the item's Endtime and
                // DateTimeEx.ServerTime.
                TimeSpan countDown = Sessionlist[i].Endtime.Subtract(DateTimeEx.ServerTime);
                // TimeSpan.Hours excludes whole days, so 1 day 2 hours shows as 2 hours. With 1h
                // 5m 30s left the text is "1时5分30秒", and with 4m 25s left it is "4分25秒".
                if (countDown.Hours > 0)
                {
                    Sessionlist[i].CountDown = string.Format("{0}时{1}分{2}秒", countDown.Hours, countDown.Minutes, countDown.Seconds);
                }
                else
                {
                    // After Endtime the components turn negative while Hours stays at or below
                    // zero; 65 seconds past the end gives "-1分-5秒".
                    Sessionlist[i].CountDown = string.Format("{0}分{1}秒", countDown.Minutes, countDown.Seconds);
                }
            }
        }

        /// <summary>
        /// Passing null to CreateSessionViewModel sets up a new session rather than an existing
        /// one. ShowDialog blocks until the dialog closes.
        /// </summary>
        void OnCreateSessionCommandExecute()
        {
            CreateSessionWin win = new CreateSessionWin();
            CreateSessionViewModel vm = new CreateSessionViewModel(null);
            vm.MyWindow = win;
            win.Owner = Application.Current.MainWindow;
            win.DataContext = vm;
            win.ShowDialog();
        }

        bool CanCreateSessionCommand()
        {
            return true;
        }

        /// <summary>
        /// Passes the session's serial number and id to the termination hint dialog, which is modal
        /// over the main window.
        /// </summary>
        void OnTerminationExecute(SessionItem item)
        {
            HintWin win = new HintWin();
            HintWinViewModel vm = new HintWinViewModel(item.SerialNo, item.SessionID);
            vm.MyWindow = win;
            win.Owner = Application.Current.MainWindow;
            win.DataContext = vm;
            win.ShowDialog();
        }

        /// <summary>
        /// 撤销Session
        /// </summary>
        /// <param name="o"></param>
        void OnDeleteSessionExecute(SessionItem o)
        {
            // Action "2" with the session id is sent through addSession. The call is synchronous,
            // so the UI waits for the reply.
            MatchingModel model = new MatchingModel();
            model.Action = 2.ToString();
            model.id = o.SessionID;
            BaseReplyPo rsp = MatchingCEDASvr.Instance.addSession(model);
            string msg = "撤销失败";
            // A null reply and an unsuccessful reply both leave the failure message.
            if (rsp != null && rsp.IsSuccess())
            {
                msg = "已撤销Session " + o.SerialNo + ",稍后您可到已失效查看";
            }
            // The lists are not changed here; a session leaves its list only when
            // Instance_OnSessionModeljk later receives its new status.
            Hint2Win win = new Hint2Win(msg);
            win.ShowDialog();
        }

        /// <summary>
        /// 开启编辑Session
        /// </summary>
        /// <param name="o"></param>
        void OnTEditSessionExecute(SessionItem o)
        {
            // A fresh window replaces editwin each time, so Instance_OnSessionModeljk always
            // closes the dialog for the latest edit.
            editwin = new CreateSessionWin();
            // Recorded before ShowDialog, because the dialog blocks this method while update
            // events can still close it.
            EditSessionId = o.SessionID;
            CreateSessionViewModel vm = new CreateSessionViewModel(o);
            vm.MyWindow = editwin;
            editwin.Owner = Application.Current.MainWindow;
            editwin.DataContext = vm;
            // EditSessionId is not cleared after the dialog closes, so it still holds the last
            // edited id.
            editwin.ShowDialog();
        }

        /// <summary>
        /// Opens group management as a modal dialog owned by the main window.
        /// </summary>
        void OnGroupSetCommandExecute()
        {
            GroupManageWin win = new GroupManageWin();
            GroupManageViewModel vm = new GroupManageViewModel();
            vm.MyWindow = win;
            win.Owner = Application.Current.MainWindow;
            win.DataContext = vm;
            win.ShowDialog();
        }
    }

    /// <summary>
    /// 见面
    /// </summary>
    public class SessionItem : BaseViewModel
    {
        /// <summary>
        /// 编辑Session
        /// </summary>
        public ICommand EditSessionCommand { get; set; }
        /// <summary>
        /// 撤销Session
        /// </summary>
        public ICommand DeleteSessionCommand { get; set; }
        /// <summary>
        /// 完成Session
        /// </summary>
        public ICommand DoneSessionCommand { get; set; }
        /// <summary>
        /// 终止见面
        /// </summary>
        public ICommand TerminationCommand { get; set; }
        /// <summary>
        /// 挂牌时刻
        /// </summary>
        public string MatchingTime { get; set; }
        /// <summary>
        /// Compared with MatchingModel.id and Sessiondetail.sessionid to find the row to replace,
        /// move or update. The properties without a backing field raise no change notification, so
        /// they are only read as set when the item is built.
        /// </summary>
        public string SessionID { get; set; }
        public string SerialNo { get; set; }
        /// <summary>
        /// 该Session的状态
        /// 0-已挂牌 1-进行中  2-待摇奖  3-已终止  4-已完成  5-失效（不满足交易要求）
        /// </summary>
        public string SessionStatus { get; set; }
        /// <summary>
        /// 请求接受时间 
        /// </summary>
        public string Thebidtime { get; set; }
        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime Starttime { get; set; }
        /// <summary>
        /// 结束时刻
        /// </summary>
        public DateTime Endtime { get; set; }
        /// <summary>
        /// Ofr值
        /// </summary>
        public string OfrValue { get; set; }
        /// <summary>
        /// 最新Bid值
        /// </summary>
        public string BidValue { get; set; }
        /// <summary>
        /// 可见范围
        /// </summary>
        public string Groups { get; set; }

        /// <summary>
        /// 倒计时
        /// </summary>
        private string countDown;
        /// <summary>
        /// Raises a change notification, since timeCycle rewrites it every second on rows already
        /// on screen.
        /// </summary>
        public string CountDown
        {
            get { return countDown; }
            set { Set(() => CountDown, ref countDown, value); }
        }

        /// <summary>
        /// sessin详情集合
        /// </summary>
        private List<SessionModel> sessionInfolist;
        /// <summary>
        /// The whole list is assigned once when the item is built. Instance_OnSendSession then
        /// changes OrderQuantity on its entries in place without replacing the list.
        /// </summary>
        public List<SessionModel> SessionInfolist
        {
            get { return sessionInfolist; }
            set { Set(() => SessionInfolist, ref sessionInfolist, value); }
        }

        /// <summary>
        /// 选中
        /// </summary>
        private SessionModel selectsessioninfo;
        /// <summary>
        /// Holds the detail row selected within this session; nothing in the monitor view model
        /// reads or sets it.
        /// </summary>
        public SessionModel SelectSessionInfo
        {
            get { return selectsessioninfo; }
            set { Set(() => SelectSessionInfo, ref selectsessioninfo, value); }
        }
    }
}
