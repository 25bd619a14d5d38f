/*
 * A service reply; IsSuccess needs Code to be exactly "0000", so null or "0" counts as failure.
 */
namespace RALMETEC.Matching.Plugin.Model
{
    /// <summary>
    /// 服务应答：Code 为 "0000" 时成功
    /// </summary>
    public class BaseReplyPo
    {
        public string Code { get; set; }
        public string Msg { get; set; }

        public bool IsSuccess()
        {
            return "0000".Equals(Code);
        }
    }
}
