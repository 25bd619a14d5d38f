namespace RALMETEC.Broker.Plugin.Model
{
    /// <summary>
    /// 无参数请求；服务端按会话识别经纪人
    /// </summary>
    public class BaseRequestPo
    {
    }
}
