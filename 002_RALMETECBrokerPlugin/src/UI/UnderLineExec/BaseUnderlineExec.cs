/*
 * Base for parsers that fill an OrderDetailPo from lines of pasted text, with helpers to resolve a
 * bond and an institution name. The bond list is fetched once, on first use, and shared by every
 * parser through a static field.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using RALMETEC.Broker.Plugin.Model;
using RALMETEC.Broker.Plugin.Model.CRM;
using RALMETEC.Broker.Plugin.Utils;

namespace RALMETEC.Broker.Plugin.UI.UnderLineExec
{
    /// <summary>
    /// 线下执行文本的解析规则：逐行解析到一笔成交
    /// </summary>
    public abstract class BaseUnderlineExec
    {
        /// <summary>
        /// 债券表，第一次解析时向服务端查询
        /// </summary>
        private static List<GoodsPo> goods;

        public abstract void Analysis(int index, OrderDetailPo changeOrder, string[] lineData);

        /// <summary>
        /// 与一行文本完全相同的债券：代码(可不带市场后缀，如 "210205" 对 "210205.IB")或简称；没有时为 null。
        /// 只取前 resultNum 只匹配的债券中的第一只
        /// </summary>
        protected BondGridDataPo GetBestBond(string text, int resultNum)
        {
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            if (goods == null)
            {
                // When the query yields no data goods stays null, so the next call asks again.
                goods = BrokerCEDAServer.Instance.QueryGoods()?.Datas;
            }
            // A resultNum of 0 or less makes Take empty, so the result is null.
            var bond = goods?.Where(g => text.Equals(g.GoodsCode) || text.Equals(g.GoodsCode?.Split('.')[0]) || text.Equals(g.GoodsShortname))
                .Take(resultNum).FirstOrDefault();
            if (bond == null)
            {
                return null;
            }
            return new BondGridDataPo { BondID = bond.GoodsCode, ShortName = bond.GoodsShortname, Goodstype = bond.Goodstype, Subtype = bond.Subtype, FRNIndexID = bond.FRNIndexID };
        }

        /// <summary>
        /// 机构的显示名：中文简称
        /// </summary>
        protected string GetInstName(DataRow inst, string goodsCode)
        {
            return inst["shortnamecn"].ToString();
        }
    }
}
