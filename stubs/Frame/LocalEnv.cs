// Stand-in for the host framework's session and settings (RALMETEC.Frame.Utils.LocalEnv): the host
// fills it from its settings file.
using System;
using System.Linq;
using System.Windows.Media;

namespace RALMETEC.Frame.Utils
{
    public static class LocalEnv
    {
        public static UserInfo UserInfo { get; set; } = new UserInfo();
        public static ServerInfo ServerInfo { get; set; } = new ServerInfo();
        public static ConfInfo ConfInfo { get; set; } = new ConfInfo();
        public static DateTime TradeDate_S { get; set; } = DateTime.Today;
        public static DateTime DefultQueryDate { get; set; } = DateTime.Today;
    }

    public class UserInfo
    {
        public string UserId { get; set; }
        public string UserName { get; set; }
        public string FullName { get; set; }
        public string SessionID { get; set; }

        public bool IsMyself(string userId)
        {
            return !string.IsNullOrEmpty(userId) && userId == UserId;
        }

        /// <summary>Whether a comma-separated list of user ids holds this user.</summary>
        public bool IsContainsUserId(string userIds)
        {
            return !string.IsNullOrEmpty(userIds) && userIds.Split(',').Any(IsMyself);
        }
    }

    public class ServerInfo
    {
        public string Host { get; set; }
        public ImageSource AppImage { get; set; }
    }

    public class ConfInfo
    {
        public string IsLoadDcs { get; set; }
        public string IsPaymentInst { get; set; }
        public bool ShowBridgeRoleSetting { get; set; }
        public bool ShowLookupOtherSetting { get; set; }
        public bool ShowLookupSetting { get; set; }
        public bool ShowAssistantSetting { get; set; }
        public bool ShowSentLogBtn { get; set; }
        public bool IsShowOutgoingButton { get; set; }
        public bool IsShowReserveButton { get; set; }
        public bool IsShowMessage { get; set; }
        public bool QuoteBtnVisual { get; set; }
        public bool UISendQQ { get; set; }
    }
}
