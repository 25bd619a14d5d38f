/*
 * Tests BrokerCEDAServer's request–reply calls and its pushes over the message bus. The local
 * Serve helper plays the server on one topic: it records each request as parsed JSON and answers
 * with the serialized reply object. Push tests subscribe or attach handlers, publish on the topic
 * and check what the event handlers received. Every handler attached to a singleton is detached in
 * a finally block, so it cannot leak into later tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ats.Foundation.Message;
using Newtonsoft.Json.Linq;
using RALMETEC.Broker.Plugin.Handler;
using RALMETEC.Broker.Plugin.Model;
using RALMETEC.Broker.Plugin.Model.CrossBridge;
using RALMETEC.Broker.Plugin.Model.Message.ServerDataModel;
using RALMETEC.Broker.Plugin.Utils;
using RALMETEC.Common.Model.Base;
using Xunit;

namespace RALMETEC.Tests.Broker
{
    [Collection("bus")]
    public class BrokerCEDAServerTests : IDisposable
    {
        private const string Svr = "BrokerSvr";
        /// <summary>
        /// Singleton shared with the other test classes, which is why these tests sit in the "bus"
        /// collection.
        /// </summary>
        private readonly IBrokerCEDAServer server = BrokerCEDAServer.Instance;
        private readonly SharedState state = new SharedState();

        public void Dispose()
        {
            state.Dispose();
        }

        /// <summary>Plays the server on one topic: keeps the request, answers with reply.</summary>
        private List<JToken> Serve(string topic, object reply)
        {
            // Requests are recorded in the order they arrive; the caller reads them after the
            // server call has returned.
            var requests = new List<JToken>();
            state.Serve(Svr, topic, request =>
            {
                requests.Add(JToken.Parse(request));
                return MsgHelper.Serializer(reply);
            });
            return requests;
        }

        [Fact]
        public void DeletedOrderPagesComeWithTheirReplies()
        {
            // The reply is an anonymous object, so only the fields the page reads need to be
            // given.
            var deleted = Serve("queryDeleteHisOrders", new { Code = "0000", total = 41, data = new[] { new { execId = "d1" } } });

            var page = server.QueryDeleteHisOrders(new HisOrderRequestPo { startDate = "2024-03-01", pageNum = 2, pageSize = 40, ownOrder = "N" });

            Assert.Equal(("0000", 41, "d1"), (page.Code, page.total, page.data.Single().execId));
            // The page number passes into the request as given.
            Assert.Equal(2, (int)deleted.Single()["pageNum"]);
        }

        [Fact]
        public void PushesRaiseTheEventOfTheirTopic()
        {
            MessageInfoPo message = null;
            BridgeReserveState bridge = null;
            Action<MessageInfoPo> onMessage = m => message = m;
            Action<BridgeReserveState> onBridge = b => bridge = b;
            server.OnMessageSend += onMessage;
            server.OnBridgeStateChange += onBridge;
            try
            {
                // Each push topic is a server prefix followed by the session id "s1".
                var topics = new[] { server.TopicQueryMessage + "s1", server.Topic_Prefix_BridgeState + "s1" };
                server.SubScribe(topics);
                MessageBus.Publish(topics[0], MsgHelper.Serializer(new { id = "m9", execId = "e9" }));
                MessageBus.Publish(topics[1], MsgHelper.Serializer(new { execId = "e9", bridgeState = 2, ofrState = 4 }));
                // The assertions below run after UnSubScribe, so Publish is expected to have
                // raised both events before it returns.
                server.UnSubScribe(topics);
            }
            finally
            {
                server.OnMessageSend -= onMessage;
                server.OnBridgeStateChange -= onBridge;
            }

            Assert.Equal("e9", message.execId);
            // bridgeState 2 is expected as 已确认, and ofrState 4 as 请求已回.
            Assert.Equal(EBridgeState.已确认, bridge.bridgeStateEnum);
            Assert.Equal(ECDBridgeState.请求已回, bridge.OfrbridgeStateEnum);
        }

        [Theory]
        [InlineData("0000", null, "3", null)]
        [InlineData("8001", "running", null, "running")]
        public void BatchBridgeConfirmationReportsFailedSeqsOrTheBatchError(string code, string msg, string failSeq, string expectedError)
        {
            var requests = Serve("confirmBatchCrossBridgeOrders", new { Code = code, Msg = msg, FailSeqList = failSeq == null ? null : new[] { int.Parse(failSeq) } });
            var model = new BatchCrossBridgeModel { InstId = "i1", ProcessDetails = { ["e1"] = new BridgeOrderModel { ExecId = "e1" } } };

            var result = server.ConfirmBatchCrossBridgeOrders(new List<BatchCrossBridgeModel> { model }).Result;

            Assert.Equal(expectedError, result.Item2);
            Assert.Equal(failSeq == null ? null : new List<int> { int.Parse(failSeq) }, result.Item1);
            // The ProcessDetails dictionary goes out as the list of its keys, so the first entry
            // is the exec id "e1".
            Assert.Equal("e1", (string)requests.Single()[0]["ProcessDetails"][0]);
        }

        [Fact]
        public void ClearPushReachesTheClearListeners()
        {
            ClearPo clear = null;
            Action<ClearPo> onClear = c => clear = c;
            ClearHandler.Instance.OnClear += onClear;
            try
            {
                MessageBus.Publish(ClearHandler.Topic_Clear, MsgHelper.Serializer(new ClearPo { IsClear = "Y" }));
            }
            finally
            {
                ClearHandler.Instance.OnClear -= onClear;
            }
            // The handler was detached before this check, so the value must have been set during
            // Publish.
            Assert.Equal("Y", clear.IsClear);
        }
    }
}
