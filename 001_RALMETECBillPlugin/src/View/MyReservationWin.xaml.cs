/*
 * Shows the reservations stored under one bid in the local XML file at Consts.Xmlpath and lets the
 * user tick bill details to cancel, export or pass on to a deal. Refresh reads the file into
 * billofferList, a list of offers that each hold their OfferDetails, and binds it to dgView. Every
 * later handler works on that same list, so the IsToExport flag set by a checkbox, a header box or
 * a row selection is what deletion and export read. The handlers keep two values per offer in step
 * with the ticks: SelectedAmount, which is the ticked QtyNum total divided by 10000 with the 亿
 * suffix, and IsAllCheck. Deletion edits the XML in memory and saves it only after the server
 * accepts the cancellation. Export goes either to a server download or to a local Excel table
 * built by AddRow.
 */
using RALMETEC.Bill.Plugin.Model;
using RALMETEC.Bill.Plugin.Utils;
using RALMETEC.Frame.UI;
using RALMETEC.Frame.Utils;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml;
using System.Xml.Linq;
using Xceed.Wpf.DataGrid;
using TextBox = System.Windows.Controls.TextBox;

namespace RALMETEC.Bill.Plugin.View
{
    /// <summary>
    /// MyReservationWin.xaml 的交互逻辑
    /// </summary>
    public partial class MyReservationWin : Window
    {
        /// <summary>
        /// The given offer replaces the field's default and becomes the bid key. Refresh,
        /// btndel_Click and Button_Click match its Id against each top-level XML node. Subscribing
        /// to OnOffer makes every new offer batch reload the list.
        /// </summary>
        public MyReservationWin(RalmetecBrokerBillOffer ralmetec)
        {
            InitializeComponent();

            ralmetecBrokerBillOffer = ralmetec;
            this.MouseLeftButtonDown += MyReservationWin_MouseLeftButtonDown;
            BillOfferHandler.Instance.OnOffer += Instance_OnOffer;
        }

        /// <summary>
        /// The received table is ignored and the window reloads from the XML file instead. Refresh
        /// marshals its UI update through the Dispatcher, so the event may arrive on any thread.
        /// </summary>
        private void Instance_OnOffer(DataTable obj)
        {
            Refresh();
        }

        /// <summary>
        /// Holds the bid whose reservations are shown. The constructor overwrites the initializer's
        /// empty object before any handler runs.
        /// </summary>
        private RalmetecBrokerBillOffer ralmetecBrokerBillOffer = new RalmetecBrokerBillOffer();

        /// <summary>
        /// Each Refresh replaces this list as a whole and binds it as dgView's DataContext.
        /// Handlers change its offers and details in place, so the grid, the selection totals and
        /// the export all see the same objects.
        /// </summary>
        private ObservableCollection<RalmetecBrokerBillOffer> billofferList= new ObservableCollection<RalmetecBrokerBillOffer>();

        /// <summary>
        /// Shared with AddRow, which sets the short date pattern on every call before it parses
        /// Maturitydate with it.
        /// </summary>
        private DateTimeFormatInfo dtFormat = new DateTimeFormatInfo();

        private void btnCloseWin_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Any left-button press that reaches this handler starts a drag of the whole window.
        /// </summary>
        private void MyReservationWin_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        /// <summary>
        /// Walks up the visual tree from the clicked element to the nearest cell or column header.
        /// A header click stops there and changes nothing. For a cell, the walk climbs on to the
        /// row and toggles the row's details panel, mirroring the state in IsExpanded. Offers whose
        /// OfferDetails is null are ignored.
        /// </summary>
        private void mainDataGrid_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            DependencyObject dep = (DependencyObject)e.OriginalSource;

            while ((dep != null) && !(dep is DataGridCell) && !(dep is System.Windows.Controls.Primitives.DataGridColumnHeader))
            {
                dep = VisualTreeHelper.GetParent(dep);
            }

            if ((dep as DataGridCell) != null)
            {
                while ((dep != null) && !(dep is DataGridRow))
                {
                    dep = VisualTreeHelper.GetParent(dep);
                }

                DataGridRow row = dep as DataGridRow;

                if (row != null)
                {
                    RalmetecBrokerBillOffer item = row.Item as RalmetecBrokerBillOffer;
                    if (item != null)
                    {
                        if(item.OfferDetails != null)
                        {
                            if (row.DetailsVisibility == Visibility.Collapsed)
                            {
                                row.DetailsVisibility = Visibility.Visible;
                                item.IsExpanded = true;
                            }
                            else
                            {
                                row.DetailsVisibility = Visibility.Collapsed;
                                // Clearing the selection on collapse matters because the header
                                // checkbox handlers act on dgView.SelectedItem and do nothing when
                                // it is null.
                                dgView.SelectedItem = null;

                                item.IsExpanded = false;
                            }
                        }                    
                    }
                }
            }

        }

        /// <summary>
        /// The checkbox sits inside a nested Xceed grid context, and the parent context's current
        /// item is the offer that owns the detail rows. The box is only ever set to checked, when
        /// IsAllCheck is true; a false IsAllCheck leaves its state as it was.
        /// </summary>
        private void headerCheckBox_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            RalmetecBrokerBillOffer grid = DataGridControl.GetDataGridContext(sender as DependencyObject).ParentDataGridContext.CurrentItem as RalmetecBrokerBillOffer;
            CheckBox box = sender as CheckBox;
            if (grid != null && grid.IsAllCheck)
            {
                box.IsChecked = true;

            }
        }

        /// <summary>
        /// Ticks or clears every detail of the offer selected in dgView, depending on the box. An
        /// unchecked or indeterminate box clears them. Unlike headerCheckBox_Click, this handler
        /// does not recompute SelectedAmount, and nothing happens when no offer is selected.
        /// </summary>
        private void HeaderCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            var cb = sender as CheckBox;
            if (cb != null && cb.IsChecked==true)
            {
                if (dgView.SelectedItem != null)
                {
                    foreach (RalmetecBrokerBillOfferdetail item in (dgView.SelectedItem as RalmetecBrokerBillOffer).OfferDetails)
                    {
                        if (!item.IsToExport)
                        {
                            item.IsToExport = true;
                        }
                    }
                }
            }
            else
            {
                if (dgView.SelectedItem != null)
                {
                    foreach (RalmetecBrokerBillOfferdetail item in (dgView.SelectedItem as RalmetecBrokerBillOffer).OfferDetails)
                    {
                        if (item.IsToExport)
                        {
                            item.IsToExport = false;
                        }
                    }
                }
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Refresh();
        }

        /// <summary>
        /// Builds a fresh list from the file rather than updating the old one, so ticks made before
        /// a reload are dropped. Only top-level nodes whose BidId equals the bid Id contribute.
        /// Each of their RalmetecBrokerBillOffer children becomes one offer, and each OfferDetails
        /// child becomes one of its details.
        /// </summary>
        public void Refresh()
        {
            decimal SumPrice;
            billofferList = new ObservableCollection<RalmetecBrokerBillOffer>();
            try
            {
                SumPrice = 0;
                
                // A missing file or any missing child element throws here or in the reads below.
                // The catch only logs, so dgView keeps its old DataContext while billofferList
                // already points at the partly filled new list.
                XElement rootNode = XDocument.Load(Consts.Xmlpath).Root;
                foreach (var node in rootNode.Elements())
                {
                    if (node.Element("BidId").Value == ralmetecBrokerBillOffer.Id)
                    {
                        foreach (var child in node.Elements("RalmetecBrokerBillOffer"))
                        {
                            // This local shadows the field of the same name, so the bid key
                            // compared above stays untouched while the new offer is filled in.
                            RalmetecBrokerBillOffer ralmetecBrokerBillOffer = new RalmetecBrokerBillOffer();
                            ralmetecBrokerBillOffer.Id = child.Element("Id").Value;
                            ralmetecBrokerBillOffer.Acceptbank = child.Element("Acceptbank").Value;
                            ralmetecBrokerBillOffer.Directbank = child.Element("Directbank").Value;
                            ralmetecBrokerBillOffer.Maturitydate = child.Element("Maturitydate").Value;
                            ralmetecBrokerBillOffer.QtyUnit = child.Element("QtyUnit").Value;
                            ralmetecBrokerBillOffer.PriceNum = child.Element("PriceNum").Value;
                            ralmetecBrokerBillOffer.Brokername = child.Element("Brokername").Value;
                            ralmetecBrokerBillOffer.Bankcode = child.Element("Bankcode").Value;
                            ralmetecBrokerBillOffer.Remark = child.Element("Remark").Value;
                            ObservableCollection < RalmetecBrokerBillOfferdetail > details = new ObservableCollection <RalmetecBrokerBillOfferdetail>();
                            decimal SingleSumPrice = 0;

                            foreach (var detail in child.Elements("OfferDetails"))
                            {
                                RalmetecBrokerBillOfferdetail ralmetecBrokerBillOfferdetail = new RalmetecBrokerBillOfferdetail();

                                ralmetecBrokerBillOfferdetail.Billid = detail.Element("Billid").Value;
                                // Each detail records its parent offer's Id. The checkbox and
                                // selection handlers use it to find the offer whose totals they
                                // update.
                                ralmetecBrokerBillOfferdetail.Offerid = child.Element("Id").Value;
                                ralmetecBrokerBillOfferdetail.Issuedate = detail.Element("Issuedate").Value;
                                ralmetecBrokerBillOfferdetail.Maturitydate = detail.Element("Maturitydate").Value;
                                decimal qtyNum = 0;
                                // An empty or unparsable QtyNum becomes 0 instead of failing, so
                                // it adds nothing to the totals.
                                decimal.TryParse(detail.Element("QtyNum").Value, out qtyNum);
                                ralmetecBrokerBillOfferdetail.QtyNum = qtyNum;
                                // SumPrice covers every detail of every offer under the bid,
                                // whether ticked or not.
                                SumPrice += qtyNum;
                                SingleSumPrice += qtyNum;
                                ralmetecBrokerBillOfferdetail.Drawee = detail.Element("Drawee").Value;
                                ralmetecBrokerBillOfferdetail.Acceptbank = detail.Element("Acceptbank").Value;
                                ralmetecBrokerBillOfferdetail.Directbank = detail.Element("Directbank").Value;
                                ralmetecBrokerBillOfferdetail.Adjust = detail.Element("Adjust").Value;
                                ralmetecBrokerBillOfferdetail.Acceptbanknum = detail.Element("Acceptbanknum").Value;
                                ralmetecBrokerBillOfferdetail.Directbanknum = detail.Element("Directbanknum").Value;
                                details.Add(ralmetecBrokerBillOfferdetail);
                            }
                            // Every reload starts each offer's SelectedAmount at zero; the click
                            // and selection handlers recompute it from the ticks.
                            ralmetecBrokerBillOffer.SelectedAmount = "0"+ "亿";
                            ralmetecBrokerBillOffer.OfferDetails = details;
                            billofferList.Add(ralmetecBrokerBillOffer);

                        }
                    }
                }
                // Invoke runs the UI update on the window's thread whichever thread called
                // Refresh, as happens when OnOffer triggers it.
                Dispatcher.Invoke(() =>
                {
                    // The total is shown divided by 10000, the same scale as SelectedAmount. For
                    // example, details of 5000 and 15000 give 20000, which is shown as 2.
                    this.txtsumprice.Text = (SumPrice/10000).ToString();
                    dgView.DataContext = billofferList;
                });
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }

        /// <summary>
        /// Removes the ticked details from the stored reservations and asks the server to cancel
        /// them. The XML document is first edited only in memory. It is written back, and the list
        /// reloaded, only when CancelSubscribe returns code 0000, so a refused or failed request
        /// leaves the file as it was.
        /// </summary>
        private void btndel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (billofferList.Count == 0)
                {
                    Dispatcher.Invoke(() =>
                    {
                        SysWarnGUI dr = new SysWarnGUI();
                        var window = Window.GetWindow(this);
                        if (window != null)
                        {
                            dr.Owner = window;
                        }
                        dr.tbTitle.Text = "提示";
                        dr.tbMsg.Text = $"请选择需要删除的预定";
                        dr.ShowDialog();
                    });
                    return;
                }

                String filePath = Path.Combine(Consts.Xmlpath);
                // 创建一个XmlDocument对象
                XmlDocument xmlDoc = new XmlDocument();

                // 加载XML文件
                xmlDoc.Load(filePath);

                // 获取文档的根元素
                XmlElement rootElement = xmlDoc.DocumentElement;

                List<RalmetecBrokerBillOffer> ralmetecBrokerBill = new List<RalmetecBrokerBillOffer>();

                // Unlike Refresh, this matches the bid node by its first child's text, so it
                // relies on BidId being the first element of each node.
                foreach (XmlNode node in rootElement.ChildNodes)
                {
                    if (node.FirstChild.InnerText == ralmetecBrokerBillOffer.Id)
                    {
                        // Every loaded offer is visited. Only offers with ticked details add a
                        // cancellation entry, which holds the offer Id and bare details carrying
                        // just their Billid.
                        foreach (RalmetecBrokerBillOffer offer in billofferList)
                        {
                            RalmetecBrokerBillOffer Idcoffer = new RalmetecBrokerBillOffer();
                            Idcoffer.Id = offer.Id;

                            List<RalmetecBrokerBillOfferdetail> details = offer.OfferDetails.Where(x => x.IsToExport).ToList();
                            if(details != null && details.Count > 0)
                            {
                                ObservableCollection < RalmetecBrokerBillOfferdetail > offerdetails = new ObservableCollection< RalmetecBrokerBillOfferdetail>();

                                foreach (RalmetecBrokerBillOfferdetail detail in details)
                                {
                                    RalmetecBrokerBillOfferdetail ralmetecBrokerBillOfferdetail = new RalmetecBrokerBillOfferdetail();
                                    ralmetecBrokerBillOfferdetail.Billid = detail.Billid;
                                    offerdetails.Add(ralmetecBrokerBillOfferdetail);

                                    // Finds the stored offer with the same Id and removes the
                                    // first OfferDetails whose Billid matches. Once that offer has
                                    // no details left, the whole offer node is dropped. Both
                                    // breaks leave the offer-node loop after the match, so each
                                    // detail touches at most one node.
                                    foreach (XmlNode secondChildNode in node.SelectNodes("RalmetecBrokerBillOffer"))
                                    {
                                        if (secondChildNode.SelectSingleNode("Id").InnerText == offer.Id)
                                        {
                                            foreach (XmlNode thirdChildNode in secondChildNode.SelectNodes("OfferDetails"))
                                            {
                                                if (thirdChildNode.SelectSingleNode("Billid").InnerText == detail.Billid)
                                                {
                                                    secondChildNode.RemoveChild(thirdChildNode);
                                                    break;
                                                }
                                            }
                                            if (secondChildNode.SelectNodes("OfferDetails").Count == 0)
                                            {
                                                node.RemoveChild(secondChildNode);
                                                break;
                                            }
                                            break;
                                        }
                                    }
                                }
                                Idcoffer.OfferDetails = offerdetails;
                                ralmetecBrokerBill.Add(Idcoffer);
                            }

                        }
                        // A bid left with no offers is removed from the root. Either way, the loop
                        // ends after the first matching bid node.
                        if (node.SelectNodes("RalmetecBrokerBillOffer").Count == 0)
                        {
                            rootElement.RemoveChild(node);
                            break;
                        }
                        break;
                    }
                }
                // With no ticked details anywhere there is nothing to cancel. Returning here also
                // discards the in-memory edits, because the document is never saved.
                if (ralmetecBrokerBill.Count == 0)
                {
                    Dispatcher.Invoke(() =>
                    {
                        SysWarnGUI dr = new SysWarnGUI();
                        var window = Window.GetWindow(this);
                        if (window != null)
                        {
                            dr.Owner = window;
                        }
                        dr.tbTitle.Text = "提示";
                        dr.tbMsg.Text = $"请选择需要删除的预定";
                        dr.ShowDialog();
                    });
                    return;
                }
              // Only the exact reply code 0000 counts as success. A null reply takes the failure
              // path, where the message shows an empty reason.
              var  reply = BillCEDASvr.Instance.CancelSubscribe(ralmetecBrokerBill);

                if (reply != null && "0000".Equals(reply.Code, StringComparison.Ordinal))
                {
                    Dispatcher.Invoke(() =>
                    {
                        SysWarnGUI dr = new SysWarnGUI();
                        var window = Window.GetWindow(this);
                        if (window != null)
                        {
                            dr.Owner = window;
                        }
                        dr.tbTitle.Text = "成功";
                        dr.tbMsg.Text = $"删除预定成功！";
                        dr.ShowDialog();
                    });
                }
                else
                {
                    Dispatcher.Invoke(() =>
                    {
                        SysWarnGUI dr = new SysWarnGUI();
                        var window = Window.GetWindow(this);
                        if (window != null)
                        {
                            dr.Owner = window;
                        }
                        dr.tbTitle.Text = "错误提示";
                        dr.tbMsg.Text = $"删除预定失败:{reply?.Msg}";
                        dr.ShowDialog();
                    });
                    return;
                }


                // 保存修改后的XML文件
                xmlDoc.Save(filePath);
                Refresh();
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }


        /// <summary>
        /// Writes one detail into the export table and reports whether a row with the same Billid
        /// already existed. Rows.Contains and Find look up by primary key, so the table must have a
        /// single-column key holding Billid; otherwise they throw.
        /// </summary>
        private bool AddRow(RalmetecBrokerBillOfferdetail i, DataTable dt)
        {
            dtFormat.ShortDatePattern = "yyyy-MM-dd";
            bool res = false;
            // Holding the rows' SyncRoot from the lookup through to the add keeps the check and
            // the insert together for any code that locks the same object.
            lock (dt.Rows.SyncRoot)
            {
                // When a row already exists, it is edited in place instead of this new one. The
                // fixed positions 0 to 11 assume the column order of the cloned export schema.
                System.Data.DataRow row = dt.NewRow();
                if (dt.Rows.Contains(i.Billid))
                {
                    res = true;
                    row = dt.Rows.Find(i.Billid);
                }
                row[0] = i.Billid;
                row[1] = i.Billid;
                if (!string.IsNullOrEmpty(i.QtyNum.ToString()))
                {
                    // Scales QtyNum up by 10000 and fixes it to two decimals: 1.5 becomes 15000
                    // and prints as 15000.00, while 0 prints as .00 because # drops a lone zero.
                    // The check above always passes, since a decimal's text is never empty.
                    var nn = Convert.ToDecimal(i.QtyNum) * 10000;
                    row[2] = nn.ToString("#.00");
                }
                if (!string.IsNullOrEmpty(i.Maturitydate))
                {
                    // The date is parsed with dtFormat and rewritten as yyyy-MM-dd. Text that
                    // cannot be parsed throws out of AddRow.
                    row[3] = Convert.ToDateTime(i.Maturitydate, dtFormat).ToString("yyyy-MM-dd");
                }
                row[4] = i.Issuedate;

                row[5] = i.Acceptbank;
                row[6] = i.Acceptbanknum;
                row[7] = i.Directbank;
                row[8] = i.Directbanknum;
                row[9] = i.Drawee;
                row[10] = i.Payee;
                row[11] = i.Adjust;
                // These optional columns are written only when the schema has them, and a blank
                // Trader is shown as --.
                if (dt.Columns.Contains("Bankcode"))
                {
                    row["Bankcode"] = i.Bankcode;
                }
                if (dt.Columns.Contains("Traders"))
                {
                    row["Traders"] = string.IsNullOrEmpty(i.Trader) ? "--" : i.Trader;
                }
                if (dt.Columns.Contains("Brokername"))
                {
                    row["Brokername"] = i.Brokername;
                }
                if (dt.Columns.Contains("Remark"))
                {
                    row["Remark"] = i.Remark;
                }


                // Only a row created here is added; an existing row has already been changed in
                // place.
                if (!dt.Rows.Contains(i.Billid))
                {
                    dt.Rows.Add(row);
                }
            }


            return res;
        }
        /// <summary>
        /// Gathers the distinct offers and bills that are ticked, then picks the export route.
        /// Exactly one offer for which BillOfferHandler.IsSingleFile is true is downloaded from the
        /// server. Any other case, including one offer that fails that test, is built locally by
        /// ExportMultiple, which reads the ticks again itself.
        /// </summary>
        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                List<string> offerids = new List<string>();
                List<string> billids = new List<string>();

                if (billofferList != null && billofferList.Count > 0)
                {
                    foreach (RalmetecBrokerBillOffer item in billofferList)
                    {
                        if (item.OfferDetails.Count > 0)
                        {
                            foreach (RalmetecBrokerBillOfferdetail detail in item.OfferDetails)
                            {
                                if (detail.IsToExport)
                                {
                                    if (!offerids.Contains(item.Id))
                                    {
                                        offerids.Add(item.Id);
                                    }
                                    if (!billids.Contains(detail.Billid))
                                    {
                                        billids.Add(detail.Billid);
                                    }

                                }
                            }
                        }
                    }
                }
                // No ticked detail in any offer means there is nothing to export.
                if (offerids.Count == 0)
                {
                    Dispatcher.Invoke(() =>
                    {
                        SysWarnGUI dr = new SysWarnGUI();
                        var window = Window.GetWindow(this);
                        if (window != null)
                        {
                            dr.Owner = window;
                        }
                        dr.tbTitle.Text = "错误提示";
                        dr.tbMsg.Text = $"请选中要导出的信息";
                        dr.ShowDialog();
                    });
                    
                    return;
                }
                if (offerids.Count == 1)
                {
                    if(BillOfferHandler.Instance.IsSingleFile(offerids[0]))
                    {
                        ExportSingle(offerids[0], billids);
                    }
                    else
                    {
                        ExportMultiple();
                    }
                    return;
                }
                else
                {
                    ExportMultiple();
                    return;
                }


                
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }

        /// <summary>
        /// The second parameter receives the ticked Billids from btnExport_Click. After the user
        /// picks a path, the download runs on a thread-pool thread with the URL-encoded session id,
        /// and its result dialog is marshalled back through the Dispatcher. Cancelling the file
        /// dialog skips the export.
        /// </summary>
        private void ExportSingle(string offerid, List<string> offerids)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = "所有文件(*.*)|*.*";
            if (dlg.ShowDialog().Value)
            {
                ThreadPool.QueueUserWorkItem((o) =>
                {
                    string sessionid = HttpUtility.UrlEncode(LocalEnv.UserInfo.SessionID);
                    if (!ExcelHelper.Instance.DownLoadFile(BillOfferHandler.Instance.BillHttpDownLoadUrl, dlg.FileName, offerid, sessionid, offerids))
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            SysWarnGUI dr = new SysWarnGUI();
                            var window = Window.GetWindow(this);
                            if (window != null)
                            {
                                dr.Owner = window;
                            }
                            dr.tbTitle.Text = "错误提示";
                            dr.tbMsg.Text = $"导出失败";
                            dr.ShowDialog();
                        });
                    }
                    else
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            SysWarnGUI dr = new SysWarnGUI();
                            var window = Window.GetWindow(this);
                            if (window != null)
                            {
                                dr.Owner = window;
                            }
                            dr.tbTitle.Text = "提示";
                            dr.tbMsg.Text = $"文件导出成功";
                            dr.ShowDialog();
                        });
                    }

                });
            }
           
        }
        /// <summary>
        /// Builds an empty table with excelHelper.dtDetails' schema and fills it, through AddRow,
        /// with every ticked detail across all offers. The table is then written to an .xlsx path
        /// on a thread-pool thread. Only a failure is reported; a finished export shows no message.
        /// </summary>
        private void ExportMultiple()
        {
            try
            {
                ExcelHelper excelHelper = new ExcelHelper(true);
                DataTable dt = new DataTable();
                // Clone copies the columns and constraints, including the primary key that
                // AddRow's lookups need, but no rows.
                dt = excelHelper.dtDetails.Clone();

                if (billofferList != null && billofferList.Count > 0)
                {
                    foreach (RalmetecBrokerBillOffer item in billofferList)
                    {
                        if (item.OfferDetails.Count > 0)
                        {
                            foreach (RalmetecBrokerBillOfferdetail detail in item.OfferDetails)
                            {
                                if (detail.IsToExport)
                                {
                                    // The offer-level fields are copied onto the live detail
                                    // objects, so they stay set on the details shown in the grid
                                    // after the export.
                                    detail.Remark = item.Remark;
                                    detail.Bankcode = item.Bankcode;
                                    detail.Brokername = item.Brokername;
                                    detail.Bankcode = item.Bankcode;
                                    detail.Trader = item.Trader;

                                    AddRow(detail, dt);




                                }
                            }
                        }
                    }
                }
                // No rows means that no detail across the offers was ticked.
                if (dt.Rows.Count > 0)
                {
                    SaveFileDialog dlg = new SaveFileDialog();
                    dlg.Filter = "Excel(*.XLSX)|*.xlsx";
                    if (dlg.ShowDialog().Value)
                    {
                        // This catch covers starting the work item. The export's own outcome comes
                        // back through ExportToExcel's return value inside the delegate.
                        try
                        {
                            ThreadPool.QueueUserWorkItem((o) =>
                            {
                                if (!ExcelHelper.Instance.ExportToExcel(dlg.FileName, dt, false))
                                {
                                    this.Dispatcher.Invoke(() =>
                                    {
                                        SysWarnGUI dr = new SysWarnGUI();
                                        var window = Window.GetWindow(this);
                                        if (window != null)
                                        {
                                            dr.Owner = window;
                                        }
                                        dr.tbTitle.Text = "错误提示";
                                        dr.tbMsg.Text = $"导出失败";
                                        dr.ShowDialog();

                                    });
                                }
                            });
                        }
                        catch (Exception ex)
                        {
                            this.Dispatcher.Invoke(() =>
                            {
                                SysWarnGUI dr = new SysWarnGUI();
                                var window = Window.GetWindow(this);
                                if (window != null)
                                {
                                    dr.Owner = window;
                                }
                                dr.tbTitle.Text = "错误提示";
                                dr.tbMsg.Text = $"导出失败";
                                dr.ShowDialog();

                            });
                            LogHelper.Error(ex);
                        }
                    }
                }
                else
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        SysWarnGUI dr = new SysWarnGUI();
                        var window = Window.GetWindow(this);
                        if (window != null)
                        {
                            dr.Owner = window;
                        }
                        dr.tbTitle.Text = "提示";
                        dr.tbMsg.Text = $"请选择导出的数据";
                        dr.ShowDialog();

                    });
                }


            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }


        /// <summary>
        /// Passes the bid and every detail of every loaded offer, ticked or not, to
        /// ClinchADealTheEntryWin, and closes this window when that dialog returns true. The
        /// details are gathered only if the bid's node is still in the XML file, matched by its
        /// first child's text as in btndel_Click. Otherwise, or when there are no details, the
        /// empty-cart warning is shown.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                String filePath = Path.Combine(Consts.Xmlpath);
                // 创建一个XmlDocument对象
                XmlDocument xmlDoc = new XmlDocument();
                // 加载XML文件
                xmlDoc.Load(filePath);
                // 获取文档的根元素
                XmlElement rootElement = xmlDoc.DocumentElement;
                ObservableCollection<RalmetecBrokerBillOfferdetail> ralmetecBrokerBillOfferdetails = new ObservableCollection<RalmetecBrokerBillOfferdetail>();

                foreach (XmlNode node in rootElement.ChildNodes)
                {
                    if (node.FirstChild.InnerText == ralmetecBrokerBillOffer.Id)
                    {
                        foreach (RalmetecBrokerBillOffer offer in billofferList)
                        {
                            foreach (RalmetecBrokerBillOfferdetail detail in offer.OfferDetails)
                            {
                                ralmetecBrokerBillOfferdetails.Add(detail);
                            }
                        }
                        break;
                    }
                }
                if (ralmetecBrokerBillOfferdetails.Count > 0)
                {

                    ClinchADealTheEntryWin dealTheEntryWin = new ClinchADealTheEntryWin(ralmetecBrokerBillOffer, ralmetecBrokerBillOfferdetails);
                    if (dealTheEntryWin.ShowDialog() == true)
                    {
                        Close();
                    }
                }
                else
                {
                    Dispatcher.Invoke(() =>
                    {
                        SysWarnGUI dr = new SysWarnGUI();
                        var window = Window.GetWindow(this);
                        if (window != null)
                        {
                            dr.Owner = window;
                        }
                        dr.tbTitle.Text = "提示";
                        dr.tbMsg.Text = $"购物车为空，无法成交！";
                        dr.ShowDialog();
                    });
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }
        /// <summary>
        /// Flips the clicked detail's IsToExport, then refreshes both values of its offer, which is
        /// found by the detail's Offerid. For example, ticked quantities of 3000 and 2000 sum to
        /// 5000, which is shown as 0.5亿. IsAllCheck becomes true only when the ticked count equals
        /// the detail count, and an offer with no details gets false.
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            int WYIAmount = 10000;
            CheckBox cb = sender as CheckBox;
            RalmetecBrokerBillOfferdetail offer = cb.DataContext as RalmetecBrokerBillOfferdetail;
            if(offer != null)
            {
                if (offer.IsToExport)
                {

                    offer.IsToExport = false;
                }
                else
                {
                    offer.IsToExport = true;
                }
                if (billofferList.Count > 0)
                {
                    // With no offer matching Offerid, the [0] index throws, and this handler has
                    // no catch.
                    RalmetecBrokerBillOffer item = billofferList.Where(o => o.Id.Equals(offer.Offerid)).ToList()[0];
                    var sum = item.OfferDetails.Where(x => x.IsToExport ).Select(x => x.QtyNum).Sum();
                    // 将sum除以wyi，结果是decimal类型
                    decimal result = sum / WYIAmount;
                    item.SelectedAmount = result.ToString() + "亿";
                }
            }
            if (billofferList != null && billofferList.Count > 0)
            {
                foreach (RalmetecBrokerBillOffer item in billofferList)
                {
                    // The loop stops at the first offer whose Id matches, once its IsAllCheck is
                    // set.
                    if (item.Id == offer.Offerid)
                    {
                        if (item.OfferDetails != null && item.OfferDetails.Count > 0)
                        {
                            int a = 0;

                            foreach (var child in item.OfferDetails)
                            {
                                if (child.IsToExport)
                                {
                                    a++;
                                }
                            }

                            if (a == item.OfferDetails.Count)
                            {
                                item.IsAllCheck = true;
                                break;

                            }
                            else
                            {
                                item.IsAllCheck = false;
                                break;
                            }
                        }
                        else
                        {
                            item.IsAllCheck = false;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Header checkbox for one offer's detail table. Checked ticks every detail of the offer
        /// selected in dgView; any other state clears them, and SelectedAmount is then recomputed
        /// from the result. IsAllCheck is left as it was, and nothing happens when no offer is
        /// selected.
        /// </summary>
        private void headerCheckBox_Click(object sender, RoutedEventArgs e)
        {
            int WYIAmount = 10000;
            var cb = sender as CheckBox;
            if (cb != null && cb.IsChecked == true)
            {

                if (dgView.SelectedItem != null)
                {
                    RalmetecBrokerBillOffer item = dgView.SelectedItem as RalmetecBrokerBillOffer;
                    foreach (RalmetecBrokerBillOfferdetail detail in item.OfferDetails)
                    {
                        if (!detail.IsToExport)
                        {
                            detail.IsToExport = true;
                        }
                    }
                    if (billofferList.Count > 0)
                    {
                        // The total is taken over the list entry with the same Id. With every
                        // detail ticked it is the offer's full quantity divided by 10000; with all
                        // cleared it is 0亿.
                        RalmetecBrokerBillOffer oo = billofferList.Where(o => o.Id.Equals(item.Id)).ToList()[0];
                        var sum = oo.OfferDetails.Where(x => x.IsToExport).Select(x => x.QtyNum).Sum();
                        // 将sum除以wyi，结果是decimal类型
                        decimal result = sum / WYIAmount;
                        oo.SelectedAmount = result.ToString() + "亿";
                    }
                }
            }
            else
            {
                if (dgView.SelectedItem != null)
                {
                    RalmetecBrokerBillOffer item = dgView.SelectedItem as RalmetecBrokerBillOffer;
                    foreach (RalmetecBrokerBillOfferdetail detail in item.OfferDetails)
                    {
                        if (detail.IsToExport)
                        {
                            detail.IsToExport = false;
                        }
                    }
                    if (billofferList.Count > 0)
                    {
                        RalmetecBrokerBillOffer oo = billofferList.Where(o => o.Id.Equals(item.Id)).ToList()[0];
                        var sum = oo.OfferDetails.Where(x => x.IsToExport).Select(x => x.QtyNum).Sum();
                        // 将sum除以wyi，结果是decimal类型
                        decimal result = sum / WYIAmount;
                        oo.SelectedAmount = result.ToString() + "亿";
                    }
                }
            }
        }

        /// <summary>
        /// Row mouse-down in a detail grid, with Shift read through Windows Forms' ModifierKeys.
        /// Without Shift, a single selected row flips IsToExport and nothing else is updated. With
        /// Shift and one row, the flip is followed by an IsAllCheck update for its offer. With
        /// several rows, each selected row takes the state of the first selected row.
        /// SelectedAmount is not touched here.
        /// </summary>
        private void gridchild_MouseDown(object sender, MouseButtonEventArgs e)
        {
            DataGrid dg = sender as DataGrid;
            if ((System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Shift) !=
                  System.Windows.Forms.Keys.Shift)
            {
                if (dg.SelectedItems.Count == 1)
                {
                    RalmetecBrokerBillOfferdetail detail = dg.SelectedItems[0] as RalmetecBrokerBillOfferdetail;
                    detail.IsToExport = !detail.IsToExport;
                }
            }
            else
            {
                if (dg.SelectedItems.Count == 1)
                {
                    RalmetecBrokerBillOfferdetail detail = dg.SelectedItems[0] as RalmetecBrokerBillOfferdetail;
                    detail.IsToExport = !detail.IsToExport;
                    if (billofferList != null && billofferList.Count > 0)
                    {
                        foreach (RalmetecBrokerBillOffer item in billofferList)
                        {
                            if (item.Id == detail.Offerid)
                            {
                                if (item.OfferDetails != null && item.OfferDetails.Count > 0)
                                {
                                    int a = 0;

                                    foreach (var child in item.OfferDetails)
                                    {
                                        if (child.IsToExport)
                                        {
                                            a++;
                                        }
                                    }

                                    if (a == item.OfferDetails.Count)
                                    {
                                        item.IsAllCheck = true;
                                        break;

                                    }
                                    else
                                    {
                                        item.IsAllCheck = false;
                                        break;
                                    }
                                }
                                else
                                {
                                    item.IsAllCheck = false;
                                    break;
                                }
                            }
                        }
                    }
                }
                else if (dg.SelectedItems.Count > 1)
                {
                    // For example, if the first selected row is ticked and the others are not, all
                    // of them end up ticked, and each one's offer gets its IsAllCheck recomputed.
                    for (int i = 0; i < dg.SelectedItems.Count; i++)
                    {
                        bool IsToExport = false;
                        // Index 0 is read on every pass. Its own assignment on the first pass
                        // leaves it unchanged, so every row copies the same value.
                        if ((dg.SelectedItems[0] as RalmetecBrokerBillOfferdetail).IsToExport)
                        {
                            IsToExport = true;
                        }
                        else
                        {
                            IsToExport = false;
                        }
                        RalmetecBrokerBillOfferdetail detail = dg.SelectedItems[i] as RalmetecBrokerBillOfferdetail;
                        detail.IsToExport = IsToExport;
                        if (billofferList != null && billofferList.Count > 0)
                        {
                            foreach (RalmetecBrokerBillOffer item in billofferList)
                            {
                                if (item.Id == detail.Offerid)
                                {
                                    if (item.OfferDetails != null && item.OfferDetails.Count > 0)
                                    {
                                        int a = 0;

                                        foreach (var child in item.OfferDetails)
                                        {
                                            if (child.IsToExport)
                                            {
                                                a++;
                                            }
                                        }

                                        if (a == item.OfferDetails.Count)
                                        {
                                            item.IsAllCheck = true;
                                            break;

                                        }
                                        else
                                        {
                                            item.IsAllCheck = false;
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        item.IsAllCheck = false;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Uses the same Shift rules as gridchild_MouseDown, but every branch that changes flags
        /// also recomputes SelectedAmount. Without Shift, only a single selected row is handled,
        /// and several rows selected without Shift change nothing. With Shift, several rows all
        /// copy the first selected row's state.
        /// </summary>
        private void grid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int WYIAmount = 10000;
            DataGrid dg = sender as DataGrid;
            if ((System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Shift) !=
                  System.Windows.Forms.Keys.Shift)
            {
                if (dg.SelectedItems.Count == 1)
                {
                    RalmetecBrokerBillOfferdetail detail = dg.SelectedItems[0] as RalmetecBrokerBillOfferdetail;
                    detail.IsToExport = !detail.IsToExport;

                    if (billofferList != null && billofferList.Count > 0)
                    {
                        foreach (RalmetecBrokerBillOffer item in billofferList)
                        {
                            if (item.Id == detail.Offerid)
                            {
                                if (item.OfferDetails != null && item.OfferDetails.Count > 0)
                                {
                                    int a = 0;

                                    foreach (var child in item.OfferDetails)
                                    {
                                        if (child.IsToExport)
                                        {
                                            a++;
                                        }
                                    }

                                    if (a == item.OfferDetails.Count)
                                    {
                                        item.IsAllCheck = true;
                                        break;

                                    }
                                    else
                                    {
                                        item.IsAllCheck = false;
                                        break;
                                    }
                                }
                                else
                                {
                                    item.IsAllCheck = false;
                                    break;
                                }
                            }
                        }
                        if (billofferList.Count > 0)
                        {
                            // For example, detail quantities of 2000, 8000 and 10000 with the
                            // first two ticked give 10000, so SelectedAmount becomes 1亿.
                            RalmetecBrokerBillOffer item = billofferList.Where(o => o.Id.Equals(detail.Offerid)).ToList()[0];
                            var sum = item.OfferDetails.Where(x => x.IsToExport).Select(x => x.QtyNum).Sum();
                            // 将sum除以wyi，结果是decimal类型
                            decimal result = sum / WYIAmount;
                            item.SelectedAmount = result.ToString() + "亿";
                        }
                    }
                }
            }
            else
            {
                // The Shift single-row branch repeats the non-Shift one: flip the flag, update
                // IsAllCheck, then SelectedAmount.
                if (dg.SelectedItems.Count == 1)
                {
                    RalmetecBrokerBillOfferdetail detail = dg.SelectedItems[0] as RalmetecBrokerBillOfferdetail;
                    detail.IsToExport = !detail.IsToExport;

                    if (billofferList != null && billofferList.Count > 0)
                    {
                        foreach (RalmetecBrokerBillOffer item in billofferList)
                        {
                            if (item.Id == detail.Offerid)
                            {
                                if (item.OfferDetails != null && item.OfferDetails.Count > 0)
                                {
                                    int a = 0;

                                    foreach (var child in item.OfferDetails)
                                    {
                                        if (child.IsToExport)
                                        {
                                            a++;
                                        }
                                    }

                                    if (a == item.OfferDetails.Count)
                                    {
                                        item.IsAllCheck = true;
                                        break;

                                    }
                                    else
                                    {
                                        item.IsAllCheck = false;
                                        break;
                                    }
                                }
                                else
                                {
                                    item.IsAllCheck = false;
                                    break;
                                }
                            }
                        }
                        if (billofferList.Count > 0)
                        {
                            RalmetecBrokerBillOffer item = billofferList.Where(o => o.Id.Equals(detail.Offerid)).ToList()[0];
                            var sum = item.OfferDetails.Where(x => x.IsToExport).Select(x => x.QtyNum).Sum();
                            // 将sum除以wyi，结果是decimal类型
                            decimal result = sum / WYIAmount;
                            item.SelectedAmount = result.ToString() + "亿";
                        }
                    }
                }
                else if (dg.SelectedItems.Count > 1)
                {
                    for (int i = 0; i < dg.SelectedItems.Count; i++)
                    {
                        // Reading the first row's state inside the loop gives the same value on
                        // every pass, because the first pass writes it back unchanged.
                        bool firstChecked = (dg.SelectedItems[0] as RalmetecBrokerBillOfferdetail).IsToExport;
                        RalmetecBrokerBillOfferdetail detail = dg.SelectedItems[i] as RalmetecBrokerBillOfferdetail;
                        detail.IsToExport = firstChecked;

                        if (billofferList != null && billofferList.Count > 0)
                        {
                            foreach (RalmetecBrokerBillOffer offer in billofferList)
                            {
                                if (offer.Id == detail.Offerid)
                                {
                                    // Applies the same rule as the counting loops elsewhere in one
                                    // expression: true only for a non-empty detail list that is
                                    // ticked throughout.
                                    offer.IsAllCheck = offer.OfferDetails != null && offer.OfferDetails.Count > 0
                                        && offer.OfferDetails.All(x => x.IsToExport);
                                    break;
                                }
                            }
                            // The amount is recomputed once per selected row, so an offer with
                            // several selected rows is summed again after each change, ending at
                            // its final total.
                            RalmetecBrokerBillOffer current = billofferList.Where(o => o.Id.Equals(detail.Offerid)).ToList()[0];
                            var sum = current.OfferDetails.Where(x => x.IsToExport).Select(x => x.QtyNum).Sum();
                            decimal result = sum / WYIAmount;
                            current.SelectedAmount = result.ToString() + "亿";
                        }
                    }
                }

            }
        }
    }
}
