// Part of the CRM store stand-in (RALMETEC.Common.CRM.CRMDataHandler): the look-ups of the broker
// plug-in (002), with their values as parameters.
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace RALMETEC.Common.CRM
{
    public partial class CRMDataHandler
    {
        /// <summary>Brokers whose account, name or pinyin holds the key, other than excludeName, whose terms hold term.</summary>
        public DataTable SearchBroker(string key, string excludeName, string term, int resultNum)
        {
            return Query("select * from broker where (Account like @p0 or AccountName like @p0 or PinYin like @p0) and AccountName <> @p1 and ifnull(Term_ids, '') like @p2 limit " + resultNum,
                "%" + key + "%", excludeName ?? string.Empty, "%" + term + "%");
        }

        /// <summary>Contacts whose name or pinyin holds the key.</summary>
        public DataTable SearchContact(string key, int resultNum)
        {
            return Query("select * from contact where namecn like @p0 or pinyin like @p0 or pinyinfull like @p0 limit " + resultNum, "%" + key + "%");
        }

        public DataTable SearchContactByInstId(string instId, int resultNum)
        {
            return Query("select * from contact where instid = @p0 limit " + resultNum, instId);
        }

        public DataTable SearchContactByKey(string idbKey)
        {
            return Query("select * from contact where idbkey = @p0", idbKey);
        }

        /// <summary>Institutions whose names, code or pinyin hold the key.</summary>
        public DataTable SearchInst(string key, int resultNum)
        {
            return Query("select * from inst where shortnamecn like @p0 or shortnameen like @p0 or instcode like @p0 or pinyin like @p0 or pinyinfull like @p0 limit " + resultNum, "%" + key + "%");
        }

        public DataTable SearchInstByKeys(List<string> idbKeys, int resultNum)
        {
            string list = string.Join(",", idbKeys.Select((k, i) => "@p" + i));
            return Query("select * from inst where idbkey in (" + list + ") limit " + resultNum, idbKeys.Cast<object>().ToArray());
        }
    }
}
