/*
 * Describes one paying institution: its ids, names, city and an integer businessType code, plus
 * who created the record and when, both as strings.
 */
namespace RALMETEC.Broker.Plugin.Model.DesignModel
{
    public class PaymentInstDetail
    {
        // 机构Id
        public string instId { get; set; }

        // 简称
        public string instName { get; set; }

        // 全称
        public string instFullName { get; set; }

        // 城市
        public string city { get; set; }

        // 业务类型 0=不可用，1=免费，2=收费协议，3=特殊收费协议，4=临时收费协议
        public int businessType { get; set; }

        public string createby { get; set; }

        public string createtime { get; set; }
    }
}
