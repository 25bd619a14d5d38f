/*
 * View model for a two-step session window that handles both creating and editing a session. Step
 * one edits the time window and a table of quote rows, and step two picks the groups to publish
 * to. The constructor fills defaults from the server clock, loads group and parameter data cached
 * on MatchingHandler.Instance, and subscribes to its update events. The window's Closed event
 * removes those subscriptions. OnSelectPublishObjectExecute checks the times before showing step
 * two, and OnCreateSessionExecute packs the checked group ids and the rows into a MatchingModel
 * and sends it through addSession. Passing a SessionItem to the constructor switches every step to
 * edit mode.
 */
namespace RALMETEC.Matching.Plugin.ViewModel
{
    using RALMETEC.Frame.Utils;
    using RALMETEC.Matching.Plugin.Model;
    using RALMETEC.Matching.Plugin.Utils;
    using RALMETEC.Matching.Plugin.View;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// 创建session对应的ViewModel
    /// </summary>
    public class CreateSessionViewModel : BaseViewModel
    {
        /// <summary>
        /// Parameter records from the last non-empty update. Each record's goodscode and tenors
        /// supply a row's product choices and deadline list. The list stays null until
        /// Instance_OnParameter receives data.
        /// </summary>
        private List<ParameterModel> ParameterList;

        public List<string> DeadlineList;

        /// <summary>
        /// 当前产品品种数据
        /// </summary>
        private List<string> ProductNmDataList;

        /// <summary>
        /// 需要编辑的数据
        /// </summary>
        private SessionItem SessionItemData;

        /// <summary>
        /// 当前窗口
        /// </summary>
        public Window MyWindow
        {
            get { return myWindow; }
            set
            {
                myWindow = value;
                if (value != null)
                {
                    // Closed is the only place where this view model detaches its handlers from
                    // MatchingHandler.Instance, so a window must be assigned before it closes.
                    value.Closed += MyWindow_Closed;
                }
            }
        }

        private Window myWindow;

        /// <summary>
        /// 窗口关闭时注销事件
        /// </summary>
        private void MyWindow_Closed(object sender, EventArgs e)
        {
            ((Window)sender).Closed -= MyWindow_Closed;
            // After the window closes, later group or parameter pushes no longer rebuild this view
            // model's lists.
            MatchingHandler.Instance.OnGroupEdit -= Instance_OnGroup;
            MatchingHandler.Instance.OnParameter -= Instance_OnParameter;
        }

        private Visibility visibilityGroup;

        /// <summary>
        /// 群组为空时，用于显示和隐藏显示没有群组的提示
        /// </summary>
        public Visibility VisibilityGroup
        {
            get { return visibilityGroup; }
            set { this.Set(() => this.VisibilityGroup, ref visibilityGroup, value); }
        }

        private Visibility visibilityGroupMember;

        /// <summary>
        /// 群员为空时，用于显示和隐藏显示没有群员的提示
        /// </summary>
        public Visibility VisibilityGroupMember
        {
            get { return visibilityGroupMember; }
            set { this.Set(() => this.VisibilityGroupMember, ref visibilityGroupMember, value); }
        }

        /// <summary>
        /// 发布窗口时间小时
        /// </summary>
        public string startHour;

        /// <summary>
        /// 发布窗口时间分钟
        /// </summary>
        public string startMinute;

        /// <summary>
        /// 发布结束时间小时
        /// </summary>
        public string endHour;

        /// <summary>
        /// 发布结束时间分钟
        /// </summary>
        public string endMinute;

        /// <summary>
        /// 发布窗口时间小时
        /// </summary>
        public string StartHour
        {
            get { return startHour; }
            set { this.Set(() => this.StartHour, ref startHour, value); }
        }

        /// <summary>
        /// 发布窗口时间分钟
        /// </summary>
        public string StartMinute
        {
            get { return startMinute; }
            set { this.Set(() => this.StartMinute, ref startMinute, value); }
        }

        /// <summary>
        /// 发布结束时间小时
        /// </summary>
        public string EndHour
        {
            get { return endHour; }
            set { this.Set(() => this.EndHour, ref endHour, value); }
        }

        /// <summary>
        /// 发布结束时间分钟
        /// </summary>
        public string EndMinute
        {
            get { return endMinute; }
            set { this.Set(() => this.EndMinute, ref endMinute, value); }
        }

        private Visibility panel1Visibility;

        /// <summary>
        /// 第一个步骤的内容显示状态
        /// </summary>
        public Visibility Panel1Visibility
        {
            get { return panel1Visibility; }
            set { this.Set(() => this.Panel1Visibility, ref panel1Visibility, value); }
        }

        private Visibility panel2Visibility;

        /// <summary>
        /// 第二个步骤的内容显示状态
        /// </summary>
        public Visibility Panel2Visibility
        {
            get { return panel2Visibility; }
            set { this.Set(() => this.Panel2Visibility, ref panel2Visibility, value); }
        }

        private string winTitle;

        /// <summary>
        /// 标题内容
        /// </summary>
        public string WinTitle
        {
            get { return winTitle; }
            set { this.Set(() => this.WinTitle, ref winTitle, value); }
        }

        private ObservableCollection<SessionModel> sessioneditList;

        /// <summary>
        /// 当前编辑的报价表格数据
        /// </summary>
        public ObservableCollection<SessionModel> SessioneditList
        {
            get { return sessioneditList; }
            set { this.Set(() => this.SessioneditList, ref sessioneditList, value); }
        }

        private SessionModel sessionedit;

        /// <summary>
        /// 当前编辑的报价表格数据选中项
        /// </summary>
        public SessionModel Sessionedit
        {
            get { return sessionedit; }
            set { this.Set(() => this.Sessionedit, ref sessionedit, value); }
        }

        private ObservableCollection<GroupModel> groupList;

        /// <summary>
        /// 群组数据集合
        /// </summary>
        public ObservableCollection<GroupModel> GroupList
        {
            get { return groupList; }
            set { this.Set(() => this.GroupList, ref groupList, value); }
        }

        private GroupModel selectGroup;

        /// <summary>
        /// 选中的群组
        /// </summary>
        public GroupModel SelectGroup
        {
            get { return selectGroup; }
            set
            {
                // The member refresh runs on every assignment. A null selection returns early from
                // the refresh and leaves the previous members shown.
                this.Set(() => this.SelectGroup, ref selectGroup, value);
                this.OnSelectGroupChangeExecute();
            }
        }

        private ObservableCollection<GroupMemberModel> groupMemberList;

        /// <summary>
        /// 群员数据集合
        /// </summary>
        public ObservableCollection<GroupMemberModel> GroupMemberList
        {
            get { return groupMemberList; }
            set { this.Set(() => this.GroupMemberList, ref groupMemberList, value); }
        }

        /// <summary>
        /// 当前插入的序号
        /// </summary>
        private string serialNo;

        /// <summary>
        /// 当前插入的序号
        /// </summary>
        public string SerialNo
        {
            get { return serialNo; }
            set { this.Set(() => this.SerialNo, ref serialNo, value); }
        }

        /// <summary>
        /// 新增报价命令
        /// </summary>
        public ICommand AddSessionItemCommand
        {
            get {return new RelayCommand(this.OnAddSessionItemExecute);}
        }

        /// <summary>
        /// 选择发布对象命令
        /// </summary>
        public ICommand SelectPublishObjectCommand
        {
            get { return new RelayCommand(this.OnSelectPublishObjectExecute); }
        }

        /// <summary>
        /// 返回上一步骤命令
        /// </summary>
        public ICommand LastStepCommand
        {
            get { return new RelayCommand(this.OnLastStepExecute); }
        }

        /// <summary>
        /// 删除产品命令
        /// </summary>
        public ICommand DeleteDeailCommand
        {
            get { return new RelayCommand(this.OnDeleteDeailExecute); }
        }

        /// <summary>
        /// 完成创建-发布Session命令
        /// </summary>
        public ICommand CreateSessionommand
        {
            get { return new RelayCommand(this.OnCreateSessionExecute); }
        }

        /// <summary>
        /// 群组设置命令
        /// </summary>
        public ICommand GroupSetCommand
        {
            get { return new RelayCommand(this.OnGroupSetCommandExecute); }
        }

        /// <summary>
        /// 群组设置命令事件触发
        /// </summary>
        private void OnGroupSetCommandExecute()
        {
            GroupManageWin win = new GroupManageWin();
            GroupManageViewModel viewModel = new GroupManageViewModel();
            viewModel.MyWindow = win;
            win.DataContext = viewModel;
            // ShowDialog blocks until the group management window is closed.
            win.ShowDialog();
        }

        /// <summary>
        /// 新增报价命令事件触发
        /// </summary>
        private void OnAddSessionItemExecute()
        {
            SessionModel Model = new SessionModel();
            // The number comes from the current row count, so it can repeat after a deletion: if
            // rows 1 and 3 remain, the new row also gets "3".
            Model.SerialNo = SessioneditList == null ? "0" : (SessioneditList.Count + 1).ToString();
            Model.ProductNmList = ProductNmDataList;
            // A new row takes the first product code and the first tenor of the first parameter
            // record with that code, so ProductNmDataList must already be filled by
            // Instance_OnParameter.
            Model.ProductNm = ProductNmDataList[0];
            Model.DeadlineList = ParameterList.Where(x => x.goodscode == Model.ProductNm)
                                              .Select(x => x.tenors).ToList()[0];
            Model.Deadline = Model.DeadlineList[0];
            Model.Price = 1;
            // Every row's delete command runs OnDeleteDeailExecute, which removes the selected
            // Sessionedit, not a row tied to the command.
            Model.DeleteDeailCommand = DeleteDeailCommand;
            SessioneditList.Add(Model);
        }

        /// <summary>
        /// 完成创建-发布Session命令事件触发
        /// </summary>
        private void OnCreateSessionExecute()
        {
            MatchingModel model = new MatchingModel();

            //获取群号
            string groups = "";
            // A null group list counts as no groups, which leads to the hint below.
            foreach (var item in GroupList ?? new ObservableCollection<GroupModel>())
            {
                if (item.IsCheck)
                {
                    groups = groups + item.GroupId + ",";
                }
            }
            // Joins the checked ids with commas and trims the trailing one, e.g. checked ids 3 and
            // 7 give "3,7,", which becomes "3,7".
            model.groups = groups.TrimEnd(',');

            // With no group checked, a hint is shown and the window stays open for another try.
            if (model.groups == "")
            {
                Hint2Win win = new Hint2Win("请选择群发组");
                win.ShowDialog();
                return;
            }

            //获取session
            List<Sessiondetail> ds = new List<Sessiondetail>();
            // Rows added in this window leave Id unset, while rows loaded from the edited session
            // keep their stored Id.
            foreach (var dr in SessioneditList)
            {
                ds.Add(new Sessiondetail()
                {
                    id = dr.Id,
                    goodscode = dr.ProductNm,
                    tenor = dr.Deadline,
                    price = dr.Price,
                    closeby = LocalEnv.UserInfo.UserName
                });
            }

            // Action "0" sends a new session. Action "1" sends an update keyed by the edited
            // session's id.
            model.Action = "0";
            string MSG = "创建";
            if (SessionItemData != null)
            {
                MSG = "修改";
                model.Action = "1";
                model.id = SessionItemData.SessionID;
            }
            // Puts the entered hour and minute on today's server date and reformats the result:
            // hour "9" and minute "5" become 09:05:00 on that date. DateTime.Parse throws
            // FormatException for text it cannot read.
            model.sessionfromtime = DateTime.Parse(DateTimeEx.ServerTime.ToString("yyyy-MM-dd") + " " + StartHour + ":" + StartMinute + ":00").ToString("yyyy-MM-dd HH:mm:ss");
            model.sessiontotime = DateTime.Parse(DateTimeEx.ServerTime.ToString("yyyy-MM-dd") + " " + EndHour + ":" + EndMinute + ":00").ToString("yyyy-MM-dd HH:mm:ss");
            model.closeby = LocalEnv.UserInfo.UserName;
            model.sessiondetails = ds;
            var res = MatchingCEDASvr.Instance.addSession(model);

            string sMsg = MSG + "Session失败";
            // A null result and an unsuccessful result both produce the failure message.
            if (res != null && res.IsSuccess())
            {
                sMsg = MSG + "Session成功";
            }
            // The window closes whatever the outcome, and only then is the result message shown.
            this.MyWindow.Close();
            Hint2Win win2 = new Hint2Win(sMsg);
            win2.ShowDialog();
        }

        /// <summary>
        /// 选择发布对象命令事件触发
        /// </summary>
        private void OnSelectPublishObjectExecute()
        {
            // The start is compared to the second. With the server at 10:30:20, a start of 10:30
            // means 10:30:00, which is earlier, so it is rejected.
            if (DateTime.Parse(DateTimeEx.ServerTime.ToString("yyyy-MM-dd") + " " + StartHour + ":" + StartMinute + ":00") < DateTimeEx.ServerTime)
            {
                Hint2Win win = new Hint2Win("投标开始时间不能小于当前时间");
                win.ShowDialog();
                return;
            }

            // Both times fall on today's date, so a window across midnight fails here: a 23:50
            // start with a 00:10 end puts the end before the start.
            if (DateTime.Parse(DateTimeEx.ServerTime.ToString("yyyy-MM-dd") + " " + EndHour + ":" + EndMinute + ":00") < DateTime.Parse(DateTimeEx.ServerTime.ToString("yyyy-MM-dd") + " " + StartHour + ":" + StartMinute + ":00"))
            {
                Hint2Win win = new Hint2Win("投标结束时间不能小于投标开始时间");
                win.ShowDialog();
                return;
            }

            // Both checks passed, so the view moves to the group selection step.
            this.Panel1Visibility = Visibility.Collapsed;
            this.Panel2Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 返回上一步骤命令处罚事件
        /// </summary>
        private void OnLastStepExecute()
        {
            this.Panel1Visibility = Visibility.Visible;
            // Step two becomes Hidden rather than Collapsed, so it keeps its layout space.
            this.Panel2Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// 选中的组发生改变
        /// </summary>
        private void OnSelectGroupChangeExecute()
        {
            // A cleared selection leaves the previously shown members in place.
            if (this.SelectGroup == null)
                return;

            if (this.SelectGroup.GroupMembers == null)
            {
                // This path leaves VisibilityGroupMember at its current value.
                this.GroupMemberList = null;
                return;
            }

            this.GroupMemberList = new ObservableCollection<GroupMemberModel>(this.SelectGroup.GroupMembers);
            // The "no members" hint shows only when the selected group has no members.
            VisibilityGroupMember = GroupMemberList.Count > 0 ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// 删除行数据命令事件触发
        /// </summary>
        private void OnDeleteDeailExecute()
        {
            if (Sessionedit != null)
            {
                // The remaining rows keep their serial numbers, so a gap can appear.
                SessioneditList.Remove(Sessionedit);
            }
        }

        /// <summary>
        /// 创建Session窗口类型为修改时传入修改的数据
        /// </summary>
        /// <param name="sitem"></param>
        public CreateSessionViewModel(SessionItem sitem = null)
        {
            // Defaults put the start 10 minutes and the end 20 minutes after server time. The
            // values are written to the fields with no change notice because nothing is bound yet.
            // At 23:55 the start default becomes 0:05 on today's date, which the step-one check
            // then rejects.
            this.startHour = (DateTimeEx.ServerTime.AddMinutes(10)).Hour.ToString();
            this.startMinute = (DateTimeEx.ServerTime.AddMinutes(10)).Minute.ToString();
            this.endHour = (DateTimeEx.ServerTime.AddMinutes(20)).Hour.ToString();
            this.endMinute = (DateTimeEx.ServerTime.AddMinutes(20)).Minute.ToString();

            this.panel2Visibility = Visibility.Collapsed;

            WinTitle = "创建Session";

            if (sitem != null)
            {
                WinTitle = "修改Session";
            }

            // A new session takes the next id from MatchingHandler, and an edited one keeps its
            // own serial number.
            SerialNo = sitem == null ? MatchingHandler.Instance.NextSessionID : sitem.SerialNo;
            // This must be set before the two loads below, because both check it to choose edit
            // mode.
            SessionItemData = sitem;

            //初始化数据
            Instance_OnGroup(MatchingHandler.Instance.GroupTotalData);
            // Loads the data already cached on the handler first. The subscriptions below then
            // rebuild the lists whenever new data arrives.
            Instance_OnParameter(MatchingHandler.Instance.ParameterData);

            //注册事件
            MatchingHandler.Instance.OnGroupEdit += Instance_OnGroup;
            MatchingHandler.Instance.OnParameter += Instance_OnParameter;
        }

        /// <summary>
        /// 群组数据发生变动
        /// </summary>
        /// <param name="obj"></param>
        private void Instance_OnGroup(List<GroupTotalModel> obj)
        {
            // A null push keeps the current groups.
            if (obj == null)
                return;

            List<GroupModel> groupItemList = new List<GroupModel>();

            foreach (GroupTotalModel item in obj)
            {
                List<GroupMemberModel> groupMemberList = new List<GroupMemberModel>();
                // Every member starts unchecked.
                foreach (var user in item.groupUser)
                {
                    GroupMemberModel memberModel = new GroupMemberModel()
                    {
                        MemberNm = user.bankagentcode,
                        MeOrganization = user.bankcode,
                        IsCheck = false
                    };
                    groupMemberList.Add(memberModel);
                }

                GroupModel groupModel = new GroupModel()
                {
                    GroupNm = item.groupname,
                    GroupId = item.id,
                    GroupMembers = groupMemberList
                };
                groupItemList.Add(groupModel);
            }

            if (SessionItemData != null) //修改赋值默认群组选中
            {
                // In edit mode, the stored comma-separated group ids are pre-checked: "3,7" checks
                // the groups with ids 3 and 7.
                string[] groupids = Regex.Split(SessionItemData.Groups, ",", RegexOptions.IgnoreCase);
                for (int i = 0; i < groupItemList.Count; i++)
                {
                    if (groupids.Contains(groupItemList[i].GroupId))
                    {
                        groupItemList[i].IsCheck = true;
                    }
                }
            }

            // Each push replaces the whole group list, so checks made by hand are lost, and in
            // edit mode only the stored ids are checked again.
            this.GroupList = new ObservableCollection<GroupModel>(groupItemList);

            // The member list is emptied and its hint shown whatever group is selected, because
            // the new GroupModel objects replace the old ones.
            GroupMemberList = new ObservableCollection<GroupMemberModel>();
            VisibilityGroup = GroupList.Count > 0 ? Visibility.Collapsed : Visibility.Visible;
            VisibilityGroupMember = Visibility.Visible;
        }

        /// <summary>
        /// 报价参数数据发生变动
        /// </summary>
        /// <param name="obj"></param>
        private void Instance_OnParameter(List<ParameterModel> obj)
        {
            // A null or empty push is ignored, and the earlier product data and rows stay as they
            // are.
            if (obj == null || obj.Count == 0)
                return;

            List<string> goodscodeList = new List<string>();

            foreach (var item in obj)
            {
                // One entry per record, so a code that repeats across records shows up more than
                // once.
                goodscodeList.Add(item.goodscode);
            }
            this.ParameterList = obj;
            this.ProductNmDataList = goodscodeList; //产品品种能获取的值

            List<SessionModel> siList = new List<SessionModel>();

            // Edit mode rewrites the times through the properties, so bound fields update. Every
            // push rebuilds the table from the stored session and replaces row edits that were not
            // sent.
            if (SessionItemData != null)
            {
                this.StartHour = SessionItemData.Starttime.Hour.ToString();
                this.StartMinute = SessionItemData.Starttime.Minute.ToString();
                this.EndHour = SessionItemData.Endtime.Hour.ToString();
                this.EndMinute = SessionItemData.Endtime.Minute.ToString();

                for (int i = 0; i < SessionItemData.SessionInfolist.Count; i++)
                {
                    SessionModel Model = new SessionModel();
                    Model.Id = SessionItemData.SessionInfolist[i].Id;
                    Model.ProductNmList = goodscodeList;
                    Model.SerialNo = (i + 1).ToString();
                    Model.ProductNm = SessionItemData.SessionInfolist[i].ProductNm;
                    // The deadline list comes from the first record matching the stored product,
                    // while the stored Deadline is kept as it was.
                    Model.DeadlineList = obj.Where(x => x.goodscode == Model.ProductNm).Select(x => x.tenors).ToList()[0];
                    Model.Deadline = SessionItemData.SessionInfolist[i].Deadline;
                    Model.Price = SessionItemData.SessionInfolist[i].Price;
                    Model.DeleteDeailCommand = DeleteDeailCommand;
                    siList.Add(Model);
                }
            }
            else
            {
                // Create mode seeds up to five rows from the first record's tenors, one tenor per
                // row: 3 tenors give rows 1 to 3, and 8 tenors give rows 1 to 5.
                for (int i = 1; i <= 5 & i <= obj[0].tenors.Count; i++)
                {
                    SessionModel Model = new SessionModel();
                    Model.ProductNmList = goodscodeList;
                    Model.SerialNo = i.ToString();
                    Model.ProductNm = obj[0].goodscode;
                    Model.DeadlineList = obj.Where(x => x.goodscode == Model.ProductNm).Select(x => x.tenors).ToList()[0];
                    Model.Deadline = obj[0].tenors[i - 1];
                    Model.Price = 1;
                    Model.DeleteDeailCommand = DeleteDeailCommand;
                    siList.Add(Model);
                }
            }

            // The table is replaced as a whole, so the collection is a new instance after each
            // push.
            SessioneditList = new ObservableCollection<SessionModel>(siList);
        }
    }
}
