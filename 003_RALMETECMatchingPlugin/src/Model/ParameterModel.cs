/*
 * Quote parameter: one product code with its list of tenors.
 */
using System.Collections.Generic;

namespace RALMETEC.Matching.Plugin.Model
{
    /// <summary>
    /// 报价参数：产品品种及其期限
    /// </summary>
    public class ParameterModel
    {
        public string goodscode { get; set; }
        public List<string> tenors { get; set; }
    }
}
