/*
 * Drives a WPF summary screen of sessions and their exec orders for one query date.
 * OnSelectedExecute asks MatchingCEDASvr for the date's sessions on a thread-pool thread and
 * caches the full result in SessionDataList. The filter setters (session name, tenor, bank text,
 * product) only re-run OnSelectedChange over that cache, and the result is prepared and published
 * through Instance_OnSessionexeorders, which also attaches each row's commands. Changing DateT, a
 * successful Send, or a pushed status "5" triggers a fresh server query instead. The remaining
 * commands open modal dialogs owned by the main window.
 */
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
    public class SummaryViewModel : BaseViewModel
    {
        /// <summary>
        /// Filtered list bound to the view; it is replaced wholesale on each refresh, never edited
        /// in place.
        /// </summary>
        private ObservableCollection<SessionExeOrderModel> sessionlist = new ObservableCollection<SessionExeOrderModel>();
        private ObservableCollection<ParameterModel> parameterList = new ObservableCollection<ParameterModel>();
        private ParameterModel parameterSelect = new ParameterModel();
        private ObservableCollection<string> productNmDataList = new ObservableCollection<string>();
        private ObservableCollection<string> sessionNameList = new ObservableCollection<string>();
        /// <summary>
        /// Unfiltered result of the last date query; stays null until the first query completes.
        /// </summary>
        private List<SessionExeOrderModel> SessionDataList;
        /// <summary>
        /// Kept as text but parsed back with Convert.ToDateTime on every query, so any value
        /// assigned must be parseable under the current culture.
        /// </summary>
        private string dateT = DateTimeEx.ServerTime.ToString();
        /// <summary>
        /// The "全部" entry means no filter; the same applies to TimeLimit below.
        /// </summary>
        private string sessionName = "全部";
        private string timeLimit = "全部";
        /// <summary>
        /// Null or empty means no bank filter.
        /// </summary>
        private string bankName;
        private ObservableCollection<LogModel> logsList = new ObservableCollection<LogModel>();
        private bool isLogsOpen = false;

        public ObservableCollection<SessionExeOrderModel> Sessionlist
        {
            get => sessionlist;
            set => Set(() => Sessionlist, ref sessionlist, value);
        }

        /// <summary>
		/// 产品名称列表
		/// </summary>
		public ObservableCollection<ParameterModel> ParameterList
        {
            get => parameterList;
            set => Set(() => ParameterList, ref parameterList, value);
        }

        /// <summary>
		/// 选择产品
		/// </summary>
		public ParameterModel ParameterSelect
        {
            get => parameterSelect;
            set
            {
                Set(() => ParameterSelect, ref parameterSelect, value);
                // Takes the tenors of the first ParameterList entry with the selected goodscode;
                // the value must come from ParameterList, since a code with no match makes
                // ToList()[0] throw.
                var l = ParameterList.Where(x => x.goodscode == ParameterSelect.goodscode).Select(x => x.tenors).ToList()[0];
                // The tenor choices follow the product, each list already headed by "全部" from
                // Instance_OnParameter.
                ProductNmDataList = new ObservableCollection<string>(l);
                OnSelectedChange();
            }
        }
        public ObservableCollection<string> ProductNmDataList
        {
            get => productNmDataList;
            set => Set(() => ProductNmDataList, ref productNmDataList, value);
        }
        public ObservableCollection<string> SessionNameList
        {
            get => sessionNameList;
            set => Set(() => SessionNameList, ref sessionNameList, value);
        }

        /// <summary>
		/// 查询时间
		/// </summary>
		public string DateT
        {
            get => dateT;
            set
            {
                Set(() => DateT, ref dateT, value);
                // A new date needs new server data, not just a re-filter, because SessionDataList
                // only holds one date's sessions.
                OnSelectedExecute();
            }
        }
        /// <summary>
        /// 场次
        /// </summary>
        public string SessionName
        {
            get => sessionName;
            set
            {
                Set(() => SessionName, ref sessionName, value);
                OnSelectedChange();
            }
        }

        /// <summary>
        /// 报价行
        /// </summary>
        public string BankName
        {
            get => bankName;
            set
            {
                Set(() => BankName, ref bankName, value);
                OnSelectedChange();
            }
        }

        /// <summary>
        /// 时限
        /// </summary>
        public string TimeLimit
        {
            get => timeLimit;
            set
            {
                Set(() => TimeLimit, ref timeLimit, value);
                OnSelectedChange();
            }
        }

        public ObservableCollection<LogModel> LogsList
        {
            get => logsList;
            set => Set(() => LogsList, ref logsList, value);
        }

        /// <summary>
        /// 修改状态是否打开
        /// </summary>
        public bool IsLogsOpen
        {
            get => isLogsOpen;
            set => Set(() => IsLogsOpen, ref isLogsOpen, value);
        }

        /// <summary>
        /// 创建场次
        /// </summary>
        public ICommand CreateSessionCommand
        {
            // CanCreateSessionCommand always returns true, so this command is always enabled.
            get { return new RelayCommand(OnCreateSessionCommandExecute, CanCreateSessionCommand); }
        }

        /// <summary>
        /// Join
        /// </summary>
        public ICommand JoinCommand
        {
            get { return new RelayCommand(OnJoinExecute); }
        }

        /// <summary>
		/// Send
		/// </summary>
		public ICommand SendCommand
        {
            get
            {
                return new RelayCommand(OnSendExecute);
            }
        }

        public ICommand EditSessionCommand
        {
            get
            {
                // Expects an array of at least eleven values in the positional order read by
                // OnTEditSessionExecute.
                return new RelayCommand<object[]>(o =>
                {
                    OnTEditSessionExecute(o);
                });
            }
        }

        public ICommand LogsCommand
        {
            get
            {
                // The string parameter is passed straight to SelecExeordertLogs as the lookup key.
                return new RelayCommand<string>(o =>
                {
                    OnLogsExecute(o);
                });
            }
        }

        public ICommand CheckAllDetailCommand
        {
            // The parameter must be a SessionExeOrderModel; OnCheckAllDetailExecute casts with as
            // and then dereferences it.
            get { return new RelayCommand<object>(o => { OnCheckAllDetailExecute(o); }); }
        }

        /// <summary>
        /// 组的管理
        /// </summary>
        public ICommand GroupSetCommand
        {
            get
            {
                return new RelayCommand(OnGroupSetCommandExecute);
            }
        }

        private void OnGroupSetCommandExecute()
        {
            GroupManageWin groupSetWin = new GroupManageWin();
            GroupManageViewModel groupVM = new GroupManageViewModel();
            groupVM.MyWindow = groupSetWin;
            groupSetWin.DataContext = groupVM;
            groupSetWin.Owner = Application.Current.MainWindow;
            groupSetWin.ShowDialog();
        }

        /// <summary>
        /// 查看修改状态
        /// </summary>
        private void OnLogsExecute(string o)
        {
            // Opened before the request, so a failed query still shows the panel with the previous
            // LogsList.
            IsLogsOpen = true;
            LogsReplyPo replyPo = MatchingCEDASvr.Instance.SelecExeordertLogs(o);
            if (replyPo.IsSuccess())
            {
                // The collection holds the same LogModel objects whose Rember text the loop below
                // fills in afterwards.
                LogsList = new ObservableCollection<LogModel>(replyPo.datas);
                for (int i = 0; i < replyPo.datas.Count; i++)
                {
                    // Only CHANGE rows are annotated, each against the row just before it; row 0
                    // has no predecessor to compare with.
                    if (replyPo.datas[i].action == ((int)ActionEnum.CHANGE).ToString() && i != 0)
                    {
                        if (replyPo.datas[i].qty != replyPo.datas[i - 1].qty)
                        {
                            // Example: a previous qty of 100 and a current qty of 80 give "数量从 100
                            // 修改为 80".
                            replyPo.datas[i].Rember = "数量从 " + replyPo.datas[i - 1].qty.ToString() + " 修改为 " + replyPo.datas[i].qty.ToString();
                        }
                        // When a bridge bank is set, the Ofr side is checked before the Bid side,
                        // so if both changed only Ofr is reported; if neither changed, continue
                        // skips the bank text but keeps any quantity remark.
                        if (replyPo.datas[i].bridgebankcode != "")
                        {
                            string mode = "";
                            string yuanshi = "";
                            string xiugai = "";
                            if (replyPo.datas[i].ofrbankcode != replyPo.datas[i - 1]?.ofrbankcode)
                            {
                                // The old value comes from the previous row's bank code, while the
                                // new value is this row's bridgebankcode rather than its own
                                // ofr/bid code.
                                yuanshi = replyPo.datas[i - 1].ofrbankcode;
                                mode = "Ofr方";
                            }
                            else if (replyPo.datas[i].bidbankcode != replyPo.datas[i - 1]?.bidbankcode)
                            {
                                yuanshi = replyPo.datas[i - 1].bidbankcode;
                                mode = "Bid方";
                            }
                            else
                            {
                                continue;
                            }
                            xiugai = replyPo.datas[i].bridgebankcode;
                            // Joins onto an existing quantity remark with a comma so both changes
                            // appear in one line.
                            if (replyPo.datas[i].Rember != null)
                            {
                                replyPo.datas[i].Rember += ", " + mode + "从 " + yuanshi + " 修改为 " + xiugai;
                            }
                            else
                            {
                                // Appending to a null string in C# yields just the appended text.
                                replyPo.datas[i].Rember += mode + "从 " + yuanshi + " 修改为 " + xiugai;
                            }
                        }
                    }
                }
            }
        }
        private void OnSelectedExecute()
        {
            // The server call runs off the UI thread; results are published by assigning new
            // collections.
            ThreadPool.QueueUserWorkItem(t =>
            {
                ExeorderInput input = new ExeorderInput();
                input.Action = ((int)ActionEnum.INQUIRY).ToString();
                // Re-formats the date into the fixed "yyyy-MM-dd HH:mm:ss" shape sent to the
                // server.
                input.createtime = Convert.ToDateTime(DateT).ToString("yyyy-MM-dd HH:mm:ss");
                var replyPo = MatchingCEDASvr.Instance.Selectedexeorder(input);
                List<SessionExeOrderModel> resultData = new List<SessionExeOrderModel>();
                List<string> sessionNamesData = new List<string>();
                // A failed reply or null datas leaves both lists empty, which clears the grid and
                // leaves only "全部" as a session choice.
                if (replyPo != null && replyPo.IsSuccess())
                {
                    if (replyPo?.datas != null)
                    {
                        // Session names keep the server's order, and duplicates are kept.
                        sessionNamesData = replyPo.datas.Select(x => x.sessionName).ToList();
                        resultData = replyPo.datas;
                    }
                }
                // "全部" is always first, whether or not the query succeeded.
                sessionNamesData.Insert(0, "全部");
                SessionNameList = new ObservableCollection<string>(sessionNamesData);
                // Cached before filtering so later filter changes can work without another query.
                SessionDataList = resultData;
                OnSelectedChange();
            });
        }
        private void OnSelectedChange()
        {
            // Filter changes made before the first query returns are ignored; that query applies
            // the current filters when it finishes.
            if (SessionDataList == null) { return; }
            List<SessionExeOrderModel> data = new List<SessionExeOrderModel>();
            for (int i = 0; i < SessionDataList.Count; i++)
            {
                // All four filters must pass and each is tested at session level, so different
                // orders may satisfy different filters; e.g. order 1 with tenor 1M and order 2
                // with bank "ABC" together let the session match TimeLimit "1M" and BankName "AB".
                if (SessionName == null || SessionName == "全部" || SessionDataList[i].sessionName.Equals(SessionName))
                {
                    if (TimeLimit == null || TimeLimit == "全部" || SessionDataList[i].execordersList.Where(x => x.tenor == TimeLimit).ToList().Count > 0)
                    {
                        // The bank match is a substring test against either the ofr or the bid
                        // bank code.
                        if (BankName == null || BankName == "" || SessionDataList[i].execordersList.Where(x => x.ofrbankcode.Contains(BankName)).ToList().Count > 0 || SessionDataList[i].execordersList.Where(x => x.bidbankcode.Contains(BankName)).ToList().Count > 0)
                        {
                            // A goodscode of "ALL" (the entry Instance_OnParameter adds) or null
                            // disables the product filter.
                            if (ParameterSelect.goodscode == null || ParameterSelect.goodscode == "ALL" || SessionDataList[i].execordersList.Where(x => x.goodscode == ParameterSelect.goodscode).ToList().Count > 0)
                            {
                                data.Add(SessionDataList[i]);
                            }
                        }

                    }
                }
            }
            // Filtered results go through the same preparation path as server pushes.
            Instance_OnSessionexeorders(data);
        }

        /// <summary>
		/// checkbox
		/// </summary>
		private void OnCheckAllDetailExecute(object obj)
        {
            // Copies the session's IsCheck onto every order in that session.
            var info = obj as SessionExeOrderModel;
            for (int i = 0; i < info.execordersList.Count; i++)
            {
                info.execordersList[i].Ischeck = info.IsCheck;
            }
        }

        private void OnTEditSessionExecute(object[] obj)
        {
            // Array positions 0 to 10 map to goodscode, tenor, price, qty, ofr/bid bank, id,
            // ofr/bid bridge and ofr/bid agent codes; price and qty go through Convert.ToDecimal.
            ExecorderModel model = new ExecorderModel();
            model.goodscode = obj[0].ToString();
            model.tenor = obj[1].ToString();
            model.price = Convert.ToDecimal(obj[2]);
            model.qty = Convert.ToDecimal(obj[3]);
            model.ofrbankcode = obj[4].ToString();
            model.bidbankcode = obj[5].ToString();
            model.id = obj[6].ToString();
            model.ofrbridge = obj[7].ToString();
            model.bidbridge = obj[8].ToString();
            model.ofrbankagentcode = obj[9].ToString();
            model.bidbankagentcode = obj[10].ToString();
            EditSheetWin editSheetWin = new EditSheetWin();
            // Mode 0 marks an edit; OnJoinExecute opens the same dialog with mode 1.
            EditSheetViewModel editSheetViewModel = new EditSheetViewModel("编辑确认单", model, 0);
            editSheetViewModel.MyWindow = editSheetWin;
            editSheetWin.Owner = Application.Current.MainWindow;
            editSheetWin.DataContext = editSheetViewModel;
            editSheetWin.ShowDialog();
        }

        private void OnSendExecute()
        {
            SessionModel session = new SessionModel();
            SendInput input = new SendInput();
            input.action = ((int)ActionEnum.SEND).ToString();
            List<ordermodel> orderList = new List<ordermodel>();
            // Only sessions in the filtered Sessionlist are scanned, so checked orders hidden by
            // the filters are not sent.
            foreach (var item in Sessionlist)
            {
                var ordersModelLists = item.execordersList.Where(x => x.Ischeck).ToList();
                foreach (var order in ordersModelLists)
                {
                    orderList.Add(new ordermodel { id = order.id });
                }
            }
            input.orderList = orderList;
            // The message is narrowed step by step: nothing selected, then failure, then success.
            string msg = "未选中要发送的内容";
            if (orderList.Count > 0)
            {
                msg = "发送失败";
                // This call is synchronous on the UI thread.
                var replyPo = MatchingCEDASvr.Instance.SendSession(input);
                if (replyPo != null && replyPo.IsSuccess())
                {
                    msg = "发送成功";
                    // On success the date is re-queried so sent orders show their new state.
                    OnSelectedExecute();
                }
            }
            // A result dialog is shown in every case.
            Hint2Win win = new Hint2Win(msg);
            win.ShowDialog();
        }

        private void OnJoinExecute()
        {
            ExecorderModel model = new ExecorderModel();
            bool isSuccess = false;
            // Only a session with exactly one checked order qualifies, and a later qualifying
            // session overwrites an earlier one; e.g. A with two checked and B with one uses B's
            // order.
            foreach (var item in Sessionlist)
            {
                var ordersModelLists = item.execordersList.Where(x => x.Ischeck).ToList();
                if (ordersModelLists.Count == 1)
                {
                    model = ordersModelLists[0];
                    isSuccess = true;
                }
            }
            if (!isSuccess)
            {
                Hint2Win win = new Hint2Win("Join需选择一条信息");
                win.ShowDialog();
                return;
            }
            EditSheetWin editSheetWin = new EditSheetWin();
            // The order object from the list itself is handed to the dialog; the instance created
            // at the top is discarded.
            EditSheetViewModel editSheetViewModel = new EditSheetViewModel("Join确认单", model, 1);
            editSheetViewModel.MyWindow = editSheetWin;
            editSheetWin.Owner = Application.Current.MainWindow;
            editSheetWin.DataContext = editSheetViewModel;
            editSheetWin.ShowDialog();
        }

        private bool CanCreateSessionCommand()
        {
            return true;
        }

        private void OnCreateSessionCommandExecute()
        {
            CreateSessionWin createSessionWin = new CreateSessionWin();
            // CreateSessionViewModel receives null here.
            CreateSessionViewModel createSessionVM = new CreateSessionViewModel(null);
            createSessionVM.MyWindow = createSessionWin;
            createSessionWin.Owner = Application.Current.MainWindow;
            createSessionWin.DataContext = createSessionVM;
            createSessionWin.ShowDialog();
        }

        public SummaryViewModel()
        {
            // Server pushes are wired before the first query so incoming updates are not missed.
            MatchingHandler.Instance.OnSessionexeorders += Instance_OnSessionexeorders;
            MatchingHandler.Instance.OnSessionexeorder += Instance_OnSessionexeorder;
            MatchingHandler.Instance.OnSessionModelppwc += Instance_OnSessionModelppwc;
            OnSelectedExecute();
            // Seeds the product list from already cached data before listening for later parameter
            // updates.
            Instance_OnParameter(MatchingHandler.Instance.ParameterData);
            MatchingHandler.Instance.OnParameter2 += Instance_OnParameter;
        }

        public void Instance_Set(object obj)
        {
            // Setting false then true makes the value pass through a change even when it was
            // already true.
            this.IsOpen = false;
            this.IsOpen = true;
        }

        private void Instance_OnSessionModelppwc(MatchingModel obj)
        {
            ThreadPool.QueueUserWorkItem(t =>
            {
                // Status "5" waits three seconds on the pool thread and then re-queries the
                // current date; other statuses are ignored.
                if (obj.status == "5")
                {
                    Thread.Sleep(3000);
                    OnSelectedExecute();
                }
            });
        }

        private void Instance_OnParameter(List<ParameterModel> obj)
        {
            if (obj != null && obj.Count > 0)
            {
                // Union of all products' tenors in first-seen order, headed by "全部".
                List<string> tenorsAll = new List<string>();
                List<ParameterModel> parameters = new List<ParameterModel>();
                tenorsAll.Add("全部");
                for (int i = 0; i < obj.Count; i++)
                {
                    // Copies each product's tenors so inserting "全部" leaves the incoming objects'
                    // lists untouched.
                    List<string> tenors = new List<string>();
                    foreach (var t in obj[i].tenors)
                    {
                        tenors.Add(t);
                        if (!tenorsAll.Contains(t))
                        {
                            tenorsAll.Add(t);
                        }
                    }
                    parameters.Add(new ParameterModel { goodscode = obj[i].goodscode, tenors = tenors });
                    // parameters[i] still matches obj[i] here because the ALL entry is inserted
                    // only after the loop.
                    parameters[i].tenors.Insert(0, "全部");
                }
                //增加全部数据
                ParameterModel parameterModel = new ParameterModel
                {
                    goodscode = "ALL",
                    tenors = tenorsAll
                };
                // Example: A [1M,3M] and B [3M,6M] give ALL [全部,1M,3M,6M], A [全部,1M,3M] and B
                // [全部,3M,6M].
                parameters.Insert(0, parameterModel);
                ParameterList = new ObservableCollection<ParameterModel>(parameters);
                // The ParameterSelect setter looks up the ALL entry, fills ProductNmDataList and
                // re-filters; the next line then assigns the same tenor contents again. A null or
                // empty obj changes nothing.
                ParameterSelect = parameters[0];
                ProductNmDataList = new ObservableCollection<string>(tenorsAll);
            }
        }

        private void Instance_OnSessionexeorders(List<SessionExeOrderModel> obj)
        {
            // Null clears the view but leaves MatchingHandler's SessionExeOrderData as it was.
            if (obj == null)
            {
                LogHelper.Info("session is not null");
                Sessionlist = new ObservableCollection<SessionExeOrderModel>();
                return;
            }
            for (int i = 0; i < obj.Count; i++)
            {
                // Both times must be parseable by DateTime.Parse; e.g. "09:30" and "11:00" give
                // "09:30~11:00".
                obj[i].Thebidtime = DateTime.Parse(obj[i].sessionfromtime).ToString("HH:mm") + "~" + DateTime.Parse(obj[i].sessiontotime).ToString("HH:mm");
                // The empty-session hint shows only when a session has no orders.
                obj[i].VisibilityHint = obj[i].execordersList.Count > 0 ? Visibility.Collapsed : Visibility.Visible;
                for (int j = 0; j < obj[i].execordersList.Count; j++)
                {
                    // Each row gets command instances from the getters above, which build a new
                    // RelayCommand on every read.
                    obj[i].execordersList[j].EditSessionCommand = EditSessionCommand;
                    obj[i].execordersList[j].LogsCommand = LogsCommand;
                }
                obj[i].CheckAllDetailCommand = CheckAllDetailCommand;
                // Groups orders by bridgecode in ascending order, with the newest updatetime first
                // within each group; the sort keeps the same objects, so the commands attached
                // above stay attached.
                obj[i].execordersList = obj[i].execordersList
                    .OrderBy(x => x.bridgecode)
                    .ThenByDescending(x => x.updatetime).ToList();
            }
            // Shared state receives whatever list is shown, which after a filter change is the
            // filtered subset.
            MatchingHandler.Instance.SessionExeOrderData = obj;
            Sessionlist = new ObservableCollection<SessionExeOrderModel>(obj);
        }

        /// <summary>
        /// Single-session pushes are subscribed to but handled with an empty body, so they leave
        /// this view unchanged.
        /// </summary>
        private void Instance_OnSessionexeorder(SessionExeOrderModel obj)
        {
        }
    }
}
