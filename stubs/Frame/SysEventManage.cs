// Stand-in for the host framework's in-process event hub (RALMETEC.Frame.Utils.Cfg.SysEventManage):
// observers subscribe to a topic and receive every value published on it.
using System.Collections.Generic;

namespace RALMETEC.Frame.Utils.Cfg
{
    public static class SysEventManage
    {
        private static readonly Dictionary<ETopic, List<IObserver<string>>> observers = new Dictionary<ETopic, List<IObserver<string>>>();

        public static void Subscribe(ETopic topic, IObserver<string> observer)
        {
            lock (observers)
            {
                if (!observers.TryGetValue(topic, out var list))
                {
                    observers[topic] = list = new List<IObserver<string>>();
                }
                if (!list.Contains(observer))
                {
                    list.Add(observer);
                }
            }
        }

        public static void UnSubscribe(ETopic topic, IObserver<string> observer)
        {
            lock (observers)
            {
                if (observers.TryGetValue(topic, out var list))
                {
                    list.Remove(observer);
                }
            }
        }

        public static void Publish(ETopic topic, string value)
        {
            List<IObserver<string>> list;
            lock (observers)
            {
                if (!observers.TryGetValue(topic, out list))
                {
                    return;
                }
                list = new List<IObserver<string>>(list);
            }
            foreach (var observer in list)
            {
                observer.Action(value);
            }
        }
    }
}
