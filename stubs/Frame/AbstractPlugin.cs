// Stand-in for the host framework's plug-in contract (RALMETEC.Frame.Plugin): the base class the host
// loads, and the host application it hands each plug-in (its tab panel and its notices).
using System.Collections.Generic;
using System.Windows.Controls;

namespace RALMETEC.Frame.Plugin
{
    public abstract class AbstractPlugin
    {
        public abstract int Tag { get; set; }
        public abstract int PluginKey { get; }
        public abstract string PluginName { get; }
        public abstract string Description { get; }
        public abstract string Author { get; }

        /// <summary>Set by the host before it calls Load.</summary>
        public PluginApplication Application { get; set; }

        /// <summary>Called by the host once the application is set.</summary>
        public void Load()
        {
            load();
        }

        protected virtual void load()
        {
        }

        public virtual void BeforeTerminating()
        {
        }

        public virtual void onNotify(string name, object o)
        {
        }

        protected void subscribe(string topic, object o)
        {
            Application.Subscribe(topic, o);
        }
    }

    /// <summary>
    /// The host's side of one plug-in: the panel its tabs go in, and the topics it subscribed to.
    /// </summary>
    public class PluginApplication
    {
        private readonly Dictionary<string, List<AbstractPlugin>> subscribers = new Dictionary<string, List<AbstractPlugin>>();

        public PluginApplication(TabControl panel)
        {
            Panel = panel;
        }

        public TabControl Panel { get; private set; }

        /// <summary>Subscribing the same plug-in twice to a topic notifies it once.</summary>
        public void Subscribe(string topic, object plugin)
        {
            lock (subscribers)
            {
                if (!subscribers.TryGetValue(topic, out var list))
                {
                    subscribers[topic] = list = new List<AbstractPlugin>();
                }
                if (plugin is AbstractPlugin p && !list.Contains(p))
                {
                    list.Add(p);
                }
            }
        }

        /// <summary>Passes a host notice to the plug-ins subscribed to its topic.</summary>
        public void Notify(string topic, object o)
        {
            List<AbstractPlugin> list;
            lock (subscribers)
            {
                if (!subscribers.TryGetValue(topic, out list))
                {
                    return;
                }
                list = new List<AbstractPlugin>(list);
            }
            foreach (var p in list)
            {
                p.onNotify(topic, o);
            }
        }
    }
}
