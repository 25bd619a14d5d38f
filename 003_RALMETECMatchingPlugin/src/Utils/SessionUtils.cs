namespace RALMETEC.Matching.Plugin.Utils
{
    /// <summary>
    /// Session 操作码（addSession 的 Action）
    /// </summary>
    public enum SessionUtils
    {
        /// <summary>
        /// 终止
        /// </summary>
        term = 3
    }
}
