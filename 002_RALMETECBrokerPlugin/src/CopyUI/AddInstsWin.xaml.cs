/*
 * Searches CRM institutions by name as the user types and adds each selected one to the server's
 * institution group, one request at a time. OnUpdateData reports whether at least one add went
 * through. It fires even when a later add fails and the window stays open showing the error.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using RALMETEC.Broker.Plugin.CRM;
using RALMETEC.Broker.Plugin.Model.DesignModel;
using RALMETEC.Broker.Plugin.Model.TransactionDetails;
using RALMETEC.Broker.Plugin.Utils;

namespace RALMETEC.Broker.Plugin.CopyUI
{
    /// <summary>
    /// 按名称搜索 CRM 机构，把选中的机构加入机构分组
    /// </summary>
    public partial class AddInstsWin : Window
    {
        /// <summary>
        /// 有机构加入时为 true
        /// </summary>
        public event Action<bool> OnUpdateData;

        public AddInstsWin()
        {
            InitializeComponent();
        }

        private void tbSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Each keystroke queries the cache with the trimmed text, capped at 20 results. Blank
            // text clears the list.
            lbInst.ItemsSource = string.IsNullOrWhiteSpace(tbSearch.Text) ? null : CRMService.Instance.GetAllInstByNameFuall(tbSearch.Text.Trim(), 20);
        }

        private async void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // The selection is copied into a list before any await, so later clicks don't change
            // what the loop sends.
            var insts = lbInst.SelectedItems.Cast<InstitutionalInfo>().ToList();
            bool added = false;
            foreach (var inst in insts)
            {
                var reply = await BrokerCEDAServer.Instance.AddOrDeleteInst(new DetailInstRequestPo { operateType = (int)EditOperationType.Add, formatInstId = inst.Idbkey });
                // Stops at the first failure. Earlier institutions stay added, later ones are
                // never sent, and the message starts with the failing institution's name.
                if (reply == null || !reply.IsSuccess())
                {
                    tbMsg.Text = inst.Shortnamecn + "：" + (reply == null ? "服务无响应" : reply.Msg);
                    OnUpdateData?.Invoke(added);
                    return;
                }
                added = true;
            }
            OnUpdateData?.Invoke(added);
            Close();
        }
    }
}
