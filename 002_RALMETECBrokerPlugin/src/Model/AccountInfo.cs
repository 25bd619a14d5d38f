using System.Collections.Generic;

namespace RALMETEC.Broker.Plugin.Model
{
    /// <summary>
    /// 权限设置中的账号：userName 为登录名，Name 为姓名，Users 为其指定的人员
    /// </summary>
    public class AccountInfo
    {
        public string userName;
        public string Name;
        public List<AccountInfo> Users;
    }
}
