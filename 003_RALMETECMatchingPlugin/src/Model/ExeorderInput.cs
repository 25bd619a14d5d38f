namespace RALMETEC.Matching.Plugin.Model
{
    /// <summary>
    /// 确认单请求：Action 见 ActionEnum（查询按 createtime 的日期，修改带 execorder）
    /// </summary>
    public class ExeorderInput
    {
        public string Action { get; set; }
        public string createtime { get; set; }
        public ExecorderModel execorder { get; set; }
    }
}
