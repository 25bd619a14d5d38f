/*
 * Collects the counterpart-institution part of a bill: institution, trader, city, brokers with
 * their commission shares, the commission type and any no-commission or NC reason. Choosing an
 * institution sets the trader lookup's institution key. Choosing a trader looks up their manager
 * list in CRM and fills the main broker, and fills the institution if none is set yet. A separate
 * institution selector fills the remark broker from that institution's first contact. The number
 * of broker rows (1 to 4) lives in brokerCount and is applied by SetBrokerStatus, and each share
 * box is range-checked and then checked as a set to total 100. Validation results sit on the input
 * boxes themselves, and BrokerChanged and ProportionChanged tell the host when to read them again.
 */
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RALMETEC.Bill.Plugin.CommonControl;
using RALMETEC.Bill.Plugin.CRM;
using RALMETEC.Bill.Plugin.Enum;
using RALMETEC.Bill.Plugin.Model;
using RALMETEC.Bill.Plugin.Model.DcsModel;
using RALMETEC.Bill.Plugin.Utils.DcsConsts;
using RALMETEC.Bill.Plugin.Utils;
using RALMETEC.Common.Intf.CRM;
using RALMETEC.Common.Model.CRM;
using System;
using System.Linq;

namespace RALMETEC.Bill.Plugin.BillDCS.BillUserControl
{
    public partial class InstitutionalControl : UserControl
    {
        #region Const
        /// <summary>
        /// Error text put on all four share boxes when their total is not exactly 100.
        /// </summary>
        private const string ErrorMessage = "佣金比例之和必须为100";
        #endregion
        /// <summary>
        /// Plain accessor over brokerCount; setting it does not refresh the layout, so callers that
        /// need the rows redrawn use ReAllFlash instead.
        /// </summary>
        public int BrokerCount
        {
            get { return brokerCount; }
            set { brokerCount = value; }
        }
        /// <summary>
        /// Number of visible broker rows; SetBrokerStatus only acts on values 1 to 4.
        /// </summary>
        private int brokerCount = 1;//代经纪数量
        private Dictionary<string, BrokerInfoPo> dicBroker = new Dictionary<string, BrokerInfoPo>();
        /// <summary>
        /// 查询条件
        /// </summary>
        public DcsConditions DcsCondition { get; set; }
        /// <summary>
        /// BrokerChanged is raised after every SetBrokerStatus run, and ProportionChanged after
        /// edits that can change whether the form is valid, so a host can recheck without polling.
        /// </summary>
        public event Action BrokerChanged;
        public event Action ProportionChanged;

        public InstitutionalControl()
        {
            InitializeComponent();
            init();       
        }

        /// <summary>
        /// Wires handlers and sets defaults; the order of steps decides which handlers run during
        /// setup.
        /// </summary>
        private void init()
        {
            cb_Institution.SelectItemChanged += Cb_Institution_SelectItemChanged;
            cb_Trader.SelectItemChanged += Cb_Trader_SelectItemChanged;
            cbi_inst.SelectItemChanged += Cbi_inst_SelectItemChanged1;
            // The commission-cut dropdown gets its enum list either way and is only preselected
            // and enabled when the N option starts checked.
            if (cb_BrokerageN.IsChecked.Value)
            {
                cb_brokerageCutNoteBid.ItemsSource = EnumHelper.GetEnumDescriptionList<NoCommissionEnum>();
                cb_brokerageCutNoteBid.SelectedIndex = 3;
                cb_brokerageCutNoteBid.IsEnabled = true;
            }
            else
            {
                cb_brokerageCutNoteBid.ItemsSource = EnumHelper.GetEnumDescriptionList<NoCommissionEnum>();
                cb_brokerageCutNoteBid.SelectedIndex = -1;
                cb_brokerageCutNoteBid.IsEnabled = false;
            }
            // Hooked after the initial SelectedIndex is set, so the default selection does not run
            // the reason-box logic during setup.
            cb_brokerageCutNoteBid.SelectionChanged += Cb_brokerageCutNoteBid_SelectionChanged;
            cb_TransactionMode.ItemsSource = EnumHelper.GetEnumDescriptionList<TransactionModeEnum>();
            cb_TransactionMode.SelectedIndex = 3;
            SetBrokerStatus();
            // With brokerCount at 1, SetBrokerStatus has just written "0" to shares B, C and D, so
            // giving A "100" makes the total pass the 100 check from the start.
            tb_BrokerProportionA.Text = "100";
            SetPayForInfo();
            // Same state as cb_BrokerageC_Click sets when C starts checked: the dropdown is hidden
            // and the reason box shows fixed read-only text.
            if (cb_BrokerageC.IsChecked.Value)
            {
                cb_BrokerageB.IsChecked = false;
                cb_BrokerageN.IsChecked = false;
                this.tb_Brokerage.Text = "CNY";
                cb_brokerageCutNoteBid.SelectedIndex = -1;
                cb_brokerageCutNoteBid.IsEnabled = true;
                this.cb_brokerageCutNoteBid.Visibility = Visibility.Hidden;
                this.tb_Reason.Text = "正常佣金";
                this.tb_Reason.Visibility = Visibility.Visible;
                this.tb_Reason.IsEnabled = false;
                this.tb_Reason.Width = 170;
            }
            // Hooked last so the reason text written above does not trigger validation or
            // ProportionChanged while the control is still being built.
            tb_Reason.TextChanged += Tb_Reason_TextChanged;
            tb_ncInfo.TextChanged += Tb_ncInfo_TextChanged;

        }

        /// <summary>
        /// Remark-broker lookup for the second institution selector: it asks CRM for up to 10
        /// contacts and uses only the first contact's manager list.
        /// </summary>
        private void Cbi_inst_SelectItemChanged1(CrmInst obj)
        {
            if (obj != null)
            {
                // A non-empty result whose first entry or manager list is null leaves the remark
                // broker as it was; only an empty or null result clears it.
                var dt = CRMService.Instance.GetContactByInst(obj.idbkey, 10);
                if (dt != null && dt.Count > 0)
                {
                    if (dt[0] != null && dt[0].ManagerList != null)
                    {
                        ReflashRemarkBroker(dt[0].ManagerList);
                    }
                }
                else {
                    sbc_Ramarksbroker.DataContext = null;
                }
            }
            else {
                sbc_Ramarksbroker.DataContext = null;
            }
        }

        /// <summary>
        /// NC reason is required only while cbx_nc is checked; unchecking disables the box, blanks
        /// it and marks it valid, so a stale empty reason never blocks the form.
        /// </summary>
        private void Tb_ncInfo_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.cbx_nc.IsChecked.Value)
            {
                this.tb_ncInfo.IsEnabled = true;
                if (string.IsNullOrWhiteSpace(this.tb_ncInfo.Text))
                {
                    this.tb_ncInfo.ErrorMessage = "NC原因不能为空";
                    this.tb_ncInfo.ValidationResult = false;
                }
                else
                {
                    this.tb_ncInfo.ErrorMessage = string.Empty;
                    this.tb_ncInfo.ValidationResult = true;
                }
            }
            else
            {
               this.tb_ncInfo.IsEnabled = false;
               this.tb_ncInfo.Text = BaseConsts.EmptyContent;
               this.tb_ncInfo.ErrorMessage = string.Empty;
               this.tb_ncInfo.ValidationResult = true;
            }
            ProportionChanged?.Invoke();
        }

        /// <summary>
        /// The reason is mandatory only when the commission-cut dropdown is at index 6, the one
        /// entry that opens the free-text reason; any other index always passes.
        /// </summary>
        private void Tb_Reason_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (cb_brokerageCutNoteBid.SelectedIndex == 6 && string.IsNullOrWhiteSpace(this.tb_Reason.Text))
            {
                this.tb_Reason.ValidationResult = false;
                this.tb_Reason.ErrorMessage = "免佣原因不能为空";
            }
            else
            {
                this.tb_Reason.ValidationResult = true;
                this.tb_Reason.ErrorMessage = string.Empty;
            }
            ProportionChanged?.Invoke();
        }

        private void PaymentInfo_Checked(object sender, RoutedEventArgs e)
        {
            SetPayForInfo();
        }

        private void Cbi_inst_SelectItemChanged(CrmInst obj)
        {
        }

        /// <summary>
        /// A null trader marks the trader box invalid. A non-null trader clears the error only when
        /// an institution key is set, and otherwise leaves the previous state.
        /// </summary>
        private void SetTrader(DataGridDataPo obj)
        {
            if (obj!=null)
            {
                if (!string.IsNullOrWhiteSpace(cb_Trader.InstKey))
                {
                    this.cb_Trader.tbInst.ErrorMessage = string.Empty;
                    this.cb_Trader.tbInst.ValidationResult = true;
                }
            }
            else 
            {
                this.cb_Trader.tbInst.ErrorMessage = "交易员不能为空";
                this.cb_Trader.tbInst.ValidationResult = false;
            }
        }

        /// <summary>
        /// Index 6 splits the row between a narrow dropdown (70) and an editable reason box (100)
        /// that starts empty and invalid until text is typed. Other indexes give the dropdown the
        /// full 170 and hide the reason.
        /// </summary>
        private void Cb_brokerageCutNoteBid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cb_brokerageCutNoteBid.SelectedIndex==6)
            {
                this.cb_brokerageCutNoteBid.Width = 70;
                this.tb_Reason.Visibility = Visibility.Visible;
                this.tb_Reason.Width = 100;
                this.tb_Reason.IsEnabled = true;
                this.tb_Reason.Text = string.Empty;
                this.tb_Reason.ValidationResult = false;
                this.tb_Reason.ErrorMessage = "免佣原因不能为空";
            }
            else
            {
                this.cb_brokerageCutNoteBid.Width = 170;
                this.tb_Reason.Visibility = Visibility.Hidden;
                this.tb_Reason.IsEnabled = false;
                this.tb_Reason.Text = string.Empty;
                this.tb_Reason.ValidationResult = true;
                this.tb_Reason.ErrorMessage = string.Empty;
            }
            ProportionChanged?.Invoke();
        }

        /// <summary>
        /// Trader selection drives the rest of the form: it validates, may back-fill the
        /// institution, then picks the main broker from the trader's managers.
        /// </summary>
        private void Cb_Trader_SelectItemChanged(DataGridDataPo obj)
        {
            SetTrader(obj);
            // Back-fill only when no institution is chosen yet, so an institution the user picked
            // is never overwritten by the trader's own institution.
            if (cb_Institution.DataContext==null&&obj!=null)
            {
                var data = CRMService.Instance.GetInstBykey(obj.InstIdbKey);
                if (data!=null)
                {
                    cb_Institution.DataContext = data;
                    cb_Trader.InstKey = data.idbkey;
                    tb_City.Text = data.cityvalue;
                }
            }
            // A trader without a manager list keeps the previous broker; ReflashBroker is not
            // called to clear it.
            if (obj!=null&&obj.ManagerList!=null)
            {
                ReflashBroker(obj.ManagerList);
            }
            ProportionChanged?.Invoke();
        }

        /// <summary>
        /// Matches managerList against up to 100 brokers from CRM and binds the first match, in
        /// table order, to sbc_broker. If nothing matches, the binding is left unchanged; it is
        /// only cleared when the list or table is empty.
        /// </summary>
        private void ReflashBroker(List<string> managerList)
        {
            if (managerList != null && managerList.Count > 0)
            {
                var data = CRMService.Instance.GetAllBroker(100);
                if (data != null && data.Rows.Count > 0)
                {
                    foreach (DataRow dr in data.Rows)
                    {
                        // Ids are compared as strings, so a manager entry must equal the row's
                        // Idb_key text exactly.
                        if (managerList.Contains(dr["Idb_key"].ToString()))
                        {
                            BrokerInfoPo brokerInfoPo = new BrokerInfoPo();
                            brokerInfoPo.Idb_key = dr["Idb_key"].ToString();
                            brokerInfoPo.AccountId = dr["AccountId"].ToString();
                            brokerInfoPo.AccountName = dr["AccountName"].ToString();
                            brokerInfoPo.Account = dr["Account"].ToString();
                            brokerInfoPo.UpdateTime = dr["UpdateTime"].ToString();
                            brokerInfoPo.PinYin = dr["PinYin"].ToString();
                            brokerInfoPo.Term_ids = dr["Term_ids"].ToString();
                            brokerInfoPo.SerialNumber = dr["SerialNumber"].ToString();
                            // Returning at the first hit means later managers in the list are
                            // ignored, even if several are brokers.
                            this.sbc_broker.DataContext = brokerInfoPo;
                            return;
                        }

                    }
                }
                else
                {
                    this.sbc_broker.DataContext = null;
                }

            }
            else
            {
                this.sbc_broker.DataContext = null;
            }
        }

        /// <summary>
        /// Same matching as ReflashBroker, but the result goes to the remark-broker selector
        /// sbc_Ramarksbroker.
        /// </summary>
        private void ReflashRemarkBroker(List<string> managerList)
        {
            if (managerList != null && managerList.Count > 0)
            {
                var data = CRMService.Instance.GetAllBroker(100);
                if (data != null && data.Rows.Count > 0)
                {
                    foreach (DataRow dr in data.Rows)
                    {
                        if (managerList.Contains(dr["Idb_key"].ToString()))
                        {
                            BrokerInfoPo brokerInfoPo = new BrokerInfoPo();
                            brokerInfoPo.Idb_key = dr["Idb_key"].ToString();
                            brokerInfoPo.AccountId = dr["AccountId"].ToString();
                            brokerInfoPo.AccountName = dr["AccountName"].ToString();
                            brokerInfoPo.Account = dr["Account"].ToString();
                            brokerInfoPo.UpdateTime = dr["UpdateTime"].ToString();
                            brokerInfoPo.PinYin = dr["PinYin"].ToString();
                            brokerInfoPo.Term_ids = dr["Term_ids"].ToString();
                            brokerInfoPo.SerialNumber = dr["SerialNumber"].ToString();
                            this.sbc_Ramarksbroker.DataContext = brokerInfoPo;
                            return;
                        }

                    }
                }
                else
                {
                    this.sbc_Ramarksbroker.DataContext = null;
                }

            }
            else
            {
                this.sbc_Ramarksbroker.DataContext = null;
            }
        }

        /// <summary>
        /// Selecting an institution narrows the trader lookup to it and reloads the trader list.
        /// Clearing it removes the key and puts the blank placeholder in the city box.
        /// </summary>
        private void Cb_Institution_SelectItemChanged(CrmInst obj)
        {
            if (obj!=null)
            {
                cb_Trader.InstKey = obj.idbkey;
                this.tb_City.Text = obj.cityvalue;
                // Reflash runs after InstKey is set so the reloaded trader list uses the new
                // institution.
                cb_Trader.Reflash();
            }
            else
            {
                this.cb_Trader.InstKey = string.Empty;
                this.tb_City.Text = BaseConsts.BlockEmptyContent;
            }
            ProportionChanged?.Invoke();
        }

       
        /// <summary>
        /// The three brokerage checkboxes act as one choice: checking one unchecks the other two. N
        /// writes "N(0)" and shows the cut dropdown preset to index 3, while unchecking N clears
        /// the text and disables the dropdown.
        /// </summary>
        private void cb_BrokerageN_Click(object sender, RoutedEventArgs e)
        {
            if (cb_BrokerageN.IsChecked.Value)
            {
                cb_BrokerageB.IsChecked = false;
                cb_BrokerageC.IsChecked = false;
                this.tb_Brokerage.Text = "N(0)";
                cb_brokerageCutNoteBid.IsEnabled = true;
                this.cb_brokerageCutNoteBid.Visibility = Visibility.Visible;
                cb_brokerageCutNoteBid.SelectedIndex = 3;                
            }
            else
            {
                this.tb_Brokerage.Text = "";
                cb_brokerageCutNoteBid.SelectedIndex = -1;
                cb_brokerageCutNoteBid.IsEnabled = false;
            }
        }

        /// <summary>
        /// 撮合费收取方式单选框选中事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cb_BrokerageB_Click(object sender, RoutedEventArgs e)
        {
            // Bridge option: the dropdown is reset and hidden, and the reason box shows fixed,
            // read-only normal-commission text at full width. Unchecking restores the dropdown and
            // hides the reason.
            if (cb_BrokerageB.IsChecked.Value)
            {
                cb_BrokerageN.IsChecked = false;
                cb_BrokerageC.IsChecked = false;
                this.tb_Brokerage.Text = "Bridge";
                // Resetting the index first matters: if the index changes, the SelectionChanged
                // handler hides and clears tb_Reason, and the lines below then show it again with
                // the fixed text.
                cb_brokerageCutNoteBid.SelectedIndex = -1;
                cb_brokerageCutNoteBid.IsEnabled = true;
                this.cb_brokerageCutNoteBid.Visibility = Visibility.Hidden;
                
                this.tb_Reason.Text = "正常佣金";
                this.tb_Reason.Visibility = Visibility.Visible;
                this.tb_Reason.Width =170;
                this.tb_Reason.IsEnabled = false;
            }
            else
            {
                this.tb_Brokerage.Text = "";
                cb_brokerageCutNoteBid.SelectedIndex = -1;
                this.cb_brokerageCutNoteBid.Visibility = Visibility.Visible;
                this.tb_Reason.Text = " ";
                this.tb_Reason.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// CNY佣金单选框选中事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cb_BrokerageC_Click(object sender, RoutedEventArgs e)
        {
            if (cb_BrokerageC.IsChecked.Value)
            {
                cb_BrokerageB.IsChecked = false;
                cb_BrokerageN.IsChecked = false;
                this.tb_Brokerage.Text = "CNY";
                // Same ordering as the Bridge option: the index reset runs its SelectionChanged
                // cleanup before the fixed reason text is written, so the text survives.
                cb_brokerageCutNoteBid.SelectedIndex = -1;
                cb_brokerageCutNoteBid.IsEnabled = true;
                this.cb_brokerageCutNoteBid.Visibility = Visibility.Hidden;
                this.tb_Reason.Text = "正常佣金";
                this.tb_Reason.Visibility = Visibility.Visible;
                this.tb_Reason.IsEnabled = false;
                this.tb_Reason.Width = 170;
            }
            else
            {
                this.tb_Brokerage.Text = "";
                cb_brokerageCutNoteBid.SelectedIndex = -1;
                this.cb_brokerageCutNoteBid.Visibility = Visibility.Visible;
                this.tb_Reason.Text = " ";
                this.tb_Reason.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// 添加代经纪信息点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void imTips_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The plus icons shown by SetBrokerStatus are on the last visible row only and are all
            // hidden at 4, so adding stops at four rows.
            brokerCount += 1;
            SetBrokerStatus();
        }

        /// <summary>
        /// 删除代经纪信息点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void minusSign_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            brokerCount -= 1;
            SetBrokerStatus();
        }

        /// <summary>
        /// 根据代经纪数量设置界面显示状态
        /// </summary>
        private void SetBrokerStatus()
        {
            // Rows 6 to 9 of gd_inst hold broker rows 1 to 4. A row is shown at height 30 and
            // hidden at height 0.
            switch (brokerCount)
            {
                case 1:
                    // Shrinking also resets the hidden rows: their broker selectors are emptied
                    // and their shares set to "0", so removed rows still add nothing to the 100
                    // total.
                    this.gd_inst.RowDefinitions[6].Height = new GridLength(30);
                    this.gd_inst.RowDefinitions[7].Height = new GridLength(0);
                    this.gd_inst.RowDefinitions[8].Height = new GridLength(0);
                    this.gd_inst.RowDefinitions[9].Height = new GridLength(0);
                    minusSign.Visibility = Visibility.Hidden;
                    imTips.Visibility = Visibility.Visible;
                    // At one row, all extra selectors and shares B, C and D are reset, and the
                    // minus icon is hidden, so the count cannot go below 1 from here.
                    sbc_broker1.SelectValuet = null;
                    sbc_broker1.DataContext = null;
                    sbc_broker2.SelectValuet = null;
                    sbc_broker2.DataContext = null;
                    sbc_broker3.SelectValuet = null;
                    sbc_broker3.DataContext = null;
                    tb_BrokerProportionB.Text = "0";
                    tb_BrokerProportionC.Text = "0";
                    tb_BrokerProportionD.Text = "0";
                    break;

                case 2:
                    this.gd_inst.RowDefinitions[6].Height = new GridLength(30);
                    this.gd_inst.RowDefinitions[7].Height = new GridLength(30);
                    this.gd_inst.RowDefinitions[8].Height = new GridLength(0);
                    this.gd_inst.RowDefinitions[9].Height = new GridLength(0);
                    minusSign.Visibility = Visibility.Visible;
                    imTips.Visibility = Visibility.Hidden;
                    minusSign1.Visibility = Visibility.Visible;
                    imTips1.Visibility = Visibility.Visible;
                    sbc_broker2.SelectValuet = null;
                    sbc_broker2.DataContext =null;
                    sbc_broker3.SelectValuet = null;
                    sbc_broker3.DataContext = null;
                    tb_BrokerProportionC.Text = "0"; 
                    tb_BrokerProportionD.Text = "0";
                    break;
                case 3:
                    this.gd_inst.RowDefinitions[6].Height = new GridLength(30);
                    this.gd_inst.RowDefinitions[7].Height = new GridLength(30);
                    this.gd_inst.RowDefinitions[8].Height = new GridLength(30);
                    this.gd_inst.RowDefinitions[9].Height = new GridLength(0);
                    minusSign.Visibility = Visibility.Visible;
                    imTips.Visibility = Visibility.Hidden;
                    minusSign1.Visibility = Visibility.Visible;
                    imTips1.Visibility = Visibility.Hidden;
                    minusSign2.Visibility = Visibility.Visible;
                    imTips2.Visibility = Visibility.Visible;
                    sbc_broker3.SelectValuet = null;
                    sbc_broker3.DataContext =null;
                    tb_BrokerProportionD.Text = "0";
                    break;
                case 4:
                    this.gd_inst.RowDefinitions[6].Height = new GridLength(30);
                    this.gd_inst.RowDefinitions[7].Height = new GridLength(30);
                    this.gd_inst.RowDefinitions[8].Height = new GridLength(30);
                    this.gd_inst.RowDefinitions[9].Height = new GridLength(30);
                    minusSign.Visibility = Visibility.Visible;
                    imTips.Visibility = Visibility.Hidden;
                    minusSign1.Visibility = Visibility.Visible;
                    imTips1.Visibility = Visibility.Hidden;
                    minusSign2.Visibility = Visibility.Visible;
                    imTips2.Visibility = Visibility.Hidden;
                    minusSign3.Visibility = Visibility.Visible;
                    imTips3.Visibility = Visibility.Hidden;
                    break;
                // Counts outside 1 to 4 change nothing in the layout, but BrokerChanged is still
                // raised below.
                default:
                    break;
            }
            // Raised on every call, including from init and ReFlash, so the host can re-read the
            // broker rows.
            BrokerChanged?.Invoke();
        }
        /// <summary>
        /// Switches to two brokers and splits the shares evenly: 50 plus 50 plus the zeros for C
        /// and D gives 100, which passes CheckPercent.
        /// </summary>
        public void ReFlash() 
        {
            brokerCount = 2;
            SetBrokerStatus();
            tb_BrokerProportionA.Text = "50";
            tb_BrokerProportionB.Text = "50";
        }

        /// <summary>
        /// Sets any count and redraws, but leaves the existing share texts as they are, so the
        /// total may no longer be 100.
        /// </summary>
        public void ReAllFlash(int count) 
        {
            brokerCount = count;
            SetBrokerStatus();
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Checking NC fills a default reason, and unchecking empties it. Writing Text triggers
        /// Tb_ncInfo_TextChanged first, and the lines below then force the box valid either way.
        /// </summary>
        private void cbx_nc_Click(object sender, RoutedEventArgs e)
        {
            if (this.cbx_nc.IsChecked.Value)
            {
                this.tb_ncInfo.IsEnabled = true;
                this.tb_ncInfo.Text = "客户不想要";
            }
            else
            {
                this.tb_ncInfo.IsEnabled = false;
                this.tb_ncInfo.Text = BaseConsts.EmptyContent;

            }
            this.tb_ncInfo.ErrorMessage = string.Empty;
            this.tb_ncInfo.ValidationResult = true;
            ProportionChanged?.Invoke();
        }

        private void PaymentInfo_Click(object sender, RoutedEventArgs e)
        {
            SetPayForInfo();
        }

        private void SetPayForInfo()
        {
        }

        private void cb_Inst_Click(object sender, RoutedEventArgs e)
        {
            // Without a bound condition or order there is nothing to write to. Only the bid side
            // (BidOrOfr 0) is updated here: "2" when checked, "1" when not.
            if (this.DcsCondition == null || this.DcsCondition.DcsOrder == null) return;
            if (this.DcsCondition.BidOrOfr == 0)
            {
                if (this.cb_Inst.IsChecked.Value)
                {
                    this.DcsCondition.DcsOrder.bidBridge = "2";
                }
                else
                {
                    this.DcsCondition.DcsOrder.bidBridge = "1";
                }
            }
        }

        private void tb_Trader_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The trimmed trader text goes to the bid or offer agent code: BidOrOfr 0 means bid,
            // and any other value means offer.
            if (this.DcsCondition == null || this.DcsCondition.DcsOrder == null) return;
            if (this.DcsCondition.BidOrOfr == 0)
            {
                this.DcsCondition.DcsOrder.bidBankAgentCode = this.tb_Trader.Text.Trim();
            }
            else
            {
                this.DcsCondition.DcsOrder.ofrBankAgentCode = this.tb_Trader.Text.Trim();
            }
        }

        /// <summary>
        /// Any change to the brokerage text drops all three preset options and re-enables the cut
        /// dropdown at index 3, so a typed value is treated as a custom commission.
        /// </summary>
        private void tb_Brokerage_TextChanged(object sender, TextChangedEventArgs e)
        {
            cb_BrokerageN.IsChecked = false;
            cb_BrokerageB.IsChecked = false;
            cb_BrokerageC.IsChecked = false;
            cb_brokerageCutNoteBid.IsEnabled = true;
            cb_brokerageCutNoteBid.SelectedIndex = 3;
        }

        /// <summary>
        /// Runs before typed text is applied and also makes the dropdown visible again, undoing the
        /// hidden state that the Bridge or CNY option leaves behind.
        /// </summary>
        private void tb_Brokerage_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            cb_BrokerageN.IsChecked = false;
            cb_BrokerageB.IsChecked = false;
            cb_BrokerageC.IsChecked = false;
            cb_brokerageCutNoteBid.Visibility = Visibility.Visible;
            cb_brokerageCutNoteBid.IsEnabled = true;
            cb_brokerageCutNoteBid.SelectedIndex = 3;
        }

        /// <summary>
        /// Copies the selected channel value to bidChannel when BidOrOfr is 0, and to ofrChannel
        /// otherwise.
        /// </summary>
        private void cb_TransactionMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.DcsCondition == null || this.DcsCondition.DcsOrder == null) return;
            if (this.DcsCondition.BidOrOfr == 0)
            {
                this.DcsCondition.DcsOrder.bidChannel = this.cb_TransactionMode.SelectedValue.ToString();
            }
            else
            {
                this.DcsCondition.DcsOrder.ofrChannel = this.cb_TransactionMode.SelectedValue.ToString();
            }
        }

        private void tb_BrokerProportionA_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetBrokerProportion(1);
        }

        private void tb_BrokerProportionB_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetBrokerProportion(2);
        }

        private void tb_BrokerProportionC_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetBrokerProportion(3);
        }

        private void tb_BrokerProportionD_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetBrokerProportion(4);
        }

        /// <summary>
        /// Checks one share box (1 to 4 stands for A to D): text that is blank, not a decimal, or
        /// outside 0 to 100 is cleared. For example "150" and "abc" both become empty. The total is
        /// then rechecked and ProportionChanged is raised.
        /// </summary>
        private void SetBrokerProportion(int number)
        {
            switch (number)
            {
                case 1:
                    if (!string.IsNullOrWhiteSpace(tb_BrokerProportionA.Text.Trim()))
                    {
                        decimal param;
                        // decimal.TryParse uses the current culture, so the accepted decimal
                        // separator depends on the machine's settings.
                        if (!decimal.TryParse(tb_BrokerProportionA.Text, out param))
                        {
                            tb_BrokerProportionA.Text = string.Empty;
                        }
                        else if (param > 100 || param < 0)
                        {
                            tb_BrokerProportionA.Text = string.Empty;
                        }
                    }
                    else
                    {
                        tb_BrokerProportionA.Text = string.Empty;
                    }
                    break;
                case 2:
                    if (!string.IsNullOrWhiteSpace(tb_BrokerProportionB.Text.Trim()))
                    {
                        decimal param;
                        if (!decimal.TryParse(tb_BrokerProportionB.Text, out param))
                        {
                            tb_BrokerProportionB.Text = string.Empty;
                        }
                        else if (param > 100 || param < 0)
                        {
                            tb_BrokerProportionB.Text = string.Empty;
                        }
                    }
                    else
                    {
                        tb_BrokerProportionB.Text = string.Empty;
                    }
                    break;
                case 3:
                    if (!string.IsNullOrWhiteSpace(tb_BrokerProportionC.Text.Trim()))
                    {
                        decimal param;
                        if (!decimal.TryParse(tb_BrokerProportionC.Text, out param))
                        {
                            tb_BrokerProportionC.Text = string.Empty;
                        }
                        else if (param > 100 || param < 0)
                        {
                            tb_BrokerProportionC.Text = string.Empty;
                        }
                    }
                    else
                    {
                        tb_BrokerProportionC.Text = string.Empty;
                    }
                    break;
                case 4:
                    if (!string.IsNullOrWhiteSpace(tb_BrokerProportionD.Text.Trim()))
                    {
                        decimal param;
                        if (!decimal.TryParse(tb_BrokerProportionD.Text, out param))
                        {
                            tb_BrokerProportionD.Text = string.Empty;
                        }
                        else if (param > 100 || param < 0)
                        {
                            tb_BrokerProportionD.Text = string.Empty;
                        }
                    }
                    else
                    {
                        tb_BrokerProportionD.Text = string.Empty;
                    }
                    break;
                default:
                    break;
            }

            // The bool result is not used here; CheckPercent's visible effect is the validation
            // state it writes to all four boxes.
            CheckPercent();
            ProportionChanged?.Invoke();
        }

        /// <summary>
        /// Fills blank shares with "0", adds all four, and marks all boxes valid or invalid
        /// together. For example 60+30+0+0=90 fails on all four, while 50+50+0+0=100 passes.
        /// </summary>
        private bool CheckPercent()
        {
            // Writing "0" re-raises that box's TextChanged, which runs SetBrokerProportion and
            // this check again with the corrected value.
            if (string.IsNullOrWhiteSpace(tb_BrokerProportionA.Text))
            {
                this.tb_BrokerProportionA.Text = "0";
            }
            // B, C and D are null-checked before use; in the sum, a null box gives null text,
            // which Convert.ToDecimal turns into 0.
            if (this.tb_BrokerProportionB!= null && string.IsNullOrWhiteSpace(tb_BrokerProportionB.Text))
            {
                this.tb_BrokerProportionB.Text = "0";
            }
            if (this.tb_BrokerProportionC != null && string.IsNullOrWhiteSpace(tb_BrokerProportionC.Text))
            {
                this.tb_BrokerProportionC.Text = "0";
            }
            if (this.tb_BrokerProportionD != null && string.IsNullOrWhiteSpace(tb_BrokerProportionD.Text))
            {
                this.tb_BrokerProportionD.Text = "0";
            }
            // The total must equal 100 exactly as a decimal, so 33.33+33.33+33.34 passes but
            // 33.33×3 = 99.99 fails.
            if (Convert.ToDecimal(this.tb_BrokerProportionA?.Text) +Convert.ToDecimal(this.tb_BrokerProportionB?.Text) +Convert.ToDecimal(this.tb_BrokerProportionC?.Text) +Convert.ToDecimal(this.tb_BrokerProportionD?.Text) != 100)
            {
                if (this.tb_BrokerProportionA != null)
                {
                    this.tb_BrokerProportionA.ValidationResult = false;
                    this.tb_BrokerProportionA.ErrorMessage = ErrorMessage;
                }

                if (this.tb_BrokerProportionB != null)
                {
                    this.tb_BrokerProportionB.ValidationResult = false;
                    this.tb_BrokerProportionB.ErrorMessage = ErrorMessage;
                }
                if (this.tb_BrokerProportionC != null)
                {
                    this.tb_BrokerProportionC.ValidationResult = false;
                    this.tb_BrokerProportionC.ErrorMessage = ErrorMessage;
                }
                if (this.tb_BrokerProportionD != null)
                {
                    this.tb_BrokerProportionD.ValidationResult = false;
                    this.tb_BrokerProportionD.ErrorMessage = ErrorMessage;
                }

                // All boxes are flagged, not only the one edited, because the error is about the
                // total and no single share can be blamed.
                return false;
            }
            else
            {
                if(this.tb_BrokerProportionA != null)
                {
                    this.tb_BrokerProportionA.ValidationResult = true;
                    this.tb_BrokerProportionA.ErrorMessage = string.Empty;
                }
                
                if (this.tb_BrokerProportionB != null)
                {
                    this.tb_BrokerProportionB.ValidationResult = true;
                    this.tb_BrokerProportionB.ErrorMessage = string.Empty;
                }
                if (this.tb_BrokerProportionC != null)
                {
                    this.tb_BrokerProportionC.ValidationResult = true;
                    this.tb_BrokerProportionC.ErrorMessage = string.Empty;
                }
                if (this.tb_BrokerProportionD != null)
                {
                    this.tb_BrokerProportionD.ValidationResult = true;
                    this.tb_BrokerProportionD.ErrorMessage = string.Empty;
                }

                return true;
            }
        }
    }
}
