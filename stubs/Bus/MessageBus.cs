// Stand-in for the message-bus libraries (Ats.Foundation.Message): an in-process bus. Publishing a
// message delivers it to the topic's subscribers and keeps it as the topic's image; a request goes
// to the handler registered for its service id and topic, and with none the answer is null.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Ats.Foundation.Message
{
    /// <summary>A reply of the bus: its body, deserialized.</summary>
    public class AtsMsg<T>
    {
        public T Body { get; set; }
    }

    public static class MsgHelper
    {
        public static string Serializer<T>(T obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        public static T Deserialize<T>(string content)
        {
            return JsonConvert.DeserializeObject<T>(content);
        }
    }

    public static class MessageBus
    {
        private static readonly object sync = new object();
        private static readonly Dictionary<string, List<Action<string, string>>> subscribers = new Dictionary<string, List<Action<string, string>>>();
        private static readonly Dictionary<string, string> images = new Dictionary<string, string>();
        private static readonly Dictionary<string, Func<string, string>> handlers = new Dictionary<string, Func<string, string>>();

        /// <summary>Delivers content to the topic's subscribers and keeps it as the topic's image.</summary>
        public static void Publish(string topic, string content)
        {
            List<Action<string, string>> list;
            lock (sync)
            {
                images[topic] = content;
                list = subscribers.TryGetValue(topic, out var l) ? new List<Action<string, string>>(l) : null;
            }
            if (list == null)
            {
                return;
            }
            foreach (var receive in list)
            {
                receive(topic, content);
            }
        }

        public static void Publish<T>(string topic, T message)
        {
            Publish(topic, MsgHelper.Serializer(message));
        }

        /// <summary>With image, the topic's last message is delivered at once.</summary>
        public static void Subscribe(string topic, Action<string, string> receive, bool withImage)
        {
            string image = null;
            lock (sync)
            {
                if (!subscribers.TryGetValue(topic, out var list))
                {
                    subscribers[topic] = list = new List<Action<string, string>>();
                }
                if (!list.Contains(receive))
                {
                    list.Add(receive);
                }
                if (withImage)
                {
                    images.TryGetValue(topic, out image);
                }
            }
            if (image != null)
            {
                receive(topic, image);
            }
        }

        public static void UnSubscribe(string topic, Action<string, string> receive)
        {
            lock (sync)
            {
                if (subscribers.TryGetValue(topic, out var list))
                {
                    list.Remove(receive);
                }
            }
        }

        /// <summary>Plays a server: answers the requests of one service id and topic.</summary>
        public static void RegisterHandler(string svrId, string topic, Func<string, string> handler)
        {
            lock (sync)
            {
                if (handler == null)
                {
                    handlers.Remove(svrId + "/" + topic);
                }
                else
                {
                    handlers[svrId + "/" + topic] = handler;
                }
            }
        }

        /// <summary>The answer of the registered handler, or null when none is registered.</summary>
        public static string Request(string svrId, string topic, string content)
        {
            Func<string, string> handler;
            lock (sync)
            {
                handlers.TryGetValue(svrId + "/" + topic, out handler);
            }
            return handler?.Invoke(content);
        }
    }
}
