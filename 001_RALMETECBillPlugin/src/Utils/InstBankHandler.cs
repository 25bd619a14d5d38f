/*
 * Keeps two in-memory DataTables of branch and bank records keyed by Id, backed by SQLite through
 * SqliteHelper, and also offers head-bank lookups over BillOfferHandler's list. Construction
 * subscribes to the BillCEDASvr push topics and then calls Load. Load builds each table's columns
 * and fills it from SQLite, then starts a thread-pool loop that pages newer records from the
 * server, sleeping ten minutes between passes. Pushed records, paged records and SQLite rows all
 * pass through the AddRow overloads, which insert or overwrite by Id under a lock on the table's
 * row collection. SyncData fully reloads any table whose row count differs from the server's
 * total, clearing memory and SQLite first.
 */
using Ats.Foundation.Message;
using RALMETEC.Bill.Plugin.Model;
using RALMETEC.Frame.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;

namespace RALMETEC.Bill.Plugin.Utils
{
    /// <summary>
    /// Used through the static Instance, whose field initializer runs the constructor the first
    /// time the type is touched, so that first access also subscribes to pushes and reads SQLite.
    /// </summary>
    public class InstBankHandler
    {
        /// <summary>
        /// Both tables are public and written from push callbacks, the background sync thread and
        /// the clear methods. Every write in this class locks the table's Rows.SyncRoot, so outside
        /// readers should take the same lock.
        /// </summary>
        public readonly DataTable dtInst = new DataTable();
        public readonly DataTable dtBank = new DataTable();
        /// <summary>
        /// Created during type initialization, so an exception from Load (InitInst rethrows)
        /// surfaces as a type initializer failure when Instance is first read.
        /// </summary>
        private static InstBankHandler handler = new InstBankHandler();
        public static InstBankHandler Instance { get => handler; }

        /// <summary>
        /// 银行支行信息最大银行记录数
        /// </summary>
        private int maxCount;
        /// <summary>
        /// 银行支行信息每次同步页数
        /// </summary>
        private int pageNum;
        /// <summary>
        /// 每次同步银行支行信息开始
        /// </summary>
        private bool IsLoading = false;
        /// <summary>
        /// 银行支行每页数据
        /// </summary>
        private int PageSize = 200;

        /// <summary>
        /// Handlers are attached before Load, so a push can arrive while the tables are still being
        /// built.
        /// </summary>
        public InstBankHandler()
        {
            // Each event is paired with a SubScribe on its topic; the event alone delivers nothing
            // until the topic is subscribed.
            BillCEDASvr.Instance.OnInstinfo += Instance_OnInstinfo;
            BillCEDASvr.Instance.SubScribe(BillCEDASvr.Instance.Topic_InstInfo);

            BillCEDASvr.Instance.OnBankinfo += Instance_OnBankinfo;
            BillCEDASvr.Instance.SubScribe(BillCEDASvr.Instance.Topic_BankInfo);
            // Runs synchronously up to the SQLite fill, so the constructor does not return until
            // both tables hold the stored rows.
            Load();
        }


        /// <summary>
        /// Runs on whatever thread BillCEDASvr raises the event on; exceptions are logged here so
        /// they don't propagate back into the publisher.
        /// </summary>
        private void Instance_OnBankinfo(RalmetecBrokerBillBankinfo obj)
        {
            try
            {
                // A null push is logged and dropped rather than passed to AddRow, which would
                // throw reading obj.Id.
                if (obj == null)
                {
                    LogHelper.Info("Bank is not null");
                    return;
                }
                ProcessBank(obj, false);
            }
            catch (Exception ex)
            {
                LogHelper.Error("Process Bank error," + ex.Message, ex);
            }
        }


        /// <summary>
        /// 反序列化复制
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="a"></param>
        /// <returns></returns>
        private T Copy<T>(T a)
        {
            // Round-trips the object through MsgHelper's serializer and deserializer and returns
            // the deserialized instance.
            return MsgHelper.Deserialize<T>(MsgHelper.Serializer<T>(a));
        }

        /// <summary>
        /// 处理推送过来的支部数据
        /// </summary>
        /// <param name="po"></param>
        /// <param name="v"></param>
        private void ProcessInst(RalmetecBrokerBillInstinfo po, bool v)
        {
            var offer = Copy(po);

            // The in-memory upsert is synchronous, so the row is visible in dtInst before this
            // handler returns.
            AddRow(po);

            List<RalmetecBrokerBillInstinfo> list = new List<RalmetecBrokerBillInstinfo>();
            list.Add(po);
            // The SQLite insert is queued on the thread pool with a one-item list, so the push
            // handler returns without waiting for it. An exception inside this work item is not
            // caught by Instance_OnInstinfo's try block.
            ThreadPool.QueueUserWorkItem(new WaitCallback(o =>
            {
                SqliteHelper.Instance.InsertInst(list);
            }));
        }

        /// <summary>
        /// Mirrors Instance_OnBankinfo for branch pushes, handing non-null items to ProcessInst.
        /// </summary>
        private void Instance_OnInstinfo(RalmetecBrokerBillInstinfo obj)
        {
            try
            {
                if (obj == null)
                {
                    LogHelper.Info("Inst is not null");
                    return;
                }
                ProcessInst(obj, false);
            }
            catch (Exception ex)
            {
                LogHelper.Error("Process Inst error," + ex.Message, ex);
            }
        }

        /// <summary>
        /// 处理推送过来的银行数据
        /// </summary>
        /// <param name="po"></param>
        /// <param name="v"></param>
        private void ProcessBank(RalmetecBrokerBillBankinfo po, bool v)
        {
            var offer = Copy(po);

            // Same pattern as ProcessInst: upsert into dtBank now, persist to SQLite on a pool
            // thread.
            AddRow(po);

            List<RalmetecBrokerBillBankinfo> list = new List<RalmetecBrokerBillBankinfo>();
            list.Add(po);
            ThreadPool.QueueUserWorkItem(new WaitCallback(o =>
            {
                SqliteHelper.Instance.InsertBank(list);
            }));
        }


        /// <summary>
        /// Public, but the IsLoading guard makes later calls return at once. Without it InitInst
        /// and InitBank would add the same columns again, and DataTable rejects a duplicate column
        /// name.
        /// </summary>
        public void Load()
        {
            if (IsLoading)
            {
                return;
            }
            //加载支部
            InitInst();
            //加载银行
            InitBank();
            // Set only after both tables are built, and also serves as the condition that keeps
            // the background loop below running.
            IsLoading = true;

            // Each pass runs SyncInst then SyncBanks in that order on one pool thread, so a long
            // retry in the branch sync delays the bank sync.
            ThreadPool.QueueUserWorkItem(new WaitCallback(o =>
            {
                try
                {
                    while (IsLoading)
                    {
                        //加载支部
                        SyncInst();
                        //加载银行
                        SyncBanks();
                        // 600000 ms is ten minutes; the first pass starts right after Load, and
                        // the pause counts from the end of each pass.
                        Thread.Sleep(600000);
                    }
                }
                catch (Exception ex)
                {
                    // SyncInst and SyncBanks log their own exceptions, so only failures outside
                    // them land here, and reaching this catch ends the loop for good.
                    LogHelper.Error(ex);
                }
            }));
        }

        /// <summary>
        /// 初始化支行信息表
        /// </summary>
        private void InitInst()
        {
            try
            {
                // Column order matters: AddRow writes by index 0 to 5, so inserting a column here
                // shifts every field.
                dtInst.TableName = "BillInst";

                dtInst.Columns.Add(new DataColumn("Id", typeof(string)));
                dtInst.Columns.Add(new DataColumn("Instname", typeof(string)));
                dtInst.Columns.Add(new DataColumn("Province", typeof(string)));
                dtInst.Columns.Add(new DataColumn("City", typeof(string)));
                dtInst.Columns.Add(new DataColumn("Createtime", typeof(string)));
                dtInst.Columns.Add(new DataColumn("Updatetime", typeof(DateTime)));


                // The primary key on Id is what lets AddRow use Rows.Contains and Rows.Find for
                // upserts.
                dtInst.PrimaryKey = new[] { dtInst.Columns["Id"] };
                // Sorting applies to DefaultView only; the Rows collection keeps insertion order.
                dtInst.DefaultView.Sort = "Id ASC";

                // Stored rows are loaded through AddRow, so a duplicate Id in SQLite collapses
                // into one row, the last one read.
                var instList = SqliteHelper.Instance.GetAllInsts();
                if (instList != null && instList.Count > 0)
                {
                    foreach (var inst in instList)
                    {
                        AddRow(inst);
                    }
                }
            }
            catch (Exception)
            {
                // Unlike InitBank, failures here propagate out of Load and the constructor.
                throw;
            }
        }

        /// <summary>
        /// 同步支行信息
        /// </summary>
        public void SyncInst()
        {
            try
            {
                // Fetches 5000 records per page, starting at page 1.
                SearchOfferReq req = new SearchOfferReq();
                req.pageNum = 1;
                req.pageSize = 5000;
                // The newest stored Updatetime is sent as a filter, so only records changed since
                // the last sync should come back; an empty value means SQLite has none.
                req.updatetime = SqliteHelper.Instance.GetInstMaxDate().Updatetime;
                int pageNum = 1;
                bool breakFlag = true;
                // The loop ends on a short page. A null result or code "0007" waits 3 s and
                // retries the same page. Any other non-null result with null Data ends the loop.
                while (breakFlag)
                {

                    // Both branches run identical requests; the null-or-empty test only decides
                    // which branch handles the response.
                    if (string.IsNullOrEmpty(req.updatetime))
                    {
                        req.pageNum = pageNum;
                        var result = BillCEDASvr.Instance.queryInst(req);
                        if (result != null && result.Data != null)
                        {
                            foreach (var inst in result.Data)
                            {
                                AddRow(inst);
                            }
                            SqliteHelper.Instance.InsertInst(result.Data);
                            // A full page means more may follow. With 12000 matching records,
                            // pages 1 and 2 return 5000 each, and page 3 returns 2000 and stops
                            // the loop.
                            if (result.Data.Count < req.pageSize)
                            {
                                breakFlag = false;

                            }
                            else
                            {
                                pageNum++;
                            }

                        }
                        else if (result == null || "0007".Equals(result.Code))
                        {
                            LogHelper.Info("Load Inst failed，will reload after 3s");
                            Thread.Sleep(3000);
                        }
                        else
                        {
                            LogHelper.Info("Load Inst failed, code " + result.Code);
                            breakFlag = false;
                        }
                    }
                    else
                    {
                        req.pageNum = pageNum;
                        var result = BillCEDASvr.Instance.queryInst(req);

                        if (result != null && result.Data != null)
                        {
                            foreach (var inst in result.Data)
                            {
                                AddRow(inst);
                            }
                            SqliteHelper.Instance.InsertInst(result.Data);
                            if (result.Data.Count < req.pageSize)
                            {
                                breakFlag = false;

                            }
                            else
                            {
                                pageNum++;
                            }

                        }
                        else if (result == null || "0007".Equals(result.Code))
                        {
                            LogHelper.Info("Load Inst failed，will reload after 3s");
                            Thread.Sleep(3000);
                        }
                        else
                        {
                            LogHelper.Info("Load Inst failed, code " + result.Code);
                            breakFlag = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }

        /// <summary>
        /// Upserts one branch record and returns true when a row with that Id already existed and
        /// was overwritten.
        /// </summary>
        private bool AddRow(RalmetecBrokerBillInstinfo i)
        {
            bool isUpdate = false;
            // Locks the row collection so pushes, the sync thread and the clear methods can't
            // interleave the Contains, Find and Add steps.
            lock (dtInst.Rows.SyncRoot)
            {
                // A fresh detached row is made every time; it is discarded when the Id already
                // exists and Find supplies the live row instead.
                var dr = dtInst.NewRow();
                // Rows.Contains and Rows.Find look up by the primary key set in InitInst, so this
                // path needs InitInst to have run.
                if (dtInst.Rows.Contains(i.Id))
                {
                    isUpdate = true;
                    dr = dtInst.Rows.Find(i.Id);
                }
                dr[0] = i.Id;
                dr[1] = i.Instname;
                dr[2] = i.Province;
                dr[3] = i.City;
                dr[4] = i.Createtime;
                // An Updatetime that does not parse leaves column 5 untouched: DBNull on a new
                // row, the earlier value on an existing one.
                if (DateTime.TryParse(i.Updatetime, out DateTime updateTime))
                {
                    dr[5] = updateTime;
                }

                // Only a new detached row is added. An existing row was edited in place above, and
                // adding it again would throw.
                if (!dtInst.Rows.Contains(i.Id))
                {
                    dtInst.Rows.Add(dr);
                }
            }
            // Callers in this class ignore the result.
            return isUpdate;
        }

        /// <summary>
        /// 初始化支行信息
        /// </summary>
        private void InitBank()
        {
            try
            {
                //支行
                dtBank.TableName = "BillBank";
                // AddRow for banks writes these eight columns by index 0 to 7, so their order must
                // match.
                dtBank.Columns.Add(new DataColumn("Id", typeof(string)));
                dtBank.Columns.Add(new DataColumn("Bankname", typeof(string)));
                dtBank.Columns.Add(new DataColumn("Headbankname", typeof(string)));
                dtBank.Columns.Add(new DataColumn("Province", typeof(string)));
                dtBank.Columns.Add(new DataColumn("City", typeof(string)));
                dtBank.Columns.Add(new DataColumn("Type", typeof(string)));
                dtBank.Columns.Add(new DataColumn("Createtime", typeof(string)));
                dtBank.Columns.Add(new DataColumn("Updatetime", typeof(DateTime)));


                // As with dtInst, the Id key backs the Contains and Find upsert in the bank
                // AddRow.
                dtBank.PrimaryKey = new[] { dtBank.Columns["Id"] };
                dtBank.DefaultView.Sort = "Id ASC";

                var bankList = SqliteHelper.Instance.GetAllBanks();
                if (bankList != null && bankList.Count > 0)
                {
                    foreach (var bank in bankList)
                    {
                        AddRow(bank);
                    }
                }
            }
            catch (Exception e)
            {
                // Unlike InitInst, a failure here is only logged, so Load still starts the sync
                // loop with a partly built dtBank.
                LogHelper.Error(e);
            }
        }

        /// <summary>
        /// 同步支行信息
        /// </summary>
        public void SyncBanks()
        {
            try
            {
                // Same paging as SyncInst: 5000 per page, with pageNum assigned inside the loop
                // before each request.
                SearchOfferReq req = new SearchOfferReq();
                req.pageSize = 5000;
                // Filters by the newest Updatetime stored for banks; an empty value requests all
                // records.
                req.updatetime = SqliteHelper.Instance.GetBankMaxDate().Updatetime;
                int pageNum = 1;
                bool breakFlag = true;
                while (breakFlag)
                {

                    if (string.IsNullOrEmpty(req.updatetime))
                    {
                        //循环取支行记录
                        req.pageNum = pageNum;
                        var result = BillCEDASvr.Instance.queryBank(req);
                        if (result != null && result.Data != null)
                        {
                            foreach (var bank in result.Data)
                            {
                                AddRow(bank);
                            }
                            SqliteHelper.Instance.InsertBank(result.Data);
                            // A short page ends the sync; a page of exactly 5000 requests the next
                            // page number.
                            if (result.Data.Count < req.pageSize)
                            {
                                breakFlag = false;

                            }
                            else
                            {
                                pageNum++;
                            }

                        }
                        else if (result == null || "0007".Equals(result.Code))
                        {
                            LogHelper.Info("Load bank failed，will reload after 3s");
                            Thread.Sleep(3000);
                        }
                        else
                        {
                            LogHelper.Info("Load bank failed, code " + result.Code);
                            breakFlag = false;
                        }
                    }
                    else
                    {
                        //循环取支行记录
                        req.pageNum = pageNum;
                        var result = BillCEDASvr.Instance.queryBank(req);

                        if (result != null && result.Data != null)
                        {
                            foreach (var bank in result.Data)
                            {
                                AddRow(bank);
                            }
                            SqliteHelper.Instance.InsertBank(result.Data);
                            if (result.Data.Count < req.pageSize)
                            {
                                breakFlag = false;

                            }
                            else
                            {
                                pageNum++;
                            }

                        }
                        else if (result == null || "0007".Equals(result.Code))
                        {
                            LogHelper.Info("Load bank failed，will reload after 3s");
                            Thread.Sleep(3000);
                        }
                        else
                        {
                            LogHelper.Info("Load bank failed, code " + result.Code);
                            breakFlag = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }

        }

        /// <summary>
        /// Bank counterpart of the branch AddRow: same locking, same upsert by Id, eight columns
        /// instead of six.
        /// </summary>
        private bool AddRow(RalmetecBrokerBillBankinfo i)
        {
            bool isUpdate = false;
            lock (dtBank.Rows.SyncRoot)
            {
                var dr = dtBank.NewRow();
                if (dtBank.Rows.Contains(i.Id))
                {
                    isUpdate = true;
                    dr = dtBank.Rows.Find(i.Id);
                }
                dr[0] = i.Id;
                dr[1] = i.Bankname;
                dr[2] = i.Headbankname;
                dr[3] = i.Province;
                dr[4] = i.City;
                dr[5] = i.Type;
                dr[6] = i.Createtime;
                // An Updatetime that fails to parse keeps column 7 as it was, DBNull on a new row.
                if (DateTime.TryParse(i.Updatetime, out DateTime updateTime))
                {
                    dr[7] = updateTime;
                }
                if (!dtBank.Rows.Contains(i.Id))
                {
                    dtBank.Rows.Add(dr);
                }
            }
            return isUpdate;
        }

        /// <summary>
        /// Empties memory first and SQLite second; a later GetBankMaxDate then returns no date, so
        /// the next SyncBanks requests every record.
        /// </summary>
        public void clearBankData()
        {
            ClearDataTable(dtBank);
            // Clearing both stores keeps dtBank and SQLite from drifting apart before a full
            // reload.
            SqliteHelper.Instance.DeleteBank();
        }

        public void clearInstData()
        {
            ClearDataTable(dtInst);
            SqliteHelper.Instance.DeleteInst();
        }

        /// <summary>
        /// 清空一个datatable
        /// </summary>
        /// <param name="dt"></param>
        private void ClearDataTable(DataTable dt)
        {
            // Takes the same Rows.SyncRoot lock as AddRow so a clear can't run halfway through an
            // upsert; failures are logged, not thrown.
            try
            {
                lock (dt.Rows.SyncRoot)
                {
                    dt.Rows.Clear();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("ClearDataTable exception:" + ex.Message);
            }
        }

        /// <summary>
        /// 新增同步支行数据方法 合并现有两个同步方法SyncBanks和SyncInst
        /// </summary>
        public void SyncData()
        {
            //先同步支行信息。
            try
            {

                // No updatetime is assigned, so the count check and the reload below ask the
                // server for the whole branch set.
                SearchOfferReq inst_req = new SearchOfferReq();

                inst_req.pageSize = 5000;
                int instPageNum = 1;
                bool breakFlag = true;

                //数量不一致时清空一次，避免出现重复数据。
                if (BillCEDASvr.Instance.queryInst(inst_req).totalSize != dtInst.Rows.Count)
                {
                    // Reached only when the server's totalSize differs from dtInst's row count.
                    // For example, 8000 on the server against 7990 in memory triggers a full clear
                    // and reload; equal counts skip the branch sync.
                    clearInstData();
                    while (breakFlag)
                    {
                        inst_req.pageNum = instPageNum;
                        var result = BillCEDASvr.Instance.queryInst(inst_req);
                        if (result != null && result.Data != null)
                        {
                            foreach (var inst in result.Data)
                            {
                                AddRow(inst);
                            }
                            SqliteHelper.Instance.InsertInst(result.Data);
                            if (result.Data.Count < inst_req.pageSize)
                            {
                                breakFlag = false;

                            }
                            else
                            {
                                instPageNum++;
                            }

                        }
                        else if (result == null || "0007".Equals(result.Code))
                        {
                            LogHelper.Info("Load Inst failed，will reload after 3s");
                            Thread.Sleep(3000);
                        }
                    }
                }
                

            }
            catch (Exception e)
            {
                LogHelper.Error(e);
            }


            //再同步银行信息
            try
            {
                // Runs in its own try block, so a failed branch sync is logged and the bank sync
                // still runs.
                SearchOfferReq bank_req = new SearchOfferReq();
                bank_req.pageSize = 5000;
                int bankPageNum = 1;
                bool breakFlag = true;
                //如果数量与现有数据不一致就清空重新同步
                if (BillCEDASvr.Instance.queryBank(bank_req).totalSize != dtBank.Rows.Count)
                {
                    // Same rule as for branches: a count mismatch wipes dtBank and SQLite, then
                    // pages everything back in 5000 at a time.
                    clearBankData();
                    while (breakFlag)
                    {
                        bank_req.pageNum = bankPageNum;
                        var result = BillCEDASvr.Instance.queryBank(bank_req);

                        if (result != null && result.Data != null)
                        {
                            foreach (var bank in result.Data)
                            {
                                AddRow(bank);
                            }
                            SqliteHelper.Instance.InsertBank(result.Data);
                            if (result.Data.Count < bank_req.pageSize)
                            {
                                breakFlag = false;

                            }
                            else
                            {
                                bankPageNum++;
                            }

                        }
                        else if (result == null || "0007".Equals(result.Code))
                        {
                            LogHelper.Info("Load bank failed，will reload after 3s");
                            Thread.Sleep(3000);
                        }
                    }
                }
                

            }
            catch (Exception e)
            {
                LogHelper.Error(e);
            }


        }


        /// <summary>
        /// Searches BillOfferHandler's head-bank list. bankName must be non-null, since Trim and
        /// Contains are called on it. An empty list comes back when the source list is null or
        /// empty.
        /// </summary>
        public List<HeadBankInfo> GetBanksByName(string bankName,bool isPerfectMatch)
        {
            List<HeadBankInfo> headBanks = new List<HeadBankInfo>();

            if (BillOfferHandler.Instance.headBankInfoList != null && BillOfferHandler.Instance.headBankInfoList.Count>0)
            {
                if (isPerfectMatch)
                {
                    // Exact mode compares the trimmed name with the full name, or looks for the
                    // untrimmed name among ShortNames, and caps the result at two entries.
                    headBanks = BillOfferHandler.Instance.headBankInfoList.Where(o => o.bankfullname == bankName.Trim() || (o.ShortNames != null && o.ShortNames.Contains(bankName)))
                     .Take(2).ToList();
                }
                else
                {
                    // Fuzzy mode matches any full name or bank name containing bankName as a
                    // substring and returns at most 30 entries in list order.
                    headBanks = BillOfferHandler.Instance.headBankInfoList.Where(o => o.bankfullname.Contains(bankName) ||( !string.IsNullOrWhiteSpace(o.bankname) && o.bankname.Contains(bankName)))
                       .Take(30).ToList();
                }
               
                return headBanks;
            }
            else
            {
                return headBanks;
            }
        }


        /// <summary>
        /// Returns the first head bank in list order that matches; when none match, or the list is
        /// null or empty, an empty HeadBankInfo comes back rather than null.
        /// </summary>
        public HeadBankInfo GetBanksByNameOrShortName(string bankName)
        {
            HeadBankInfo headBanks = new HeadBankInfo();

            if (BillOfferHandler.Instance.headBankInfoList != null && BillOfferHandler.Instance.headBankInfoList.Count > 0)
            {
                foreach(var o in BillOfferHandler.Instance.headBankInfoList)
                {
                    // The full name is tested for containing the trimmed input, while ShortNames
                    // gets the input as given.
                    if (o.bankfullname.Contains(bankName.Trim()) || (o.ShortNames != null && o.ShortNames.Contains(bankName)))
                    {
                        headBanks = o;
                        break;
                    }
                }

                return headBanks;
            }
            else
            {
                return headBanks;
            }
        }

        /// <summary>
        /// A null or empty source list yields a new empty HeadBankInfo, but a non-empty list with
        /// no matching id yields null from FirstOrDefault, so callers must handle both.
        /// </summary>
        public HeadBankInfo GetHeadBanksById(int id)
        {
            HeadBankInfo headBanks = new HeadBankInfo();
         
            if (BillOfferHandler.Instance.headBankInfoList != null && BillOfferHandler.Instance.headBankInfoList.Count > 0)
            {
                // Returns the first entry whose id equals the argument.
                headBanks = BillOfferHandler.Instance.headBankInfoList.Where(o => o.id == id)
                   .FirstOrDefault();
              
            }
            return headBanks;
        }

        /// <summary>
        /// 判断名称是否是简称
        /// </summary>
        /// <param name="shortNames"></param>
        /// <param name="bankName"></param>
        /// <returns></returns>
        public bool IsContainBank(List<string> shortNames, string bankName)
        {
            // Returns false at once for a null or empty list or a blank name.
            bool isContain = false;
            if (shortNames == null || shortNames.Count == 0 || string.IsNullOrWhiteSpace(bankName))
            {
                return false;

            }
            foreach (var shortName in shortNames)
            {
                // Tests whether the name contains a short name as a substring, not whether they
                // are equal. With shortNames ["XY"], "XY Branch" gives true and "X Y" gives false.
                if (bankName.Contains(shortName))
                {
                    isContain = true;
                    break;
                }
            }
            return isContain;
        }

      


    }
}
