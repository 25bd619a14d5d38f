/*
 * Provides a window for entering or editing a bill quote: side, star priority, acceptor and
 * direct-discount bank categories, maturity months or periods, quantity and unit, price, quoting
 * institution, trader, broker, topic text, remark, and an optional Excel detail list or image.
 * CreateInstrance hands out one shared instance, and OnClosing clears it. Action decides what
 * happens on Loaded and OK: with "1", setUI copies UpdateOffer into the controls, and for both "0"
 * and "1" SetOffer copies the controls back before btnOk_Click submits on a pool thread. Imports
 * run on a pool thread, sort rows into three lists by their bill status, and then ImportDetails
 * fills quantity, months and bank categories into the form. Typing topic text asks the server to
 * parse it and fills the form from the reply.
 */
using RALMETEC.Bill.Plugin.BillDCS.BillUserControl;
using RALMETEC.Bill.Plugin.CRM;
using RALMETEC.Bill.Plugin.Model;
using RALMETEC.Bill.Plugin.Utils;
using RALMETEC.Common.CRM;
using RALMETEC.Common.Model.CRM;
using RALMETEC.Frame.UI;
using RALMETEC.Frame.Utils;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace RALMETEC.Bill.Plugin.BillQuote
{
    /// <summary>
    /// InputUI.xaml 的交互逻辑
    /// </summary>
    public partial class InputUI : Window, INotifyPropertyChanged, IProcessUI
    {
        /// <summary>
        /// Holds the one window that CreateInstrance returns. OnClosing sets it back to null, so
        /// the next call after a close builds a fresh window instead of resetting the old one.
        /// </summary>
        private static InputUI inputUI;
        private ExcelHelper _excelHelper;
        private DataView _dataGridSource;
        /// <summary>
        /// The offer being shown or built. For Action "1" it must be assigned through UpdateOffer
        /// before Loaded, because setUI reads every field from it. For Action "0", btnOk_Click
        /// replaces it with a new object before SetOffer fills it.
        /// </summary>
        private RalmetecBrokerBillOffer updateOffer;
        private DataTable InstDT;
        private DataTable brokerDT;
        /// <summary>
        /// Token appended to the offer's Maturitydate string when the collection flag is on.
        /// theMaturitydate holds either this value or "", borNone_MouseDown toggles it, and
        /// SetColorSel paints from it.
        /// </summary>
        private const string CollectionDate = "Collection";
        /// <summary>
        /// Token for the during-the-year flag, kept in _duringTheYear the same way as
        /// CollectionDate is kept in theMaturitydate. SetOffer appends it after the month tags and
        /// the collection token.
        /// </summary>
        private const string DuringTheYearDate = "During";
        private string theMaturitydate = "";
        private string _duringTheYear = "";
        private const string DateFormat = "yyyy-MM-dd";

        /// <summary>
        /// Imported detail rows that QueryTransDetailsIsExist reported under neither status "1" nor
        /// status "0". btnOk_Click attaches this same collection object as OfferDetails. ImportFile
        /// clears it at the start of each import, and MessageBoxGUI_MClosed clears it when the
        /// column warning is dismissed.
        /// </summary>
        private ObservableCollection<RalmetecBrokerBillOfferdetail> detailsList = new ObservableCollection<RalmetecBrokerBillOfferdetail>();
        private bool IsChangeTraderA = false;
        private bool isfirtopen = true;

        /// <summary>
        /// The ShowSetUI_Loaded summary documents "0", "1" and "2". Only "0" and "1" have branches
        /// in Loaded and btnOk_Click. With any other value, OK submits updateOffer as it stands,
        /// without SetOffer and without attaching detailsList.
        /// </summary>
        private string _action = "";
        public string Action
        {
            get { return _action; }
            set { _action = value; }
        }
        /// <summary>
        /// Number of rows read by the last Excel import, counted before they are split into the
        /// three lists. ImportDetails compares it with transDetailsList.Count to detect a file in
        /// which every row is already traded.
        /// </summary>
        private int importCount = 0;
        /// <summary>
        /// Sum of the Qty cells from the last import. A cell that fails decimal.TryParse adds 0.
        /// ImportDetails adds it to theQtyCount and divides by 100000000 to show the total in the 亿
        /// unit.
        /// </summary>
        private decimal ImprotQtyCount = 0;
        /// <summary>
        /// Quantity of the offer being edited, converted from its unit in setUI. Qty "3" with unit
        /// 千万 gives 3 × 10000000 = 30000000. Qty "2.5" in any other unit gives 2.5 × 100000000 =
        /// 250000000. It stays 0 for new offers.
        /// </summary>
        private decimal theQtyCount = 0;
        private string excelName = "";
        private Dictionary<string, string> monthDic = new Dictionary<string, string>();
        /// <summary>
        /// Distinct month numbers (1 to 12) of the imported maturity dates, in the order first
        /// seen. ImportDetails selects ListEnddate.Items[month - 1] for each one, so month 3
        /// selects the third item.
        /// </summary>
        private List<int> monthdatelist;

        /// <summary>
        /// Imported rows whose bill id QueryTransDetailsIsExist reports with status "1". If this
        /// list or existDetailsList is non-empty, ImportDetails shows a summary instead of filling
        /// the form.
        /// </summary>
        private List<RalmetecBrokerBillOfferdetail> transDetailsList = new List<RalmetecBrokerBillOfferdetail>();
        /// <summary>
        /// Imported rows reported with status "0", which are counted as already in the bill store
        /// in the import summary.
        /// </summary>
        private List<RalmetecBrokerBillOfferdetail> existDetailsList = new List<RalmetecBrokerBillOfferdetail>();
        /// <summary>
        /// Base64 of the compressed image bytes. It is set only when the compressed length is under
        /// the limit checked in ImportFile, and SetOffer copies it into the offer's Picture.
        /// </summary>
        private string pictureBase = "";
        /// <summary>
        /// Path of the last file chosen or dropped, Excel or image. After a successful submit it is
        /// uploaded under the returned offer id.
        /// </summary>
        private string fileURL = string.Empty;
        /// <summary>
        /// Set to the acceptor bank name of the first imported row, and reset to "" as soon as any
        /// later row differs. It is written into txtcdh only when every row shares one name.
        /// </summary>
        private string acceptbank = "";
        private string directbank = "";
        /// <summary>
        /// Every row's acceptor and direct bank values, duplicates included. ImportDetails removes
        /// duplicates before mapping them to category tags with GetlbType.
        /// </summary>
        private List<string> acceptbanklist = new List<string>();
        private List<string> directbanklist=new List<string>();
        /// <summary>
        /// Cleared by txtcdh_TextChanged and txtzth_TextChanged. In edit mode, while both stay
        /// true, SetOffer takes the bank names from the selected category items instead of the text
        /// boxes.
        /// </summary>
        private bool cdhNotchange = true;
        private bool zthNotchange = true;
        private bool BrokerFlag = false;
        private bool IsDoubleClick = false;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Restores the unit choice saved in Consts.unit and links the pickers in a chain. Choosing
        /// an institution scopes the trader search, and choosing a trader picks the broker.
        /// </summary>
        public InputUI()
        {
            InitializeComponent();
            _excelHelper = new ExcelHelper();
            _dataGridSource = new DataView();
            this.Loaded += ShowSetUI_Loaded;
            this.MouseLeftButtonDown += InputUI_MouseLeftButtonDown;
            // The constructor runs on the window's own thread, so this Dispatcher.Invoke runs the
            // assignment at once.
            lbUnit.Dispatcher.Invoke(() =>
            {
                lbUnit.SelectedIndex = Consts.unit;
            });
            Icon = LocalEnv.ServerInfo.AppImage;

            tbQuotingbanksC.SelectItemChanged += TbQuotingbanksC_SelectItemChanged;
            
            tbTrader.SelectItemChanged += TbTrader_SelectItemChanged;

            // When the broker box is emptied, its default becomes the broker record of the
            // logged-in user.
            tbBroker.SetContentEmpty += TbBroker_SetContentEmpty;//经纪人的无内容事件
        }

       

        /// <summary>
        /// 经纪人的无内容事件
        /// </summary>
        private void TbBroker_SetContentEmpty()
        {
            // Looks the user's broker up by user id and uses only the first returned row. With no
            // rows, the default stays as it was.
            if (!string.IsNullOrEmpty(LocalEnv.UserInfo.UserId))//重置时经纪人为当前经纪人
            {
                DataTable BrokerDT = CRMDataHandler.Instance.SearchBillBrokerByKey(LocalEnv.UserInfo.UserId, 10);
                if (BrokerDT.Rows.Count > 0)
                {
                    BrokerInfoPo BrokerPo = toBrokerPo(BrokerDT.Rows[0]);
                    tbBroker.DefaultBrokerInfo = BrokerPo;
                }
            }
        }

        /// <summary>
        /// 经纪人和报价的联动绑定
        /// </summary>
        /// <param name="obj"></param>
        private void TbTrader_SelectItemChanged(RALMETEC.Common.Model.CRM.DataGridDataPo obj)
        {
            #region 根据交易员信息绑定报价信息
            // Fills the institution from the trader only while no institution is chosen, so an
            // institution the user picked first is never replaced. Setting InstKey limits later
            // trader searches to that institution.
            if (tbQuotingbanksC.DataContext == null)//如果报价空 根据交易员绑定报价
            {
                if (obj != null)
                {
                    CrmInst inst = CRMService.Instance.GetInstBykey(obj.InstIdbKey);
                    if (inst != null)
                    {
                        tbQuotingbanksC.DataContext = inst;
                        tbTrader.InstKey = inst.idbkey;
                    }
                }
            }
            #endregion

            #region 绑定经纪人信息
            // A trader with a manager list hands the choice to ReflashBroker. A null trader or a
            // null list falls back to the logged-in user's broker record.
            if (obj != null && obj.ManagerList != null )
            {
                ReflashBroker(obj.ManagerList);
            }
            else
            {
                #region 初始化绑定信息
                if (!string.IsNullOrEmpty(LocalEnv.UserInfo.UserId))//初始化绑定的时候
                {
                    DataTable BrokerDT = CRMDataHandler.Instance.SearchBillBrokerByKey(LocalEnv.UserInfo.UserId, 10);
                    if (BrokerDT.Rows.Count > 0)
                    {
                        BrokerInfoPo BrokerPo = toBrokerPo(BrokerDT.Rows[0]);
                        tbBroker.DataContext = BrokerPo;
                    }
                }
                #endregion

            }
            #endregion
        }

        /// <summary>
        /// 绑定经纪人信息
        /// </summary>
        /// <param name="managerList"> 交易员绑定的经纪人列表</param>
        private void ReflashBroker(List<string> managerList)
        {
            // For a non-empty manager list, fetches the broker table and uses the first row, in
            // table order, whose Idb_key is in the list, then returns. If the table is null or
            // empty, the logged-in user's broker is used. If the table has rows but none match,
            // tbBroker keeps what it had.
            if (managerList!=null && managerList.Count>0)
            {
                #region 交易员对应的经纪人
                DataTable dt = CRMService.Instance.GetAllBroker(100);
                if (dt != null&& dt.Rows.Count>0)
                {
                    foreach (DataRow dv in dt.Rows)
                    {
                        if (managerList.Contains(dv["Idb_key"].ToString()))
                        {
                            BrokerInfoPo BrokerPo = new BrokerInfoPo();
                            BrokerPo.Idb_key = dv["Idb_key"].ToString();
                            BrokerPo.AccountId = dv["AccountId"].ToString();
                            BrokerPo.AccountName = dv["AccountName"].ToString();
                            BrokerPo.Account = dv["Account"].ToString();
                            BrokerPo.UpdateTime = dv["UpdateTime"].ToString();
                            BrokerPo.PinYin = dv["PinYin"].ToString();
                            BrokerPo.Term_ids = dv["Term_ids"].ToString();
                            BrokerPo.SerialNumber = dv["SerialNumber"].ToString();
                            tbBroker.DataContext = null;
                        
                            tbBroker.DataContext = BrokerPo;
                            return;
                        }
                    }
                }
                else//交易员对应的经纪人为空 默认本人
                {
                    #region 根据登录人显示经纪人
                    if (!string.IsNullOrEmpty(LocalEnv.UserInfo.UserId))
                    {
                        DataTable BrokerDT = CRMDataHandler.Instance.SearchBillBrokerByKey(LocalEnv.UserInfo.UserId, 10);
                        if (BrokerDT.Rows.Count > 0)
                        {
                            BrokerInfoPo BrokerPo = toBrokerPo(BrokerDT.Rows[0]);
                            tbBroker.DataContext = BrokerPo; 
                        }
                    }
                    #endregion
                }
                #endregion

            }
            else//交易员没有对应的经纪人 赋值为登录人
            {
                #region 根据登录人显示经纪人
                if (!string.IsNullOrEmpty(LocalEnv.UserInfo.UserId))
                {
                    DataTable BrokerDT = CRMDataHandler.Instance.SearchBillBrokerByKey(LocalEnv.UserInfo.UserId, 10);
                    if (BrokerDT.Rows.Count > 0)
                    {
                        BrokerInfoPo BrokerPo = toBrokerPo(BrokerDT.Rows[0]);
                        tbBroker.DataContext = BrokerPo;
                    }
                }
                #endregion
            }
        }

        /// <summary>
        /// 报价对交易员的单项联动
        /// </summary>
        /// <param name="obj"></param>
        private void TbQuotingbanksC_SelectItemChanged(CrmInst obj)
        {
            // A chosen institution scopes the trader box and reloads its trader list. A cleared
            // institution only empties InstKey and leaves the current trader in place.
            if (obj != null)
            {
                tbTrader.InstKey = obj.idbkey;
                tbTrader.Reflash();//重置输入框的同时刷新交易员信息
            }
            else
            {
                tbTrader.InstKey = string.Empty;
            }
        }
        /// <summary>
        /// Returns the shared window. isNewWin is true only when this call constructed it. An
        /// existing window is reset through ReshInputUI, which runs the Loaded logic at once with
        /// the Action and UpdateOffer it already holds.
        /// </summary>
        public static InputUI CreateInstrance(out Boolean isNewWin)
        {
            isNewWin = false;
            if (inputUI == null)
            {
                inputUI = new InputUI();
                isNewWin = true;
            }
            else
            {
                inputUI.ReshInputUI();
                isNewWin = false;
            }
            return inputUI;

        }
        /// <summary>
        /// Recreates the Excel helper and grid view, reapplies the saved unit and icon, and reruns
        /// ShowSetUI_Loaded. Detail lists, pictureBase, the flags and the text boxes are left as
        /// they are.
        /// </summary>
        private void ReshInputUI()
        {
            _excelHelper = new ExcelHelper();
            _dataGridSource = new DataView();
            lbUnit.Dispatcher.Invoke(() =>
            {
                lbUnit.SelectedIndex = Consts.unit;
            });
            Icon = LocalEnv.ServerInfo.AppImage;
            ShowSetUI_Loaded(null, null);
        }
        /// <summary>
        /// Raises PropertyChanged on set so bindings to DataGridSource refresh.
        /// </summary>
        public DataView DataGridSource
        {
            get { return _dataGridSource; }
            set
            {
                _dataGridSource = value;
                if (null != PropertyChanged)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("DataGridSource"));
                }
            }
        }
        public RalmetecBrokerBillOffer UpdateOffer
        {
            get { return updateOffer; }
            set { updateOffer = value; }
        }

        /// <summary>
        /// Lets the window be moved by dragging anywhere on its surface.
        /// </summary>
        private void InputUI_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }



        /// <summary>
        /// action = 0 新增
        /// action = 1 修改
        /// action = 2 复制
        /// </summary>
        private void ShowSetUI_Loaded(object sender, RoutedEventArgs e)
        {
            // For a new offer, widens the topic box, hides the manual parse button, and preselects
            // the logged-in user's broker. For an edit, fills the form from updateOffer only when
            // one was supplied.
            if (this._action.Equals("0"))
            {
                this.tbTexttopic.Width = 410;
                this.bt_Refresh.Visibility = Visibility.Collapsed;
                //初始化赋值
                if (!string.IsNullOrEmpty(LocalEnv.UserInfo.UserId))
                {
                    DataTable BrokerDT = CRMDataHandler.Instance.SearchBillBrokerByKey(LocalEnv.UserInfo.UserId, 10);
                    if (BrokerDT.Rows.Count > 0)
                    {
                        BrokerInfoPo BrokerPo = toBrokerPo(BrokerDT.Rows[0]);
                        tbBroker.DataContext = BrokerPo;
                    }
                }
            }
            else if (this._action.Equals("1"))
            {
                if (updateOffer != null)
                {
                    setUI();
                }
            }
        }
        /// <summary>
        /// Runs through Dispatcher.Invoke so it can be called from any thread. Side "Bid" selects
        /// the first item, and any other value selects the second. Priority "1" checks the star.
        /// </summary>
        private void setUI()
        {
            this.Dispatcher.Invoke(() =>
            {
                //方向
                if (this.updateOffer.Side.Equals("Bid"))
                {
                    this.lbside.SelectedIndex = 0;
                }
                else
                {
                    this.lbside.SelectedIndex = 1;
                }
                //星星
                if (this.updateOffer.Priority.Equals("1"))
                {
                    cbStar.IsChecked = true;
                }
                else
                {
                    cbStar.IsChecked = false;
                }
                //承属性
                if(!string.IsNullOrEmpty(updateOffer.Acceptbank))
                {
                    // Selects every item whose Tag letter occurs anywhere in Acceptbank and
                    // deselects the item shown as 无. The test is a substring match, so "X,D"
                    // selects both X and D. Items already selected are not cleared.
                    foreach (ListBoxItem item in lbAcceptingBank.Items)
                    {
                        if (item.Content.Equals("无"))
                        {
                            item.IsSelected = false;
                        }
                        if (updateOffer.Acceptbank.Contains("X") && item.Tag.Equals("X"))
                        {
                            item.IsSelected = true;
                        }
                        if (updateOffer.Acceptbank.Contains("D") && item.Tag.Equals("D"))
                        {
                            item.IsSelected = true;
                        }
                        if (updateOffer.Acceptbank.Contains("S") && item.Tag.Equals("S"))
                        {
                            item.IsSelected = true;
                        }
                        if (updateOffer.Acceptbank.Contains("B") && item.Tag.Equals("B"))
                        {
                            item.IsSelected = true;
                        }
                        if (updateOffer.Acceptbank.Contains("C") && item.Tag.Equals("C"))
                        {
                            item.IsSelected = true;
                        }
                        if (updateOffer.Acceptbank.Contains("R") && item.Tag.Equals("R"))
                        {
                            item.IsSelected = true;
                        }
                        if (updateOffer.Acceptbank.Contains("I，F") && item.Tag.Equals("I，F"))
                        {
                            item.IsSelected = true;
                        }
                    }
                }
                //直属性
                if (!string.IsNullOrEmpty(updateOffer.Directbank))
                {
                    // Same tag matching as for the acceptor list, applied to Directbank and
                    // lbDirectBank.
                    foreach (ListBoxItem item in lbDirectBank.Items)
                    {
                        if (item.Content.Equals("无"))
                        {
                            item.IsSelected = false;
                        }
                        if (updateOffer.Directbank.Contains("X") && item.Tag.Equals("X"))
                        {
                            item.IsSelected = true;
                        }
                        if (updateOffer.Directbank.Contains("D") && item.Tag.Equals("D"))
                        {
                            item.IsSelected = true;
                        }
                        if (updateOffer.Directbank.Contains("S") && item.Tag.Equals("S"))
                        {
                            item.IsSelected = true;
                        }
                        if (updateOffer.Directbank.Contains("B") && item.Tag.Equals("B"))
                        {
                            item.IsSelected = true;
                        }
                        if (updateOffer.Directbank.Contains("C") && item.Tag.Equals("C"))
                        {
                            item.IsSelected = true;
                        }
                        if (updateOffer.Directbank.Contains("R") && item.Tag.Equals("R"))
                        {
                            item.IsSelected = true;
                        }
                        if (updateOffer.Directbank.Contains("I，F") && item.Tag.Equals("I，F"))
                        {
                            item.IsSelected = true;
                        }
                    }
                }
                //到期日
                if (!string.IsNullOrEmpty(updateOffer.Maturitydate))
                {
                    // Clears the month selection, then turns on the collection and during-the-year
                    // flags when their tokens are present. When a token is absent, that flag keeps
                    // its previous value. Items whose Tag occurs in the stored string are then
                    // reselected.
                    ListEnddate.SelectedItem = null;
                    if (updateOffer.Maturitydate.Contains(CollectionDate))
                    {
                        theMaturitydate = CollectionDate;
                    }
                    if (updateOffer.Maturitydate.Contains(DuringTheYearDate))
                    {
                        _duringTheYear = DuringTheYearDate;
                    }
                    SetColorSel();
                    foreach (ListBoxItem item in ListEnddate.Items)
                    {
                        if ((updateOffer.Maturitydate.Contains("Jan") && item.Tag.Equals("Jan"))
                            || (updateOffer.Maturitydate.Contains("Feb") && item.Tag.Equals("Feb"))
                            || (updateOffer.Maturitydate.Contains("Mar") && item.Tag.Equals("Mar"))
                            || (updateOffer.Maturitydate.Contains("Apr") && item.Tag.Equals("Apr"))
                            || (updateOffer.Maturitydate.Contains("May") && item.Tag.Equals("May"))
                            || (updateOffer.Maturitydate.Contains("Jun") && item.Tag.Equals("Jun"))
                            || (updateOffer.Maturitydate.Contains("Jul") && item.Tag.Equals("Jul"))
                            || (updateOffer.Maturitydate.Contains("Aug") && item.Tag.Equals("Aug"))
                            || (updateOffer.Maturitydate.Contains("Sep") && item.Tag.Equals("Sep"))
                            || (updateOffer.Maturitydate.Contains("Oct") && item.Tag.Equals("Oct"))
                            || (updateOffer.Maturitydate.Contains("Nov") && item.Tag.Equals("Nov"))
                            || (updateOffer.Maturitydate.Contains("Dec") && item.Tag.Equals("Dec"))
                            || (updateOffer.Maturitydate.Contains("FirstQuarter") && item.Tag.Equals("FirstQuarter"))
                            || (updateOffer.Maturitydate.Contains("SecondQuarter") && item.Tag.Equals("SecondQuarter"))
                            || (updateOffer.Maturitydate.Contains("ThirdQuarter") && item.Tag.Equals("ThirdQuarter"))
                            || (updateOffer.Maturitydate.Contains("FourthQuarter") && item.Tag.Equals("FourthQuarter"))
                            || (updateOffer.Maturitydate.Contains("Semester") && item.Tag.Equals("Semester"))
                            || (updateOffer.Maturitydate.Contains("Year") && item.Tag.Equals("Year"))
                            )
                        {
                            item.IsSelected = true; 
                        }
                    }   
                }
                //承兑行
                if (!string.IsNullOrEmpty(updateOffer.AcceptbankName))
                {
                    txtcdh.Text = updateOffer.AcceptbankName;
                }
                //直贴行
                if (!string.IsNullOrEmpty(updateOffer.DirectbankName))
                {
                    txtzth.Text = updateOffer.DirectbankName;
                }
                //总量
                this.tbNumber.Text = updateOffer.Qty;
                // Unit 千万 selects the second unit item and scales Qty by 10000000. Any other unit
                // selects the first and scales by 100000000. An empty Qty gives 0, and a
                // non-numeric Qty makes decimal.Parse throw.
                if (updateOffer.Unit.Equals("千万"))
                {
                    this.lbUnit.SelectedIndex = 1;
                    theQtyCount = updateOffer.Qty != "" ? decimal.Parse(updateOffer.Qty) * 10000000 : 0;
                    
                }
                else
                {
                    this.lbUnit.SelectedIndex = 0;
                    theQtyCount = updateOffer.Qty != "" ? decimal.Parse(updateOffer.Qty) * 100000000 : 0;
                }
                //标题
                this.tbTexttopic.Text = updateOffer.Texttopic;
                isfirtopen = false;
                //价格
                this.tbPrice.Text = updateOffer.Price;
                //报价方
                string select_Traderidbkey = string.Empty; 
                // Prefers the stored institution key and looks the institution up directly.
                // Without a key, it searches by the stored short name and takes the first row.
                // select_Traderidbkey stays empty unless an institution was found, and the trader
                // is restored only in that case.
                if (!string.IsNullOrEmpty(updateOffer.Bankcode))
                {
                    if (!string.IsNullOrEmpty(updateOffer.Bankid))
                    {
                        CrmInst inst = CRMService.Instance.GetInstBykey(updateOffer.Bankid);
                        if (inst != null && !string.IsNullOrWhiteSpace(inst.idbkey))
                        {
                            tbQuotingbanksC.DataContext = inst;
                            tbTrader.InstKey = inst.idbkey;

                            select_Traderidbkey = inst.idbkey;
                        }
                    }
                    else
                    {
                        DataTable InstDT = CRMDataHandler.Instance.SearchBillInst(updateOffer.Bankcode);
                        if (InstDT != null && InstDT.Rows.Count > 0)
                        {
                            CrmInst inst = toInstPo(InstDT.Rows[0]);
                            tbQuotingbanksC.DataContext = inst;
                            tbTrader.InstKey = inst.idbkey;
                            tbTrader.Reflash();
                            select_Traderidbkey = inst.idbkey;
                        }
                    }
                }
                //交易员
                if (!string.IsNullOrEmpty(updateOffer.Trader) && !string.IsNullOrWhiteSpace(select_Traderidbkey))
                {
                    // Finds the trader by name within the resolved institution. If there is no
                    // match, or the match has a blank key, the trader box is cleared.
                    DataGridDataPo dataGridDataPo = CRMService.Instance.GetTraderByName(select_Traderidbkey, updateOffer.Trader);
                    if (dataGridDataPo != null && !string.IsNullOrWhiteSpace(dataGridDataPo.IdbKey))
                    {
                        tbTrader.DataContext = dataGridDataPo;
                    }
                    else
                    {
                        tbTrader.DataContext = null;
                    }
                }
                //经纪人
                if (!string.IsNullOrEmpty(updateOffer.Brokerid))
                {
                    brokerDT = CRMDataHandler.Instance.SearchBillBrokerByKey(updateOffer.Brokerid, 10);
                    if (brokerDT.Rows.Count > 0)
                    {
                        BrokerInfoPo BrokerPo = toBrokerPo(brokerDT.Rows[0]);
                        tbBroker.DataContext = BrokerPo;
                    }
                }
                //详情标题
                if (!string.IsNullOrEmpty(updateOffer.Detailsflag) && updateOffer.Detailsflag.Equals("1"))
                {
                    this.txttile.Visibility = Visibility.Collapsed;
                    if (updateOffer.OfferDetails != null)
                    {
                        this.tbInfo.Visibility = Visibility.Visible;
                        this.tbInfo.Text = "已有清单" + updateOffer.OfferDetails.Count.ToString() + "条";
                    }
                    else
                    {
                        this.tbInfo.Visibility = Visibility.Visible;
                        this.tbInfo.Text = "已有清单" + "0" + "条";
                    }
                }
                if (!string.IsNullOrEmpty(updateOffer.Picture))
                {
                    this.txttile.Visibility = Visibility.Collapsed;
                    this.tbInfo.Visibility = Visibility.Visible;
                    this.tbInfo.Text = "已导入图片";
                }
                //备注
                if (!string.IsNullOrEmpty(updateOffer.Remark))
                {
                    this.tbRemark.Text = updateOffer.Remark;
                }

            });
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
        /// Clearing the static reference lets CreateInstrance build a new window after a close. The
        /// close itself is not cancelled.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            inputUI = null;
        }

        private void btnTips_Click(object sender, RoutedEventArgs e)
        {

        }
        /// <summary>
        /// Copies the controls into updateOffer, which must be non-null, and lbside and lbUnit must
        /// each have a selected item for the casts. Bank tags and names are comma-joined, skipping
        /// the "None" item. Maturity tokens come after them, then quantity, price, institution,
        /// trader, broker, topic, remark and picture.
        /// </summary>
        private void SetOffer()
        {
            updateOffer.Side = ((ListBoxItem)lbside.SelectedItem).Tag.ToString();
            updateOffer.Priority =  cbStar.IsChecked == true ? "1" : "0";
            //承属性
            string liacceptbank = "";
            string liacceptbankname = "";
            // Joins selected tags and contents in SelectedItems order, then drops the trailing
            // comma. Selecting B and then S gives "B,S".
            if (lbAcceptingBank.SelectedItems != null && lbAcceptingBank.SelectedItems.Count > 0)
            {
                foreach (ListBoxItem item in lbAcceptingBank.SelectedItems)
                {
                    if (!item.Tag.Equals("None"))
                    {
                        liacceptbank = liacceptbank + item.Tag + ",";
                        liacceptbankname = liacceptbankname + item.Content + ",";
                    }
                }
                if (!string.IsNullOrEmpty(liacceptbank))
                {
                    liacceptbank = liacceptbank.Substring(0, liacceptbank.Length - 1);
                    liacceptbankname = liacceptbankname.Substring(0, liacceptbankname.Length - 1);
                }
            }
            //直属性
            string lidirectbank = "";
            string lidirectbankname = "";
            if (lbDirectBank.SelectedItems != null && lbDirectBank.SelectedItems.Count > 0)
            {
                foreach (ListBoxItem item in lbDirectBank.SelectedItems)
                {
                    if (!item.Tag.Equals("None"))
                    {
                        lidirectbank = lidirectbank + item.Tag + ",";
                        lidirectbankname = lidirectbankname + item.Content + ",";
                    }
                }
                if (!string.IsNullOrEmpty(lidirectbank))
                {
                    lidirectbank = lidirectbank.Substring(0, lidirectbank.Length - 1);
                    lidirectbankname = lidirectbankname.Substring(0, lidirectbankname.Length - 1);
                }
            }
            updateOffer.Acceptbank = liacceptbank;
            updateOffer.Directbank = lidirectbank;
            // A non-blank text box overrides the joined item names. In edit mode with neither box
            // changed, the next block puts the joined names back.
            updateOffer.AcceptbankName = txtcdh.Text.Trim() != "" ? txtcdh.Text.Trim() : liacceptbankname;
            updateOffer.DirectbankName = txtzth.Text.Trim() != "" ? txtzth.Text.Trim() : lidirectbankname;
            if (_action.Equals("1") && cdhNotchange && zthNotchange)
            {
                updateOffer.AcceptbankName = liacceptbankname;
                updateOffer.DirectbankName = lidirectbankname;
            }
            //到期日
            string Maturity = "";
            // Keys each selected item by its element Name and orders the keys as strings, so the
            // tag order follows the Names rather than the click order. Two selected items with the
            // same Name would make Dictionary.Add throw.
            if (ListEnddate.SelectedItems != null && ListEnddate.SelectedItems.Count > 0)
            {
                Dictionary<string, string> selindexList = new Dictionary<string, string>();
                foreach (ListBoxItem item in ListEnddate.SelectedItems)
                {
                    selindexList.Add(item.Name.ToString(), item.Tag.ToString());
                }
                foreach (string item1 in selindexList.OrderBy(x => x.Key).Select(x => x.Value))
                {
                    Maturity = Maturity + item1 + ",";
                }
                if (!string.IsNullOrEmpty(Maturity))
                {
                    Maturity = Maturity.Substring(0, Maturity.Length - 1);
                }
                updateOffer.Maturitydate = Maturity;
            }
            // Appends the flag tokens after the month tags. Jan selected with both flags on gives
            // "Jan,Collection,During", and no months with only the collection flag gives
            // "Collection".
            if (!string.IsNullOrWhiteSpace(theMaturitydate))
            {

                if (!string.IsNullOrWhiteSpace(Maturity))
                {
                    Maturity = Maturity + "," + theMaturitydate;
                }
                else
                {
                    Maturity = theMaturitydate;
                }
            }
            if (!string.IsNullOrWhiteSpace(_duringTheYear))
            {

                if (!string.IsNullOrWhiteSpace(Maturity))
                {
                    Maturity = Maturity + "," + _duringTheYear;
                }
                else
                {
                    Maturity = _duringTheYear;
                }
            }
            updateOffer.Maturitydate = Maturity;

            //总量
            updateOffer.Qty = string.IsNullOrEmpty(tbNumber.Text.Trim()) ? "" : tbNumber.Text.Trim();
            // Unit is the Tag of the chosen unit item. Terminal records the version of the
            // application's resource assembly.
            updateOffer.Unit = ((ListBoxItem)lbUnit.SelectedItem).Tag.ToString();
            //价格
            updateOffer.Price = string.IsNullOrEmpty(tbPrice.Text.Trim()) ? "" : tbPrice.Text.Trim();
            //报价
            updateOffer.Action = _action;
            updateOffer.Terminal = Application.ResourceAssembly.GetName().Version.ToString();
            // The institution's Chinese short name becomes Bankcode and its key becomes Bankid.
            // Without a CrmInst in the box, both are sent empty.
            if (tbQuotingbanksC.DataContext != null && tbQuotingbanksC.DataContext is CrmInst)
            {
                CrmInst cclickValue = tbQuotingbanksC.DataContext as CrmInst;
                if (cclickValue != null)
                {
                    updateOffer.Bankcode = cclickValue.shortnamecn;
                    updateOffer.Bankid = cclickValue.idbkey;
                }
                else
                {
                    updateOffer.Bankcode = "";
                    updateOffer.Bankid = "";
                }
            }
            else
            {
                updateOffer.Bankcode = "";
                updateOffer.Bankid = "";
            }

            //交易员
            if (tbTrader.DataContext != null && tbTrader.DataContext is DataGridDataPo)
            {
                DataGridDataPo clickValue = tbTrader.DataContext as DataGridDataPo;
                if (clickValue != null)
                {
                    updateOffer.Trader = clickValue.TraderName;
                }
                else
                {
                    updateOffer.Trader = "";
                }
            }
            else
            {
                updateOffer.Trader = "";
            }
            //经纪人
            if (tbBroker.DataContext != null && tbBroker.DataContext is BrokerInfoPo)
            {
                BrokerInfoPo clickValue = tbBroker.DataContext as BrokerInfoPo;
                updateOffer.Brokerid = clickValue.Idb_key;
                updateOffer.Brokername = clickValue.AccountName;
            }
            else
            {
                updateOffer.Brokerid = "";
                updateOffer.Brokername = "";
            }
            //标题
            updateOffer.Texttopic = this.tbTexttopic.Text.Trim();
            //备注
            updateOffer.Remark = this.tbRemark.Text.Trim();
            this.updateOffer.Picture = pictureBase;
        }





        /// <summary>
        /// For "0" a new offer object is filled, and for "1" the existing one is refilled. Either
        /// way, the live detailsList is attached, and the rest runs on a pool thread.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            if (_action.Equals("0"))
            {
                this.updateOffer = new RalmetecBrokerBillOffer();
                SetOffer();
                updateOffer.OfferDetails = detailsList;
            }
            else if (_action.Equals("1"))
            {
                SetOffer();
                updateOffer.OfferDetails = detailsList;
            }

            // setEnable(false) runs inside the worker, so OK stays disabled until finally
            // re-enables it, whatever path the submission takes. Side and broker name are
            // required. A non-empty Qty must parse as a decimal before the server is called.
            ThreadPool.QueueUserWorkItem((o) =>
            {
                try
                {
                    setEnable(false);
                    if (!string.IsNullOrEmpty(updateOffer.Side) && !string.IsNullOrEmpty(updateOffer.Brokername))
                    {
                        string msg = "";
                        if (!string.IsNullOrEmpty(this.updateOffer.Qty))
                        {
                            if (false == decimal.TryParse(this.updateOffer.Qty, out decimal result))
                            {
                                msg = "数量";
                            }
                        }
                        if (!string.IsNullOrEmpty(msg))
                        {
                            this.Dispatcher.Invoke(() =>
                            {
                                SysWarnGUI syswarn = new SysWarnGUI();
                                Window window = Window.GetWindow(this);//父窗口句柄
                                if (window != null)
                                {
                                    syswarn.Owner = window;
                                }
                                syswarn.tbTitle.Text = "错误提示";
                                syswarn.tbMsg.Text = string.Format("{0}录入不正确", msg);
                                syswarn.ShowDialog();
                            });
                        }
                        else
                        {
                            #region CEDA
                            // The server call runs on the pool thread, and every UI change after
                            // it goes through Dispatcher.Invoke. Reply code "0000" counts as
                            // success. Any other code, or a null reply, shows an error that
                            // includes reply.Msg when one exists.
                            BillOfferReply reply = BillCEDASvr.Instance.addOrUpdateOffer(this.updateOffer);
                            if (reply != null && "0000".Equals(reply.Code, StringComparison.Ordinal))
                            {
                                //判定图片是否为空
                                if (!string.IsNullOrWhiteSpace(reply.Offerid) && !string.IsNullOrWhiteSpace(fileURL) && !string.IsNullOrWhiteSpace(BillOfferHandler.Instance.BillHttpUrl))
                                {
                                    //发送图片
                                    FileHelper.HttpUploadFile(BillOfferHandler.Instance.BillHttpUrl, fileURL, reply.Offerid, LocalEnv.UserInfo.SessionID);
                                }
                                this.Dispatcher.Invoke(() =>
                                {
                                    Close();
                                });
                            }
                            else
                            {
                                this.Dispatcher.Invoke(() =>
                                {
                                    SysWarnGUI syswarn = new SysWarnGUI();
                                    syswarn.tbTitle.Text = "错误提示";
                                    if (reply != null)
                                    {
                                        syswarn.tbMsg.Text = String.Format("报价录入错误:{0}", reply.Msg);
                                    }
                                    else
                                    {
                                        syswarn.tbMsg.Text = String.Format("报价录入错误");
                                    }
                                    syswarn.ShowDialog();
                                });
                            }
                            #endregion
                        }
                    }

                    else
                    {
                        // Builds the list of missing fields, for example "方向,经纪人" when both are
                        // empty, with the trailing comma removed before it is shown.
                        string msg = "";
                        if (string.IsNullOrEmpty(updateOffer.Side))
                        {
                            msg = "方向,";
                        }
                        if (string.IsNullOrEmpty(updateOffer.Brokername))
                        {
                            msg += "经纪人,";
                        }
                        if (!string.IsNullOrEmpty(msg))
                        {
                            msg = msg.Substring(0, msg.Length - 1);
                            this.Dispatcher.Invoke(() =>
                            {
                                SysWarnGUI syswarn = new SysWarnGUI();
                                Window window = Window.GetWindow(this);//父窗口句柄
                                if (window != null)
                                {
                                    syswarn.Owner = window;
                                }
                                syswarn.tbTitle.Text = "提示";
                                syswarn.tbMsg.Text = string.Format("请填写:{0}", msg);
                                syswarn.ShowDialog();
                            });
                        }
                    }
                }
                catch (Exception ex1)
                {
                    LogHelper.Error(ex1.Message, ex1);
                }
                finally
                {
                    setEnable(true);
                }
            });
        }
        /// <summary>
        /// Dispatcher.Invoke is synchronous, so the calling pool thread waits until the button
        /// state is applied.
        /// </summary>
        private void setEnable(bool status)
        {
            this.Dispatcher.Invoke(() =>
            {
                btnOk.IsEnabled = status;
            });
        }


        #region 承兑行交易逻辑

        /// <summary>
        /// Intercepts the press when the list's current SelectedItem is selected and is not the
        /// "None" item. It deselects that item and marks the event handled, so the ListBox does not
        /// run its own selection for this press.
        /// </summary>
        private void lbAcceptingBank_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ListBoxItem currentItem = (ListBoxItem)((ListBox)sender).SelectedItem;
            if (currentItem != null && currentItem.IsSelected && !"None".Equals(currentItem.Tag))
            {
                //处理无
                currentItem.IsSelected = false;
                e.Handled = true;
                if (lbAcceptingBank.SelectedItems.Contains("None"))
                {
                    lbAcceptingBank.SelectedItems.Remove("None");
                }

            }
        }
        private void lbAcceptingBank_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            foreach (ListBoxItem item in ((ListBox)sender).SelectedItems)
            {
            }
        }
        private void ListBoxItem_Selected(object sender, RoutedEventArgs e)//处理键盘Ai
        {
            if (((ListBoxItem)sender).IsSelected)
            {
                if (lbAcceptingBank.SelectedItems.Contains("None"))
                {
                    lbAcceptingBank.SelectedItems.Remove("None");
                }
            }
        }

        private void ListBoxItem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (((ListBoxItem)sender).IsSelected)
            {
                if (lbAcceptingBank.SelectedItems.Contains("None"))
                {
                    lbAcceptingBank.SelectedItems.Remove("None");
                }
            }
        }

        /// <summary>
        /// When more than one item is selected, removes every item whose Tag is not "None". i steps
        /// back after each removal because the later items shift down. Selected [B, None, S]
        /// becomes [None].
        /// </summary>
        private void ListBoxItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (((ListBoxItem)sender).IsSelected)
            {
                if (lbAcceptingBank.SelectedItems.Count > 1)
                {    
                    for (int i = 0; i < lbAcceptingBank.SelectedItems.Count; i++)
                    {
                        ListBoxItem item = (ListBoxItem)lbAcceptingBank.SelectedItems[i];
                        if (!"None".Equals(item.Tag))
                        {
                            lbAcceptingBank.SelectedItems.Remove(item);
                            i = i - 1;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Collects the Content of selected items, in order, up to and including the first "None"
        /// item. It removes that one item and writes the joined text into txtcdh, which in turn
        /// runs txtcdh_TextChanged.
        /// </summary>
        void ClearAcceptingBank()
        {
            string fresult = "";
            for (int i = 0; i < lbAcceptingBank.SelectedItems.Count; i++)
            {
                ListBoxItem item = (ListBoxItem)lbAcceptingBank.SelectedItems[i];

                fresult += item.Content.ToString() + ",";

                if ("None".Equals(item.Tag))
                {
                    lbAcceptingBank.SelectedItems.Remove(item);
                    break;
                }
            }
            if (fresult != "")
            {
                fresult = fresult.Substring(0, fresult.Length - 1);
            }
            this.Dispatcher.Invoke(() =>
            {
                txtcdh.Text = fresult;
            });
        }

        #endregion

        #region 直贴行交易逻辑
        /// <summary>
        /// 直贴行交易逻辑
        /// </summary>
        void ClearDirectBank()
        {
            string fresult = "";
            for (int i = 0; i < lbDirectBank.SelectedItems.Count; i++)
            {
                ListBoxItem item = (ListBoxItem)lbDirectBank.SelectedItems[i];

                fresult += item.Content.ToString() + ",";

                if ("None".Equals(item.Tag))
                {
                    lbDirectBank.SelectedItems.Remove(item);
                    break;
                }
            }
            if (fresult != "")
            {
                fresult = fresult.Substring(0, fresult.Length - 1);
            }
            this.Dispatcher.Invoke(() =>
            {
                txtzth.Text = fresult;
            });
        }
        #endregion
        private void ListBoxItem_MouseLeftButtonUp_1(object sender, MouseButtonEventArgs e)
        {
            ClearAcceptingBank();
        }

        /// <summary>
        /// Direct-bank counterpart of ListBoxItem_MouseLeftButtonUp: keeps only the "None" item
        /// when several are selected.
        /// </summary>
        private void ListBoxItem_MouseLeftButtonUp_6(object sender, MouseButtonEventArgs e)
        {
            if (((ListBoxItem)sender).IsSelected)
            {
                if (lbDirectBank.SelectedItems.Count > 1)
                {
                    for (int i = 0; i < lbDirectBank.SelectedItems.Count; i++)
                    {
                        ListBoxItem item = (ListBoxItem)lbDirectBank.SelectedItems[i];
                        if (!"None".Equals(item.Tag))
                        {
                            lbDirectBank.SelectedItems.Remove(item);
                            i = i - 1;
                        }
                    }
                }
            }
        }

        private void ListBoxItem_MouseLeftButtonUp_7(object sender, MouseButtonEventArgs e)
        {
            ClearDirectBank();
        }

        /// <summary>
        /// Progress callbacks for ExcelHelper, which receives this window during reads. Both
        /// marshal to the progress bar's dispatcher, so the import worker thread can call them.
        /// </summary>
        public void SetMaxProcess(double v)
        {
            this.pbExport.Dispatcher.Invoke(() =>
            {
                this.pbExport.Visibility = Visibility.Visible;
                this.pbExport.Maximum = v;
            });
        }
        public void SetProcess(double v)
        {
            this.pbExport.Dispatcher.Invoke(() =>
            {
                this.pbExport.Visibility = Visibility.Visible;
                this.pbExport.Value = v;
            });
        }
        private void btnGiveUp_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Saves the unit choice in the static Consts.unit: tag 亿 gives 0 and anything else gives
        /// 1. The constructor and ReshInputUI restore it, so the choice carries over to the next
        /// window.
        /// </summary>
        private void lbUnit_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Consts.unit = ((ListBoxItem)lbUnit.SelectedItem).Tag.ToString().Equals("亿") ? 0 : 1;
        }

        private void lbUnit_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Consts.unit = ((ListBoxItem)lbUnit.SelectedItem).Tag.ToString().Equals("亿") ? 0 : 1;
        }

        /// <summary>
        /// Offers Excel and image files. The dialog starts in the folder of the last import, stored
        /// in Consts.path, or on the desktop. Cancelling restores the import button and hides
        /// progress and info.
        /// </summary>
        private void btnImport_Click(object sender, RoutedEventArgs e)
        {
            importCount = 0;
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "(Excel文件)|*.xls;*.xlsx|图片文件|*.bmp;*.jpg;*.jpeg;*.png";
            if (!string.IsNullOrEmpty(Consts.path))
            {
                openFileDialog.InitialDirectory = Consts.path;
            }
            else
            {
                openFileDialog.InitialDirectory = Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
            }
            openFileDialog.Multiselect = false;
            if ((bool)openFileDialog.ShowDialog())
            {
                fileURL = openFileDialog.FileName;
                ImportFile(openFileDialog.FileName);
            }
            else
            {
                this.Dispatcher.Invoke(() =>
                {
                    btnImport.Visibility = Visibility.Visible;
                    pbExport.Visibility = Visibility.Collapsed;
                    btnGiveUp.Visibility = Visibility.Collapsed;
                    tbInfo.Visibility = Visibility.Collapsed;
                });
            }
        }

        /// <summary>
        /// Runs the whole import on a pool thread and resets the totals, bank names, bank lists and
        /// month list first. Images are compressed into pictureBase and the method returns. Excel
        /// rows become detail items sorted into three lists, and a column check then either asks
        /// the user or calls ImportDetails.
        /// </summary>
        private void ImportFile(string fileName)
        {
            ThreadPool.QueueUserWorkItem((o) =>
            {
                try
                {
                    ImprotQtyCount = 0;
                    acceptbanklist = new List<string>();
                    directbanklist = new List<string>();
                    acceptbank = "";
                    directbank = "";
                    monthdatelist = new List<int>();

                    #region 1.校验订单页表格格式➢状态栏中包含文件名，格式校验和导入动态显示。
                    this.Dispatcher.Invoke(() =>
                    {
                        btnImport.Visibility = Visibility.Collapsed;
                        pbExport.Visibility = Visibility.Visible;
                        btnGiveUp.Visibility = Visibility.Collapsed;
                        tbInfo.Visibility = Visibility.Collapsed;
                    });
                    // The folder is remembered before the file is read, so a failed import still
                    // changes where the next dialog opens.
                    Consts.path = Path.GetDirectoryName(fileName);
                    detailsList.Clear();
                    existDetailsList.Clear();
                    transDetailsList.Clear();
                    string excelFileName = fileName;
                    excelName = System.IO.Path.GetFileName(excelFileName);
                    string lyfilesource = System.IO.Path.GetExtension(excelFileName);
                    DataTable dt = null;
                    string extension = lyfilesource.ToLowerInvariant();
                    // Image extensions are compared after lower-casing. The Excel checks below
                    // accept only all-lower or all-upper forms, so ".Xlsx" or an unknown dropped
                    // extension leaves dt null and ends in the no-data message.
                    if (extension.Equals(".bmp") || extension.Equals(".jpeg") || extension.Equals(".jpg") || extension.Equals(".png"))
                    {
                        //图片
                        string fileres = ImageToBase64(excelFileName);
                        byte[] bTest1 = Convert.FromBase64String(fileres);
                        byte[] bTest2 = ByteHelper.Compress(bTest1);
                        com.adaptiveMQ2.utils.Utils.gzipStr(fileres);
                        int fcount = bTest2.Length;
                        this.Dispatcher.Invoke(() =>
                        {
                            this.txttile.Visibility = Visibility.Collapsed;
                            btnImport.Visibility = Visibility.Visible;
                            pbExport.Visibility = Visibility.Collapsed;
                            btnGiveUp.Visibility = Visibility.Collapsed;
                            tbInfo.Visibility = Visibility.Visible;
                            if (fcount < 66099)
                            {
                                tbInfo.Text = "已导入图片";
                                pictureBase = Convert.ToBase64String(bTest2);
                            }
                            else
                            {
                                tbInfo.Text = "图片过大，导入失败";
                            }
                        });
                        return;
                    }
                    else
                    {
                        int lyresult = 0;

                        if (lyfilesource.Equals(".xlsx") || lyfilesource.Equals(".XLSX"))
                        {
                            // For .xlsx, lyresult reports the reader's outcome. The value 99
                            // selects the inconsistent-sheets message when no rows come back.
                            dt = _excelHelper.ReadExcelToDataTable(excelFileName, this, out lyresult);
                        }
                        else if (lyfilesource.Equals(".xls") || lyfilesource.Equals(".XLS"))
                        {
                            dt = _excelHelper.ReadExcelByLinqToExcel(excelFileName, this);
                        }
                        if (dt != null && dt.Rows != null && dt.Rows.Count > 0)
                        {
                            // "票号", "出票日", "到期日", "票面金额", "出票人", "承兑行", "直贴行"
                            if (dt.Columns.Contains("Acceptbank") && dt.Columns.Contains("Directbank"))
                            {
                                acceptbank = dt.Rows[0]["Acceptbank"].ToString();
                                directbank = dt.Rows[0]["Directbank"].ToString();
                            }
                            importCount = dt.Rows.Count;

                            foreach (DataRow dr in dt.Rows)
                            {
                                if (acceptbank != "" && acceptbank != dr["Acceptbank"].ToString())
                                {
                                    acceptbank = "";
                                }
                                if (directbank != "" && directbank != dr["Directbank"].ToString())
                                {
                                    directbank = "";
                                }
                                RalmetecBrokerBillOfferdetail detailsItem = new RalmetecBrokerBillOfferdetail();
                                if (dt.Columns.Contains("Billid"))
                                {
                                    detailsItem.Billid = dr["Billid"].ToString();
                                }
                                if (dt.Columns.Contains("Issuedate"))
                                {
                                    detailsItem.Issuedate = DateTimeHelper.Instance.ToDateTime(dr["Issuedate"].ToString());
                                }
                                // Each non-empty maturity string is parsed for its month, and each
                                // month is added once. Bills maturing in March, March and May give
                                // [3, 5].
                                if (dt.Columns.Contains("Maturitydate"))
                                {
                                    detailsItem.Maturitydate = DateTimeHelper.Instance.ToDateTime(dr["Maturitydate"].ToString());
                                    if (!detailsItem.Maturitydate.Equals(""))
                                    {
                                        if (!monthdatelist.Contains(DateTime.Parse(detailsItem.Maturitydate).Month))
                                        {
                                            monthdatelist.Add(DateTime.Parse(detailsItem.Maturitydate).Month);
                                        }
                                    }
                                }
                                // A Qty cell that fails to parse still keeps its text in the
                                // detail item but adds 0 to the running total.
                                if (dt.Columns.Contains("Qty"))
                                {
                                    detailsItem.Qty = dr["Qty"].ToString();
                                    decimal Qty = 0;
                                    decimal.TryParse(dr["Qty"].ToString(), out Qty);
                                    ImprotQtyCount += Qty;
                                }
                                if (dt.Columns.Contains("Drawee"))
                                {
                                    detailsItem.Drawee = dr["Drawee"].ToString();
                                }
                                if (dt.Columns.Contains("Payee"))
                                {
                                    detailsItem.Payee = dr["Payee"].ToString();
                                }
                                if (dt.Columns.Contains("Acceptbank"))
                                {
                                    detailsItem.Acceptbank = dr["Acceptbank"].ToString();
                                    acceptbanklist.Add(detailsItem.Acceptbank);
                                }
                                if (dt.Columns.Contains("Acceptbanknum"))
                                {
                                    detailsItem.Acceptbanknum = dr["Acceptbanknum"].ToString();
                                }
                                if (dt.Columns.Contains("Directbank"))
                                {
                                    detailsItem.Directbank = dr["Directbank"].ToString();
                                    directbanklist.Add(detailsItem.Directbank);
                                }
                                if (dt.Columns.Contains("Directbanknum"))
                                {
                                    detailsItem.Directbanknum = dr["Directbanknum"].ToString();
                                }
                                if (dt.Columns.Contains("Adjust"))
                                {
                                    detailsItem.Adjust = dr["Adjust"].ToString();
                                }
                                detailsItem.Terminal = Application.ResourceAssembly.GetName().Version.ToString();

                                // Up to two status queries per bill id. Status "1" wins over "0",
                                // and a row that matches neither is a new detail to submit.
                                if (BillOfferHandler.Instance.QueryTransDetailsIsExist(detailsItem.Billid, "1"))
                                {
                                    //交易清单
                                    transDetailsList.Add(detailsItem);
                                }
                                else if (BillOfferHandler.Instance.QueryTransDetailsIsExist(detailsItem.Billid, "0"))
                                {
                                    //存在清单
                                    existDetailsList.Add(detailsItem);
                                }
                                else
                                {
                                    detailsList.Add(detailsItem);
                                }
                            }
                            string msg = "";
                            // Each expected column name is the first value of the matching
                            // dictionary in the import settings. Missing names are joined with
                            // "、", and the last separator is cut before the question. Rows have
                            // already been read by this point; the dialog only decides whether
                            // ImportDetails runs.
                            if (dt.Columns.Count > 0)
                            {
                                ExcelImportSettingPo excelPo = BillOfferHandler.Instance.excelPo;
                                if (!dt.Columns.Contains(excelPo.BillidDic.Values.First()))
                                {
                                    msg += "票号、";
                                }
                                if (!dt.Columns.Contains(excelPo.IssuedateDic.Values.First()))
                                {
                                    msg += "出票日、";
                                }
                                if (!dt.Columns.Contains(excelPo.MaturitydateDic.Values.First()))
                                {
                                    msg += "到期日、";
                                }
                                if (!dt.Columns.Contains(excelPo.QtyDic.Values.First()))
                                {
                                    msg += "票面金额、";
                                }
                                if (!dt.Columns.Contains(excelPo.DraweeDic.Values.First()))
                                {
                                    msg += "出票人、";
                                }
                                if (!dt.Columns.Contains(excelPo.AcceptbankDic.Values.First()))
                                {
                                    msg += "承兑行、";
                                }
                                if (!dt.Columns.Contains(excelPo.DirectbankDic.Values.First()))
                                {
                                    msg += "直贴行、";
                                }
                            }
                            if (!string.IsNullOrEmpty(msg))
                            {
                                this.Dispatcher.Invoke(() =>
                                {
                                    MessageBoxGUI messageBoxGUI = new MessageBoxGUI();
                                    messageBoxGUI.setWarnMsg(msg.Substring(0, msg.Length - 1) + "未成功识别，是否继续导入？");
                                    messageBoxGUI.MOK += ImportDetails;
                                    messageBoxGUI.MClosed += MessageBoxGUI_MClosed;
                                    Window window = Window.GetWindow(this);
                                    if (window == null)
                                    {
                                        // A window not yet hosted anywhere has no parent, so the
                                        // dialog is owned by the application's main window
                                        // instead.
                                        messageBoxGUI.Owner = Application.Current.MainWindow;
                                    }
                                    else
                                    {
                                        messageBoxGUI.Owner = window;
                                    }
                                    messageBoxGUI.Show();
                                });

                            }
                            else
                            {
                                ImportDetails();
                            }


                        }
                        else
                        {
                            // With no rows, lyresult 99 from the .xlsx reader selects the
                            // inconsistent-sheets message. Every other case reports that no valid
                            // data was found.
                            ImportFailed(lyresult == 99 ? "多个sheet格式不一致" : "未识别到有效数据");
                        }
                    }
                    #endregion
                }
                catch (Exception ex)
                {
                    LogHelper.Error(ex);
                    ImportFailed("未识别到有效数据");
                }
            });

        }

        /// <summary>
        /// Shows the import button again, hides the progress, and tells the user why nothing was
        /// imported.
        /// </summary>
        private void ImportFailed(string msg)
        {
            this.Dispatcher.Invoke(() =>
            {
                btnImport.Visibility = Visibility.Visible;
                pbExport.Visibility = Visibility.Collapsed;
                btnGiveUp.Visibility = Visibility.Collapsed;
                tbInfo.Visibility = Visibility.Collapsed;
                SysWarnGUI syswarn = new SysWarnGUI();
                Window window = Window.GetWindow(this);//父窗口句柄
                if (window != null)
                {
                    syswarn.Owner = window;
                }
                syswarn.tbTitle.Text = "提示";
                syswarn.tbMsg.Text = msg;
                syswarn.ShowDialog();
            });
        }

        /// <summary>
        /// Runs when the column warning closes. Only detailsList is emptied; the traded and
        /// existing lists keep their rows.
        /// </summary>
        private void MessageBoxGUI_MClosed()
        {
            //使导入数置空
            this.detailsList.Clear();
            this.Dispatcher.Invoke(() =>
            {
                this.txttile.Visibility = Visibility.Collapsed;
                btnImport.Visibility = Visibility.Visible;
                pbExport.Visibility = Visibility.Collapsed;
                btnGiveUp.Visibility = Visibility.Collapsed;
                tbInfo.Visibility = Visibility.Visible;
                tbInfo.Text = excelName + "已取消导入";
            });
        }

        /// <summary>
        /// When no row was traded or already stored, fills the form from the import: count,
        /// quantity total, months, bank names and category selections. Otherwise it only reports
        /// the counts, and it adds a warning when every row was traded.
        /// </summary>
        private void ImportDetails()
        {
            this.Dispatcher.Invoke(() =>
            {
                this.txttile.Visibility = Visibility.Collapsed;
                this.btnImport.Visibility = Visibility.Visible;
                this.pbExport.Visibility = Visibility.Collapsed;
                this.btnGiveUp.Visibility = Visibility.Collapsed;


                this.tbInfo.Visibility = Visibility.Visible;
                if (transDetailsList.Count <= 0 && existDetailsList.Count <= 0)
                {
                    this.tbInfo.Text = excelName + "已识别" + importCount.ToString() + "条";
                    // Adds the edited offer's quantity and shows the sum in 亿. An offer of 2 千万
                    // (20000000) plus 130000000 imported gives 150000000 / 100000000 = 1.5, and
                    // the unit switches to the first item.
                    this.tbNumber.Text = ((theQtyCount + ImprotQtyCount) / 100000000).ToString();
                    this.lbUnit.SelectedIndex = 0;
                    if (monthdatelist.Count > 0)
                    {
                        SetColorSel();
                        // For a new offer, or when the first selected maturity item lies past the
                        // twelfth, the old selection is cleared. When editing with only months
                        // selected, the imported months are added to them.
                        if (_action.Equals("0") || ListEnddate.SelectedIndex > 11)
                        {
                            ListEnddate.SelectedItem = null;
                        }
                        foreach (var monthdate in monthdatelist)
                        {
                            ListEnddate.SelectedItems.Add(ListEnddate.Items[monthdate - 1]);
                        }
                    }
                    // Setting these texts runs the TextChanged handlers, which reselect categories
                    // from the names. The two loops below then clear and reselect from the
                    // distinct names of every row.
                    txtcdh.Text = acceptbank;
                    txtzth.Text = directbank;
                    List<string> acceptbanklevel = GetlbType(acceptbanklist.Distinct().ToArray());
                    List<string> directbanklevel = GetlbType(directbanklist.Distinct().ToArray());

                    lbAcceptingBank.SelectedItem = null;
                    lbDirectBank.SelectedItem = null;

                    foreach (ListBoxItem item in lbAcceptingBank.Items)
                    {
                        foreach (var level in acceptbanklevel)
                        {
                            if (item.Tag.ToString().Contains(level))
                            {

                                lbAcceptingBank.SelectedItems.Add(item);
                                break;
                            }
                        }
                    }
                    foreach (ListBoxItem item in lbDirectBank.Items)
                    {
                        foreach (var level in directbanklevel)
                        {
                            if (item.Tag.ToString().Contains(level))
                            {

                                lbDirectBank.SelectedItems.Add(item);
                                break;
                            }
                        }
                    }
                }
                else
                {
                    string msg = string.Format(" {0}已识别{1}条", excelName, importCount);
                    if (transDetailsList.Count > 0)
                    {
                        msg = string.Format(" {0},包含{1}条已成交", msg, transDetailsList.Count);
                    }
                    if (existDetailsList.Count > 0)
                    {
                        msg = string.Format(" {0},已在票仓{1}条", msg, existDetailsList.Count);
                    }
                    this.tbInfo.Text = msg;
                    // Equal counts mean every imported row was already traded, so nothing new
                    // remains to attach.
                    if (importCount.Equals(transDetailsList.Count))
                    {
                        SysWarnGUI syswarn = new SysWarnGUI();
                        Window window = Window.GetWindow(this);//父窗口句柄
                        if (window != null)
                        {
                            syswarn.Owner = window;
                        }
                        syswarn.tbTitle.Text = "提示";
                        syswarn.tbMsg.Text = "未识别到有效数据！";
                        syswarn.ShowDialog();
                    }
                }
            });
        }

        /// <summary>
        /// Maps bank names or category labels to category tags and returns each tag once, in
        /// first-found order. An exact label maps directly. Otherwise every label found as a
        /// substring adds its tags, and the head-bank table then adds the type of the first bank
        /// matched. A null head-bank table returns an empty list, even for exact labels.
        /// </summary>
        public List<string> GetlbType(string[] banknamelist)
        {
            List<HeadBankInfo> headBankInfo = BillOfferHandler.Instance.headBankInfoList;
            List<string> result = new List<string>();
            if (headBankInfo == null)
            {
                return result;
            }
    
            foreach (var item in banknamelist)
            {
                if (item.Equals("大行"))
                {
                    if (!result.Contains("B"))
                    {
                        result.Add("B");
                    }
                }
                else if (item.Equals("股份"))
                {
                    if (!result.Contains("S"))
                    {
                        result.Add("S");
                    }
                }
                else if (item.Equals("新股份"))
                {
                    if (!result.Contains("X"))
                    {
                        result.Add("X");
                    }
                }
                else if (item.Equals("大城商"))
                {
                    if (!result.Contains("D"))
                    {
                        result.Add("D");
                    }
                }
                else if (item.Equals("城商"))
                {
                    if (!result.Contains("C"))
                    {
                        result.Add("C");
                    }
                }
                else if (item.Equals("农商"))
                {
                    if (!result.Contains("R"))
                    {
                        result.Add("R");
                    }
                }
                else if (item.Equals("其他"))
                {
                    if (!result.Contains("I，F"))
                    {
                        result.Add("I，F");
                    }
                }
                else if (item.Equals("国股"))
                {
                    if (!result.Contains("B"))
                    {
                        result.Add("B");
                    }
                    if (!result.Contains("S"))
                    {
                        result.Add("S");
                    }
                    if (!result.Contains("X"))
                    {
                        result.Add("X");
                    }
                }
                else if (item.Equals("大商"))
                {
                    if (!result.Contains("D"))
                    {
                        result.Add("D");
                    }
                }
                else
                {
                    // The substring checks are not exclusive. "新股份…" contains both 新股份 and 股份, so
                    // it adds S and X. A name containing 大城商 also contains 城商, so it adds D and C.
                    if (item.Contains("大行"))
                    {
                        if (!result.Contains("B"))
                        {
                            result.Add("B");
                        }
                    }
                    if (item.Contains("股份"))
                    {
                        if (!result.Contains("S"))
                        {
                            result.Add("S");
                        }
                    }
                    if (item.Contains("新股份"))
                    {
                        if (!result.Contains("X"))
                        {
                            result.Add("X");
                        }
                    }
                    if (item.Contains("大城商"))
                    {
                        if (!result.Contains("D"))
                        {
                            result.Add("D");
                        }
                    }
                    if (item.Contains("城商"))
                    {
                        if (!result.Contains("C"))
                        {
                            result.Add("C");
                        }
                    }
                    if (item.Contains("农商"))
                    {
                        if (!result.Contains("R"))
                        {
                            result.Add("R");
                        }
                    }
                    if (item.Contains("其他"))
                    {
                        if (!result.Contains("I，F"))
                        {
                            result.Add("I，F");
                        }
                    }
                    if (item.Contains("国股"))
                    {
                        if (!result.Contains("B"))
                        {
                            result.Add("B");
                        }
                        if (!result.Contains("S"))
                        {
                            result.Add("S");
                        }
                        if (!result.Contains("X"))
                        {
                            result.Add("X");
                        }
                    }
                    if (item.Contains("大商"))
                    {
                        if (!result.Contains("D"))
                        {
                            result.Add("D");
                        }
                    }
                    // Tries short names first, then full names containing the whole name, then,
                    // for names longer than four characters, full names containing the first four
                    // characters. Only the type of the first match is kept.
                    List<string> testlist = headBankInfo.Where(x => (x.ShortNames != null && x.ShortNames.Contains(item))).Select(x => x.type).ToList();
                    if (testlist.Count == 0)
                    {
                        testlist = headBankInfo.Where(x => (x.bankfullname != null && x.bankfullname.Contains(item))).Select(x => x.type).ToList();
                        
                    }
                    if (testlist.Count == 0 && item.Length > 4)
                    {
                        testlist = headBankInfo.Where(x => (x.bankfullname != null && x.bankfullname.Contains(item.Substring(0, 4)))).Select(x => x.type).ToList();

                    }
                    if (testlist.Count > 0)
                    {
                        if (!result.Contains(testlist[0]))
                        {
                            result.Add(testlist[0]);
                        }
                    }
                }
            }
            return result;
        }

        #region 经纪人
        private void tbBroker_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            BrokerFlag = true;//输入法激活
        }

        private void tbBroker_PreviewTextInputUpdate(object sender, TextCompositionEventArgs e)
        {
            BrokerFlag = false;//输入法激活
        }


        /// <summary>
        /// Builds a broker object from a broker table row. SerialNumber is not copied here, unlike
        /// the object built inline in ReflashBroker.
        /// </summary>
        private BrokerInfoPo toBrokerPo(DataRow dv)
        {
            return new BrokerInfoPo
            {
                Idb_key = dv["Idb_key"].ToString(),
                AccountId = dv["AccountId"].ToString(),
                AccountName = dv["AccountName"].ToString(),
                Account = dv["Account"].ToString(),
                UpdateTime = dv["UpdateTime"].ToString(),
                PinYin = dv["PinYin"].ToString(),
                Term_ids = dv["Term_ids"].ToString(),

            };
        }

        private BrokerInfoPo toBrokerPo(DataRowView dv)
        {
            return new BrokerInfoPo
            {
                Idb_key = dv["Idb_key"].ToString(),
                AccountId = dv["AccountId"].ToString(),
                AccountName = dv["AccountName"].ToString(),
                Account = dv["Account"].ToString(),
                UpdateTime = dv["UpdateTime"].ToString(),
                PinYin = dv["PinYin"].ToString(),
                Term_ids = dv["Term_ids"].ToString(),

            };
        }
        #endregion

        /// <summary>
        /// Accepts only digits and dots. The candidate text is the current text with the input
        /// inserted at the caret, and it must parse as a decimal between 0 and 100 inclusive. With
        /// "99" and the caret at the end, typing 5 gives 995 and is refused. Text set from code
        /// bypasses this check.
        /// </summary>
        private void tbNumber_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            System.Text.RegularExpressions.Regex re = new System.Text.RegularExpressions.Regex("^[0-9.]+$");
            e.Handled = !re.IsMatch(e.Text);
            if (e.Handled)
            {
                return;
            }
            int totalCount = 100;
            int minCount = 0;
            decimal result;
            string textValue = tbNumber.Text.Trim();
            //光标位置
            int index = Math.Min(tbNumber.SelectionStart, textValue.Length);
            string fullText = textValue.Insert(index, e.Text);
            string startText = fullText.Substring(0, 1);

            if (decimal.TryParse(fullText, out result))
            {
                if (result > totalCount || result < minCount)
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

        /// <summary>
        /// Selecting Bid deselects Ofr. Any change that leaves Bid unselected selects Ofr, so
        /// clearing the side falls back to Ofr.
        /// </summary>
        private void lbside_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lbiBid.IsSelected)
            {
                lbiOfr.IsSelected = false;
            }
            else
            {
                lbiOfr.IsSelected = true;
            }
        }

        /// <summary>
        /// In edit mode the topic text is not parsed automatically; bt_Refresh does it on request.
        /// Otherwise every text change calls the server on the UI thread.
        /// </summary>
        private void tbText_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_action.Equals("1"))
            {
                return;
            }
            Parsingorigina();
        }
        /// <summary>
        /// Sends the whole topic text for parsing. On code "0000" it overwrites side, bank names,
        /// maturity, price, quantity, institution, unit and remark. Side "1" picks the first item.
        /// Unlike setUI, an absent collection or during-the-year token resets that flag to "".
        /// </summary>
        private void Parsingorigina()
        {
            string texttopic = tbTexttopic.Text;
            OriginalAnalysisReq req = new OriginalAnalysisReq
            {
                texttopic = texttopic
            };
            OriginalAnalysisReply reply = BillCEDASvr.Instance.GetoriginalAnalysis(req);
            if (reply != null && "0000".Equals(reply.Code, StringComparison.Ordinal))
            {
                if (reply.data.Side != null && reply.data.Side.Equals("1"))
                {
                    lbside.SelectedIndex = 0;
                }
                else
                {
                    lbside.SelectedIndex = 1;
                }
                txtcdh.Text = reply.data.AcceptbankName;
                txtzth.Text = reply.data.DirectbankName;
                if (!string.IsNullOrEmpty(reply.data.Maturitydate))
                {
                    ListEnddate.SelectedItem = null;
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
                        if ((reply.data.Maturitydate.Contains("Jan") && item.Tag.Equals("Jan"))
                            || (reply.data.Maturitydate.Contains("Feb") && item.Tag.Equals("Feb"))
                            || (reply.data.Maturitydate.Contains("Mar") && item.Tag.Equals("Mar"))
                            || (reply.data.Maturitydate.Contains("Apr") && item.Tag.Equals("Apr"))
                            || (reply.data.Maturitydate.Contains("May") && item.Tag.Equals("May"))
                            || (reply.data.Maturitydate.Contains("Jun") && item.Tag.Equals("Jun"))
                            || (reply.data.Maturitydate.Contains("Jul") && item.Tag.Equals("Jul"))
                            || (reply.data.Maturitydate.Contains("Aug") && item.Tag.Equals("Aug"))
                            || (reply.data.Maturitydate.Contains("Sep") && item.Tag.Equals("Sep"))
                            || (reply.data.Maturitydate.Contains("Oct") && item.Tag.Equals("Oct"))
                            || (reply.data.Maturitydate.Contains("Nov") && item.Tag.Equals("Nov"))
                            || (reply.data.Maturitydate.Contains("Dec") && item.Tag.Equals("Dec"))
                            || (reply.data.Maturitydate.Contains("FirstQuarter") && item.Tag.Equals("FirstQuarter"))
                            || (reply.data.Maturitydate.Contains("SecondQuarter") && item.Tag.Equals("SecondQuarter"))
                            || (reply.data.Maturitydate.Contains("ThirdQuarter") && item.Tag.Equals("ThirdQuarter"))
                            || (reply.data.Maturitydate.Contains("FourthQuarter") && item.Tag.Equals("FourthQuarter"))
                            || (reply.data.Maturitydate.Contains("Semester") && item.Tag.Equals("Semester"))
                            || (reply.data.Maturitydate.Contains("Year") && item.Tag.Equals("Year"))
                            )
                        {
                            item.IsSelected = true;
                        }
                    }
                }
                else
                {
                    SetColorSel();
                    ListEnddate.SelectedIndex = -1;
                }
                tbPrice.Text = reply.data.Price;
                tbNumber.Text = reply.data.Qty;
                // A short name with a matching institution fills the institution and reloads
                // traders. With no match or no short name, it clears institution and trader,
                // closes the trader popup and restores the user's broker.
                if (!string.IsNullOrWhiteSpace(reply.data.Bankcode))
                {
                    DataTable InstDT = CRMDataHandler.Instance.SearchBillInst(reply.data.Bankcode);
                    if (InstDT != null && InstDT.Rows.Count > 0)
                    {
                        CrmInst inst = toInstPo(InstDT.Rows[0]);
                        this.tbQuotingbanksC.DataContext = inst;
                        tbTrader.InstKey = inst.idbkey;
                        tbTrader.Reflash();
                    }
                    else
                    {
                        tbQuotingbanksC.DataContext = null;
                        tbTrader.DataContext = null;
                        tbTrader.dgInstResultPop.IsOpen = false;
                        //经纪人
                        if (!string.IsNullOrEmpty(LocalEnv.UserInfo.UserId))
                        {
                            DataTable BrokerDT = CRMDataHandler.Instance.SearchBillBrokerByKey(LocalEnv.UserInfo.UserId, 10);
                            if (BrokerDT.Rows.Count > 0)
                            {
                                BrokerInfoPo BrokerPo = toBrokerPo(BrokerDT.Rows[0]);
                                tbBroker.DataContext = BrokerPo;
                            }
                        }
                    }
                }
                else
                {
                    tbQuotingbanksC.DataContext = null;
                    tbTrader.DataContext = null;
                    tbTrader.dgInstResultPop.IsOpen = false;
                    //经纪人
                    if (!string.IsNullOrEmpty(LocalEnv.UserInfo.UserId))
                    {
                        DataTable BrokerDT = CRMDataHandler.Instance.SearchBillBrokerByKey(LocalEnv.UserInfo.UserId, 10);
                        if (BrokerDT.Rows.Count > 0)
                        {
                            BrokerInfoPo BrokerPo = toBrokerPo(BrokerDT.Rows[0]);
                            tbBroker.DataContext = BrokerPo;
                        }
                    }
                }
                //总量单位
                if (reply.data.Unit != null && reply.data.Unit.Equals("亿"))
                {
                    this.lbUnit.SelectedIndex = 0;
                }
                else
                {
                    this.lbUnit.SelectedIndex = 1;
                }
                //备注
                if (!string.IsNullOrEmpty(reply.data.Remark))
                {
                    this.tbRemark.Text = reply.data.Remark;
                }
                else
                {
                    this.tbRemark.Text = "";
                }
            }
        }
        /// <summary>
        /// Builds a CrmInst from one row of the institution search, copying each column as a
        /// string.
        /// </summary>
        private CrmInst toInstPo(DataRow dv)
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
                id = dv["id"].ToString(),
            };
        }
        /// <summary>
        /// Imports only the first dropped file, through the same path as the dialog but with no
        /// extension filter.
        /// </summary>
        private void Window_Drop(object sender, DragEventArgs e)
        {
            string TDropfilepath = ((Array)e.Data.GetData(DataFormats.FileDrop)).GetValue(0).ToString();
            importCount = 0;
            fileURL = TDropfilepath;
            ImportFile(TDropfilepath);


        }

        /// <summary>
        /// Shows the link cursor only for file drops and refuses every other data format.
        /// </summary>
        private void Window_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effects = DragDropEffects.Link;
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }
        }
        /// <summary>
        /// Loads the file as a bitmap and re-encodes it in the format named by its extension, with
        /// JPEG for anything unlisted. It returns the bytes as Base64, and load failures propagate
        /// to ImportFile's catch.
        /// </summary>
        public string ImageToBase64(string fileFullName)
        {
            try
            {
                System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(fileFullName);
                MemoryStream ms = new MemoryStream();
                string fileExtension = fileFullName.Substring(fileFullName.LastIndexOf('.') + 1, fileFullName.Length - fileFullName.LastIndexOf('.') - 1).ToLower();
                var imgFormat =
                        fileExtension == "png" ? ImageFormat.Png :
                        fileExtension == "jpg" ? ImageFormat.Jpeg :
                        fileExtension == "jpeg" ? ImageFormat.Jpeg :
                        fileExtension == "bmp" ? ImageFormat.Bmp :
                        ImageFormat.Jpeg; 
                bmp.Save(ms, imgFormat);
                byte[] arr = new byte[ms.Length];
                ms.Position = 0;
                ms.Read(arr, 0, (int)ms.Length);
                ms.Close();
                return Convert.ToBase64String(arr);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #region 到期日增加季号年

        private void ListBoxItem_MouseLeftButtonUp_date(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Each click toggles the collection flag between CollectionDate and "", then repaints both
        /// flag borders.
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
        /// 设置选择指定颜色
        /// </summary>
        private void SetColorSel()
        {
            var borNoneBrush = (Color)ColorConverter.ConvertFromString("#183833");
            var WrittenBrush = (Color)ColorConverter.ConvertFromString("#FFEBC8");
            var txtNoneBrush = (Color)ColorConverter.ConvertFromString("#FF9300");
            var NoneBrush = (Color)ColorConverter.ConvertFromString("#000000");
            if (theMaturitydate != CollectionDate)
            {
                borNone.Background = new SolidColorBrush(borNoneBrush);
                txtNone.Foreground = new SolidColorBrush(WrittenBrush);
            }
            else
            {
                borNone.Background = new SolidColorBrush(txtNoneBrush);
                txtNone.Foreground = new SolidColorBrush(NoneBrush);
            }

            if (_duringTheYear != DuringTheYearDate)
            {
                bd_DuringTheYear.Background = new SolidColorBrush(borNoneBrush);
                tb_DuringTheYear.Foreground = new SolidColorBrush(WrittenBrush);
            }
            else
            {
                bd_DuringTheYear.Background = new SolidColorBrush(txtNoneBrush);
                tb_DuringTheYear.Foreground = new SolidColorBrush(NoneBrush);
            }

        }
        /// <summary>
        /// 设置默认颜色
        /// </summary>
        private void setColorNoSel()
        {
            var borBrush = (Color)ColorConverter.ConvertFromString("#FF9300");
            var txtBrush = (Color)ColorConverter.ConvertFromString("#000000");

            borNone.Background = new SolidColorBrush(borBrush);
            txtNone.Foreground = new SolidColorBrush(txtBrush);
            theMaturitydate = CollectionDate;
        }
        #endregion



        /// <summary>
        /// Any edit marks the direct-bank text as changed and clears the category selection. The
        /// text is split on ASCII commas, mapped with GetlbType, and each item whose Tag contains a
        /// returned tag is selected. Typing 国股 selects B, S and X. Blank text leaves nothing
        /// selected.
        /// </summary>
        private void txtzth_TextChanged(object sender, TextChangedEventArgs e)
        {
            zthNotchange = false;
            lbDirectBank.SelectedItem = null;
            string directbankName = txtzth.Text;
            if (directbankName.Trim() == "")
            {
                return;
            }
            string[] directbanks = directbankName.Split(new Char[] { ',' });
            List<string> directbank = GetlbType(directbanks);
            foreach (ListBoxItem item in lbDirectBank.Items)
            {
                foreach (var level in directbank)
                {
                    if (item.Tag.ToString().Contains(level))
                    {

                        lbDirectBank.SelectedItems.Add(item);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Acceptor-bank counterpart of txtzth_TextChanged, driving lbAcceptingBank from txtcdh.
        /// </summary>
        private void txtcdh_TextChanged(object sender, TextChangedEventArgs e)
        {
            cdhNotchange = false;
            lbAcceptingBank.SelectedItem = null;
            string acceptbankName = txtcdh.Text;
            if (acceptbankName.Trim() == "")
            {
                return;
            }
            string[] accetpbanks = acceptbankName.Split(new Char[] { ',' });
         
            List<string> acceptbank = GetlbType(accetpbanks);
            foreach (ListBoxItem item in lbAcceptingBank.Items)
            {
                foreach (var level in acceptbank)
                {
                    if (item.Tag.ToString().Contains(level))
                    {

                        lbAcceptingBank.SelectedItems.Add(item);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Reparses the topic text on demand. The button is hidden for new offers, where parsing
        /// already follows every text change.
        /// </summary>
        private void bt_Refresh_Click(object sender, RoutedEventArgs e)
        {
            Parsingorigina();
        }

        /// <summary>
        /// Each click toggles the during-the-year flag between DuringTheYearDate and "", then
        /// repaints.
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
