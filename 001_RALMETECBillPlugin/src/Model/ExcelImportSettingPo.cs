/*
 * Maps spreadsheet headers to bill columns during Excel import, with one dictionary per bill
 * field. In each dictionary, every accepted header text is a key and all values are that field's
 * column name. A header of the sheet is looked up in each dictionary in turn to find the field it
 * belongs to.
 */
using System.Collections.Generic;

namespace RALMETEC.Bill.Plugin.Model
{
    /// <summary>
    /// Excel 导入表头映射: for each bill field, every accepted header text mapped to the field's
    /// column name (so Values.First() is that name). Filled from the excelImportSetting parameter.
    /// </summary>
    public class ExcelImportSettingPo
    {
        /// <summary>
        /// Every dictionary starts empty rather than null, so a field with no configured headers
        /// matches nothing instead of failing the lookup.
        /// </summary>
        public Dictionary<string, string> BillidDic { get; set; } = new Dictionary<string, string>();
        public Dictionary<string, string> IssuedateDic { get; set; } = new Dictionary<string, string>();
        public Dictionary<string, string> MaturitydateDic { get; set; } = new Dictionary<string, string>();
        public Dictionary<string, string> QtyDic { get; set; } = new Dictionary<string, string>();
        public Dictionary<string, string> DraweeDic { get; set; } = new Dictionary<string, string>();
        public Dictionary<string, string> DraweeinstidDic { get; set; } = new Dictionary<string, string>();
        public Dictionary<string, string> PayeeDic { get; set; } = new Dictionary<string, string>();
        public Dictionary<string, string> PayeeinstidDic { get; set; } = new Dictionary<string, string>();
        public Dictionary<string, string> AcceptbankDic { get; set; } = new Dictionary<string, string>();
        public Dictionary<string, string> AcceptbanknumDic { get; set; } = new Dictionary<string, string>();
        public Dictionary<string, string> DirectbankDic { get; set; } = new Dictionary<string, string>();
        public Dictionary<string, string> DirectbanknumDic { get; set; } = new Dictionary<string, string>();
        /// <summary>
        /// The pattern is the same for every field; adding a field means adding a dictionary here
        /// and filling it from the setting.
        /// </summary>
        public Dictionary<string, string> AdjustDic { get; set; } = new Dictionary<string, string>();
    }
}
