using System.Collections.Generic;

namespace RALMETEC.Bill.Plugin.Model
{
    /// <summary>
    /// 授信分组 as the server sends it (query reply and push). closeby is the user who made the
    /// change.
    /// </summary>
    public class CreDitGroupingSerModel
    {
        public string groupid { get; set; }
        public string groupname { get; set; }
        public string closeby { get; set; }
        public string Action { get; set; }
        public List<InstInfoList> instInfoList { get; set; }
    }

    /// <summary>
    /// One institution of a credit group on the wire.
    /// </summary>
    public class InstInfoList
    {
        public string instid { get; set; }
        public string instname { get; set; }
        public int headbankid { get; set; }
    }

    /// <summary>
    /// Add, rename, delete or change the institutions of a credit group. Action is the
    /// GreDitGroupEnum value as text.
    /// </summary>
    public class CreDitGroupingReq
    {
        public string groupid { get; set; }
        public string groupname { get; set; }
        public string Action { get; set; }
        public List<InstInfoList> instInfoList { get; set; }
    }

    public class CreDitGroupingReply : BaseReplyPo
    {
        public List<CreDitGroupingSerModel> Data { get; set; }
    }
}
