/*
 * Holds one bond's quote book. Bid and ofr lists are further split into spot and forward lists,
 * and each entry is a GoodsVolumePo with its price, settlement text and local click state.
 */
using System.Collections.Generic;

namespace RALMETEC.Broker.Plugin.Model
{
    /// <summary>
    /// 一只债券的报价：bid/ofr 及其现券、远期
    /// </summary>
    public class GoodsPricePo
    {
        public string goodscode;
        public List<GoodsVolumePo> bid;
        public List<GoodsVolumePo> ofr;
        public List<GoodsVolumePo> bidSpot;
        public List<GoodsVolumePo> bidFwd;
        public List<GoodsVolumePo> ofrSpot;
        public List<GoodsVolumePo> ofrFwd;
    }

    /// <summary>
    /// 一条报价；isCheck/isFwdCheck 为本地点击状态
    /// </summary>
    public class GoodsVolumePo
    {
        public string id;
        public string FwdId;
        public string goodCode;
        /// <summary>
        /// Null means no price, which is different from a price of zero.
        /// </summary>
        public decimal? price;
        public string SettlementDisplay;
        public bool isCheck;
        public bool isFwdCheck;
    }
}
