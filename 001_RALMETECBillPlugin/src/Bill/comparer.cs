using RALMETEC.Bill.Plugin.Model;
using System.Collections.ObjectModel;
using System.Linq;

namespace RALMETEC.Bill.Plugin.Bill
{
    public enum SortType
    {
        /// <summary>
        /// 按票面金额，大的在前
        /// </summary>
        Qty
    }

    /// <summary>
    /// 在原列表中排序，绑定它的表格随之更新
    /// </summary>
    public static class comparer
    {
        public static void sort(ObservableCollection<RalmetecBrokerBillOffer> offers, SortType type)
        {
            var sorted = offers.OrderByDescending(FaceValue).ToList();
            for (int i = 0; i < sorted.Count; i++)
            {
                offers.Move(offers.IndexOf(sorted[i]), i);
            }
        }

        /// <summary>
        /// 票面金额（元）：Qty 以 Unit（亿、千万）为单位
        /// </summary>
        private static decimal FaceValue(RalmetecBrokerBillOffer offer)
        {
            decimal qty;
            decimal.TryParse(offer.Qty, out qty);
            return qty * (offer.Unit == "亿" ? 100000000 : offer.Unit == "千万" ? 10000000 : 1);
        }
    }
}
