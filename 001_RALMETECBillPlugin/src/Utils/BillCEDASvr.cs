/*
 * Wraps the bill service in one shared client. Each request method serializes its argument to JSON
 * and sends it on a fixed request topic to the server named by SvrId through the inherited
 * RequestMessage. It then returns the typed reply body, or the type's default when nothing comes
 * back. Pushes arrive through the OnMessage override, which matches the topic against the Topic_
 * properties, deserializes the content into that topic's type and raises its event. Callers pass
 * push topics to SubScribe or SubScribeWithImage and attach handlers to the events. Three requests
 * read the current user's name or id from LocalEnv, and querySystemParas also raises
 * OnSystemParameter with its answer.
 */
using System;
using System.Collections.Generic;
using Ats.Foundation.Message;
using RALMETEC.Bill.Plugin.Model;
using RALMETEC.Bill.Plugin.Model.DcsModel;
using RALMETEC.Frame.Utils;

namespace RALMETEC.Bill.Plugin.Utils
{
    /// <summary>
    /// 票据服务: requests to the bill server and the bill pushes. Each request sends the JSON of
    /// its argument and returns the reply body, or null (0 for GetFileCount) when no reply comes.
    /// Each pushed topic is raised as its own event.
    /// </summary>
    public class BillCEDASvr : BaseCEDAServer
    {
        /// <summary>
        /// Request topics, each used by exactly one request method below and never matched in
        /// OnMessage; the push topics are the public Topic_ properties instead.
        /// </summary>
        private const string topic_SearchOffer = "ralmetec.bill.searchOffer";
        private const string topic_AddOrUpdateOffer = "ralmetec.bill.addOrUpdateOffer";
        private const string topic_OriginalAnalysis = "ralmetec.bill.originalAnalysis";
        private const string topic_CancelSubscribe = "ralmetec.bill.cancelSubscribe";
        private const string topic_SearchCity = "ralmetec.bill.searchCity";
        private const string topic_QueryCreditGroup = "ralmetec.bill.queryCreditGroup";
        private const string topic_UpdateCreditGroup = "ralmetec.bill.updateCreditGroup";
        private const string topic_FileCount = "ralmetec.bill.fileCount";
        private const string topic_QueryOfferReview = "ralmetec.bill.queryOfferReview";
        private const string topic_OfferReviewOperation = "ralmetec.bill.offerReviewOperation";
        private const string topic_QueryWechatnum = "ralmetec.bill.queryWechatnum";
        private const string topic_UpdateWechatnum = "ralmetec.bill.updateWechatnum";
        private const string topic_QueryInst = "ralmetec.bill.queryInst";
        private const string topic_QueryBank = "ralmetec.bill.queryBank";
        private const string topic_UpdateSystemParas = "ralmetec.bill.updateSystemParas";
        private const string topic_QuerySystemParas = "ralmetec.bill.querySystemParas";

        /// <summary>
        /// The private constructor leaves Instance as the only object of this class, so every
        /// subscription and event handler attaches to the same client.
        /// </summary>
        private BillCEDASvr()
        { }

        /// <summary>
        /// Created by the static initializer before the class is first used.
        /// </summary>
        private static readonly BillCEDASvr server = new BillCEDASvr();

        public static BillCEDASvr Instance
        {
            get { return server; }
        }

        /// <summary>
        /// The server every request is addressed to; Request passes it as the first argument of
        /// RequestMessage.
        /// </summary>
        public string SvrId
        {
            get { return "BillSvr"; }
        }

        #region 推送主题
        /// <summary>
        /// Push topics are properties compared by value in OnMessage; callers pass them to
        /// SubScribe or SubScribeWithImage.
        /// </summary>
        public string Topic_Offer { get { return "ralmetec.bill.offer"; } }
        public string Topic_creditGroup { get { return "ralmetec.bill.creditGroup"; } }
        public string Topic_offerReview { get { return "ralmetec.bill.offerReview"; } }
        public string Topic_SystemParas { get { return "ralmetec.bill.systemParas"; } }
        public string Topic_HeadBank { get { return "ralmetec.bill.headBank"; } }
        public string Topic_InstInfo { get { return "ralmetec.bill.instInfo"; } }
        public string Topic_BankInfo { get { return "ralmetec.bill.bankInfo"; } }
        public string Topic_dcsOrderUpdateTopic { get { return "ralmetec.bill.dcsOrderUpdate"; } }
        public string Topic_dcsOperationFailedTopic { get { return "ralmetec.bill.dcsOperationFailed"; } }
        #endregion

        #region 推送事件
        /// <summary>
        /// Each event carries the deserialized content of one push topic, and OnMessage raises it
        /// on the thread it was called on without switching threads.
        /// </summary>
        public event Action<RalmetecBrokerBillOffer> SubScribeOffer;
        public event Action<CreDitGroupingSerModel> OnCreDitGrouping;
        public event Action<QuotationAuditInfo> OnQuotationAudit;
        public event Action<BillSystemParameter> OnSystemParameter;
        /// <summary>
        /// Unlike the other pushes, the head-bank push is deserialized as a list, so its content
        /// has to be a JSON array.
        /// </summary>
        public event Action<List<HeadBankInfo>> OnHeadBank;
        public event Action<RalmetecBrokerBillInstinfo> OnInstinfo;
        public event Action<RalmetecBrokerBillBankinfo> OnBankinfo;
        public event Action<DcsOrderPoModel> OnDcsOrderUpdate;
        public event Action<DcsFailedResultModel> OnDcsOrderFailed;
        #endregion

        /// <summary>
        /// Subscribes each given topic in turn; a call with no arguments subscribes nothing.
        /// </summary>
        public void SubScribe(params string[] topics)
        {
            foreach (string topic in topics)
            {
                Subscribe(topic);
            }
        }

        /// <summary>
        /// The topic's current message is delivered at once, then every change.
        /// </summary>
        public void SubScribeWithImage(params string[] topics)
        {
            foreach (string topic in topics)
            {
                SubscribeWithImage(topic);
            }
        }

        /// <summary>
        /// Turns a push into the event of its topic.
        /// </summary>
        protected override void OnMessage(string topic, string content)
        {
            // Topics are compared with ordinary string equality in this fixed order, and a topic
            // that matches no Topic_ property is dropped without raising an event.
            if (topic == Topic_Offer)
            {
                // With ?.Invoke the argument is evaluated only when a handler is attached, so
                // content is deserialized only for events someone listens to.
                SubScribeOffer?.Invoke(MsgHelper.Deserialize<RalmetecBrokerBillOffer>(content));
            }
            else if (topic == Topic_creditGroup)
            {
                OnCreDitGrouping?.Invoke(MsgHelper.Deserialize<CreDitGroupingSerModel>(content));
            }
            else if (topic == Topic_offerReview)
            {
                OnQuotationAudit?.Invoke(MsgHelper.Deserialize<QuotationAuditInfo>(content));
            }
            else if (topic == Topic_SystemParas)
            {
                OnSystemParameter?.Invoke(MsgHelper.Deserialize<BillSystemParameter>(content));
            }
            else if (topic == Topic_HeadBank)
            {
                OnHeadBank?.Invoke(MsgHelper.Deserialize<List<HeadBankInfo>>(content));
            }
            else if (topic == Topic_InstInfo)
            {
                OnInstinfo?.Invoke(MsgHelper.Deserialize<RalmetecBrokerBillInstinfo>(content));
            }
            else if (topic == Topic_BankInfo)
            {
                OnBankinfo?.Invoke(MsgHelper.Deserialize<RalmetecBrokerBillBankinfo>(content));
            }
            else if (topic == Topic_dcsOrderUpdateTopic)
            {
                OnDcsOrderUpdate?.Invoke(MsgHelper.Deserialize<DcsOrderPoModel>(content));
            }
            else if (topic == Topic_dcsOperationFailedTopic)
            {
                OnDcsOrderFailed?.Invoke(MsgHelper.Deserialize<DcsFailedResultModel>(content));
            }
        }

        /// <summary>
        /// Sends the request and returns the reply body; null when there is no reply.
        /// </summary>
        private T Request<T>(string topic, object request)
        {
            // The argument is serialized with MsgHelper and sent with the format tag "JSON"; the
            // reply body comes back already typed as T.
            var msg = RequestMessage<T>(SvrId, topic, MsgHelper.Serializer(request), "JSON");
            // A missing message and a message without a body both yield default(T): null for the
            // reply classes and 0 for GetFileCount, so no reply and a count of 0 look the same.
            if (msg != null && msg.Body != null)
            {
                return msg.Body;
            }
            return default(T);
        }

        /// <summary>
        /// 分页查询报价 (with their bills)
        /// </summary>
        public SearchOfferReply SearchOffer(SearchOfferReq req)
        {
            return Request<SearchOfferReply>(topic_SearchOffer, req);
        }

        /// <summary>
        /// 新增、修改、成交或删除报价, after offer.Action
        /// </summary>
        public BillOfferReply addOrUpdateOffer(RalmetecBrokerBillOffer offer)
        {
            // The whole offer object is sent, and the reply type is the one CancelSubscribe and
            // updateSystemParas also return.
            return Request<BillOfferReply>(topic_AddOrUpdateOffer, offer);
        }

        /// <summary>
        /// 解析报价原文
        /// </summary>
        public OriginalAnalysisReply GetoriginalAnalysis(OriginalAnalysisReq req)
        {
            return Request<OriginalAnalysisReply>(topic_OriginalAnalysis, req);
        }

        /// <summary>
        /// 取消预定 of the given bills (offer Id and the Billid of each bill)
        /// </summary>
        public BillOfferReply CancelSubscribe(List<RalmetecBrokerBillOffer> offers)
        {
            // The list itself is serialized, so the request body is a JSON array of offers rather
            // than a single object.
            return Request<BillOfferReply>(topic_CancelSubscribe, offers);
        }

        public CityReply searchCity(CityReq req)
        {
            return Request<CityReply>(topic_SearchCity, req);
        }

        /// <summary>
        /// 当前用户的授信分组
        /// </summary>
        public CreDitGroupingReply GetCreDitGroupingInfo()
        {
            // The anonymous object serializes to a single username field; LocalEnv.UserInfo has to
            // be set before this call, or the property access throws.
            return Request<CreDitGroupingReply>(topic_QueryCreditGroup, new { username = LocalEnv.UserInfo.UserName });
        }

        public CreDitGroupingReply UpdateOrAddGroupingInfo(CreDitGroupingReq req)
        {
            return Request<CreDitGroupingReply>(topic_UpdateCreditGroup, req);
        }

        /// <summary>
        /// 报价上传的文件数
        /// </summary>
        public int GetFileCount(string offerId)
        {
            // When no reply arrives, the result is 0, the default of int.
            return Request<int>(topic_FileCount, new { offerId = offerId });
        }

        /// <summary>
        /// 报价审核列表
        /// </summary>
        public QuotationAuditReply GetQuotationAuditReply()
        {
            // Sends the same single username field as GetCreDitGroupingInfo.
            return Request<QuotationAuditReply>(topic_QueryOfferReview, new { username = LocalEnv.UserInfo.UserName });
        }

        public QuotationAuditReply QuotationAuditOperation(QuotationAuditReq req)
        {
            return Request<QuotationAuditReply>(topic_OfferReviewOperation, req);
        }

        /// <summary>
        /// 当前用户的微信号, comma separated; null when there is none
        /// </summary>
        public string GetWechatnumInfo()
        {
            // Unlike the other user queries, this one keys on the user id, sent under the name
            // brokerid.
            WechatnumReply reply = Request<WechatnumReply>(topic_QueryWechatnum, new { brokerid = LocalEnv.UserInfo.UserId });
            // The null-conditional chain returns null instead of throwing when either the reply or
            // its Data is missing.
            return reply?.Data?.wechatnum;
        }

        public WechatnumReply UpdateWechatnumInfo(WechatnumReplyPo req)
        {
            return Request<WechatnumReply>(topic_UpdateWechatnum, req);
        }

        /// <summary>
        /// 分页查询支部, from req.updatetime on
        /// </summary>
        public InstinfoReply queryInst(SearchOfferReq req)
        {
            // Reuses SearchOfferReq, so the request type that pages offers also pages institutions
            // and banks.
            return Request<InstinfoReply>(topic_QueryInst, req);
        }

        /// <summary>
        /// 分页查询支行, from req.updatetime on
        /// </summary>
        public BankinfoReply queryBank(SearchOfferReq req)
        {
            return Request<BankinfoReply>(topic_QueryBank, req);
        }

        public BillOfferReply updateSystemParas(SetParamkeyReq req)
        {
            return Request<BillOfferReply>(topic_UpdateSystemParas, req);
        }

        /// <summary>
        /// 重新读取系统参数; the answer is handed on like a push of Topic_SystemParas.
        /// </summary>
        public BillSystemParameter querySystemParas()
        {
            // OnSystemParameter handlers run synchronously before the value is returned, and a
            // null answer raises nothing, so handlers only ever receive a non-null parameter
            // object.
            BillSystemParameter po = Request<BillSystemParameter>(topic_QuerySystemParas, new { username = LocalEnv.UserInfo.UserName });
            if (po != null)
            {
                OnSystemParameter?.Invoke(po);
            }
            return po;
        }
    }
}
