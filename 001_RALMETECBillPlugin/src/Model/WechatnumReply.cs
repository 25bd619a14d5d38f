/*
 * Reply whose Data wraps one broker's id, name and wechatnum strings, alongside BaseReplyPo.
 */
namespace RALMETEC.Bill.Plugin.Model
{
    public class WechatnumReply : BaseReplyPo
    {
        public WechatnumBase Data { get; set; }
    }

    public class WechatnumBase
    {
        public string brokerid { get; set; }
        public string brokername { get; set; }
        public string wechatnum { get; set; }
    }
}
