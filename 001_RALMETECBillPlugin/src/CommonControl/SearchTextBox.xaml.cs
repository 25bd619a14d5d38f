/*
 * Looks up head banks as the user types and shows the matches in a popup list. A click on a match
 * stores it and raises SelectBank.
 */
using RALMETEC.Bill.Plugin.Utils;
using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace RALMETEC.Bill.Plugin.CommonControl
{
    /// <summary>
    /// 银行搜索框：按输入的全称或简称查找总行，点选一家后 BanksInfo 为该 HeadBankInfo 并触发 SelectBank。
    /// </summary>
    public partial class SearchTextBox : UserControl
    {
        public event Action SelectBank;

        public object BanksInfo { get; private set; }

        public SearchTextBox()
        {
            InitializeComponent();
        }

        private void tbSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            string name = tbSearch.Text.Trim();
            // Blank or whitespace-only input clears the list without querying InstBankHandler.
            lbBanks.ItemsSource = name.Length == 0 ? null : InstBankHandler.Instance.GetBanksByName(name, false);
            // The popup opens only when the query returned at least one bank.
            popBanks.IsOpen = lbBanks.HasItems;
        }

        private void lbBanks_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (lbBanks.SelectedItem == null)
            {
                return;
            }
            // BanksInfo is set before SelectBank fires, so handlers read the bank just picked.
            BanksInfo = lbBanks.SelectedItem;
            popBanks.IsOpen = false;
            // Clearing the text raises TextChanged again, which empties the list and closes the
            // popup.
            tbSearch.Text = "";
            SelectBank?.Invoke();
        }
    }
}
