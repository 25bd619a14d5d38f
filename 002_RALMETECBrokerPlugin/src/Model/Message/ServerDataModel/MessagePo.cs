/*
 * Request and reply shapes for paging one broker's messages and marking messages as read.
 * MessageReplyPo adds a page of MessageInfoPo items, a total and the unread count to the common
 * code and message. UpdateMessageRequestPo carries the message ids and the flag to set on them.
 */
using System.Collections.Generic;

namespace RALMETEC.Broker.Plugin.Model.Message.ServerDataModel
{
    /// <summary>
    /// 分页查询经纪人的消息
    /// </summary>
    public class MessageRequestPo
    {
        public int page;
        public int pageSize;
        public string brokerId;
    }

    public class MessageReplyPo : BaseReplyPo
    {
        public List<MessageInfoPo> datas;
        public int total;
        /// <summary>
        /// 未读条数
        /// </summary>
        public int UnReviewSize;
    }

    /// <summary>
    /// 一条消息；reviewFlag "1" 为已读
    /// </summary>
    public class MessageInfoPo
    {
        public string id;
        public string execId;
        public string content;
        public string createTime;
        public string reviewFlag;
    }

    /// <summary>
    /// 把消息标记为已读
    /// </summary>
    public class UpdateMessageRequestPo
    {
        public List<string> ids;
        public string reviewFlag;
    }
}
