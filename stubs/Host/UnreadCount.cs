// Part of the host example: the unread message count that the plug-ins report on ETopic.MessageNotice.
// A number sets the count and "+" adds one; the host's window shows each new count.
using System;

namespace RALMETEC.Host
{
    public class UnreadCount : RALMETEC.Frame.Utils.Cfg.IObserver<string>
    {
        private readonly object sync = new object();

        public int Count { get; private set; }

        /// <summary>Raised with the new count.</summary>
        public event Action<int> Changed;

        public void Action(string value)
        {
            int count;
            lock (sync)
            {
                if (value == "+")
                {
                    Count++;
                }
                else if (int.TryParse(value, out count))
                {
                    Count = count;
                }
                else
                {
                    return;
                }
                count = Count;
            }
            Changed?.Invoke(count);
        }
    }
}
