/*
 * Holds process-wide system parameters in one shared instance: four account lists used for
 * permission checks, the DCS HTTP address, and lookup dictionaries for Excel import.
 * ProcessSystemParameter fills the four lists and the address from JSON strings in a
 * BillSystemParameter and raises LoadParasComplete. It does not call ProcessExcelImportSettingStr,
 * which must be called separately to fill ExcelImportSettings. Permission checks compare stored
 * accounts' UserId with LocalEnv.UserInfo.UserId, whereas the Add methods deduplicate by UserName.
 * The list fields are readonly, so their references never change, but their contents are cleared
 * and refilled in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Ats.Foundation.Message;
using RALMETEC.Bill.Plugin.Model;
using RALMETEC.Bill.Plugin.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RALMETEC.Frame.Utils;

namespace RALMETEC.Bill.Plugin.Utils
{
    public class BillSystemParasManage
    {
        #region 属性
        /// <summary>
        /// Set to true by ProcessSystemParameter after the four lists are processed, even when a
        /// JSON string failed to parse, because those failures are only logged. Nothing in this
        /// class resets it to false.
        /// </summary>
        public bool LoadParasComplete = false;
        /// <summary>
        /// Null until ProcessSystemParameter copies po.dcsHttpUrl into it as that method's last
        /// step.
        /// </summary>
        public string DcsHttpUrl;
        /// <summary>
        /// Readonly fixes only the list reference. The Process...Str methods replace the contents,
        /// and the Add...Account methods extend them.
        /// </summary>
        public readonly List<AccountInfo> SettingsList = new List<AccountInfo>();
        public readonly List<AccountInfo> QueryDcsDealList = new List<AccountInfo>();
        public readonly List<AccountInfo> QueryBrokerageList = new List<AccountInfo>();
        public readonly List<AccountInfo> ConfirmDealList = new List<AccountInfo>();
        /// <summary>
        /// Filled only by ProcessExcelImportSettingStr. Its dictionaries are never cleared in this
        /// class, so entries from every call accumulate.
        /// </summary>
        public readonly ExcelImportSettingPo ExcelImportSettings = new ExcelImportSettingPo();
        #endregion

        #region 私有字段
        /// <summary>
        /// Created during static initialization; with the private constructor, this means
        /// Instance() hands every caller the same object.
        /// </summary>
        private static readonly BillSystemParasManage obj = new BillSystemParasManage();
        #endregion

        #region 私有构造函数
        private BillSystemParasManage()
        {
        }
        public static BillSystemParasManage Instance()
        {
            return obj;
        }
        #endregion

        private T Copy<T>(T a)
        {
            return MsgHelper.Deserialize<T>(MsgHelper.Serializer<T>(a));
        }

        /// <summary>
        /// Adds the account unless one with the same UserName is already present, so a second
        /// account with that UserName is ignored even if its other fields differ. The other three
        /// Add methods apply the same rule to their own lists.
        /// </summary>
        public void AddSettingsAccount(AccountInfo account)
        {
            if (!SettingsList.Exists((AccountInfo a) => a.UserName == account.UserName))
            {
                SettingsList.Add(account);
            }
        }

        public void AddQueryDcsDealAccount(AccountInfo account)
        {
            if (!QueryDcsDealList.Exists((AccountInfo a) => a.UserName == account.UserName))
            {
                QueryDcsDealList.Add(account);
            }
        }

        public void AddQueryBrokerageccount(AccountInfo account)
        {
            if (!QueryBrokerageList.Exists((AccountInfo a) => a.UserName == account.UserName))
            {
                QueryBrokerageList.Add(account);
            }
        }

        public void AddConfirmDealAccount(AccountInfo account)
        {
            if (!ConfirmDealList.Exists((AccountInfo a) => a.UserName == account.UserName))
            {
                ConfirmDealList.Add(account);
            }
        }

        /// <summary>Whether a DCS permission list holds the session user (by UserId).</summary>
        public bool IsPermitted(List<AccountInfo> list)
        {
            // Matches by UserId, not by UserName as the Add methods do. An empty list gives false.
            return list.Exists(a => a.UserId == LocalEnv.UserInfo.UserId);
        }

        /// <summary>
        /// The session user's id, then the ids of the people a DCS permission list designates for
        /// that user.
        /// </summary>
        public List<string> PermittedUserIds(List<AccountInfo> list)
        {
            // The session user's id always comes first, even when the list has no entry for that
            // user.
            List<string> ids = new List<string> { LocalEnv.UserInfo.UserId };
            // Find returns only the first account with the session user's UserId; any later
            // account with the same id is not consulted.
            AccountInfo account = list.Find(a => a.UserId == LocalEnv.UserInfo.UserId);
            if (account != null && account.Users != null)
            {
                // Blank ids and ids already collected are skipped. Example: session user "u1"
                // whose entry lists users "u2", " " and "u1" yields ["u1", "u2"]. With no entry,
                // or with Users null, the result is just ["u1"].
                ids.AddRange(account.Users.Select(u => u.UserId).Where(id => !string.IsNullOrWhiteSpace(id) && !ids.Contains(id)));
            }
            return ids;
        }

        public void ProcessSystemParameter(BillSystemParameter po)
        {
            // The four lists are processed in this order, each in its own try/catch, so bad JSON
            // in one string leaves the other lists unaffected.
            ProcessSettingsStr(po);
            ProcessConfirmDealStr(po);
            ProcessQueryBrokerageStr(po);
            ProcessQueryDcsDealStr(po);
            // Raised unconditionally after the four calls, so it does not mean every string
            // parsed.
            LoadParasComplete = true;
            DcsHttpUrl = po.dcsHttpUrl;
        }

        public void ProcessSettingsStr(BillSystemParameter po)
        {
            // A null or empty string keeps the previous contents of SettingsList instead of
            // clearing it.
            if (!string.IsNullOrEmpty(po.settings))
            {
                try
                {
                    // The list is cleared before deserializing, so malformed JSON leaves it empty.
                    // The JSON text "null" deserializes to null, and the foreach then throws; the
                    // catch turns that into an empty list plus a log entry as well.
                    SettingsList.Clear();
                    // Entries are copied as they come, without the UserName check that
                    // AddSettingsAccount applies, so duplicate accounts in the JSON are kept.
                    List<AccountInfo> list = JsonConvert.DeserializeObject<List<AccountInfo>>(po.settings);
                    foreach (AccountInfo accountInfo in list)
                    {
                        SettingsList.Add(accountInfo);
                    }
                }
                catch (Exception ex)
                {
                    // The error is logged and swallowed; callers get no signal beyond the log.
                    LogHelper.Error(ex.ToString());
                }
            }
        }

        /// <summary>
        /// Same steps as ProcessSettingsStr, applied to po.confirmDeal and ConfirmDealList: empty
        /// input keeps the old list, and bad input leaves it empty.
        /// </summary>
        public void ProcessConfirmDealStr(BillSystemParameter po)
        {
            if (!string.IsNullOrEmpty(po.confirmDeal))
            {
                try
                {
                    ConfirmDealList.Clear();
                    List<AccountInfo> list = JsonConvert.DeserializeObject<List<AccountInfo>>(po.confirmDeal);
                    foreach (AccountInfo accountInfo in list)
                    {
                        ConfirmDealList.Add(accountInfo);
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Error(ex.ToString());
                }
            }
        }

        /// <summary>
        /// Same steps as ProcessSettingsStr, applied to po.queryBrokerage and QueryBrokerageList.
        /// </summary>
        public void ProcessQueryBrokerageStr(BillSystemParameter po)
        {
            if (!string.IsNullOrEmpty(po.queryBrokerage))
            {
                try
                {
                    QueryBrokerageList.Clear();
                    List<AccountInfo> list = JsonConvert.DeserializeObject<List<AccountInfo>>(po.queryBrokerage);
                    foreach (AccountInfo accountInfo in list)
                    {
                        QueryBrokerageList.Add(accountInfo);
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Error(ex.ToString());
                }
            }
        }

        /// <summary>
        /// Same steps as ProcessSettingsStr, applied to po.queryDcsDeal and QueryDcsDealList.
        /// </summary>
        public void ProcessQueryDcsDealStr(BillSystemParameter po)
        {
            if (!string.IsNullOrEmpty(po.queryDcsDeal))
            {
                try
                {
                    QueryDcsDealList.Clear();
                    List<AccountInfo> list = JsonConvert.DeserializeObject<List<AccountInfo>>(po.queryDcsDeal);
                    foreach (AccountInfo accountInfo in list)
                    {
                        QueryDcsDealList.Add(accountInfo);
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Error(ex.ToString());
                }
            }
        }

        /// <summary>
        /// 主要获取excelImportSetting字段中的银承信息字段
        /// </summary>
        /// <param name="po"></param>
        public void ProcessExcelImportSettingStr(BillSystemParameter po)
        {
            // Unlike the list parsers, this method has no try/catch. Malformed JSON, a top-level
            // value that is not an object, or a field whose text is not a JSON array throws to the
            // caller.
            if (!string.IsNullOrEmpty(po.excelImportSetting))
            {
                // Only thirteen field names, Billid through Adjust, are read. Other fields are
                // ignored, and a missing or empty field is skipped.
                JObject jObj = (JObject)JsonConvert.DeserializeObject(po.excelImportSetting);

                // Each field is parsed a second time from its text. A JSON array yields its own
                // JSON text, and a string holding array text yields that raw text, so both forms
                // reach the JArray cast.
                if (jObj["Billid"] != null && !string.IsNullOrEmpty(jObj["Billid"].ToString()))
                {
                    JArray jTokenBillidArray = (JArray)JsonConvert.DeserializeObject(jObj["Billid"].ToString());
                    // Each non-empty element text becomes a key whose value is the field's own
                    // name, and keys already present are skipped. Example: Billid ["BillNo", "",
                    // "BillNo"] adds only "BillNo" → "Billid" to BillidDic.
                    foreach (var tempToken in jTokenBillidArray)
                    {
                        if (!string.IsNullOrEmpty(tempToken.ToString()))
                        {
                            if(!ExcelImportSettings.BillidDic.Keys.Contains(tempToken.ToString()))
                                ExcelImportSettings.BillidDic.Add(tempToken.ToString(), "Billid");
                        }
                    }
                }
                // The remaining twelve blocks repeat the Billid steps, each with its own field
                // name and dictionary. Each dictionary is checked separately, so the same text may
                // appear in several of them.
                if (jObj["Issuedate"] != null && !string.IsNullOrEmpty(jObj["Issuedate"].ToString()))
                {
                    JArray jTokenIssuedateArray = (JArray)JsonConvert.DeserializeObject(jObj["Issuedate"].ToString());
                    foreach (var tempToken in jTokenIssuedateArray)
                    {
                        if (!string.IsNullOrEmpty(tempToken.ToString()))
                        {
                            if (!ExcelImportSettings.IssuedateDic.Keys.Contains(tempToken.ToString()))
                                ExcelImportSettings.IssuedateDic.Add(tempToken.ToString(), "Issuedate");
                        }
                    }
                }
                if (jObj["Maturitydate"] != null && !string.IsNullOrEmpty(jObj["Maturitydate"].ToString()))
                {
                    JArray jTokenMaturitydateArray = (JArray)JsonConvert.DeserializeObject(jObj["Maturitydate"].ToString());
                    foreach (var tempToken in jTokenMaturitydateArray)
                    {
                        if (!string.IsNullOrEmpty(tempToken.ToString()))
                        {
                            if (!ExcelImportSettings.MaturitydateDic.Keys.Contains(tempToken.ToString()))
                                ExcelImportSettings.MaturitydateDic.Add(tempToken.ToString(), "Maturitydate");
                        }
                    }
                }
                if (jObj["Qty"] != null && !string.IsNullOrEmpty(jObj["Qty"].ToString()))
                {
                    JArray jTokenQtyArray = (JArray)JsonConvert.DeserializeObject(jObj["Qty"].ToString());
                    foreach (var tempToken in jTokenQtyArray)
                    {
                        if (!string.IsNullOrEmpty(tempToken.ToString()))
                        {
                            if (!ExcelImportSettings.QtyDic.Keys.Contains(tempToken.ToString()))
                                ExcelImportSettings.QtyDic.Add(tempToken.ToString(), "Qty");
                        }
                    }
                }
                if (jObj["Drawee"] != null && !string.IsNullOrEmpty(jObj["Drawee"].ToString()))
                {
                    JArray jTokenDraweeArray = (JArray)JsonConvert.DeserializeObject(jObj["Drawee"].ToString());
                    foreach (var tempToken in jTokenDraweeArray)
                    {
                        if (!string.IsNullOrEmpty(tempToken.ToString()))
                        {
                            if (!ExcelImportSettings.DraweeDic.Keys.Contains(tempToken.ToString()))
                                ExcelImportSettings.DraweeDic.Add(tempToken.ToString(), "Drawee");
                        }
                    }
                }
                if (jObj["Draweeinstid"] != null && !string.IsNullOrEmpty(jObj["Draweeinstid"].ToString()))
                {
                    JArray jTokenDraweeinstidArray = (JArray)JsonConvert.DeserializeObject(jObj["Draweeinstid"].ToString());
                    foreach (var tempToken in jTokenDraweeinstidArray)
                    {
                        if (!string.IsNullOrEmpty(tempToken.ToString()))
                        {
                            if (!ExcelImportSettings.DraweeinstidDic.Keys.Contains(tempToken.ToString()))
                                ExcelImportSettings.DraweeinstidDic.Add(tempToken.ToString(), "Draweeinstid");
                        }
                    }
                }
                if (jObj["Payee"] != null && !string.IsNullOrEmpty(jObj["Payee"].ToString()))
                {
                    JArray jTokenPayeeArray = (JArray)JsonConvert.DeserializeObject(jObj["Payee"].ToString());
                    foreach (var tempToken in jTokenPayeeArray)
                    {
                        if (!string.IsNullOrEmpty(tempToken.ToString()))
                        {
                            if (!ExcelImportSettings.PayeeDic.Keys.Contains(tempToken.ToString()))
                                ExcelImportSettings.PayeeDic.Add(tempToken.ToString(), "Payee");
                        }
                    }
                }
                if (jObj["Payeeinstid"] != null && !string.IsNullOrEmpty(jObj["Payeeinstid"].ToString()))
                {
                    JArray jTokenPayeeinstidArray = (JArray)JsonConvert.DeserializeObject(jObj["Payeeinstid"].ToString());
                    foreach (var tempToken in jTokenPayeeinstidArray)
                    {
                        if (!string.IsNullOrEmpty(tempToken.ToString()))
                        {
                            if (!ExcelImportSettings.PayeeinstidDic.Keys.Contains(tempToken.ToString()))
                                ExcelImportSettings.PayeeinstidDic.Add(tempToken.ToString(), "Payeeinstid");
                        }
                    }
                }
                if (jObj["Acceptbank"] != null && !string.IsNullOrEmpty(jObj["Acceptbank"].ToString()))
                {
                    JArray jTokenAcceptbankArray = (JArray)JsonConvert.DeserializeObject(jObj["Acceptbank"].ToString());
                    foreach (var tempToken in jTokenAcceptbankArray)
                    {
                        if (!string.IsNullOrEmpty(tempToken.ToString()))
                        {
                            if (!ExcelImportSettings.AcceptbankDic.Keys.Contains(tempToken.ToString()))
                                ExcelImportSettings.AcceptbankDic.Add(tempToken.ToString(), "Acceptbank");
                        }
                    }
                }
                if (jObj["Acceptbanknum"] != null && !string.IsNullOrEmpty(jObj["Acceptbanknum"].ToString()))
                {
                    JArray jTokenAcceptbanknumArray = (JArray)JsonConvert.DeserializeObject(jObj["Acceptbanknum"].ToString());
                    foreach (var tempToken in jTokenAcceptbanknumArray)
                    {
                        if (!string.IsNullOrEmpty(tempToken.ToString()))
                        {
                            if (!ExcelImportSettings.AcceptbanknumDic.Keys.Contains(tempToken.ToString()))
                                ExcelImportSettings.AcceptbanknumDic.Add(tempToken.ToString(), "Acceptbanknum");
                        }
                    }
                }
                if (jObj["Directbank"] != null && !string.IsNullOrEmpty(jObj["Directbank"].ToString()))
                {
                    JArray jTokenDirectbankArray = (JArray)JsonConvert.DeserializeObject(jObj["Directbank"].ToString());
                    foreach (var tempToken in jTokenDirectbankArray)
                    {
                        if (!string.IsNullOrEmpty(tempToken.ToString()))
                        {
                            if (!ExcelImportSettings.DirectbankDic.Keys.Contains(tempToken.ToString()))
                                ExcelImportSettings.DirectbankDic.Add(tempToken.ToString(), "Directbank");
                        }
                    }
                }
                if (jObj["Directbanknum"] != null && !string.IsNullOrEmpty(jObj["Directbanknum"].ToString()))
                {
                    JArray jTokenDirectbanknumArray = (JArray)JsonConvert.DeserializeObject(jObj["Directbanknum"].ToString());
                    foreach (var tempToken in jTokenDirectbanknumArray)
                    {
                        if (!string.IsNullOrEmpty(tempToken.ToString()))
                        {
                            if (!ExcelImportSettings.DirectbanknumDic.Keys.Contains(tempToken.ToString()))
                                ExcelImportSettings.DirectbanknumDic.Add(tempToken.ToString(), "Directbanknum");
                        }
                    }
                }
                if (jObj["Adjust"] != null && !string.IsNullOrEmpty(jObj["Adjust"].ToString()))
                {
                    JArray jTokenAdjustArray = (JArray)JsonConvert.DeserializeObject(jObj["Adjust"].ToString());
                    foreach (var tempToken in jTokenAdjustArray)
                    {
                        if (!string.IsNullOrEmpty(tempToken.ToString()))
                        {
                            // Because the dictionaries persist, calling this method again only
                            // adds new texts; texts dropped from the setting stay in place.
                            if (!ExcelImportSettings.AdjustDic.Keys.Contains(tempToken.ToString()))
                                ExcelImportSettings.AdjustDic.Add(tempToken.ToString(), "Adjust");
                        }
                    }
                }
            }
        }
    }
}
