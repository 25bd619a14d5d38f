/*
 * Wire form of one group member: a code, id, qb code and qb id for the contact and for its bank,
 * the same eight names as in GroupMemberModel.
 */
namespace RALMETEC.Matching.Plugin.Model
{
    /// <summary>
    /// 群发组成员（报文）：联系人（bankagent）及其机构（bank）
    /// </summary>
    public class GroupUserModel
    {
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
