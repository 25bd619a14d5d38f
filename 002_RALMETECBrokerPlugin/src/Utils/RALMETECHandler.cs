/*
 * Forwards price clicks from a singleton. OnClickPrice raises OnPriceCheck with the click type,
 * clicked object and drag flag, then AfterOnPriceCheck without the drag flag, so after-handlers
 * run once every check handler has returned.
 */
using RALMETEC.Broker.Plugin.Model.Manual;
using System;

namespace RALMETEC.Broker.Plugin.Utils
{
    /// <summary>
    /// 用于传递点击价格信息的关键字
    /// </summary>
    public class RALMETECHandler
    {
        private static RALMETECHandler ralmetecHandler = new RALMETECHandler();
        public static RALMETECHandler Instance
        {
            get { return ralmetecHandler; }
        }

        public event Action<ClickPriceType, object, bool> OnPriceCheck;

        public event Action<ClickPriceType, object> AfterOnPriceCheck;

        private RALMETECHandler()
        {
        }

        /// <summary>
        /// 点击现券、点击远期价格、点击外汇时的调用
        /// </summary>
        public void OnClickPrice(ClickPriceType clickPriceType, object e, bool isMouseDrag)
        {
            OnPriceCheck?.Invoke(clickPriceType, e, isMouseDrag);
            AfterOnPriceCheck?.Invoke(clickPriceType, e);
        }
    }
}
