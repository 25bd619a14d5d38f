namespace RALMETEC.Bill.Plugin.Model.DcsModel
{
    public class DcsConditions
    {
        /// <summary>
        /// 当前客户端 是接收报价=0 还是 发起报价1
        /// </summary>
        public int BidOrOfr { get; set; }
        public DcsOrderModel DcsOrder { get; set; }
        public string AddOrEdit { get; set; }

    }
}
