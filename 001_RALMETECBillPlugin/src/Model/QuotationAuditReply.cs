/*
 * Reply shape for a quotation review query: BaseReplyPo's members plus a Data list of
 * QuotationAuditInfo rows, whose lowercase property names mirror the review fields.
 */
using System.Collections.Generic;

namespace RALMETEC.Bill.Plugin.Model
{
    public class QuotationAuditReply : BaseReplyPo
    {
        public List<QuotationAuditInfo> Data { get; set; }
    }

    public class QuotationAuditInfo
    {
        public string reviewid { get;set; }
        public string brokerid { get;set; }
        public string brokername { get;set; }
        public string texttopic { get;set; }
        public string side { get;set; }
        public string priority { get; set; }
        public string acceptbank { get;set; }
        public string directbank { get;set; }
        public string acceptbankname { get; set; }
        public string directbankname { get;set; }
        public string maturitydate { get; set; }
        public string qty { get; set; }
        public string unit { get;set;}
        public string price { get; set; }
        public string bankcode { get;set; }
        public string bankid { get;set; }
        public string trader { get;set; }
        public string traderid { get;set; }
        public string remark { get; set; }
        /// <summary>
        /// An int here, matching QuotationAuditModel.Status; its default of 0 applies when the
        /// value is absent.
        /// </summary>
        public int status { get;set; }
        public string createtime { get; set; }
        public string updatetime { get; set; }
        public string closeby { get; set; }
        /// <summary>
        /// Starts as '0' whenever a row is built through its constructor, so a payload that omits
        /// the value still yields '0'; QuotationAuditReq starts the same member at '1'.
        /// </summary>
        public string reviewentrysign { get; set; } = "0";

        public string wechatnum { get; set; }
    }
}
