namespace RALMETEC.Bill.Plugin.Enum
{
    /// <summary>
    /// 授信分组操作, sent as its number; the pushed change carries the same number as Action
    /// ("1" added, "2"/"4" changed, "3" deleted).
    /// </summary>
    public enum GreDitGroupEnum
    {
        Add = 1,
        Rename = 2,
        Del = 3,
        AddIns = 4
    }
}
