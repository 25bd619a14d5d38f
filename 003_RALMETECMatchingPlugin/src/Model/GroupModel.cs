/*
 * A broadcast group as the view shows it. GroupNm and IsCheck go through the base Set, while
 * GroupId and GroupMembers are plain properties.
 */
using RALMETEC.Matching.Plugin.ViewModel;
using System.Collections.Generic;
using System.Windows.Input;

namespace RALMETEC.Matching.Plugin.Model
{
    /// <summary>
    /// 群发组
    /// </summary>
    public class GroupModel : BaseViewModel
    {
        public string GroupId { get; set; }

        private string groupNm;
        public string GroupNm
        {
            get { return groupNm; }
            set { Set(() => GroupNm, ref groupNm, value); }
        }

        /// <summary>
        /// Replacing this list or editing it in place raises no change notification by itself.
        /// </summary>
        public List<GroupMemberModel> GroupMembers { get; set; }

        private bool isCheck;
        public bool IsCheck
        {
            get { return isCheck; }
            set { Set(() => IsCheck, ref isCheck, value); }
        }

        public ICommand DeleteGroupCommand { get; set; }
    }
}
