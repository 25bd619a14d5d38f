/*
 * Lets the user find a broker by typing. Each edit queries CRMDataHandler for up to ten candidates
 * and shows them in a popup grid. Picking a row with mouse up or Return copies its columns into
 * brokerpo and marks the input valid. On load, a non-blank BrokerText seeds the box through a key
 * lookup, and only then is the TextChanged handler subscribed. Load, typing and selection all
 * rewrite the brokerpo and _validationResult state. Callers read that state through BrokerInfoPo
 * and ValidationResult after TextValueChanged or SelectItemsChanged bubbles up.
 */
using RALMETEC.Bill.Plugin.Model;
using RALMETEC.Common.CRM;
using RALMETEC.Frame.Utils;
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RALMETEC.Bill.Plugin.CommonControl
{
    /// <summary>
    /// SearchBrokerControl.xaml 的交互逻辑
    /// </summary>
    public partial class SearchBrokerControl : UserControl
    {
        /// <summary>
        /// Default for BrokerText. While BrokerText stays empty, the Loaded handler takes its blank
        /// branch and shows the "cannot be empty" message.
        /// </summary>
        private static string _defalutValue = string.Empty;
        /// <summary>
        /// The Loaded handler reads BrokerText as the key for the initial lookup. Typing into
        /// tbBroker never writes back to it.
        /// </summary>
        public static readonly DependencyProperty BrokerTextProperty =
    DependencyProperty.Register("BrokerText", typeof(string), typeof(SearchBrokerControl), new PropertyMetadata(_defalutValue, new PropertyChangedCallback(ValueChanged)));


        public string BrokerText
        {
            get { return (string)GetValue(BrokerTextProperty); }
            set { SetValue(BrokerTextProperty, value); }
        }
        /// <summary>
        /// Both events bubble, so an ancestor can handle them without holding a reference to this
        /// control. The registered names match the CLR event wrappers below.
        /// </summary>
        public static readonly RoutedEvent SelectItemChangedEvent = EventManager.RegisterRoutedEvent("SelectItemsChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SearchBrokerControl));
        public static readonly RoutedEvent TextChangedEvent = EventManager.RegisterRoutedEvent("TextValueChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SearchBrokerControl));
        /// <summary>
        /// Raised with true when tbBroker receives a double click (see tbBroker_MouseDown).
        /// </summary>
        public event Action<bool> OnDoubleClickChild;
        /// <summary>
        /// 选择Broker时发生
        /// </summary>
        public event Action<BrokerInfoPo> SelectItemChanged;
        /// <summary>
        /// 事件
        /// </summary>
        public event RoutedEventHandler SelectItemsChanged
        {
            add { this.AddHandler(SelectItemChangedEvent, value); }
            remove { this.RemoveHandler(SelectItemChangedEvent, value); }
        }
        /// <summary>
        /// 事件
        /// </summary>
        public event RoutedEventHandler TextValueChanged
        {
            add { this.AddHandler(TextChangedEvent, value); }
            remove { this.RemoveHandler(TextChangedEvent, value); }
        }
        /// <summary>
        /// A match updates this object in place, but a failure replaces it with a new empty
        /// instance. A reference taken earlier from BrokerInfoPo then stops tracking this control,
        /// so callers should read the property again after each event.
        /// </summary>
        BrokerInfoPo brokerpo = new BrokerInfoPo();
        public BrokerInfoPo BrokerInfoPo
        {
            get
            {
                return brokerpo;
            }
        }
        public SearchBrokerControl()
        {
            InitializeComponent();
            this.Loaded += SearchBrokerControl_Loaded;
        }



        /// <summary>
        /// Fills brokerpo from the first row that SearchBillBrokerByKey returns for the trimmed
        /// BrokerText. An empty result or a blank key leaves a fresh empty brokerpo and an invalid
        /// state.
        /// </summary>
        private void SearchBrokerControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(BrokerText))
            {
                DataTable dt = CRMDataHandler.Instance.SearchBillBrokerByKey(BrokerText.Trim(), 1);
                if (dt.Rows.Count > 0)
                {
                    LogHelper.Info("SearchBillBroker count is " + dt.Rows.Count);
                    brokerpo.Idb_key = dt.Rows[0]["Idb_key"].ToString();
                    brokerpo.AccountId = dt.Rows[0]["AccountId"].ToString();
                    brokerpo.AccountName = dt.Rows[0]["AccountName"].ToString();
                    brokerpo.Account = dt.Rows[0]["Account"].ToString();
                    brokerpo.UpdateTime = dt.Rows[0]["UpdateTime"].ToString();
                    brokerpo.PinYin = dt.Rows[0]["PinYin"].ToString();
                    brokerpo.Term_ids = dt.Rows[0]["Term_ids"].ToString();
                    tbBroker.Text = brokerpo.AccountName;
                    tbBroker.ErrorMessage = " ";
                    tbBroker.ValidationResult = true;
                    _validationResult=true;
                }
                else
                {
                    _validationResult = false;
                    tbBroker.ErrorMessage = "Broker未找到，请重新输入";
                    tbBroker.ValidationResult = false;
                    brokerpo = new BrokerInfoPo();
                }
            }
            else
            {
                _validationResult = false;
                tbBroker.ErrorMessage = "Broker不能为空";
                tbBroker.ValidationResult = false;
                brokerpo = new BrokerInfoPo();
            }
            // Subscribed after the seeding above, so the assignment to tbBroker.Text in this
            // method does not run a search through this subscription.
            tbBroker.TextChanged += tbBroker_TextChanged;
        }
        /// <summary>
        /// Setting Text fires TextChanged synchronously, and once subscribed that handler may open
        /// the popup. The popup is therefore closed after the assignment, not before.
        /// </summary>
        private void SearchBrokerControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            tbBroker.Text = this.DataContext == null ? "" : this.DataContext.ToString();
            tbBrokerPop.IsOpen = false;
        }

        /// <summary>
        /// Return commits the preselected popup row. The commit method ignores its arguments, so
        /// nulls are passed. Focus then moves on, and leaving Handled false lets the key keep
        /// routing.
        /// </summary>
        private void tbBroker_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                e.Handled = false;
                if (tbBrokerPop.IsOpen)
                {
                    this.dgBrokerResult_MouseUp(null, null);
                }
                this.visTextTextBox.Focus();
            }
        }

        /// <summary>
        /// Up and Down move the grid selection while focus stays in the text box. The index is
        /// clamped to the item range: with 3 items at index 2, Down leaves it at 2.
        /// </summary>
        private void tbBroker_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Up)
            {
                if (dgBrokerResult.SelectedIndex > 0)
                {
                    dgBrokerResult.SelectedIndex--;
                }
                dgBrokerResult.ScrollIntoView(dgBrokerResult.SelectedItem);
            }
            else if (e.Key == Key.Down)
            {
                if (dgBrokerResult.SelectedIndex < dgBrokerResult.Items.Count - 1)
                {
                    dgBrokerResult.SelectedIndex++;
                }
                dgBrokerResult.ScrollIntoView(dgBrokerResult.SelectedItem);
            }
        }
        /// <summary>
        /// Runs two lookups. SearchBillBroker fills the candidate popup, and SearchBillBrokerByName
        /// alone decides validity. Partial text that lists candidates but matches no row by name
        /// stays invalid until a row is picked.
        /// </summary>
        private void tbBroker_TextChanged(object sender, TextChangedEventArgs e)
        {
            string txt = tbBroker.Text.Trim();
            if (!string.IsNullOrEmpty(txt))
            {
                brokerDT = CRMDataHandler.Instance.SearchBillBroker(txt, 10);
                if (brokerDT.Rows.Count > 0)
                {
                    dgBrokerResult.DataContext = brokerDT;
                    tbBrokerPop.IsOpen = true;
                    // Preselecting the first row lets Return commit it with no arrow key pressed.
                    dgBrokerResult.SelectedIndex = 0;
                    DataTable dt = CRMDataHandler.Instance.SearchBillBrokerByName(txt);
                    if (dt.Rows.Count > 0)
                    {
                        brokerpo.Idb_key = dt.Rows[0]["Idb_key"].ToString();
                        brokerpo.AccountId = dt.Rows[0]["AccountId"].ToString();
                        brokerpo.AccountName = dt.Rows[0]["AccountName"].ToString();
                        brokerpo.Account = dt.Rows[0]["Account"].ToString();
                        brokerpo.UpdateTime = dt.Rows[0]["UpdateTime"].ToString();
                        brokerpo.PinYin = dt.Rows[0]["PinYin"].ToString();
                        brokerpo.Term_ids = dt.Rows[0]["Term_ids"].ToString();
                        tbBroker.ErrorMessage = " ";
                        tbBroker.ValidationResult = true;
                        _validationResult = true;
                    }
                    else
                    {
                        tbBroker.ErrorMessage = "Broker未找到，请重新输入";
                        tbBroker.ValidationResult = false;
                        brokerpo = new BrokerInfoPo();
                        _validationResult = false;
                    }
                }
                else
                {
                    // With no candidates, the grid is unbound and the popup is closed, so no stale
                    // rows stay selectable.
                    LogHelper.Info("SearchBillBroker count is null");
                    dgBrokerResult.DataContext = null;
                    tbBrokerPop.IsOpen = false;
                    tbBroker.ErrorMessage = "输入的Broker未找到，请重新输入";
                    tbBroker.ValidationResult = false;
                    brokerpo = new BrokerInfoPo();
                    _validationResult = false;
                }
            }
            else
            {
                tbBroker.ErrorMessage = "Broker不能为空";
                tbBroker.ValidationResult = false;
                _validationResult = false;
                brokerpo = new BrokerInfoPo();
            }
            // Raised on every branch, including empty text, so listeners re-check ValidationResult
            // after each edit.
            RoutedEventArgs eventArgs = new RoutedEventArgs(TextChangedEvent, this);
            this.RaiseEvent(eventArgs);
        }
        /// <summary>
        /// 1.1连点触发 选择Broker弹窗动作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tbBroker_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                OnDoubleClickChild?.Invoke(true);
            }
        }

        private bool BrokerFlag=false;
        /// <summary>
        /// Candidate table from the latest search. It is bound to dgBrokerResult, whose selected
        /// DataRowView is read when a row is committed.
        /// </summary>
        DataTable brokerDT = new DataTable();
        private void tbBroker_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            BrokerFlag = true;
        }

        private void tbBroker_PreviewTextInputUpdate(object sender, TextCompositionEventArgs e)
        {
            BrokerFlag = false;
        }
        /// <summary>
        /// Setting tbBroker.Text below fires tbBroker_TextChanged, which may reopen the popup and
        /// replace or refill brokerpo. That is why the popup is closed a second time and the
        /// selected row is copied only after the assignment. Listeners therefore see
        /// TextValueChanged before SelectItemsChanged. The selection events fire even when nothing
        /// is selected.
        /// </summary>
        private void dgBrokerResult_MouseUp(object sender, MouseButtonEventArgs e)
        {
            DataRowView dv = dgBrokerResult.SelectedItem as DataRowView;
            tbBrokerPop.IsOpen = false;
            if (dv != null)
            {
                tbBroker.Text = dv["AccountName"].ToString();
                tbBrokerPop.IsOpen = false;
                toBrokerPo(dv);
                _validationResult = true;
            }
            else
            {
                _validationResult=false;
            }
           
            SelectItemChanged?.Invoke(brokerpo);
            RoutedEventArgs eventArgs = new RoutedEventArgs(SelectItemChangedEvent, this);
            this.RaiseEvent(eventArgs);

        }
        /// <summary>
        /// Copies seven named columns into the current brokerpo. Each column must exist in the
        /// row's table, or the DataRowView indexer throws.
        /// </summary>
        private void toBrokerPo(DataRowView dv)
        {
            brokerpo.Idb_key = dv["Idb_key"].ToString();
            brokerpo.AccountId = dv["AccountId"].ToString();
            brokerpo.AccountName = dv["AccountName"].ToString();
            brokerpo.Account = dv["Account"].ToString();
            brokerpo.UpdateTime = dv["UpdateTime"].ToString();
            brokerpo.PinYin = dv["PinYin"].ToString();
            brokerpo.Term_ids = dv["Term_ids"].ToString();
        }
        private static void ValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
           
        }
        /// <summary>
        /// Written by the load, text-change and selection paths. The last of these to run wins.
        /// </summary>
        private bool _validationResult;
        public bool ValidationResult
        {
            get
            {
                return _validationResult;
            }
        }
    }
}
