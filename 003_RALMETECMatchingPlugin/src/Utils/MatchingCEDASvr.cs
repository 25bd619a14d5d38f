/*
 * Sends requests to the matching service over the message bus. Each public method pairs a fixed
 * topic with its argument and passes both to the private Request, which serializes the argument to
 * JSON, sends it with the service id through the base class's RequestMessage, and hands back the
 * deserialized reply body. A missing reply and an empty body both come back as null, so every
 * caller has to check the result before reading it. One shared instance, reached through Instance,
 * serves all callers, and the class keeps no state between calls.
 */
using Ats.Foundation.Message;
using RALMETEC.Frame.Utils;
using RALMETEC.Matching.Plugin.Model;
using System.Collections.Generic;

namespace RALMETEC.Matching.Plugin.Utils
{
    /// <summary>
    /// 撮合服务的请求：每个请求返回应答体，无应答时返回 null
    /// </summary>
    public class MatchingCEDASvr : BaseCEDAServer
    {
        /// <summary>
        /// Service id sent with every request; the bus uses it together with the topic to choose
        /// which server answers.
        /// </summary>
        public const string SvrId = "MatchingSvr";
        public const string topic_AddSession = "ralmetec.matching.addSession";
        public const string topic_SendSession = "ralmetec.matching.sendSession";
        public const string topic_SessionMatching = "ralmetec.matching.sessionMatching";
        public const string topic_SaveGroup = "ralmetec.matching.saveGroup";
        public const string topic_ExeorderLogs = "ralmetec.matching.exeorderLogs";
        public const string topic_SelectedExeorder = "ralmetec.matching.selectedExeorder";
        public const string topic_UpdateExeorder = "ralmetec.matching.updateExeorder";

        /// <summary>
        /// Created once, when the type is first used; the private constructor makes it the only
        /// instance.
        /// </summary>
        private static MatchingCEDASvr server = new MatchingCEDASvr();

        public static MatchingCEDASvr Instance
        {
            get { return server; }
        }

        private MatchingCEDASvr()
        {
        }

        /// <summary>
        /// 新增、修改、撤销、终止Session及完成本轮撮合，由 Action 区分
        /// </summary>
        public BaseReplyPo addSession(MatchingModel request)
        {
            return Request<BaseReplyPo>(topic_AddSession, request);
        }

        /// <summary>
        /// 发布成交 / 发送确认单
        /// </summary>
        public BaseReplyPo SendSession(SendInput request)
        {
            return Request<BaseReplyPo>(topic_SendSession, request);
        }

        /// <summary>
        /// 配对（matchingAction 0）或取消配对（1）
        /// </summary>
        public BaseReplyPo SessionMatching(Sessiondetail request)
        {
            return Request<BaseReplyPo>(topic_SessionMatching, request);
        }

        /// <summary>
        /// 保存全部群发组
        /// </summary>
        public BaseReplyPo SaveGroup(List<GroupTotalModel> request)
        {
            return Request<BaseReplyPo>(topic_SaveGroup, request);
        }

        /// <summary>
        /// 一条确认单的修改记录
        /// </summary>
        public LogsReplyPo SelecExeordertLogs(string id)
        {
            // Only the id is sent, as a JSON object with a single field, for example {"id":"42"}.
            return Request<LogsReplyPo>(topic_ExeorderLogs, new { id = id });
        }

        /// <summary>
        /// 查询某日的确认单
        /// </summary>
        public SessionExeOrderReplyPo Selectedexeorder(ExeorderInput request)
        {
            return Request<SessionExeOrderReplyPo>(topic_SelectedExeorder, request);
        }

        /// <summary>
        /// 修改或 Join 一条确认单
        /// </summary>
        public BaseReplyPo UpdateExeorder(ExeorderInput request)
        {
            return Request<BaseReplyPo>(topic_UpdateExeorder, request);
        }

        /// <summary>
        /// A null return stands for both "no server answered" and "the reply body was null", so
        /// callers cannot tell the two apart. EditSheetViewModel treats both as failure.
        /// </summary>
        private T Request<T>(string topic, object request) where T : class
        {
            var msg = RequestMessage<T>(SvrId, topic, MsgHelper.Serializer(request), "JSON");
            if (msg != null && msg.Body != null)
            {
                return msg.Body;
            }
            return null;
        }
    }
}
