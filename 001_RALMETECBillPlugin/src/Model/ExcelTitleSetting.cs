using System.Collections.Generic;

namespace RALMETEC.Bill.Plugin.Model
{
    /// <summary>
    /// DCS 成交导入的表头设置: for each required column, its name mapped to the header texts that
    /// are accepted for it.
    /// </summary>
    public class ExcelTitleSetting
    {
        public Dictionary<string, List<string>> Price { get; set; }
        public Dictionary<string, List<string>> DealTime { get; set; }
        public Dictionary<string, List<string>> MaturityDate { get; set; }
        public Dictionary<string, List<string>> Days { get; set; }
        public Dictionary<string, List<string>> Volume { get; set; }
        public Dictionary<string, List<string>> BidBrokerNameA { get; set; }
        public Dictionary<string, List<string>> OfrBrokerNameA { get; set; }
        public Dictionary<string, List<string>> BidBankAgentName { get; set; }
        public Dictionary<string, List<string>> OfrBankAgentName { get; set; }
        public Dictionary<string, List<string>> BidBankName { get; set; }
        public Dictionary<string, List<string>> OfrBankName { get; set; }
    }
}
