/*
 * Flattens a server MessageInfoPo into the bindable row the message window displays.
 */
using RALMETEC.Broker.Plugin.Model.Message.ServerDataModel;

namespace RALMETEC.Broker.Plugin.Model.Message
{
    /// <summary>
    /// 消息窗口中的一行
    /// </summary>
    public class MeaasgeInfoModel
    {
        public string Id { get; set; }
        public string ExecId { get; set; }
        public string Content { get; set; }
        public string CreateTime { get; set; }
        public string State { get; set; }

        public MeaasgeInfoModel(MessageInfoPo po)
        {
            Id = po.id;
            ExecId = po.execId;
            Content = po.content;
            CreateTime = po.createTime;
            // Only the exact string "1" counts as read; null, empty or any other value shows as
            // unread.
            State = "1".Equals(po.reviewFlag) ? "已读" : "未读";
        }
    }
}
