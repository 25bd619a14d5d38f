/*
 * Checks that the host's unread count follows what the plug-in reports. A query passes on the
 * server's UnReviewSize, and reading a message sends an update marking it reviewed, after which
 * the count drops by one.
 */
using System.Collections.Generic;
using System.Linq;
using Ats.Foundation.Message;
using Newtonsoft.Json.Linq;
using RALMETEC.Broker.Plugin.Model.Message.ServerDataModel;
using RALMETEC.Broker.Plugin.Utils;
using RALMETEC.Frame.Utils;
using RALMETEC.Frame.Utils.Cfg;
using RALMETEC.Host;
using Xunit;

namespace RALMETEC.Tests.Broker
{
    /// <summary>The unread message count the host keeps from what the plug-in reports.</summary>
    [Collection("bus")]
    public class UnreadMessageTests
    {
        [Fact]
        public void ReadingAMessageBringsTheHostsCountDown()
        {
            using var state = new SharedState();
            LocalEnv.UserInfo = new UserInfo { UserId = "1001", SessionID = "s1" };
            // Both fake handlers share this counter; each update decrements it, so the next query
            // reports one fewer.
            int unread = 3;
            var marked = new List<JToken>();
            state.Serve("BrokerSvr", "queryMessageInfo", r => MsgHelper.Serializer(new MessageReplyPo { Code = "0000", UnReviewSize = unread }));
            state.Serve("BrokerSvr", "updateMessageInfo", r => { marked.Add(JToken.Parse(r)); unread--; return "{\"Code\":\"0000\"}"; });
            var count = new UnreadCount();
            // The count listens on the host's MessageNotice topic; the finally block unsubscribes
            // it even when an assertion fails.
            SysEventManage.Subscribe(ETopic.MessageNotice, count);
            try
            {
                MessageHelper.QueryMessages(50);
                Assert.Equal(3, count.Count);

                MessageHelper.ReadMessage("m1", 50);

                // 2 is the server's count after its single decrement.
                Assert.Equal(2, count.Count);
                // The update request lists the read id in an "ids" array and sets reviewFlag to
                // "1".
                Assert.Equal("m1", (string)marked.Single()["ids"][0]);
                Assert.Equal("1", (string)marked.Single()["reviewFlag"]);
            }
            finally
            {
                SysEventManage.UnSubscribe(ETopic.MessageNotice, count);
            }
        }
    }
}
