/*
 * A WPF control that shows one order as a vertical stack of RecordDetail rows, one per exec order,
 * with a thin translucent separator between rows. Rows are built once on load or through Init and
 * indexed by execId in dic. RefreshForm later keeps the stack in step with orderPo.execOrders by
 * removing rows flagged as deleted, refreshing existing rows and appending new ones, adjusting
 * Height as it goes. Child rows raise events for height changes, double-click suppression, TraderA
 * propagation and a send request, which opens a modal send dialog once every status allows it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RALMETEC.Broker.Plugin.Model;
using RALMETEC.Broker.Plugin.Utils;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Newtonsoft.Json;
using RALMETEC.Common;
using System.Windows.Input;
using RALMETEC.Broker.Plugin.OrderFlow;
using RALMETEC.Frame.UI;
using RALMETEC.Frame.Utils;
using System.Windows.Threading;

namespace RALMETEC.Broker.Plugin.UI
{
    /// <summary>
    /// RecordGroup.xaml 的交互逻辑
    /// </summary>
    public partial class RecordGroup : UserControl
    {
        /// <summary>
        /// Must be set before load or Init. The same instance is handed to every child row.
        /// </summary>
        public OrderPo orderPo
        {
            get;
            set;
        }
        /// <summary>
        /// Maps execId to its row. RefreshForm uses it to choose between updating, removing or
        /// adding a row.
        /// </summary>
        private Dictionary<string, RecordDetail> dic = new Dictionary<string, RecordDetail>();
        /// <summary>
        /// Set by a child row's OnDoubleClickChild so that the same double-click, arriving here,
        /// does not also open the order.
        /// </summary>
        private bool IsDoubleClickChild = false;
        public RecordGroup()
        {
            InitializeComponent();
            this.MouseDoubleClick += new System.Windows.Input.MouseButtonEventHandler(RecordGroup_MouseDoubleClick);
        }
       
        private void RecordGroup_LostFocus(object sender, RoutedEventArgs e)
        {
            // Restores the 1px default border that replaces the 2px highlight set on mouse down.
            // FindResource throws if the key is not found.
            this.BorderBrush = (Brush)this.FindResource("DefaultColor");
            this.BorderThickness = new Thickness(1);
        }

        private void ucRecordGroup_MouseDown(object sender, MouseButtonEventArgs e)
        {
            //单击
            this.BorderBrush = (Brush)this.FindResource("ClickBorderColor");
            this.BorderThickness = new Thickness(2);
        }
        private void RecordGroup_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (IsDoubleClickChild)
            {
                // The flag is consumed here, so the next double-click on the group itself opens
                // the order again.
                IsDoubleClickChild = false;
                return;
            }
            //双击
            try
            {
                e.Handled = true;
                // Both expected-status entries for this order id are dropped before the order is
                // opened. Any exception is logged as a warning and not rethrown.
                OrderHandler.Instance.dicExpectAStatus.Remove(orderPo.id);
                OrderHandler.Instance.dicExpectBStatus.Remove(orderPo.id);
                OrderHandler.Instance.OpenOrder(orderPo, true);
            }
            catch (Exception er)
            {
                LogHelper.Warn(er.Message, er);
            }
        }

        //如果进入这代表需要刷新
        public void Init()
        {
            // Reruns the load logic with null arguments. Rows are appended to spDetails without
            // clearing it first.
            RecordGroup_Loaded(null, null);
        }

        private void RecordGroup_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing makes the Loaded event build rows only the first time, even if the
            // control is loaded again.
            this.Loaded-=new RoutedEventHandler(RecordGroup_Loaded);
            if (orderPo != null && orderPo.execOrders != null && orderPo.execOrders.Any())
            {
                int index = 0;
                foreach (OrderDetailPo po in orderPo.execOrders)
                {
                    // A separator goes before every row except the first. For example, 3 exec
                    // orders give row, separator, row, separator, row, which is 5 children.
                    if ((index++) != 0)
                    {
                        Separator sp = new Separator();
                        sp.Foreground = new SolidColorBrush(Color.FromRgb(255, 255, 255));
                        sp.Opacity = 0.3;
                        sp.Margin = new Thickness(0, 1, 0, 1);
                        spDetails.Children.Add(sp);
                    }
                    RecordDetail rdui = new RecordDetail();
                    rdui.SendMsg += new Action(Rdui_SendMsg);
                    rdui.OnDoubleClickChild += new Action<bool>(Rdui_OnDoubleClickChild);
                    rdui.OnChangeTraderA += new Action<string>(Rdui_OnChangeTraderA);
                    rdui.OnChangeHeight += new Action<double>(Rdui_OnChangeHeight);
                    rdui.orderPo = orderPo;
                    rdui.Margin = new Thickness(0, 0, 0, 0);
                    rdui.orderDetailPo = po;
                    rdui.Init();
                    spDetails.Children.Add(rdui);
                    // Replacing the entry keeps Add from throwing when an execId repeats.
                    if (dic.ContainsKey(po.execId))
                    {
                        dic.Remove(po.execId);
                    }
                    dic.Add(po.execId, rdui);
                }
            }
        }
        /// <summary>
        /// Linear scan of the panel that compares the string form of seq.Value with seq. Separators
        /// fail the cast and are skipped. Returns null when nothing matches.
        /// </summary>
        public RecordDetail GetRecordDetailBySeq(string seq)
        {
            RecordDetail ret = null;
            foreach (object detail in spDetails.Children)
            {
                RecordDetail rdui = detail as RecordDetail;
                if (rdui != null)
                {
                    if (rdui.orderDetailPo != null)
                    {
                        if (rdui.orderDetailPo.seq != null)
                        {
                            if ((rdui.orderDetailPo.seq.Value.ToString()??"").Equals(seq))
                            {
                                ret = rdui;
                                break;
                            }
                        }
                    }
                }
            }
            return ret;
        }

        private void Rdui_OnChangeHeight(double obj)
        {
            // The delta comes from a child row and can be negative.
            this.Height+=obj;
        }

        private void Rdui_OnDoubleClickChild(bool obj)
        {
            IsDoubleClickChild = obj;
        }

        public bool NeedDelete()
        {
            // True only once every row and separator has been removed from the panel.
            return this.spDetails.Children.Count==0;
        }

        internal void RefreshForm()
        {
            if (orderPo != null && orderPo.execOrders != null && orderPo.execOrders.Any())
            {
                List<OrderDetailPo> remove = new List<OrderDetailPo>();
                foreach (OrderDetailPo po in orderPo.execOrders)
                {
                    if (dic.ContainsKey(po.execId))
                    {
                        // A known row is removed only when delflag is non-empty and matches the 删除
                        // flag.
                        if (!string.IsNullOrEmpty(po.delflag)&&EnumExt.EqualsToValue(EDelFlag.删除, po.delflag))
                        {
                            RecordDetail rd = dic[po.execId];
                            dic.Remove(po.execId);
                            // The index is taken before removal so the neighbouring separator can
                            // be found afterwards.
                            int indexRd = spDetails.Children.IndexOf(rd);
                            spDetails.Children.Remove(rd);
                            this.Height -= rd.Height;
                            if(indexRd>=0&& spDetails.Children.Count>0)
                            {
                                Separator sp=null;
                                // Example with children [R0,S,R1,S,R2]. Removing R2 (index 4)
                                // leaves 4 children, so child 3, the separator before it, goes.
                                // Removing R0 or R1 leaves a separator at the same index, and that
                                // separator is removed. A fixed 3 is subtracted per separator.
                                if (indexRd==spDetails.Children.Count)
                                {
                                    sp = spDetails.Children[indexRd - 1] as Separator;
                                }else if(indexRd< spDetails.Children.Count)
                                {
                                    sp = spDetails.Children[indexRd ] as Separator;
                                }
                                if (sp!=null)
                                {
                                    spDetails.Children.Remove(sp);
                                    this.Height -= 3;
                                }
                            }
                            // Deleted items are collected and removed after the loop, because
                            // changing execOrders during the foreach would throw.
                            remove.Add(po);
                        }
                        else
                        {
                            // Existing rows get the current objects and refresh in place.
                            dic[po.execId].orderPo = orderPo;
                            dic[po.execId].orderDetailPo = po;
                            dic[po.execId].RefreshForm();
                        }
                    }
                    else
                    {
                        // A new execId gets a row only when the panel already has children and the
                        // item carries no delflag. An emptied group is left empty. A fixed 73 is
                        // added for the row and its separator.
                        if (spDetails.Children.Count>0&&string.IsNullOrEmpty(po.delflag))
                        {
                            this.Height += 73;
                            Separator sp = new Separator();
                            sp.Foreground = new SolidColorBrush(Color.FromRgb(255, 255, 255));
                            sp.Opacity = 0.3;
                            sp.Margin = new Thickness(0, 1, 0, 1);
                            spDetails.Children.Add(sp);
                            RecordDetail rdui = new RecordDetail();
                            rdui.SendMsg += new Action(Rdui_SendMsg);
                            rdui.OnDoubleClickChild += new Action<bool>(Rdui_OnDoubleClickChild);
                            rdui.OnChangeTraderA += new Action<string>(Rdui_OnChangeTraderA);
                            rdui.OnChangeHeight += new Action<double>(Rdui_OnChangeHeight);
                            rdui.orderPo = orderPo;
                            rdui.Margin = new Thickness(0, 0, 0, 0);
                            rdui.orderDetailPo = po;
                            rdui.Init();
                            spDetails.Children.Add(rdui);
                            if (dic.ContainsKey(po.execId))
                            {
                                dic.Remove(po.execId);
                            }
                            dic.Add(po.execId, rdui);
                        }
                    }
                }
                //从orderPo里面移除掉
                if (remove.Count>0)
                {
                    foreach (OrderDetailPo po in remove)
                    {
                        // This keeps deleted exec orders from being matched again on the next
                        // refresh.
                        orderPo.execOrders.Remove(po);
                    }
                }
            }
        }

        /// <summary>
        /// Handles a TraderA change from one row. For every exec order that has an empty
        /// TraderAInfo and no delflag, a 修改TraderA command built from idbkey, the order id and its
        /// execId is sent through OrderHelper.ChangeOrder.
        /// </summary>
        private void Rdui_OnChangeTraderA(string idbkey)
        {
            LogHelper.Info("Change other deal traderA, idbkey:"+ idbkey);
            foreach (OrderDetailPo pos in orderPo.execOrders)
            {
                if (string.IsNullOrEmpty(pos.TraderAInfo))
                {
                    if (string.IsNullOrEmpty(pos.delflag))
                    {
                        OrderHelper.ChangeOrder(OrderHelper.GetUpdateOrderPoNew(idbkey, ECommandType.修改TraderA, orderPo.id, pos.execId));
                    }
                }
            }
        }

        void Rdui_SendMsg()
        {
            bool isAllConfirm = true;
            // Sending is allowed only when every exec order has status G, H, F or D. The first
            // other status stops the scan.
            foreach (OrderDetailPo pos in orderPo.execOrders)
            {
                if (!pos.orderStatus.Equals("G") && !pos.orderStatus.Equals("H") && !pos.orderStatus.Equals("F")&&!pos.orderStatus.Equals("D"))
                {
                    isAllConfirm = false;
                    break;
                }
            }
            if (!isAllConfirm)
            {
                SysWarnGUI ui = new SysWarnGUI();
                ui.setWarnMsg("请全部确认后再发送！");
                ui.Owner = System.Windows.Application.Current.MainWindow;
                ui.Show();
            }
            else
            {
                if (this.orderPo != null)
                {
                    TransactionFlowGUI tfGUI = new TransactionFlowGUI();
                    tfGUI.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    // The dialog height is a base of 180 plus 40 per exec order without a delflag.
                    // For example, 3 live orders give 300.
                    int allHeight = 180;
                    foreach (OrderDetailPo pos in orderPo.execOrders)
                    {
                        if (string.IsNullOrEmpty(pos.delflag))
                        {
                            allHeight += 40;
                        }
                    }
                    tfGUI.Height = allHeight;
                    tfGUI.Width = 500;
                    tfGUI.Owner = System.Windows.Application.Current.MainWindow;
                    SendMsgUI ui = new SendMsgUI();
                    // After a successful send, the send buttons on the child rows are hidden.
                    ui.MsgSendSuccess+= new Action(Ui_MsgSendSuccess);
                    tfGUI.Content = ui;
                    ui.orderPo = this.orderPo;
                    tfGUI.Topmost = true;
                    // ShowDialog blocks until the send dialog is closed.
                    tfGUI.ShowDialog();
                }
            }
        }

        private void Ui_MsgSendSuccess()
        {
            //隐藏按钮
            foreach (object obj in this.spDetails.Children)
            {
                RecordDetail grp = obj as RecordDetail;
                if (grp!=null)
                {
                    grp.setBtnVisible(System.Windows.Visibility.Collapsed);
                }
            }
        }
    }
}
