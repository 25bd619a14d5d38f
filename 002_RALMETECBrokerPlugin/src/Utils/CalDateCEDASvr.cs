/*
 * Sends three request-reply calls through the inherited RequestMessage: a settlement-date lookup,
 * a bond calculation and a price placement. Each call goes to its own server id and topic. Each
 * method serializes its request with MsgHelper, sends it tagged "JSON", and unwraps the reply's
 * Body. One shared instance is exposed through Instance.
 */
using Ats.Foundation.Message;
using RALMETEC.Broker.Plugin.Model.Quote;
using RALMETEC.Frame.Utils;

namespace RALMETEC.Broker.Plugin.Utils
{
    public class CalDateCEDASvr : BaseCEDAServer, ICalDateCEDASvr
    {
        /// <summary>
        /// Each topic pairs with one server id below: the date topic goes to SvrId, the calc topic
        /// to CalSvrId, and the quote topic to QuoteSvrId.
        /// </summary>
        private const string topic_CalDate = "calSettlementDate";
        private const string topic_Cal = "ralmetec.broker.calbond";
        private const string topic_Quote = "placePrice";

        /// <summary>
        /// The constructor is private, so callers go through Instance, and the static initializer
        /// creates the only instance.
        /// </summary>
        private CalDateCEDASvr()
        { }

        static ICalDateCEDASvr server = new CalDateCEDASvr();

        public static ICalDateCEDASvr Instance
        {
            get
            {
                return server;
            }
        }

        private string SvrId
        {
            get
            {
                return "BrokerSvr";
            }
        }

        private string CalSvrId
        {
            get
            {
                return "CalSvr";
            }
        }

        private string QuoteSvrId
        {
            get
            {
                return "PriceSvr";
            }
        }

        public CalSettlementDatePo SearchCalSettlementDate(CalSettlementDateReqPo requestParam)
        {
            string requestParamC = MsgHelper.Serializer(requestParam);
            var calDatePo = RequestMessage<CalSettlementDatePo>(SvrId, topic_CalDate, requestParamC, "JSON");
            // The method returns null when either the reply or its Body is null, so callers must
            // test the result; RequestCal and RequestQuote follow the same rule.
            if (calDatePo != null && calDatePo.Body != null)
            {
                return calDatePo.Body;
            }
            return null;
        }

        public CalPo RequestCal(CalReq request)
        {
            string calContent = MsgHelper.Serializer(request);
            var calPo = RequestMessage<CalPo>(CalSvrId, topic_Cal, calContent, "JSON");
            if (calPo != null && calPo.Body != null)
            {
                return calPo.Body;
            }
            return null;
        }

        public QuotePo RequestQuote(BondBranchQuote request)
        {
            string qouteContent = MsgHelper.Serializer(request);
            var quotePo = RequestMessage<QuotePo>(QuoteSvrId, topic_Quote, qouteContent, "JSON");
            if (quotePo != null && quotePo.Body != null)
            {
                return quotePo.Body;
            }
            return null;
        }
    }
}
