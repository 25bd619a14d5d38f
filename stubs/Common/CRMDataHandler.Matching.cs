// Stand-in for the host's CRM cache (RALMETEC.Common.CRM.CRMDataHandler), part 2: the contact
// searches of the matching plug-in's group management, with the search text as a parameter.
using System.Data;

namespace RALMETEC.Common.CRM
{
    public partial class CRMDataHandler
    {
        /// <summary>Contacts whose name or pinyin holds the key.</summary>
        public DataTable SearchContactByName(string key, int resultNum)
        {
            return Query("select * from contact where namecn like @p0 or pinyin like @p0 or pinyinfull like @p0 limit " + resultNum, "%" + key + "%");
        }

        /// <summary>Contacts of the institutions whose name holds the key; with a contact name, only those whose name holds it.</summary>
        public DataTable SearchContactByInstName(string instKey, string contactName, int resultNum)
        {
            return Query("select * from contact where instname like @p0 and (@p1 = '' or namecn like @p2) limit " + resultNum, "%" + instKey + "%", contactName ?? "", "%" + contactName + "%");
        }

        /// <summary>The first contacts, by name.</summary>
        public DataTable SearchContacts(int resultNum)
        {
            return Query("select * from contact order by namecn limit " + resultNum);
        }
    }
}
