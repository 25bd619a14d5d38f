using System.Collections.Generic;

namespace RALMETEC.Bill.Plugin.Model
{
    /// <summary>
    /// 支行信息. Headbankname and Type (bank class tag) drive the bank class filters.
    /// </summary>
    public class RalmetecBrokerBillBankinfo
    {
        public string Id { get; set; }
        public string Bankname { get; set; }
        public string Headbankname { get; set; }
        public string Province { get; set; }
        public string City { get; set; }
        public string Type { get; set; }
        public string Createtime { get; set; }
        public string Updatetime { get; set; }
    }

    /// <summary>
    /// One page of queryBank: totalSize counts all matches, Data holds the page.
    /// </summary>
    public class BankinfoReply : BaseReplyPo
    {
        public int totalSize { get; set; }
        public List<RalmetecBrokerBillBankinfo> Data { get; set; }
    }
}
