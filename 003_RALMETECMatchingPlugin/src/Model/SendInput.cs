/*
 * Request that names an action and the orders it applies to.
 */
using System.Collections.Generic;

namespace RALMETEC.Matching.Plugin.Model
{
    /// <summary>
    /// 发布成交 / 发送确认单的请求
    /// </summary>
    public class SendInput
    {
        public string action { get; set; }
        public List<ordermodel> orderList { get; set; }
    }
}
