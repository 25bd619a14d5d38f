using System.Collections.Generic;

namespace RALMETEC.Bill.Plugin.Model
{
    /// <summary>
    /// 支部（出票人机构）信息. Updatetime is the sync cursor of the local cache.
    /// </summary>
    public class RalmetecBrokerBillInstinfo
    {
        public string Id { get; set; }
        public string Instname { get; set; }
        public string Province { get; set; }
        public string City { get; set; }
        public string Createtime { get; set; }
        public string Updatetime { get; set; }
    }

    /// <summary>
    /// One page of queryInst: totalSize counts all matches, Data holds the page.
    /// </summary>
    public class InstinfoReply : BaseReplyPo
    {
        public int totalSize { get; set; }
        public List<RalmetecBrokerBillInstinfo> Data { get; set; }
    }
}
