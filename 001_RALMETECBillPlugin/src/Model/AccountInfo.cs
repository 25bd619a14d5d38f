using System.Collections.Generic;

namespace RALMETEC.Bill.Plugin.Model
{
    /// <summary>
    /// 有权限的账户。Users holds the people designated by this account (DCS permissions); it is
    /// null for plain entries.
    /// </summary>
    public class AccountInfo
    {
        public string Name { get; set; }
        public string UserName { get; set; }
        public string UserId { get; set; }
        public List<AccountInfo> Users { get; set; }
    }
}
