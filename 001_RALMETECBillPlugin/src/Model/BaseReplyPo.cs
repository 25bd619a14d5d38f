namespace RALMETEC.Bill.Plugin.Model
{
    /// <summary>
    /// Common part of the server replies. Code "0000" means success and "0007" asks the caller to
    /// try again; Msg carries the server's text for any other code.
    /// </summary>
    public class BaseReplyPo
    {
        public string Code { get; set; }
        public string Msg { get; set; }
    }
}
