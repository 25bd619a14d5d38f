// Stand-in for the host framework's event topics (RALMETEC.Frame.Utils.Cfg.ETopic): the topics of
// SysEventManage that the plug-ins use.
namespace RALMETEC.Frame.Utils.Cfg
{
    public enum ETopic
    {
        /// <summary>Host menu commands to a plug-in's screen (e.g. "明细", "过桥").</summary>
        Copy,
        /// <summary>A plug-in's unread message count for the host ("+" adds one).</summary>
        MessageNotice
    }
}
