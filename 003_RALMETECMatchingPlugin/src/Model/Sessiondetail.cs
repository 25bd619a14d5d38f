/*
 * Wire form of one session product: goods code, tenor, price, the pairing action to apply, order
 * counts per side, and its orders and executed trades.
 */
using System.Collections.Generic;

namespace RALMETEC.Matching.Plugin.Model
{
    /// <summary>
    /// Session 的一个产品（品种、期限、价格），及其订单和成交
    /// </summary>
    public class Sessiondetail
    {
        public string id { get; set; }
        public string sessionid { get; set; }
        public string goodscode { get; set; }
        public string tenor { get; set; }
        public decimal price { get; set; }
        public string closeby { get; set; }
        /// <summary>
        /// 撮合操作：0 配对 1 取消配对
        /// </summary>
        public string matchingAction { get; set; }
        /// <summary>
        /// ofrCount and bidCount are sent as fields of their own, separate from the sessionorders
        /// list.
        /// </summary>
        public int ofrCount { get; set; }
        public int bidCount { get; set; }
        public List<Sessionorder> sessionorders { get; set; }
        public List<Execorder> execorders { get; set; }
    }
}
