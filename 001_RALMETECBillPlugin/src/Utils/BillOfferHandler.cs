/*
 * Keeps a local cache of bill offers and their bills in DataTables and answers filtered queries
 * over it by building DataTable filter expressions. The cache is filled by a paged pull from
 * BillCEDASvr and by pushed topic messages. One instance is created by the static field and
 * reached through Instance. Its private constructor fills the lookup dictionaries and builds
 * dtOffer, dtOfferDetails and DetailsView before it subscribes to the service events whose
 * handlers write into those tables. Pushed offers go through ProcessOffer, which upserts rows with
 * the AddRow overloads and AddDetailsViewRow, prunes the local reservation XML with DelReservation
 * and raises OnBillOffer and OnOffer, while the other handlers turn credit group, review, order
 * and system parameter messages into models and raise them again as events.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Data;
using RALMETEC.Bill.Plugin.Model;
using RALMETEC.Frame.Utils;
using System.Globalization;
using RALMETEC.Bill.Plugin.Enum;
using Newtonsoft.Json;
using RALMETEC.Bill.Plugin.Model.DcsModel;
using System.Xml;
using System.Xml.Linq;
using RALMETEC.Bill.Plugin.CRM;
using Newtonsoft.Json.Linq;
using RALMETEC.Common.CRM;
using RALMETEC.Common.Model.CRM;
using System.Collections.ObjectModel;

namespace RALMETEC.Bill.Plugin.Utils
{
    /// <summary>
    /// All state lives on the instance, and the constructor is private, so the single object in the
    /// static handler field is the one every caller reaches through Instance.
    /// </summary>
    public class BillOfferHandler
    {
        /// <summary>
        /// Runs once, while the static handler field is initialised, so the first use of Instance
        /// also connects to BillCEDASvr. Field initializers have already created every dictionary
        /// and table before this body runs. The Init calls come before any SubScribe call because
        /// the offer and parameter handlers write into dtOffer, dtOfferDetails, DetailsView and
        /// excelPo, and AddRow relies on the primary keys the Init methods set.
        /// </summary>
        private BillOfferHandler()
        {
            // dtFormat is the format provider passed to Convert.ToDateTime when AddRow and
            // AddDetailsViewRow store a bill's Maturitydate.
            dtFormat.ShortDatePattern = "yyyy-MM-dd";
            #region 银行类型下拉列表
            // Bank category codes offered as filter choices. The key "I，F", written with a
            // full-width comma, is special: searchBillOffer and detailsSql test for that exact
            // text to switch on matching of empty bank fields, so it must be kept character for
            // character.
            bankDic.Clear();
            bankDic.Add("B", "大行");
            bankDic.Add("S", "股份");
            bankDic.Add("X", "新股份");
            bankDic.Add("D", "大城商");
            bankDic.Add("C", "城商");
            bankDic.Add("R", "农商");
            bankDic.Add("I，F", "其他");
            bankDic.Add("6", "6大行");
            bankDic.Add("9", "9股份制");
            bankDic.Add("3", "3新股份");
            bankDic.Add("5", "5大城商");
            #endregion
            #region 价格方向
            // Maps the side code sent by the service to the label stored in dtOffer's Side column.
            // SyncOffer and ProcessOffer rewrite Side through this map before AddRow, so a Side
            // condition passed to searchBillOffer must use the labels, not the codes. A code
            // missing from the map is stored unchanged.
            sideDic.Clear();
            sideDic.Add("1", "Bid");
            sideDic.Add("2", "Ofr");
            #endregion
            // Column name to Chinese caption for bill fields. Most keys are column names of
            // dtOfferDetails or DetailsView, so they line up with the rows those tables hold.
            offerDetailsDic.Clear();
            offerDetailsDic.Add("Id", "ID");
            offerDetailsDic.Add("Offerid", "报价ID");
            offerDetailsDic.Add("Billid", "票号");
            offerDetailsDic.Add("Issuedate", "出票日");
            offerDetailsDic.Add("Acceptbank", "承兑行");
            offerDetailsDic.Add("Directbank", "直贴行");
            offerDetailsDic.Add("Acceptbankid", "承兑行ID");
            offerDetailsDic.Add("Directbankid", "直贴行ID");
            offerDetailsDic.Add("Maturitydate", "到期日");
            offerDetailsDic.Add("Drawee", "出票人");
            offerDetailsDic.Add("Payee", "收款人");
            offerDetailsDic.Add("Draweeinstid", "付款人ID");
            offerDetailsDic.Add("Payeeinstid", "收款人ID");
            offerDetailsDic.Add("Acceptbanknum", "承兑行行号");
            offerDetailsDic.Add("Directbanknum", "直贴行行号");
            offerDetailsDic.Add("Adjust", "调整");
            offerDetailsDic.Add("Qty", "票面金额");
            offerDetailsDic.Add("Brokerid", "经纪商ID");
            offerDetailsDic.Add("Brokername", "经纪人");
            offerDetailsDic.Add("Status", "状态");
            offerDetailsDic.Add("Companyid", "公司ID");
            offerDetailsDic.Add("Terminal", "终端类型");
            offerDetailsDic.Add("Createtime", "创建时间");
            offerDetailsDic.Add("Updatetime", "更新时间");
            offerDetailsDic.Add("Closeby", "操作人");
            offerDetailsDic.Add("Brokerip", "经纪商IP");
            offerDetailsDic.Add("Profit", "利息");
            offerDetailsDic.Add("Pay", "实付金额");
            offerDetailsDic.Add("Bankcode", "报价行");
            offerDetailsDic.Add("Traders", "交易员");
            offerDetailsDic.Add("Remark", "备注");

            #region 初始化月份中英
            // Keys are month numbers without a leading zero, exactly as DateTime.Month.ToString()
            // prints them, because AddRow and searchBillOffer look months up that way. A key like
            // "01" would never be found.
            monthDic.Clear();
            monthDic.Add("1", "Jan");
            monthDic.Add("2", "Feb");
            monthDic.Add("3", "Mar");
            monthDic.Add("4", "Apr");
            monthDic.Add("5", "May");
            monthDic.Add("6", "Jun");
            monthDic.Add("7", "Jul");
            monthDic.Add("8", "Aug");
            monthDic.Add("9", "Sep");
            monthDic.Add("10", "Oct");
            monthDic.Add("11", "Nov");
            monthDic.Add("12", "Dec");
            #endregion

            #region 月份中英文
            // Translates the tokens of a comma-separated Maturitydate that is not a date, such as
            // "Jan,Mar" or "FirstQuarter", into the Chinese labels AddRow stores in the Month
            // column. Tokens missing from this map are dropped from Month.
            monthUpperDic.Clear();
            monthUpperDic.Add("Jan", "一月");
            monthUpperDic.Add("Feb", "二月");
            monthUpperDic.Add("Mar", "三月");
            monthUpperDic.Add("Apr", "四月");
            monthUpperDic.Add("May", "五月");
            monthUpperDic.Add("Jun", "六月");
            monthUpperDic.Add("Jul", "七月");
            monthUpperDic.Add("Aug", "八月");
            monthUpperDic.Add("Sep", "九月");
            monthUpperDic.Add("Oct", "十月");
            monthUpperDic.Add("Nov", "十一月");
            monthUpperDic.Add("Dec", "十二月");
            monthUpperDic.Add("FirstQuarter", "一季度");
            monthUpperDic.Add("SecondQuarter", "二季度");
            monthUpperDic.Add("ThirdQuarter", "三季度");
            monthUpperDic.Add("FourthQuarter", "四季度");
            monthUpperDic.Add("Semester", "半年");
            monthUpperDic.Add("Year", "足年");
            monthUpperDic.Add("Collection", "托收");
            monthUpperDic.Add("During", "年内");
            #endregion
            // InitOffer and InitOfferDetails each add their table to dsBill, so they must run only
            // once. A second call would add the same column names again, DataColumnCollection.Add
            // would throw on the duplicates, and the method's catch would log the error.
            InitOffer();
            InitOfferDetails();
            InitDetailsView();
            // Offer, credit group and review messages arrive on these three topics. The offer
            // handler is attached before subscribing, so a message delivered right after SubScribe
            // already has a receiver.
            BillCEDASvr.Instance.SubScribeOffer += Instance_SubScribeOffer;
            BillCEDASvr.Instance.SubScribe(new string[]
            {
                BillCEDASvr.Instance.Topic_Offer,BillCEDASvr.Instance.Topic_creditGroup,
                BillCEDASvr.Instance.Topic_offerReview
            });

            // System parameters and head banks are subscribed with SubScribeWithImage, unlike the
            // other topics. Instance_OnSystemParameter merges each message into excelPo, and
            // Instance_HeadBank replaces headBankInfoList with each message.
            BillCEDASvr.Instance.OnSystemParameter += Instance_OnSystemParameter;
            BillCEDASvr.Instance.SubScribeWithImage(new string[] { BillCEDASvr.Instance.Topic_SystemParas });

            BillCEDASvr.Instance.OnHeadBank += Instance_HeadBank;
            BillCEDASvr.Instance.SubScribeWithImage(new string[] { BillCEDASvr.Instance.Topic_HeadBank });

            // These handlers read the credit group and offer review topics, which are already part
            // of the first SubScribe call above.
            BillCEDASvr.Instance.OnCreDitGrouping += Instance_OnCreDitGrouping;
            BillCEDASvr.Instance.OnQuotationAudit += Instance_OnQuotationAudit;

            BillCEDASvr.Instance.OnDcsOrderUpdate += Instance_OnDcsOrderUpdate;//订单状态更新
            BillCEDASvr.Instance.OnDcsOrderFailed += Instance_OnDcsOrderFailed;    //订单操做失败
            BillCEDASvr.Instance.SubScribe(new string[]
            {
                BillCEDASvr.Instance.Topic_dcsOrderUpdateTopic,//订单状态更新Topic
                BillCEDASvr.Instance.Topic_dcsOperationFailedTopic    //订单操作失败Topic
            });
        }

        /// <summary>
        /// Raw excelImportSetting text from the last system parameter message. It is overwritten on
        /// each message and stays null until one arrives.
        /// </summary>
        public string paramVlaue;

        /// <summary>
        /// Passes the failure message on unchanged, but only when its result text is non-blank.
        /// Exceptions thrown by OnDcsOrderUpdateFailed subscribers are caught and logged here, so
        /// they do not reach BillCEDASvr.
        /// </summary>
        private void Instance_OnDcsOrderFailed(DcsFailedResultModel obj)
        {
            try
            {
                if (obj != null && !string.IsNullOrWhiteSpace(obj.result))
                {

                    OnDcsOrderUpdateFailed?.Invoke(obj);

                }
                else
                {
                    LogHelper.Info("dcsoffer is not null");
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("Process dcsoffer error," + ex.Message, ex);
            }
        }

        /// <summary>
        /// The result field holds a JSON array of orders. It is parsed into DcsOrderModel objects,
        /// stored back on obj and raised. Malformed JSON makes DeserializeObject throw, the error
        /// is logged, and no event is raised for that message.
        /// </summary>
        private void Instance_OnDcsOrderUpdate(DcsOrderPoModel obj)
        {
            try
            {
                if (obj != null && !string.IsNullOrWhiteSpace(obj.result))
                {
                    obj.DcsOrderModel = JsonConvert.DeserializeObject<List<DcsOrderModel>>(obj.result);
                    OnDcsOrderUpdate?.Invoke(obj.DcsOrderModel);
                }
                else
                {
                    LogHelper.Info("dcsoffer is not null");
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("Process dcsoffer error," + ex.Message, ex);
            }
        }

        /// <summary>
        /// Turns a credit group change into a CreDitGroupingModel with its member institutions and
        /// raises OnCreDitGrouping. Subscriber exceptions and lookup failures are logged here and
        /// are not passed back to BillCEDASvr.
        /// </summary>
        private void Instance_OnCreDitGrouping(CreDitGroupingSerModel obj)
        {
            try
            {
                if (obj != null)

                {
                    // Only the user who made the change gets the event. A blank closeby, or one
                    // different from the logged-in UserName, ends processing without logging
                    // anything.
                    if (string.IsNullOrWhiteSpace(obj.closeby))
                    {
                        return;
                    }
                    if (obj.closeby != LocalEnv.UserInfo.UserName)
                    {
                        return;
                    }
                    CreDitGroupingModel creDit = new CreDitGroupingModel();
                    creDit.GroupId = obj.groupid;
                    creDit.GroupName = obj.groupname;
                    creDit.Action = obj.Action;
                    // A null or empty instInfoList leaves OrganizationInfoList at the model's
                    // default value; it does not become an empty list.
                    if (obj.instInfoList != null && obj.instInfoList.Count > 0)
                    {
                        List<OrganizationInfoModel> organizationInfoList = new List<OrganizationInfoModel>();
                        foreach (var item in obj.instInfoList)
                        {
                            OrganizationInfoModel organizationInfoModel = new OrganizationInfoModel();
                            organizationInfoModel.OrganizationId = item.instid;
                            organizationInfoModel.Headbankid = item.headbankid;
                            organizationInfoModel.OrganizationName = item.instname;
                            // When InstBankHandler knows the head bank, its id and names replace
                            // the ones in the message. OrganizationId keeps the message's instid
                            // here, unlike GetCreDitGroupingInfo, which replaces it with the head
                            // bank id.
                            HeadBankInfo headBankInfo = InstBankHandler.Instance.GetHeadBanksById(item.headbankid);
                            if (headBankInfo != null)
                            {
                                organizationInfoModel.Headbankid = headBankInfo.id;
                                organizationInfoModel.OrganizationName = headBankInfo.bankfullname;
                                organizationInfoModel.OrganizationShortName = headBankInfo.bankname;
                            }
                            organizationInfoList.Add(organizationInfoModel);
                        }
                        creDit.OrganizationInfoList = organizationInfoList;
                    }
                    OnCreDitGrouping?.Invoke(creDit);
                }
                else
                {
                    LogHelper.Info("offer is not null");
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("Process offer error," + ex.Message, ex);
            }
        }

        /// <summary>
        /// Turns a review message into a QuotationAuditModel, fills in bank and trader from CRM
        /// when the message lacks them, then raises OnQuotationAudit. Messages with a blank closeby
        /// are dropped. Unlike the credit group handler, closeby is not compared with the current
        /// user, so every user's subscribers receive each review.
        /// </summary>
        private void Instance_OnQuotationAudit(QuotationAuditInfo obj)
        {
            try
            {
                if (obj != null)
                {

                    if (string.IsNullOrWhiteSpace(obj.closeby))
                    {
                        return;
                    }
                    QuotationAuditModel quotation = new QuotationAuditModel();

                    quotation.Acceptbank = obj.acceptbank;

                    quotation.Acceptbankname = obj.acceptbankname;

                    // Bank resolution works in two ways. With a bankid, the CRM record for that
                    // key supplies both name and key. With only a bankcode, a text search runs and
                    // the first row after sorting by short name wins. When neither lookup finds a
                    // usable record, Bankcode and Bankid keep the values the new model started
                    // with and are not cleared.
                    if (!string.IsNullOrWhiteSpace(obj.bankcode))//银行
                    {
                        if (!string.IsNullOrWhiteSpace(obj.bankid))
                        {
                            Model.CrmInst inst = CRMService.Instance.GetInstBykey(obj.bankid);
                            if (inst != null && !string.IsNullOrWhiteSpace(inst.idbkey))
                            {
                                quotation.Bankcode = inst.shortnamecn;
                                quotation.Bankid = inst.idbkey;
                            }
                        }
                        else
                        {
                            DataTable instDataTable = CRMDataHandler.Instance.SearchBillInst(obj.bankcode);
                            if (instDataTable != null && instDataTable.Rows.Count > 0)
                            {
                                // Sorting the DefaultView and turning it into a table with ToTable
                                // makes Rows[0] the alphabetically first short name, so the choice
                                // does not depend on the order in which CRMDataHandler returns its
                                // matches.
                                instDataTable.DefaultView.Sort = " shortnamecn  asc";
                                instDataTable = instDataTable.DefaultView.ToTable();
                                Model.CrmInst inst = ToInstPo(instDataTable.Rows[0]);
                                quotation.Bankcode = inst.shortnamecn;
                                quotation.Bankid = inst.idbkey;
                            }
                        }
                    }
                    else
                    {
                        quotation.Bankcode = "";
                        quotation.Bankid = "";
                    }
                    // The trader is looked up only when the message has no traderid and
                    // reviewentrysign is "0". In every other case the message's trader and
                    // traderid are used as they are, even when blank.
                    if (string.IsNullOrWhiteSpace(obj.traderid) && obj.reviewentrysign == "0")
                    {
                        if (!string.IsNullOrWhiteSpace(quotation.Bankid))
                        {
                            // Among the contacts of the resolved bank, the first one whose
                            // ManagerList contains the message's brokerid is chosen. With no
                            // brokerid, or with no contact managed by that broker, the first
                            // contact is used. A null or empty contact list leaves Trader and
                            // Traderid unset.
                            List<DataGridDataPo> traderPoList = CRMService.Instance.GetContactByInst(quotation.Bankid, 20);
                            if (traderPoList != null && traderPoList.Count > 0)
                            {
                                bool flag = false;
                                if (string.IsNullOrWhiteSpace(obj.brokerid))
                                {
                                    quotation.Trader = traderPoList[0].TraderName;

                                    quotation.Traderid = traderPoList[0].IdbKey;
                                }
                                else
                                {
                                    foreach (var traderPo in traderPoList)
                                    {
                                        if (traderPo.ManagerList.Contains(obj.brokerid))
                                        {
                                            quotation.Trader = traderPo.TraderName;

                                            quotation.Traderid = traderPo.IdbKey;
                                            flag = true;
                                            break;
                                        }
                                    }

                                    if (!flag)
                                    {
                                        quotation.Trader = traderPoList[0].TraderName;

                                        quotation.Traderid = traderPoList[0].IdbKey;
                                    }
                                }

                            }
                        }
                        else
                        {
                            // Without a resolved bank there is no contact list to search, so both
                            // trader fields are set to empty strings.
                            quotation.Trader = "";
                            quotation.Traderid = "";
                        }
                    }
                    else
                    {
                        quotation.Trader = obj.trader;
                        quotation.Traderid = obj.traderid;
                    }

                    quotation.Brokerid = obj.brokerid;
                    quotation.Brokername = obj.brokername;

                    quotation.Closeby = obj.closeby;

                    quotation.Createtime = obj.createtime;

                    quotation.Directbank = obj.directbank;

                    quotation.Directbankname = obj.directbankname;

                    quotation.Maturitydate = obj.maturitydate;

                    quotation.Price = obj.price;

                    quotation.Priority = obj.priority;

                    // A blank qty becomes an empty string, and any other qty is stored with
                    // surrounding whitespace trimmed.
                    quotation.Qty = string.IsNullOrWhiteSpace(obj.qty) ? "" : obj.qty.Trim();

                    quotation.Remark = obj.remark;

                    quotation.Reviewid = obj.reviewid;

                    // A blank side becomes "2", the same default GetQuotationAuditModels applies;
                    // sideDic labels that code Ofr.
                    quotation.Side = string.IsNullOrWhiteSpace(obj.side) ? "2" : obj.side;

                    quotation.Status = obj.status;
                    quotation.Texttopic = obj.texttopic;

                    quotation.Unit = obj.unit;

                    quotation.Updatetime = obj.updatetime;

                    quotation.Wechatnum = obj.wechatnum;

                    // IsCanSure makes one CRM call per message. Its result tells whether the
                    // broker is known to CRM with a key.
                    quotation.IsCanSure = IsCanSure(obj.brokerid);
                    OnQuotationAudit?.Invoke(quotation);
                }
                else
                {
                    LogHelper.Info("offer is not null");
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("Process offer error," + ex.Message, ex);
            }
        }

        /// <summary>
        /// Maps a CRM search row to CrmInst by column name. Every listed column must exist in the
        /// row's table, or the DataRow indexer throws. DBNull values become empty strings through
        /// ToString.
        /// </summary>
        private Model.CrmInst ToInstPo(DataRow dv)
        {
            return new Model.CrmInst
            {
                idbkey = dv["idbkey"].ToString(),
                shortnamecn = dv["shortnamecn"].ToString(),
                shortnameen = dv["shortnameen"].ToString(),
                instcode = dv["instcode"].ToString(),
                cityvalue = dv["cityvalue"].ToString(),
                insttypevalue = dv["insttypevalue"].ToString(),
                createtime = dv["createtime"].ToString(),
                updatetime = dv["updatetime"].ToString(),
                pinyin = dv["pinyin"].ToString(),
                pinyinfull = dv["pinyinfull"].ToString(),
                taglist = dv["taglist"].ToString(),
                id = dv["id"].ToString()
            };
        }

        /// <summary>
        /// Returns true only for a non-blank brokerID whose CRM broker record exists and has a
        /// non-blank Idb_key. A blank id returns false without calling CRM.
        /// </summary>
        private bool IsCanSure(string brokerID)
        {
            bool flag = false;
            if (string.IsNullOrWhiteSpace(brokerID))
            {
                return false;
            }
            BrokerInfoPo brokerInfoPo = CRMService.Instance.GetBrokerInfoById(brokerID);
            if (brokerInfoPo != null)
            {
                if (!string.IsNullOrWhiteSpace(brokerInfoPo.Idb_key))
                {
                    flag = true;
                }

            }
            return flag;
        }

        /// <summary>
        /// dsBill holds dtOffer and dtOfferDetails, which their Init methods add. DetailsView is
        /// not part of it.
        /// </summary>
        public readonly DataSet dsBill = new DataSet();
        /// <summary>
        /// One row per offer, keyed by Id and written only through AddRow. searchBillOffer and
        /// QueryOffer return imported copies of its rows, but OnOffer subscribers receive this live
        /// table itself.
        /// </summary>
        public readonly DataTable dtOffer = new DataTable();
        /// <summary>
        /// One row per bill, keyed by the bill's detail Id, with Qty kept as sent.
        /// QueryTransDetailsIsExist and QueryDetails read it.
        /// </summary>
        public readonly DataTable dtOfferDetails = new DataTable();
        /// <summary>
        /// Alias dictionaries for Excel import headers. ProcessSystemParameter only adds to them,
        /// so aliases from earlier parameter messages stay for the life of the instance.
        /// </summary>
        public readonly ExcelImportSettingPo excelPo = new ExcelImportSettingPo();
        public Dictionary<string, string> bankDic = new Dictionary<string, string>();
        public Dictionary<string, string> sideDic = new Dictionary<string, string>();
        public Dictionary<string, string> offerDetailsDic = new Dictionary<string, string>();
        private Dictionary<String, String> monthDic = new Dictionary<String, String>();
        public Dictionary<String, String> monthUpperDic = new Dictionary<String, String>();
        /// <summary>
        /// Bills with institution and bank lookup data and a numeric QtyCal added; detailsSql's
        /// filters are written for this table. SyncOffer clears dtOffer and dtOfferDetails but not
        /// this table, so its rows change only through upserts by Id or when ClearOffer empties it.
        /// </summary>
        DataTable DetailsView = new DataTable();

        /// <summary>
        /// Replaced as a whole by each head bank message, and null until the first one arrives.
        /// </summary>
        public List<HeadBankInfo> headBankInfoList;

        private List<CreDitGroupingModel> _creDitGroupings;

        DateTimeFormatInfo dtFormat = new DateTimeFormatInfo();
        /// <summary>
        /// Matches any single character in the 一 to 龻 range. SyncOffer and ProcessOffer skip any
        /// bill whose Id contains one, so such a bill is never stored.
        /// </summary>
        Regex regNum = new Regex("[一-龻]");

        public string BillHttpUrl { get; set; }

        /// <summary>
        /// A single request object that every SyncOffer call reuses. SyncOffer rewrites pageNum and
        /// pageSize on each use, and any other field set on it stays for later calls.
        /// </summary>
        SearchOfferReq req = new SearchOfferReq();
        /// <summary>
        /// Returns the instance built by the static handler field, which is never null once the
        /// type has been initialised.
        /// </summary>
        public static BillOfferHandler Instance
        {
            get { return handler; }
        }

        /// <summary>
        /// ProcessOffer raises this with dtOffer itself after each pushed offer, so subscribers
        /// hold the live table and later changes show up in it.
        /// </summary>
        public event Action<DataTable> OnOffer;

        /// <summary>
        /// Raised with the processed offer, whose Side has already been turned into the sideDic
        /// label.
        /// </summary>
        public event Action<RalmetecBrokerBillOffer> OnBillOffer;

        /// <summary>
        /// Raised with the shared excelPo after each system parameter message, including messages
        /// that carry no import setting.
        /// </summary>
        public event Action<ExcelImportSettingPo> OnSystemParameter;

        public event Action<CreDitGroupingModel> OnCreDitGrouping;

        /// <summary>
        /// 报价修改，删除相关通知
        /// </summary>
        public event Action<QuotationAuditModel> OnQuotationAudit;

        public event Action<List<DcsOrderModel>> OnDcsOrderUpdate;

        public event Action<DcsFailedResultModel> OnDcsOrderUpdateFailed;

        public List<CreDitGroupingModel> CreDitGroupings { get => _creDitGroupings; set => _creDitGroupings = value; }

        /// <summary>
        /// Number of offers requested per page by SyncOffer once it knows the total.
        /// </summary>
        private int PageSize = 200;
        #region private
        /// <summary>
        /// Entry point for the first fill. SyncOffer catches and logs its own errors, so this catch
        /// only sees failures outside it.
        /// </summary>
        public void Load()
        {
            try
            {
                SyncOffer();
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }

        /// <summary>
        /// StartDate and EndDate are the only DateTime columns. AddRow fills them from Maturitydate
        /// so that searchBillOffer can compare date ranges, while Month holds the text its like
        /// filters search.
        /// </summary>
        private void InitOffer()
        {
            try
            {
                dtOffer.TableName = "BillOffer";
                dtOffer.Columns.Add(new DataColumn("Id", typeof(string)));
                dtOffer.Columns.Add(new DataColumn("Side", typeof(string)));
                dtOffer.Columns.Add(new DataColumn("Priority", typeof(string)));
                dtOffer.Columns.Add(new DataColumn("Acceptbank", typeof(string)));
                dtOffer.Columns.Add(new DataColumn("Directbank", typeof(string)));
                dtOffer.Columns.Add(new DataColumn("Maturitydate", typeof(string)));
                dtOffer.Columns.Add(new DataColumn("Maturitydate2", typeof(string)));
                dtOffer.Columns.Add(new DataColumn("Qty", typeof(string)));
                dtOffer.Columns.Add(new DataColumn("Unit", typeof(string)));
                dtOffer.Columns.Add(new DataColumn("Price", typeof(string)));
                dtOffer.Columns.Add(new DataColumn("Bankid", typeof(string)));
                dtOffer.Columns.Add(new DataColumn("Bankcode", typeof(string)));
                dtOffer.Columns.Add(new DataColumn("Brokerid", typeof(string)));
                dtOffer.Columns.Add(new DataColumn("Brokername", typeof(string)));
                dtOffer.Columns.Add(new DataColumn("Status", typeof(string)));
                dtOffer.Columns.Add(new DataColumn("Detailsflag", typeof(string)));
                dtOffer.Columns.Add(new DataColumn("Companyid", typeof(string)));
                dtOffer.Columns.Add(new DataColumn("Terminal", typeof(string)));
                dtOffer.Columns.Add(new DataColumn("Createtime", typeof(string)));
                dtOffer.Columns.Add(new DataColumn("Updatetime", typeof(string)));
                dtOffer.Columns.Add(new DataColumn("Closeby", typeof(string)));
                dtOffer.Columns.Add(new DataColumn("Brokerip", typeof(string)));
                dtOffer.Columns.Add(new DataColumn("IsExpanded", typeof(string)));
                dtOffer.Columns.Add(new DataColumn("Month", typeof(string)));
                dtOffer.Columns.Add(new DataColumn("StartDate", typeof(DateTime)));
                dtOffer.Columns.Add(new DataColumn("EndDate", typeof(DateTime)));
                dtOffer.Columns.Add(new DataColumn("QtyUnit", typeof(string)));
                dtOffer.Columns.Add(new DataColumn("Remark", typeof(string)));
                dtOffer.Columns.Add(new DataColumn("Texttopic", typeof(string)));
                dtOffer.Columns.Add(new DataColumn("Picture", typeof(string)));
                dtOffer.Columns.Add(new DataColumn("Opponent", typeof(string)));
                dtOffer.Columns.Add(new DataColumn("Opponentbank", typeof(string)));
                dtOffer.Columns.Add(new DataColumn("Opponentbroker", typeof(string)));
                dtOffer.Columns.Add(new DataColumn("Trader", typeof(string)));
                dtOffer.Columns.Add(new DataColumn("AcceptbankName", typeof(string)));
                dtOffer.Columns.Add(new DataColumn("DirectbankName", typeof(string)));
                // NewSortQty is written only for the 亿 and 千万 units. Other units leave it empty on
                // a new row.
                dtOffer.Columns.Add(new DataColumn("NewSortQty", typeof(string)));
                dtOffer.Columns.Add(new DataColumn("Speed", typeof(string)));
                // The primary key on Id is what lets AddRow call Rows.Contains and Rows.Find. Find
                // throws on a table that has no primary key.
                dtOffer.PrimaryKey = new DataColumn[] { dtOffer.Columns["Id"] };
                dtOffer.DefaultView.Sort = "Id ASC";
                dsBill.Tables.Add(dtOffer);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }

        /// <summary>
        /// Inserts or updates the dtOffer row with the offer's Id and returns true when a row with
        /// that Id was already there. A fresh row from NewRow is filled and added only at the end,
        /// while an existing row is edited in place.
        /// </summary>
        private bool AddRow(RalmetecBrokerBillOffer i)
        {
            bool isExist = false;
            lock (dtOffer.Rows.SyncRoot)
            {
                DataRow dataRow = dtOffer.NewRow();
                if (dtOffer.Rows.Contains(i.Id))
                {
                    isExist = true;
                    dataRow = dtOffer.Rows.Find(i.Id);
                }
                dataRow["Id"] = i.Id;
                dataRow["Side"] = i.Side;
                dataRow["Priority"] = i.Priority;
                dataRow["Acceptbank"] = i.Acceptbank;
                dataRow["Directbank"] = i.Directbank;
                dataRow["Maturitydate"] = i.Maturitydate;
                dataRow["Maturitydate2"] = i.Maturitydate2;
                dataRow["Qty"] = i.Qty;
                dataRow["Unit"] = i.Unit;
                dataRow["Price"] = i.Price;
                dataRow["Bankid"] = i.Bankid;
                dataRow["Bankcode"] = i.Bankcode;
                dataRow["Brokerid"] = i.Brokerid;
                dataRow["Brokername"] = i.Brokername;
                dataRow["Status"] = i.Status;
                dataRow["Detailsflag"] = i.Detailsflag;
                dataRow["Companyid"] = i.Companyid;
                dataRow["Terminal"] = i.Terminal;
                dataRow["Createtime"] = i.Createtime;
                dataRow["Updatetime"] = i.Updatetime;
                dataRow["Closeby"] = i.Closeby;
                dataRow["Brokerip"] = i.Brokerip;
                dataRow["IsExpanded"] = i.IsExpanded;

                #region 月份转换
                // Month, StartDate and EndDate are derived from Maturitydate in one of three
                // forms: two dates joined by 至, a single date, or a comma list of period tokens.
                // Each branch writes only the columns it handles, so when an existing row is
                // updated the other columns keep their earlier values.
                if (!String.IsNullOrEmpty(i.Maturitydate))
                {
                    if (i.Maturitydate.Contains("至"))
                    {
                        string[] strTimes = i.Maturitydate.Split('至');
                        DateTime dateS = default(DateTime);
                        DateTime dateE = default(DateTime);
                        // Both halves must parse and exactly one 至 may appear. Otherwise Month
                        // becomes empty and neither date is written.
                        bool product = (strTimes.Length == 2 && DateTime.TryParse(strTimes[0], out dateS) && DateTime.TryParse(strTimes[1], out dateE));
                        if (product)
                        {
                            // Counted across years, so "2024-11-10至2025-02-20" gives
                            // "Nov,Dec,Jan,Feb".
                            int interval = (dateE.Year - dateS.Year) * 12 + dateE.Month - dateS.Month + 1;

                            // Each month of the span adds its monthDic abbreviation and a comma.
                            // The index expression walks forward from the start month and wraps
                            // from 12 back to 1.
                            string intervalMonth = "";
                            for (int j = 0; j < interval; j++)
                            {
                                string tmp = "";
                                if (monthDic.TryGetValue(((dateS.Month + j - 1) % 12 + 1).ToString(), out tmp))
                                {
                                    intervalMonth += tmp + ",";
                                }
                            }
                            // The trailing comma is cut off. intervalMonth stays empty only when
                            // the end month comes before the start month, which gives zero or
                            // fewer loop passes. In that case Month is not written, but both dates
                            // are still stored.
                            if (!(String.IsNullOrEmpty(intervalMonth)))
                            {
                                dataRow["Month"] = intervalMonth.Substring(0, intervalMonth.Length - 1);
                            }
                            dataRow["StartDate"] = dateS;
                            dataRow["EndDate"] = dateE;
                        }
                        else
                        {
                            dataRow["Month"] = "";
                        }
                    }
                    else
                    {
                        // A single date such as "2025-03-15" gives Month "Mar" and stores that
                        // date as both StartDate and EndDate, so a range filter treats it as a
                        // one-day span.
                        DateTime validDate;
                        if (DateTime.TryParse(i.Maturitydate, out validDate))
                        {
                            string month = "";
                            if (monthDic.TryGetValue(validDate.Month.ToString(), out month))
                            {
                                dataRow["Month"] = month;
                                dataRow["StartDate"] = validDate;
                                dataRow["EndDate"] = validDate;
                            }
                        }
                        else
                        {
                            // Not a date: "Jan,FirstQuarter" becomes "一月,一季度". Tokens are matched
                            // exactly, case-sensitive and untrimmed, so "Jan, Mar" keeps only 一月.
                            // When no token matches, the raw Maturitydate text is stored instead.
                            String[] tmpMonths = i.Maturitydate.Split(',');
                            string result = "";
                            for (int k = 0; k < tmpMonths.Length; k++)
                            {
                                string x = "";
                                if (monthUpperDic.TryGetValue(tmpMonths[k], out x))
                                {
                                    result += x + ",";
                                }
                            }
                            if (!(String.IsNullOrEmpty(result)))
                            {
                                result = result.Substring(0, result.Length - 1);
                                dataRow["Month"] = result;
                            }
                            else
                            {
                                dataRow["Month"] = i.Maturitydate;
                            }
                        }

                    }

                }
                #endregion

                #region QtyUnit
                // QtyUnit joins amount and unit, so "1.5" and "亿" give "1.5亿". NewSortQty scales
                // the amount to a plain number: 1.5 亿 is 150000000 and 3 千万 is 30000000. A Qty
                // that decimal.Parse rejects is ignored here, and NewSortQty keeps its previous
                // value.
                if (!String.IsNullOrEmpty(i.Qty))
                {
                    dataRow["QtyUnit"] = i.Qty + i.Unit;
                    try
                    {
                        if (i.Unit == "亿")
                        {
                            dataRow["NewSortQty"] = decimal.Parse(i.Qty) * 100000000;
                        }
                        if (i.Unit == "千万")
                        {
                            dataRow["NewSortQty"] = decimal.Parse(i.Qty) * 10000000;
                        }
                    }
                    catch
                    {

                    }
                }
                #endregion
                dataRow["Remark"] = i.Remark;
                dataRow["Texttopic"] = i.Texttopic;
                dataRow["Picture"] = i.Picture;
                dataRow["Opponent"] = i.Opponent;
                dataRow["Opponentbank"] = i.Opponentbank;
                dataRow["Opponentbroker"] = i.Opponentbroker;
                dataRow["Trader"] = i.Trader;
                dataRow["AcceptbankName"] = i.AcceptbankName;
                dataRow["DirectbankName"] = i.DirectbankName;
                dataRow["Speed"] = i.Speed;
                // Only a row that NewRow created is added; a row found by Id is already in the
                // table.
                if (!dtOffer.Rows.Contains(i.Id))
                {
                    dtOffer.Rows.Add(dataRow);
                }
            }
            return isExist;
        }

        /// <summary>
        /// Same keyed layout as dtOffer, except that Maturitydate is a DateTime column here, there
        /// is no Month column, and IsToExport is kept as a string column.
        /// </summary>
        private void InitOfferDetails()
        {
            try
            {
                dtOfferDetails.TableName = "BillOfferDetails";
                dtOfferDetails.Columns.Add(new DataColumn("Id", typeof(string)));
                dtOfferDetails.Columns.Add(new DataColumn("Offerid", typeof(string)));
                dtOfferDetails.Columns.Add(new DataColumn("Billid", typeof(string)));
                dtOfferDetails.Columns.Add(new DataColumn("Issuedate", typeof(string)));
                dtOfferDetails.Columns.Add(new DataColumn("Acceptbank", typeof(string)));
                dtOfferDetails.Columns.Add(new DataColumn("Directbank", typeof(string)));
                dtOfferDetails.Columns.Add(new DataColumn("Acceptbankid", typeof(string)));
                dtOfferDetails.Columns.Add(new DataColumn("Directbankid", typeof(string)));
                dtOfferDetails.Columns.Add(new DataColumn("Maturitydate", typeof(DateTime)));
                dtOfferDetails.Columns.Add(new DataColumn("Drawee", typeof(string)));
                dtOfferDetails.Columns.Add(new DataColumn("Payee", typeof(string)));
                dtOfferDetails.Columns.Add(new DataColumn("Draweeinstid", typeof(string)));
                dtOfferDetails.Columns.Add(new DataColumn("Payeeinstid", typeof(string)));
                dtOfferDetails.Columns.Add(new DataColumn("Acceptbanknum", typeof(string)));
                dtOfferDetails.Columns.Add(new DataColumn("Directbanknum", typeof(string)));
                dtOfferDetails.Columns.Add(new DataColumn("Adjust", typeof(string)));
                dtOfferDetails.Columns.Add(new DataColumn("Qty", typeof(string)));
                dtOfferDetails.Columns.Add(new DataColumn("Brokerid", typeof(string)));
                dtOfferDetails.Columns.Add(new DataColumn("Brokername", typeof(string)));
                dtOfferDetails.Columns.Add(new DataColumn("Status", typeof(string)));
                dtOfferDetails.Columns.Add(new DataColumn("Companyid", typeof(string)));
                dtOfferDetails.Columns.Add(new DataColumn("Terminal", typeof(string)));
                dtOfferDetails.Columns.Add(new DataColumn("Createtime", typeof(string)));
                dtOfferDetails.Columns.Add(new DataColumn("Updatetime", typeof(string)));
                dtOfferDetails.Columns.Add(new DataColumn("Closeby", typeof(string)));
                dtOfferDetails.Columns.Add(new DataColumn("Brokerip", typeof(string)));
                dtOfferDetails.Columns.Add(new DataColumn("Acceptbanktype", typeof(string)));
                dtOfferDetails.Columns.Add(new DataColumn("Directbanktype", typeof(string)));
                dtOfferDetails.Columns.Add(new DataColumn("IsToExport", typeof(string)));
                dtOfferDetails.PrimaryKey = new DataColumn[] { dtOfferDetails.Columns["Id"] };
                dtOfferDetails.DefaultView.Sort = "Id ASC";
                dsBill.Tables.Add(dtOfferDetails);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }

        /// <summary>
        /// Upserts a bill into dtOfferDetails by its detail Id and returns whether it already
        /// existed. Qty is stored as sent, unlike in DetailsView. A Maturitydate that does not
        /// parse leaves the column unset: DBNull on a new row, or the old date on an update.
        /// </summary>
        private bool AddRow(RalmetecBrokerBillOfferdetail i)
        {
            bool isExist = false;
            lock (dtOfferDetails.Rows.SyncRoot)
            {
                DataRow dataRow = dtOfferDetails.NewRow();
                if (dtOfferDetails.Rows.Contains(i.Id))
                {
                    isExist = true;
                    dataRow = dtOfferDetails.Rows.Find(i.Id);
                }
                dataRow["Id"] = i.Id;
                dataRow["Offerid"] = i.Offerid;
                dataRow["Billid"] = i.Billid;
                dataRow["Issuedate"] = i.Issuedate;
                dataRow["Acceptbank"] = i.Acceptbank;
                dataRow["Directbank"] = i.Directbank;
                dataRow["Acceptbankid"] = i.Acceptbankid;
                dataRow["Directbankid"] = i.Directbankid;
                DateTime validDate;
                if (DateTime.TryParse(i.Maturitydate, out validDate))
                {
                    dataRow["Maturitydate"] = Convert.ToDateTime(validDate, dtFormat);
                }
                dataRow["Drawee"] = i.Drawee;
                dataRow["Payee"] = i.Payee;
                dataRow["Draweeinstid"] = i.Draweeinstid;
                dataRow["Payeeinstid"] = i.Payeeinstid;
                dataRow["Acceptbanknum"] = i.Acceptbanknum;
                dataRow["Directbanknum"] = i.Directbanknum;
                dataRow["Adjust"] = i.Adjust;
                dataRow["Qty"] = i.Qty;
                dataRow["Brokerid"] = i.Brokerid;
                dataRow["Brokername"] = i.Brokername;
                dataRow["Status"] = i.Status;
                dataRow["Companyid"] = i.Companyid;
                dataRow["Terminal"] = i.Terminal;
                dataRow["Createtime"] = i.Createtime;
                dataRow["Updatetime"] = i.Updatetime;
                dataRow["Closeby"] = i.Closeby;
                dataRow["Brokerip"] = i.Brokerip;
                dataRow["Acceptbanktype"] = i.Acceptbanktype;
                dataRow["Directbanktype"] = i.Directbanktype;
                // This table always stores true here, whatever the bill carries. The bill's own
                // IsToExport flag goes only to DetailsView.
                dataRow["IsToExport"] = true;
                if (!dtOfferDetails.Rows.Contains(i.Id))
                {
                    dtOfferDetails.Rows.Add(dataRow);
                }
            }
            return isExist;
        }

        /// <summary>
        /// Upserts the same bill into DetailsView and adds the lookup data that detailsSql filters
        /// on. Unlike AddRow, it parses Qty with decimal.Parse, and a Qty that parse rejects makes
        /// this method throw to its caller.
        /// </summary>
        private bool AddDetailsViewRow(RalmetecBrokerBillOfferdetail i)
        {
            bool isExist = false;
            lock (DetailsView.Rows.SyncRoot)
            {
                DataRow dataRow = DetailsView.NewRow();
                if (DetailsView.Rows.Contains(i.Id))
                {
                    isExist = true;
                    dataRow = DetailsView.Rows.Find(i.Id);
                }
                dataRow["Id"] = i.Id;
                dataRow["Offerid"] = i.Offerid;
                dataRow["Billid"] = i.Billid;
                dataRow["Issuedate"] = i.Issuedate;
                dataRow["Acceptbank"] = i.Acceptbank;
                dataRow["Directbank"] = i.Directbank;
                dataRow["Acceptbankid"] = i.Acceptbankid;
                dataRow["Directbankid"] = i.Directbankid;
                DateTime validDate;
                if (DateTime.TryParse(i.Maturitydate, out validDate))
                {
                    dataRow["Maturitydate"] = Convert.ToDateTime(validDate, dtFormat);
                }
                dataRow["Drawee"] = i.Drawee;
                dataRow["Payee"] = i.Payee;
                dataRow["Draweeinstid"] = i.Draweeinstid;
                dataRow["Payeeinstid"] = i.Payeeinstid;
                dataRow["Acceptbanknum"] = i.Acceptbanknum;
                dataRow["Directbanknum"] = i.Directbanknum;
                dataRow["Adjust"] = i.Adjust;
                // Qty and QtyCal hold face value in units of ten thousand: "5000000" becomes "500"
                // as text and 500 as a decimal. detailsSql compares QtyStart and QtyEnd with
                // QtyCal, so those bounds must use the same unit.
                dataRow["Qty"] = (decimal.Parse(i.Qty) / 10000).ToString();
                dataRow["Brokerid"] = i.Brokerid;
                dataRow["Brokername"] = i.Brokername;
                dataRow["Status"] = i.Status;
                dataRow["Companyid"] = i.Companyid;
                dataRow["Terminal"] = i.Terminal;
                dataRow["Createtime"] = i.Createtime;
                dataRow["Updatetime"] = i.Updatetime;
                dataRow["Closeby"] = i.Closeby;
                dataRow["Brokerip"] = i.Brokerip;
                dataRow["IsToExport"] = i.IsToExport;

                // Each lookup selects from InstBankHandler's tables by Id and uses the first
                // match. With a blank id or no match, the lookup columns stay empty: DBNull on a
                // new row, or the old values on an update.
                if (!String.IsNullOrEmpty(i.Draweeinstid))
                {
                    DataRow[] dv = InstBankHandler.Instance.dtInst.Select(string.Format("Id = '{0}'", i.Draweeinstid));
                    if (dv.Length > 0)
                    {
                        dataRow["Instname"] = dv[0]["Instname"];
                        dataRow["InstProvince"] = dv[0]["Province"];
                        dataRow["InstCity"] = dv[0]["City"];
                    }
                }
                // AcceptHeadbankname and AcceptBanktype come from dtBank's Headbankname and Type
                // columns. detailsSql's category filters compare them with the BankType name lists
                // and with the type letters C and R.
                if (!String.IsNullOrEmpty(i.Acceptbankid))
                {
                    DataRow[] dv = InstBankHandler.Instance.dtBank.Select(string.Format("Id = '{0}'", i.Acceptbankid));
                    if (dv.Length > 0)
                    {
                        dataRow["AcceptBankname"] = dv[0]["Bankname"];
                        dataRow["AcceptHeadbankname"] = dv[0]["Headbankname"];
                        dataRow["AcceptBankProvince"] = dv[0]["Province"];
                        dataRow["AcceptBankCity"] = dv[0]["City"];
                        dataRow["AcceptBanktype"] = dv[0]["Type"];
                    }
                }
                if (!String.IsNullOrEmpty(i.Directbankid))
                {
                    DataRow[] dv = InstBankHandler.Instance.dtBank.Select(string.Format("Id = '{0}'", i.Directbankid));
                    if (dv.Length > 0)
                    {
                        dataRow["DirectBankname"] = dv[0]["Bankname"];
                        dataRow["DirectHeadbankname"] = dv[0]["Headbankname"];
                        dataRow["DirectBankProvince"] = dv[0]["Province"];
                        dataRow["DirectBankCity"] = dv[0]["City"];
                        dataRow["DirectBanktype"] = dv[0]["Type"];
                    }
                }

                dataRow["QtyCal"] = decimal.Parse(i.Qty) / 10000;
                dataRow["Profit"] = i.Profit;
                dataRow["Subscribe"] = i.Subscribe;
                dataRow["Pay"] = i.Pay;
                if (!DetailsView.Rows.Contains(i.Id))
                {
                    DetailsView.Rows.Add(dataRow);
                }
            }
            return isExist;
        }

        /// <summary>
        /// Reloads every offer page by page, but only when the service's total differs from the
        /// number of rows already held. A first request with pageSize 1 is made only to read
        /// totalSize. Equal counts are treated as in step even if the contents differ, and a total
        /// of 0 leaves the tables untouched instead of emptying them.
        /// </summary>
        public void SyncOffer()
        {
            try
            {
                string dt = DateTime.Now.ToString("yyyy-MM-dd");
                // Only a reply with code "0000" is used; any other code, or a null reply, ends the
                // method with the tables unchanged.
                req.pageNum = 1;
                req.pageSize = 1;
                SearchOfferReply offerReply = BillCEDASvr.Instance.SearchOffer(req);

                if (offerReply != null && "0000".Equals(offerReply.Code))
                {
                    maxCount = offerReply.totalSize;
                    if (maxCount > 0 && maxCount != dtOffer.Rows.Count)
                    {
                        // Both tables are emptied before the pages load, so an offer the service
                        // no longer returns does not remain in them. DetailsView is not cleared
                        // here.
                        ClearDataTable(dtOffer);
                        ClearDataTable(dtOfferDetails);



                        // Ceiling division: 450 offers with PageSize 200 give 450 / 200 = 2, plus
                        // 1 for the remainder of 50, so pages 1 to 3 are requested. A total of 400
                        // gives exactly 2 pages.
                        pageNum = maxCount % PageSize == 0 ? maxCount / PageSize : (maxCount / PageSize) + 1;

                        for (int i = 0; i < pageNum; i++)
                        {
                            req.pageNum = i + 1;
                            req.pageSize = PageSize;
                            SearchOfferReply offerReply2 = BillCEDASvr.Instance.SearchOffer(req);
                            if (offerReply2 != null && offerReply2.Data != null && offerReply2.Data.Count > 0)
                            {
                                foreach (RalmetecBrokerBillOffer i1 in offerReply2.Data)
                                {
                                    // Side codes become sideDic labels before the row is stored. A
                                    // code with no entry in the map is kept as it is.
                                    if (!String.IsNullOrEmpty(i1.Side))
                                    {
                                        foreach (var item in sideDic)
                                        {
                                            if (item.Key.Equals(i1.Side))
                                            {
                                                i1.Side = item.Value;
                                                break;
                                            }

                                        }
                                    }
                                    AddRow(i1);
                                    if (i1.OfferDetails != null && i1.OfferDetails.Count > 0)
                                    {
                                        // Only bills with a non-empty Id that regNum does not
                                        // match and a non-empty Qty are stored, and each goes into
                                        // both dtOfferDetails and DetailsView.
                                        foreach (RalmetecBrokerBillOfferdetail i2 in i1.OfferDetails.Where(t => !string.IsNullOrEmpty(t.Id) && !regNum.IsMatch(t.Id) && !string.IsNullOrEmpty(t.Qty)))
                                        {
                                            AddRow(i2);
                                            AddDetailsViewRow(i2);
                                        }
                                    }
                                }
                            }
                        }

                    }

                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Returns the open offers (Status '0') of dtOffer that meet every condition that is set,
        /// as rows imported into a clone, so callers can change the result without touching the
        /// cache. Unset conditions add nothing. condition.Broker must not be null, because its
        /// quotes are stripped before any other check.
        /// </summary>
        public DataTable searchBillOffer(searchOfferPo condition)
        {
            DataTable offerTable = dtOffer.Clone();

            //经纪商名字中的单引号进行替换
            condition.Broker = condition.Broker.Replace("'", "");
            lock (dtOffer.Rows.SyncRoot)
            {
                string sql = "";

                // Side is put into an in list as it is, so it must already be a quoted,
                // comma-separated list of sideDic labels, such as 'Bid','Ofr'.
                if (!string.IsNullOrEmpty(condition.Side))
                {
                    sql = string.Format("Side in ({0})", condition.Side);
                }

                if (condition.priority)
                {
                    if (!String.IsNullOrEmpty(sql))
                    {
                        sql = sql + string.Format(" and Priority = '1'");
                    }
                    else
                    {
                        sql = string.Format("Priority = '1'");
                    }
                }

                // mybroker keeps only offers whose brokerid equals the logged-in user's UserId.
                if (condition.mybroker)
                {
                    if (!String.IsNullOrEmpty(sql))
                    {
                        sql = sql + string.Format(" and brokerid = '" + LocalEnv.UserInfo.UserId + "'");
                    }
                    else
                    {
                        sql = string.Format("brokerid = '" + LocalEnv.UserInfo.UserId + "'");
                    }
                }

                // Quotingbank and Broker are partial, contains-style matches on Bankcode and
                // Brokername.
                if (!string.IsNullOrEmpty(condition.Quotingbank))
                {
                    if (!string.IsNullOrEmpty(sql))
                    {
                        sql = sql + string.Format(" and Bankcode like'%{0}%'", condition.Quotingbank);
                    }
                    else
                    {
                        sql = string.Format("Bankcode like'%{0}%'", condition.Quotingbank);
                    }
                }

                if (!string.IsNullOrEmpty(condition.Broker))
                {
                    if (!string.IsNullOrEmpty(sql))
                    {
                        sql = sql + string.Format(" and Brokername like'%{0}%'", condition.Broker);
                    }
                    else
                    {
                        sql = string.Format("Brokername like'%{0}%'", condition.Broker);
                    }
                }

                // Month and maturity conditions come as two parallel comma lists, paired by
                // position. Maturitydate "a,b" with Maturitydate2 "x,y" gives (Month like '%a%'
                // and Maturitydate like '%x%') or (Month like '%b%' and Maturitydate like '%y%').
                // Maturitydate2 needs at least as many items as Maturitydate, or the index runs
                // past its end. The value "all" turns the clause off.
                if (!string.IsNullOrEmpty(condition.Maturitydate) && !string.IsNullOrEmpty(condition.Maturitydate2)
                    && !condition.Maturitydate.Equals("all"))
                {
                    string[] sqlDate = condition.Maturitydate.Split(',');
                    string[] sqlDate2 = condition.Maturitydate2.Split(',');
                    string tmpStr = "";
                    for (int i = 0; i < sqlDate.Length; i++)
                    {
                        if (!string.IsNullOrEmpty(tmpStr))
                        {
                            tmpStr = tmpStr + " or " + string.Format("(Month like '%{0}%' and Maturitydate like '%{1}%')",
                                sqlDate[i], sqlDate2[i]);
                        }
                        else
                        {
                            tmpStr = string.Format("(Month like '%{0}%' and Maturitydate like '%{1}%')", sqlDate[i], sqlDate2[i]);
                        }
                    }
                    if (!string.IsNullOrEmpty(tmpStr))
                    {
                        if (!string.IsNullOrEmpty(sql))
                        {
                            sql = string.Format(" {0} and ({1}) ", sql, tmpStr);
                        }
                        else
                        {
                            sql = string.Format(" ({1}) ", sql, tmpStr);
                        }
                    }
                }
                // A date range keeps offers whose Month mentions any month of the range and whose
                // StartDate or EndDate falls inside the range. For StartDate 2025-01-20 and
                // EndDate 2025-03-05, interval is 3 and the month terms are Jan, Feb and Mar.
                if (condition.StartDate != null && condition.EndDate != null)
                {
                    string tmpSql = "";
                    DateTime begin = condition.StartDate.Value;
                    DateTime end = condition.EndDate.Value;
                    int interval = (end.Year - begin.Year) * 12 + end.Month - begin.Month + 1; //month interval, across years
                    for (int i = 0; i < interval; i++)
                    {
                        string tmp = "";
                        // The month index starts from StartDate, and tmp is its monthDic
                        // abbreviation, the same text AddRow wrote into Month.
                        if (monthDic.TryGetValue(((condition.StartDate.Value.Month + i - 1) % 12 + 1).ToString(), out tmp))
                        {
                            if (i == 0)
                            {
                                if (!string.IsNullOrEmpty(tmpSql))
                                {
                                    tmpSql = tmpSql + " and " + string.Format("Month like '%{0}%'", tmp);
                                }
                                else
                                {
                                    tmpSql = string.Format("Month like '%{0}%'", tmp);
                                }

                                continue;
                            }
                            if (!string.IsNullOrEmpty(tmpSql))
                            {
                                tmpSql = tmpSql + " or " + string.Format("Month like '%{0}%'", tmp);
                            }
                            else
                            {
                                tmpSql = string.Format("Month like '%{0}%'", tmp);
                            }
                        }
                    }
                    if (!string.IsNullOrEmpty(tmpSql))
                    { tmpSql = string.Format("({0})", tmpSql); }
                    if (!string.IsNullOrEmpty(tmpSql))
                    {
                        // Rows whose Maturitydate gave no dates, such as period tokens like
                        // "FirstQuarter", have a null StartDate and EndDate, so they always pass
                        // this date part.
                        tmpSql = tmpSql + " and " + string.Format("((StartDate >= '{0}' and  StartDate<= '{1}') or (EndDate >= '{0}' and EndDate <= '{1}') or (StartDate is null ) or (EndDate is null))",
                            condition.StartDate, condition.EndDate);
                    }
                    else
                    {
                        // This branch is reached only when interval is 0 or less, meaning the end
                        // lies in an earlier month than the start. Every month from 1 to 12 has a
                        // monthDic key, so any positive interval produces month terms, and here
                        // only the date comparison remains.
                        tmpSql = tmpSql + string.Format("(StartDate  >= '{0}' and  StartDate<= '{1}') or (EndDate >= '{0}' and EndDate <= '{1}') or (StartDate is null) or (EndDate is null)",
                            condition.StartDate, condition.EndDate);
                    }

                    if (!string.IsNullOrEmpty(sql))
                    {
                        if (!string.IsNullOrEmpty(tmpSql))
                        {
                            sql = string.Format("{0} and ({1})", sql, tmpSql);
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(tmpSql))
                        {
                            sql = string.Format("{0}", tmpSql);
                        }
                    }
                }

                // Each entry of the Acceptbank array becomes a like term, and the terms are joined
                // with or inside one parenthesised group. The " and " prefix is used only when sql
                // already holds a condition.
                if (!String.IsNullOrEmpty(sql) && condition.Acceptbank != null)
                {
                    string tmpSql = " and (";
                    for (int i = 0; i < condition.Acceptbank.Length; i++)
                    {
                        string tmpStr = condition.Acceptbank[i];
                        if (!String.IsNullOrEmpty(tmpStr))
                        {
                            if (i == 0)
                            {
                                tmpSql += string.Format(" Acceptbank like '%{0}%'", tmpStr);
                            }
                            else
                            {
                                tmpSql += string.Format(" or Acceptbank like '%{0}%'", tmpStr);
                            }
                        }
                    }

                    // Contains here is the LINQ test on the array, so only an element exactly
                    // equal to "I，F" turns on the match for null or empty Acceptbank.
                    if (condition.Acceptbank.Contains("I，F"))
                    {
                        tmpSql += " or Acceptbank is null or Acceptbank='')";
                    }
                    else
                    {
                        tmpSql += " )";
                    }
                    sql += tmpSql;

                }
                else
                {
                    if (condition.Acceptbank != null)
                    {
                        string tmpSql = " (";
                        for (int i = 0; i < condition.Acceptbank.Length; i++)
                        {
                            string tmpStr = condition.Acceptbank[i];
                            if (!String.IsNullOrEmpty(tmpStr))
                            {
                                if (i == 0)
                                {
                                    tmpSql += string.Format(" Acceptbank like '%{0}%'", tmpStr);
                                }
                                else
                                {
                                    tmpSql += string.Format(" or Acceptbank like '%{0}%'", tmpStr);
                                }
                            }
                        }
                        if (condition.Acceptbank.Contains("I，F"))
                        {
                            tmpSql += " or Acceptbank is null or Acceptbank='')";
                        }
                        else
                        {
                            tmpSql += " )";
                        }
                        sql += tmpSql;
                    }
                }
                // Directbank is built the same way as Acceptbank, and its empty-field match again
                // depends on an element equal to "I，F".
                if (!String.IsNullOrEmpty(sql) && condition.Directbank != null)
                {
                    string tmpSql = " and (";
                    for (int i = 0; i < condition.Directbank.Length; i++)
                    {
                        string tmpStr = condition.Directbank[i];
                        if (!String.IsNullOrEmpty(tmpStr))
                        {
                            if (i == 0)
                            {
                                tmpSql += string.Format(" Directbank like '%{0}%'", tmpStr);
                            }
                            else
                            {
                                tmpSql += string.Format(" or Directbank like '%{0}%'", tmpStr);
                            }
                        }
                    }
                    if (condition.Directbank.Contains("I，F"))
                    {
                        tmpSql += " or Directbank is null or Directbank='')";
                    }
                    else
                    {
                        tmpSql += " )";
                    }
                    sql += tmpSql;
                }
                else
                {
                    if (condition.Directbank != null)
                    {
                        string tmpSql = " (";
                        for (int i = 0; i < condition.Directbank.Length; i++)
                        {
                            string tmpStr = condition.Directbank[i];
                            if (!String.IsNullOrEmpty(tmpStr))
                            {
                                if (i == 0)
                                {
                                    tmpSql += string.Format("Directbank like '%{0}%'", tmpStr);
                                }
                                else
                                {
                                    tmpSql += string.Format(" or Directbank like '%{0}%'", tmpStr);
                                }
                            }
                        }
                        if (condition.Directbank.Contains("I，F"))
                        {
                            tmpSql += " or Directbank is null or Directbank='')";
                        }
                        else
                        {
                            tmpSql += " )";
                        }
                        sql += tmpSql;
                    }
                }

                // The filter text is logged before it is used. Both branches return only Status
                // '0' rows, and with no conditions every such row is returned.
                if (!string.IsNullOrEmpty(sql))
                {
                    LogHelper.Info(sql);
                    // The status test is appended to the end of the assembled filter.
                    DataRow[] dataRows = dtOffer.Select(sql + " and Status='0'");
                    foreach (var item in dataRows)
                    {
                        offerTable.ImportRow(item);
                    }
                }
                else
                {
                    DataRow[] dataRows = dtOffer.Select("Status = '0'");
                    foreach (var item in dataRows)
                    {
                        offerTable.ImportRow(item);
                    }
                }
            }
            return offerTable;
        }

        private void QueryCity()
        {
            CityReq req = new CityReq();
            req.name = "本钢板材股份有限公司";
            req.type = "2";
            req.terminal = "java测试";
            CityReply res = BillCEDASvr.Instance.searchCity(req);
            if (res != null)
            {
                if ("0000".Equals(res.Code))
                {
                }
            }
        }

        /// <summary>
        /// Only the rows are removed, while the columns, primary key and sort stay, so AddRow can
        /// refill the table at once. Errors are logged, not thrown, and the caller carries on.
        /// </summary>
        private void ClearDataTable(DataTable dt)
        {
            try
            {
                dt.Rows.Clear();
            }
            catch (Exception ex)
            {
                LogHelper.Error("ClearDataTable exception:" + ex.Message);
            }
        }

        /// <summary>
        /// Empties all three tables, including DetailsView, which SyncOffer leaves alone.
        /// DataTable.Clear keeps each table's schema.
        /// </summary>
        public void ClearOffer()
        {

            try
            {
                dtOffer.Clear();
                dtOfferDetails.Clear();
                DetailsView.Clear();
            }
            catch (Exception ex)
            {
                LogHelper.Error("ClearDataTable exception:" + ex.Message);
            }
        }

        /// <summary>
        /// Entry point for pushed offers. A null message is logged and ignored, and any exception
        /// from ProcessOffer or its event subscribers is logged here.
        /// </summary>
        private void Instance_SubScribeOffer(RalmetecBrokerBillOffer po)
        {
            try
            {
                if (po == null)
                {
                    LogHelper.Info("offer is not null");
                    return;
                }
                ProcessOffer(po, false);
            }
            catch (Exception ex)
            {
                LogHelper.Error("Process offer error," + ex.Message, ex);
            }
        }

        /// <summary>
        /// A null list is logged and the previous headBankInfoList stays in place.
        /// </summary>
        private void Instance_HeadBank(List<HeadBankInfo> info)
        {
            try
            {
                if (info == null)
                {
                    LogHelper.Info("HeadBankinfo is not null");
                    return;
                }
                headBankInfoList = info;
            }
            catch (Exception ex)
            {
                LogHelper.Error("Process offer error," + ex.Message, ex);
            }
        }

        /// <summary>
        /// Applies one pushed offer to the cache and then notifies listeners, raising OnBillOffer
        /// before OnOffer.
        /// </summary>
        private void ProcessOffer(RalmetecBrokerBillOffer po, bool v)
        {
            // Everything below works on the object returned by Copy, not on po, so rewriting Side
            // changes only that object.
            RalmetecBrokerBillOffer offerP = Copy(po);
            if (!string.IsNullOrEmpty(offerP.Side))
            {
                foreach (var item in sideDic)
                {
                    if (item.Key.Equals(offerP.Side))
                    {
                        offerP.Side = item.Value;
                        break;
                    }
                }
            }
            // The offer row and then its valid bills are upserted, with the same bill filter
            // SyncOffer uses.
            AddRow(offerP);
            if (offerP.OfferDetails != null && offerP.OfferDetails.Count > 0)
            {
                foreach (RalmetecBrokerBillOfferdetail i2 in offerP.OfferDetails.Where(t => !string.IsNullOrEmpty(t.Id) && !regNum.IsMatch(t.Id) && !string.IsNullOrEmpty(t.Qty)))
                {
                    AddRow(i2);
                    AddDetailsViewRow(i2);
                }
            }

            // DelReservation receives the offer with all of its bills, not only those stored
            // above, and acts on the bills whose Status is not "0".
            if (offerP.OfferDetails != null && offerP.OfferDetails.Count > 0)
            {
                DelReservation(offerP);
            }

            // OnBillOffer gets the processed offer; OnOffer gets the whole dtOffer, not just the
            // row that changed.
            OnBillOffer?.Invoke(offerP);
            OnOffer?.Invoke(dtOffer);
        }


        /// <summary>
        /// Removes from the XML file at Consts.Xmlpath every bill of this offer whose status is not
        /// "0". The file layout read here is root, then group nodes, then RalmetecBrokerBillOffer
        /// nodes with an Id, then OfferDetails nodes with a Billid. An offer node left with no
        /// OfferDetails is removed, and a group left with no offers is removed too. Any failure is
        /// logged and the file is left unsaved.
        /// </summary>
        private void DelReservation(RalmetecBrokerBillOffer offer)
        {
            try
            {
                // Path.Combine with a single argument returns it unchanged. doc.Load throws when
                // the file does not exist, and the catch then ends the method without saving.
                string xmlPf = Path.Combine(Consts.Xmlpath);
                XmlDocument doc = new XmlDocument();
                doc.Load(xmlPf);
                XmlElement rootNode = doc.DocumentElement;
                // A copy of the group list, so removing an emptied group does not end the loop.
                foreach (XmlNode xmll in rootNode.ChildNodes.Cast<XmlNode>().ToList())
                {
                    // The bills to remove are the same for every group. When the offer has none,
                    // every group is skipped and the file is saved unchanged.
                    List<RalmetecBrokerBillOfferdetail> offerDetailList = offer.OfferDetails.Where(x => x.Status != "0").ToList();
                    if (offerDetailList == null || offerDetailList.Count == 0)
                    {
                        continue;
                    }
                    ObservableCollection<RalmetecBrokerBillOfferdetail> delOfferDetailList = new ObservableCollection<RalmetecBrokerBillOfferdetail>();
                    foreach (RalmetecBrokerBillOfferdetail offerDetail in offerDetailList)
                    {
                        RalmetecBrokerBillOfferdetail delDetail = new RalmetecBrokerBillOfferdetail();
                        delDetail.Billid = offerDetail.Billid;
                        delOfferDetailList.Add(delDetail);
                        foreach (XmlNode xmlNode in xmll.SelectNodes("RalmetecBrokerBillOffer"))
                        {
                            // An offer node matches either the incoming offer's Id or the bill's
                            // Dealofferid. For each bill, only the first matching node in the
                            // group is edited.
                            if (xmlNode.SelectSingleNode("Id").InnerText == offer.Id || xmlNode.SelectSingleNode("Id").InnerText == offerDetail.Dealofferid)
                            {
                                foreach (XmlNode node1 in xmlNode.SelectNodes("OfferDetails"))
                                {
                                    if (node1.SelectSingleNode("Billid").InnerText == offerDetail.Billid)
                                    {
                                        xmlNode.RemoveChild(node1);
                                        break;
                                    }
                                }
                                // If the node still holds bills, the search stops here; otherwise
                                // the now-empty offer node is dropped. Either way the loop ends
                                // right after the change, so the node list it walks is not read
                                // again.
                                if (xmlNode.SelectNodes("OfferDetails").Count != 0)
                                {
                                    break;
                                }

                                xmll.RemoveChild(xmlNode);
                                break;
                            }
                        }
                    }
                    if (xmll.SelectNodes("RalmetecBrokerBillOffer").Count == 0)
                    {
                        rootNode.RemoveChild(xmll);
                    }
                }
                // The document is saved even when nothing matched.
                doc.Save(xmlPf);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }

        /// <summary>
        /// Reserves the ticked bills (IsToExport) of the offers for the bid: they go into the XML
        /// file at Consts.Xmlpath in the layout that MyReservationWin reads and DelReservation
        /// edits, that is one group node per bid with its BidId first, then a
        /// RalmetecBrokerBillOffer node per offer and an OfferDetails node per bill. A bill already
        /// reserved is kept once. Any failure is logged.
        /// </summary>
        public void AddReservation(string bidId, IEnumerable<RalmetecBrokerBillOffer> offers)
        {
            try
            {
                string xmlPf = Path.Combine(Consts.Xmlpath);
                // A missing file starts a new document whose root is Reservations, while an
                // existing file keeps its own root.
                XDocument doc = File.Exists(xmlPf) ? XDocument.Load(xmlPf) : new XDocument(new XElement("Reservations"));
                // The explicit string cast of Element gives null for a group without a BidId, so
                // such groups never match and no exception is thrown.
                XElement bid = doc.Root.Elements().FirstOrDefault(x => (string)x.Element("BidId") == bidId);
                if (bid == null)
                {
                    bid = new XElement("Bid", new XElement("BidId", bidId));
                    doc.Root.Add(bid);
                }
                // Offers with a null OfferDetails list are skipped. node is looked up once per
                // offer and created only on the first ticked bill, so an offer with nothing ticked
                // leaves no empty node.
                foreach (RalmetecBrokerBillOffer offer in offers.Where(o => o.OfferDetails != null))
                {
                    XElement node = bid.Elements("RalmetecBrokerBillOffer").FirstOrDefault(x => (string)x.Element("Id") == offer.Id);
                    foreach (RalmetecBrokerBillOfferdetail detail in offer.OfferDetails.Where(x => x.IsToExport))
                    {
                        if (node == null)
                        {
                            node = new XElement("RalmetecBrokerBillOffer", new XElement("Id", offer.Id), new XElement("Acceptbank", offer.Acceptbank),
                                new XElement("Directbank", offer.Directbank), new XElement("Maturitydate", offer.Maturitydate), new XElement("QtyUnit", offer.QtyUnit),
                                new XElement("PriceNum", offer.PriceNum), new XElement("Brokername", offer.Brokername), new XElement("Bankcode", offer.Bankcode),
                                new XElement("Remark", offer.Remark));
                            bid.Add(node);
                        }
                        // A Billid already under this offer node is not added again, so repeating
                        // the same call leaves the file as it was.
                        if (!node.Elements("OfferDetails").Any(x => (string)x.Element("Billid") == detail.Billid))
                        {
                            node.Add(new XElement("OfferDetails", new XElement("Billid", detail.Billid), new XElement("Issuedate", detail.Issuedate),
                                new XElement("Maturitydate", detail.Maturitydate), new XElement("QtyNum", detail.QtyNum), new XElement("Drawee", detail.Drawee),
                                new XElement("Acceptbank", detail.Acceptbank), new XElement("Directbank", detail.Directbank), new XElement("Adjust", detail.Adjust),
                                new XElement("Acceptbanknum", detail.Acceptbanknum), new XElement("Directbanknum", detail.Directbanknum)));
                        }
                    }
                }
                // A group that ends up with no offer nodes is removed before saving, so a call
                // with nothing ticked adds no empty group.
                if (!bid.Elements("RalmetecBrokerBillOffer").Any())
                {
                    bid.Remove();
                }
                // Creates the file's folder when it is missing, so the first save has somewhere to
                // write.
                Directory.CreateDirectory(Path.GetDirectoryName(xmlPf));
                doc.Save(xmlPf);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }

        /// <summary>
        /// Round trip through MsgHelper's serializer and deserializer; the handlers then edit the
        /// returned object rather than the argument.
        /// </summary>
        private T Copy<T>(T a)
        {
            return Ats.Foundation.Message.MsgHelper.Deserialize<T>(Ats.Foundation.Message.MsgHelper.Serializer(a));
        }

        /// <summary>
        /// Stores the raw import setting, hands the message to BillSystemParasManage, refreshes the
        /// upload and download URLs when billHttpPort is set, then merges the import aliases. A
        /// blank port keeps the previous URLs, which are null until a port arrives. Parse errors in
        /// the import setting are logged here, and OnSystemParameter is then not raised for that
        /// message.
        /// </summary>
        private void Instance_OnSystemParameter(BillSystemParameter po)
        {
            try
            {
                if (po == null)
                {
                    LogHelper.Info("offer is not null");
                    return;
                }
                paramVlaue = po.excelImportSetting;
                BillSystemParasManage.Instance().ProcessSystemParameter(po);
                if (!string.IsNullOrWhiteSpace(po.billHttpPort))
                {
                    BillHttpUrl = HttpHeader + LocalEnv.ServerInfo.Host + ":" + po.billHttpPort + UploadAction;
                    BillHttpDownLoadUrl = HttpHeader + LocalEnv.ServerInfo.Host + ":" + po.billHttpPort + DownLoadAction;
                }
                ProcessSystemParameter(po, false);
            }
            catch (Exception ex)
            {
                LogHelper.Error("Process Order error," + ex.Message, ex);
            }
        }

        public string BillHttpDownLoadUrl { get; set; }

        /// <summary>
        /// Merges header aliases from excelImportSetting into excelPo and raises OnSystemParameter.
        /// The setting is a JSON object keyed by import field name. Each value must be a JSON array
        /// of header texts, or a string that holds one, because it is turned back into text and
        /// parsed again as a JArray. For example, {"Qty":["票面金额","金额"]} adds both texts to QtyDic
        /// with the value "Qty".
        /// </summary>
        private void ProcessSystemParameter(BillSystemParameter po, bool v)
        {
            BillSystemParameter parameterP = Copy(po);
            #region 初始化表头信息字段
            if (!string.IsNullOrEmpty(parameterP.excelImportSetting))
            {
                // The cast fails when the setting is valid JSON but not an object. The exception
                // then goes to Instance_OnSystemParameter, which logs it.
                JObject importSetting = (JObject)JsonConvert.DeserializeObject(parameterP.excelImportSetting);
                if (importSetting["Billid"] != null && !string.IsNullOrEmpty(importSetting["Billid"].ToString()))
                {
                    JArray ShowFieldsJaObjArray = (JArray)JsonConvert.DeserializeObject(importSetting["Billid"].ToString());
                    foreach (JToken item in ShowFieldsJaObjArray)
                    {
                        // Empty texts and texts already present are skipped, so repeated messages
                        // do not make Dictionary.Add throw, and nothing is ever removed. Every
                        // field below follows this same pattern with its own dictionary.
                        if (!string.IsNullOrEmpty(item.ToString()) && !excelPo.BillidDic.Keys.Contains(item.ToString()))
                        {
                            excelPo.BillidDic.Add(item.ToString(), "Billid");
                        }
                    }
                }
                if (importSetting["Issuedate"] != null && !string.IsNullOrEmpty(importSetting["Issuedate"].ToString()))
                {
                    JArray ShowFieldsJaObjArray = (JArray)JsonConvert.DeserializeObject(importSetting["Issuedate"].ToString());
                    foreach (JToken item in ShowFieldsJaObjArray)
                    {
                        if (!string.IsNullOrEmpty(item.ToString()) && !excelPo.IssuedateDic.Keys.Contains(item.ToString()))
                        {
                            excelPo.IssuedateDic.Add(item.ToString(), "Issuedate");
                        }
                    }
                }

                if (importSetting["Maturitydate"] != null && !string.IsNullOrEmpty(importSetting["Maturitydate"].ToString()))
                {
                    JArray ShowFieldsJaObjArray = (JArray)JsonConvert.DeserializeObject(importSetting["Maturitydate"].ToString());
                    foreach (JToken item in ShowFieldsJaObjArray)
                    {
                        if (!string.IsNullOrEmpty(item.ToString()) && !excelPo.MaturitydateDic.Keys.Contains(item.ToString()))
                        {
                            excelPo.MaturitydateDic.Add(item.ToString(), "Maturitydate");
                        }
                    }
                }

                if (importSetting["Qty"] != null && !string.IsNullOrEmpty(importSetting["Qty"].ToString()))
                {
                    JArray ShowFieldsJaObjArray = (JArray)JsonConvert.DeserializeObject(importSetting["Qty"].ToString());
                    foreach (JToken item in ShowFieldsJaObjArray)
                    {
                        if (!string.IsNullOrEmpty(item.ToString()) && !excelPo.QtyDic.Keys.Contains(item.ToString()))
                        {
                            excelPo.QtyDic.Add(item.ToString(), "Qty");
                        }
                    }
                }

                if (importSetting["Drawee"] != null && !string.IsNullOrEmpty(importSetting["Drawee"].ToString()))
                {
                    JArray ShowFieldsJaObjArray = (JArray)JsonConvert.DeserializeObject(importSetting["Drawee"].ToString());
                    foreach (JToken item in ShowFieldsJaObjArray)
                    {
                        if (!string.IsNullOrEmpty(item.ToString()) && !excelPo.DraweeDic.Keys.Contains(item.ToString()))
                        {
                            excelPo.DraweeDic.Add(item.ToString(), "Drawee");
                        }
                    }
                }

                if (importSetting["Draweeinstid"] != null && !string.IsNullOrEmpty(importSetting["Draweeinstid"].ToString()))
                {
                    JArray ShowFieldsJaObjArray = (JArray)JsonConvert.DeserializeObject(importSetting["Draweeinstid"].ToString());
                    foreach (JToken item in ShowFieldsJaObjArray)
                    {
                        if (!string.IsNullOrEmpty(item.ToString()) && !excelPo.DraweeinstidDic.Keys.Contains(item.ToString()))
                        {
                            excelPo.DraweeinstidDic.Add(item.ToString(), "Draweeinstid");
                        }
                    }
                }
                if (importSetting["Payee"] != null && !string.IsNullOrEmpty(importSetting["Payee"].ToString()))
                {
                    JArray ShowFieldsJaObjArray = (JArray)JsonConvert.DeserializeObject(importSetting["Payee"].ToString());
                    foreach (JToken item in ShowFieldsJaObjArray)
                    {
                        if (!string.IsNullOrEmpty(item.ToString()) && !excelPo.PayeeDic.Keys.Contains(item.ToString()))
                        {
                            excelPo.PayeeDic.Add(item.ToString(), "Payee");
                        }
                    }
                }
                if (importSetting["Payeeinstid"] != null && !string.IsNullOrEmpty(importSetting["Payeeinstid"].ToString()))
                {
                    JArray ShowFieldsJaObjArray = (JArray)JsonConvert.DeserializeObject(importSetting["Payeeinstid"].ToString());
                    foreach (JToken item in ShowFieldsJaObjArray)
                    {
                        if (!string.IsNullOrEmpty(item.ToString()) && !excelPo.PayeeinstidDic.Keys.Contains(item.ToString()))
                        {
                            excelPo.PayeeinstidDic.Add(item.ToString(), "Payeeinstid");
                        }
                    }
                }
                if (importSetting["Acceptbank"] != null && !string.IsNullOrEmpty(importSetting["Acceptbank"].ToString()))
                {
                    JArray ShowFieldsJaObjArray = (JArray)JsonConvert.DeserializeObject(importSetting["Acceptbank"].ToString());
                    foreach (JToken item in ShowFieldsJaObjArray)
                    {
                        if (!string.IsNullOrEmpty(item.ToString()) && !excelPo.AcceptbankDic.Keys.Contains(item.ToString()))
                        {
                            excelPo.AcceptbankDic.Add(item.ToString(), "Acceptbank");
                        }
                    }
                }

                if (importSetting["Acceptbanknum"] != null && !string.IsNullOrEmpty(importSetting["Acceptbanknum"].ToString()))
                {
                    JArray ShowFieldsJaObjArray = (JArray)JsonConvert.DeserializeObject(importSetting["Acceptbanknum"].ToString());
                    foreach (JToken item in ShowFieldsJaObjArray)
                    {
                        if (!string.IsNullOrEmpty(item.ToString()) && !excelPo.AcceptbanknumDic.Keys.Contains(item.ToString()))
                        {
                            excelPo.AcceptbanknumDic.Add(item.ToString(), "Acceptbanknum");
                        }
                    }
                }

                if (importSetting["Directbank"] != null && !string.IsNullOrEmpty(importSetting["Directbank"].ToString()))
                {
                    JArray ShowFieldsJaObjArray = (JArray)JsonConvert.DeserializeObject(importSetting["Directbank"].ToString());
                    foreach (JToken item in ShowFieldsJaObjArray)
                    {
                        if (!string.IsNullOrEmpty(item.ToString()) && !excelPo.DirectbankDic.Keys.Contains(item.ToString()))
                        {
                            excelPo.DirectbankDic.Add(item.ToString(), "Directbank");
                        }
                    }
                }

                if (importSetting["Directbanknum"] != null && !string.IsNullOrEmpty(importSetting["Directbanknum"].ToString()))
                {
                    JArray ShowFieldsJaObjArray = (JArray)JsonConvert.DeserializeObject(importSetting["Directbanknum"].ToString());
                    foreach (JToken item in ShowFieldsJaObjArray)
                    {
                        if (!string.IsNullOrEmpty(item.ToString()) && !excelPo.DirectbanknumDic.Keys.Contains(item.ToString()))
                        {
                            excelPo.DirectbanknumDic.Add(item.ToString(), "Directbanknum");
                        }
                    }
                }
                if (importSetting["Adjust"] != null && !string.IsNullOrEmpty(importSetting["Adjust"].ToString()))
                {
                    JArray ShowFieldsJaObjArray = (JArray)JsonConvert.DeserializeObject(importSetting["Adjust"].ToString());
                    foreach (JToken item in ShowFieldsJaObjArray)
                    {
                        if (!string.IsNullOrEmpty(item.ToString()) && !excelPo.AdjustDic.Keys.Contains(item.ToString()))
                        {
                            excelPo.AdjustDic.Add(item.ToString(), "Adjust");
                        }
                    }
                }
            }
            #endregion

            // Raised even when excelImportSetting is empty, with excelPo unchanged.
            OnSystemParameter?.Invoke(excelPo);
        }

        //对记录进行分组，用是否存在于表中进行判断，排除已经删除的记录
        public bool QueryTransDetailsIsExist(string billid, string status)
        {
            // Returns true when at least one bill row in dtOfferDetails has this Billid and this
            // Status. Both values are placed between quotes in the filter text, and the filter is
            // logged first.
            lock (dtOfferDetails.Rows.SyncRoot)
            {
                string sd = string.Format("Billid = '{0}' and Status = '{1}'", billid, status);
                LogHelper.Info("QueryOfferDetailsIsExist sql: " + sd);
                DataRow[] z = dtOfferDetails.Select(string.Format(sd));
                if (z != null && z.Length > 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Filters DetailsView with the text from detailsSql and returns the matches in a clone. An
        /// empty filter makes Select return every row.
        /// </summary>
        public DataTable QueryOfferDetails(searchOfferDetailsPo searchPo)
        {
            DataTable dtDetails = new DataTable();
            lock (DetailsView.Rows)
            {
                string sqlStr = "";
                sqlStr = detailsSql(searchPo);
                LogHelper.Info("Query DetailsView sql = " + sqlStr);
                DataRow[] d = DetailsView.Select(sqlStr);
                dtDetails = DetailsView.Clone();
                foreach (DataRow i in d)
                {
                    dtDetails.ImportRow(i);
                }
            }
            return dtDetails;
        }

        /// <summary>
        /// status is a filter fragment, not a bare value, for example "Status = '0'", and it is
        /// joined with and Detailsflag = '1'. A blank or whitespace status selects every row whose
        /// Detailsflag is '1'. The filter text is also written to the console.
        /// </summary>
        public DataTable QueryOffer(string status)
        {
            DataTable dt = dtOffer.Clone();
            lock (dtOffer.Rows.SyncRoot)
            {
                string sd = string.Format("{0} and Detailsflag = '1'", status);
                System.Console.WriteLine(sd);
                DataRow[] dd = null;
                if (!String.IsNullOrWhiteSpace(status))
                {
                    dd = dtOffer.Select(sd);
                }
                else
                {
                    dd = dtOffer.Select(string.Format("Detailsflag = '1'"));
                }


                foreach (DataRow i in dd)
                {
                    dt.ImportRow(i);
                }
            }
            return dt;
        }

        /// <summary>
        /// Returns copies of one offer's bill rows that have the given status. Both values are
        /// placed between quotes in the filter.
        /// </summary>
        public DataTable QueryDetails(string offerid, string status)
        {
            DataTable dt = dtOfferDetails.Clone();
            lock (dtOfferDetails.Rows.SyncRoot)
            {
                string sd = string.Format("Offerid = '{0}' and Status = '{1}'", offerid, status);

                System.Console.WriteLine(sd);
                DataRow[] dd = dtOfferDetails.Select(sd);

                foreach (DataRow i in dd)
                {
                    dt.ImportRow(i);
                }
            }
            return dt;
        }

        /// <summary>
        /// Builds the DetailsView filter from searchPo, joining each set condition to the earlier
        /// ones with and. Every group of or terms is wrapped in parentheses before it is joined, so
        /// its or terms stay inside it. RelativeArea must not be null, and DraweeChooseStatus must
        /// not be null when DraweeStr is set, since both are compared with Equals without a null
        /// check.
        /// </summary>
        private string detailsSql(searchOfferDetailsPo searchPo)
        {
            string sql = "";
            // QtyStart and QtyEnd go into the filter unquoted, so they must be plain numbers in
            // QtyCal's unit of ten thousand. QtyStart "100" with QtyEnd "500" gives (QtyCal >= 100
            // and QtyCal <= 500), which keeps bills with a face value from 1000000 to 5000000.
            if (!String.IsNullOrEmpty(searchPo.QtyStart))//面值左侧范围
            {
                sql += string.Format("QtyCal >= {0}", searchPo.QtyStart);
            }

            if (!String.IsNullOrEmpty(searchPo.QtyEnd))//面值右侧范围
            {
                if (String.IsNullOrEmpty(sql))
                {
                    sql += string.Format("QtyCal <= {0}", searchPo.QtyEnd);
                }
                else
                {
                    sql = string.Format(" ({0} and QtyCal <= {1})", sql, searchPo.QtyEnd);
                }
            }
            // Both maturity bounds are inclusive and compare against the DateTime column.
            if (searchPo.Maturitydate != null)//到期日区间左
            {
                if (String.IsNullOrEmpty(sql))
                {
                    sql += string.Format("Maturitydate >= '{0}'", searchPo.Maturitydate);
                }
                else
                {
                    sql += string.Format(" and Maturitydate >= '{0}'", searchPo.Maturitydate);
                }
            }

            if (searchPo.Maturitydate2 != null)//到期日区间右
            {
                if (String.IsNullOrEmpty(sql))
                {
                    sql += string.Format("Maturitydate <= '{0}'", searchPo.Maturitydate2);
                }
                else
                {
                    sql += string.Format(" and Maturitydate <= '{0}'", searchPo.Maturitydate2);
                }
            }

            // The exclusion range needs both ends set. It keeps bills that mature before
            // NoIncMaturitydate or after NoIncMaturitydate2, and bills with no maturity date.
            if (searchPo.NoIncMaturitydate != null && searchPo.NoIncMaturitydate2 != null)
            {
                if (String.IsNullOrEmpty(sql))
                {
                    sql += string.Format(" (Maturitydate < '{0}' or Maturitydate > '{1}' or Maturitydate is null)", searchPo.NoIncMaturitydate, searchPo.NoIncMaturitydate2);
                }
                else
                {
                    sql += string.Format(" and (Maturitydate < '{0}' or Maturitydate > '{1}' or Maturitydate is null)", searchPo.NoIncMaturitydate, searchPo.NoIncMaturitydate2);
                }
            }

            // Acceptbank is a string of category codes tested with Contains, so order and
            // separators do not matter. It works in two modes. When it contains the "I，F" key, it
            // keeps everything except the categories not chosen; otherwise it keeps only the
            // chosen ones. Letters B, S, X and D map to head bank name lists in BankType
            // (Bank6Dic, Bank9Dic, Bank3Dic, Bank5Dic), and C and R are bank type values.
            if (!string.IsNullOrEmpty(searchPo.Acceptbank))//承兑行选择
            {
                string acceptBank = "";
                if (searchPo.Acceptbank.Contains("I，F"))
                {
                    // Exclusion mode, for example "I，F,B": B is chosen, so Bank6Dic names stay
                    // allowed. Bank9Dic, Bank3Dic and Bank5Dic names are excluded, and types C and
                    // R are rejected. The final or terms add back rows with a null or empty
                    // Acceptbank. Because and binds tighter than or, the group reads as (all
                    // exclusions) or (empty bank).
                    string N = "";
                    //大行6+国有=B
                    if (!searchPo.Acceptbank.Contains("B"))
                    {
                        foreach (var item in BankType.Instance.Bank6Dic)
                        {
                            N = N + "'" + item.Value + "',";
                        }
                    }
                    //股份制9+其他股份=S
                    if (!searchPo.Acceptbank.Contains("S"))
                    {
                        foreach (var item in BankType.Instance.Bank9Dic)
                        {
                            N = N + "'" + item.Value + "',";
                        }
                    }
                    //新股份3
                    if (!searchPo.Acceptbank.Contains("X"))
                    {
                        foreach (var item in BankType.Instance.Bank3Dic)
                        {
                            N = N + "'" + item.Value + "',";
                        }
                    }
                    //大城市5
                    if (!searchPo.Acceptbank.Contains("D"))
                    {
                        foreach (var item in BankType.Instance.Bank5Dic)
                        {
                            N = N + "'" + item.Value + "',";
                        }
                    }
                    if (!String.IsNullOrEmpty(N))
                    {
                        if (string.IsNullOrEmpty(acceptBank))
                        {
                            acceptBank = string.Format("AcceptHeadbankname not in ({0})", N.Substring(0, N.Length - 1));
                        }
                        else
                        {
                            acceptBank += string.Format(" and AcceptHeadbankname not in ({0})", N.Substring(0, N.Length - 1));
                        }
                    }
                    if (!searchPo.Acceptbank.Contains("C"))
                    {
                        if (String.IsNullOrEmpty(acceptBank))
                        {
                            acceptBank = string.Format(" AcceptBanktype <> 'C'");
                        }
                        else
                        {
                            acceptBank = string.Format(" {0} and AcceptBanktype <> 'C'", acceptBank);

                        }
                    }
                    if (!searchPo.Acceptbank.Contains("R"))
                    {
                        if (String.IsNullOrEmpty(acceptBank))
                        {
                            acceptBank = string.Format(" AcceptBanktype <> 'R'");
                        }
                        else
                        {
                            acceptBank = string.Format("{0} and AcceptBanktype <> 'R'", acceptBank);
                        }
                    }

                    // When "I，F" comes with all six letters, nothing is excluded, acceptBank stays
                    // empty and no acceptance bank filter is added.
                    if (acceptBank != "")
                        acceptBank = acceptBank + " or Acceptbank is null or Acceptbank = ''";
                }
                else
                {
                    // Inclusion mode: each chosen category adds an or term. For "S,R" the group
                    // becomes (AcceptHeadbankname in (Bank9Dic names) or AcceptBanktype = 'R') or
                    // Acceptbank is null. Nothing is added when no letter matches.
                    if (searchPo.Acceptbank.Contains("B"))
                    {
                        string b1 = "";
                        foreach (var item in BankType.Instance.Bank6Dic)
                        {
                            b1 = b1 + "'" + item.Value + "',";
                        }
                        if (String.IsNullOrEmpty(acceptBank))
                        {
                            acceptBank = string.Format(" AcceptHeadbankname in ({0})", b1.Substring(0, b1.Length - 1));
                        }
                        else
                        {
                            acceptBank = string.Format(" and AcceptHeadbankname in ({0})", b1.Substring(0, b1.Length - 1));
                        }
                    }
                    if (searchPo.Acceptbank.Contains("S"))
                    {
                        string s = "";
                        foreach (var item in BankType.Instance.Bank9Dic)
                        {
                            s = s + "'" + item.Value + "',";
                        }
                        if (String.IsNullOrEmpty(acceptBank))
                        {
                            acceptBank = string.Format("AcceptHeadbankname in ({0})", s.Substring(0, s.Length - 1));
                        }
                        else
                        {
                            acceptBank += string.Format(" or AcceptHeadbankname in ({0})", s.Substring(0, s.Length - 1));
                        }
                    }
                    if (searchPo.Acceptbank.Contains("X"))
                    {
                        string X = "";
                        foreach (var item in BankType.Instance.Bank3Dic)
                        {
                            X = X + "'" + item.Value + "',";
                        }
                        if (String.IsNullOrEmpty(acceptBank))
                        {
                            acceptBank = string.Format("AcceptHeadbankname in ({0})", X.Substring(0, X.Length - 1));
                        }
                        else
                        {
                            acceptBank += string.Format(" or AcceptHeadbankname in ({0})", X.Substring(0, X.Length - 1));
                        }
                    }
                    if (searchPo.Acceptbank.Contains("D"))
                    {
                        string D = "";
                        foreach (var item in BankType.Instance.Bank5Dic)
                        {
                            D = D + "'" + item.Value + "',";
                        }
                        if (String.IsNullOrEmpty(acceptBank))
                        {
                            acceptBank = string.Format("AcceptHeadbankname in ({0})", D.Substring(0, D.Length - 1));
                        }
                        else
                        {
                            acceptBank += string.Format(" or AcceptHeadbankname in ({0})", D.Substring(0, D.Length - 1));
                        }
                    }
                    // C without D means type C minus the Bank5Dic head banks, so those banks come
                    // in only when D is chosen. With D also chosen, every type C bank is accepted.
                    if (searchPo.Acceptbank.Contains("C"))
                    {
                        if (searchPo.Acceptbank.Contains("D"))
                        {
                            if (String.IsNullOrEmpty(acceptBank))
                            {
                                acceptBank = string.Format("AcceptBanktype = 'C'");
                            }
                            else
                            {
                                acceptBank = string.Format("{0} or AcceptBanktype = 'C'", acceptBank);
                            }
                        }
                        else
                        {
                            string C = "";
                            foreach (var item in BankType.Instance.Bank5Dic)
                            {
                                C = C + "'" + item.Value + "',";
                            }

                            if (String.IsNullOrEmpty(acceptBank))
                            {
                                acceptBank = string.Format("AcceptBanktype = 'C' and AcceptHeadbankname not in ({0})", C.Substring(0, C.Length - 1));
                            }
                            else
                            {
                                acceptBank += string.Format(" or (AcceptBanktype = 'C'and AcceptHeadbankname not in ({0}))", C.Substring(0, C.Length - 1));
                            }
                        }

                    }

                    // R wraps everything built so far in parentheses before it adds its or term,
                    // and the whole group is wrapped again when it is joined to sql.
                    if (searchPo.Acceptbank.Contains("R"))
                    {
                        if (String.IsNullOrEmpty(acceptBank))
                        {
                            acceptBank = string.Format("AcceptBanktype = 'R'");
                        }
                        else
                        {
                            acceptBank = string.Format("({0} or AcceptBanktype = 'R')", acceptBank);
                        }
                    }

                    // Rows with a null acceptance bank always pass an inclusion filter. Unlike the
                    // exclusion mode, rows whose acceptance bank is an empty string are not added
                    // back.
                    if (acceptBank != "")
                        acceptBank = acceptBank + " or Acceptbank is null";
                }
                if (String.IsNullOrEmpty(sql))
                {
                    if (!String.IsNullOrEmpty(acceptBank))
                    {
                        sql = string.Format("({0})", acceptBank);
                    }
                }
                else
                {
                    if (!String.IsNullOrEmpty(acceptBank))
                    {
                        sql = string.Format("{0} and ({1})", sql, acceptBank);
                    }
                }

            }

            //承兑行字段选择 不含，包含
            if (!String.IsNullOrEmpty(searchPo.AcceptChooseStatus) && !String.IsNullOrEmpty(searchPo.AcceptStr))
            {
                //包含
                if (searchPo.AcceptChooseStatus.Equals("0"))
                {
                    // Include mode: AcceptStr is split on single spaces, blank tokens are dropped,
                    // and a bill passes if any token matches. "A B" gives Acceptbank like '%A%' or
                    // Acceptbank like '%B%'. AcceptChooseStatus "0" means include, and any other
                    // non-empty value means exclude.
                    string[] acceptStr = searchPo.AcceptStr.Split(' ');
                    string tmpSql = "";
                    for (int i = 0; i < acceptStr.Length; i++)
                    {
                        if (!String.IsNullOrEmpty(acceptStr[i].Trim()))
                        {
                            if (String.IsNullOrEmpty(tmpSql))
                            {
                                tmpSql = string.Format("Acceptbank like '%{0}%'", acceptStr[i].Trim());
                            }
                            else
                            {
                                tmpSql += string.Format(" or Acceptbank like '%{0}%'", acceptStr[i].Trim());
                            }
                        }
                    }
                    if (!String.IsNullOrEmpty(tmpSql))
                    {
                        if (!String.IsNullOrEmpty(sql))
                        {
                            sql += string.Format(" and ({0})", tmpSql);

                        }
                        else
                        {
                            sql = string.Format("({0})", tmpSql);
                        }
                    }
                }
                else
                {
                    // Exclude mode: every token must be absent, joined as not like terms with and.
                    // Bills with an empty or null Acceptbank are kept regardless of the tokens.
                    string[] acceptStr = searchPo.AcceptStr.Split(' ');
                    string tmpSql = "";
                    for (int i = 0; i < acceptStr.Length; i++)
                    {
                        if (!String.IsNullOrEmpty(acceptStr[i].Trim()))
                        {
                            if (String.IsNullOrEmpty(tmpSql))
                            {
                                tmpSql = string.Format("Acceptbank not like '%{0}%'", acceptStr[i].Trim());
                            }
                            else
                            {
                                tmpSql += string.Format(" and Acceptbank not like '%{0}%'", acceptStr[i].Trim());
                            }
                        }
                    }
                    if (!String.IsNullOrEmpty(tmpSql))
                    {
                        if (!String.IsNullOrEmpty(sql))
                        {
                            //非
                            sql += string.Format(" and (({0}) or Acceptbank='' or Acceptbank is null)", tmpSql);
                        }
                        else
                        {
                            sql = string.Format("(({0}) or Acceptbank='' or Acceptbank is null)", tmpSql);
                        }
                    }
                }
            }

            // The direct bank categories mirror the acceptance bank block above, using
            // DirectHeadbankname, DirectBanktype, and the same BankType lists and letters.
            // Changing one block without the other makes the two filters behave differently.
            if (!string.IsNullOrEmpty(searchPo.Directbank))//直贴行选择
            {
                string directBank = "";
                if (searchPo.Directbank.Contains("I，F"))
                {
                    string N = "";
                    //大行
                    if (!searchPo.Directbank.Contains("B"))
                    {
                        foreach (var item in BankType.Instance.Bank6Dic)
                        {
                            N = N + "'" + item.Value + "',";
                        }
                    }
                    //股份制
                    if (!searchPo.Directbank.Contains("S"))
                    {
                        foreach (var item in BankType.Instance.Bank9Dic)
                        {
                            N = N + "'" + item.Value + "',";
                        }
                    }
                    //新股份
                    if (!searchPo.Directbank.Contains("X"))
                    {
                        foreach (var item in BankType.Instance.Bank3Dic)
                        {
                            N = N + "'" + item.Value + "',";
                        }
                    }
                    //大城市
                    if (!searchPo.Directbank.Contains("D"))
                    {
                        foreach (var item in BankType.Instance.Bank5Dic)
                        {
                            N = N + "'" + item.Value + "',";
                        }
                    }
                    if (!String.IsNullOrEmpty(N))
                    {
                        if (string.IsNullOrEmpty(directBank))
                        {
                            directBank = string.Format("DirectHeadbankname not in ({0})", N.Substring(0, N.Length - 1));
                        }
                        else
                        {
                            directBank += string.Format(" and DirectHeadbankname not in ({0})", N.Substring(0, N.Length - 1));
                        }
                    }
                    if (!searchPo.Directbank.Contains("C"))
                    {
                        if (String.IsNullOrEmpty(directBank))
                        {
                            directBank = string.Format(" DirectBanktype <> 'C'");
                        }
                        else
                        {
                            directBank = string.Format("{0} and DirectBanktype <> 'C'", directBank);

                        }
                    }
                    if (!searchPo.Directbank.Contains("R"))
                    {
                        if (String.IsNullOrEmpty(directBank))
                        {
                            directBank = string.Format(" DirectBanktype <> 'R'");
                        }
                        else
                        {
                            directBank = string.Format("{0} and DirectBanktype <> 'R'", directBank);
                        }
                    }

                    if (directBank != "")
                        directBank = directBank + " or DirectBank is null or DirectBank = ''";
                }
                else
                {
                    if (searchPo.Directbank.Contains("B"))
                    {
                        string b1 = "";
                        foreach (var item in BankType.Instance.Bank6Dic)
                        {
                            b1 = b1 + "'" + item.Value + "',";
                        }
                        if (String.IsNullOrEmpty(directBank))
                        {
                            directBank = string.Format(" DirectHeadbankname in ({0})", b1.Substring(0, b1.Length - 1));
                        }
                        else
                        {
                            directBank = string.Format(" or DirectHeadbankname in ({0})", b1.Substring(0, b1.Length - 1));
                        }
                    }
                    if (searchPo.Directbank.Contains("S"))
                    {
                        string s = "";
                        foreach (var item in BankType.Instance.Bank9Dic)
                        {
                            s = s + "'" + item.Value + "',";
                        }
                        if (String.IsNullOrEmpty(directBank))


                        {
                            directBank = string.Format("DirectHeadbankname in ({0})", s.Substring(0, s.Length - 1));
                        }
                        else
                        {
                            directBank += string.Format(" or DirectHeadbankname in ({0})", s.Substring(0, s.Length - 1));
                        }
                    }
                    if (searchPo.Directbank.Contains("X"))
                    {
                        string X = "";
                        foreach (var item in BankType.Instance.Bank3Dic)
                        {
                            X = X + "'" + item.Value + "',";
                        }
                        if (String.IsNullOrEmpty(directBank))
                        {
                            directBank = string.Format("DirectHeadbankname in ({0})", X.Substring(0, X.Length - 1));
                        }
                        else
                        {
                            directBank += string.Format(" or DirectHeadbankname in ({0})", X.Substring(0, X.Length - 1));
                        }
                    }
                    if (searchPo.Directbank.Contains("D"))
                    {
                        string D = "";
                        foreach (var item in BankType.Instance.Bank5Dic)
                        {
                            D = D + "'" + item.Value + "',";
                        }
                        if (String.IsNullOrEmpty(directBank))
                        {
                            directBank = string.Format("DirectHeadbankname in ({0})", D.Substring(0, D.Length - 1));
                        }
                        else
                        {
                            directBank += string.Format(" or DirectHeadbankname in ({0})", D.Substring(0, D.Length - 1));
                        }
                    }
                    if (searchPo.Directbank.Contains("C"))
                    {
                        if (searchPo.Directbank.Contains("D"))
                        {
                            if (String.IsNullOrEmpty(directBank))
                            {
                                directBank = string.Format("DirectBanktype = 'C'");
                            }
                            else
                            {
                                directBank = string.Format("{0} or DirectBanktype = 'C'", directBank);
                            }
                        }
                        else
                        {
                            string C = "";
                            foreach (var item in BankType.Instance.Bank5Dic)
                            {
                                C = C + "'" + item.Value + "',";
                            }

                            if (String.IsNullOrEmpty(directBank))
                            {
                                directBank = string.Format("DirectBanktype = 'C' and DirectHeadbankname not in ({0})", C.Substring(0, C.Length - 1));
                            }
                            else
                            {
                                directBank += string.Format(" or (DirectBanktype = 'C'and DirectHeadbankname not in ({0}))", C.Substring(0, C.Length - 1));
                            }
                        }

                    }

                    if (searchPo.Directbank.Contains("R"))
                    {
                        if (String.IsNullOrEmpty(directBank))
                        {
                            directBank = string.Format("DirectBanktype = 'R'");
                        }
                        else
                        {
                            directBank = string.Format("({0} or DirectBanktype = 'R')", directBank);
                        }
                    }

                    if (directBank != "")
                        directBank = directBank + " or DirectBank is null";
                }
                if (String.IsNullOrEmpty(sql))
                {
                    if (!String.IsNullOrEmpty(directBank))
                    {
                        sql = string.Format("({0})", directBank);
                    }
                }
                else
                {
                    if (!String.IsNullOrEmpty(directBank))
                    {
                        sql = string.Format("{0} and ({1})", sql, directBank);
                    }
                }
            }

            //直贴行字段选择 不含，包含
            if (!String.IsNullOrEmpty(searchPo.DirectChooseStatus) && !String.IsNullOrEmpty(searchPo.DirectStr))
            {
                //包含
                if (searchPo.DirectChooseStatus.Equals("0"))
                {
                    // Directbank text include and exclude follow the same rules as AcceptStr, with
                    // DirectChooseStatus "0" meaning include.
                    string[] directStr = searchPo.DirectStr.Split(' ');
                    string tmpSql = "";
                    for (int i = 0; i < directStr.Length; i++)
                    {
                        if (!String.IsNullOrEmpty(directStr[i].Trim()))
                        {
                            if (String.IsNullOrEmpty(tmpSql))
                            {
                                tmpSql = string.Format("Directbank like '%{0}%'", directStr[i].Trim());
                            }
                            else
                            {
                                tmpSql += string.Format(" or Directbank like '%{0}%'", directStr[i].Trim());
                            }
                        }
                    }
                    if (!String.IsNullOrEmpty(tmpSql))
                    {
                        if (!String.IsNullOrEmpty(sql))
                        {
                            sql += string.Format(" and ({0})", tmpSql);

                        }
                        else
                        {
                            sql = string.Format("({0})", tmpSql);
                        }
                    }
                }
                else
                {
                    string[] directStr = searchPo.DirectStr.Split(' ');
                    string tmpSql = "";
                    for (int i = 0; i < directStr.Length; i++)
                    {
                        if (!String.IsNullOrEmpty(directStr[i].Trim()))
                        {
                            if (String.IsNullOrEmpty(tmpSql))
                            {
                                tmpSql = string.Format("Directbank not like '%{0}%'", directStr[i].Trim());
                            }
                            else
                            {
                                tmpSql += string.Format(" and Directbank not like '%{0}%' ", directStr[i].Trim());
                            }
                        }
                    }

                    if (!String.IsNullOrEmpty(tmpSql))
                    {
                        if (!String.IsNullOrEmpty(sql))
                        {
                            sql += string.Format(" and (({0}) or Directbank='' or Directbank is null)", tmpSql);

                        }
                        else
                        {
                            sql = string.Format("(({0}) or Directbank='' or Directbank is null)", tmpSql);
                        }
                    }

                }
            }

            //出票人字段选择，包含
            if (!String.IsNullOrEmpty(searchPo.DraweeStr))
            {
                //包含
                if (searchPo.DraweeChooseStatus.Equals("0"))
                {
                    // The drawer text filter uses the same include and exclude rules as AcceptStr,
                    // but once DraweeStr is set, DraweeChooseStatus is read without a null check.
                    string[] draweeStr = searchPo.DraweeStr.Split(' ');
                    string tmpSql = "";
                    for (int i = 0; i < draweeStr.Length; i++)
                    {
                        if (!String.IsNullOrEmpty(draweeStr[i].Trim()))
                        {
                            if (String.IsNullOrEmpty(tmpSql))
                            {
                                tmpSql = string.Format(" Drawee like '%{0}%'", draweeStr[i].Trim());
                            }
                            else
                            {
                                tmpSql += string.Format(" or Drawee like '%{0}%'", draweeStr[i].Trim());
                            }
                        }
                    }
                    if (!String.IsNullOrEmpty(tmpSql))
                    {
                        if (!String.IsNullOrEmpty(sql))
                        {
                            sql += string.Format(" and ({0})", tmpSql);

                        }
                        else
                        {
                            sql = string.Format("({0})", tmpSql);
                        }
                    }
                }
                else
                {
                    string[] draweeStr = searchPo.DraweeStr.Split(' ');
                    string tmpSql = "";
                    for (int i = 0; i < draweeStr.Length; i++)
                    {
                        if (!String.IsNullOrEmpty(draweeStr[i].Trim()))
                        {
                            if (String.IsNullOrEmpty(tmpSql))
                            {
                                tmpSql = string.Format("Drawee not like '%{0}%'", draweeStr[i].Trim());
                            }
                            else
                            {
                                tmpSql += string.Format(" and Drawee not like '%{0}%'", draweeStr[i].Trim());
                            }
                        }
                    }

                    if (!String.IsNullOrEmpty(tmpSql))
                    {
                        if (!String.IsNullOrEmpty(sql))
                        {
                            sql += string.Format(" and (({0}) or Drawee='' or Drawee is null)", tmpSql);

                        }
                        else
                        {
                            sql = string.Format("(({0}) or Drawee='' or Drawee is null)", tmpSql);
                        }
                    }

                }
            }

            //票据状态
            if (!string.IsNullOrEmpty(searchPo.Status))
            {
                // Adds an equality test on Status with the value given.
                if (searchPo.Status == "1")
                {
                    if (String.IsNullOrEmpty(sql))
                    {
                        sql += string.Format("Status = '{0}'", searchPo.Status);
                    }
                    else
                    {
                        sql += string.Format(" and Status = '{0}'", searchPo.Status);
                    }
                }
                else
                {
                    if (String.IsNullOrEmpty(sql))
                    {
                        sql += string.Format("Status = '{0}'", searchPo.Status);
                    }
                    else
                    {
                        sql += string.Format(" and Status = '{0}'", searchPo.Status);
                    }
                }
            }
            // Partial match on the drawer institution's province, which AddDetailsViewRow fills
            // from dtInst.
            if (!string.IsNullOrEmpty(searchPo.DraweeProvince))//出票人省份
            {
                if (String.IsNullOrEmpty(sql))
                {
                    sql += string.Format("InstProvince like'%{0}%'", searchPo.DraweeProvince);
                }
                else
                {
                    sql += string.Format(" and InstProvince like'%{0}%'", searchPo.DraweeProvince);
                }
            }
            if (!string.IsNullOrEmpty(searchPo.offerId))
            {
                if (String.IsNullOrEmpty(sql))
                {
                    sql += string.Format("Offerid = '{0}'", searchPo.offerId);
                }
                else
                {
                    sql += string.Format(" and Offerid = '{0}'", searchPo.offerId);
                }
            }

            // RelativeArea "0" keeps bills whose drawer institution and acceptance bank share the
            // same non-empty province. "1" does the same by city further down, and other values
            // add nothing.
            if (searchPo.RelativeArea.Equals("0"))
            {
                if (String.IsNullOrEmpty(sql))
                {
                    sql = "(InstProvince <> '' and AcceptBankProvince <> '' and InstProvince = AcceptBankProvince)";
                }
                else
                {
                    sql = sql + " and (InstProvince <> '' and AcceptBankProvince <> '' and InstProvince = AcceptBankProvince)";
                }
            }
            // When Brokername is set, the filter is the current user's full name as the bill's
            // broker, whatever text the field holds; a bill has no counterparty broker column.
            // The same-city rule for RelativeArea "1" applies only when Brokername is blank.
            if (!string.IsNullOrWhiteSpace(searchPo.Brokername))
            {
                if (string.IsNullOrWhiteSpace(sql))
                {
                    sql = "  Brokername='" + LocalEnv.UserInfo.FullName + "' ";

                }
                else
                {

                    sql = sql + " AND (Brokername='" + LocalEnv.UserInfo.FullName + "')  ";
                }
            }
            else
            {
                if (searchPo.RelativeArea.Equals("1"))
                {
                    if (String.IsNullOrEmpty(sql))
                    {
                        sql = "(InstCity <> '' and AcceptBankCity <> '' and InstCity = AcceptBankCity)";
                    }
                    else
                    {
                        sql = sql + " and (InstCity <> '' and AcceptBankCity <> '' and InstCity = AcceptBankCity)";
                    }
                }
            }

            // An empty string means no filter at all, and QueryOfferDetails then returns every
            // DetailsView row.
            return sql;
        }

        /// <summary>
        /// The columns match what AddDetailsViewRow writes: the bill fields, the lookup columns
        /// from InstBankHandler, and QtyCal, Profit, Subscribe and Pay. Unlike the other Init
        /// methods, this one rethrows. A failure here therefore escapes the constructor and, since
        /// the instance is built by a static field initializer, surfaces as a
        /// TypeInitializationException on first use of the class.
        /// </summary>
        private void InitDetailsView()
        {
            try
            {
                DetailsView.TableName = "OfferDetailsView";
                DetailsView.Columns.Add(new DataColumn("Id", typeof(string)));
                DetailsView.Columns.Add(new DataColumn("Offerid", typeof(string)));
                DetailsView.Columns.Add(new DataColumn("Billid", typeof(string)));
                DetailsView.Columns.Add(new DataColumn("Issuedate", typeof(string)));
                DetailsView.Columns.Add(new DataColumn("Acceptbank", typeof(string)));
                DetailsView.Columns.Add(new DataColumn("Directbank", typeof(string)));
                DetailsView.Columns.Add(new DataColumn("Acceptbankid", typeof(string)));
                DetailsView.Columns.Add(new DataColumn("Directbankid", typeof(string)));
                DetailsView.Columns.Add(new DataColumn("Maturitydate", typeof(DateTime)));
                DetailsView.Columns.Add(new DataColumn("Drawee", typeof(string)));
                DetailsView.Columns.Add(new DataColumn("Payee", typeof(string)));
                DetailsView.Columns.Add(new DataColumn("Draweeinstid", typeof(string)));
                DetailsView.Columns.Add(new DataColumn("Payeeinstid", typeof(string)));
                DetailsView.Columns.Add(new DataColumn("Acceptbanknum", typeof(string)));
                DetailsView.Columns.Add(new DataColumn("Directbanknum", typeof(string)));
                DetailsView.Columns.Add(new DataColumn("Adjust", typeof(string)));
                DetailsView.Columns.Add(new DataColumn("Qty", typeof(string)));
                DetailsView.Columns.Add(new DataColumn("Brokerid", typeof(string)));
                DetailsView.Columns.Add(new DataColumn("Brokername", typeof(string)));
                DetailsView.Columns.Add(new DataColumn("Status", typeof(string)));
                DetailsView.Columns.Add(new DataColumn("Companyid", typeof(string)));
                DetailsView.Columns.Add(new DataColumn("Terminal", typeof(string)));
                DetailsView.Columns.Add(new DataColumn("Createtime", typeof(string)));
                DetailsView.Columns.Add(new DataColumn("Updatetime", typeof(string)));
                DetailsView.Columns.Add(new DataColumn("Closeby", typeof(string)));
                DetailsView.Columns.Add(new DataColumn("Brokerip", typeof(string)));
                DetailsView.Columns.Add(new DataColumn("IsToExport", typeof(string)));
                DetailsView.Columns.Add(new DataColumn("Instname", typeof(string)));
                DetailsView.Columns.Add(new DataColumn("InstProvince", typeof(string)));
                DetailsView.Columns.Add(new DataColumn("InstCity", typeof(string)));
                DetailsView.Columns.Add(new DataColumn("AcceptBankname", typeof(string)));
                DetailsView.Columns.Add(new DataColumn("AcceptHeadbankname", typeof(string)));
                DetailsView.Columns.Add(new DataColumn("AcceptBankProvince", typeof(string)));
                DetailsView.Columns.Add(new DataColumn("AcceptBankCity", typeof(string)));
                DetailsView.Columns.Add(new DataColumn("AcceptBanktype", typeof(string)));
                DetailsView.Columns.Add(new DataColumn("DirectBankname", typeof(string)));
                DetailsView.Columns.Add(new DataColumn("DirectHeadbankname", typeof(string)));
                DetailsView.Columns.Add(new DataColumn("DirectBankProvince", typeof(string)));
                DetailsView.Columns.Add(new DataColumn("DirectBankCity", typeof(string)));
                DetailsView.Columns.Add(new DataColumn("DirectBanktype", typeof(string)));
                // QtyCal is a decimal column, so the QtyStart and QtyEnd bounds compare as
                // numbers, while Qty stays text.
                DetailsView.Columns.Add(new DataColumn("QtyCal", typeof(decimal)));
                DetailsView.Columns.Add(new DataColumn("Profit", typeof(string)));
                DetailsView.Columns.Add(new DataColumn("Subscribe", typeof(string)));
                DetailsView.Columns.Add(new DataColumn("Pay", typeof(string)));
                DetailsView.PrimaryKey = new DataColumn[] { DetailsView.Columns["Id"] };
                DetailsView.DefaultView.Sort = "Id ASC";
            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion

        #region 上海小组
        /// <summary>
        /// Built when the type is initialised. Because the constructor subscribes to BillCEDASvr,
        /// first access to Instance also starts the subscriptions.
        /// </summary>
        private static BillOfferHandler handler = new BillOfferHandler();
        /// <summary>
        /// totalSize from SyncOffer's last probe request, and below it the page count computed from
        /// that total.
        /// </summary>
        private int maxCount;
        private int pageNum;
        public int WinOpenCount;

        /// <summary>
        /// 获取信用分组信息
        /// </summary>
        /// <returns></returns>
        public List<CreDitGroupingModel> GetCreDitGroupingInfo()
        {
            // Fetches the credit groups and maps them to models. GroupIndex numbers them from 1 in
            // the order the service returns them. A null or empty reply gives an empty list, not
            // null. Exceptions from the service call are not caught here.
            List<CreDitGroupingModel> creDitGroupings = new List<CreDitGroupingModel>();
            CreDitGroupingReply creReply = BillCEDASvr.Instance.GetCreDitGroupingInfo();
            if (creReply != null && creReply.Data != null && creReply.Data.Count > 0)
            {
                int index = 0;
                foreach (CreDitGroupingSerModel serModel in creReply.Data)
                {
                    CreDitGroupingModel creDitGrouping = new CreDitGroupingModel();
                    ++index;
                    creDitGrouping.GroupIndex = index;
                    creDitGrouping.GroupId = serModel.groupid;
                    creDitGrouping.GroupName = serModel.groupname;
                    List<OrganizationInfoModel> organizations = new List<OrganizationInfoModel>();
                    if (serModel.instInfoList != null && serModel.instInfoList.Count > 0)
                    {
                        foreach (var item in serModel.instInfoList)
                        {
                            OrganizationInfoModel organization = new OrganizationInfoModel();
                            organization.OrganizationId = item.instid;
                            organization.Headbankid = item.headbankid;
                            organization.OrganizationName = item.instname;
                            // When the head bank is known, OrganizationId becomes that head bank's
                            // id as text, and the names come from the head bank record.
                            HeadBankInfo headBankInfo = InstBankHandler.Instance.GetHeadBanksById(item.headbankid);
                            if (headBankInfo != null)
                            {
                                organization.OrganizationId = headBankInfo.id.ToString();
                                organization.Headbankid = headBankInfo.id;
                                organization.OrganizationName = headBankInfo.bankfullname;
                                organization.OrganizationShortName = headBankInfo.bankname;
                            }
                            organizations.Add(organization);
                        }
                    }
                    creDitGrouping.OrganizationInfoList = organizations;
                    creDitGroupings.Add(creDitGrouping);
                }
            }
            return creDitGroupings;
        }

        /// <summary>
        /// 信用分组操作
        /// </summary>
        /// <param name="creDit"></param>
        /// <param name="action">XYFZ_WJ时只传入groupname</param>
        /// <returns></returns>
        public bool AddOrUpdate(CreDitGroupingModel creDit, GreDitGroupEnum action)
        {
            // Sends one credit group change and returns true only when the reply code is "0000". A
            // null reply or any exception gives false, and the exception is logged.
            bool flag = false;
            try
            {
                CreDitGroupingReq request = new CreDitGroupingReq();
                // For Add, only the name and action are sent. For every other action the group id
                // goes too, and the member list is included only when it has entries.
                if (action != GreDitGroupEnum.Add)
                {
                    request.groupid = creDit.GroupId;
                    List<InstInfoList> instInfoLists = new List<InstInfoList>();
                    if (creDit.OrganizationInfoList != null && creDit.OrganizationInfoList.Count > 0)
                    {
                        foreach (var item in creDit.OrganizationInfoList)
                        {
                            InstInfoList insList = new InstInfoList();
                            insList.instid = item.OrganizationId;
                            insList.headbankid = item.Headbankid;
                            insList.instname = item.OrganizationName;
                            instInfoLists.Add(insList);
                        }
                        request.instInfoList = instInfoLists;
                    }
                }

                // The action is sent as the enum's integer value in text form, so a member whose
                // value is 2 is sent as "2".
                request.Action = ((int)action).ToString();
                request.groupname = creDit.GroupName;
                CreDitGroupingReply reply = BillCEDASvr.Instance.UpdateOrAddGroupingInfo(request);
                if (reply != null)
                {
                    if ("0000".Equals(reply.Code))
                    {
                        flag = true;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
            return flag;
        }

        /// <summary>
        /// 现在用不到
        /// </summary>
        /// <param name="priceId"></param>
        /// <returns></returns>
        public bool IsSingleFile(string priceId)
        {
            try
            {

                // Returns true only when the service reports exactly one file; zero files, several
                // files or an exception give false.
                if (BillCEDASvr.Instance.GetFileCount(priceId) == 1)
                {
                    return true;

                }
                return false;
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// 报价修改，删除
        /// </summary>
        /// <returns></returns>
        public List<QuotationAuditModel> GetQuotationAuditModels()
        {

            // Loads pending review records and maps each one to a model. Unlike
            // Instance_OnQuotationAudit, bank and trader fields are copied as sent with no CRM
            // lookup, and no record is dropped for a blank closeby. IsCanSure still calls CRM once
            // per record, and service exceptions are not caught here.
            List<QuotationAuditModel> quotationAuditModels = new List<QuotationAuditModel>();
            QuotationAuditReply qAuditReply = BillCEDASvr.Instance.GetQuotationAuditReply();
            if (qAuditReply != null && qAuditReply.Data != null && qAuditReply.Data.Count > 0)
            {
                foreach (var item in qAuditReply.Data)
                {
                    QuotationAuditModel quotationAuditModel = new QuotationAuditModel();
                    quotationAuditModel.Acceptbank = item.acceptbank;
                    quotationAuditModel.Acceptbankname = item.acceptbankname;
                    quotationAuditModel.Bankcode = item.bankcode;
                    quotationAuditModel.Bankid = item.bankid;
                    quotationAuditModel.Brokerid = item.brokerid;
                    quotationAuditModel.Brokername = item.brokername;
                    quotationAuditModel.Closeby = item.closeby;
                    quotationAuditModel.Createtime = item.createtime;
                    quotationAuditModel.Directbank = item.directbank;
                    quotationAuditModel.Directbankname = item.directbankname;
                    quotationAuditModel.Maturitydate = item.maturitydate;
                    quotationAuditModel.Price = item.price;
                    quotationAuditModel.Priority = item.priority;//优先级
                    quotationAuditModel.Qty = string.IsNullOrWhiteSpace(item.qty) ? "" : item.qty.Trim();//面值
                    quotationAuditModel.Remark = item.remark;//备注
                    quotationAuditModel.Reviewid = item.reviewid;
                    quotationAuditModel.Side = string.IsNullOrWhiteSpace(item.side) ? "2" : item.side;//报买报卖1买2卖
                    quotationAuditModel.Status = item.status;
                    quotationAuditModel.Texttopic = item.texttopic;//主题
                    quotationAuditModel.Trader = item.trader;
                    quotationAuditModel.Traderid = item.traderid;
                    quotationAuditModel.Unit = item.unit;//单位
                    quotationAuditModel.Updatetime = item.updatetime;
                    quotationAuditModel.Wechatnum = item.wechatnum;
                    quotationAuditModel.IsCanSure = IsCanSure(item.brokerid);
                    quotationAuditModels.Add(quotationAuditModel);
                }
            }
            return quotationAuditModels;
        }

        /// <summary>
        /// 报价修改删除确认操作
        /// </summary>
        /// <param name="quotation"></param>
        /// <param name="action"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public bool QuotationAuditOperation(QuotationAuditModel quotation, QuoteAuditEnum action, out string msg)
        {
            // Sends a review decision and returns true only when the reply code is "0000". msg is
            // empty on success, the server's Msg for any other code, and "1" when the reply is
            // null or the call throws.
            bool flag = false;
            msg = string.Empty;
            try
            {
                QuotationAuditReq qReq = new QuotationAuditReq();
                // Only Edit carries the quotation content. Every action sends the bank, trader,
                // review id, broker fields and the action value.
                if (action == QuoteAuditEnum.Edit)
                {
                    qReq.texttopic = quotation.Texttopic;
                    qReq.side = quotation.Side;
                    qReq.priority = quotation.Priority;
                    qReq.acceptbank = quotation.Acceptbank;
                    qReq.directbank = quotation.Directbank;
                    qReq.acceptbankname = quotation.Acceptbankname;
                    qReq.directbankname = quotation.Directbankname;
                    qReq.maturitydate = quotation.Maturitydate;
                    qReq.qty = quotation.Qty;
                    qReq.unit = quotation.Unit;
                    qReq.price = quotation.Price;
                    qReq.remark = quotation.Remark;
                }
                qReq.bankcode = quotation.Bankcode;
                qReq.bankid = quotation.Bankid;
                qReq.trader = quotation.Trader;
                qReq.traderid = quotation.Traderid;
                qReq.reviewid = quotation.Reviewid;
                qReq.brokerid = quotation.Brokerid;
                qReq.brokername = quotation.Brokername;
                qReq.Action = ((int)action).ToString();
                QuotationAuditReply reply = BillCEDASvr.Instance.QuotationAuditOperation(qReq);
                if (reply != null)
                {
                    if ("0000".Equals(reply.Code))
                    {
                        flag = true;
                    }
                    else
                    {
                        flag = false;
                        msg = reply.Msg;
                    }
                }
                else
                {
                    msg = "1";
                }
            }
            catch (Exception ex)
            {
                msg = "1";
                LogHelper.Error(ex);
            }
            return flag;
        }

        public List<string> GetWechatnumInfo()
        {
            // Splits the service's comma list into entries and drops empty ones, so "a,,b," gives
            // a and b. Text with no comma is returned as a single untrimmed entry, and a blank
            // reply gives an empty list.
            List<string> wechatnumList = new List<string>();
            string wechatnumInfo = BillCEDASvr.Instance.GetWechatnumInfo();
            if (!string.IsNullOrWhiteSpace(wechatnumInfo))
            {
                if (wechatnumInfo.IndexOf(',') != -1)
                {
                    string[] wechatinfos = wechatnumInfo.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                    for (int i = 0; i < wechatinfos.Length; i++)
                    {
                        wechatnumList.Add(wechatinfos[i]);
                    }
                }
                else
                {
                    wechatnumList.Add(wechatnumInfo);
                }
            }
            return wechatnumList;
        }

        /// <summary>
        /// Sends the whole text as one wechatnum field and returns the service's reply unchanged.
        /// </summary>
        public WechatnumReply UpdateWechatnumInfo(string wechatnumInfo)
        {
            WechatnumReplyPo wechatnumReplyPo = new WechatnumReplyPo();
            wechatnumReplyPo.wechatnum = wechatnumInfo;
            return BillCEDASvr.Instance.UpdateWechatnumInfo(wechatnumReplyPo);
        }
        #endregion


        /// <summary>
        /// Parts of the upload and download URLs that Instance_OnSystemParameter builds whenever a
        /// message carries billHttpPort.
        /// </summary>
        private const string HttpHeader = "http://";
        private const string UploadAction = "/bill/import";
        private const string DownLoadAction = "/bill/export";
    }
}
