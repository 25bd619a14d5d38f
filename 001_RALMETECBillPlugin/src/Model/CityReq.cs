namespace RALMETEC.Bill.Plugin.Model
{
    /// <summary>
    /// 城市查询: name of an institution, type of the name, terminal of the caller.
    /// </summary>
    public class CityReq
    {
        public string name { get; set; }
        public string type { get; set; }
        public string terminal { get; set; }
    }

    public class CityReply : BaseReplyPo
    {
    }
}
