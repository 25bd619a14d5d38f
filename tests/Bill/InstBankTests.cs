/*
 * Tests InstBankHandler's institution and bank tables and their copy in the local SQLite cache.
 * Institutions arrive through a paged query that each test answers with a scripted reply, while
 * banks and head banks arrive as pushes on their topics. The asserts read the handler's DataTables
 * right after a sync or push. The cache is written on the thread pool, which is why the bank test
 * polls it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using RALMETEC.Bill.Plugin.Model;
using RALMETEC.Bill.Plugin.Utils;
using Xunit;

namespace RALMETEC.Tests.Bill
{
    [Collection("bus")]
    public class InstBankTests : IDisposable
    {
        private readonly SharedState state = BillTestEnv.Join();

        public void Dispose()
        {
            state.Dispose();
        }

        [Fact]
        public void InstitutionSyncStoresInTheCacheAndContinuesFromItsLatestTime()
        {
            var server = new List<RalmetecBrokerBillInstinfo>
            {
                new RalmetecBrokerBillInstinfo { Id = "i1", Instname = "甲公司", Province = "北京", City = "北京", Updatetime = "2030-01-01 09:00:00" },
                new RalmetecBrokerBillInstinfo { Id = "i2", Instname = "乙公司", Province = "上海", City = "上海", Updatetime = "2030-01-02 09:00:00" }
            };
            // Only requests made on the test's own thread are recorded, so queries from other
            // threads cannot change which cursor comes last.
            int me = Environment.CurrentManagedThreadId;
            var cursors = new List<string>();
            state.Reply<SearchOfferReq>("queryInst", req =>
            {
                if (Environment.CurrentManagedThreadId == me)
                {
                    cursors.Add(req.updatetime);
                }
                List<RalmetecBrokerBillInstinfo> newer;
                // The lock keeps the reply from reading the list while the test edits it between
                // the two syncs.
                lock (server)
                {
                    // Newer means an ordinally greater Updatetime; these fixed-width timestamps
                    // compare correctly as text, and an empty cursor returns everything.
                    newer = server.Where(i => string.IsNullOrEmpty(req.updatetime) || string.CompareOrdinal(i.Updatetime, req.updatetime) > 0).ToList();
                }
                // Pages are 1-based: pageNum 2 with pageSize 50 skips the first 50 matches, and
                // totalSize counts every match.
                return new InstinfoReply { Code = "0000", totalSize = newer.Count, Data = newer.Skip((req.pageNum - 1) * req.pageSize).Take(req.pageSize).ToList() };
            });

            // The first sync takes both institutions up to 2030-01-02 09:00:00; the edit then
            // moves i1 past that time, so the second sync should ask from that cursor and get i1
            // alone.
            InstBankHandler.Instance.SyncInst();
            lock (server)
            {
                server[0].Instname = "甲公司（新）";
                server[0].Updatetime = "2030-01-03 09:00:00";
            }
            InstBankHandler.Instance.SyncInst();

            // The last cursor sent from the test thread is the latest time from the first sync.
            Assert.Equal("2030-01-02 09:00:00", cursors.Last());
            Assert.Equal("甲公司（新）", InstBankHandler.Instance.dtInst.Rows.Find("i1")["Instname"]);
            Assert.Equal("上海", InstBankHandler.Instance.dtInst.Rows.Find("i2")["Province"]);
            // The cache holds the updated i1 and the untouched i2, and its latest time is i1's new
            // one.
            List<RalmetecBrokerBillInstinfo> cached = SqliteHelper.Instance.GetAllInsts();
            Assert.Equal("甲公司（新）", cached.Single(i => i.Id == "i1").Instname);
            Assert.Contains(cached, i => i.Id == "i2");
            Assert.Equal("2030-01-03 09:00:00", SqliteHelper.Instance.GetInstMaxDate().Updatetime);
        }

        [Fact]
        public void InstitutionSyncEndsOnAnErrorCodeWithoutData()
        {
            int asked = 0;
            // The first reply is error code 0001 with no data; any later request would get an
            // empty success.
            state.Reply<SearchOfferReq>("queryInst", req => ++asked == 1 ? new InstinfoReply { Code = "0001" } : new InstinfoReply { Code = "0000", Data = new List<RalmetecBrokerBillInstinfo>() });

            InstBankHandler.Instance.SyncInst();

            // The sync stops at the error rather than asking again.
            Assert.Equal(1, asked);
        }

        [Fact]
        public void BankPushReachesTheTableAndTheCache()
        {
            // The table is read right after the push, and the test expects it to be updated
            // already, with Updatetime parsed into a DateTime.
            BillTestEnv.Push(BillCEDASvr.Instance.Topic_BankInfo, new RalmetecBrokerBillBankinfo
            {
                Id = "bp1", Bankname = "招商银行深圳分行", Headbankname = "招商银行股份有限公司", Type = "S", Updatetime = "2031-05-06 07:08:09"
            });

            DataRow row = InstBankHandler.Instance.dtBank.Rows.Find("bp1");
            Assert.Equal("招商银行股份有限公司", row["Headbankname"]);
            Assert.Equal(new DateTime(2031, 5, 6, 7, 8, 9), row["Updatetime"]);
            // The cache write comes later, so this polls up to 50 times at 100 ms, about five
            // seconds, before asserting.
            for (int i = 0; i < 50 && !SqliteHelper.Instance.GetAllBanks().Any(b => b.Id == "bp1"); i++)
            {
                Thread.Sleep(100);
            }
            Assert.Equal("S", SqliteHelper.Instance.GetAllBanks().Single(b => b.Id == "bp1").Type);
        }

        [Fact]
        public void HeadBankLookUps()
        {
            // bankname holds comma-separated short names, so 工行 and 工商银行 both name bank 1.
            BillTestEnv.Push(BillCEDASvr.Instance.Topic_HeadBank, new List<HeadBankInfo>
            {
                new HeadBankInfo { id = 1, bankfullname = "中国工商银行股份有限公司", bankname = "工行,工商银行", type = "B" },
                new HeadBankInfo { id = 2, bankfullname = "招商银行股份有限公司", bankname = "招行", type = "S" }
            });
            InstBankHandler banks = InstBankHandler.Instance;

            // With true, 工商银行 finds bank 1 alone; with false, 银行股份, which is part of both full
            // names, finds both.
            Assert.Equal(1, Assert.Single(banks.GetBanksByName("工商银行", true)).id);
            Assert.Equal(new[] { 1, 2 }, banks.GetBanksByName("银行股份", false).Select(b => b.id));
            Assert.Equal(2, banks.GetBanksByNameOrShortName("招行").id);
            Assert.Equal("招商银行股份有限公司", banks.GetHeadBanksById(2).bankfullname);
            // An unknown id gives null.
            Assert.Null(banks.GetHeadBanksById(9));
            // Expected true when the text contains one of the listed short names: 工行北京分行 contains
            // 工行 but not 招行.
            Assert.True(banks.IsContainBank(new List<string> { "招行", "工行" }, "工行北京分行"));
            Assert.False(banks.IsContainBank(new List<string> { "招行" }, "工行北京分行"));
        }
    }
}
