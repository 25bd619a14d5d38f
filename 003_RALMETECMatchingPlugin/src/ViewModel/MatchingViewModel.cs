/*
 * A WPF view model for a matching screen that keeps two observable collections of sessions, one in
 * progress (status "4") and one completed (status "5"), fed by events from
 * MatchingHandler.Instance. A full snapshot event rebuilds both collections, a single-session
 * event adds a session or moves it to the completed list, and an order event patches one detail
 * row's order lists in place. Each built row is given this view model's commands, so the row
 * templates call back into the handlers here. Those handlers build request objects, send them
 * through MatchingCEDASvr.Instance and mostly report the outcome in a Hint2Win dialog. A shared
 * one-second DispatcherTimer refreshes every in-progress session's countdown against
 * DateTimeEx.ServerTime.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Collections.ObjectModel;
using RALMETEC.Matching.Plugin.Model;
using System.Windows.Input;
using RALMETEC.Matching.Plugin.View;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Windows;
using RALMETEC.Matching.Plugin.Utils;
using RALMETEC.Frame.Utils.Report;
using RALMETEC.Common;
using RALMETEC.Frame.Utils;

namespace RALMETEC.Matching.Plugin.ViewModel
{
    /// <summary>
    /// 匹配视图模型
    /// </summary>
    public class MatchingViewModel : BaseViewModel
    {
        /// <summary>
        /// Sessions with status "4". The whole collection is replaced by Instance_OnSession, and
        /// single items are added or removed by Instance_OnSessionModelpp.
        /// </summary>
        ObservableCollection<SessionItem> sessionlist = new ObservableCollection<SessionItem>();
        /// <summary>
        /// Sessions with status "5". They arrive either from a full snapshot or when
        /// Instance_OnSessionModelpp moves a session out of sessionlist.
        /// </summary>
        ObservableCollection<SessionItem> sessionDonelist = new ObservableCollection<SessionItem>();
        /// <summary>
        /// Static, so all instances share it. Each constructor adds its own Tick handler and calls
        /// Start again, so every constructed instance refreshes countdowns on the same tick.
        /// </summary>
        static DispatcherTimer readDataTimer = new DispatcherTimer();
        /// <summary>
        /// Visible only while sessionlist is empty, so a placeholder can show in place of the list.
        /// </summary>
        Visibility visibilityPreheating;
        /// <summary>
        /// Set to Collapsed when sessionDonelist has items and to Visible when it is empty.
        /// </summary>
        Visibility visibilityDone;
        /// <summary>
        /// Starts collapsed. It becomes Visible when there are in-progress sessions and the first
        /// tab (index 1) is not the selected one.
        /// </summary>
        Visibility redVisibility = Visibility.Collapsed;

        public Visibility VisibilityPreheating
        {
            get => this.visibilityPreheating;
            set
            {
                this.Set(() => this.VisibilityPreheating, ref this.visibilityPreheating, value);
            }
        }
        public Visibility VisibilityDone
        {
            get => this.visibilityDone;
            set
            {
                this.Set(() => this.VisibilityDone, ref this.visibilityDone, value);
            }
        }
        /// <summary>
        /// Instance_OnSession replaces the collection through this setter rather than clearing it,
        /// so bindings must pick up the new instance from the change notification.
        /// </summary>
        public ObservableCollection<SessionItem> Sessionlist
        {
            get => this.sessionlist;
            set
            {
                this.Set(() => this.Sessionlist, ref this.sessionlist, value);
            }
        }
        public ObservableCollection<SessionItem> SessionDonelist
        {
            get => this.sessionDonelist;
            set
            {
                this.Set(() => this.SessionDonelist, ref this.sessionDonelist, value);
            }
        }
        public Visibility RedVisibility
        {
            get => this.redVisibility;
            set
            {
                this.Set(() => this.RedVisibility, ref this.redVisibility, value);
            }
        }
        /// <summary>
        /// 新增场次
        /// </summary>
        public ICommand CreateSessionCommand
        {
            get
            {
                // Every read of the property builds a new RelayCommand. CanCreateSessionCommand
                // always returns true, so the command is always enabled.
                return new RelayCommand(OnCreateSessionCommandExecute, CanCreateSessionCommand);
            }
        }
        /// <summary>
        /// 场次配对
        /// </summary>
        public ICommand MatchingCommand
        {
            get
            {
                // The parameter is the detail row's SessionModel, which carries the chosen offer
                // and bid keys and the volume text.
                return new RelayCommand<SessionModel>((SessionModel o) => { OnMatchingExecute(o); });
            }
        }
        /// <summary>
        /// 完成本轮撮合
        /// </summary>
        public ICommand DoneSessionCommand
        {
            get
            {
                // The parameter is the session id string, passed on as the id of the request.
                return new RelayCommand<string>((string o) => { OnDoneSession(o); });
            }
        }
        /// <summary>
        /// 取消撮合
        /// </summary>
        public ICommand DelMatchingCommand
        {
            get
            {
                // The parameter array holds the detail id at index 0, the exec order id at index 1
                // and a quantity convertible to decimal at index 2.
                return new RelayCommand<object[]>((object[] o) => { OnDelMatchingExecute(o); });
            }
        }
        /// <summary>
        /// 资产-选中
        /// </summary>
        public ICommand OfrIsCheckedCommand
        {
            get
            {
                // Executing this does nothing, because OnOfrIsCheckedExecute has an empty body. It
                // is still attached to every open offer order.
                return new RelayCommand<object[]>((object[] o) => { OnOfrIsCheckedExecute(o); });
            }
        }
        /// <summary>
        /// 资金-选中
        /// </summary>
        public ICommand BidIsCheckedCommand
        {
            get
            {
                // Executing this does nothing, because OnBidIsCheckedExecute has an empty body. It
                // is still attached to every open bid order.
                return new RelayCommand<object[]>((object[] o) => { OnBidIsCheckedExecute(o); }); ;
            }
        }
        /// <summary>
        /// 成交-选中
        /// </summary>
        public ICommand ExecordersCheckedCommand
        {
            get
            {
                // Acts as a select-all for a detail row: it pushes the row's IsCheck onto all of
                // its exec orders.
                return new RelayCommand<SessionModel>((SessionModel o) => { OnExecordersCheckedExecute(o); });
            }
        }
        /// <summary>
        /// 发布
        /// </summary>
        public ICommand ToPublishCommand
        {
            get
            {
                // Publishes only the exec orders that are checked in the given detail row.
                return new RelayCommand<SessionModel>((SessionModel o) => { OnToPublishExecute(o); });
            }
        }
        /// <summary>
        /// 显示详情
        /// </summary>
        public ICommand RowCommand
        {
            get
            {
                // The parameter is the SessionItem whose SelectSessionInfo is the detail row that
                // was clicked.
                return new RelayCommand<SessionItem>((SessionItem o) => { this.OnRowExecute(o); });
            }
        }
        public ICommand GroupSetCommand
        {
            get
            {
                return new RelayCommand(this.OnGroupSetCommandExecute);
            }
        }

        /// <summary>
        /// Opens the group management window as a modal dialog owned by the main window. ShowDialog
        /// blocks here until that window closes.
        /// </summary>
        private void OnGroupSetCommandExecute()
        {
            GroupManageWin win = new GroupManageWin();
            GroupManageViewModel vm = new GroupManageViewModel();
            vm.MyWindow = win;
            win.Owner = System.Windows.Application.Current.MainWindow;
            win.DataContext = vm;
            win.ShowDialog();
        }
        /// <summary>
        /// Gives the details accordion behaviour: every other row is collapsed and shows " &gt;  ",
        /// and the selected row toggles. For example, clicking an expanded row collapses it, which
        /// leaves no row open; clicking a collapsed row expands it and shows " ∨  ".
        /// </summary>
        private void OnRowExecute(SessionItem rowVis)
        {
            // Does nothing when there is no item or no row is selected. Without this guard,
            // SelectSessionInfo would be dereferenced below.
            if (rowVis == null || rowVis.SelectSessionInfo == null)
            {
                return;
            }
            for (int i = 0; i < rowVis.SessionInfolist.Count; i++)
            {
                if (rowVis.SessionInfolist[i] != rowVis.SelectSessionInfo)
                {
                    rowVis.SessionInfolist[i].DoneName = " >  ";
                    rowVis.SessionInfolist[i].RowVisibility = Visibility.Collapsed;
                }
            }

            rowVis.SelectSessionInfo.RowVisibility = rowVis.SelectSessionInfo.RowVisibility == Visibility.Collapsed ? Visibility.Visible : Visibility.Collapsed;
            // The arrow text is derived from the visibility just set, so glyph and state cannot
            // disagree.
            rowVis.SelectSessionInfo.DoneName = rowVis.SelectSessionInfo.RowVisibility == Visibility.Collapsed ? " >  " : " ∨  ";
        }

        /// <summary>
        /// 发布
        /// </summary>
        /// <param name="o"></param>
        private void OnToPublishExecute(SessionModel o)
        {
            SessionModel sessionmodel = new SessionModel();
            SendInput input = new SendInput();
            input.action = "1";
            // Only exec orders with IsCheck == true are sent. Each becomes an ordermodel that
            // pairs the order id with the detail row's Id as sessiondetailid.
            List<Execorder> chose = o.Execorders.Where(x => x.IsCheck == true).ToList();
            List<ordermodel> order = new List<ordermodel>();
            foreach (var ex in chose)
            {
                order.Add(new ordermodel() { id = ex.id, sessiondetailid = o.Id });
            }
            input.orderList = order;
            string mes = "未选中要发布的内容";
            // When nothing is checked, no request goes out and the dialog shows the "nothing
            // selected" message.
            if (chose.Count > 0)
            {
                mes = "发布失败";
                BaseReplyPo result = MatchingCEDASvr.Instance.SendSession(input);
                // A null reply counts as failure, just like a reply that is not a success.
                if (result != null && result.IsSuccess())
                {
                    mes = "发布成功";
                }
            }

            // The dialog is shown on every path, whether nothing was selected, the send failed or
            // it succeeded.
            Hint2Win win = new Hint2Win(mes);
            win.ShowDialog();
        }

        /// <summary>
        /// 成交-选中
        /// </summary>
        /// <param name="sessionmodel"></param>
        private void OnExecordersCheckedExecute(SessionModel sessionmodel)
        {
            // Copies the row's IsCheck onto each exec order, so a row with three orders ends with
            // all three checked or all three unchecked.
            for (int i = 0; i < sessionmodel.Execorders.Count; i++)
            {
                sessionmodel.Execorders[i].IsCheck = sessionmodel.IsCheck;
            }
        }
        /// <summary>
        /// 资产-选中
        /// </summary>
        /// <param name="values"></param>
        private void OnOfrIsCheckedExecute(object[] values)
        {

        }
        /// <summary>
        /// 资金-选中
        /// </summary>
        /// <param name="values"></param>
        private void OnBidIsCheckedExecute(object[] values)
        {

        }

        #region 处理单个场次的命令
        /// <summary>
        /// 完成本轮撮合
        /// </summary>
        /// <param name="obj"></param>
        private void OnDoneSession(string obj)
        {
            // Action "5" is sent through addSession. The reply only chooses the message text;
            // neither session list is changed here, and they change only through later pushes
            // handled in Instance_OnSessionModelpp or Instance_OnSession.
            MatchingModel info = new MatchingModel();
            info.Action = "5";
            info.id = obj;
            BaseReplyPo result = MatchingCEDASvr.Instance.addSession(info);
            string mes = "完成失败!";
            if (result != null && result.IsSuccess())
            {
                mes = "完成匹配!";
            }

            Hint2Win win = new Hint2Win(mes);
            win.ShowDialog();

        }
        private void OnMatchingExecute(SessionModel sessionmodel)
        {
            // Hides any earlier hint first, so that a failure hint stays visible only if this
            // attempt fails too.
            sessionmodel.HintVisibility = Visibility.Collapsed;
            Sessiondetail input = new Sessiondetail();
            // matchingAction "0" marks a match request; OnDelMatchingExecute uses "1" on the same
            // SessionMatching call.
            input.matchingAction = "0";
            input.id = sessionmodel.Id;
            input.sessionid = sessionmodel.Sessionid;
            // "--" is the placeholder key when no offer or bid is chosen; a volume of exactly "0"
            // or one that is not a number is rejected with the hint.
            if (sessionmodel.OfrKey == "--" || sessionmodel.BidKey == "--" || sessionmodel.VolVal == "0" || !decimal.TryParse(sessionmodel.VolVal, out _))
            {
                sessionmodel.HintVisibility = Visibility.Visible;
                return;
            }
            // Builds one order per side from the same volume. For example, VolVal "150" gives the
            // offer (side "0") and the bid (side "1") qty 150 each, sent offer first and bid
            // second.
            Sessionorder ofr = new Sessionorder();
            Sessionorder bid = new Sessionorder();
            ofr.id = sessionmodel.OfrKey;
            ofr.bankcode = sessionmodel.OfrName;
            ofr.qty = Convert.ToDecimal(sessionmodel.VolVal);
            ofr.side = "0";
            bid.id = sessionmodel.BidKey;
            bid.bankcode = sessionmodel.BidName;
            bid.qty = Convert.ToDecimal(sessionmodel.VolVal);
            bid.side = "1";
            input.sessionorders = new List<Sessionorder>() { ofr, bid };

            BaseReplyPo result = MatchingCEDASvr.Instance.SessionMatching(input);
            // A reply that is not a success brings the hint back. On success the hint stays
            // hidden.
            if (!result.IsSuccess())
            {
                sessionmodel.HintVisibility = Visibility.Visible;
            }
        }


        /// <summary>
        /// 取消撮合
        /// </summary>
        /// <param name="obj"></param>
        private void OnDelMatchingExecute(object[] obj)
        {
            // Cancels one exec order with matchingAction "1", sending its id and quantity under
            // the given detail id. The reply is not inspected and nothing is shown.
            Sessiondetail input = new Sessiondetail();
            input.matchingAction = "1";
            input.id = obj[0].ToString();
            // obj[1] and obj[2] are read without a length check, so the bound parameter must
            // supply all three elements.
            input.execorders = new List<Execorder>() { new Execorder() { id = obj[1].ToString(), qty = Convert.ToDecimal(obj[2]) } };
            MatchingCEDASvr.Instance.SessionMatching(input);

        }


        #endregion


        #region 处理所有场次新增

        private bool CanCreateSessionCommand()
        {
            return true;
        }


        /// <summary>
        /// Opens the create-session window modally, owned by the main window, with a view model
        /// built from a null argument.
        /// </summary>
        private void OnCreateSessionCommandExecute()
        {
            CreateSessionWin pwin = new CreateSessionWin();
            CreateSessionViewModel vm = new CreateSessionViewModel(null);
            vm.MyWindow = pwin;
            pwin.Owner = Application.Current.MainWindow;
            pwin.DataContext = vm;
            pwin.ShowDialog();
        }
        #endregion


        /// <summary>
        /// 构造
        /// </summary>
        public MatchingViewModel()
        {
            // Subscribes to three handler events: a full snapshot, a single session change and an
            // order update. All three write into the collections above.
            MatchingHandler.Instance.OnSessionpp += Instance_OnSession;
            MatchingHandler.Instance.OnSessionModelpp += Instance_OnSessionModelpp;
            MatchingHandler.Instance.OnExeorder += Instance_OnExeorder;

            readDataTimer.Tick += timeCycle;                          //设置参数
            // One-second ticks, so the countdown text changes once per second.
            readDataTimer.Interval = new TimeSpan(0, 0, 0, 1);
            readDataTimer.Start();
        }

        /// <summary>
        /// Passing through false before true makes IsOpen change value even when it was already
        /// true.
        /// </summary>
        public void Instance_Set(object obj)
        {
            this.IsOpen = false;
            this.IsOpen = true;
        }

        /// <summary>
        /// The parameter must parse as an int, or int.Parse throws. Index 1 hides the red marker.
        /// Any other index shows it only when sessions are in progress, and otherwise leaves it
        /// unchanged.
        /// </summary>
        public void Instance_SelectTabItemChange(object obj)
        {
            if (int.Parse(obj.ToString()) == 1)
            {
                this.RedVisibility = Visibility.Collapsed;
            }
            else
            {
                if (Sessionlist.Count > 0)
                {
                    this.RedVisibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Handles a push for one session. Statuses other than "4" and "5" are ignored; "4" appends
        /// the session, and "5" moves it to the completed list.
        /// </summary>
        private void Instance_OnSessionModelpp(MatchingModel obj)
        {
            if (obj.status != "4" && obj.status != "5") //等于4时是新增(进行中)，于5时是删除(已完成)
            {
                return;
            }
            // The work is queued on a pool thread, but all the building and list updates run
            // inside the Send callback on the UI dispatcher.
            ThreadPool.QueueUserWorkItem(t =>
            {
                // Installs the application dispatcher as this pool thread's synchronization
                // context. This lets SynchronizationContext.Current.Send run the callback
                // synchronously on the UI thread.
                SynchronizationContext.SetSynchronizationContext(
                                                                new DispatcherSynchronizationContext(
                                                                    System.Windows.Application.Current.Dispatcher));
                // Send passes exceptions back to this thread, so any failure in the callback, such
                // as a DateTime.Parse error, is logged here and the session is not added.
                try
                {
                SynchronizationContext.Current.Send(pl =>
                {
                    List<SessionModel> sessioninfo = new List<SessionModel>();
                    for (int i = 0; i < obj.sessiondetails.Count; i++)
                    { 
                        // Open offers are orders with side "0" and status "0". The
                        // non-short-circuit & gives the same result for these bools.
                        List<Sessionorder> OfrOrders = obj.sessiondetails[i].sessionorders.Where(x => x.side == "0" & x.status == "0").ToList();
                        foreach (var v in OfrOrders)
                        {
                            v.OfrIsCheckedCommand = this.OfrIsCheckedCommand;
                        }

                        List<Sessionorder> BidOrders = obj.sessiondetails[i].sessionorders.Where(x => x.side == "1" & x.status == "0").ToList();
                        foreach (var v in BidOrders)
                        {
                            v.BidIsCheckedCommand = this.BidIsCheckedCommand;
                        }

                        // Exec orders with status "1" are left out. The rest get the cancel and
                        // select commands.
                        List<Execorder> Execorders = obj.sessiondetails[i].execorders.Where(x => x.status != "1").ToList();
                        foreach (var v in Execorders)
                        {
                            v.ExecordersCheckedCommand = this.ExecordersCheckedCommand;
                            v.DelMatchingCommand = this.DelMatchingCommand;
                        }

                        // Open orders of either side that still have a positive quantity.
                        List<Sessionorder> Sessionorders = obj.sessiondetails[i].sessionorders.Where(x => x.status == "0" && x.qty > 0).ToList(); 

                        // Matching is enabled only when there is at least one open offer and one
                        // open bid. For example, two offers and no bids give false.
                        bool MIsEnabled = OfrOrders.Count > 0 & BidOrders.Count > 0;

                        // SerialNo is the 1-based position of the detail within its session, so
                        // the third detail shows "3".
                        sessioninfo.Add(new SessionModel()
                        {
                            MIsEnabled = MIsEnabled,
                            OfrCount = obj.sessiondetails[i].ofrCount,
                            BidCount = obj.sessiondetails[i].bidCount,
                            Id = obj.sessiondetails[i].id,
                            Sessionid = obj.sessiondetails[i].sessionid,
                            SerialNo = (i + 1).ToString() ?? "",
                            ProductNm = obj.sessiondetails[i].goodscode,
                            Deadline = obj.sessiondetails[i].tenor,
                            Price = obj.sessiondetails[i].price,
                            MatchingCommand = this.MatchingCommand,
                            RowCommand = RowCommand,
                            ExecordersCheckedCommand = this.ExecordersCheckedCommand,
                            ToPublishCommand = this.ToPublishCommand,
                            OfrOrders = OfrOrders,
                            BidOrders = BidOrders,
                            Sessionorders = Sessionorders,
                            Execorders = Execorders
                        });

                    }


                    // Thebidtime joins the start and end times as HH:mm, for example
                    // "09:30~10:00". DateTime.Parse throws when either value cannot be parsed.
                    SessionItem session = new SessionItem()
                    {
                        SerialNo = obj.seq + "",
                        SessionID = obj.id,
                        MatchingTime = obj.MatchingTime,
                        Thebidtime = DateTime.Parse(obj.sessionfromtime).ToString("HH:mm") + "~" + DateTime.Parse(obj.sessiontotime).ToString("HH:mm"),
                        SessionInfolist = sessioninfo,
                        DoneSessionCommand = DoneSessionCommand
                    };
                    
                    // Appends with no check for an existing SessionID, so a repeated status "4"
                    // push for the same session lists it twice.
                    if (obj.status == "4") //于4时是新增(进行中)
                    {
                        Sessionlist.Add(session);
                        RedVisibility = Sessionlist.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
                        VisibilityPreheating = Sessionlist.Count > 0 ? Visibility.Collapsed : Visibility.Visible;
                    }
                    else if (obj.status == "5") //于5时是删除(已完成)
                    {
                        // Looks for the session by SessionID. Only when it is found is the freshly
                        // built copy added to the completed list and the old entry removed; an
                        // unknown id changes nothing.
                        for (int i = 0; i < Sessionlist.Count; i++)
                        {
                            if (Sessionlist[i].SessionID == obj.id)
                            {
                                SessionDonelist.Add(session);
                                Sessionlist.Remove(Sessionlist[i]);
                                RedVisibility = Sessionlist.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
                                VisibilityPreheating = Sessionlist.Count > 0 ? Visibility.Collapsed : Visibility.Visible;
                                VisibilityDone = SessionDonelist.Count > 0 ? Visibility.Collapsed : Visibility.Visible;
                                // Stops after the first match, because removing an item shifts the
                                // indexes that follow.
                                break;
                            }
                        }
                    }
                }, null);
                }
                catch (Exception ex)
                {
                    RALMETEC.Frame.Utils.LogHelper.Error("get session error," + ex.Message, ex);
                }
            });
        }

        /// <summary>
        /// Finds the detail rows whose Id equals the pushed detail's id across all in-progress
        /// sessions. It replaces their four order lists using the same filters used when rows are
        /// built. The completed list is not searched, and every matching row is updated, not just
        /// the first.
        /// </summary>
        private void Instance_OnExeorder(Sessiondetail obj)
        {
            for (int i = 0; i < Sessionlist.Count; i++)
            {
                for (int j = 0; j < Sessionlist[i].SessionInfolist.Count; j++)
                {
                    if (Sessionlist[i].SessionInfolist[j].Id == obj.id)
                    {
                        List<Sessionorder> OfrOrders = obj.sessionorders.Where(x => x.side == "0" & x.status == "0").ToList();
                        foreach (var v in OfrOrders)
                        {
                            v.OfrIsCheckedCommand = this.OfrIsCheckedCommand;
                        }

                        List<Sessionorder> BidOrders = obj.sessionorders.Where(x => x.side == "1" & x.status == "0").ToList();
                        foreach (var v in BidOrders)
                        {
                            v.BidIsCheckedCommand = this.BidIsCheckedCommand;
                        }

                        List<Execorder> Execorders = obj.execorders.Where(x => x.status != "1").ToList();
                        foreach (var v in Execorders)
                        {
                            v.ExecordersCheckedCommand = this.ExecordersCheckedCommand;
                            v.DelMatchingCommand = this.DelMatchingCommand;
                        }

                        List<Sessionorder> Sessionorders = obj.sessionorders.Where(x => x.status == "0" && x.qty > 0).ToList();

                        // The lists are replaced rather than edited, so each setter on
                        // SessionModel is what tells the row's bindings about the change.
                        Sessionlist[i].SessionInfolist[j].OfrOrders = OfrOrders;
                        Sessionlist[i].SessionInfolist[j].BidOrders = BidOrders;
                        Sessionlist[i].SessionInfolist[j].Execorders = Execorders;
                        Sessionlist[i].SessionInfolist[j].Sessionorders = Sessionorders;
                    }
                }
            }
        }

        /// <summary>
        /// Handles a full snapshot. Both collections are rebuilt from it on a pool thread and then
        /// swapped in on the UI thread.
        /// </summary>
        private void Instance_OnSession(List<MatchingModel> sessionlist)
        {
            try
            {
                // A null or empty snapshot clears both lists and hides the red marker on the
                // dispatcher, then returns before any building starts.
                if (sessionlist == null || sessionlist.Count == 0)
                {
                    LogHelper.Info("session is not null");
                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                    this.Sessionlist = new ObservableCollection<SessionItem>();
                    this.RedVisibility = Visibility.Collapsed;
                    this.SessionDonelist = new ObservableCollection<SessionItem>();
                    }));
                    return;
                }

                // Accumulators for the pool-thread work item: in-progress sessions go into the
                // first, completed ones into the second.
                List<SessionItem> sessionitem = new List<SessionItem>();
                List<SessionItem> sessionitemdone = new List<SessionItem>();
                // The lists are built on a pool thread and only the collection replacement is
                // marshalled to the dispatcher; an exception thrown inside the work item is
                // caught and logged there, since the surrounding try only covers queueing.
                ThreadPool.QueueUserWorkItem(t =>
                {
                    try
                    {
                    for (int i = 0; i < sessionlist.Count; i++)
                    {
                        // Sessions with any status other than "4" or "5" are skipped and appear in
                        // neither list.
                        if (sessionlist[i].status == "4" || sessionlist[i].status == "5")
                        {
                            List<SessionModel> sessioninfo = new List<SessionModel>();
                            for (int j = 0; j < sessionlist[i].sessiondetails.Count; j++)
                            {
                                List<Sessionorder> OfrOrders = sessionlist[i].sessiondetails[j].sessionorders.Where(x => x.side == "0" & x.status == "0").ToList();
                                foreach (var v in OfrOrders)
                                {
                                    v.OfrIsCheckedCommand = this.OfrIsCheckedCommand;
                                }

                                List<Sessionorder> BidOrders = sessionlist[i].sessiondetails[j].sessionorders.Where(x => x.side == "1" & x.status == "0").ToList();
                                foreach (var v in BidOrders)
                                {
                                    v.BidIsCheckedCommand = this.BidIsCheckedCommand;
                                }

                                List<Execorder> Execorders = sessionlist[i].sessiondetails[j].execorders.Where(x => x.status != "1").ToList();
                                foreach (var v in Execorders)
                                  {
                                    v.ExecordersCheckedCommand = this.ExecordersCheckedCommand;
                                    v.DelMatchingCommand = this.DelMatchingCommand;
                                }

                                List<Sessionorder> Sessionorders = sessionlist[i].sessiondetails[j].sessionorders.Where(x => x.status == "0" && x.qty > 0).ToList();

                                // Same rule as in Instance_OnSessionModelpp: there must be at
                                // least one open offer and one open bid.
                                bool MIsEnabled = OfrOrders.Count > 0 & BidOrders.Count > 0;

                                sessioninfo.Add(new SessionModel()
                                {
                                    MIsEnabled = MIsEnabled,
                                    OfrCount = sessionlist[i].sessiondetails[j].ofrCount,
                                    BidCount = sessionlist[i].sessiondetails[j].bidCount,                                    
                                    Id = sessionlist[i].sessiondetails[j].id,
                                    Sessionid = sessionlist[i].sessiondetails[j].sessionid,
                                    SerialNo = (j + 1).ToString() ?? "",
                                    ProductNm = sessionlist[i].sessiondetails[j].goodscode,
                                    Deadline = sessionlist[i].sessiondetails[j].tenor,
                                    Price = sessionlist[i].sessiondetails[j].price,
                                    MatchingCommand = this.MatchingCommand,
                                    RowCommand = RowCommand,
                                    ExecordersCheckedCommand = this.ExecordersCheckedCommand,
                                    ToPublishCommand = this.ToPublishCommand,
                                    OfrOrders = OfrOrders,
                                    BidOrders = BidOrders,
                                    Sessionorders = Sessionorders,
                                    Execorders = Execorders
                                });
                                
                            }


                            SessionItem session = new SessionItem()
                            {                                
                                SerialNo = sessionlist[i].seq + "",
                                SessionID = sessionlist[i].id,
                                MatchingTime = sessionlist[i].MatchingTime,
                                Thebidtime = DateTime.Parse(sessionlist[i].sessionfromtime).ToString("HH:mm") + "~" + DateTime.Parse(sessionlist[i].sessiontotime).ToString("HH:mm"),
                                SessionInfolist = sessioninfo,
                                DoneSessionCommand = DoneSessionCommand
                            };

                            // Status "4" goes to the in-progress list and "5" to the completed
                            // list, keeping their order from the snapshot.
                            switch (sessionlist[i].status)
                            {
                                case "4":
                                    sessionitem.Add(session);
                                    break;
                                case "5":
                                    sessionitemdone.Add(session);
                                    break;
                            }
                        }
                    }
                    // Dispatcher.Invoke runs synchronously on the UI thread. Both collections and
                    // all three visibilities are set together, so the view never sees one list
                    // updated without the other.
                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                    this.Sessionlist = new ObservableCollection<SessionItem>(sessionitem);
                    this.SessionDonelist = new ObservableCollection<SessionItem>(sessionitemdone);
                    RedVisibility = Sessionlist.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
                    VisibilityPreheating = Sessionlist.Count > 0 ? Visibility.Collapsed : Visibility.Visible;
                    VisibilityDone = SessionDonelist.Count > 0 ? Visibility.Collapsed : Visibility.Visible;
                    }));
                    }
                    catch (Exception ex)
                    {
                        RALMETEC.Frame.Utils.LogHelper.Error("get session error," + ex.Message, ex);
                    }
                });
            }
            catch (Exception ec)
            {
                RALMETEC.Frame.Utils.LogHelper.Error("get session error," + ec.Message, ec);
            }
        }

        /// <summary>
        /// For each in-progress session, subtracts server time from MatchingTime and writes the
        /// remainder as text. For example, 1 h 5 min 3 s gives "1时5分3秒" and 4 min 10 s gives
        /// "4分10秒".
        /// </summary>
        public void timeCycle(object sender, System.EventArgs e)
        {
            for (int i = 0; i < Sessionlist.Count; i++)
            {
                // Convert.ToDateTime needs MatchingTime to be parseable. Once that time has
                // passed, the span is negative and the printed components are negative too.
                TimeSpan timejj = Convert.ToDateTime(Sessionlist[i].MatchingTime).Subtract(DateTimeEx.ServerTime);
                // TimeSpan.Hours is only the hours component, 0 to 23, so whole days are not
                // shown; a 25-hour span prints as 1 hour.
                if (timejj.Hours > 0)
                {
                    Sessionlist[i].CountDown = string.Format("{0}时{1}分{2}秒", timejj.Hours, timejj.Minutes, timejj.Seconds);
                }
                else
                {
                    Sessionlist[i].CountDown = string.Format("{0}分{1}秒", timejj.Minutes, timejj.Seconds);
                }
            }
        }
    }

}
