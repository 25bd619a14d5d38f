/*
 * Adds three tabs for session monitoring, matching and confirmation summaries to the host
 * application's tab panel when the plugin loads, and ties each tab's view model to one of the
 * plugin's events. Callbacks from the design handler go only to the view model of the tab that is
 * selected. Tab switches send the new index to the matching view model. A clear notification
 * empties the matching handler's data on a thread pool thread, and BeforeTerminating removes the
 * three tabs.
 */
using RALMETEC.Common.CRM;
using RALMETEC.Common.Utils;
using RALMETEC.Frame.Handler;
using RALMETEC.Frame.Plugin;
using RALMETEC.Frame.Utils;
using RALMETEC.Matching.Plugin.Utils;
using RALMETEC.Matching.Plugin.View;
using RALMETEC.Matching.Plugin.ViewModel;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Consts = RALMETEC.Matching.Plugin.Utils.Consts;

namespace RALMETEC.Matching.Plugin
{
    /// <summary>
    /// Matching Platform Plugin
    /// </summary>
    public class BorkerPlugin : AbstractPlugin
    {
        public override int Tag
        {
            get { return _tag; }
            set { _tag = value; }
        }

        /// <summary>
        /// The key is fixed to PluginArea.Matching and has no setter.
        /// </summary>
        public override int PluginKey
        {
            get { return (int)PluginArea.Matching; }
        }

        public override string PluginName
        {
            get { return "撮合匹配平台插件"; }
        }

        public override string Description
        {
            get { return "匹配平台"; }
        }

        public override string Author
        {
            get { return "张三"; }
        }

        public event Action<Object> OnitemMouseEnter;
        public event Action<Object> Onitem2MouseEnter;
        public event Action<Object> Onitem3MouseEnter;
        public event Action<Object> OnSelectTabItemChange;

        /// <summary>
        /// The tabs are added in the order session monitor, matching, summary, so they take panel
        /// indexes 0, 1 and 2, which Instance_Set depends on; base.load runs only after all wiring
        /// is done.
        /// </summary>
        protected override void load()
        {
            LoadConfig.LoadBond = true;
            /*Session监控*/
            SessionMonitorPanel sessionMonitorPanel = new SessionMonitorPanel();

            var tab1 = new SessionMonitorViewModel();
            // The session monitor view model hears OnitemMouseEnter, which Instance_Set raises
            // only while index 0 is selected.
            OnitemMouseEnter += tab1.Instance_Set;
            sessionMonitorPanel.DataContext = tab1;

            // TryFindResource returns null when the key is missing, and the `as` cast also yields
            // null for a non-Style value, so the tab then keeps the default look.
            var newstyle = sessionMonitorPanel.TryFindResource("WinTabItemStyle");
            item.Style = newstyle as Style;
            item.Content = sessionMonitorPanel;
            item.Header = "Session监控";
            Application.Panel.Items.Add(item);

            /*匹配*/
            MatchingPanel matchingPanel = new MatchingPanel();

            var tab = new MatchingViewModel();
            Onitem2MouseEnter += tab.Instance_Set;
            // The matching view model also gets the selected index on every tab switch through
            // OnSelectItemChange.
            OnSelectTabItemChange += tab.Instance_SelectTabItemChange;
            item2.Content = matchingPanel;
            var newstyle2 = matchingPanel.TryFindResource("TabItemNewStyle");
            item2.Style = newstyle2 as Style;
            // Here the view model goes on the TabItem rather than the panel, so the panel inherits
            // it as its DataContext.
            item2.DataContext = tab;

            item2.Header = "匹配";
            Application.Panel.Items.Add(item2);



            /*确认单汇总*/
            SummaryPanel countpanel = new SummaryPanel();
            SummaryViewModel countmodel = new SummaryViewModel();
            Onitem3MouseEnter += countmodel.Instance_Set;
            var newstyle3 = countpanel.TryFindResource("WinTabItemStyle");
            item3.Style = newstyle3 as Style;
            countpanel.DataContext = countmodel;

            item3.Content = countpanel;
            item3.Header = "确认单汇总";

            Application.Panel.Items.Add(item3);

            CRMDataHandler.Instance.Application = Application;
            // Each OnSet payload passes through Instance_Set to the listener of the selected tab
            // only.
            DesignHandler.Instance.OnSet += Instance_Set;

            /*监听Table_Selectchange*/
            Application.Panel.SelectionChanged += OnSelectItemChange;

            // This subscription makes the host call onNotify with that topic name.
            Application.Subscribe("RALMETEC_Clear", this);

            // The pushes start once the three view models listen, so the current data reaches them.
            MatchingHandler.Instance.Start();


            base.load();
        }

        /// <summary>
        /// The handler is attached to the panel itself, so sender is that panel, and its
        /// SelectedIndex (0 to 2, or -1 with nothing selected) is passed on unchanged.
        /// </summary>
        private void OnSelectItemChange(object sender, SelectionChangedEventArgs e)
        {
            TabControl itemtab = (sender) as TabControl;
            OnSelectTabItemChange(itemtab.SelectedIndex);
        }

        /// <summary>
        /// The selected index picks the event. With the summary tab selected (index 2), only
        /// Onitem3MouseEnter fires, and any index outside 0 to 2 fires nothing.
        /// </summary>
        private void Instance_Set(Object obj)
        {
            if (Application.Panel.SelectedIndex == 0)
            {
                OnitemMouseEnter(obj);
            }
            if (Application.Panel.SelectedIndex == 1)
            {
                Onitem2MouseEnter(obj);
            }
            if (Application.Panel.SelectedIndex == 2)
            {
                Onitem3MouseEnter(obj);
            }
        }
        /// <summary>
        /// Only the three tab items added in load are removed from the host panel.
        /// </summary>
        public override void BeforeTerminating()
        {
            Application.Panel.Items.Remove(item);
            Application.Panel.Items.Remove(item2);
            Application.Panel.Items.Remove(item3);
        }

        /// <summary>
        /// The base handling runs first. A null or empty name is ignored, and only the clear topic
        /// triggers work.
        /// </summary>
        public override void onNotify(string name, object o)
        {
            base.onNotify(name, o);
            if (!string.IsNullOrEmpty(name))
            {
                if (name.Equals(Consts.Topic_Clear))
                {
                    // Clearing runs off the caller's thread, and any exception is logged because
                    // an unhandled exception on a thread pool thread would end the process.
                    ThreadPool.QueueUserWorkItem(new WaitCallback(t =>
                    {
                        try
                        {
                            MatchingHandler.Instance.cleardata();
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Error(ex);
                        }
                    }));
                }
            }
        }

        #region 私有变量
        /// <summary>
        /// The three tab items are created with the plugin and shared by load and
        /// BeforeTerminating.
        /// </summary>
        private int _tag = (int)TagArea.Template;
        private TabItem item = new TabItem();
        private TabItem item2 = new TabItem();
        private TabItem item3 = new TabItem();
        #endregion
    }
}
