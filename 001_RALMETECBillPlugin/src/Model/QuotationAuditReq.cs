/*
 * Request carrying one quotation review entry. It holds the editable review fields as lowercase
 * string properties plus Action, but no status, time, closeby or wechatnum fields.
 */
namespace RALMETEC.Bill.Plugin.Model
{
    public class QuotationAuditReq
    {
        public string reviewid { get; set; }
        public string brokerid { get; set; }
        public string brokername { get; set; }
        public string texttopic { get; set; }
        public string side { get; set; }
        public string priority { get; set; }
        public string acceptbank { get; set; }
        public string directbank { get; set; }
        public string acceptbankname { get; set; }
        public string directbankname { get; set; }
        public string maturitydate { get; set; }
        public string qty { get; set; }
        public string unit { get; set; }
        public string price { get; set; }
        public string bankcode { get; set; }
        public string bankid { get; set; }
        public string trader { get; set; }
        public string traderid { get; set; }
        public string remark { get; set; }
        public string Action { get; set; }

        /// <summary>
        /// Defaults to '1', whereas reply rows default to '0', so a request sent without setting it
        /// carries '1'.
        /// </summary>
        public string reviewentrysign { get; set; } = "1";
    }
}
