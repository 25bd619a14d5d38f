namespace RALMETEC.Broker.Plugin.Model
{
    /// <summary>
    /// 经本机 QQ 客户端发出的一条消息：Num 为对方 QQ 号
    /// </summary>
    public class QQMsg
    {
        public string Num { get; set; }
        public string MsgInfo { get; set; }
    }
}
