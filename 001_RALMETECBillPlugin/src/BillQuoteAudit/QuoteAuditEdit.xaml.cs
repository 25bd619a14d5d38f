/*
 * Edits one quotation-audit record in a draggable WPF window that is kept as a single shared
 * instance. CreateInstrance either builds the window or refills the open one. Either way the
 * incoming model is cloned, and InitData copies its strings into the side, star, bank, maturity,
 * quantity, unit, price, institution, trader, broker and remark controls. Editing the topic text
 * sends it to BillCEDASvr for analysis, and Parsingorigina overwrites the controls from the reply;
 * typed bank names are mapped through GetlbType to bank-type tags that select list items. On OK,
 * GetQuotationAuditModel reads the controls back into the clone on the UI thread, and
 * ThreadParsing validates and submits it on a thread-pool thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Threading;
using System.Data;
using System.ComponentModel;
using System.Windows.Media;
using RALMETEC.Bill.Plugin.Model;
using System.Windows.Controls;
using RALMETEC.Bill.Plugin.Utils;
using RALMETEC.Common.Model.CRM;
using RALMETEC.Common.Extend;
using RALMETEC.Bill.Plugin.Enum;
using RALMETEC.Bill.Plugin.CRM;
using RALMETEC.Common;
using RALMETEC.Common.CRM;
using RALMETEC.Frame.UI;
using RALMETEC.Frame.Utils;
using System.Text.RegularExpressions;

namespace RALMETEC.Bill.Plugin.BillQuoteAudit
{
    /// <summary>
    /// QuoteAuditEdit.xaml 
    /// </summary>
    public partial class QuoteAuditEdit : Window
    {
        /// <summary>
        ///创建Window的唯一实例
        /// </summary>
        private static QuoteAuditEdit inputUI;
        /// <summary>
        /// Returns the one shared window. When no window exists, a new one is constructed and
        /// isNewWin is true. Otherwise the open window is reloaded from the new model through
        /// ReshInputUI and isNewWin is false, which tells the caller whether it holds a fresh
        /// window. OnClosing sets inputUI back to null, so the first call after any close builds a
        /// new window.
        /// </summary>
        public static QuoteAuditEdit CreateInstrance(out bool isNewWin, QuotationAuditModel quotationAuditModel)
        {
            isNewWin = false;
            if (inputUI == null)
            {
                inputUI = new QuoteAuditEdit(quotationAuditModel);
                isNewWin = true;
            }
            else
            {
                // Reuses the existing window. Its TextChanged handlers are already attached at
                // this point, so the text assignments made by InitData run them synchronously.
                inputUI.ReshInputUI(quotationAuditModel);
                isNewWin = false;
            }
            return inputUI;
        }

        /// <summary>
        /// Assigned a new empty DataView in the constructor.
        /// </summary>
        DataView _dataGridSource;

        /// <summary>
        /// Holds the result of the last broker lookup InitData made by the model's Brokerid.
        /// </summary>
        DataTable brokerDT;

        /// <summary>
        /// The object returned by Clone of the caller's model. GetQuotationAuditModel writes the
        /// control values into this same instance and returns it, so any model fields that no
        /// control covers keep the values they had when the window was loaded.
        /// </summary>
        QuotationAuditModel _quotationAuditModel;

        /// <summary>
        /// Marker tokens for the two maturity toggles. The code searches incoming maturity strings
        /// for them with Contains and appends them, comma-separated, when it builds the outgoing
        /// maturity string.
        /// </summary>
        private const string CollectionDate = "Collection";
        private const string DuringTheYearDate = "During";
        private const string DateFormat = "yyyy-MM-dd";
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Construction order matters here. InitializeComponent must run before InitData because
        /// InitData writes the named controls. The TextChanged handlers are attached only after
        /// InitData, so filling the topic and bank-name boxes from the model does not call the
        /// analysis service or re-select banks on first open.
        /// </summary>
        public QuoteAuditEdit(QuotationAuditModel quotationAuditModel)
        {
            InitializeComponent();
            // InitData reads the caller's object, but every later edit goes into this clone.
            _quotationAuditModel = (QuotationAuditModel)quotationAuditModel.Clone();
            InitData(quotationAuditModel);
            _dataGridSource = new DataView();
            this.Icon = LocalEnv.ServerInfo.AppImage;
            // A left-button press anywhere the child controls do not handle starts a window drag.
            this.MouseLeftButtonDown += InputUI_MouseLeftButtonDown;
            tbTexttopic.TextChanged += tbText_TextChanged;
            txtcdh.TextChanged += txtcdh_TextChanged;
            txtzth.TextChanged += txtzth_TextChanged;

            #region 机构选择事件

            // Changing the institution scopes the trader search, and choosing a trader can fill in
            // an empty institution and broker. Together these keep the three pickers consistent.
            tbQuotingbanksC.SelectItemChanged += TbQuotingbanksC_SelectItemChanged;
            tbTrader.SelectItemChanged += TbTrader_SelectItemChanged;
            tbBroker.SetContentEmpty += TbBroker_SetContentEmpty;


            #endregion
        }
        /// <summary>
        /// Either empty or CollectionDate. It is toggled by borNone_MouseDown and set from the
        /// model or the parsed reply. SetColorSel paints borNone from this value, and
        /// GetQuotationAuditModel appends it to the maturity string.
        /// </summary>
        string theMaturitydate = "";
        /// <summary>
        /// Either empty or DuringTheYearDate. It plays the same role for the bd_DuringTheYear
        /// toggle as theMaturitydate does for borNone.
        /// </summary>
        string _duringTheYear = "";
        /// <summary>
        /// Filled in place by the ToBrokerPo overload that takes a DataRowView, rather than being
        /// replaced by a new object.
        /// </summary>
        RALMETEC.Bill.Plugin.Model.BrokerInfoPo brokerpo = new RALMETEC.Bill.Plugin.Model.BrokerInfoPo();
        /// <summary>
        /// Both flags start true and are set to false by the matching bank-name TextChanged handler
        /// on its first run.
        /// </summary>
        bool cdhNotchange = true;
        bool zthNotchange = true;



        /// <summary>
        /// 经纪人清空好会调的方法
        /// </summary>
        private void TbBroker_SetContentEmpty()
        {
            //重刷经纪人
            if (!string.IsNullOrEmpty(LocalEnv.UserInfo.UserId))
            {
                // Looks up the logged-in user's own broker and uses only the first returned row.
                // The result goes to DefaultBrokerInfo, not DataContext, so the broker box gets a
                // default without a current selection being set.
                DataTable dt = CRMDataHandler.Instance.SearchBillBrokerByKey(LocalEnv.UserInfo.UserId, 10);
                if (dt.Rows.Count > 0)
                {
                    var po = ToBrokerPo(dt.Rows[0]);
                    tbBroker.DefaultBrokerInfo = po;

                }

            }
        }

        /// <summary>
        /// 报价交易员改变事件，改变所属机构
        /// </summary>
        /// <param name="obj"></param>
        private void TbTrader_SelectItemChanged(DataGridDataPo obj)
        {
            //改变所属机构值
            if (tbQuotingbanksC.DataContext == null)
            {
                // The trader's institution is filled in only when no institution is chosen yet.
                // Setting InstKey along with it scopes later trader searches to that institution.
                // An unknown InstIdbKey leaves both untouched.
                if (obj != null)
                {
                    var inst = CRMService.Instance.GetInstBykey(obj.InstIdbKey);
                    if (inst != null)
                    {
                        tbQuotingbanksC.DataContext = inst;
                        tbTrader.InstKey = inst.idbkey;
                    }
                }
            }


            //经纪人为空
            if (tbBroker.DataContext == null || !(tbBroker.DataContext is BrokerInfoPo))
            {
                // Runs only while the broker box holds no BrokerInfoPo. A trader with a
                // ManagerList goes through ReflashBroker, even when the list is empty, and
                // ReflashBroker then falls back to the user's own broker. A null trader or null
                // list goes straight to that fallback.
                if (obj != null && obj.ManagerList != null)
                {
                    ReflashBroker(obj.ManagerList);
                }
                else if (!string.IsNullOrEmpty(LocalEnv.UserInfo.UserId))
                {
                    DataTable dt = CRMDataHandler.Instance.SearchBillBrokerByKey(LocalEnv.UserInfo.UserId, 10);
                    if (dt.Rows.Count > 0)
                    {
                        var po = ToBrokerPo(dt.Rows[0]);
                        tbBroker.DataContext = po;

                    }
                }
            }

        }

        /// <summary>
        /// A chosen institution narrows the trader search and refreshes its results at once.
        /// Clearing the institution only empties InstKey and does not refresh the trader box.
        /// </summary>
        private void TbQuotingbanksC_SelectItemChanged(CrmInst obj)
        {
            if (obj != null)
            {
                tbTrader.InstKey = obj.idbkey;
                tbTrader.Reflash();
            }
            else
            {
                tbTrader.InstKey = string.Empty;
            }
        }

        /// <summary>
        /// 刷新经纪人。如果没有找到管理经纪人、则选择自身经纪人
        /// </summary>
        /// <param name="managerList"></param>
        private void ReflashBroker(List<string> managerList)
        {
            //管理经纪人存在且有值时
            if (managerList != null)
            {
                // Three outcomes here. With a non-empty managerList, the full broker table is
                // scanned and the first row whose Idb_key is in the list becomes the broker; if
                // the table is null or empty, the user's own broker is used instead. If rows exist
                // but none match, the broker box is left unchanged. An empty or null managerList
                // goes directly to the user's own broker.
                if (managerList.Count > 0)
                {
                    //获取全部经纪人
                    DataTable dt = CRMService.Instance.GetAllBroker(100);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        // Which broker wins follows the row order of the broker table, not the
                        // order of managerList. For example, with managerList [k2, k1] and table
                        // rows k1 then k2, k1 is chosen.
                        foreach (DataRow d in dt.Rows)
                        {
                            //寻找在全部经纪人中对比，管理经纪人，是否A经纪人已经排序
                            if (managerList.Contains(d["Idb_key"].ToString()))
                            {
                                // Unlike the ToBrokerPo helper, this hand-built object also copies
                                // SerialNumber.
                                BrokerInfoPo po = new BrokerInfoPo();
                                po.Idb_key = d["Idb_key"].ToString();
                                po.AccountId = d["AccountId"].ToString();
                                po.AccountName = d["AccountName"].ToString();
                                po.Account = d["Account"].ToString();
                                po.UpdateTime = d["UpdateTime"].ToString();
                                po.PinYin = d["PinYin"].ToString();
                                po.Term_ids = d["Term_ids"].ToString();
                                po.SerialNumber = d["SerialNumber"].ToString();
                                //去除交易员原本内容
                                tbBroker.DataContext = null;
                                //选择管理经纪人
                                tbBroker.DataContext = po;

                                // Stops at the first match, so at most one broker is assigned.
                                break;
                            }
                        }
                    }
                    else if (!string.IsNullOrEmpty(LocalEnv.UserInfo.UserId))
                    {
                        // Only the first row of the user's own broker lookup is used. An empty
                        // result leaves the broker box as it was.
                        DataTable dtdefault = CRMDataHandler.Instance.SearchBillBrokerByKey(LocalEnv.UserInfo.UserId, 10);
                        if (dtdefault.Rows.Count > 0)
                        {
                            var po = ToBrokerPo(dtdefault.Rows[0]);
                            tbBroker.DataContext = po;
                        }
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(LocalEnv.UserInfo.UserId))
                    {
                        //否则选择自身经纪人
                        DataTable dt = CRMDataHandler.Instance.SearchBillBrokerByKey(LocalEnv.UserInfo.UserId, 10);
                        if (dt.Rows.Count > 0)
                        {
                            var po = ToBrokerPo(dt.Rows[0]);
                            tbBroker.DataContext = po;
                        }
                    }

                }
            }
            //否则选择自身经纪人
            else if (!string.IsNullOrEmpty(LocalEnv.UserInfo.UserId))
            {
                DataTable dt = CRMDataHandler.Instance.SearchBillBrokerByKey(LocalEnv.UserInfo.UserId, 10);
                if (dt.Rows.Count > 0)
                {
                    var po = ToBrokerPo(dt.Rows[0]);
                    tbBroker.DataContext = po;
                }
            }

        }

        /// <summary>
        /// Copies model strings into the controls and does nothing for a null model. Most fields
        /// are written only when the model value is non-blank, so a blank value keeps whatever the
        /// control already showed. This matters when the shared window is reused for another
        /// record.
        /// </summary>
        private void InitData(QuotationAuditModel quotationAuditModel)
        {
            if (quotationAuditModel != null)
            {
                tbTexttopic.Text = quotationAuditModel.Texttopic;
                // Side "1" selects the first item. Any other non-blank value selects the second
                // one, and a blank value leaves the current selection.
                if (!string.IsNullOrWhiteSpace(quotationAuditModel.Side))
                {
                    if (quotationAuditModel.Side == "1")
                    {
                        lbside.SelectedIndex = 0;
                    }
                    else
                    {
                        lbside.SelectedIndex = 1;
                    }
                }
                if (!string.IsNullOrWhiteSpace(quotationAuditModel.Priority))
                {
                    // Priority "1" checks the star box and any other non-blank value unchecks it.
                    cbStar.IsChecked = quotationAuditModel.Priority == "1" ? true : false;
                }
                // Matching is by substring. An Acceptbank of "B,C" selects the items tagged B and
                // C and deselects the item whose Content is 无. Other items are never deselected
                // here, so earlier selections stay. The last tag contains a full-width comma and
                // only matches that exact text.
                if (!string.IsNullOrWhiteSpace(quotationAuditModel.Acceptbank))
                {
                    foreach (ListBoxItem item in lbAcceptingBank.Items)
                    {
                        if (item.Content.Equals("无"))
                        {
                            item.IsSelected = false;
                        }
                        if (quotationAuditModel.Acceptbank.Contains("X") && item.Tag.Equals("X"))
                        {
                            item.IsSelected = true;
                        }
                        if (quotationAuditModel.Acceptbank.Contains("D") && item.Tag.Equals("D"))
                        {
                            item.IsSelected = true;
                        }
                        if (quotationAuditModel.Acceptbank.Contains("S") && item.Tag.Equals("S"))
                        {
                            item.IsSelected = true;
                        }
                        if (quotationAuditModel.Acceptbank.Contains("B") && item.Tag.Equals("B"))
                        {
                            item.IsSelected = true;
                        }
                        if (quotationAuditModel.Acceptbank.Contains("C") && item.Tag.Equals("C"))
                        {
                            item.IsSelected = true;
                        }
                        if (quotationAuditModel.Acceptbank.Contains("R") && item.Tag.Equals("R"))
                        {
                            item.IsSelected = true;
                        }
                        if (quotationAuditModel.Acceptbank.Contains("I，F") && item.Tag.Equals("I，F"))
                        {
                            item.IsSelected = true;
                        }
                    }

                }
                // Uses the same substring tag matching as the acceptance list, applied to the
                // direct-bank list and the Directbank string.
                if (!string.IsNullOrWhiteSpace(quotationAuditModel.Directbank))
                {
                    foreach (ListBoxItem item in lbDirectBank.Items)
                    {
                        if (item.Content.Equals("无"))
                        {
                            item.IsSelected = false;
                        }
                        if (quotationAuditModel.Directbank.Contains("X") && item.Tag.Equals("X"))
                        {
                            item.IsSelected = true;
                        }
                        if (quotationAuditModel.Directbank.Contains("D") && item.Tag.Equals("D"))
                        {
                            item.IsSelected = true;
                        }
                        if (quotationAuditModel.Directbank.Contains("S") && item.Tag.Equals("S"))
                        {
                            item.IsSelected = true;
                        }
                        if (quotationAuditModel.Directbank.Contains("B") && item.Tag.Equals("B"))
                        {
                            item.IsSelected = true;
                        }
                        if (quotationAuditModel.Directbank.Contains("C") && item.Tag.Equals("C"))
                        {
                            item.IsSelected = true;
                        }
                        if (quotationAuditModel.Directbank.Contains("R") && item.Tag.Equals("R"))
                        {
                            item.IsSelected = true;
                        }
                        if (quotationAuditModel.Directbank.Contains("I，F") && item.Tag.Equals("I，F"))
                        {
                            item.IsSelected = true;
                        }
                    }
                }
                // Here the Collection and During flags are only ever set, never cleared. On a
                // reused window, a flag from the previous record stays on when the new maturity
                // string lacks the token.
                if (!string.IsNullOrWhiteSpace(quotationAuditModel.Maturitydate))
                {
                    // Clears the period list before re-selecting from the string. SetColorSel then
                    // repaints the two toggles to match the flags just set.
                    this.ListEnddate.SelectedItem = null;
                    if (quotationAuditModel.Maturitydate.Contains(CollectionDate))
                    {
                        theMaturitydate = CollectionDate;
                    }
                    if (quotationAuditModel.Maturitydate.Contains(DuringTheYearDate))
                    {
                        _duringTheYear = DuringTheYearDate;
                    }
                    SetColorSel();


                    foreach (ListBoxItem item in ListEnddate.Items)
                    {
                        // Each list item is selected when its Tag occurs anywhere in the maturity
                        // string. For example, "Mar,Year,Collection" selects the Mar and Year
                        // items and has already set the Collection flag.
                        if ((quotationAuditModel.Maturitydate.Contains("Jan") && item.Tag.Equals("Jan")) ||
                            (quotationAuditModel.Maturitydate.Contains("Feb") && item.Tag.Equals("Feb")) ||
                            (quotationAuditModel.Maturitydate.Contains("Mar") && item.Tag.Equals("Mar")) ||
                            (quotationAuditModel.Maturitydate.Contains("Apr") && item.Tag.Equals("Apr")) ||
                            (quotationAuditModel.Maturitydate.Contains("May") && item.Tag.Equals("May")) ||
                            (quotationAuditModel.Maturitydate.Contains("Jun") && item.Tag.Equals("Jun")) ||
                            (quotationAuditModel.Maturitydate.Contains("Jul") && item.Tag.Equals("Jul")) ||
                            (quotationAuditModel.Maturitydate.Contains("Aug") && item.Tag.Equals("Aug")) ||
                            (quotationAuditModel.Maturitydate.Contains("Sep") && item.Tag.Equals("Sep")) ||
                            (quotationAuditModel.Maturitydate.Contains("Oct") && item.Tag.Equals("Oct")) ||
                            (quotationAuditModel.Maturitydate.Contains("Nov") && item.Tag.Equals("Nov")) ||
                            (quotationAuditModel.Maturitydate.Contains("Dec") && item.Tag.Equals("Dec")) ||
                            (quotationAuditModel.Maturitydate.Contains("FirstQuarter") && item.Tag.Equals("FirstQuarter")) ||
                            (quotationAuditModel.Maturitydate.Contains("SecondQuarter") && item.Tag.Equals("SecondQuarter")) ||
                            (quotationAuditModel.Maturitydate.Contains("ThirdQuarter") && item.Tag.Equals("ThirdQuarter")) ||
                            (quotationAuditModel.Maturitydate.Contains("FourthQuarter") && item.Tag.Equals("FourthQuarter")) ||
                            (quotationAuditModel.Maturitydate.Contains("Semester") && item.Tag.Equals("Semester")) ||
                            quotationAuditModel.Maturitydate.Contains("Year") && item.Tag.Equals("Year"))
                        {
                            item.IsSelected = true;
                        }
                    }
                }
                else
                {
                    // A blank maturity repaints the toggles from their current flags and clears
                    // any period selection.
                    SetColorSel();
                    this.ListEnddate.SelectedIndex = -1;
                }
                if (!string.IsNullOrWhiteSpace(quotationAuditModel.Acceptbankname))
                {
                    // With the TextChanged handler attached, setting this text also clears the
                    // acceptance list and re-selects it from the bank types that GetlbType derives
                    // from the names.
                    txtcdh.Text = quotationAuditModel.Acceptbankname;
                }
                if (!string.IsNullOrWhiteSpace(quotationAuditModel.Directbankname))
                {
                    // With the handler attached, this likewise re-selects the direct-bank list
                    // from the derived types.
                    txtzth.Text = quotationAuditModel.Directbankname;
                }
                tbNumber.Text = quotationAuditModel.Qty;
                // "千万" selects the second unit item. Any other value, including a blank one,
                // selects the first.
                if (!string.IsNullOrWhiteSpace(quotationAuditModel.Unit))
                {
                    if (quotationAuditModel.Unit.Equals("千万"))
                    {
                        lbUnit.SelectedIndex = 1;
                    }
                    else
                    {
                        lbUnit.SelectedIndex = 0;
                    }
                }
                else
                {
                    lbUnit.SelectedIndex = 0;
                }
                tbPrice.Text = quotationAuditModel.Price;

                // An unknown Bankid clears the institution, while a blank Bankid leaves the
                // previous institution in place.
                if (!string.IsNullOrWhiteSpace(quotationAuditModel.Bankid))
                {
                    var inst = CRMService.Instance.GetInstBykey(quotationAuditModel.Bankid);
                    if (inst != null)
                    {
                        tbQuotingbanksC.DataContext = inst;
                    }
                    else
                    {
                        tbQuotingbanksC.DataContext = null;
                    }
                }

                if (!string.IsNullOrWhiteSpace(quotationAuditModel.Traderid))
                {
                    // The trader is kept only when the lookup returns an object with a non-blank
                    // IdbKey. Otherwise, or when Traderid is blank, the trader box is cleared.
                    var trader = CRMService.Instance.GetTraderBykey(quotationAuditModel.Traderid);
                    if (trader != null && !string.IsNullOrWhiteSpace(trader.IdbKey))
                    {
                        tbTrader.DataContext = trader;
                    }
                    else
                    {
                        tbTrader.DataContext = null;

                    }
                }
                else
                {
                    tbTrader.DataContext = null;
                }

                // The broker is resolved in this order: the model's Brokerid first, then the
                // logged-in user's own broker, and null when neither lookup finds a row or no user
                // id is set. Only the first row of each lookup is used.
                if (!string.IsNullOrWhiteSpace(quotationAuditModel.Brokerid))
                {
                    //人工修改，没办法去匹配订阅市场报价的经纪人
                    brokerDT = CRMDataHandler.Instance.SearchBillBrokerByKey(quotationAuditModel.Brokerid, 10);
                    if (brokerDT.Rows.Count > 0)
                    {
                        var po = ToBrokerPo(brokerDT.Rows[0]);
                        tbBroker.DataContext = po;
                    }
                    else
                    {
                        //如果没有找到，找自身经纪人
                        if (!string.IsNullOrEmpty(LocalEnv.UserInfo.UserId))
                        {

                            DataTable dtb = CRMDataHandler.Instance.SearchBillBrokerByKey(LocalEnv.UserInfo.UserId, 10);
                            if (dtb.Rows.Count > 0)
                            {
                                var pob = ToBrokerPo(dtb.Rows[0]);
                                tbBroker.DataContext = pob;
                            }
                            else
                            {
                                tbBroker.DataContext = null;
                            }
                        }
                        else
                        {
                            tbBroker.DataContext = null;
                        }
                    }
                }
                else if (!string.IsNullOrEmpty(LocalEnv.UserInfo.UserId))
                {

                    DataTable dtb = CRMDataHandler.Instance.SearchBillBrokerByKey(LocalEnv.UserInfo.UserId, 10);
                    if (dtb.Rows.Count > 0)
                    {
                        var pob = ToBrokerPo(dtb.Rows[0]);
                        tbBroker.DataContext = pob;
                    }
                    else
                    {
                        tbBroker.DataContext = null;
                    }
                }
                else
                {
                    tbBroker.DataContext = null;
                }
                if (!string.IsNullOrWhiteSpace(quotationAuditModel.Remark))
                {
                    // The remark is always overwritten, with an empty string when the model has
                    // none.
                    tbRemark.Text = quotationAuditModel.Remark;
                }
                else
                {
                    tbRemark.Text = "";
                }
            }
        }

        #region 自动解析功能

        /// <summary>
        /// Sends the current topic text to BillCEDASvr.GetoriginalAnalysis and fills the form from
        /// reply.data only when the reply code is exactly "0000". A null reply or any other code
        /// leaves every control unchanged. It runs on the UI thread for every change of the topic
        /// text and for the refresh button.
        /// </summary>
        private void Parsingorigina()
        {
            string innertext = this.tbTexttopic.Text;
            var req = new OriginalAnalysisReq()
            {
                texttopic = innertext
            };
            //请求接口
            var reply = BillCEDASvr.Instance.GetoriginalAnalysis(req);

            //填充内容
            if (reply != null && "0000".Equals(reply.Code, StringComparison.Ordinal))
            {

                // A null side or any value other than "1" selects the second side item.
                if (reply.data.Side != null && reply.data.Side.Equals("1"))
                {
                    lbside.SelectedIndex = 0;
                }
                else
                {
                    lbside.SelectedIndex = 1;
                }

                // These assignments fire the bank-name handlers, which re-select both bank lists
                // from the parsed names.
                txtcdh.Text = reply.data.AcceptbankName;
                txtzth.Text = reply.data.DirectbankName;


                if (!string.IsNullOrEmpty(reply.data.Maturitydate))
                {
                    this.ListEnddate.SelectedItem = null;
                    // Unlike InitData, parsing resets each flag to empty when its token is absent.
                    // A reply therefore fully decides both toggles.
                    if (reply.data.Maturitydate.Contains(CollectionDate))
                    {
                        theMaturitydate = CollectionDate;
                    }
                    else
                    {
                        theMaturitydate = "";
                    }
                    if (reply.data.Maturitydate.Contains(DuringTheYearDate))
                    {
                        _duringTheYear = DuringTheYearDate;
                    }
                    else
                    {
                        _duringTheYear = "";
                    }
                    SetColorSel();
                    foreach (ListBoxItem item in ListEnddate.Items)
                    {
                        // Uses the same substring rule as InitData: every item whose Tag appears
                        // in the parsed maturity string is selected.
                        if ((reply.data.Maturitydate.Contains("Jan") && item.Tag.Equals("Jan")) ||
                            (reply.data.Maturitydate.Contains("Feb") && item.Tag.Equals("Feb")) ||
                            (reply.data.Maturitydate.Contains("Mar") && item.Tag.Equals("Mar")) ||
                            (reply.data.Maturitydate.Contains("Apr") && item.Tag.Equals("Apr")) ||
                            (reply.data.Maturitydate.Contains("May") && item.Tag.Equals("May")) ||
                            (reply.data.Maturitydate.Contains("Jun") && item.Tag.Equals("Jun")) ||
                            (reply.data.Maturitydate.Contains("Jul") && item.Tag.Equals("Jul")) ||
                            (reply.data.Maturitydate.Contains("Aug") && item.Tag.Equals("Aug")) ||
                            (reply.data.Maturitydate.Contains("Sep") && item.Tag.Equals("Sep")) ||
                            (reply.data.Maturitydate.Contains("Oct") && item.Tag.Equals("Oct")) ||
                            (reply.data.Maturitydate.Contains("Nov") && item.Tag.Equals("Nov")) ||
                            (reply.data.Maturitydate.Contains("Dec") && item.Tag.Equals("Dec")) ||
                            (reply.data.Maturitydate.Contains("FirstQuarter") && item.Tag.Equals("FirstQuarter")) ||
                            (reply.data.Maturitydate.Contains("SecondQuarter") && item.Tag.Equals("SecondQuarter")) ||
                            (reply.data.Maturitydate.Contains("ThirdQuarter") && item.Tag.Equals("ThirdQuarter")) ||
                            (reply.data.Maturitydate.Contains("FourthQuarter") && item.Tag.Equals("FourthQuarter")) ||
                            (reply.data.Maturitydate.Contains("Semester") && item.Tag.Equals("Semester")) ||
                            reply.data.Maturitydate.Contains("Year") && item.Tag.Equals("Year"))
                        {
                            item.IsSelected = true;
                        }

                    }
                }
                else
                {
                    SetColorSel();
                    this.ListEnddate.SelectedIndex = -1;
                    //解析不到日期，默认不结构
                }
                // Price and quantity are copied unconditionally, so an empty parsed value blanks
                // the boxes.
                tbPrice.Text = reply.data.Price;
                tbNumber.Text = reply.data.Qty;

                if (!string.IsNullOrWhiteSpace(reply.data.Bankcode))
                {
                    // Resolves the parsed bank code to an institution with SearchBillInst and uses
                    // only the first row. A match scopes and refreshes the trader search. No match
                    // clears the institution and trader, closes the trader popup and sets the
                    // broker to the user's own broker.
                    DataTable dt = CRMDataHandler.Instance.SearchBillInst(reply.data.Bankcode);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        var po = ToInstPo(dt.Rows[0]);
                        tbQuotingbanksC.DataContext = po;
                        //根据机构与否刷新交易员
                        tbTrader.InstKey = po.idbkey;
                        tbTrader.Reflash();
                    }
                    else
                    {
                        tbQuotingbanksC.DataContext = null;
                        tbTrader.DataContext = null;
                        tbTrader.dgInstResultPop.IsOpen = false;
                        //如果没有找到机构，找自身经纪人
                        if (!string.IsNullOrEmpty(LocalEnv.UserInfo.UserId))
                        {
                            DataTable dtb = CRMDataHandler.Instance.SearchBillBrokerByKey(LocalEnv.UserInfo.UserId, 10);
                            if (dtb.Rows.Count > 0)
                            {
                                var pob = ToBrokerPo(dtb.Rows[0]);
                                tbBroker.DataContext = pob;
                            }
                        }
                    }
                }
                else
                {
                    // A blank bank code is treated the same way as an unmatched one.
                    tbQuotingbanksC.DataContext = null;
                    tbTrader.DataContext = null;
                    tbTrader.dgInstResultPop.IsOpen = false;
                    //如果没有找到机构，找自身经纪人
                    if (!string.IsNullOrEmpty(LocalEnv.UserInfo.UserId))
                    {
                        DataTable dtb = CRMDataHandler.Instance.SearchBillBrokerByKey(LocalEnv.UserInfo.UserId, 10);
                        if (dtb.Rows.Count > 0)
                        {
                            var pob = ToBrokerPo(dtb.Rows[0]);
                            tbBroker.DataContext = pob;
                        }
                    }
                }


                // Only "亿" selects the first unit item; anything else, including null, selects the
                // second. This default is the opposite of the one InitData uses for a blank unit.
                if (reply.data.Unit != null && reply.data.Unit.Equals("亿"))
                {
                    lbUnit.SelectedIndex = 0;
                }
                else
                {
                    lbUnit.SelectedIndex = 1;
                }

                if (!string.IsNullOrWhiteSpace(reply.data.Remark))
                {
                    tbRemark.Text = reply.data.Remark;
                }
                else
                {
                    tbRemark.Text = "";
                }
            }
        }
        #endregion

        #region 设置日期按钮
        /// <summary>
        /// Paints both maturity toggles from theMaturitydate and _duringTheYear. A set flag gets
        /// the highlighted background and text pair and an unset flag gets the normal pair. It must
        /// be called after every change to either flag, because GetQuotationAuditModel reads the
        /// flags, not the colours.
        /// </summary>
        private void SetColorSel()
        {

            Color c1 = (Color)ColorConverter.ConvertFromString("#183833");
            Color c2 = (Color)ColorConverter.ConvertFromString("#FFEBC8");
            Color c3 = (Color)ColorConverter.ConvertFromString("#FF9300");
            Color c4 = (Color)ColorConverter.ConvertFromString("#000000");

            if (this.theMaturitydate != CollectionDate)
            {
                borNone.Background = new SolidColorBrush(c1);
                txtNone.Foreground = new SolidColorBrush(c2);
            }
            else
            {
                borNone.Background = new SolidColorBrush(c3);
                txtNone.Foreground = new SolidColorBrush(c4);
            }
            if (this._duringTheYear != DuringTheYearDate)
            {
                bd_DuringTheYear.Background = new SolidColorBrush(c1);
                tb_DuringTheYear.Foreground = new SolidColorBrush(c2);
            }
            else
            {
                bd_DuringTheYear.Background = new SolidColorBrush(c3);
                tb_DuringTheYear.Foreground = new SolidColorBrush(c4);
            }
        }
        #endregion

        #region PO转换


        /// <summary>
        /// Copies the named columns of an institution row into a CrmInst as strings. A DBNull cell
        /// becomes an empty string, and a row missing any of these columns makes the DataRow
        /// indexer throw.
        /// </summary>
        private CrmInst ToInstPo(DataRow dv)
        {
            return new CrmInst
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
        /// Builds a broker from a row in the same way. SerialNumber is not copied, unlike the
        /// object ReflashBroker builds by hand.
        /// </summary>
        private RALMETEC.Bill.Plugin.Model.BrokerInfoPo ToBrokerPo(DataRow dv)
        {
            return new RALMETEC.Bill.Plugin.Model.BrokerInfoPo
            {
                Idb_key = dv["Idb_key"].ToString(),
                AccountId = dv["AccountId"].ToString(),
                AccountName = dv["AccountName"].ToString(),
                Account = dv["Account"].ToString(),
                UpdateTime = dv["UpdateTime"].ToString(),
                PinYin = dv["PinYin"].ToString(),
                Term_ids = dv["Term_ids"].ToString()
            };
        }
        #endregion

        /// <summary>
        /// Replaces the working clone with a clone of the new model before InitData runs, so edits
        /// from the previous record are dropped.
        /// </summary>
        private void ReshInputUI(QuotationAuditModel quotationAuditModel)
        {
            this.Icon = LocalEnv.ServerInfo.AppImage;
            _quotationAuditModel = (QuotationAuditModel)quotationAuditModel.Clone();
            InitData(quotationAuditModel);
        }

        private void InputUI_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }
        private void btnCloseWin_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// Clears the shared instance on every close path, including a successful save, so the next
        /// CreateInstrance call creates a new window.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            inputUI = null;
        }

        private void btnTips_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Reads the controls back into the field's clone. The local variable refers to that same
        /// object, and the method returns it. lbside and lbUnit must each have a selected item and
        /// cbStar must hold a non-null state, because their values are read without checks.
        /// </summary>
        private QuotationAuditModel GetQuotationAuditModel()
        {
            QuotationAuditModel _quotationAuditModel = this._quotationAuditModel;
            _quotationAuditModel.Side = ((ListBoxItem)this.lbside.SelectedItem).Tag.ToString();
            _quotationAuditModel.Priority = this.cbStar.IsChecked.Value ? "1" : "0";
            string Acceptbank = "";
            string Acceptbankname = "";
            // Joins the Tags and the Contents of the selected acceptance items, skipping the item
            // tagged None, in SelectedItems order. For example, selected items tagged B and S give
            // "B,S". The trailing comma is removed only when at least one tag was added.
            if (this.lbAcceptingBank.SelectedItems != null && this.lbAcceptingBank.SelectedItems.Count > 0)
            {
                foreach (ListBoxItem item in this.lbAcceptingBank.SelectedItems)
                {
                    if (!item.Tag.Equals("None"))
                    {
                        Acceptbank += item.Tag?.ToString()+",";
                        Acceptbankname += item.Content?.ToString() + ",";
                    }
                }
                if (!string.IsNullOrEmpty(Acceptbank))
                {
                    Acceptbank = Acceptbank.Substring(0, Acceptbank.Length - 1);
                    Acceptbankname = Acceptbankname.Substring(0, Acceptbankname.Length - 1);
                }
            }

            string Directbank = "";
            string Directbankname = "";
            if (this.lbDirectBank.SelectedItems != null && this.lbDirectBank.SelectedItems.Count > 0)
            {
                foreach (ListBoxItem item in this.lbDirectBank.SelectedItems)
                {
                    if (!item.Tag.Equals("None"))
                    {
                        Directbank += item.Tag?.ToString() + ",";
                        Directbankname += item.Content?.ToString() + ",";
                    }
                }
                if (!string.IsNullOrEmpty(Directbank))
                {
                    Directbank = Directbank.Substring(0, Directbank.Length - 1);
                    Directbankname = Directbankname.Substring(0, Directbankname.Length - 1);
                }
            }
            _quotationAuditModel.Acceptbank = Acceptbank;
            _quotationAuditModel.Directbank = Directbank;
            // Text typed in the name box wins over the list. Only when txtcdh is blank are the
            // joined Contents of the selected items used as the names.
            _quotationAuditModel.Acceptbankname = txtcdh.Text.Trim() != "" ? txtcdh.Text.Trim() : Acceptbankname;
            _quotationAuditModel.Directbankname = txtzth.Text.Trim() != "" ? txtzth.Text.Trim() : Directbankname;
            string Maturitydate = "";
            // Selected period items are keyed by their Name and joined by Tag in Name order, not
            // click order. For example, items named a2 (Tag Mar) and a1 (Tag Jan) give "Jan,Mar".
            // The Collection and During tokens are then appended in that order, giving
            // "Jan,Mar,Collection,During", or just "Collection" when only that flag is set.
            if (this.ListEnddate.SelectedItems != null && this.ListEnddate.SelectedItems.Count > 0)
            {
                var PosList = new Dictionary<string, string>();
                foreach (ListBoxItem item in this.ListEnddate.SelectedItems)
                {
                    PosList.Add(item.Name.ToString(),item.Tag.ToString());
                }
                foreach (string key in PosList.OrderBy(x => x.Key).Select(x => x.Value))
                {
                    Maturitydate += key+",";
                }
                if (!string.IsNullOrEmpty(Maturitydate))
                {
                    Maturitydate = Maturitydate.Substring(0, Maturitydate.Length - 1);
                
                }
                _quotationAuditModel.Maturitydate = Maturitydate;
            }
            if (!string.IsNullOrWhiteSpace(theMaturitydate))
            {
                if (!string.IsNullOrWhiteSpace(Maturitydate))
                {
                    Maturitydate = Maturitydate + "," + theMaturitydate;
                }
                else
                {
                    Maturitydate = theMaturitydate;
                }
            }
            if (!string.IsNullOrWhiteSpace(_duringTheYear))
            {
                if (!string.IsNullOrWhiteSpace(Maturitydate))
                {
                    Maturitydate = Maturitydate + "," + _duringTheYear;
                }
                else
                {
                    Maturitydate = _duringTheYear;
                }
            }
            _quotationAuditModel.Maturitydate = Maturitydate;
            // Quantity and price are stored trimmed, as the raw text. ThreadParsing validates the
            // quantity later.
            _quotationAuditModel.Qty = string.IsNullOrEmpty(tbNumber.Text.Trim()) ? "" : tbNumber.Text.Trim();
            _quotationAuditModel.Unit = ((ListBoxItem)this.lbUnit.SelectedItem).Tag.ToString();
            _quotationAuditModel.Price = string.IsNullOrEmpty(tbPrice.Text.Trim()) ? "" : tbPrice.Text.Trim();
            // Bankcode receives the institution's Chinese short name and Bankid its idbkey.
            // Anything other than a CrmInst in the box stores empty strings.
            if (tbQuotingbanksC.DataContext != null && tbQuotingbanksC.DataContext is CrmInst)
            {
                var inst = tbQuotingbanksC.DataContext as CrmInst;
                if (inst != null)
                {
                    _quotationAuditModel.Bankcode = inst.shortnamecn;
                    _quotationAuditModel.Bankid = inst.idbkey;

                }
                else
                {
                    _quotationAuditModel.Bankcode = "";
                    _quotationAuditModel.Bankid = "";
                }
            }
            else
            {
                _quotationAuditModel.Bankcode = "";
                _quotationAuditModel.Bankid = "";
            }

            // Only a DataGridDataPo in the trader box is stored; anything else stores empty trader
            // fields.
            if (tbTrader.DataContext != null && tbTrader.DataContext is DataGridDataPo)
            {
                var trader = tbTrader.DataContext as DataGridDataPo;
                if (trader != null)
                {

                    _quotationAuditModel.Trader = trader.TraderName;
                    _quotationAuditModel.Traderid = trader.IdbKey;
                }
                else
                {
                    _quotationAuditModel.Trader = "";
                    _quotationAuditModel.Traderid = "";
                }
            }
            else
            {
                _quotationAuditModel.Trader = "";
                _quotationAuditModel.Traderid = "";
            }

            // A missing broker stores an empty Brokername, which ThreadParsing rejects before any
            // save.
            if (tbBroker.DataContext != null && tbBroker.DataContext is BrokerInfoPo)
            {
                var broker = tbBroker.DataContext as BrokerInfoPo;
                _quotationAuditModel.Brokerid = broker.Idb_key;
                _quotationAuditModel.Brokername = broker.AccountName;
            }
            else
            {
                _quotationAuditModel.Brokerid = "";
                _quotationAuditModel.Brokername = "";
            }
            _quotationAuditModel.Texttopic = this.tbTexttopic.Text.Trim();
            _quotationAuditModel.Remark = this.tbRemark.Text.Trim();
            return _quotationAuditModel;
        }

        /// <summary>
        /// The model is built here on the UI thread because it reads controls. Validation and the
        /// save then run on a thread-pool thread so the window stays responsive while the save is
        /// in progress.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            QuotationAuditModel quotationAudit = GetQuotationAuditModel();

            ThreadPool.QueueUserWorkItem(d => { ThreadParsing(quotationAudit); });
        }





        #region thParsing线程业务
        /// <summary>
        /// Requires a side and a broker name, and a quantity that, when present, parses as a
        /// decimal. A valid model is sent to QuotationAuditOperation as an Edit; success closes the
        /// window and failure shows the returned message. Every UI action goes through
        /// Dispatcher.Invoke because this runs on a worker thread. Exceptions are logged, and the
        /// finally block re-enables btnOk on every path.
        /// </summary>
        private void ThreadParsing(QuotationAuditModel quotationAudit)
        {

            try
            {
                if (!string.IsNullOrEmpty(quotationAudit.Side) && !string.IsNullOrEmpty(quotationAudit.Brokername))
                {
                    string msg = "";

                    // An empty quantity passes this check. "12.5" parses, but "1..2" fails and
                    // produces the warning "数量录入不正确".
                    decimal qty = new decimal();
                    if (!string.IsNullOrEmpty(quotationAudit.Qty))
                    {
                        if (!decimal.TryParse(quotationAudit.Qty, out qty))
                        {
                            msg = "数量";
                        }
                    }

                    if (!string.IsNullOrEmpty(msg))
                    {
                        // Dispatcher.Invoke waits for the delegate to finish, and ShowDialog is
                        // modal, so the worker thread stays blocked until the warning is
                        // dismissed.
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            SysWarnGUI syswarngui = new SysWarnGUI();
                            var owner = Window.GetWindow(this);
                            if (owner != null)
                            {
                                syswarngui.Owner = owner;
                            }
                            syswarngui.tbTitle.Text = "错误提示";
                            syswarngui.tbMsg.Text = string.Format("{0}录入不正确", msg);
                            syswarngui.ShowDialog();
                        }));
                        return;
                    }

                    string reMsg = ""; 
                    // On failure, reMsg carries the reason shown to the user. The value "1" is
                    // turned into a message without a detail.
                    if (BillOfferHandler.Instance.QuotationAuditOperation(quotationAudit, QuoteAuditEnum.Edit,out reMsg))
                    {
                        // Closing here also runs OnClosing, which releases the shared instance.
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            Close();
                        }));
                    }
                    else
                    {

                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            SysWarnGUI syswarngui = new SysWarnGUI();
                            syswarngui.tbTitle.Text = "错误提示";
                            if (reMsg != "1")
                            {
                                syswarngui.tbMsg.Text = string.Format("编辑报价错误:{0}", reMsg + "!");
                            }
                            else
                            {
                                syswarngui.tbMsg.Text = string.Format("编辑报价错误!");
                            }
                            syswarngui.ShowDialog();
                        }));
                    }
                }
                else
                {
                    // Lists each missing field with a trailing comma and then removes the last
                    // comma. For example, a model missing both fields shows "请填写:方向,经纪人".
                    string msg = "";
                    if (string.IsNullOrEmpty(quotationAudit.Side))
                    {
                        msg = "方向,";
                    }
                    if (string.IsNullOrEmpty(quotationAudit.Brokername))
                    {
                        msg += "经纪人,";
                    }
                    if (!string.IsNullOrEmpty(msg))
                    {
                        msg = msg.Substring(0, msg.Length - 1);
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            SysWarnGUI syswarngui = new SysWarnGUI();
                            var owner = Window.GetWindow(this);
                            if (owner != null)
                            {
                                syswarngui.Owner = owner;
                            }
                            syswarngui.tbTitle.Text = "提示";

                            syswarngui.tbMsg.Text = string.Format("请填写:{0}", msg);
                            syswarngui.ShowDialog();
                        }));
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex.Message, ex);
            }
            finally
            {
                // Runs after the early return on a bad quantity as well, so the button is
                // re-enabled whatever the outcome.
                setEnable(true);
            }
        }
        /// <summary>
        /// Can be called from the worker thread because the change to the button is marshalled to
        /// the UI thread.
        /// </summary>
        private void setEnable(bool status)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.btnOk.IsEnabled = status;
            }));
        }
        #endregion



        #region 收盘 到期
        /// <summary>
        /// Acts on the list's SelectedItem, which in a multi-select list is the first selected
        /// item, rather than on the item under the pointer. When that item is selected and is not
        /// the None item, it is deselected. The click is then marked handled so the list does not
        /// process it further.
        /// </summary>
        private void lbAcceptingBank_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var lbi = (sender as ListBox).SelectedItem as ListBoxItem;
            if (lbi != null && lbi.IsSelected)
            {
                if (!"None".Equals(lbi.Tag))
                {
                    lbi.IsSelected = false;
                    e.Handled = true;
                    if (lbAcceptingBank.SelectedItems.Contains("None"))
                    {
                        lbAcceptingBank.SelectedItems.Remove("None");
                    }
                }
            }
        }

        private void lbAcceptingBank_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
        private void ListBoxItem_Selected(object sender, RoutedEventArgs e)
        {
            var lbi = (sender as ListBoxItem);
            if (lbi.IsSelected)
            {
                if (lbAcceptingBank.SelectedItems.Contains("None"))
                {
                    lbAcceptingBank.SelectedItems.Remove("None");
                }
            }
        }
        private void ListBoxItem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var lbi = (sender as ListBoxItem);
            if (lbi.IsSelected)
            {
                if (lbAcceptingBank.SelectedItems.Contains("None"))
                {
                    lbAcceptingBank.SelectedItems.Remove("None");
                }
            }
        }
        /// <summary>
        /// When the clicked item is selected and more than one item is selected, every selected
        /// item not tagged None is removed. The index steps back after each removal because later
        /// items shift down. For example, [B, None, S] becomes [None].
        /// </summary>
        private void ListBoxItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var lbi = (sender as ListBoxItem);
            if (lbi.IsSelected)
            {
                if (this.lbAcceptingBank.SelectedItems.Count > 1)
                {
                    for (int i = 0; i < this.lbAcceptingBank.SelectedItems.Count; i++)
                    {
                        ListBoxItem _lbi = (ListBoxItem)this.lbAcceptingBank.SelectedItems[i];
                        if (!"None".Equals(_lbi.Tag))
                        {
                            this.lbAcceptingBank.SelectedItems.Remove(_lbi);
                            i--;
                        }
                    }
                }
            }

        }


        /// <summary>
        /// Collects the Contents of the selected acceptance items, in order, until it reaches the
        /// item tagged None. It deselects that item, stops, and writes the collected names,
        /// including the None item's content, into txtcdh. That write triggers txtcdh_TextChanged,
        /// which clears the list and re-selects it from the bank types.
        /// </summary>
        private void ClearAcceptingBank()
        {
            string _cdhAccordingBanklist = "";
            for (int i = 0; i < this.lbAcceptingBank.SelectedItems.Count; i++)
            {
                ListBoxItem _lbi = (ListBoxItem)this.lbAcceptingBank.SelectedItems[i];
                string _txt = Convert.ToString(_lbi.Content);
                _cdhAccordingBanklist += _txt + ",";
                if ("None".Equals(_lbi.Tag))
                {
                    this.lbAcceptingBank.SelectedItems.Remove(_lbi);
                    break;
                }

            }
            if (_cdhAccordingBanklist != "")
            {
                _cdhAccordingBanklist = _cdhAccordingBanklist.Substring(0, _cdhAccordingBanklist.Length - 1);
            }

            this.Dispatcher.Invoke(new Action(() =>
            {
                txtcdh.Text = _cdhAccordingBanklist;
            }));
        }

        /// <summary>
        /// Does the same for the direct-bank list and txtzth: it collects names up to the None
        /// item, deselects that item and writes the text, which re-selects the list through
        /// txtzth_TextChanged.
        /// </summary>
        private void ClearDirectBank()
        {
            string _zthDirectBanklist = "";

            for (int i = 0; i < this.lbDirectBank.SelectedItems.Count; i++)
            {
                ListBoxItem _lbi = (ListBoxItem)this.lbDirectBank.SelectedItems[i];
                string _txt = Convert.ToString(_lbi.Content);
                _zthDirectBanklist += _txt + ",";
                if ("None".Equals(_lbi.Tag))
                {
                    this.lbDirectBank.SelectedItems.Remove(_lbi);
                    break;
                }

            }
            if (_zthDirectBanklist != "")
            {
                _zthDirectBanklist = _zthDirectBanklist.Substring(0, _zthDirectBanklist.Length - 1);
            }

            this.Dispatcher.Invoke(new Action(() =>
            {
                txtzth.Text = _zthDirectBanklist;
            }));
        }
        #endregion


        //直投银行
        private void ListBoxItem_MouseLeftButtonUp_6(object sender, MouseButtonEventArgs e)
        {
            // Applies the same pruning as the acceptance-list handler to lbDirectBank. The index
            // steps back after each removal so no item is skipped.
            var lbi = (sender as ListBoxItem);
            if (lbi.IsSelected)
            {
                if (this.lbDirectBank.SelectedItems.Count > 1)
                {
                    for (int i = 0; i < this.lbDirectBank.SelectedItems.Count; i++)
                    {
                        ListBoxItem _lbi = (ListBoxItem)this.lbDirectBank.SelectedItems[i];
                        if (!"None".Equals(_lbi.Tag))
                        {
                            this.lbDirectBank.SelectedItems.Remove(_lbi);
                            i--;
                        }
                    }
                }
            }
        }
        private void ListBoxItem_MouseLeftButtonUp_7(object sender, MouseButtonEventArgs e)
        {
            ClearDirectBank();
        }

        private void ListBoxItem_MouseLeftButtonUp_1(object sender, MouseButtonEventArgs e)
        {
            ClearAcceptingBank();
        }


        private void lbUnit_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Writes the shared static Consts.unit, 0 for the unit tagged "亿" and 1 otherwise, so
            // code outside this window sees the choice. It needs a selected unit item.
            RALMETEC.Bill.Plugin.Utils.Consts.unit = ((ListBoxItem)this.lbUnit.SelectedItem).Tag.ToString().Equals("亿") ? 0 : 1;
        }

        private void lbUnit_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Writes Consts.unit again on mouse-up, using the same rule.
            RALMETEC.Bill.Plugin.Utils.Consts.unit = ((ListBoxItem)this.lbUnit.SelectedItem).Tag.ToString().Equals("亿") ? 0 : 1;
        }

        /// <summary>
        /// Turns bank name fragments into bank-type tags without duplicates and returns an empty
        /// list whenever headBankInfoList is null, even for known keywords. Exact keywords map
        /// directly, and 国股 maps to B, S and X. Other text is checked against every keyword by
        /// substring and then looked up in the head-bank list. For example, "新股份行" yields S and X,
        /// and "国股,城商" yields B, S, X and C.
        /// </summary>
        public List<string> GetlbType(string[] banknamelist)
        {
            var headbanklist = BillOfferHandler.Instance.headBankInfoList;
            List<string> _lbtypelist = new List<string>();
            if (headbanklist == null)
            {
                return _lbtypelist;
            }
            foreach (var item in banknamelist)
            {
                if (item.Equals("大行"))
                {
                    if (!_lbtypelist.Contains("B"))
                        _lbtypelist.Add("B");
                }
                else if (item.Equals("股份"))
                {
                    if (!_lbtypelist.Contains("S"))
                        _lbtypelist.Add("S");
                }
                else if (item.Equals("新股份"))
                {
                    if (!_lbtypelist.Contains("X"))
                        _lbtypelist.Add("X");
                }
                else if (item.Equals("大城商"))
                {
                    if (!_lbtypelist.Contains("D"))
                        _lbtypelist.Add("D");
                }
                else if (item.Equals("城商"))
                {
                    if (!_lbtypelist.Contains("C"))
                        _lbtypelist.Add("C");
                }
                else if (item.Equals("农商"))
                {
                    if (!_lbtypelist.Contains("R"))
                        _lbtypelist.Add("R");
                }
                else if (item.Equals("其他"))
                {
                    if (!_lbtypelist.Contains("I，F"))
                        _lbtypelist.Add("I，F");
                }
                else if (item.Equals("国股"))
                {
                    if (!_lbtypelist.Contains("B"))
                        _lbtypelist.Add("B");
                    if (!_lbtypelist.Contains("S"))
                        _lbtypelist.Add("S");
                    if (!_lbtypelist.Contains("X"))
                        _lbtypelist.Add("X");
                }
                else if (item.Equals("大商"))
                {
                    if (!_lbtypelist.Contains("D"))
                        _lbtypelist.Add("D");
                }
                else
                {
                    if (item.Contains("大行"))
                    {
                        if (!_lbtypelist.Contains("B"))
                            _lbtypelist.Add("B");
                    }
                    if (item.Contains("股份"))
                    {
                        if (!_lbtypelist.Contains("S"))
                            _lbtypelist.Add("S");
                    }
                    if (item.Contains("新股份"))
                    {
                        if (!_lbtypelist.Contains("X"))
                            _lbtypelist.Add("X");
                    }
                    if (item.Contains("大城商"))
                    {
                        if (!_lbtypelist.Contains("D"))
                            _lbtypelist.Add("D");
                    }
                    if (item.Contains("城商"))
                    {
                        if (!_lbtypelist.Contains("C"))
                            _lbtypelist.Add("C");
                    }
                    if (item.Contains("农商"))
                    {
                        if (!_lbtypelist.Contains("R"))
                            _lbtypelist.Add("R");
                    }
                    if (item.Contains("其他"))
                    {
                        if (!_lbtypelist.Contains("I，F"))
                            _lbtypelist.Add("I，F");
                    }
                    if (item.Contains("国股"))
                    {
                        if (!_lbtypelist.Contains("B"))
                            _lbtypelist.Add("B");
                        if (!_lbtypelist.Contains("S"))
                            _lbtypelist.Add("S");
                        if (!_lbtypelist.Contains("X"))
                            _lbtypelist.Add("X");
                    }
                    if (item.Contains("大商"))
                    {
                        if (!_lbtypelist.Contains("D"))
                            _lbtypelist.Add("D");
                    }


                    // The lookup tries banks whose ShortNames contain the fragment, then full
                    // names containing it, then, for fragments longer than four characters, full
                    // names containing its first four characters. Only the type of the first match
                    // is added.
                    var _lbtype = headbanklist.Where(x => x.ShortNames != null && x.ShortNames.Contains(item)).Select(x => x.type).ToList();
                    if (_lbtype.Count == 0)
                    {
                        _lbtype = headbanklist.Where(x => x.bankfullname != null && x.bankfullname.Contains(item)).Select(x => x.type).ToList();
                    }
                    if (_lbtype.Count == 0)
                    {
                        if (item.Length > 4)
                        {
                            _lbtype = headbanklist.Where(x => x.bankfullname != null && x.bankfullname.Contains(item.Substring(0, 4))).Select(x => x.type).ToList();
                        }
                    }
                    if (_lbtype.Count > 0)
                    {
                        if (!_lbtypelist.Contains(_lbtype[0]))
                        {
                            _lbtypelist.Add(_lbtype[0]);
                        }
                    }
                }
            }
            return _lbtypelist;
        }

        #region



        bool IsChangeTraderA = false;



        decimal theQtyCount;
        bool BrokerFlag = false;
        bool IsDoubleClick;
        private void tbBroker_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // BrokerFlag is set to true by this handler and back to false by
            // tbBroker_PreviewTextInputUpdate.
            BrokerFlag = true;
        }
        private void tbBroker_PreviewTextInputUpdate(object sender, TextCompositionEventArgs e)
        {
            BrokerFlag = false;
        }
        /// <summary>
        /// Overwrites the fields of the shared brokerpo object, so every holder of that reference
        /// sees the new values. Unlike the other ToBrokerPo, it returns nothing and does not copy
        /// SerialNumber.
        /// </summary>
        private void ToBrokerPo(DataRowView dv)
        {
            brokerpo.Idb_key = dv["Idb_key"].ToString();
            brokerpo.AccountId = dv["AccountId"].ToString();
            brokerpo.AccountName = dv["AccountName"].ToString();
            brokerpo.Account = dv["Account"].ToString();
            brokerpo.UpdateTime = dv["UpdateTime"].ToString();
            brokerpo.PinYin = dv["PinYin"].ToString();
            brokerpo.Term_ids = dv["Term_ids"].ToString();
        }


        /// <summary>
        /// Blocks any typed text that is not made of digits and dots. It then builds the would-be
        /// text by inserting the typed text at the caret, without removing any selected text, and
        /// accepts it only if it parses as a decimal from 0 to 100. For example, "9" followed by
        /// "5" gives 95, which is kept, and another "5" gives 955, which is blocked.
        /// </summary>
        private void tbNumber_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {

            Regex re = new Regex("^[0-9.]+$");
            e.Handled = !re.IsMatch(e.Text);
            if (e.Handled)
            {
                return;
            }
            int maxvalue = 100;
            int minvalue = 0;
            decimal _Max;
            _Max = new decimal();

            string qty = this.tbNumber.Text.Trim();
            // Clamps the caret position to the trimmed text's length so the Insert call stays in
            // range.
            int cursor = Math.Min(this.tbNumber.SelectionStart, qty.Length);
            string fu = qty.Insert(cursor, e.Text);
            string aPri = fu.Substring(0, 1);
            if (decimal.TryParse(fu, out _Max))
            {
                if ((_Max > maxvalue || _Max < minvalue))
                {
                    e.Handled = true;
                    return;
                }
            }
            else
            {
                e.Handled = true;
                return;
            }
        }

        private void tbPrice_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
        }
        #endregion

        /// <summary>
        /// Raised with true when the broker box is double-clicked.
        /// </summary>
        public event Action<bool> OnDoubleClickChild;

        private void tbBroker_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                OnDoubleClickChild?.Invoke(true);
            }
        }

        private void lbside_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Makes the second side item selected whenever the first is not, so the side list is
            // never left empty. The change this causes raises the event again, which finds the
            // same state and stops.
            if (lbiBid.IsSelected)
            {
                lbiOfr.IsSelected = false;
            }
            else
            {
                lbiOfr.IsSelected = true;
            }
        }

        private void tbText_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Every edit of the topic text makes a synchronous analysis request.
            Parsingorigina();
        }

        private void ListBoxItem_MouseLeftButtonUp_date(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Toggles the Collection flag and repaints both toggles to match it.
        /// </summary>
        private void borNone_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (theMaturitydate == CollectionDate)
            {
                theMaturitydate = "";
            }
            else
            {
                theMaturitydate = CollectionDate;
            }
            SetColorSel();
        }

        private void ListBoxItem_MouseLeftButtonUp_date1(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Paints borNone with the pair SetColorSel uses for an unset flag and clears
        /// theMaturitydate.
        /// </summary>
        private void setColorSel()
        {
            Color c1 = (Color)ColorConverter.ConvertFromString("#183833");
            Color c2 = (Color)ColorConverter.ConvertFromString("#FFEBC8");
            borNone.Background = new SolidColorBrush(c1);
            txtNone.Foreground = new SolidColorBrush(c2);
            theMaturitydate = "";
        }

        /// <summary>
        /// Paints borNone with the pair SetColorSel uses for a set flag and sets theMaturitydate to
        /// CollectionDate.
        /// </summary>
        private void setColorNoSel()
        {
            Color c3 = (Color)ColorConverter.ConvertFromString("#FF9300");
            Color c4 = (Color)ColorConverter.ConvertFromString("#000000");
            borNone.Background = new SolidColorBrush(c3);
            txtNone.Foreground = new SolidColorBrush(c4);
            theMaturitydate = CollectionDate;
        }

        /// <summary>
        /// Clears the direct-bank selection and, for non-blank text, splits on ASCII commas, maps
        /// the names through GetlbType and selects each item whose Tag contains any returned type.
        /// Blank text leaves the list cleared, and names separated by full-width commas are looked
        /// up as one fragment.
        /// </summary>
        private void txtzth_TextChanged(object sender, TextChangedEventArgs e)
        {
            zthNotchange = false;
            lbDirectBank.SelectedItem = null;
            string text = txtzth.Text;
            if (text.Trim() == "")
            {
                return;
            }
            string[] banknamelist = text.Split(',');
            List<string> typelist = GetlbType(banknamelist);
            foreach (ListBoxItem item in lbDirectBank.Items)
            {
                foreach (string type in typelist)
                {
                    if (item.Tag.ToString().Contains(type))
                    {
                        lbDirectBank.SelectedItems.Add(item);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Applies the same rule to the acceptance list. For example, "国股" selects the items tagged
        /// B, S and X.
        /// </summary>
        private void txtcdh_TextChanged(object sender, TextChangedEventArgs e)
        {
            cdhNotchange = false;
            lbAcceptingBank.SelectedItem = null;
            string text = txtcdh.Text;
            if (text.Trim() == "")
            {
                return;
            }
            string[] banknamelist = text.Split(',');
            List<string> typelist = GetlbType(banknamelist);
            foreach (ListBoxItem item in lbAcceptingBank.Items)
            {
                foreach (string type in typelist)
                {
                    if (item.Tag.ToString().Contains(type))
                    {
                        lbAcceptingBank.SelectedItems.Add(item);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Re-runs the analysis on the current topic text without the text having to change.
        /// </summary>
        private void bt_Refresh_Click(object sender, RoutedEventArgs e)
        {
            Parsingorigina();
        }

        /// <summary>
        /// Toggles the During flag and repaints both toggles; GetQuotationAuditModel appends the
        /// token when it is set.
        /// </summary>
        private void bd_DuringTheYear_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (_duringTheYear == DuringTheYearDate)
            {
                _duringTheYear = "";
            }
            else
            {
                _duringTheYear = DuringTheYearDate;
            }
            SetColorSel();
        }
    }
}
