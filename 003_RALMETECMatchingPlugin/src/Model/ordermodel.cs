/*
 * One item of a send request: an order id and the id of its session product.
 */
namespace RALMETEC.Matching.Plugin.Model
{
    /// <summary>
    /// 发送的一条成交/确认单
    /// </summary>
    public class ordermodel
    {
        public string id { get; set; }
        public string sessiondetailid { get; set; }
    }
}
