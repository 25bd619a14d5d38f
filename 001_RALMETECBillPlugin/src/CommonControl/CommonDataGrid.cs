namespace RALMETEC.Bill.Plugin.CommonControl
{
    /// <summary>
    /// 公共列表：BillGUI 按名称收集的列表（其字段 commonDataGridDic 只声明了这个类型，没有用到它的成员）
    /// </summary>
    public class CommonDataGrid
    {
    }
}
