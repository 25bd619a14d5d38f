/*
 * Client for the broker service: each request serializes its payload to JSON, sends it to
 * BrokerSvr under a topic name through the base class, and returns the reply body, or null without
 * a reply. Pushes on subscribed topics arrive in OnMessage, which raises the event of the first
 * matching topic prefix with the deserialized content. Task-returning methods run the same
 * blocking request on the thread pool; the others block the caller. One instance is created
 * statically and reached through Instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ats.Foundation.Message;
using RALMETEC.Broker.Plugin.Model;
using RALMETEC.Broker.Plugin.Model.CrossBridge;
using RALMETEC.Broker.Plugin.Model.DesignModel;
using RALMETEC.Broker.Plugin.Model.Message.ServerDataModel;
using RALMETEC.Broker.Plugin.Model.OperationRecord;
using RALMETEC.Broker.Plugin.Model.SendOrderSetting;
using RALMETEC.Broker.Plugin.Model.TransactionDetails;
using RALMETEC.Frame.Utils;

namespace RALMETEC.Broker.Plugin.Utils
{
    /// <summary>
    /// 经纪服务：每个请求以 JSON 发往 BrokerSvr 的一个主题，返回应答体(无应答为 null)；
    /// 订阅主题的推送按主题前缀解析后触发对应事件
    /// </summary>
    public class BrokerCEDAServer : BaseCEDAServer, IBrokerCEDAServer
    {
        /// <summary>
        /// Service id sent with every request.
        /// </summary>
        private const string SvrId = "BrokerSvr";

        /// <summary>
        /// Built at type initialization; the private constructor prevents other instances.
        /// </summary>
        static IBrokerCEDAServer server = new BrokerCEDAServer();

        public static IBrokerCEDAServer Instance
        {
            get { return server; }
        }

        private BrokerCEDAServer()
        {
        }

        #region 主题
        /// <summary>
        /// Push topics are matched with StartsWith in OnMessage, so a subscribed topic may be a
        /// prefix followed by a key.
        /// </summary>
        public string Topic_Prefix_BorkerPrice { get { return "ralmetec.broker.price."; } }
        public string Topic_Prefix_Order { get { return "ralmetec.broker.order."; } }
        public string LookOverTopic { get { return "ralmetec.broker.lookover."; } }
        public string Topic_OpenClose { get { return "ralmetec.broker.openclose"; } }
        public string Topic_Prefix_SysMsg { get { return "ralmetec.broker.sysmsg."; } }
        public string Topic_Prefix_SystemParameter { get { return "ralmetec.broker.sysparam."; } }
        public string Topic_Prefix_Config { get { return "ralmetec.broker.config."; } }
        /// <summary>
        /// A request topic, not a push prefix; GetConfig sends to it.
        /// </summary>
        public string Topic_Query_Config { get { return "queryConfig"; } }
        public string Topic_Prefix_BridgeReview { get { return "ralmetec.broker.bridgereview."; } }
        public string Topic_Prefix_BridgeState { get { return "ralmetec.broker.bridgestate."; } }
        public string TopicQueryMessage { get { return "ralmetec.broker.message."; } }
        public string TopicDcsDealProcessResult { get { return "ralmetec.broker.dcsresult."; } }
        public string TopicOtherBridgeOrder { get { return "ralmetec.broker.otherbridgeorder."; } }
        #endregion

        #region 推送
        /// <summary>
        /// Raised synchronously inside OnMessage on the thread that calls it, so a handler that
        /// touches controls has to marshal itself.
        /// </summary>
        public event Action<GoodsPricePo> OnGoodsPrice;
        public event Action<OrderPo> OnOrder;
        public event Action<OrderPo> OnLookOverOrder;
        public event Action<OpenClosePo> OnOpenClose;
        public event Action<SysMsgPo> OnSysMsg;
        public event Action<SystemParameter> OnSystemParameter;
        public event Action<ConfigReplyPo> OnConfig;
        public event Action<BridgeReserveReviews> OnBridgeReviewChange;
        public event Action<BridgeReserveState> OnBridgeStateChange;
        public event Action<MessageInfoPo> OnMessageSend;
        public event Action<OrderSyncModel> OnOrderSyncStatus;
        public event Action<OrderPo> OnOtherBridgeOrder;

        /// <summary>
        /// Subscribes each topic in array order through the base class; a null array throws when
        /// enumerated.
        /// </summary>
        public void SubScribe(string[] topics)
        {
            foreach (var topic in topics)
            {
                Subscribe(topic);
            }
        }

        public void SubScribeWithImage(string[] topics)
        {
            foreach (var topic in topics)
            {
                SubscribeWithImage(topic);
            }
        }

        /// <summary>
        /// 配置主题为 Topic_Prefix_Config + 配置键，其推送走 OnConfig
        /// </summary>
        public void ConfigSubScribeWithImage(string[] topics)
        {
            // Adds nothing beyond SubScribeWithImage; config pushes reach OnConfig through prefix
            // routing in OnMessage.
            SubScribeWithImage(topics);
        }

        public void UnSubScribe(string[] topics)
        {
            foreach (var topic in topics)
            {
                UnSubscribe(topic);
            }
        }

        protected override void OnMessage(string topic, string content)
        {
            // The first matching prefix wins and the prefixes do not overlap, so a topic such as
            // "ralmetec.broker.price." plus a bond code reaches only OnGoodsPrice. With no
            // subscriber the ?. skips the call and the content is not even deserialized. Topics
            // matching no prefix are logged and dropped.
            if (topic.StartsWith(Topic_Prefix_Config))
                OnConfig?.Invoke(MsgHelper.Deserialize<ConfigReplyPo>(content));
            else if (topic.StartsWith(Topic_Prefix_BorkerPrice))
                OnGoodsPrice?.Invoke(MsgHelper.Deserialize<GoodsPricePo>(content));
            else if (topic.StartsWith(Topic_Prefix_Order))
                OnOrder?.Invoke(MsgHelper.Deserialize<OrderPo>(content));
            else if (topic.StartsWith(LookOverTopic))
                OnLookOverOrder?.Invoke(MsgHelper.Deserialize<OrderPo>(content));
            else if (topic.StartsWith(Topic_OpenClose))
                OnOpenClose?.Invoke(MsgHelper.Deserialize<OpenClosePo>(content));
            else if (topic.StartsWith(Topic_Prefix_SysMsg))
                OnSysMsg?.Invoke(MsgHelper.Deserialize<SysMsgPo>(content));
            else if (topic.StartsWith(Topic_Prefix_SystemParameter))
                OnSystemParameter?.Invoke(MsgHelper.Deserialize<SystemParameter>(content));
            else if (topic.StartsWith(Topic_Prefix_BridgeReview))
                OnBridgeReviewChange?.Invoke(MsgHelper.Deserialize<BridgeReserveReviews>(content));
            else if (topic.StartsWith(Topic_Prefix_BridgeState))
                OnBridgeStateChange?.Invoke(MsgHelper.Deserialize<BridgeReserveState>(content));
            else if (topic.StartsWith(TopicQueryMessage))
                OnMessageSend?.Invoke(MsgHelper.Deserialize<MessageInfoPo>(content));
            else if (topic.StartsWith(TopicDcsDealProcessResult))
                OnOrderSyncStatus?.Invoke(MsgHelper.Deserialize<OrderSyncModel>(content));
            else if (topic.StartsWith(TopicOtherBridgeOrder))
                OnOtherBridgeOrder?.Invoke(MsgHelper.Deserialize<OrderPo>(content));
            else
                LogHelper.Warn("BrokerCEDAServer: no handler for topic " + topic);
        }
        #endregion

        #region 请求
        /// <summary>
        /// 发送请求，返回应答体；无应答时为 null
        /// </summary>
        private T Request<T>(string topic, object request) where T : class
        {
            // The payload is serialized with MsgHelper and tagged "JSON"; the reply wrapper is
            // unwrapped to its Body.
            var reply = RequestMessage<T>(SvrId, topic, MsgHelper.Serializer(request), "JSON");
            return reply == null ? null : reply.Body;
        }

        /// <summary>
        /// Request topics are plain method names, separate from the dotted push prefixes.
        /// </summary>
        public GoodsMsgPo QueryGoods() => Request<GoodsMsgPo>("queryGoods", new BaseRequestPo());
        public PlaceOrderReplyPo PlaceOrder(PlaceOrderRequestPo request) => Request<PlaceOrderReplyPo>("placeOrder", request);
        public ReferPriceReplyPo ReferPrice(ReferPriceRequestPo request) => Request<ReferPriceReplyPo>("referPrice", request);
        public OrderReplyPo QueryOrders(OrderRequestPo request) => Request<OrderReplyPo>("queryOrders", request);
        public HisOrderReplyPo QueryHisOrders(HisOrderRequestPo request) => Request<HisOrderReplyPo>("queryHisOrders", request);
        /// <summary>
        /// Unlike QueryOrders, returns the whole reply message rather than only its Body.
        /// </summary>
        public AtsMsg<OrderReplyPo> QueryOrders1(OrderRequestPo request) => RequestMessage<OrderReplyPo>(SvrId, "queryOrders", MsgHelper.Serializer(request), "JSON");
        /// <summary>
        /// A null request is replaced with an empty one, so the call always carries a body.
        /// </summary>
        public BridgeReviewsReplyPo QueryBridgeReviews(BridgeReviewsRequestPo request = null) => Request<BridgeReviewsReplyPo>("queryBridgeReviews", request ?? new BridgeReviewsRequestPo());
        public BaseReplyPo CheckBridge(CheckBridgeRequestPo request) => Request<BaseReplyPo>("checkBridge", request);
        /// <summary>
        /// Without a request, asks for the logged-in user's bridges by LocalEnv.UserInfo.UserId.
        /// </summary>
        public QueryUserBridgeReplyPo queryUserBridge(QueryUserBridgeRequestPo request = null) => Request<QueryUserBridgeReplyPo>("queryUserBridge", request ?? new QueryUserBridgeRequestPo { brokerId = LocalEnv.UserInfo.UserId });
        public UserBridgeChangeReplyPo userBridgeChange(UserBridgeChangeRequestPo request) => Request<UserBridgeChangeReplyPo>("userBridgeChange", request);
        public BaseReplyPo ExecOrders(OrderPo request) => Request<BaseReplyPo>("execOrders", request);
        public BaseReplyPo OpenClose(OpenClosePo request) => Request<BaseReplyPo>("openClose", request);
        public BaseReplyPo SendQQ(SendQQMsgRequestPo request) => Request<BaseReplyPo>("sendQQ", request);
        public BaseReplyPo UpdateSystemParam(SystemParameter request) => Request<BaseReplyPo>("updateSystemParam", request);
        public OrderHistReplyPo QueryOrderHist(OrderHistRequestPo request) => Request<OrderHistReplyPo>("queryOrderHist", request);
        public BridgeHistReplyPo QueryBridgeHist(BridgeHistRequestPo request) => Request<BridgeHistReplyPo>("queryBridgeHist", request);
        public BaseReplyPo SendMsg(SendMsgRequestPo request) => Request<BaseReplyPo>("sendMsg", request);
        public CalSettleDateReplyPo CalSettleDate(CalSettleDateRequestPo request) => Request<CalSettleDateReplyPo>("calSettleDate", request);
        public BaseReplyPo UpdateExecOrder(UpdateOrderRequestPo request) => Request<BaseReplyPo>("updateExecOrder", request);
        /// <summary>
        /// Overload for several updates at once, sent to the plural topic.
        /// </summary>
        public BaseReplyPo UpdateExecOrder(List<UpdateOrderRequestPo> request) => Request<BaseReplyPo>("updateExecOrders", request);
        public ConfigReplyPo GetConfig(List<ConfigModel> request) => Request<ConfigReplyPo>(Topic_Query_Config, request);
        public BaseReplyPo UpdateConfig(List<ConfigModel> request) => Request<BaseReplyPo>("updateConfig", request);
        public BaseReplyPo CloneOrder(CloneRequestPo request) => Request<BaseReplyPo>("cloneOrder", request);
        public BaseReplyPo AddOrDeleteIns(PaymentInstRequestPo request) => Request<BaseReplyPo>("addOrDeleteIns", request);
        public PaymentInstReplyPo QueryProxyInst(BaseRequestPo request) => Request<PaymentInstReplyPo>("queryProxyInst", request);
        public BaseReplyPo UpdateFee(FeeSettingRequestPo request) => Request<BaseReplyPo>("updateFee", request);
        public FeeSettingReplyPo QueryProxyFee(QueryFeeRequestPo request) => Request<FeeSettingReplyPo>("queryProxyFee", request);
        public MessageReplyPo QueryMessageInfo(MessageRequestPo request) => Request<MessageReplyPo>("queryMessageInfo", request);
        public BaseReplyPo UpdateMessageInfo(UpdateMessageRequestPo request) => Request<BaseReplyPo>("updateMessageInfo", request);
        public HisOrderReplyPo QueryDeleteHisOrders(HisOrderRequestPo request) => Request<HisOrderReplyPo>("queryDeleteHisOrders", request);
        public BaseReplyPo AddOrDeleteoutSendInst(PaymentInstRequestPo request) => Request<BaseReplyPo>("addOrDeleteOutSendInst", request);
        public PaymentInstReplyPo QueryOutSendInst(BaseRequestPo request) => Request<PaymentInstReplyPo>("queryOutSendInst", request);
        /// <summary>
        /// Returns the full reply message, like QueryOrders1.
        /// </summary>
        public AtsMsg<OrderReplyPo> QueryOtherBridgeOrders(OrderRequestPo request) => RequestMessage<OrderReplyPo>(SvrId, "queryOtherBridgeOrders", MsgHelper.Serializer(request), "JSON");

        public PayFeeReplyPo QueryPayFeeInfo(string instIda, string instIdb, string goodsCode)
        {
            // The anonymous object serializes with the property names instIda, instIdb and
            // goodsCode.
            return Request<PayFeeReplyPo>("queryPayFeeInfo", new { instIda, instIdb, goodsCode });
        }

        /// <summary>
        /// 无应答时为空列表
        /// </summary>
        public Task<List<BatchCrossBridgeModel>> QueryBatchCrossBridgeOrders()
        {
            // A missing reply or null Data both give an empty list, so the task's result is not
            // null.
            return Task.Run(() => Request<BatchCrossBridgeResponse>("queryBatchCrossBridgeOrders", new BaseRequestPo())?.Data ?? new List<BatchCrossBridgeModel>());
        }

        /// <summary>
        /// 无应答时 Code 为空，按失败处理
        /// </summary>
        public Task<BatchCrossBridgeResponse> RunBatchCrossBridgeOrders()
        {
            // A missing reply becomes a response with only Msg set, so callers take their failure
            // path.
            return Task.Run(() => Request<BatchCrossBridgeResponse>("runBatchCrossBridgeOrders", new BaseRequestPo()) ?? new BatchCrossBridgeResponse { Msg = "no reply" });
        }

        /// <summary>
        /// Item1 为确认失败的内码，Item2 为整批失败的原因(成功时为 null)
        /// </summary>
        public Task<Tuple<List<int>, string>> ConfirmBatchCrossBridgeOrders(List<BatchCrossBridgeModel> models)
        {
            return Task.Run(() =>
            {
                // Each model is converted to its confirm form before sending.
                var reply = Request<ConfirmBridgeOrdersResponse>("confirmBatchCrossBridgeOrders", models.Select(m => m.ConvertToConfirmModel()).ToList());
                if (reply == null)
                {
                    // A null list with a message tells the caller the whole batch got no reply.
                    return Tuple.Create((List<int>)null, "服务无应答");
                }
                // FailSeqList is passed through as received; the message is kept only when
                // IsSuccess is false.
                return Tuple.Create(reply.FailSeqList, reply.IsSuccess() ? null : reply.Msg);
            });
        }

        public Task<List<BridgeConfigInfo>> QueryBridgeConfig()
        {
            // Unlike the batch query, a missing reply gives a null list here.
            return Task.Run(() => Request<BridgeConfigInfoResponse>("queryBridgeConfig", new BaseRequestPo())?.datas);
        }

        public Task UpdateBridgeConfig(List<BridgeConfigInfo> bridgeConfigInfos)
        {
            return Task.Run(() =>
            {
                var reply = Request<BaseReplyPo>("updateBridgeConfig", bridgeConfigInfos);
                // The outcome is only logged; the returned Task completes whether or not the
                // service accepted the change.
                LogHelper.Info("updateBridgeConfig: " + (reply == null ? "no reply" : reply.Code + " " + reply.Msg));
            });
        }

        /// <summary>
        /// These wrappers only move the request to the thread pool; a missing reply surfaces as a
        /// null result.
        /// </summary>
        public Task<QueryIssueInstReply> QueryIssueInstInfos(QueryIssueInstRequest request) => Task.Run(() => Request<QueryIssueInstReply>("queryIssueInstInfos", request));
        public Task<BaseReplyPo> UpdateIssueGroupSetting(IssueGroupSettingRequest request) => Task.Run(() => Request<BaseReplyPo>("updateIssueGroupSetting", request));
        public Task<BaseReplyPo> UpdateIssueGroupInstSetting(IssueGroupInstSettingRequest request) => Task.Run(() => Request<BaseReplyPo>("updateIssueGroupInstSetting", request));
        public Task<BaseReplyPo> UpdateIssueInstTraderSetting(IssueInstTrader issueInstTrader) => Task.Run(() => Request<BaseReplyPo>("updateIssueInstTraderSetting", issueInstTrader));
        public Task<InstGroupModel> QueryInstGroupInfos(BaseRequestPo request) => Task.Run(() => Request<InstGroupModel>("queryInstGroupInfos", request));
        public Task<BaseReplyPo> AddOrDeleteInst(DetailInstRequestPo request) => Task.Run(() => Request<BaseReplyPo>("addOrDeleteInst", request));
        public Task<BaseReplyPo> AddOrDeleteGroup(DetailGroupRequest request) => Task.Run(() => Request<BaseReplyPo>("addOrDeleteGroup", request));
        public Task<BaseReplyPo> AddOrDeleteTrader(DetailTraderRequest request) => Task.Run(() => Request<BaseReplyPo>("addOrDeleteTrader", request));

        /// <summary>
        /// 连通测试：向服务发一个空请求并记录是否有应答
        /// </summary>
        public void Test()
        {
            // Logs the reply code, or "no reply" when nothing came back.
            var reply = Request<BaseReplyPo>("test", new BaseRequestPo());
            LogHelper.Info("BrokerCEDAServer test: " + (reply == null ? "no reply" : reply.Code));
        }
        #endregion
    }
}
