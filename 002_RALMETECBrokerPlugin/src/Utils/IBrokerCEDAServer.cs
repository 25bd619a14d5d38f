/*
 * The broker service contract the plugin talks to. It offers subscription control over topic
 * arrays, request/reply calls that take a request object and return a reply object, events that
 * deliver pushed objects, and read-only Topic properties that expose topic names. Most calls
 * return their reply directly, so the caller waits. The batch bridge, bridge config, issue-setting
 * and inst-group calls return Task and can be awaited instead. Events and topics sit side by side,
 * as with OnOrder and Topic_Prefix_Order, but the interface itself does not bind them.
 */
using RALMETEC.Broker.Plugin.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Ats.Foundation.Net.Zmq.CEDA;
using Ats.Foundation.Message;
using Ats.Wpf.Commmon.Message;
using RALMETEC.Broker.Plugin.Model.UnderExec;
using Newtonsoft.Json.Linq;
using RALMETEC.Broker.Plugin.Model.CrossBridge;
using RALMETEC.Frame.SystemCommon.Event;
using System.Windows;
using RALMETEC.Frame.SystemCommon.Extension;
using RALMETEC.FrameExtend.Thread;
using RALMETEC.Common.Model.Base;
using RALMETEC.Broker.Plugin.Model.DesignModel;
using RALMETEC.Broker.Plugin.Model.Message.ServerDataModel;
using fVasco.CEDAExtension.Helper;
using System.Threading.Tasks;
using RALMETEC.Broker.Plugin.Model.SendOrderSetting;
using RALMETEC.Broker.Plugin.Model.OperationRecord;
using RALMETEC.Common.Model.CEDA;
using RALMETEC.Broker.Plugin.Model.TransactionDetails;

namespace RALMETEC.Broker.Plugin.Utils
{
    public interface IBrokerCEDAServer
    {

        /// <summary>
        /// Subscription calls take a batch of topic names in one array and return nothing, so no
        /// result comes back through the return value.
        /// </summary>
        void SubScribe(string[] topics);
        void SubScribeWithImage(string[] topics);
        void ConfigSubScribeWithImage(string[] topics);
        void UnSubScribe(string[] topics);

        /// <summary>
        /// QueryGoods, unlike the other queries, takes no request object.
        /// </summary>
        GoodsMsgPo QueryGoods();
        PlaceOrderReplyPo PlaceOrder(PlaceOrderRequestPo request);
        ReferPriceReplyPo ReferPrice(ReferPriceRequestPo request);
        OrderReplyPo QueryOrders(OrderRequestPo request);

        HisOrderReplyPo QueryHisOrders(HisOrderRequestPo request);
        /// <summary>
        /// Takes the same request as QueryOrders but returns the reply wrapped in
        /// AtsMsg&lt;OrderReplyPo&gt; instead of the bare OrderReplyPo.
        /// </summary>
        AtsMsg<OrderReplyPo> QueryOrders1(OrderRequestPo request);
        
        /// <summary>
        /// Each event delivers one typed object per raise. OnOrder and OnLookOverOrder both carry
        /// OrderPo, so a handler cannot tell them apart by payload type alone.
        /// </summary>
        event Action<GoodsPricePo> OnGoodsPrice;
        event Action<OrderPo> OnOrder;
        event Action<OrderPo> OnLookOverOrder;
        event Action<OpenClosePo> OnOpenClose;
        event Action<SysMsgPo> OnSysMsg;
        event Action<SystemParameter> OnSystemParameter;
        event Action<ConfigReplyPo> OnConfig;
        event Action<BridgeReserveReviews> OnBridgeReviewChange;
        event Action<BridgeReserveState> OnBridgeStateChange;
        #region 批量添加/删除桥
        event Action<MessageInfoPo> OnMessageSend;
        #endregion
        /// <summary>
        /// QueryBridgeReviews and queryUserBridge default their request to null, so both can be
        /// called with no argument, and the implementation decides what a null request means.
        /// </summary>
        BridgeReviewsReplyPo QueryBridgeReviews(BridgeReviewsRequestPo request=null);
        BaseReplyPo CheckBridge(CheckBridgeRequestPo request);
        QueryUserBridgeReplyPo queryUserBridge(QueryUserBridgeRequestPo request=null);
        UserBridgeChangeReplyPo userBridgeChange(UserBridgeChangeRequestPo request);
        string Topic_Prefix_BorkerPrice { get; }
        string Topic_Prefix_Order { get; }
        string Topic_OpenClose { get; }
        string Topic_Prefix_SysMsg { get; }
        string Topic_Prefix_SystemParameter { get; }
        string Topic_Prefix_Config { get; }
        string Topic_Query_Config { get; }
        string LookOverTopic { get; }
        event Action<OrderSyncModel> OnOrderSyncStatus;
        string Topic_Prefix_BridgeReview { get; }
        string Topic_Prefix_BridgeState { get; }

        /// <summary>
        /// ExecOrders sends a whole OrderPo as its request, the same type that the OnOrder event
        /// delivers.
        /// </summary>
        BaseReplyPo ExecOrders(OrderPo request);
        BaseReplyPo OpenClose(OpenClosePo request);
        BaseReplyPo SendQQ(SendQQMsgRequestPo request);
        BaseReplyPo UpdateSystemParam(SystemParameter request);
        OrderHistReplyPo QueryOrderHist(OrderHistRequestPo request);
        string TopicQueryMessage { get; }
        BridgeHistReplyPo QueryBridgeHist(BridgeHistRequestPo request);
        BaseReplyPo SendMsg(SendMsgRequestPo request);
        CalSettleDateReplyPo CalSettleDate(CalSettleDateRequestPo request);
        /// <summary>
        /// Overloaded to take either one request or a List of requests, and either form returns a
        /// single BaseReplyPo for the whole call.
        /// </summary>
        BaseReplyPo UpdateExecOrder(UpdateOrderRequestPo request);
        BaseReplyPo UpdateExecOrder(List<UpdateOrderRequestPo> request);
        string TopicDcsDealProcessResult { get; }
        /// <summary>
        /// GetConfig and UpdateConfig both take a list of ConfigModel, so several config entries
        /// are read or written in one call.
        /// </summary>
        ConfigReplyPo GetConfig(List<ConfigModel> request);
        BaseReplyPo UpdateConfig(List<ConfigModel> request);
        BaseReplyPo CloneOrder(CloneRequestPo request);
		#region 内部支付机构
		BaseReplyPo AddOrDeleteIns(PaymentInstRequestPo request);
		PaymentInstReplyPo QueryProxyInst(BaseRequestPo request);
		#endregion

		#region 内部支付费用
		BaseReplyPo UpdateFee(FeeSettingRequestPo request);
		FeeSettingReplyPo QueryProxyFee(QueryFeeRequestPo request);
        #endregion

        #region 消息模板
        MessageReplyPo QueryMessageInfo(MessageRequestPo request);
        BaseReplyPo UpdateMessageInfo(UpdateMessageRequestPo request);
        #endregion
        HisOrderReplyPo QueryDeleteHisOrders(HisOrderRequestPo request);
        #region 内部支付机构Send
        BaseReplyPo AddOrDeleteoutSendInst(PaymentInstRequestPo request);
        PaymentInstReplyPo QueryOutSendInst(BaseRequestPo request);
        #endregion 
        /// <summary>
        /// 查询批量添加桥
        /// </summary>
        Task<List<BatchCrossBridgeModel>> QueryBatchCrossBridgeOrders();
        /// <summary>
        /// 运行桥
        /// </summary>
        Task<BatchCrossBridgeResponse> RunBatchCrossBridgeOrders();
        /// <returns>每个model对应的返回值</returns>
        Task<Tuple<List<int >,string>> ConfirmBatchCrossBridgeOrders(List<BatchCrossBridgeModel> models);
        /// <summary>
        /// 查询桥配置
        /// </summary>
        Task<List<BridgeConfigInfo>> QueryBridgeConfig();
        /// <summary>
        /// 更新桥配置
        /// </summary>
        Task UpdateBridgeConfig(List<BridgeConfigInfo> bridgeConfigInfos);
        /// <summary>
        /// 查询他人的桥的报价信息
        /// </summary>
        AtsMsg<OrderReplyPo> QueryOtherBridgeOrders(OrderRequestPo request);
        /// <summary>
        /// 发单设置
        /// </summary>
        Task<QueryIssueInstReply> QueryIssueInstInfos(QueryIssueInstRequest request);
        /// <summary>
        /// These three issue-setting updates return Task&lt;BaseReplyPo&gt;, so the reply is only
        /// seen once the task is awaited.
        /// </summary>
        Task<BaseReplyPo> UpdateIssueGroupSetting(IssueGroupSettingRequest request);
        Task<BaseReplyPo> UpdateIssueGroupInstSetting(IssueGroupInstSettingRequest request);
        Task<BaseReplyPo> UpdateIssueInstTraderSetting(IssueInstTrader issueInstTrader );
        /// <summary>
        /// Pairs by name with TopicOtherBridgeOrder and spells out the OrderPo namespace in full.
        /// </summary>
        event Action<RALMETEC.Broker.Plugin.Model.OrderPo> OnOtherBridgeOrder;
        string TopicOtherBridgeOrder { get; }
        
        /// <summary>
        /// Takes three plain strings, two inst ids and a goods code, instead of a request object,
        /// and returns its reply synchronously.
        /// </summary>
        PayFeeReplyPo QueryPayFeeInfo(string instIda, string instIdb, string goodsCode); 

        /// <summary>
        /// The inst-group calls are all asynchronous. AddOrDeleteInst, AddOrDeleteGroup and
        /// AddOrDeleteTrader each combine adding and deleting in one method, so the method name
        /// does not say which one happens.
        /// </summary>
        Task<InstGroupModel> QueryInstGroupInfos(BaseRequestPo request);
        Task<BaseReplyPo> AddOrDeleteInst(DetailInstRequestPo request);
        Task<BaseReplyPo> AddOrDeleteGroup(DetailGroupRequest request);
        Task<BaseReplyPo> AddOrDeleteTrader(DetailTraderRequest request);

        void Test();
    }
}
