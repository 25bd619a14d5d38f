/*
 * Backs a window for editing mass-send groups: a list of groups, the members of the selected
 * group, and a list of CRM contacts that can be checked and moved into or out of that group. Group
 * data comes from MatchingHandler at construction and on each OnGroupEdit event. It is turned into
 * GroupModel and GroupMemberModel rows and sent back as GroupTotalModel objects on save. Selecting
 * a group loads its members and re-queries the candidate contacts, leaving out names already shown
 * as members. MyWindow must be set so that closing the window drops the MatchingHandler
 * subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Collections.ObjectModel;
using RALMETEC.Matching.Plugin.Model;
using RALMETEC.Matching.Plugin.Utils;
using RALMETEC.Frame.Utils;
using RALMETEC.Matching.Plugin.View;

namespace RALMETEC.Matching.Plugin.ViewModel
{
    public class GroupManageViewModel : BaseViewModel
    {
        /// <summary>
        /// Setting the window hooks its Closed event. That handler is the only place the
        /// OnGroupEdit subscription made in the constructor is removed, so a view model whose
        /// MyWindow is never set stays subscribed.
        /// </summary>
        public Window MyWindow
        {
            get { return myWindow; }
            set
            {
                myWindow = value;
                if (value != null)
                {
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
            MatchingHandler.Instance.OnGroupEdit -= Instance_OnGroup;
        }
        private string winTitle;
        public string WinTitle
        {
            get { return winTitle; }
            set { Set(() => WinTitle, ref winTitle, value); }
        }
        /// <summary>
        /// Counts are held as strings for display and are recomputed by the add, remove and search
        /// steps after they change the lists.
        /// </summary>
        private string poCount = "0";
        public string PoCount
        {
            get { return poCount; }
            set { Set(() => PoCount, ref poCount, value); }
        }
        private string memberCount = "0";
        public string MemberCount
        {
            get { return memberCount; }
            set { Set(() => MemberCount, ref memberCount, value); }
        }
        /// <summary>
        /// Full, unfiltered member list of the selected group. GroupMemberList may show only the
        /// subset matching SearchText1, so adds and removes also update this list, and the group's
        /// GroupMembers are rebuilt from it.
        /// </summary>
        private List<GroupMemberModel> TempMemberList;
        private string searchText;
        /// <summary>
        /// Each change of the search text runs a new CRM query through SearchTextChange, so the
        /// candidate list is rebuilt on every edit of this value.
        /// </summary>
        public string SearchText
        {
            get { return searchText; }
            set
            {
                Set(() => SearchText, ref searchText, value);
                SearchTextChange();
            }
        }
        private string searchText1;
        public string SearchText1
        {
            get { return searchText1; }
            set
            {
                Set(() => SearchText1, ref searchText1, value);
                SearchText1Change();
            }
        }
        private bool addIsEnabled;
        public bool AddIsEnabled
        {
            get { return addIsEnabled; }
            set { Set(() => AddIsEnabled, ref addIsEnabled, value); }
        }
        private bool delIsEnabled;
        public bool DelIsEnabled
        {
            get { return delIsEnabled; }
            set { Set(() => DelIsEnabled, ref delIsEnabled, value); }
        }
        /// <summary>
        /// Header checkbox for the candidate list; setting it, from the view or from code, sets
        /// every row currently in GroupDataPoList to the same state.
        /// </summary>
        private bool dataPoIsChecked;
        public bool DataPoIsChecked
        {
            get { return dataPoIsChecked; }
            set
            {
                Set(() => DataPoIsChecked, ref dataPoIsChecked, value);
                OnCheckAllDataPoExecute();
            }
        }
        /// <summary>
        /// Header checkbox for the member list; setting it calls OnCheckAllMemberExecute, which
        /// sets every shown member row to the same state.
        /// </summary>
        private bool memberIsChecked;
        public bool MemberIsChecked
        {
            get { return memberIsChecked; }
            set
            {
                Set(() => MemberIsChecked, ref memberIsChecked, value);
                OnCheckAllMemberExecute();
            }
        }
        private ObservableCollection<GroupModel> groupList;
        public ObservableCollection<GroupModel> GroupList
        {
            get { return groupList; }
            set
            {
                Set(() => GroupList, ref groupList, value);
            }
        }
        private GroupModel selectGroup;
        public GroupModel SelectGroup
        {
            get { return selectGroup; }
            set
            {
                // The follow-up runs on every assignment, even of the same group, and the add and
                // remove handlers rely on that to reload the member and candidate lists.
                Set(() => SelectGroup, ref selectGroup, value);
                OnSelectGroupChangeExecute();
            }
        }
        private ObservableCollection<GroupMemberModel> groupDataPoList;
        public ObservableCollection<GroupMemberModel> GroupDataPoList
        {
            get { return groupDataPoList; }
            set
            {
                Set(() => GroupDataPoList, ref groupDataPoList, value);
            }
        }
        private ObservableCollection<GroupMemberModel> groupMemberList;
        public ObservableCollection<GroupMemberModel> GroupMemberList
        {
            get { return groupMemberList; }
            set
            {
                Set(() => GroupMemberList, ref groupMemberList, value);
            }
        }
        /// <summary>
        /// Each read returns a new RelayCommand. The delete commands given to group and member rows
        /// are such instances, and they act on the current selection or the checked rows rather
        /// than on the row that holds them.
        /// </summary>
        public ICommand AddGroupCommand { get { return new RelayCommand(OnAddGrorupItemExecute); } }
        public ICommand DeleteGroupCommand { get { return new RelayCommand(OnDeleteGrorupExecute); } }
        public ICommand AddGroupMemberCommand { get { return new RelayCommand(OnAddGroupMemberExecute); } }
        public ICommand DeleteGroupMemberCommand { get { return new RelayCommand(OnDeleteGroupMemberExecute); } }
        public ICommand SaveGroupCommand { get { return new RelayCommand(OnSaveGroupExecute); } }
        /// <summary>
        /// 修改群发组资料
        /// </summary>
        private void OnSaveGroupExecute()
        {
            // Every group is sent on each save, including groups with no members, so the server
            // receives the complete set. With no group loaded or added nothing is sent, as an
            // empty set would clear the server's groups.
            if (GroupList == null)
            {
                return;
            }
            // Members are copied field by field into GroupUserModel, including both qbcode fields,
            // and closeby records the logged-in user on every group.
            List<GroupTotalModel> groupSaveList = new List<GroupTotalModel>();
            foreach (var item in GroupList)
            {
                List<GroupUserModel> groupUser = new List<GroupUserModel>();
                if (item.GroupMembers != null)
                {
                    foreach (var mem in item.GroupMembers)
                    {
                        GroupUserModel model = new GroupUserModel()
                        {
                            bankagentcode = mem.bankagentcode,
                            bankagentid = mem.bankagentid,
                            bankagentqbcode = mem.bankagentqbcode,
                            bankagentqbid = mem.bankagentqbid,
                            bankcode = mem.bankcode,
                            bankid = mem.bankid,
                            bankqbcode = mem.bankqbcode,
                            bankqbid = mem.bankqbid
                        };
                        groupUser.Add(model);
                    }
                }
                // GroupId is sent as stored; groups added in this window never had it set.
                GroupTotalModel groupSave = new GroupTotalModel()
                {
                    groupname = item.GroupNm,
                    groupUser = groupUser,
                    id = item.GroupId,
                    closeby = LocalEnv.UserInfo.UserName
                };
                groupSaveList.Add(groupSave);
            }
            var resultData = MatchingCEDASvr.Instance.SaveGroup(groupSaveList);
            // A null response is reported the same way as a failed one.
            string text = "保存失败";
            if (resultData != null && resultData.IsSuccess())
            {
                text = "保存群发组成功";
            }
            // The window is closed whatever the outcome, which also runs MyWindow_Closed and drops
            // the OnGroupEdit subscription; the result is then shown in a modal Hint2Win.
            MyWindow.Close();
            Hint2Win hint2Win = new Hint2Win(text);
            hint2Win.ShowDialog();
        }
        /// <summary>
        /// 新增群发组
        /// </summary>
        private void OnAddGrorupItemExecute()
        {
            // The name is the first unused 群发组N for N from 1 to 100: with 群发组1 and 群发组3 present,
            // the new group is named 群发组2. If all hundred are taken, the loop finds nothing and
            // the name stays 群发组 with no number.
            string name = "群发组";
            if (GroupList == null)
            {
                GroupList = new ObservableCollection<GroupModel>();
            }
            List<string> existList = GroupList.Select(x => x.GroupNm).ToList();
            for (int i = 1; i <= 100; i++)
            {
                if (!existList.Contains(name + i.ToString()))
                {
                    name += i.ToString();
                    break;
                }
            }
            // New groups have no members and are not selected, so the user must select one before
            // adding members to it.
            GroupModel item = new GroupModel()
            {
                GroupNm = name,
                GroupMembers = null,
                DeleteGroupCommand = this.DeleteGroupCommand
            };
            GroupList.Add(item);
        }
        /// <summary>
        /// 删除群发组
        /// </summary>
        private void OnDeleteGrorupExecute()
        {
            // Removes the selected group, not the row whose button raised the command. The change
            // stays local until the next save.
            if (SelectGroup != null)
            {
                GroupList.Remove(SelectGroup);
            }
        }
        /// <summary>
        /// 新增联系人至组
        /// </summary>
        private void OnAddGroupMemberExecute()
        {
            // A selected group also means OnSelectGroupChangeExecute has already set
            // TempMemberList.
            if (GroupDataPoList == null || SelectGroup == null)
            {
                return;
            }
            if (GroupMemberList == null)
            {
                GroupMemberList = new ObservableCollection<GroupMemberModel>();
            }
            // Iterates over a copy because checked rows are removed from GroupDataPoList inside
            // the loop. Contains uses the model's equality, so a row already shown among the
            // members is skipped.
            foreach (var item in new List<GroupMemberModel>(GroupDataPoList))
            {
                if (item.IsCheck && !GroupMemberList.Contains(item))
                {
                    GroupMemberList.Add(item);
                    TempMemberList.Add(item);
                    GroupDataPoList.Remove(item);
                }
            }
            // Finds the selected group in GroupList, gives it a copy of the full membership and
            // writes it back into its slot. Reassigning SelectGroup then reruns
            // OnSelectGroupChangeExecute, which rebuilds GroupMemberList from GroupMembers and
            // re-queries the candidates, so moved contacts drop out by name.
            for (int i = 0; i < GroupList.Count; i++)
            {
                if (GroupList[i] == SelectGroup)
                {
                    SelectGroup.GroupMembers = new List<GroupMemberModel>(TempMemberList);
                    GroupList[i] = SelectGroup;
                    SelectGroup = GroupList[i];
                }
            }
            // Takes a copy so that TempMemberList no longer shares the list now stored in
            // GroupMembers, which OnSelectGroupChangeExecute had handed it.
            TempMemberList = new List<GroupMemberModel>(GroupMemberList);
            MemberCount = GroupMemberList.Count.ToString();
            // Reads the candidate list rebuilt by the reselect above, not the one the loop removed
            // rows from.
            PoCount = GroupDataPoList.Count.ToString();
        }
        /// <summary>
        /// 移除组员
        /// </summary>
        private void OnDeleteGroupMemberExecute()
        {
            // Needs a selected group and a shown member list. A missing candidate list is created
            // so removed members have a list to go to.
            if (GroupMemberList == null || SelectGroup == null)
            {
                return;
            }
            if (GroupDataPoList == null)
            {
                GroupDataPoList = new ObservableCollection<GroupMemberModel>();
            }
            // Checked members are removed from both the shown and the full list, and a new
            // candidate row is built for each. Its codes are taken from the display name and
            // organization, and the qbcode fields are left unset.
            foreach (var item in new List<GroupMemberModel>(GroupMemberList))
            {
                if (item.IsCheck && !GroupDataPoList.Contains(item))
                {
                    GroupMemberModel add = new GroupMemberModel()
                    {
                        MemberNm = item.MemberNm,
                        MeOrganization = item.MeOrganization,
                        DeleteMemberCommand = this.DeleteGroupMemberCommand,
                        bankagentid = item.bankagentid,
                        bankagentcode = item.MemberNm,
                        bankid = item.bankid,
                        bankcode = item.MeOrganization,
                        bankagentqbid = item.bankagentqbid,
                        bankqbid = item.bankqbid
                    };
                    GroupMemberList.Remove(item);
                    TempMemberList.Remove(item);
                    GroupDataPoList.Add(add);
                }
            }
            // Same write-back and reselect as in OnAddGroupMemberExecute. The reselect replaces
            // GroupDataPoList with a fresh CRM query, so a removed member shows again as a
            // candidate only if that query returns it.
            for (int i = 0; i < GroupList.Count; i++)
            {
                if (GroupList[i] == SelectGroup)
                {
                    SelectGroup.GroupMembers = new List<GroupMemberModel>(TempMemberList);
                    GroupList[i] = SelectGroup;
                    SelectGroup = GroupList[i];
                }
            }
            TempMemberList = new List<GroupMemberModel>(GroupMemberList);
            MemberCount = GroupMemberList.Count.ToString();
            PoCount = GroupDataPoList.Count.ToString();
        }
        /// <summary>
        /// 勾选全部机构名称
        /// </summary>
        private void OnCheckAllDataPoExecute()
        {
            if (GroupDataPoList == null)
            {
                return;
            }
            for (int i = 0; i < GroupDataPoList.Count; i++)
            {
                GroupDataPoList[i].IsCheck = DataPoIsChecked;
            }
        }
        /// <summary>
        /// 勾选机构名称
        /// </summary>
        private void OnIsChekDataPoExecute()
        {
            int count = GroupDataPoList.Where(x => x.IsCheck).ToList().Count;
            DataPoIsChecked = true;
        }
        /// <summary>
        /// 勾选全部组员
        /// </summary>
        private void OnCheckAllMemberExecute()
        {
            // Sets every shown member row to the header checkbox value; rows hidden by the member
            // name filter keep their state.
            for (int i = 0; i < GroupMemberList.Count; i++)
            {
                GroupMemberList[i].IsCheck = MemberIsChecked;
            }
        }
        private void OnSelectGroupChangeExecute()
        {
            if (SelectGroup != null)
            {
                // The add and remove buttons are enabled only while a group is selected.
                AddIsEnabled = true;
                DelIsEnabled = true;
                GroupMemberList = null;
                if (SelectGroup.GroupMembers != null)
                {
                    GroupMemberList = new ObservableCollection<GroupMemberModel>(SelectGroup.GroupMembers);
                    // TempMemberList shares the group's own list here, so until the add or remove
                    // handler replaces it with a copy, adding to it also adds to GroupMembers.
                    TempMemberList = SelectGroup.GroupMembers;
                    MemberCount = GroupMemberList.Count.ToString();
                }
                else
                {
                    GroupMemberList = new ObservableCollection<GroupMemberModel>();
                    TempMemberList = new List<GroupMemberModel>();
                    MemberCount = "0";
                }

            }
            else
            {
                AddIsEnabled = false;
                DelIsEnabled = false;
                GroupMemberList = new ObservableCollection<GroupMemberModel>();
                TempMemberList = new List<GroupMemberModel>();
                MemberCount = "0";
            }
            // The candidate list is rebuilt on every group change so that it leaves out the new
            // group's members.
            SearchTextChange();
        }
        /// <summary>
        /// 搜索组员名称
        /// </summary>
        private void SearchText1Change()
        {
            // Filters the full membership by a case-sensitive substring of MemberNm: with "Wang"
            // typed, "Wang Li" stays and "wang li" is hidden. An empty filter shows all members.
            if (!string.IsNullOrEmpty(SearchText1) && TempMemberList != null)
            {
                List<GroupMemberModel> result = TempMemberList.Where(x => x.MemberNm.Contains(SearchText1)).ToList();
                GroupMemberList = new ObservableCollection<GroupMemberModel>(result);
            }
            else
            {
                // The collection constructor does not accept null, so a null TempMemberList is
                // treated as an empty list.
                GroupMemberList = new ObservableCollection<GroupMemberModel>(TempMemberList ?? new List<GroupMemberModel>());
            }
        }
        /// <summary>
        /// 搜索机构名称 或者链接CRM
        /// </summary>
        private void SearchTextChange()
        {
            if (!string.IsNullOrEmpty(SearchText))
            {
                GroupDataPoList = new ObservableCollection<GroupMemberModel>();
                // Searches contacts by name first, up to 100 of them, and searches by institution
                // name only when the name search returns nothing.
                var list = CRMService.Instance.GetContactByContactName(SearchText, 100);
                if (list == null || list.Count <= 0)
                {
                    list = CRMService.Instance.GetContactByInstName(SearchText, 100, string.Empty);
                }
                if (list.Count > 0)
                {
                    if (GroupMemberList == null)
                    {
                        GroupMemberList = new ObservableCollection<GroupMemberModel>();
                    }
                    foreach (var item in list)
                    {
                        GroupMemberModel newItem = new GroupMemberModel()
                        {
                            IsCheck = false,
                            MemberNm = item.TraderName,
                            MeOrganization = item.InstName,
                            DeleteMemberCommand = this.DeleteGroupMemberCommand,
                            bankagentid = item.IdbKey,
                            bankagentcode = item.TraderName,
                            bankagentqbid = item.Traderqbid,
                            bankqbid = item.Instqbid,
                            bankcode = item.InstName,
                            bankid = item.InstIdbKey,
                        };
                        // A candidate is left out when any shown member has the same MemberNm.
                        // Matching is by name only, so two contacts with the same name count as
                        // one.
                        int num = GroupMemberList.Where(x => x.MemberNm == newItem.MemberNm).ToList().Count;
                        if (num == 0)
                        {
                            GroupDataPoList.Add(newItem);
                        }
                    }
                    PoCount = GroupDataPoList.Count.ToString();
                }
                else
                {
                    // A null list, not an empty one, signals no results; add returns early while
                    // it is null, and remove starts a new one.
                    GroupDataPoList = null;
                    PoCount = "0";
                }
            }
            else
            {
                SearchCRMToData();
            }
        }

        /// <summary>
        /// 默认推送联系人名称最多100条
        /// </summary>
        private void SearchCRMToData()
        {
            // Used when the search box is empty. It loads up to 100 default contacts, maps them as
            // SearchTextChange does and again skips names already among the shown members.
            GroupDataPoList = new ObservableCollection<GroupMemberModel>();
            var list = CRMService.Instance.InstContactByContactName(100);

            if (list.Count > 0)
            {
                if (GroupMemberList == null)
                {
                    GroupMemberList = new ObservableCollection<GroupMemberModel>();
                }
                foreach (var item in list)
                {
                    GroupMemberModel newItem = new GroupMemberModel()
                    {
                        IsCheck = false,
                        MemberNm = item.TraderName,
                        MeOrganization = item.InstName,
                        DeleteMemberCommand = this.DeleteGroupMemberCommand,
                        bankagentcode = item.TraderName,
                        bankagentid = item.IdbKey,
                        bankcode = item.InstName,
                        bankid = item.InstIdbKey,
                        bankqbid = item.Instqbid,
                        bankagentqbid = item.Traderqbid
                    };
                    int num = GroupMemberList.Where(x => x.MemberNm == newItem.MemberNm).ToList().Count;
                    if (num == 0)
                    {
                        GroupDataPoList.Add(newItem);
                    }
                }
                PoCount = GroupDataPoList.Count.ToString();
            }
            else
            {
                GroupDataPoList = null;
                PoCount = "0";
            }
        }
        public GroupManageViewModel()
        {
            // Loads the groups MatchingHandler already holds. When there are any, the first is
            // selected, which loads its members and the candidate list.
            Instance_OnGroup(MatchingHandler.Instance.GroupTotalData);
            // The handler is removed when the window closes.
            MatchingHandler.Instance.OnGroupEdit += Instance_OnGroup;
            // Runs after the groups are loaded, so the candidates leave out the first group's
            // members. With no group present, this is the only load of the candidate list.
            SearchCRMToData();
        }

        /// <summary>
        /// Replaces the whole group list with the given data, so edits not yet saved are lost when
        /// OnGroupEdit fires. A null list changes nothing. An empty one clears the groups but
        /// leaves SelectGroup as it was.
        /// </summary>
        private void Instance_OnGroup(List<GroupTotalModel> obj)
        {
            if (obj == null)
                return;
            List<GroupModel> newLlist = new List<GroupModel>();
            foreach (var item in obj)
            {
                List<GroupMemberModel> list = new List<GroupMemberModel>();
                foreach (var gr in item.groupUser)
                {
                    // The display name comes from bankagentcode and the organization from
                    // bankcode, the same pair SearchTextChange fills from TraderName and InstName.
                    GroupMemberModel add = new GroupMemberModel()
                    {
                        MemberNm = gr.bankagentcode,
                        MeOrganization = gr.bankcode,
                        IsCheck = false,
                        DeleteMemberCommand = this.DeleteGroupMemberCommand,
                        bankagentcode = gr.bankagentcode,
                        bankagentid = gr.bankagentid,
                        bankagentqbcode = gr.bankagentqbcode,
                        bankagentqbid = gr.bankagentqbid,
                        bankcode = gr.bankcode,
                        bankid = gr.bankid,
                        bankqbcode = gr.bankqbcode,
                        bankqbid = gr.bankqbid
                    };
                    list.Add(add);
                }
                GroupModel temp = new GroupModel()
                {
                    GroupId = item.id,
                    GroupNm = item.groupname,
                    GroupMembers = list,
                    DeleteGroupCommand = this.DeleteGroupCommand
                };
                newLlist.Add(temp);
            }
            GroupList = new ObservableCollection<GroupModel>(newLlist);
            if (GroupList.Count > 0)
            {
                SelectGroup = GroupList[0];
            }
        }
    }
}
