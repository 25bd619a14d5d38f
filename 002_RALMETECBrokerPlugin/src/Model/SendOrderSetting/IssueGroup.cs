namespace RALMETEC.Broker.Plugin.Model.SendOrderSetting
{
    /// <summary>
    /// Priority is one set per user. OldPriority carries the previous value so a reorder can be
    /// matched.
    /// </summary>
    public class IssueGroup
    {
        /// <summary>
        /// 组别Id
        /// </summary>
        public string GroupId { get; set; }
        /// <summary>
        /// 组别名称
        /// </summary>
        public string GroupName { get; set; }
        /// <summary>
        /// 优先级，每个用户一套，也只有一套
        /// </summary>
        public int Priority { get; set; }
        /// <summary>
        /// 老的优先级
        /// </summary>
        public int OldPriority { get; set; }
        /// <summary>
        /// 是否默认组，默认F，传T或F
        /// </summary>
        public string DefaultRequest { get; set; }
    }
    /// <summary>
    /// An institution placed in a distribution group.
    /// </summary>
    public class IssueInst
    {
        /// <summary>
        /// 组别Id
        /// </summary>
        public string GroupId { get; set; }
        /// <summary>
        /// Idb机构Id
        /// </summary>
        public string InstId { get; set; }
        /// <summary>
        /// 机构简称
        /// </summary>
        public string InstShortName { get; set; }
        /// <summary>
        /// 机构全称
        /// </summary>
        public string InstFullName { get; set; }
    }
}
