/*
 * Orders bridge order details by a creation time chosen per row, then by sequence number. For
 * bridge type "B,O" the time is bridgecreatetime; otherwise isBidBridge "1" takes the second
 * linked order's time and "2" the first's.
 */
using System;
using System.Collections.Generic;

namespace RALMETEC.Broker.Plugin.Model.CrossBridge
{
    public class BridgeNormalSort : IComparer<BridgeOrderDetail>
    {
        public int Compare(BridgeOrderDetail x, BridgeOrderDetail y)
        {
            string xCreateTime = string.Empty;
            string yCreateTime = string.Empty;
            // Rows matching none of the cases keep an empty time, and an empty string sorts before
            // any non-empty one.
            if (x.bridgeType.Equals("B,O"))
            {
                xCreateTime = (x.bridgecreatetime == null) ? string.Empty : x.bridgecreatetime;
            }
            else if (x.isBidBridge.Equals("1"))
            {
                xCreateTime = x.bridgeOrder2?.createTime ?? "";
            }
            else if (x.isBidBridge.Equals("2"))
            {
                xCreateTime = x.bridgeOrder?.createTime ?? "";
            }

            if (y.bridgeType.Equals("B,O"))
            {
                yCreateTime = (y.bridgecreatetime == null) ? string.Empty : y.bridgecreatetime;
            }
            else if (y.isBidBridge.Equals("1"))
            {
                yCreateTime = y.bridgeOrder2?.createTime ?? "";
            }
            else if (y.isBidBridge.Equals("2"))
            {
                yCreateTime = y.bridgeOrder?.createTime ?? "";
            }

            if (xCreateTime.CompareTo(yCreateTime) != 0)
            {
                return xCreateTime.CompareTo(yCreateTime);
            }
            // Equal times fall back to comparing the seq values as decimals.
            return Convert.ToDecimal(x.seq).CompareTo((object)y.seq);
        }
    }
}
