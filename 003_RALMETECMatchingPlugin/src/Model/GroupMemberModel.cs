/*
 * A group member row with display names for the contact and institution, a check flag set through
 * the base Set, and a delete command slot.
 */
using RALMETEC.Matching.Plugin.ViewModel;
using System.Windows.Input;

namespace RALMETEC.Matching.Plugin.Model
{
    /// <summary>
    /// 群发组成员（联系人及其机构）
    /// </summary>
    public class GroupMemberModel : BaseViewModel
    {
        /// <summary>
        /// 联系人名称
        /// </summary>
        public string MemberNm { get; set; }
        /// <summary>
        /// 机构名称
        /// </summary>
        public string MeOrganization { get; set; }

        private bool isCheck;
        public bool IsCheck
        {
            get { return isCheck; }
            set { Set(() => IsCheck, ref isCheck, value); }
        }

        public ICommand DeleteMemberCommand { get; set; }

        /// <summary>
        /// These eight identifiers have the same names as the fields of GroupUserModel, the wire
        /// form of a member.
        /// </summary>
        public string bankagentcode { get; set; }
        public string bankagentid { get; set; }
        public string bankagentqbcode { get; set; }
        public string bankagentqbid { get; set; }
        public string bankcode { get; set; }
        public string bankid { get; set; }
        public string bankqbcode { get; set; }
        public string bankqbid { get; set; }
    }
}
