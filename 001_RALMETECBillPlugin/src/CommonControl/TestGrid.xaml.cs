/*
 * Keeps a header select-all checkbox and per-row checkboxes in step over BillOfferdetailList.
 * Ticking the header sets IsToExport on every row while shieldCellCheck mutes the row handler. A
 * row change re-derives the header state while shieldHeaderCheck mutes the header handler, so
 * neither handler re-enters the other.
 */
using RALMETEC.Bill.Plugin.Model;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace RALMETEC.Bill.Plugin.CommonControl
{
    /// <summary>
    /// TestGrid.xaml 的交互逻辑
    /// </summary>
    public partial class TestGrid : UserControl
    {
        /// <summary>
        /// 是否屏蔽HeaderCheckbox的Checked事件
        /// </summary>
        bool shieldHeaderCheck = false;
        /// <summary>
        /// 是否屏蔽CellCheckbox的Checked事件
        /// </summary>
        bool shieldCellCheck = false;

        public int DisplayOrder
        {
            get
            {
                return 3;
            }
        }
        public string Title
        {
            get { return "测试"; }
        }

        /// <summary>
        /// Backing list for the public RalmetecBrokerBillOffer property. The setter replaces it
        /// wholesale.
        /// </summary>
        IList<RalmetecBrokerBillOffer> ralmetecBrokerBillOffer = new List<RalmetecBrokerBillOffer>();

        /// <summary>
        /// The rows both checkbox handlers read and write. With an empty list, ticking the header
        /// changes nothing.
        /// </summary>
        List<RalmetecBrokerBillOfferdetail> BillOfferdetailList = new List<RalmetecBrokerBillOfferdetail>();

        /// <summary>
        /// HeaderCellCheckBox_Checked dereferences this field, so it must refer to the header
        /// checkbox before any row checkbox is toggled.
        /// </summary>
        CheckBox headerCheckBox;
        public TestGrid()
        {
            InitializeComponent();
        }
        /// <summary>
        /// 单行选中事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HeaderCellCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (shieldCellCheck)
            {
                return;
            }
            // Assumes a two-state checkbox; a null IsChecked makes .Value throw. The check reads
            // each item's IsToExport, so the toggled row must already hold its new value.
            if ((sender as CheckBox).IsChecked.Value)
            {
                // Example: three rows with flags true, true, false stop at the third row. isAll
                // stays false and the header is left as it was.
                bool isAll = true;
                foreach (RalmetecBrokerBillOfferdetail item in BillOfferdetailList)
                {
                    if (!item.IsToExport)
                    {
                        isAll = false;
                        break;
                    }
                }

                if (isAll)
                {
                    this.shieldHeaderCheck = true;
                    this.headerCheckBox.IsChecked = true;
                    this.shieldHeaderCheck = false;
                }
            }
            else
            {
                // Any row being unticked clears the header. The shield stops that change from
                // unticking every row.
                this.shieldHeaderCheck = true;
                this.headerCheckBox.IsChecked = false;
                this.shieldHeaderCheck = false;
            }
        }
        /// <summary>
        /// 全选或全不选
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HeaderCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (shieldHeaderCheck)
            {
                return;
            }
            // The header's new state is pushed to every row. Any row Checked events raised during
            // the loop return early because of the shield.
            bool bl = (sender as CheckBox).IsChecked.Value;
            this.shieldCellCheck = true;
            foreach (RalmetecBrokerBillOfferdetail item in BillOfferdetailList)
            {
                item.IsToExport = bl;
            }
            this.shieldCellCheck = false;
            // Re-runs the Loaded handler with null arguments, so that handler must not read sender
            // or e.
            UserControl_Loaded(null,null);
        }
       
        
        /// <summary>
        /// Depth-first search for the first visual descendant of type T that satisfies predicate;
        /// it returns null if none does. A child of type T that fails the predicate is skipped
        /// without searching its own children.
        /// </summary>
        public T GetVisualChild<T>(DependencyObject parent, Func<T, bool> predicate) where T : Visual
        {
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                T tChild = child as T;
                if (tChild == null)
                {
                    tChild = GetVisualChild(child, predicate);
                    if (tChild != null)
                    {
                        return tChild;
                    }
                }
                else if (predicate(tChild))
                {
                    return tChild;
                }
            }
            return null;
        }
        public IList<RalmetecBrokerBillOffer> RalmetecBrokerBillOffer
        {
            get { return ralmetecBrokerBillOffer; }
            set { ralmetecBrokerBillOffer = value;  }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            
        }
        private void UserControl_Initialized(object sender, EventArgs e)
        {
        }

        private void cbbSelALL_Click(object sender, RoutedEventArgs e)
        {
        }
        private void dgView2_MouseUp(object sender, MouseButtonEventArgs e)
        {

        }

        private void dgView_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {

        }

        private void Expander_Expanded(object sender, RoutedEventArgs e)
        {

        }

        private void Expander_Collapsed(object sender, RoutedEventArgs e)
        {

        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
