/*
 * Adds tabs for quotes, bill details and quote audit to the host application's panel when the
 * plugin loads, plus a fourth deal-slip tab only when configuration enables it, and then
 * subscribes to the "RALMETEC_Clear" notification. When that notification arrives, a thread-pool
 * task clears and reloads offers and then refreshes each tab's content on its dispatcher.
 * BeforeTerminating takes the tabs off the panel again. The four TabItem fields are shared by
 * load, the notification handler and teardown, so load must run before a clear notification can
 * refresh anything.
 */
using Ats.Foundation;
using RALMETEC.Bill.Plugin.Bill;
using RALMETEC.Bill.Plugin.BillDCS;
using RALMETEC.Bill.Plugin.BillQuote;
using RALMETEC.Bill.Plugin.BillQuoteAudit;
using RALMETEC.Bill.Plugin.Utils;
using RALMETEC.Common.CRM;
using RALMETEC.Frame.Plugin;
using RALMETEC.Frame.Utils;
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace RALMETEC.Bill.Plugin
{
    /// <summary>
    /// 票据插件
    /// </summary>
    public class BillPlugin : AbstractPlugin
    {
        /// <summary>
        /// Tag starts at 98 and can be overwritten through the property.
        /// </summary>
        private int _tag = 98;
        /// <summary>
        /// 重写标志属性
        /// </summary>
        public override int Tag
        {
            get { return _tag; }
            set { _tag = value; }
        }
        /// <summary>
        /// 插件唯一标识为20
        /// </summary>
        public override int PluginKey
        {
            // PluginKey is fixed at 20 and does not follow Tag.
            get { return 20; }
        }
        /// <summary>
        /// 插件名称
        /// </summary>
        public override string PluginName
        {
            get { return "票据插件"; }
        }
        /// <summary>
        /// 插件描述
        /// </summary>
        public override string Description
        {
            get { return "票据"; }
        }
        /// <summary>
        /// 插件作者
        /// </summary>
        public override string Author
        {
            get { return "李明"; }
        }

        /// <summary>
        /// The tabs are created with the instance and reused, so the clear handler and
        /// BeforeTerminating work on the same tabs that load added.
        /// </summary>
        TabItem item = new TabItem();

        TabItem item2 = new TabItem();

        TabItem item3 = new TabItem();

        /// <summary>
        /// item4 exists even when the deal-slip tab is not loaded, but then it has no content and
        /// is not added to the panel.
        /// </summary>
        TabItem item4 = new TabItem();

        /// <summary>
        /// 将该插件加如主界面，并创建界面
        /// </summary>
        protected override void load()
        {
            // The host application is handed to the CRM data handler singleton before any GUI is
            // built.
            CRMDataHandler.Instance.Application = this.Application;
            BillDetailsGUI bill = new BillDetailsGUI();
            BillQuoteGUI quote = new BillQuoteGUI();
            QuoteAudit audit = new QuoteAudit();



            // The tabs are added in the order quote, bill details, audit, and that order sets
            // their place in the panel.
            item.Content = quote;
            item.Header = quote.Title;
            this.Application.Panel.Items.Add(item);

            item2.Content = bill;
            item2.Header = bill.Title;
            this.Application.Panel.Items.Add(item2);

            item3.Content = audit;
            item3.Header = audit.Title;
            this.Application.Panel.Items.Add(item3);

            // The deal-slip tab is added only when IsLoadDcs is exactly "true", so "True" or any
            // other value skips it.
            if (!string.IsNullOrWhiteSpace(LocalEnv.ConfInfo.IsLoadDcs) && LocalEnv.ConfInfo.IsLoadDcs == "true")
            {
                DCSDealSlip dCSDealSlip = new DCSDealSlip();
                item4.Content = dCSDealSlip;
                item4.Header = dCSDealSlip.Title;
                this.Application.Panel.Items.Add(item4);
            }

            //订阅清算通知
            subscribe("RALMETEC_Clear", this);

            // The plugin subscribes both through the base helper and directly on the application.
            this.Application.Subscribe("RALMETEC_Clear", this);
            // base.load runs last, after the tabs and subscriptions are in place.
            base.load();
        }
        /// <summary>
        ///  移除掉生成的界面
        /// </summary>
        public override void BeforeTerminating()
        {

            this.Application.Panel.Items.Remove(item2);
            this.Application.Panel.Items.Remove(item);
            this.Application.Panel.Items.Remove(item3);
            this.Application.Panel.Items.Remove(item4);//票据交易
        }
        /// <summary>
        /// 指令通知
        /// </summary>
        /// <param name="name"></param>
        /// <param name="o"></param>
        public override void onNotify(string name, object o)
        {
            base.onNotify(name, o);
            // The name comparison is case-sensitive, and any other name is handled only by the
            // base class.
            if (name.Equals("RALMETEC_Clear"))
            {
                // The work is queued off the calling thread, so onNotify returns at once and the
                // sleep and the reload do not block the caller.
                System.Threading.ThreadPool.QueueUserWorkItem(t =>
                {
                    try
                    {
                        BillOfferHandler.Instance.ClearOffer();
                        LogHelper.Info("receive a clear msg,so reload Offer");
                        // Offers are reloaded three seconds after they are cleared.
                        System.Threading.Thread.Sleep(3000);
                        BillOfferHandler.Instance.Load();
                        // Each refresh runs synchronously on the owning tab's dispatcher, because
                        // WPF controls may only be touched from their own thread, so the refreshes
                        // happen strictly one after another.
                        item.Dispatcher.Invoke(new Action(() =>
                        {

                            (item.Content as BillQuoteGUI).LoadData(0);
                        }));
                        item2.Dispatcher.Invoke(new Action(() =>
                        {
                            // The bill details view reloads its data first and then calls
                            // clearData.
                            BillDetailsGUI gui = item2.Content as BillDetailsGUI;
                            gui.LoadData(0);
                            gui.clearData();
                        }));
                        item3.Dispatcher.Invoke(new Action(() =>
                        {

                            (item3.Content as QuoteAudit).Reflash();
                        }));

                        item4.Dispatcher.Invoke(new Action(() =>
                        {
                            // UpdateStartMaturityDate is a static delegate, and ?.Invoke skips the
                            // call when nothing is assigned to it. This step runs even when the
                            // deal-slip tab was not loaded.
                            DCSDealSlip.UpdateStartMaturityDate?.Invoke();
                        }));
                    }
                    catch (Exception e1)
                    {
                        // An exception stops the remaining steps and is only logged. It is not
                        // rethrown, so it does not escape the thread-pool thread.
                        LogHelper.Error(e1);
                    }
                });


            }
        }

    }
}
