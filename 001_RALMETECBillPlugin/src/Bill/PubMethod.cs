using RALMETEC.Bill.Plugin.Model;
using RALMETEC.Bill.Plugin.Utils;
using RALMETEC.Frame.Utils;
using System.Collections.ObjectModel;
using System.Linq;

namespace RALMETEC.Bill.Plugin.Bill
{
    /// <summary>
    /// 票仓刷新时对报价和票据的公共处理
    /// </summary>
    public static class PubMethod
    {
        /// <summary>
        /// 报价的限定评级品种取其票据的限定评级品种（去重，逗号分隔）
        /// </summary>
        public static void SetOfferLimitRating(RalmetecBrokerBillOffer offer)
        {
            offer.Limitratingvarieties = string.Join(",", offer.OfferDetails.Select(d => d.Limitratingvarieties).Where(r => !string.IsNullOrEmpty(r)).Distinct());
        }

        public static void SetTransLimitRating(RalmetecBrokerBillOffer offer)
        {
            SetOfferLimitRating(offer);
        }

        public static void SetDeleteLimitRating(RalmetecBrokerBillOffer offer)
        {
            SetOfferLimitRating(offer);
        }

        /// <summary>
        /// 票据被修改过（changed 有 Stime）时，用其出票人和承兑、直贴行替换 detail 中的旧值
        /// </summary>
        public static void ReplaceDraweeBankC2(RalmetecBrokerBillOfferdetail detail, RalmetecBrokerBillOfferdetail changed)
        {
            detail.Drawee = changed.Drawee;
            detail.Acceptbank = changed.Acceptbank;
            detail.Acceptbankname = changed.Acceptbankname;
            detail.Directbank = changed.Directbank;
            detail.Directbankname = changed.Directbankname;
            detail.Stime = changed.Stime;
        }

        /// <summary>
        /// 到期日已过期或缺失（已被清空）的票据
        /// </summary>
        public static bool OutStrMethod(RalmetecBrokerBillOfferdetail detail)
        {
            return detail.Maturitydate2 == null;
        }

        /// <summary>
        /// 记下报价中没有有效到期日的票据
        /// </summary>
        public static void OutStringBuilder(RalmetecBrokerBillOfferdetail detail, string offerId)
        {
            LogHelper.Info("offer {0}: bill {1} has no valid maturity date", offerId, detail.Billid);
        }

        /// <summary>
        /// 取消成交、撤回：只带勾选票据的报价以修改（Action "1"）发出，票据状态回到报价（"0"）；
        /// 票据在视图间的移动由服务端的推送完成
        /// </summary>
        public static BillOfferReply RestoreDetails(RalmetecBrokerBillOffer offer)
        {
            offer.Action = "1";
            offer.OfferDetails = new ObservableCollection<RalmetecBrokerBillOfferdetail>(offer.OfferDetails.Select(d => new RalmetecBrokerBillOfferdetail(d) { Status = "0" }));
            return BillCEDASvr.Instance.addOrUpdateOffer(offer);
        }
    }
}
