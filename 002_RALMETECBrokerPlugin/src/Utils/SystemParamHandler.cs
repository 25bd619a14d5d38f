/*
 * Keeps the current system parameters in one static value that the rest of the code reads. Load
 * subscribes to this user's topic, and each pushed SystemParameter replaces GlobSystemParameter as
 * a whole. The static helpers read flags from whichever value is current at the time.
 */
using System.Collections.Generic;
using System.Linq;
using RALMETEC.Broker.Plugin.Model;
using RALMETEC.Frame.Utils;

namespace RALMETEC.Broker.Plugin.Utils
{
    /// <summary>
    /// 系统参数：服务端按用户推送(带镜像)，最新值在 GlobSystemParameter；修改时只发改动的项
    /// </summary>
    public class SystemParamHandler
    {
        /// <summary>
        /// 热键串 "用户名,标签:键|标签:键" 中线下成交与定价切换的标签
        /// </summary>
        public const string OffLineTag = "OffLine";
        public const string PricingTabTag = Constant.PricingTab;

        /// <summary>
        /// 线下成交可用的热键 F1-F12
        /// </summary>
        public static readonly HashSet<string> OffLineKeys = new HashSet<string>(Enumerable.Range(1, 12).Select(i => "F" + i));

        /// <summary>
        /// 定价切换可用的热键(WPF Key 名)
        /// </summary>
        public static readonly HashSet<string> PricingTabKeys = new HashSet<string> { "LeftShift", "RightShift", "LeftCtrl", "RightCtrl", "Tab", "Space" };

        /// <summary>
        /// Starts as an empty object, so readers before the first push get default fields rather
        /// than a null reference.
        /// </summary>
        public static SystemParameter GlobSystemParameter { get; set; } = new SystemParameter();

        private static SystemParamHandler instance = new SystemParamHandler();

        public static SystemParamHandler Instance
        {
            get { return instance; }
        }

        private SystemParamHandler()
        {
        }

        /// <summary>
        /// 订阅本用户的系统参数；镜像即当前值
        /// </summary>
        public void Load()
        {
            // Removing before adding keeps the handler registered once, so calling Load again does
            // not make each push assign twice.
            BrokerCEDAServer.Instance.OnSystemParameter -= OnSystemParameter;
            BrokerCEDAServer.Instance.OnSystemParameter += OnSystemParameter;
            // The topic is the parameter prefix followed by the logged-in user's id, so only this
            // user's parameters arrive.
            BrokerCEDAServer.Instance.SubScribeWithImage(new string[] { BrokerCEDAServer.Instance.Topic_Prefix_SystemParameter + LocalEnv.UserInfo.UserId });
        }

        private void OnSystemParameter(SystemParameter sp)
        {
            GlobSystemParameter = sp;
        }

        /// <summary>
        /// 手动模式：价格列显示(两列或四列)时，点击价格可手动下单
        /// </summary>
        public static bool IsManualMode()
        {
            // PriceShow "2" or "3" gives true; any other value, null included, gives false, since
            // Equals is called on the literal.
            return "2".Equals(GlobSystemParameter.PriceShow) || "3".Equals(GlobSystemParameter.PriceShow);
        }

        /// <summary>
        /// 客户端设置项是否为 "true"
        /// </summary>
        public static bool AppSettingIsTrue(string key)
        {
            string value = null;
            // The match is exact and case-sensitive: "True" returns false, as does a missing key
            // or a null settings map.
            return GlobSystemParameter.ClientAppSettings != null && GlobSystemParameter.ClientAppSettings.TryGetValue(key, out value) && "true".Equals(value);
        }

        /// <summary>
        /// 发送只含改动项的参数；服务端合并后推送新的参数
        /// </summary>
        public void UpdateSystemParameter(SystemParameter sp)
        {
            var reply = BrokerCEDAServer.Instance.UpdateSystemParam(sp);
            // A failure is only logged; nothing is thrown and GlobSystemParameter is left as it
            // was.
            if (reply == null || !reply.IsSuccess())
            {
                LogHelper.Warn("UpdateSystemParam failed: " + (reply == null ? "no reply" : reply.Msg));
            }
        }
    }
}
