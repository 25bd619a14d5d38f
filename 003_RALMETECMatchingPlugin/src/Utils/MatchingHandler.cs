/*
 * Receives the matching service's pushes on six topics and passes each message to the tabs through
 * events. The message is deserialized on the way, and the latest sessions, groups and parameters
 * are stored so pages can read them later. The base class calls OnMessage for each message and
 * catches and logs any exception raised there. Start has to run after the tabs attach their
 * handlers, because the three image topics deliver their last message during Start itself.
 * cleardata resets the session state, and the next sessions image replaces it again.
 */
using Ats.Foundation.Message;
using RALMETEC.Frame.Utils;
using RALMETEC.Matching.Plugin.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RALMETEC.Matching.Plugin.Utils
{
    /// <summary>
    /// 撮合服务的推送：Session、订单与成交、确认单、群发组、报价参数。
    /// 保存最新数据并通知各页签（jk 监控，pp 匹配，ppwc/exeorder 确认单汇总）
    /// </summary>
    public class MatchingHandler : BaseCEDAServer
    {
        /// <summary>
        /// 全部Session（带镜像）
        /// </summary>
        public const string Topic_Sessions = "ralmetec.matching.sessions";
        /// <summary>
        /// 单个Session变动
        /// </summary>
        public const string Topic_Session = "ralmetec.matching.session";
        /// <summary>
        /// Session产品的订单与成交变动
        /// </summary>
        public const string Topic_Sessiondetail = "ralmetec.matching.sessiondetail";
        /// <summary>
        /// 一个Session的确认单变动
        /// </summary>
        public const string Topic_Exeorder = "ralmetec.matching.exeorder";
        /// <summary>
        /// 全部群发组（带镜像）
        /// </summary>
        public const string Topic_Group = "ralmetec.matching.group";
        /// <summary>
        /// 报价参数（带镜像）
        /// </summary>
        public const string Topic_Parameter = "ralmetec.matching.parameter";

        /// <summary>
        /// The single instance, reached through Instance, holds the stored data shared by all tabs.
        /// </summary>
        private static MatchingHandler handler = new MatchingHandler();

        public static MatchingHandler Instance
        {
            get { return handler; }
        }

        private MatchingHandler()
        {
        }

        /// <summary>
        /// Starts as an empty list, so readers never see null before the first sessions image
        /// arrives. GroupTotalData and ParameterData stay null until their topic delivers. No push
        /// handled here sets SessionExeOrderData; only cleardata does.
        /// </summary>
        public List<MatchingModel> MatchingData { get; set; } = new List<MatchingModel>();
        public List<GroupTotalModel> GroupTotalData { get; set; }
        public List<ParameterModel> ParameterData { get; set; }
        public List<SessionExeOrderModel> SessionExeOrderData { get; set; }
        /// <summary>
        /// 下一个Session的序号
        /// </summary>
        public string NextSessionID { get; set; } = "1";

        /// <summary>
        /// Handlers run synchronously inside OnMessage or cleardata, on whichever thread called it,
        /// in the order the events are raised there.
        /// </summary>
        public event Action<List<MatchingModel>> OnSessionjk;
        public event Action<MatchingModel> OnSessionModeljk;
        public event Action<Sessiondetail> OnSendSession;
        public event Action<List<MatchingModel>> OnSessionpp;
        public event Action<MatchingModel> OnSessionModelpp;
        public event Action<Sessiondetail> OnExeorder;
        public event Action<MatchingModel> OnSessionModelppwc;
        public event Action<List<SessionExeOrderModel>> OnSessionexeorders;
        public event Action<SessionExeOrderModel> OnSessionexeorder;
        public event Action<List<GroupTotalModel>> OnGroupEdit;
        public event Action<List<ParameterModel>> OnParameter;
        public event Action<List<ParameterModel>> OnParameter2;

        /// <summary>
        /// Subscribes to the pushes; called once the tabs have subscribed to the events, so the
        /// topics' current images reach them.
        /// </summary>
        public void Start()
        {
            // An image subscription can call OnMessage before it returns, so handlers attached
            // after Start miss the current image.
            SubscribeWithImage(Topic_Sessions);
            Subscribe(Topic_Session);
            Subscribe(Topic_Sessiondetail);
            Subscribe(Topic_Exeorder);
            SubscribeWithImage(Topic_Group);
            SubscribeWithImage(Topic_Parameter);
        }

        /// <summary>
        /// The base class catches and logs an exception thrown here, which also skips the rest of
        /// the case. For example, if an OnSessionjk handler throws, OnSessionpp is not raised for
        /// that message.
        /// </summary>
        protected override void OnMessage(string topic, string content)
        {
            switch (topic)
            {
                case Topic_Sessions:
                    // A JSON "null" payload becomes an empty list, so the count and Max below do
                    // not fail.
                    var sessions = MsgHelper.Deserialize<List<MatchingModel>>(content) ?? new List<MatchingModel>();
                    MatchingData = sessions;
                    // The next number is the highest seq plus one, and gaps are not reused. For
                    // example, seqs 1, 4 and 2 give "5", and an empty list gives "1".
                    NextSessionID = sessions.Count == 0 ? "1" : (sessions.Max(x => x.seq) + 1).ToString();
                    OnSessionjk?.Invoke(sessions);
                    OnSessionpp?.Invoke(sessions);
                    break;
                case Topic_Session:
                    // Only the events fire. MatchingData is not patched with this session, so it
                    // keeps the last full list.
                    var session = MsgHelper.Deserialize<MatchingModel>(content);
                    OnSessionModeljk?.Invoke(session);
                    OnSessionModelpp?.Invoke(session);
                    OnSessionModelppwc?.Invoke(session);
                    break;
                case Topic_Sessiondetail:
                    var detail = MsgHelper.Deserialize<Sessiondetail>(content);
                    OnSendSession?.Invoke(detail);
                    OnExeorder?.Invoke(detail);
                    break;
                case Topic_Exeorder:
                    OnSessionexeorder?.Invoke(MsgHelper.Deserialize<SessionExeOrderModel>(content));
                    break;
                case Topic_Group:
                    // Stored exactly as deserialized, so a JSON "null" leaves the property null
                    // and the handlers receive null.
                    GroupTotalData = MsgHelper.Deserialize<List<GroupTotalModel>>(content);
                    OnGroupEdit?.Invoke(GroupTotalData);
                    break;
                case Topic_Parameter:
                    // Both parameter events receive the same list instance that is stored here.
                    ParameterData = MsgHelper.Deserialize<List<ParameterModel>>(content);
                    OnParameter?.Invoke(ParameterData);
                    OnParameter2?.Invoke(ParameterData);
                    break;
            }
        }

        /// <summary>
        /// 清空当日数据（Session与确认单），各页签随之清空；群发组和报价参数保留
        /// </summary>
        public void cleardata()
        {
            // Each event below gets its own new empty list, separate from the lists stored here.
            // No single-session event is raised.
            MatchingData = new List<MatchingModel>();
            SessionExeOrderData = new List<SessionExeOrderModel>();
            NextSessionID = "1";
            OnSessionjk?.Invoke(new List<MatchingModel>());
            OnSessionpp?.Invoke(new List<MatchingModel>());
            OnSessionexeorders?.Invoke(new List<SessionExeOrderModel>());
        }
    }
}
