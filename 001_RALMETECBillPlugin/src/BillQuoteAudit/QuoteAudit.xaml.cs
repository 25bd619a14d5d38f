/*
 * Keeps quotation audit records in three in-memory lists by Status (0 pending, 1 ignored, 2
 * confirmed) and shows one list in dgView, newest Createtime first, according to the
 * lb_QuoteStatus selection. Init fills the lists from BillOfferHandler's snapshot, and
 * Instance_OnQuotationAudit then applies each pushed record; a record that becomes ignored or
 * confirmed is taken out of pending. After a successful MQ reconnect the snapshot is loaded again
 * following a 3-second pause, on a pool thread, where only the grid rebinding is marshalled to the
 * UI thread. The row buttons and the broker editor send Ignore, Confirm or Edit requests through
 * BillOfferHandler and show a modal warning on failure. They do not change the three lists
 * themselves.
 */
using Atf.MQIII;

using RALMETEC.Bill.Plugin.CommonControl;
using RALMETEC.Bill.Plugin.Enum;
using RALMETEC.Bill.Plugin.Model;
using RALMETEC.Bill.Plugin.Utils;
using RALMETEC.Frame.UI;
using RALMETEC.Frame.Utils;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows.Controls;

namespace RALMETEC.Bill.Plugin.BillQuoteAudit
{
    /// <summary>
    /// QuoteAudit.xaml 的交互逻辑
    /// </summary>
    public partial class QuoteAudit : UserControl
    {
        public string Title => "报价审核";

        #region 私有变量

        /// <summary>
        /// Bound to dgView.DataContext. Every rebind replaces this with a new collection instead of
        /// changing it in place, so the grid picks up the new set through the DataContext
        /// assignment.
        /// </summary>
        private ObservableCollection<QuotationAuditModel> QuotationAuditModels = new ObservableCollection<QuotationAuditModel>();
        /// <summary>
        /// Holds records with Status 0. It is kept at most one entry per Reviewid by the push
        /// handler but not by Init. Its order does not matter, because every rebind sorts by
        /// Createtime descending.
        /// </summary>
        private List<QuotationAuditModel> pendingQuotationAudits = new List<QuotationAuditModel>();
        /// <summary>
        /// Holds records with Status 2. Pushed records are inserted at the front and are not
        /// de-duplicated by Reviewid.
        /// </summary>
        private List<QuotationAuditModel> confirmedQuotationAuditls = new List<QuotationAuditModel>();
        /// <summary>
        /// Holds records with Status 1. Like the confirmed list, pushed records go to the front
        /// without a Reviewid check.
        /// </summary>
        private List<QuotationAuditModel> ignoredQuotationAudits = new List<QuotationAuditModel>();

        #endregion 私有变量

        public QuoteAudit()
        {
            InitializeComponent();
            // The first load runs here, on the constructing thread, before any update handler is
            // attached, so the grid is bound before the control is shown.
            Init();

            lb_QuoteStatus.SelectionChanged += lb_QuoteStatus_SelectionChanged;

            // Feed updates arrive on the publisher's thread and are marshalled through the
            // Dispatcher, so the lists are changed and the grid rebound on the UI thread.
            BillOfferHandler.Instance.OnQuotationAudit += Instance_OnQuotationAudit;
            //更新断线重连
            ThreadPool.QueueUserWorkItem(o =>
            {
                // Subscribing from a pool thread lets the constructor return without waiting on
                // MQIIIManager.Instance. The handler then runs on whichever thread raises the
                // connection event.
                MQIIIManager.Instance.MQConnectionEvent += Instance_MQConnectionEvent;
            });
        }

        #region 断线事件

        /// <summary>
        /// Only two statuses lead to action: a failed reconnect after the connection closed is just
        /// logged, and a successful reconnect triggers a full reload. Every other status falls
        /// through the switch and does nothing.
        /// </summary>
        private void Instance_MQConnectionEvent(string appName, MQIIIEventStatus status)
        {
            switch (status)
            {
                case MQIIIEventStatus.RECONNECT_FAIL_CONNECTION_CLOSED:
                    LogHelper.Info("{0} reconnect fail CONNECTION_CLOSED!", appName);
                    return;

                case MQIIIEventStatus.RECONNECT_SUCCESS:
                    LogHelper.Info("{0} reconnect success, so reload order! wait 3s", appName);
                    // The 3000 ms pause happens on a pool thread inside ReLoadData, so the
                    // connection event's thread is not held up while waiting.
                    ReLoadData(3000);//重新加载报价
                    return;
            }
        }

        //重新获取数据刷新报价
        private void ReLoadData(int delay)
        {
            // Init runs on this pool thread, so the three lists are cleared and refilled off the
            // UI thread. Only the final grid rebinding inside Init goes through the Dispatcher. A
            // delay of zero or less starts the reload at once.
            ThreadPool.QueueUserWorkItem(o =>
            {
                if (delay > 0)
                    Thread.Sleep(delay);
                this.Init();
            });
        }

        #endregion 断线事件

        #region 更新报价审核数据

        /// <summary>
        /// Dispatcher.Invoke is synchronous, so the publishing thread waits until the record has
        /// been applied and the grid rebound. A Status outside 0 to 2 changes no list, but the grid
        /// is still rebuilt.
        /// </summary>
        private void Instance_OnQuotationAudit(QuotationAuditModel item)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new Action(() => Instance_OnQuotationAudit(item)));
                return;
            }
            switch (item.Status)
            {
                case 0:
                    {
                        if (pendingQuotationAudits == null)
                        {
                            pendingQuotationAudits = new List<QuotationAuditModel>();
                            pendingQuotationAudits.Add(item);
                        }
                        else
                        {
                            // Removes only the first entry with the same Reviewid, then appends
                            // the new one, so pushing Reviewid 7 twice as pending leaves one entry
                            // holding the later data.
                            if (pendingQuotationAudits.Count > 0 && pendingQuotationAudits.Any(o => o.Reviewid == item.Reviewid))
                                pendingQuotationAudits.Remove(pendingQuotationAudits.Where(o => o.Reviewid == item.Reviewid).FirstOrDefault());
                            pendingQuotationAudits.Add(item);
                        }
                    }
                    break;

                case 1:
                    {
                        if (ignoredQuotationAudits == null)
                        {
                            ignoredQuotationAudits = new List<QuotationAuditModel>();
                            ignoredQuotationAudits.Add(item);
                        }
                        else
                        {
                            // Inserting at index 0 keeps the newest push first in the raw list.
                            // Repeated pushes for one Reviewid each add an entry.
                            ignoredQuotationAudits.Insert(0, item);
                        }

                        // Moving a record to ignored also drops its pending entry. If the record
                        // was never pending, only the insert above takes effect.
                        if (pendingQuotationAudits != null && pendingQuotationAudits.Count > 0 && pendingQuotationAudits.Any(o => o.Reviewid == item.Reviewid))
                        {
                            pendingQuotationAudits.Remove(pendingQuotationAudits.Where(o => o.Reviewid == item.Reviewid).FirstOrDefault());
                        }
                    }
                    break;

                case 2:
                    {
                        if (confirmedQuotationAuditls == null)
                        {
                            confirmedQuotationAuditls = new List<QuotationAuditModel>();
                            confirmedQuotationAuditls.Add(item);
                        }
                        else
                        {
                            confirmedQuotationAuditls.Insert(0, item);
                        }

                        // Same move as in the ignored case: a confirmed record leaves the pending
                        // list by Reviewid.
                        if (pendingQuotationAudits != null && pendingQuotationAudits.Count > 0 && pendingQuotationAudits.Any(o => o.Reviewid == item.Reviewid))
                        {
                            pendingQuotationAudits.Remove(pendingQuotationAudits.Where(o => o.Reviewid == item.Reviewid).FirstOrDefault());
                        }
                    }
                    break;
            }

            // The handler is already on the UI thread here, so this Invoke runs the rebinding
            // directly. Index -1 (nothing selected) shows pending. An index above 2 keeps the
            // previous collection but still reassigns the DataContext.
            this.Dispatcher.Invoke(new Action(() =>
            {
                switch (lb_QuoteStatus.SelectedIndex)
                {
                    case -1:
                    case 0:
                        {
                            QuotationAuditModels = new ObservableCollection<QuotationAuditModel>(pendingQuotationAudits.OrderByDescending(o => o.Createtime));
                        }
                        break;

                    case 1:
                        {
                            QuotationAuditModels = new ObservableCollection<QuotationAuditModel>(confirmedQuotationAuditls.OrderByDescending(o => o.Createtime));
                        }
                        break;

                    case 2:
                        {
                            QuotationAuditModels = new ObservableCollection<QuotationAuditModel>(ignoredQuotationAudits.OrderByDescending(o => o.Createtime));
                        }
                        break;

                    default:
                        {
                        }
                        break;
                }
                this.dgView.DataContext = QuotationAuditModels;
            }));
        }

        #endregion 更新报价审核数据

        #region 报价转换

        /// <summary>
        /// Copies 25 properties from quotationOld onto quotationNew one by one, including Status
        /// and IsCanSure. Any property not listed keeps whatever value quotationNew already had,
        /// and the two objects stay separate instances.
        /// </summary>
        private void CopyQuotationValue(QuotationAuditModel quotationNew, QuotationAuditModel quotationOld)
        {
            quotationNew.Reviewid = quotationOld.Reviewid;
            quotationNew.Brokerid = quotationOld.Brokerid;
            quotationNew.Brokername = quotationOld.Brokername;
            quotationNew.Texttopic =quotationOld.Texttopic;
            quotationNew.Side = quotationOld.Side;
            quotationNew.Priority = quotationOld.Priority;
            quotationNew.Acceptbank = quotationOld.Acceptbank;
            quotationNew.Directbank = quotationOld.Directbank;
            quotationNew.Acceptbankname = quotationOld.Acceptbankname;
            quotationNew.Directbankname = quotationOld.Directbankname;
            quotationNew.Maturitydate = quotationOld.Maturitydate;
            quotationNew.Qty = quotationOld.Qty;
            quotationNew.Unit = quotationOld.Unit;
            quotationNew.Price = quotationOld.Price;
            quotationNew.Bankcode = quotationOld.Bankcode;
            quotationNew.Bankid = quotationOld.Bankid;
            quotationNew.Trader = quotationOld.Trader;
            quotationNew.Traderid = quotationOld.Traderid;
            quotationNew.Remark = quotationOld.Remark;
            quotationNew.Status = quotationOld.Status;
            quotationNew.Createtime = quotationOld.Createtime;
            quotationNew.Updatetime = quotationOld.Updatetime;
            quotationNew.Closeby = quotationOld.Closeby;
            quotationNew.Wechatnum = quotationOld.Wechatnum;
            quotationNew.IsCanSure = quotationOld.IsCanSure;
        }

        #endregion 报价转换

        #region 逻辑方法

        /// <summary>
        /// Clears all three lists, then sorts the fetched records by Status into them with plain
        /// appends; records with a Status other than 0, 1 or 2 are dropped. Unlike the push
        /// handler, it does not check Reviewid, so duplicates in the snapshot are kept. A null or
        /// empty snapshot binds an empty grid, whatever tab is selected.
        /// </summary>
        private void Init()
        {
            if (pendingQuotationAudits != null && pendingQuotationAudits.Count > 0)
            {
                pendingQuotationAudits.Clear();
            }

            if (ignoredQuotationAudits != null && ignoredQuotationAudits.Count > 0)
            {
                ignoredQuotationAudits.Clear();
            }

            if (confirmedQuotationAuditls != null && confirmedQuotationAuditls.Count > 0)
            {
                confirmedQuotationAuditls.Clear();
            }

            // After the clears above, the lists stay empty until this call returns, so the grid
            // can briefly disagree with the lists during a reload.
            List<QuotationAuditModel> quotationAuditModels = BillOfferHandler.Instance.GetQuotationAuditModels();

            if (quotationAuditModels != null && quotationAuditModels.Count > 0)
            {
                foreach (QuotationAuditModel item in quotationAuditModels)
                {
                    switch (item.Status)
                    {
                        case 0:
                            {
                                if (pendingQuotationAudits == null)
                                {
                                    pendingQuotationAudits = new List<QuotationAuditModel>();
                                    pendingQuotationAudits.Add(item);
                                }
                                else
                                {
                                    pendingQuotationAudits.Add(item);
                                }
                            }
                            break;

                        case 1:
                            {
                                if (ignoredQuotationAudits == null)
                                {
                                    ignoredQuotationAudits = new List<QuotationAuditModel>();
                                    ignoredQuotationAudits.Add(item);
                                }
                                else
                                {
                                    ignoredQuotationAudits.Add(item);
                                }
                            }
                            break;

                        case 2:
                            {
                                if (confirmedQuotationAuditls == null)
                                {
                                    confirmedQuotationAuditls = new List<QuotationAuditModel>();
                                    confirmedQuotationAuditls.Add(item);
                                }
                                else
                                {
                                    confirmedQuotationAuditls.Add(item);
                                }
                            }
                            break;
                    }
                }

                // This Invoke is needed when Init runs from ReLoadData on a pool thread. Called
                // from the constructor or Reflash on the UI thread, it runs synchronously in
                // place.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    switch (lb_QuoteStatus.SelectedIndex)
                    {
                        case -1:
                        case 0:
                            {
                                QuotationAuditModels = new ObservableCollection<QuotationAuditModel>(pendingQuotationAudits.OrderByDescending(o => o.Createtime));
                            }
                            break;

                        case 1:
                            {
                                QuotationAuditModels = new ObservableCollection<QuotationAuditModel>(confirmedQuotationAuditls.OrderByDescending(o => o.Createtime));
                            }
                            break;

                        case 2:
                            {
                                QuotationAuditModels = new ObservableCollection<QuotationAuditModel>(ignoredQuotationAudits.OrderByDescending(o => o.Createtime));
                            }
                            break;

                        default:
                            {
                            }
                            break;
                    }
                    this.dgView.DataContext = QuotationAuditModels;
                }));
            }
            else
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    QuotationAuditModels = new ObservableCollection<QuotationAuditModel>();
                    this.dgView.DataContext = QuotationAuditModels;
                }));
            }
        }

        /// <summary>
        /// Maps one DataRow to a CrmInst by column name, turning every value into a string with
        /// ToString. A DBNull cell becomes an empty string, and a column name missing from the
        /// row's table makes the DataRow indexer throw ArgumentException.
        /// </summary>
        private CrmInst ToInstPo(System.Data.DataRow dv)
        {
            return new CrmInst()
            {
                idbkey = dv["idbkey"].ToString(),
                shortnamecn = dv["shortnamecn"].ToString(),
                shortnameen = dv["shortnameen"].ToString(),
                instcode = dv["instcode"].ToString(),
                cityvalue = dv["cityvalue"].ToString(),
                insttypevalue = dv["insttypevalue"].ToString(),
                createtime = dv["createtime"].ToString(),
                updatetime = dv["updatetime"].ToString(),
                pinyin = dv["pinyin"].ToString(),
                pinyinfull = dv["pinyinfull"].ToString(),
                taglist = dv["taglist"].ToString(),
                id = dv["id"].ToString()
            };
        }

        /// <summary>
        /// Public refresh entry point. It runs Init on the caller's thread, between start and end
        /// log lines, with no delay.
        /// </summary>
        public void Reflash()
        {
            LogHelper.Info("-------------------------重新刷新数据,开始-------------------------");
            Init();
            LogHelper.Info("-------------------------重新刷新数据,结束-------------------------");
        }

        #endregion 逻辑方法

        #region 过滤条件

        /// <summary>
        /// Switching tabs only rebuilds the view from the lists already in memory; nothing is
        /// fetched. A null list is replaced with an empty one first, so OrderByDescending has a
        /// source. Index -1 falls back to pending, as in the other rebinding code.
        /// </summary>
        private void lb_QuoteStatus_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            switch (lb_QuoteStatus.SelectedIndex)
            {
                case -1:
                case 0:
                    {
                        if (pendingQuotationAudits == null)
                        {
                            pendingQuotationAudits = new List<QuotationAuditModel>();
                        }
                        QuotationAuditModels = new ObservableCollection<QuotationAuditModel>(pendingQuotationAudits.OrderByDescending(o => o.Createtime));
                    }
                    break;

                case 1:
                    {
                        if (confirmedQuotationAuditls == null)
                        {
                            confirmedQuotationAuditls = new List<QuotationAuditModel>();
                        }
                        QuotationAuditModels = new ObservableCollection<QuotationAuditModel>(confirmedQuotationAuditls.OrderByDescending(o => o.Createtime));
                    }
                    break;

                case 2:
                    {
                        if (ignoredQuotationAudits == null)
                        {
                            ignoredQuotationAudits = new List<QuotationAuditModel>();
                        }
                        QuotationAuditModels = new ObservableCollection<QuotationAuditModel>(ignoredQuotationAudits.OrderByDescending(o => o.Createtime));
                    }
                    break;

                default:
                    {
                    }
                    break;
            }
            this.dgView.DataContext = QuotationAuditModels;
        }

        #endregion 过滤条件

        #region 操作功能

        private void mainDataGrid_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }

        //忽略
        private void btn_Ignored_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Each row button's DataContext is the grid row's QuotationAuditModel; clicks on
            // buttons without one are ignored. On success this handler leaves the lists and grid
            // as they are.
            Button btn = sender as Button;
            if (btn != null && btn.DataContext != null)
            {
                QuotationAuditModel quotationAuditModel = btn.DataContext as QuotationAuditModel;
                if (quotationAuditModel != null)
                {
                    string msg = string.Empty;
                    if (!BillOfferHandler.Instance.QuotationAuditOperation(quotationAuditModel, QuoteAuditEnum.Ignore, out msg))
                    {
                        SysWarnGUI sysWarnGUI = new global::RALMETEC.Frame.UI.SysWarnGUI();
                        sysWarnGUI.tbTitle.Text = "错误提示";
                        // When msg is "1", no detail is shown and the generic error line is used;
                        // any other msg is appended after the colon with a trailing "!".
                        if (msg != "1")
                            sysWarnGUI.tbMsg.Text = string.Format("忽略报价错误:{0}", msg + "!");
                        else
                            sysWarnGUI.tbMsg.Text = string.Format("忽略报价错误!");
                        sysWarnGUI.ShowDialog();
                        return;
                    }
                }
            }
        }

        //编辑
        private void btn_Edit_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if (btn != null && btn.DataContext != null)
            {
                QuotationAuditModel quotationAuditModel = btn.DataContext as QuotationAuditModel;
                if (quotationAuditModel != null)
                {
                    //报价单编辑界面
                    bool ifNew = false;
                    // CreateInstrance returns the edit view for this record and reports through
                    // ifNew whether it was just created. Both branches call Show. An existing view
                    // is also activated so it comes to the front.
                    var view = QuoteAuditEdit.CreateInstrance(out ifNew, quotationAuditModel);
                    if (ifNew)
                    {
                        view.Show();
                        return;
                    }
                    else
                    {
                        view.Show();
                        view.Activate();
                    }
                }
            }
        }

        //确认
        private void btn_Confirmed_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Same flow as the ignore button, but it sends QuoteAuditEnum.Confirm. The warning
            // dialog is modal, so the user must close it before going on.
            Button btn = sender as Button;
            if (btn != null && btn.DataContext != null)
            {
                QuotationAuditModel quotationAuditModel = btn.DataContext as QuotationAuditModel;
                if (quotationAuditModel != null)
                {
                    string msg = string.Empty;
                    if (!BillOfferHandler.Instance.QuotationAuditOperation(quotationAuditModel, QuoteAuditEnum.Confirm, out msg))
                    {
                        SysWarnGUI sysWarnGUI = new global::RALMETEC.Frame.UI.SysWarnGUI();
                        sysWarnGUI.tbTitle.Text = "错误提示";
                        // As in the ignore handler, "1" means there is no detail text to show.
                        if(msg!="1")
                            sysWarnGUI.tbMsg.Text = string.Format("确认报价错误:{0}", msg + "!");
                        else
                            sysWarnGUI.tbMsg.Text = string.Format("确认报价错误!");
                        sysWarnGUI.ShowDialog();
                        return;
                    }
                }
            }
        }

        #endregion 操作功能
        #region SearchBrokerControl

        private void secb_Broker_SelectItemsChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            
        }

        /// <summary>
        /// Writes the chosen broker's name and id into the row's model before validation is
        /// checked, so even an invalid choice changes the bound record locally. Only a valid choice
        /// sets IsCanSure to true and sends an Edit request. An invalid one just clears IsCanSure.
        /// </summary>
        private void secb_Broker_TextValueChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            SearchBrokerControl searchBrokerControl = sender as SearchBrokerControl;
            if (searchBrokerControl != null && searchBrokerControl.DataContext!=null)
            {
               QuotationAuditModel quotationAuditModel=searchBrokerControl.DataContext as QuotationAuditModel;
                if (quotationAuditModel != null)
                {
                    quotationAuditModel.Brokername = searchBrokerControl.BrokerInfoPo.AccountName;
                    quotationAuditModel.Brokerid = searchBrokerControl.BrokerInfoPo.Idb_key;

                    if (searchBrokerControl.ValidationResult)
                    {
                        quotationAuditModel.IsCanSure = true;
                        string msg = string.Empty;
                        //数据修改
                        if (!BillOfferHandler.Instance.QuotationAuditOperation(quotationAuditModel, QuoteAuditEnum.Edit, out msg))
                        {
                            // The failure dialog is shown through the Dispatcher. The handler then
                            // returns, and IsCanSure stays true on the model even though the edit
                            // was refused.
                            Dispatcher.Invoke(new Action(() =>
                            {
                                SysWarnGUI sysWarnGUI = new global::RALMETEC.Frame.UI.SysWarnGUI();
                                sysWarnGUI.tbTitle.Text = "错误提示";
                                // The same "1" rule decides whether the broker error message shows
                                // detail text after the colon.
                                if(msg!="1")
                                sysWarnGUI.tbMsg.Text = string.Format("broker更新失败:{0}", msg + "!");
                                else
                                sysWarnGUI.tbMsg.Text = string.Format("broker更新失败!");
                                sysWarnGUI.ShowDialog();
                            }));
                            return;
                        }
                    }
                    else
                    {
                        quotationAuditModel.IsCanSure = false;
                    }

                    
                }
            }
        }

        #endregion
    }
}
