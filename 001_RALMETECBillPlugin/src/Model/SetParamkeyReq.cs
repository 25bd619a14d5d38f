/*
 * Request carrying one paramkey and paramvalue pair with username, paramdesc and the two time
 * strings.
 */
namespace RALMETEC.Bill.Plugin.Model
{
    public class SetParamkeyReq
    {
        public string paramkey { get; set; }
        public string username { get; set; }
        public string paramvalue { get; set; }
        public string paramdesc { get; set; }
        public string createtime { get; set; }
        public string updatetime { get; set; }
    }
}
