// Stand-in for the host framework's bus client base class (RALMETEC.Frame.Utils.BaseCEDAServer),
// over the in-process bus of Ats.Foundation.Message.
using System;
using Ats.Foundation.Message;
using Newtonsoft.Json;

namespace RALMETEC.Frame.Utils
{
    public abstract class BaseCEDAServer
    {
        private readonly Action<string, string> receive;

        protected BaseCEDAServer()
        {
            receive = (topic, content) =>
            {
                try
                {
                    OnMessage(topic, content);
                }
                catch (Exception ex)
                {
                    LogHelper.Error("message on " + topic, ex);
                }
            };
        }

        /// <summary>Sends a request; null when no server answers.</summary>
        public AtsMsg<T> RequestMessage<T>(string svrId, string topic, string content, string format)
        {
            string reply = MessageBus.Request(svrId, topic, content);
            if (reply == null)
            {
                return null;
            }
            return new AtsMsg<T> { Body = JsonConvert.DeserializeObject<T>(reply) };
        }

        protected void Subscribe(string topic)
        {
            MessageBus.Subscribe(topic, receive, false);
        }

        protected void SubscribeWithImage(string topic)
        {
            MessageBus.Subscribe(topic, receive, true);
        }

        protected void UnSubscribe(string topic)
        {
            MessageBus.UnSubscribe(topic, receive);
        }

        /// <summary>Receives each message published on a subscribed topic.</summary>
        protected virtual void OnMessage(string topic, string content)
        {
        }
    }
}
