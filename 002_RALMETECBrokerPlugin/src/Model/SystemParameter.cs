/*
 * Groups string-coded display options, the hotkey and open/close settings, free-form client
 * settings and one account list per permission area.
 */
using System.Collections.Generic;

namespace RALMETEC.Broker.Plugin.Model
{
    /// <summary>
    /// 系统参数(个人设置与权限)，由服务端推送
    /// </summary>
    public class SystemParameter
    {
        /// <summary>
        /// 价格显示："1" 不显示，"2" 两列，"3" 四列
        /// </summary>
        public string PriceShow;
        public string formatShortNameCheck;
        public string formatTenorCheck;
        public string formatDebtTypeCheck;
        /// <summary>
        /// "用户名,标签:键|标签:键"
        /// </summary>
        public string HotKey;
        /// <summary>
        /// 自动开收盘时间 "h:m-h:m"
        /// </summary>
        public string AutoOpenCloseInterval;
        public string CompanyCode;
        /// <summary>
        /// ClientAppSettings starts as an empty dictionary, so lookups and adds work before
        /// anything fills it. The account lists below start null.
        /// </summary>
        public Dictionary<string, string> ClientAppSettings = new Dictionary<string, string>();
        public List<AccountInfo> OpenCloses;
        public List<AccountInfo> BridgePermissions;
        public List<AccountInfo> OtherBridgePermissions;
        public List<AccountInfo> QueryOrders;
        public List<AccountInfo> UpdateOrders;
        public List<AccountInfo> Settings;
    }
}
