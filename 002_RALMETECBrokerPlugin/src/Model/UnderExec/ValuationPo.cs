/*
 * Valuation lookup: the request lists bond codes, and each ValuationInfo in the reply pairs a
 * goodsCode with its yield text.
 */
using System.Collections.Generic;

namespace RALMETEC.Broker.Plugin.Model.UnderExec
{
    /// <summary>
    /// 债券估值；Valuationyield 可能为 "行权|到期" 两个收益率
    /// </summary>
    public class ValuationInfo
    {
        public string goodsCode;
        public string Valuationyield;
    }

    public class ValuationRequestPo
    {
        public List<string> goodsCodes;
    }

    public class ValuationReplyPo : BaseReplyPo
    {
        public List<ValuationInfo> datas;
    }
}
