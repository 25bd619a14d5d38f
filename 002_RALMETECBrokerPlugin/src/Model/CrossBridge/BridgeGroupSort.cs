using System;
using System.Collections.Generic;

namespace RALMETEC.Broker.Plugin.Model.CrossBridge
{
    /// <summary>
    /// Groups bridge orders by goods code, then price, offer and bid institution pinyin, deal date,
    /// and finally creation time.
    /// </summary>
    public class BridgeGroupSort : IComparer<BridgeOrderDetail>
    {
        /// <summary>
        /// An order missing a key (goods code, price, institution name or deal date) goes after one
        /// that has it; when both miss it, the next key decides.
        /// </summary>
        public int Compare(BridgeOrderDetail x, BridgeOrderDetail y)
        {
            // 先按品种排序
            if (string.IsNullOrEmpty(x.goodsCode) != string.IsNullOrEmpty(y.goodsCode))
            {
                return string.IsNullOrEmpty(x.goodsCode) ? 1 : -1;
            }

            if (!string.IsNullOrEmpty(x.goodsCode) && x.goodsCode.CompareTo(y.goodsCode) != 0)
            {
                return x.goodsCode.CompareTo(y.goodsCode);
            }

            // 再按收益率排序
            if (x.price.HasValue != y.price.HasValue)
            {
                return x.price.HasValue ? -1 : 1;
            }

            if (x.price.HasValue && x.price.Value.CompareTo(y.price.Value) != 0)
            {
                return x.price.Value.CompareTo(y.price.Value);
            }

            // 再按报价方机构名称排序
            if (string.IsNullOrEmpty(x.OfrInstNamePY) != string.IsNullOrEmpty(y.OfrInstNamePY))
            {
                return string.IsNullOrEmpty(x.OfrInstNamePY) ? 1 : -1;
            }

            if (!string.IsNullOrEmpty(x.OfrInstNamePY) && x.OfrInstNamePY.CompareTo(y.OfrInstNamePY) != 0)
            {
                return x.OfrInstNamePY.CompareTo(y.OfrInstNamePY);
            }
            // 再按应价方机构名称排序
            if (string.IsNullOrEmpty(x.BidInstNamePY) != string.IsNullOrEmpty(y.BidInstNamePY))
            {
                return string.IsNullOrEmpty(x.BidInstNamePY) ? 1 : -1;
            }

            if (!string.IsNullOrEmpty(x.BidInstNamePY) && x.BidInstNamePY.CompareTo(y.BidInstNamePY) != 0)
            {
                return x.BidInstNamePY.CompareTo(y.BidInstNamePY);
            }

            // 在按照成交日排序
            if (string.IsNullOrEmpty(x.dealdate2) != string.IsNullOrEmpty(y.dealdate2))
            {
                // Both deal dates are checked; if only one is empty, that order goes after the other.
                return string.IsNullOrEmpty(x.dealdate2) ? 1 : -1;
            }

            if (!string.IsNullOrEmpty(x.dealdate2) && x.dealdate2.CompareTo(y.dealdate2) != 0)
            {
                return x.dealdate2.CompareTo(y.dealdate2);
            }

            // 最后按桥接时间排序
            return x.createTime.CompareTo(y.createTime);
        }
    }
}
