namespace RALMETEC.Broker.Plugin.Model
{
    /// <summary>
    /// 开收盘：status "1" 开盘，"0" 收盘
    /// </summary>
    public class OpenClosePo
    {
        public string brokerId;
        public string status;
    }

    /// <summary>
    /// 系统消息
    /// </summary>
    public class SysMsgPo
    {
        public string msg;
        public string createTime;
    }

    /// <summary>
    /// 两机构间一只债券的代付费
    /// </summary>
    public class PayFeeReplyPo : BaseReplyPo
    {
        public string ofrFee;
        public string bidFee;
    }
}
