/*
 * Adds the broker pricing page to the host. load places the page in a tab on the host panel and
 * subscribes three host notices, and BeforeTerminating removes that same tab. onNotify runs the
 * base handler first. It then either opens one of two settings dialogs on the tab's dispatcher or
 * passes the day-end clearing notice to ClearHandler.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using RALMETEC.Broker.Plugin.CopyUI;
using RALMETEC.Broker.Plugin.Design;
using RALMETEC.Broker.Plugin.Handler;
using RALMETEC.Broker.Plugin.UI.OperationRecord;
using RALMETEC.Broker.Plugin.Utils;
using RALMETEC.Common.CRM;
using RALMETEC.Common.Model.Base;
using RALMETEC.Frame.Plugin;
using RALMETEC.Frame.Utils;

namespace RALMETEC.Broker.Plugin
{
    /// <summary>
    /// 经纪插件：定价(订单操作记录)页；主程序菜单打开设置与机构分组设置
    /// </summary>
    public class BrokerPlugin : AbstractPlugin
    {
        /// <summary>
        /// 主程序通知：打开设置窗口
        /// </summary>
        public const string Topic_Design = "RALMETEC_Broker_Design";
        /// <summary>
        /// 主程序通知：打开机构分组设置窗口
        /// </summary>
        public const string Topic_InstGroup = "RALMETEC_Broker_InstGroup";
        /// <summary>
        /// 主程序通知：日终清算
        /// </summary>
        public const string Topic_Clear = "RALMETEC_Clear";

        /// <summary>
        /// Starts at TagArea.Template, and the host can change it through Tag.
        /// </summary>
        private int _tag = (int)TagArea.Template;
        /// <summary>
        /// One tab is kept for the plugin's whole life, so BeforeTerminating removes the same
        /// object load added, and its Dispatcher carries dialog work onto the UI thread.
        /// </summary>
        private TabItem item = new TabItem();

        public override int Tag
        {
            get { return _tag; }
            set { _tag = value; }
        }

        public override int PluginKey
        {
            get { return (int)PluginArea.Broker; }
        }

        public override string PluginName
        {
            get { return "经纪插件"; }
        }

        public override string Description
        {
            get { return "债券经纪"; }
        }

        public override string Author
        {
            get { return "RALMETEC"; }
        }

        /// <summary>
        /// 加入定价页并订阅主程序通知；系统参数先订阅，页面加载时再加载订单
        /// </summary>
        protected override void load()
        {
            // Both run before the page is created, so CRMDataHandler already has the host
            // application and system parameters are loaded when PricingRecordNew is built.
            CRMDataHandler.Instance.Application = Application;
            SystemParamHandler.Instance.Load();

            var record = new PricingRecordNew();
            item.Name = Constant.PricingTab;
            item.Header = "定价";
            item.Content = record;
            Application.Panel.Items.Add(item);

            subscribe(Topic_Design, this);
            subscribe(Topic_InstGroup, this);
            subscribe(Topic_Clear, this);
            // The base load runs last, after the tab and the subscriptions are in place.
            base.load();
        }

        public override void BeforeTerminating()
        {
            Application.Panel.Items.Remove(item);
        }

        public override void onNotify(string name, object o)
        {
            base.onNotify(name, o);
            if (Topic_Design.Equals(name))
            {
                // Invoke blocks the notifying thread until the modal dialog closes.
                item.Dispatcher.Invoke(() => ShowDialog(new DesignGUI()));
            }
            else if (Topic_InstGroup.Equals(name))
            {
                item.Dispatcher.Invoke(() => ShowDialog(new InstGroupSetting()));
            }
            else if (Topic_Clear.Equals(name))
            {
                // 主程序的清算通知不带内容时即视为已清算
                ClearHandler.Instance.Clear(o as ClearPo ?? new ClearPo { IsClear = "Y" });
            }
        }

        private static void ShowDialog(Window win)
        {
            // Owning the dialog by the host's main window keeps it above that window while it is
            // open.
            win.Owner = System.Windows.Application.Current.MainWindow;
            win.ShowDialog();
        }
    }
}
