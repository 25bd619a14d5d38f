/*
 * Holds one bond's grid row entirely as strings: identifier, short name, remaining term, kind,
 * option subtype, listing market and a dictionary-coded floating-rate index.
 */
namespace RALMETEC.Broker.Plugin.Model.CRM
{
    public class BondGridDataPo
    {
        //Bond   
        // 债券ID
        public string BondID { get; set; }

        // 债券简称
        public string ShortName { get; set; }

        // 剩余期限
        public string RemaingingTime { get; set; }

        // 品种
        public string Goodstype { get; set; }

        // 期权型
        public string Subtype { get; set; }

        // 上市场所
        public string ListedMarket { get; set; }

        // 浮息基准代码 字典表
        public string FRNIndexID { get; set; }
    }
}
