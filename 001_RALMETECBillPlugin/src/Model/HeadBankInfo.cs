using System;
using System.Collections.Generic;

namespace RALMETEC.Bill.Plugin.Model
{
    /// <summary>
    /// 总行信息 (pushed list). type is the bank class tag (B, S, X, D, C, R or "I，F"); bankname
    /// holds the short names, separated by ASCII or full-width commas.
    /// </summary>
    public class HeadBankInfo
    {
        public int id { get; set; }
        public string bankfullname { get; set; }
        public string bankname { get; set; }
        public string type { get; set; }

        /// <summary>
        /// 简称列表, split from bankname the same way as OrganizationInfoModel.ShortNames.
        /// </summary>
        public List<string> ShortNames
        {
            get
            {
                if (string.IsNullOrWhiteSpace(bankname))
                {
                    return new List<string>();
                }
                return new List<string>(bankname.Split(new string[] { ",", "，" }, StringSplitOptions.RemoveEmptyEntries));
            }
        }
    }
}
