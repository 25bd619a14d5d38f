/*
 * Holds shared string constants, flag sets and a name lookup for the broker plugin: separators,
 * bond and broker flags, lowercase configuration keys, Chinese texts and module names.
 */
using System.Collections.Generic;

namespace RALMETEC.Broker.Plugin.Utils
{
    public static class Constant
    {
        public const string Comma = ",";
        public const string Plus = "+";

        public const string DoubleDash = "--";
        public const string FourSpace = "    ";
        /// <summary>
        /// These HashSet lookups use the default case-sensitive comparer, so "tlb" does not match
        /// "TLB".
        /// </summary>
        public static readonly HashSet<string> LocalBondFlags = new HashSet<string> { "TLB", "LLB" };
        /// <summary>
        /// BrokerFlags holds only "BGC", which is also a key of DicBrokerNames.
        /// </summary>
        public static readonly HashSet<string> BrokerFlags = new HashSet<string> { "BGC" };

        /// <summary>
        /// SplitShowOtherOrders：每笔单子是否分开显示
        /// </summary>
        public const string SplitShowOtherOrders = "splitshowotherorders";

        /// <summary>
        /// withshortnameLGB：中文简称是否加LGB
        /// </summary>
        public const string WithShortNameLGB = "withshortnamelgb";

        /// <summary>
        /// WithResidualQuantity：备注文案是否带余额
        /// </summary>
        public const string WithResidualQuantity = "withbalanceinfo";

        /// <summary>
        /// WithCompanyName：备注文案是否带公司名
        /// </summary>
        public const string WithCompanyName = "withcompanyname";

        /// <summary>
        /// Buy and Sell hold the Chinese words for buy and sell.
        /// </summary>
        public const string Buy = "买入";
        public const string Sell = "卖出";

        public const string OtherOrder = "其他人成交单";

        public const string NoInstOrder = "无机构成交单";
        public const string SubCompanyId = "subcompanyid";
        public const string OrderDetail = "OrderDetail";
        public const string OrderBridge = "OrderBridge";
        public const string PricingTab = "PricingTab";
        /// <summary>
        /// Maps four broker codes to Chinese short names; the keys are case-sensitive, and indexing
        /// with an unlisted code throws KeyNotFoundException.
        /// </summary>
        public static readonly Dictionary<string, string> DicBrokerNames = new Dictionary<string, string>
        {
            { "BGC","中诚"},
            { "TP","国利"},
            { "PATR","平安"},
            { "TJXT","信唐"},
        };
    }
}
