/*
 * One product row of a session in the create, monitor and matching grids. It holds the product,
 * tenor, price and quantity, the dropdown lists and the expand state. It also holds the Ofr and
 * Bid orders with their counts, the executed trades and the current pairing choice, plus command
 * slots for the row's buttons. Display state and lists go through the base Set. The pairing choice
 * (OfrKey, BidKey, the names and VolVal) is kept in plain auto-properties that raise no
 * notification.
 */
using RALMETEC.Matching.Plugin.ViewModel;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace RALMETEC.Matching.Plugin.Model
{
    /// <summary>
    /// Session 的产品行（创建/监控/匹配表格的一行）
    /// </summary>
    public class SessionModel : BaseViewModel
    {
        public string Id { get; set; }
        public string Sessionid { get; set; }
        public string SerialNo { get; set; }

        private string productNm;
        /// <summary>
        /// 产品品种
        /// </summary>
        public string ProductNm
        {
            get { return productNm; }
            set { Set(() => ProductNm, ref productNm, value); }
        }

        private string deadline;
        /// <summary>
        /// 期限
        /// </summary>
        public string Deadline
        {
            get { return deadline; }
            set { Set(() => Deadline, ref deadline, value); }
        }

        private decimal price;
        public decimal Price
        {
            get { return price; }
            set { Set(() => Price, ref price, value); }
        }

        /// <summary>
        /// Quantity is stored as text, unlike Price, which is a decimal, so code that calculates
        /// with it has to parse it first.
        /// </summary>
        private string orderQuantity;
        /// <summary>
        /// 订单数量
        /// </summary>
        public string OrderQuantity
        {
            get { return orderQuantity; }
            set { Set(() => OrderQuantity, ref orderQuantity, value); }
        }

        /// <summary>
        /// ProductNmList is a plain property, unlike DeadlineList, so of the two lists only
        /// DeadlineList is reassigned through Set.
        /// </summary>
        public List<string> ProductNmList { get; set; }

        private List<string> deadlineList;
        public List<string> DeadlineList
        {
            get { return deadlineList; }
            set { Set(() => DeadlineList, ref deadlineList, value); }
        }

        /// <summary>
        /// The initial " &gt;  " marker pairs with RowVisibility starting Collapsed, so each row
        /// starts folded; switch both together to keep the marker and the details in step.
        /// </summary>
        private string doneName = " >  ";
        /// <summary>
        /// 展开/折叠标记
        /// </summary>
        public string DoneName
        {
            get { return doneName; }
            set { Set(() => DoneName, ref doneName, value); }
        }

        private Visibility rowVisibility = Visibility.Collapsed;
        /// <summary>
        /// 详情是否展开
        /// </summary>
        public Visibility RowVisibility
        {
            get { return rowVisibility; }
            set { Set(() => RowVisibility, ref rowVisibility, value); }
        }

        /// <summary>
        /// Starts Collapsed, so no pairing-failure hint shows until something sets it to Visible.
        /// </summary>
        private Visibility hintVisibility = Visibility.Collapsed;
        /// <summary>
        /// 配对失败提示
        /// </summary>
        public Visibility HintVisibility
        {
            get { return hintVisibility; }
            set { Set(() => HintVisibility, ref hintVisibility, value); }
        }

        /// <summary>
        /// 选中的 Ofr 订单id，"--" 为未选
        /// </summary>
        public string OfrKey { get; set; } = "--";
        /// <summary>
        /// Uses the same "--" sentinel for no Bid order chosen; both keys start as "--", not null
        /// or empty, so a selection check must compare against "--".
        /// </summary>
        public string BidKey { get; set; } = "--";
        public string OfrName { get; set; }
        public string BidName { get; set; }
        /// <summary>
        /// 配对量
        /// </summary>
        public string VolVal { get; set; } = "0";

        /// <summary>
        /// OfrCount and BidCount are stored values; they are not computed from OfrOrders or
        /// BidOrders.
        /// </summary>
        private int ofrCount;
        public int OfrCount
        {
            get { return ofrCount; }
            set { Set(() => OfrCount, ref ofrCount, value); }
        }

        private int bidCount;
        public int BidCount
        {
            get { return bidCount; }
            set { Set(() => BidCount, ref bidCount, value); }
        }

        private bool mIsEnabled;
        /// <summary>
        /// 配对按钮是否可用
        /// </summary>
        public bool MIsEnabled
        {
            get { return mIsEnabled; }
            set { Set(() => MIsEnabled, ref mIsEnabled, value); }
        }

        private bool isCheck;
        /// <summary>
        /// 成交全选
        /// </summary>
        public bool IsCheck
        {
            get { return isCheck; }
            set { Set(() => IsCheck, ref isCheck, value); }
        }

        /// <summary>
        /// These lists are plain List&lt;T&gt;: assigning a new list goes through Set, but adding
        /// or removing items in place raises no collection notification.
        /// </summary>
        private List<Sessionorder> ofrOrders;
        public List<Sessionorder> OfrOrders
        {
            get { return ofrOrders; }
            set { Set(() => OfrOrders, ref ofrOrders, value); }
        }

        private List<Sessionorder> bidOrders;
        public List<Sessionorder> BidOrders
        {
            get { return bidOrders; }
            set { Set(() => BidOrders, ref bidOrders, value); }
        }

        private List<Sessionorder> sessionorders;
        public List<Sessionorder> Sessionorders
        {
            get { return sessionorders; }
            set { Set(() => Sessionorders, ref sessionorders, value); }
        }

        private List<Execorder> execorders;
        public List<Execorder> Execorders
        {
            get { return execorders; }
            set { Set(() => Execorders, ref execorders, value); }
        }

        /// <summary>
        /// Command slots filled by the owner; while a slot is null, its button has nothing to run.
        /// </summary>
        public ICommand DeleteDeailCommand { get; set; }
        public ICommand MatchingCommand { get; set; }
        public ICommand RowCommand { get; set; }
        public ICommand ExecordersCheckedCommand { get; set; }
        public ICommand ToPublishCommand { get; set; }
    }
}
