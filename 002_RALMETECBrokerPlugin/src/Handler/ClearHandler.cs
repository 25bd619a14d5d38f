/*
 * Passes end-of-day clearing notices to listeners, whether they arrive as a message on Topic_Clear
 * through OnMessage or are handed in directly through Clear. Adding a handler to OnClear first
 * subscribes to the topic, so server pushes start arriving once something listens. Listeners run
 * on whichever thread calls Clear or OnMessage.
 */
using System;
using Ats.Foundation.Message;
using RALMETEC.Common.Model.Base;
using RALMETEC.Frame.Utils;

namespace RALMETEC.Broker.Plugin.Handler
{
    /// <summary>
    /// 日终清算通知：来自服务端推送(Topic_Clear)或主程序的 RALMETEC_Clear
    /// </summary>
    public class ClearHandler : BaseCEDAServer
    {
        public const string Topic_Clear = "ralmetec.broker.clear";

        private static ClearHandler instance = new ClearHandler();

        public static ClearHandler Instance
        {
            get { return instance; }
        }

        private Action<ClearPo> onClear;

        /// <summary>
        /// 有人监听时订阅清算主题(重复订阅无妨)
        /// </summary>
        public event Action<ClearPo> OnClear
        {
            add
            {
                // Subscribes on every add; remove only detaches the handler and does not
                // unsubscribe.
                Subscribe(Topic_Clear);
                onClear += value;
            }
            remove
            {
                onClear -= value;
            }
        }

        private ClearHandler()
        {
        }

        public void Clear(ClearPo po)
        {
            onClear?.Invoke(po);
        }

        protected override void OnMessage(string topic, string content)
        {
            // The message content is deserialised into a ClearPo and then dispatched like a direct
            // Clear call.
            Clear(MsgHelper.Deserialize<ClearPo>(content));
        }
    }
}
