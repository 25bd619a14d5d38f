/*
 * Wire form of a broadcast group: id, name, closeby and its members as GroupUserModel entries.
 */
using System.Collections.Generic;

namespace RALMETEC.Matching.Plugin.Model
{
    /// <summary>
    /// 群发组（报文）
    /// </summary>
    public class GroupTotalModel
    {
        public string id { get; set; }
        public string groupname { get; set; }
        public string closeby { get; set; }
        public List<GroupUserModel> groupUser { get; set; }
    }
}
