namespace RALMETEC.Broker.Plugin.Model
{
    /// <summary>
    /// 服务端应答的公共部分：Code 为 "0000" 表示成功，Msg 为失败原因
    /// </summary>
    public class BaseReplyPo
    {
        public string Code;
        public string Msg;

        public bool IsSuccess()
        {
            return "0000".Equals(Code);
        }
    }
}
