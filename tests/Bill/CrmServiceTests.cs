/*
 * Tests the CRM service's lookups against a CRM file seeded for each test with three brokers, one
 * institution and two contacts. BillTestEnv.Join points CRMDataHandler at a fresh temp file, so
 * the constructor's inserts are the only rows each test sees. Term_ids and biztype carry the
 * business lines, and the asserts expect only rows tagged bill to be found.
 */
using System;
using System.Data;
using System.Linq;
using RALMETEC.Bill.Plugin.CRM;
using RALMETEC.Common.CRM;
using Xunit;

namespace RALMETEC.Tests.Bill
{
    [Collection("bus")]
    public class CrmServiceTests : IDisposable
    {
        private readonly ICRMService crm = CRMService.Instance;
        /// <summary>
        /// Field initializers run before the constructor, so the CRM file is already the fresh temp
        /// file when the rows are inserted.
        /// </summary>
        private readonly SharedState state = BillTestEnv.Join();

        public CrmServiceTests()
        {
            CRMDataHandler store = CRMDataHandler.Instance;
            string broker = "insert into broker (Idb_key, AccountId, AccountName, Account, PinYin, Term_ids) values (@p0, @p1, @p2, @p3, @p4, @p5)";
            // b1 and b2 carry bill, while b3 carries only bond, so the lookups below are expected
            // to pass it over.
            store.Execute(broker, "b1", "a1", "李四", "lisi", "ls", "bill,bond");
            store.Execute(broker, "b2", "a2", "李四四", "lisisi", "lss", "bill");
            store.Execute(broker, "b3", "a3", "李四五", "liwu", "lw", "bond");
            store.Execute("insert into inst (id, idbkey, shortnamecn, shortnameen, pinyin) values (@p0, @p1, @p2, @p3, @p4)", "1", "i1", "招商银行", "CMB", "zsyh");
            string contact = "insert into contact (idbkey, instid, instname, namecn, pinyinfull, managers, biztype) values (@p0, @p1, @p2, @p3, @p4, @p5, @p6)";
            // c1 is managed by b1 under bill and c2 by b2 under bond, so only c1 should come back
            // for institution i1.
            store.Execute(contact, "c1", "i1", "招商银行", "王五", "wangwu", "b1", "bill");
            store.Execute(contact, "c2", "i1", "招商银行", "赵六", "zhaoliu", "b2", "bond");
        }

        public void Dispose()
        {
            state.Dispose();
        }

        /// <summary>
        /// "李四" gives b1 alone even though "李四四" starts with it; "李" gives both bill brokers; with
        /// the filter 李四, "li" gives b2 alone; each search is capped at 10 rows.
        /// </summary>
        [Theory]
        [InlineData("李四", null, "b1")]
        [InlineData("李", null, "b1,b2")]
        [InlineData("li", "李四", "b2")]
        public void BrokerSearchTriesTheExactNameFirst(string name, string filter, string expected)
        {
            DataTable dt = crm.GetBrokerWithFilters(name, filter, 10);
            // The ids are sorted and joined, so the row order does not matter.
            Assert.Equal(expected, string.Join(",", dt.Rows.Cast<DataRow>().Select(r => r["Idb_key"].ToString()).OrderBy(x => x)));
        }

        [Fact]
        public void InstitutionTraderAndBrokerLookUps()
        {
            Assert.Equal("招商银行", crm.GetInstBykey("i1").shortnamecn);
            var trader = Assert.Single(crm.GetContactByInst("i1", 10));
            // InstTraderName joins the institution and the contact as 招商银行(王五).
            Assert.Equal(("c1", "招商银行(王五)", "b1"), (trader.IdbKey, trader.InstTraderName, trader.Managers));
            Assert.Equal("c1", crm.GetTraderByName("i1", "王五").IdbKey);
            Assert.Equal("王五", crm.GetTraderBykey("c1").TraderName);
            Assert.Equal("李四", crm.GetBrokerInfoById("b1").AccountName);
            // For the bond-only broker the lookup still returns an object, but one with no
            // Idb_key.
            Assert.Null(crm.GetBrokerInfoById("b3").Idb_key);
            // Only the two bill brokers, b1 and b2, are counted.
            Assert.Equal(2, crm.GetAllBroker(10).Rows.Count);
        }
    }
}
