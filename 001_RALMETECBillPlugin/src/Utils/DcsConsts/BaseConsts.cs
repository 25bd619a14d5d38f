namespace RALMETEC.Bill.Plugin.Utils.DcsConsts
{
    /// <summary>
    /// 空值显示: BlockEmptyContent stands in a field that has no value, EmptyContent clears a
    /// text.
    /// </summary>
    public static class BaseConsts
    {
        public const string BlockEmptyContent = "--";
        public const string EmptyContent = "";
    }
}
