/*
 * Maintains a server-side institution list through two delegates supplied by the hosting window,
 * so one panel serves different lists. Init must run first: it stores the delegates and triggers
 * the first Reload. Both delegates run on a thread-pool thread through Task.Run, and the results
 * are applied on the UI thread after the await. Add takes its institution from a CRM name search
 * and delete uses the row's own item. Either one reloads the whole list once the server reports
 * success.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using RALMETEC.Broker.Plugin.CRM;
using RALMETEC.Broker.Plugin.Model;
using RALMETEC.Broker.Plugin.Model.DesignModel;
using RALMETEC.Broker.Plugin.ViewModel.SendInstSetting;

namespace RALMETEC.Broker.Plugin.Design
{
    /// <summary>
    /// 机构列表的维护：查询、按 CRM 机构添加、删除(支付信息设置与外发设置共用)
    /// </summary>
    public partial class PaymentInstPanel : UserControl
    {
        /// <summary>
        /// Set only by Init; Reload hands it to Task.Run.
        /// </summary>
        private Func<PaymentInstReplyPo> query;
        /// <summary>
        /// Set only by Init; Send calls it with a one-item request.
        /// </summary>
        private Func<PaymentInstRequestPo, BaseReplyPo> change;

        public PaymentInstPanel()
        {
            InitializeComponent();
        }

        public void Init(Func<PaymentInstReplyPo> query, Func<PaymentInstRequestPo, BaseReplyPo> change)
        {
            this.query = query;
            this.change = change;
            Reload();
        }

        private async void Reload()
        {
            var reply = await Task.Run(query);
            // The grid binds through DataContext, and a null reply clears it.
            dgInst.DataContext = reply?.Data;
            tbMsg.Text = reply == null ? "服务无响应" : (reply.IsSuccess() ? string.Empty : reply.Msg);
        }

        private async void Send(OperateType operateType, PaymentInstDetail detail)
        {
            // Carries a single item; the operation is sent as the enum's integer value formatted
            // as a string.
            var request = new PaymentInstRequestPo { businessOperateType = ((int)operateType).ToString(), datas = new List<PaymentInstDetail> { detail } };
            var reply = await Task.Run(() => change(request));
            if (reply != null && reply.IsSuccess())
            {
                Reload();
            }
            else
            {
                tbMsg.Text = reply == null ? "服务无响应" : reply.Msg;
            }
        }

        private void tbInst_TextChanged(object sender, TextChangedEventArgs e)
        {
            cbInst.ItemsSource = string.IsNullOrWhiteSpace(tbInst.Text) ? null : CRMService.Instance.GetAllInstByNameFuall(tbInst.Text.Trim(), 20);
            // Pre-selects the first match so Add works without opening the drop-down. btnAdd_Click
            // sends nothing when SelectedItem is not an InstitutionalInfo.
            cbInst.SelectedIndex = 0;
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            var inst = cbInst.SelectedItem as InstitutionalInfo;
            if (inst != null)
            {
                Send(OperateType.Add, new PaymentInstDetail { instId = inst.Idbkey, instName = inst.Shortnamecn });
            }
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // Reads the row's item from the clicked button's DataContext; anything other than a
            // PaymentInstDetail is ignored.
            var detail = (sender as Button)?.DataContext as PaymentInstDetail;
            if (detail != null)
            {
                Send(OperateType.Delete, detail);
            }
        }
    }
}
