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
        /// Only x is checked for missing keys; a missing key pushes x after y, and a missing value
        /// on y's side is not guarded, so y.price without a value throws.
        /// </summary>
        public int Compare(BridgeOrderDetail x, BridgeOrderDetail y)
        {
            // 先按品种排序
            if (string.IsNullOrEmpty(x.goodsCode))
            {
                return 1;
            }

            if (x.goodsCode.CompareTo(y.goodsCode) != 0)
            {
                return x.goodsCode.CompareTo(y.goodsCode);
            }

            // 再按收益率排序
            if (!x.price.HasValue)
            {
                return 1;
            }

            if (x.price.Value.CompareTo(y.price.Value) != 0)
            {
                return x.price.Value.CompareTo(y.price.Value);
            }

            // 再按报价方机构名称排序
            if (string.IsNullOrEmpty(x.OfrInstNamePY))
            {
                return 1;
            }

            if (x.OfrInstNamePY.CompareTo(y.OfrInstNamePY) != 0)
            {
                return x.OfrInstNamePY.CompareTo(y.OfrInstNamePY);
            }
            // 再按应价方机构名称排序
            if (string.IsNullOrEmpty(x.BidInstNamePY))
            {
                return 1;
            }

            if (x.BidInstNamePY.CompareTo(y.BidInstNamePY) != 0)
            {
                return x.BidInstNamePY.CompareTo(y.BidInstNamePY);
            }

            // 在按照成交日排序
            if (string.IsNullOrEmpty(x.dealdate2) || string.IsNullOrEmpty(y.dealdate2))
            {
                // Both deal dates are checked; if either is empty x goes after y, so two such
                // orders each sort after the other.
                return 1;
            }

            if (x.dealdate2.CompareTo(y.dealdate2) != 0)
            {
                return x.dealdate2.CompareTo(y.dealdate2);
            }

            // 最后按桥接时间排序
            return x.createTime.CompareTo(y.createTime);
        }
    }
}
