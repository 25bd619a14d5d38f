/*
 * Wraps the server's message calls for the logged-in user and keeps the host's unread badge in
 * step. ReadMessage sends the read flag before it queries again, so the count published by that
 * query already takes the message into account.
 */
using System.Collections.Generic;
using RALMETEC.Broker.Plugin.Model.Message.ServerDataModel;
using RALMETEC.Frame.Utils;
using RALMETEC.Frame.Utils.Cfg;

namespace RALMETEC.Broker.Plugin.Utils
{
    /// <summary>
    /// 本人的消息：每次查询最新一页都把未读条数报告给主程序(ETopic.MessageNotice)，标为已读后再查一次
    /// </summary>
    public static class MessageHelper
    {
        public static MessageReplyPo QueryMessages(int pageSize)
        {
            var request = new MessageRequestPo { page = 1, pageSize = pageSize, brokerId = LocalEnv.UserInfo.UserId };
            var reply = BrokerCEDAServer.Instance.QueryMessageInfo(request);
            // A null or failed reply publishes nothing and is passed back to the caller unchanged.
            if (reply != null && reply.IsSuccess())
            {
                SysEventManage.Publish(ETopic.MessageNotice, reply.UnReviewSize.ToString());
            }
            return reply;
        }

        public static MessageReplyPo ReadMessage(string id, int pageSize)
        {
            // The update's reply is not checked; the query below runs whatever the update
            // returned.
            BrokerCEDAServer.Instance.UpdateMessageInfo(new UpdateMessageRequestPo { ids = new List<string> { id }, reviewFlag = "1" });
            return QueryMessages(pageSize);
        }
    }
}
