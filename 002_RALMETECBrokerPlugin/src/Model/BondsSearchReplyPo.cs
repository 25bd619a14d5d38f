/*
 * Extends BaseReplyPo with a list of BondsInfoPo in datas and an int Total.
 */
using RALMETEC.Common.Model.Base;
using System.Collections.Generic;

namespace RALMETEC.Broker.Plugin.Model
{
    public class BondsSearchReplyPo : BaseReplyPo
    {
        public List<BondsInfoPo> datas;
        public int Total;
    }
}
