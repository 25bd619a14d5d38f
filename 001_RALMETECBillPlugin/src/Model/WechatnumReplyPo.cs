/*
 * Minimal model holding only a wechatnum string, with no other members.
 */
namespace RALMETEC.Bill.Plugin.Model
{
    public class WechatnumReplyPo
    {
        public string  wechatnum { get; set; }
    }
}
