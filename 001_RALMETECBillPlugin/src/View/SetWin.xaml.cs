/*
 * Edits and saves the bill plugin's client settings in a draggable window with three areas: the
 * Excel-import keyword lists with their export-keyword check boxes, a WeChat number list, and
 * per-category permission lists. Window_Loaded parses the JSON in
 * BillOfferHandler.Instance.paramVlaue into string collections and binds them to the itemsControl
 * lists, and the add and remove handlers edit those collections. btnSave_Click rebuilds the JSON
 * from the list items and sends it with updateSystemParas. For permissions, the listBox category
 * fills lbRecive, the selected lbRecive entry fills lbName, and each add or delete calls save(),
 * which updates BillSystemParasManage and posts the matching list.
 */
using RALMETEC.Bill.Plugin.Model;
using RALMETEC.Bill.Plugin.Utils;
using RALMETEC.Frame.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Threading;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RALMETEC.Bill.Plugin.View
{
    /// <summary>
    /// SetWin.xaml 的交互逻辑
    /// </summary>
    public partial class SetWin : Window
    {
        /// <summary>
        /// Permission data source, set in SetWin_Loaded from BillSystemParasManage.Instance() and
        /// read by the permission handlers; it stays null until the window has loaded.
        /// </summary>
        private BillSystemParasManage CurrentSystemParamterManage = null;


        /// <summary>
        /// Builds the XAML tree first so the named controls exist before any handler can run, then
        /// attaches the load and drag handlers.
        /// </summary>
        public SetWin()
        {
            InitializeComponent();
            // SetWin_Loaded fills CurrentSystemParamterManage, which listBox_SelectionChanged and
            // save() depend on.
            this.Loaded += SetWin_Loaded;
            this.MouseLeftButtonDown += SetWin_MouseLeftButtonDown;

        }

        /// <summary>
        /// Picks up the permission manager and hides the permission panel spPermissions unless the
        /// signed-in user appears in SettingsList.
        /// </summary>
        private void SetWin_Loaded(object sender, RoutedEventArgs e)
        {
            CurrentSystemParamterManage = BillSystemParasManage.Instance();
            // Starts with no permission category selected, so lbRecive stays empty and save()
            // returns early until the user picks one.
            listBox.SelectedIndex = -1;

            if (CurrentSystemParamterManage != null)
            {
                if (CurrentSystemParamterManage.SettingsList != null)
                {
                    bool flag = false;
                    // Compares each account's UserName with LocalEnv.UserInfo.UserName using
                    // string.Equals, which is ordinal and case-sensitive, and stops at the first
                    // match.
                    foreach (var account in CurrentSystemParamterManage.SettingsList)
                    {
                        if (account.UserName.Equals(RALMETEC.Frame.Utils.LocalEnv.UserInfo.UserName))
                        {
                            flag = true;
                            break;
                        }
                    }

                    // The panel is hidden only when SettingsList exists and lacks the user; if the
                    // manager or SettingsList is null, the panel stays visible.
                    if (!flag)
                    {
                        spPermissions.Visibility = Visibility.Collapsed;
                    }

                }

            }


        }

        private void btnCloseWin_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// Lets the user drag the window by pressing the left mouse button anywhere on it that does
        /// not handle the press itself.
        /// </summary>
        private void SetWin_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        #region 导入Excel Path


        /// <summary>
        /// Each ReMoveControl handler gets the clicked TextBlock, whose DataContext is the list
        /// entry, and removes the first equal string from the matching collection; because the
        /// collection is the bound ItemsSource, the row disappears. This one edits ExchangeShop,
        /// which is shown in itemsControl and saved as "Billid".
        /// </summary>
        private void ReMoveControl_Click(object sender, MouseButtonEventArgs e)
        {
            ExchangeShop.Remove(((TextBlock)sender).DataContext.ToString());

        }
        /// <summary>
        /// Removes from DateOfIssue, shown in itemsControl1 and saved as "Issuedate".
        /// </summary>
        private void ReMoveControl1_Click(object sender, MouseButtonEventArgs e)
        {
            DateOfIssue.Remove(((TextBlock)sender).DataContext.ToString());

        }
        /// <summary>
        /// Removes from Maturitydate, shown in itemsControl2 and saved as "Maturitydate".
        /// </summary>
        private void ReMoveControl2_Click(object sender, MouseButtonEventArgs e)
        {
            Maturitydate.Remove(((TextBlock)sender).DataContext.ToString());

        }
        /// <summary>
        /// Removes from Acceptbank, shown in itemsControl3 and saved as "Acceptbank".
        /// </summary>
        private void ReMoveControl3_Click(object sender, MouseButtonEventArgs e)
        {
            Acceptbank.Remove(((TextBlock)sender).DataContext.ToString());

        }
        /// <summary>
        /// Removes from Acceptbanknum, shown in itemsControl4 and saved as "Acceptbanknum".
        /// </summary>
        private void ReMoveControl4_Click(object sender, MouseButtonEventArgs e)
        {
            Acceptbanknum.Remove(((TextBlock)sender).DataContext.ToString());

        }
        /// <summary>
        /// Removes from DirectBank, shown in itemsControl5 and saved as "Directbank".
        /// </summary>
        private void ReMoveControl5_Click(object sender, MouseButtonEventArgs e)
        {
            DirectBank.Remove(((TextBlock)sender).DataContext.ToString());

        }
        /// <summary>
        /// Removes from Directbanknum, shown in itemsControl6 and saved as "Directbanknum".
        /// </summary>
        private void ReMoveControl6_Click(object sender, MouseButtonEventArgs e)
        {
            Directbanknum.Remove(((TextBlock)sender).DataContext.ToString());

        }
        /// <summary>
        /// Removes from Drawee, shown in itemsControl7 and saved as "Drawee".
        /// </summary>
        private void ReMoveControl7_Click(object sender, MouseButtonEventArgs e)
        {
            Drawee.Remove(((TextBlock)sender).DataContext.ToString());

        }
        /// <summary>
        /// Removes from Draweeinstid, shown in itemsControl8 and saved as "Draweeinstid".
        /// </summary>
        private void ReMoveControl8_Click(object sender, MouseButtonEventArgs e)
        {
            Draweeinstid.Remove(((TextBlock)sender).DataContext.ToString());

        }
        /// <summary>
        /// Removes from Qty, shown in itemsControl9 and saved as "Qty".
        /// </summary>
        private void ReMoveControl9_Click(object sender, MouseButtonEventArgs e)
        {
            Qty.Remove(((TextBlock)sender).DataContext.ToString());

        }
        /// <summary>
        /// Removes from Payee, shown in itemsControl10 and saved as "Payee".
        /// </summary>
        private void ReMoveControl10_Click(object sender, MouseButtonEventArgs e)
        {
            Payee.Remove(((TextBlock)sender).DataContext.ToString());

        }
        /// <summary>
        /// Removes from Payeeinstid, shown in itemsControl11 and saved as "Payeeinstid".
        /// </summary>
        private void ReMoveControl11_Click(object sender, MouseButtonEventArgs e)
        {
            Payeeinstid.Remove(((TextBlock)sender).DataContext.ToString());

        }
        /// <summary>
        /// Removes from Adjust, shown in itemsControl12 and saved as "Adjust".
        /// </summary>
        private void ReMoveControl12_Click(object sender, MouseButtonEventArgs e)
        {
            Adjust.Remove(((TextBlock)sender).DataContext.ToString());

        }




        /// <summary>
        /// Each collection is the ItemsSource of one itemsControl list. Window_Loaded replaces
        /// these instances with parsed ones before binding, so the add and remove handlers must
        /// always go through the fields and never keep an older reference. If paramVlaue is empty,
        /// the initial empty instances are the ones that get bound.
        /// </summary>
        public ObservableCollection<string> ExchangeShop = new ObservableCollection<string>();//票据号
        public ObservableCollection<string> DateOfIssue = new ObservableCollection<string>();//出票日期
        public ObservableCollection<string> DirectBank = new ObservableCollection<string>();//出票人全称
        public ObservableCollection<string> Directbanknum = new ObservableCollection<string>();//出票人账号
        public ObservableCollection<string> Acceptbanknum = new ObservableCollection<string>();//承兑人账号
        public ObservableCollection<string> Maturitydate = new ObservableCollection<string>();//汇票到期日
        public ObservableCollection<string> Qty = new ObservableCollection<string>();//票据金额
        public ObservableCollection<string> Drawee = new ObservableCollection<string>();//付款人全称
        public ObservableCollection<string> Draweeinstid = new ObservableCollection<string>();//付款行行号
        public ObservableCollection<string> Payee = new ObservableCollection<string>();//收款人全称
        public ObservableCollection<string> Payeeinstid = new ObservableCollection<string>();//收款行行号
        public ObservableCollection<string> Acceptbank = new ObservableCollection<string>();//承兑行全称
        public ObservableCollection<string> Adjust = new ObservableCollection<string>();//浮动
        /// <summary>
        /// Filled by LoadWechatnumInfo rather than by the JSON parse, and saved separately by
        /// UpdateWechatnumInfo.
        /// </summary>
        public ObservableCollection<string> Wechatnum = new ObservableCollection<string>();//微信号

        #endregion

        /// <summary>
        /// These four literals are written into "ExportKeywords" by btnSave_Click and matched by
        /// Window_Loaded to tick the check boxes, so the save and load sides must use the same
        /// strings.
        /// </summary>
        private string quotingBanksKeys = "报价行";
        private string tradersKeys = "交易员";
        private string brokerKeys = "经纪人";
        private string remarksKeys = "备注";

        /// <summary>
        /// Two-state button: on the caption "添加" it shows the input box and switches to "确定". On
        /// the second click it adds the trimmed text if it is non-blank and not already present,
        /// clears the box, hides it, and restores "添加". All the other btnAdd handlers follow this
        /// pattern.
        /// </summary>
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;

            if (btn.Content.ToString() == "添加")
            {
                tbContext.Visibility = Visibility.Visible;
                btn.Content = "确定";
            }
            else
            {

                // Blank or whitespace-only input adds nothing, but the box is still hidden below,
                // so a second click with nothing typed simply cancels.
                if (tbContext.Text.Trim() != "")
                {
                    // Contains does an exact, case-sensitive match on the trimmed text, so " A "
                    // and "A" count as the same entry but "a" and "A" do not.
                    if (!ExchangeShop.Contains(tbContext.Text.Trim()))
                    {
                        ExchangeShop.Add(tbContext.Text.Trim());
                    }
                    tbContext.Text = "";

                }

                // Runs on every confirm click, whether or not anything was added, so the button
                // always returns to its first state.
                tbContext.Visibility = Visibility.Collapsed;
                btn.Content = "添加";

            }
        }
        /// <summary>
        /// Same add flow with tbContext1, feeding DateOfIssue.
        /// </summary>
        private void btnAdd_Click1(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;

            if (btn.Content.ToString() == "添加")
            {
                tbContext1.Visibility = Visibility.Visible;
                btn.Content = "确定";
            }
            else
            {
                if (tbContext1.Text.Trim() != "")
                {

                    if (!DateOfIssue.Contains(tbContext1.Text.Trim()))
                    {
                        DateOfIssue.Add(tbContext1.Text.Trim());
                    }
                    tbContext1.Text = "";
                }

                tbContext1.Visibility = Visibility.Collapsed;
                btn.Content = "添加";

            }
        }
        /// <summary>
        /// Same add flow with tbContext2, feeding Maturitydate.
        /// </summary>
        private void btnAdd_Click2(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;

            if (btn.Content.ToString() == "添加")
            {
                tbContext2.Visibility = Visibility.Visible;
                btn.Content = "确定";
            }
            else
            {

                if (tbContext2.Text.Trim() != "")
                {

                    if (!Maturitydate.Contains(tbContext2.Text.Trim()))
                    {
                        Maturitydate.Add(tbContext2.Text.Trim());
                    }
                    tbContext2.Text = "";

                }

                tbContext2.Visibility = Visibility.Collapsed;
                btn.Content = "添加";

            }
        }
        /// <summary>
        /// Same add flow with tbContext3, feeding Acceptbank.
        /// </summary>
        private void btnAdd_Click3(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;

            if (btn.Content.ToString() == "添加")
            {
                tbContext3.Visibility = Visibility.Visible;
                btn.Content = "确定";
            }
            else
            {
                if (tbContext3.Text.Trim() != "")
                {
                    if (!Acceptbank.Contains(tbContext3.Text.Trim()))
                    {
                        Acceptbank.Add(tbContext3.Text.Trim());
                    }
                    tbContext3.Text = "";

                }





                tbContext3.Visibility = Visibility.Collapsed;
                btn.Content = "添加";

            }
        }
        /// <summary>
        /// Same add flow with tbContext4, feeding Acceptbanknum.
        /// </summary>
        private void btnAdd_Click4(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;

            if (btn.Content.ToString() == "添加")
            {
                tbContext4.Visibility = Visibility.Visible;
                btn.Content = "确定";
            }
            else
            {

                if (tbContext4.Text.Trim() != "")
                {
                    if (!Acceptbanknum.Contains(tbContext4.Text.Trim()))
                    {
                        Acceptbanknum.Add(tbContext4.Text.Trim());
                    }
                    tbContext4.Text = "";
                }


                tbContext4.Visibility = Visibility.Collapsed;
                btn.Content = "添加";

            }
        }
        /// <summary>
        /// Same add flow with tbContext5, feeding DirectBank.
        /// </summary>
        private void btnAdd_Click5(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;

            if (btn.Content.ToString() == "添加")
            {
                tbContext5.Visibility = Visibility.Visible;
                btn.Content = "确定";
            }
            else
            {
                if (tbContext5.Text.Trim() != "")
                {
                    if (!DirectBank.Contains(tbContext5.Text.Trim()))
                    {
                        DirectBank.Add(tbContext5.Text.Trim());
                    }
                    tbContext5.Text = "";

                }


                tbContext5.Visibility = Visibility.Collapsed;
                btn.Content = "添加";

            }
        }
        /// <summary>
        /// Same add flow with tbContext6, feeding Directbanknum.
        /// </summary>
        private void btnAdd_Click6(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            if (btn.Content.ToString() == "添加")
            {
                tbContext6.Visibility = Visibility.Visible;
                btn.Content = "确定";
            }
            else
            {
                if (tbContext6.Text.Trim() != "")
                {

                    if (!Directbanknum.Contains(tbContext6.Text.Trim()))
                    {
                        Directbanknum.Add(tbContext6.Text.Trim());
                    }
                    tbContext6.Text = "";
                }


                tbContext6.Visibility = Visibility.Collapsed;
                btn.Content = "添加";

            }
        }
        /// <summary>
        /// Same add flow with tbContext7, feeding Drawee.
        /// </summary>
        private void btnAdd_Click7(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;

            if (btn.Content.ToString() == "添加")
            {
                tbContext7.Visibility = Visibility.Visible;
                btn.Content = "确定";
            }
            else
            {
                if (tbContext7.Text.Trim() != "")
                {
                    if (!Drawee.Contains(tbContext7.Text.Trim()))
                    {
                        Drawee.Add(tbContext7.Text.Trim());
                    }
                    tbContext7.Text = "";

                }


                tbContext7.Visibility = Visibility.Collapsed;
                btn.Content = "添加";

            }
        }
        /// <summary>
        /// Same add flow with tbContext8, feeding Draweeinstid.
        /// </summary>
        private void btnAdd_Click8(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;

            if (btn.Content.ToString() == "添加")
            {
                tbContext8.Visibility = Visibility.Visible;
                btn.Content = "确定";
            }
            else
            {
                if (tbContext8.Text.Trim() != "")
                {
                    if (!Draweeinstid.Contains(tbContext8.Text.Trim()))
                    {
                        Draweeinstid.Add(tbContext8.Text.Trim());
                    }
                    tbContext8.Text = "";

                }


                tbContext8.Visibility = Visibility.Collapsed;
                btn.Content = "添加";

            }
        }
        /// <summary>
        /// Same add flow with tbContext9, feeding Qty.
        /// </summary>
        private void btnAdd_Click9(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;

            if (btn.Content.ToString() == "添加")
            {
                tbContext9.Visibility = Visibility.Visible;
                btn.Content = "确定";
            }
            else
            {
                if (tbContext9.Text.Trim() != "")
                {
                    if (!Qty.Contains(tbContext9.Text.Trim()))
                    {
                        Qty.Add(tbContext9.Text.Trim());
                    }
                    tbContext9.Text = "";

                }



                tbContext9.Visibility = Visibility.Collapsed;
                btn.Content = "添加";

            }
        }
        /// <summary>
        /// Same add flow with tbContext10, feeding Payee.
        /// </summary>
        private void btnAdd_Click10(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;

            if (btn.Content.ToString() == "添加")
            {
                tbContext10.Visibility = Visibility.Visible;
                btn.Content = "确定";
            }
            else
            {
                if (tbContext10.Text.Trim() != "")
                {
                    if (!Payee.Contains(tbContext10.Text.Trim()))
                    {
                        Payee.Add(tbContext10.Text.Trim());
                    }
                    tbContext10.Text = "";

                }

                tbContext10.Visibility = Visibility.Collapsed;
                btn.Content = "添加";

            }
        }
        /// <summary>
        /// Same add flow with tbContext11, feeding Payeeinstid.
        /// </summary>
        private void btnAdd_Click11(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;

            if (btn.Content.ToString() == "添加")
            {
                tbContext11.Visibility = Visibility.Visible;
                btn.Content = "确定";
            }
            else
            {
                if (tbContext11.Text.Trim() != "")
                {
                    if (!Payeeinstid.Contains(tbContext11.Text.Trim()))
                    {
                        Payeeinstid.Add(tbContext11.Text.Trim());
                    }
                    tbContext11.Text = "";

                }

                tbContext11.Visibility = Visibility.Collapsed;
                btn.Content = "添加";

            }
        }
        /// <summary>
        /// Same add flow with tbContext12, feeding Adjust.
        /// </summary>
        private void btnAdd_Click12(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;

            if (btn.Content.ToString() == "添加")
            {
                tbContext12.Visibility = Visibility.Visible;
                btn.Content = "确定";
            }
            else
            {
                if (tbContext12.Text.Trim() != "")
                {

                    if (!Adjust.Contains(tbContext12.Text.Trim()))
                    {
                        Adjust.Add(tbContext12.Text.Trim());
                    }
                    tbContext12.Text = "";

                }

                tbContext12.Visibility = Visibility.Collapsed;
                btn.Content = "添加";

            }
        }




        #region 客户端配置信息

        /// <summary>
        /// Rebuilds the import settings as a JSON object and sends it under the key
        /// "excelImportSetting", then saves the WeChat numbers. A success dialog and a close follow
        /// only if both saves succeed. Nothing at all happens, including the WeChat save, when
        /// paramVlaue is null or empty.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {

            // The last loaded settings serve as the base object, so keys this window does not edit
            // are sent back unchanged.
            var strparamVlaue = BillOfferHandler.Instance.paramVlaue;

            if (strparamVlaue != null && strparamVlaue != "")
            {
                // The parse assumes a JSON object; only the keys assigned below are overwritten.
                var jsarr = (JObject)JsonConvert.DeserializeObject(strparamVlaue);
                string json = "[";

                // Reads itemsControl.Items, which mirror the bound ExchangeShop collection. Each
                // entry is wrapped in quotes and followed by a comma.
                foreach (var a in this.itemsControl.Items)
                {
                    json = json + "\"" + a.ToString() + "\",";
                }

                // The trailing comma is trimmed before closing the bracket; for example, entries A
                // and B give "A","B", and an empty list gives just the two brackets.
                json = json.TrimEnd(',') + "]";

                // Stored as a string value, not a JSON array token; the Replace chain before
                // sending removes the quotes that wrap this bracketed string.
                jsarr["Billid"] = json.ToString();



                string json1 = "[";

                foreach (var a in this.itemsControl1.Items)
                {
                    json1 = json1 + "\"" + a.ToString() + "\",";
                }

                json1 = json1.TrimEnd(',') + "]";

                jsarr["Issuedate"] = json1.ToString();



                string json2 = "[";

                foreach (var a in this.itemsControl2.Items)
                {
                    json2 = json2 + "\"" + a.ToString() + "\",";
                }

                json2 = json2.TrimEnd(',') + "]";

                jsarr["Maturitydate"] = json2.ToString();


                //itemsControl3
                string json3 = "[";

                foreach (var a in this.itemsControl3.Items)
                {
                    json3 = json3 + "\"" + a.ToString() + "\",";
                }

                json3 = json3.TrimEnd(',') + "]";

                jsarr["Acceptbank"] = json3.ToString();

                string json4 = "[";

                foreach (var a in this.itemsControl4.Items)
                {
                    json4 = json4 + "\"" + a.ToString() + "\",";
                }

                json4 = json4.TrimEnd(',') + "]";

                jsarr["Acceptbanknum"] = json4.ToString();


                string json5 = "[";

                foreach (var a in this.itemsControl5.Items)
                {
                    json5 = json5 + "\"" + a.ToString() + "\",";
                }

                json5 = json5.TrimEnd(',') + "]";

                jsarr["Directbank"] = json5.ToString();

                string json6 = "[";

                foreach (var a in this.itemsControl6.Items)
                {
                    json6 = json6 + "\"" + a.ToString() + "\",";
                }

                json6 = json6.TrimEnd(',') + "]";

                jsarr["Directbanknum"] = json6.ToString();

                string json7 = "[";

                foreach (var a in this.itemsControl7.Items)
                {
                    json7 = json7 + "\"" + a.ToString() + "\",";
                }

                json7 = json7.TrimEnd(',') + "]";

                jsarr["Drawee"] = json7.ToString();


                string json8 = "[";

                foreach (var a in this.itemsControl8.Items)
                {
                    json8 = json8 + "\"" + a.ToString() + "\",";
                }

                json8 = json8.TrimEnd(',') + "]";

                jsarr["Draweeinstid"] = json8.ToString();


                string json9 = "[";

                foreach (var a in this.itemsControl9.Items)
                {
                    json9 = json9 + "\"" + a.ToString() + "\",";
                }

                json9 = json9.TrimEnd(',') + "]";

                jsarr["Qty"] = json9.ToString();


                string json10 = "[";

                foreach (var a in this.itemsControl10.Items)
                {
                    json10 = json10 + "\"" + a.ToString() + "\",";
                }

                json10 = json10.TrimEnd(',') + "]";

                jsarr["Payee"] = json10.ToString();



                string json11 = "[";

                foreach (var a in this.itemsControl11.Items)
                {
                    json11 = json11 + "\"" + a.ToString() + "\",";
                }

                json11 = json11.TrimEnd(',') + "]";

                jsarr["Payeeinstid"] = json11.ToString();


                string json12 = "[";

                foreach (var a in this.itemsControl12.Items)
                {
                    json12 = json12 + "\"" + a.ToString() + "\",";
                }

                json12 = json12.TrimEnd(',');
                json12 = json12 + "]";

                jsarr["Adjust"] = json12.ToString();


                // Builds the ExportKeywords list from the four check boxes in fixed order;
                // IsChecked.Value assumes each box holds true or false and not null.
                string json13 = "[";

                if (this.cbQuotingBanks.IsChecked.Value)
                {
                    json13 += "\"" + quotingBanksKeys + "\",";
                }
                if (this.cbTraders.IsChecked.Value)
                {
                    json13 += "\"" + tradersKeys + "\",";
                }
                if (this.cbBroker.IsChecked.Value)
                {
                    json13 += "\"" + brokerKeys + "\",";
                }
                if (this.cbRemarks.IsChecked.Value)
                {
                    json13 += "\"" + remarksKeys + "\",";
                }
                // Length 1 means only the opening bracket was written, because no box is checked,
                // so the key is set to an empty string instead of a list.
                if (json13.Length == 1)
                {
                    jsarr["ExportKeywords"] = "";
                }
                // When at least one box is checked, the trailing comma is swapped for the closing
                // bracket; checking only cbTraders gives ["交易员"].
                if (json13.Trim().Length > 1)
                {
                    json13 = json13.Remove(json13.Length - 1, 1) + "]";
                    jsarr["ExportKeywords"] = json13.ToString();
                }


                SetParamkeyReq reqEntity = new SetParamkeyReq();
                reqEntity.paramkey = "excelImportSetting";
                // Serializes the object, then Replace turns the quote-bracket pairs that wrap each
                // list string into bare brackets. The last two Replace calls strip space
                // characters from the whole text, values included.
                reqEntity.paramvalue = JsonConvert.SerializeObject(jsarr).Replace("\"[", "[").Replace("]\"", "]").Replace(" ", "").Replace(" ", "");
                // The request runs synchronously on the UI thread.
                var reply = BillCEDASvr.Instance.updateSystemParas(reqEntity);

                // A reply counts as success only when it is non-null and its Code is exactly
                // "0000"; a null reply counts as failure.
                bool flag = reply != null && "0000".Equals(reply.Code, StringComparison.Ordinal);

                string msg1 = string.Empty;
                // Runs even when the keyword save failed, so both results can be reported
                // together; msg1 carries the server message for a failed WeChat save.
                var flag_info = this.UpdateWechatnumInfo(out msg1);

                if (flag && flag_info)
                {
                    // Already on the UI thread, so Invoke runs at once: the modal success dialog
                    // blocks until dismissed, then the window closes.
                    this.Dispatcher.Invoke(() =>
                    {
                        RALMETEC.Frame.UI.SysWarnGUI warn = new RALMETEC.Frame.UI.SysWarnGUI();
                        Window owner = Window.GetWindow(this);
                        if (owner != null)
                        {
                            warn.Owner = owner;
                        }
                      
                        warn.tbTitle.Text = "成功";
                        warn.tbMsg.Text = "保存成功！";
                        warn.ShowDialog();
                        this.Close();
                    });
                    // After a successful save, the system parameters are queried again so the
                    // cached values reflect the change.
                    BillCEDASvr.Instance.querySystemParas();
                }
                else
                {
                    // Names each part that failed, so if both fail the message reads "关键词,微信" +
                    // "保存失败！" followed by the WeChat error text.
                    string msg = string.Empty;
                    if (!flag)
                        msg = "关键词,";
                    if (!flag_info)
                        msg += "微信";
                    this.Dispatcher.Invoke(() =>
                    {
                        RALMETEC.Frame.UI.SysWarnGUI warn = new RALMETEC.Frame.UI.SysWarnGUI();
                        Window owner = Window.GetWindow(this);
                        if (owner != null)
                        {
                            warn.Owner = owner;
                        }
                        warn.tbTitle.Text = "提示";
                        warn.tbMsg.Text = msg + "保存失败！" + msg1;
                        warn.ShowDialog();
                    });
                }
            }

        }

        /// <summary>
        /// Fills the thirteen import lists and the export-keyword check boxes from the cached
        /// settings JSON, binds every list to its collection, then loads the WeChat numbers. With
        /// no cached settings it binds the initial empty collections.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var strparamVlaue = BillOfferHandler.Instance.paramVlaue;

            if (strparamVlaue != null && strparamVlaue != "")
            {
                // Every key below is read with the indexer and ToString, so the object is expected
                // to contain all thirteen list keys; only "ExportKeywords" is checked for null.
                var jsarr = (JObject)JsonConvert.DeserializeObject(strparamVlaue);

                List<string> itemsControllist = new List<string>();
                List<string> itemsControllist1 = new List<string>();
                List<string> itemsControllist2 = new List<string>();
                List<string> itemsControllist3 = new List<string>();
                List<string> itemsControllist4 = new List<string>();
                List<string> itemsControllist5 = new List<string>();
                List<string> itemsControllist6 = new List<string>();
                List<string> itemsControllist7 = new List<string>();
                List<string> itemsControllist8 = new List<string>();
                List<string> itemsControllist9 = new List<string>();
                List<string> itemsControllist10 = new List<string>();
                List<string> itemsControllist11 = new List<string>();
                List<string> itemsControllist12 = new List<string>();

                // The same parse is used for every key and accepts both a real JSON array and the
                // bracketed string form: CR/LF, quotes and brackets are stripped, then the rest is
                // split on commas and trimmed. For example, an indented array of A and B becomes "
                // A,  B", which yields A and B.
                foreach (var itm in jsarr["Billid"].ToString().Replace("\r", "").Replace("\n", "").Replace("\"", "").Replace("[", "").Replace("]", "").Split(','))
                {
                    itemsControllist.Add(itm.Trim());
                }
                foreach (var itm in jsarr["Issuedate"].ToString().Replace("\r", "").Replace("\n", "").Replace("\"", "").Replace("[", "").Replace("]", "").Split(','))
                {
                    itemsControllist1.Add(itm.Trim());
                }
                foreach (var itm in jsarr["Acceptbank"].ToString().Replace("\r", "").Replace("\n", "").Replace("\"", "").Replace("[", "").Replace("]", "").Split(','))
                {
                    itemsControllist3.Add(itm.Trim());
                }
                foreach (var itm in jsarr["Acceptbanknum"].ToString().Replace("\r", "").Replace("\n", "").Replace("\"", "").Replace("[", "").Replace("]", "").Split(','))
                {
                    itemsControllist4.Add(itm.Trim());
                }
                foreach (var itm in jsarr["Maturitydate"].ToString().Replace("\r", "").Replace("\n", "").Replace("\"", "").Replace("[", "").Replace("]", "").Split(','))
                {
                    itemsControllist2.Add(itm.Trim());
                }
                foreach (var itm in jsarr["Qty"].ToString().Replace("\r", "").Replace("\n", "").Replace("\"", "").Replace("[", "").Replace("]", "").Split(','))
                {
                    itemsControllist9.Add(itm.Trim());
                }
                foreach (var itm in jsarr["Drawee"].ToString().Replace("\r", "").Replace("\n", "").Replace("\"", "").Replace("[", "").Replace("]", "").Split(','))
                {
                    itemsControllist7.Add(itm.Trim());
                }
                foreach (var itm in jsarr["Draweeinstid"].ToString().Replace("\r", "").Replace("\n", "").Replace("\"", "").Replace("[", "").Replace("]", "").Split(','))
                {
                    itemsControllist8.Add(itm.Trim());
                }
                foreach (var itm in jsarr["Payee"].ToString().Replace("\r", "").Replace("\n", "").Replace("\"", "").Replace("[", "").Replace("]", "").Split(','))
                {
                    itemsControllist10.Add(itm.Trim());
                }
                foreach (var itm in jsarr["Payeeinstid"].ToString().Replace("\r", "").Replace("\n", "").Replace("\"", "").Replace("[", "").Replace("]", "").Split(','))
                {
                    itemsControllist11.Add(itm.Trim());
                }
                foreach (var itm in jsarr["Directbank"].ToString().Replace("\r", "").Replace("\n", "").Replace("\"", "").Replace("[", "").Replace("]", "").Split(','))
                {
                    itemsControllist5.Add(itm.Trim());
                }
                foreach (var itm in jsarr["Directbanknum"].ToString().Replace("\r", "").Replace("\n", "").Replace("\"", "").Replace("[", "").Replace("]", "").Split(','))
                {
                    itemsControllist6.Add(itm.Trim());
                }
                foreach (var itm in jsarr["Adjust"].ToString().Replace("\r", "").Replace("\n", "").Replace("\"", "").Replace("[", "").Replace("]", "").Split(','))
                {
                    itemsControllist12.Add(itm.Trim());
                }

                // The new collections replace the field instances before binding below, which is
                // what keeps the add and remove handlers pointed at the lists on screen.
                ExchangeShop = new ObservableCollection<string>(itemsControllist);
                DateOfIssue = new ObservableCollection<string>(itemsControllist1);
                DirectBank = new ObservableCollection<string>(itemsControllist5);
                Acceptbank = new ObservableCollection<string>(itemsControllist3);
                Acceptbanknum = new ObservableCollection<string>(itemsControllist4);
                Qty = new ObservableCollection<string>(itemsControllist9);
                Maturitydate = new ObservableCollection<string>(itemsControllist2);
                Drawee = new ObservableCollection<string>(itemsControllist7);
                Draweeinstid = new ObservableCollection<string>(itemsControllist8);
                Payee = new ObservableCollection<string>(itemsControllist10);
                Payeeinstid = new ObservableCollection<string>(itemsControllist11);
                Adjust = new ObservableCollection<string>(itemsControllist12);
                Directbanknum = new ObservableCollection<string>(itemsControllist6);
                // A present key ticks only the matching boxes and never unticks any, so boxes
                // start from their XAML state; unknown words are ignored.
                if (jsarr["ExportKeywords"] != null)
                {
                    foreach (var itm in jsarr["ExportKeywords"].ToString().Replace("\r", "").Replace("\n", "").Replace("\"", "").Replace("[", "").Replace("]", "").Split(','))
                    {
                        var k = itm.Trim();
                        if (k == quotingBanksKeys)
                        {
                            this.cbQuotingBanks.IsChecked = true;
                        }
                        else if (k == tradersKeys)
                        {
                            this.cbTraders.IsChecked = true;
                        }
                        else if (k == brokerKeys)
                        {
                            this.cbBroker.IsChecked = true;
                        }
                        else if (k == remarksKeys)
                        {
                            this.cbRemarks.IsChecked = true;

                        }
                    }
                }
                else
                {
                    // With no "ExportKeywords" key, all four boxes are cleared explicitly.
                    this.cbQuotingBanks.IsChecked = false;
                    this.cbTraders.IsChecked = false;
                    this.cbBroker.IsChecked = false;
                    this.cbRemarks.IsChecked = false;
                }
            }

            // Binding happens after the optional parse, so each list shows either the parsed
            // collection or the initial empty one.
            itemsControl.ItemsSource = this.ExchangeShop;
            itemsControl1.ItemsSource = this.DateOfIssue;
            itemsControl2.ItemsSource = this.Maturitydate;
            itemsControl3.ItemsSource = this.Acceptbank;
            itemsControl4.ItemsSource = this.Acceptbanknum;
            itemsControl5.ItemsSource = this.DirectBank;
            itemsControl6.ItemsSource = this.Directbanknum;
            itemsControl7.ItemsSource = this.Drawee;
            itemsControl8.ItemsSource = this.Draweeinstid;
            itemsControl9.ItemsSource = this.Qty;
            itemsControl10.ItemsSource = this.Payee;
            itemsControl11.ItemsSource = this.Payeeinstid;
            itemsControl12.ItemsSource = this.Adjust;

       
            // Loads the WeChat numbers even when no import settings were cached.
            this.LoadWechatnumInfo();
        }
        #endregion

        #region 微信号 

        /// <summary>
        /// Asks BillOfferHandler for the current numbers and rebinds itemsControlw to a new
        /// Wechatnum collection, so later adds and removes act on the displayed list.
        /// </summary>
        private void LoadWechatnumInfo()
        {
            var wxlist = BillOfferHandler.Instance.GetWechatnumInfo();
            this.Wechatnum = new ObservableCollection<string>(wxlist);
            this.itemsControlw.ItemsSource = this.Wechatnum;
        }
        /// <summary>
        /// Joins the displayed numbers with commas into one string, for example A and B give "A,B"
        /// and an empty list gives "", then sends it. It returns true only for a non-null reply
        /// with Code "0000".
        /// </summary>
        private bool UpdateWechatnumInfo(out string msg)
        {
            msg = string.Empty;
            bool flag = false;

            string wxqq = string.Empty;
            // Items is checked for null and emptiness, so no entries send an empty string rather
            // than skipping the call.
            if (this.itemsControlw.Items != null && this.itemsControlw.Items.Count > 0)
            {
                foreach (var a in this.itemsControlw.Items)
                {
                    wxqq += a.ToString() + ",";
                }
                wxqq = wxqq.TrimEnd(',');
            }
            var reply = BillOfferHandler.Instance.UpdateWechatnumInfo(wxqq);
            if (reply != null && "0000".Equals(reply.Code, StringComparison.Ordinal))
            {
                flag = true;
            }
            else
            {
                flag = false;
                // On failure the server message is returned through msg; a null reply gives an
                // empty message.
                msg = reply != null ? reply.Msg : string.Empty;
            }
            // Reloads from the handler whatever the outcome, so the list reflects the handler's
            // data rather than the unsaved edits.
            this.LoadWechatnumInfo();
            return flag;

        }
        /// <summary>
        /// Same two-state add flow as btnAdd_Click, using tbContextw and adding trimmed,
        /// non-duplicate numbers to Wechatnum; nothing is sent until btnSave_Click.
        /// </summary>
        private void btnAddw_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;

            if (btn.Content.ToString() == "添加")
            {
                tbContextw.Visibility = Visibility.Visible;
                btn.Content = "确定";
            }
            else
            {
                if (tbContextw.Text.Trim() != "")
                {

                    if (!Wechatnum.Contains(tbContextw.Text.Trim()))
                    {
                        Wechatnum.Add(tbContextw.Text.Trim());
                    }
                    tbContextw.Text = "";
                }

                tbContextw.Visibility = Visibility.Collapsed;
                btn.Content = "添加";

            }
        }

        /// <summary>
        /// Removes the clicked WeChat entry by its DataContext string; like the other removals, it
        /// only changes the local list until saving.
        /// </summary>
        private void tb_clear_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Wechatnum.Remove(((TextBlock)sender).DataContext.ToString());
        }
        #endregion


        #region 客户端权限配置

        /// <summary>
        /// Switches the permission category. Indexes 1 to 4 load QueryDcsDealList,
        /// QueryBrokerageList, ConfirmDealList and SettingsList into lbRecive, and any other index
        /// leaves lbRecive empty. All receiver entries get UserCheckUI_OnDelete1 as their delete
        /// handler.
        /// </summary>
        private void listBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {


            // Clears both search boxes so a search for the previous category does not carry over.
            tbName.Text = tbReciveName.Text = string.Empty;
            // Category 4 has no per-receiver user list, so the name search panel is hidden there;
            // lbRecive_SelectionChanged returns early for the same case.
            if (listBox.SelectedIndex == 4)
            {
                spName.Visibility = Visibility.Collapsed;
            }
            else
            {
                spName.Visibility = Visibility.Visible;
            }


            // Handlers are detached before Clear so removed controls stop calling back into this
            // window.
            foreach (UserCheckUI item in lbRecive.Items)
            {
                item.OnDelete -= UserCheckUI_OnDelete1;
            }
            lbRecive.Items.Clear();
            // Each case reads CurrentSystemParamterManage, which SetWin_Loaded must have set
            // before the user changes the selection.
            switch (listBox.SelectedIndex)
            {
                case 1:
                    if (CurrentSystemParamterManage.QueryDcsDealList != null)
                    {
                        foreach (AccountInfo item in CurrentSystemParamterManage.QueryDcsDealList)
                        {
                            lbRecive.Items.Add(createUserCheckUI(item, true));
                        }
                    }
                    break;
                case 2:
                    if (CurrentSystemParamterManage.QueryBrokerageList != null)
                    {
                        foreach (AccountInfo item in CurrentSystemParamterManage.QueryBrokerageList)
                        {
                            lbRecive.Items.Add(createUserCheckUI(item, true));
                        }
                    }
                    break;
                case 3:
                    if (CurrentSystemParamterManage.ConfirmDealList != null)
                    {
                        foreach (AccountInfo item in CurrentSystemParamterManage.ConfirmDealList)
                        {
                            lbRecive.Items.Add(createUserCheckUI(item, true));
                        }
                    }
                    break;
                case 4:
                    if (CurrentSystemParamterManage.SettingsList != null)
                    {
                        foreach (AccountInfo item in CurrentSystemParamterManage.SettingsList)
                        {
                            lbRecive.Items.Add(createUserCheckUI(item, true));
                        }
                    }
                    break;
            }

        }

        /// <summary>
        /// Creates a row control for one account with the shared margin. isRecive true wires the
        /// delete to the lbRecive handler, and false wires it to the lbName handler, so deletions
        /// reach the right list.
        /// </summary>
        private UserCheckUI createUserCheckUI(AccountInfo ai, bool isRecive)
        {
            UserCheckUI uc = new UserCheckUI();
            uc.Margin = new Thickness(-6, 0, 0, 0);
            if (isRecive)
            {
                uc.OnDelete += UserCheckUI_OnDelete1;
            }
            else
            {
                uc.OnDelete += UserCheckUI_OnDelete;
            }
            uc.setData(ai);
            return uc;
        }

        /// <summary>
        /// Deleting a user from lbName detaches the handler and saves, which rewrites the Users of
        /// the receiver selected in lbRecive.
        /// </summary>
        private void UserCheckUI_OnDelete(UserCheckUI userCheckUI)
        {
            lbName.Items.Remove(userCheckUI);
            userCheckUI.OnDelete -= UserCheckUI_OnDelete;
            save();
        }
        /// <summary>
        /// Deleting a receiver from lbRecive detaches the handler and saves. In category 4 the
        /// delete is refused while only one entry is left, so this handler never empties the
        /// settings list.
        /// </summary>
        private void UserCheckUI_OnDelete1(UserCheckUI obj)
        {
            if (listBox.SelectedIndex == 4)
            {
                // With one or zero items left, a non-modal warning is shown and the entry is kept.
                if (lbRecive.Items.Count <= 1)
                {
                    RALMETEC.Frame.UI.SysWarnGUI warn = new RALMETEC.Frame.UI.SysWarnGUI();
                    warn.setWarnMsg("不能全部删除");
                    warn.Show();
                    return;
                }
                lbRecive.Items.Remove(obj);
                obj.OnDelete -= UserCheckUI_OnDelete1;
                save();
                return;
            }
            lbRecive.Items.Remove(obj);
            obj.OnDelete -= UserCheckUI_OnDelete1;
            save();
        }

        /// <summary>
        /// Copies the on-screen state of the selected category into the BillSystemParasManage lists
        /// on the UI thread, then serializes that list and sends it on a thread-pool thread. On
        /// success the parameters are queried again.
        /// </summary>
        private void save()
        {
            // Nothing is saved until a category is selected and the manager has been loaded.
            if (listBox.SelectedIndex == -1)
            {
                return;
            }
            if (CurrentSystemParamterManage == null)
            {
                return;
            }
            int position = 0;
            // position records which list was updated, so the background job picks the matching
            // parameter key.
            BillSystemParasManage sp = BillSystemParasManage.Instance();
            switch (listBox.SelectedIndex)
            {
                case 1:
                    SetQueryDcsDeal(sp);


                    position = 1;
                    break;
                case 2:
                    SetQueryBrokerage(sp);

                    position = 2;
                    break;
                case 3:
                    SetConfirmDeal(sp);

                    position = 3;
                    break;
                case 4:
                    // Settings are rebuilt in lbRecive order from scratch, unlike categories 1 to
                    // 3, which are reconciled in place to keep each receiver's Users.
                    sp.SettingsList.Clear();
                    foreach (UserCheckUI item in lbRecive.Items)
                    {
                        sp.AddSettingsAccount(item.getAccountInfo());
                    }
                    position = 4;
                    break;
            }
            // The network call runs off the UI thread, so deletes and adds return immediately; the
            // lists are serialized when the job runs.
            ThreadPool.QueueUserWorkItem((o) =>
            {
                SetParamkeyReq reqEntity = new SetParamkeyReq();
                if (position == 1)
                {
                    reqEntity.paramkey = "queryDcsDeal";
                    reqEntity.paramvalue = JsonConvert.SerializeObject(sp.QueryDcsDealList);
                }
                if (position == 2)
                {
                    reqEntity.paramkey = "queryBrokerage";
                    reqEntity.paramvalue = JsonConvert.SerializeObject(sp.QueryBrokerageList);
                }
                if (position == 3)
                {
                    reqEntity.paramkey = "confirmDeal";
                    reqEntity.paramvalue = JsonConvert.SerializeObject(sp.ConfirmDealList);
                }
                if (position == 4)
                {
                    reqEntity.paramkey = "settings";
                    reqEntity.paramvalue = JsonConvert.SerializeObject(sp.SettingsList);
                    // Drops the Users property from the serialized settings accounts whose Users
                    // is null.
                    reqEntity.paramvalue = reqEntity.paramvalue.Replace(",\"Users\":null", "");
                }

                // The same "0000" success rule as the other saves; on failure nothing is reported
                // and the local lists keep the edits.
                BillOfferReply reply = BillCEDASvr.Instance.updateSystemParas(reqEntity);
                if (reply != null && "0000".Equals(reply.Code, StringComparison.Ordinal))
                {
                    BillCEDASvr.Instance.querySystemParas();
                }
            });
        }

        //保存数据DC询价网
        private void SetQueryDcsDeal(BillSystemParasManage sp)
        {
            // Reconciles QueryDcsDealList with lbRecive in two passes, matching on both UserName
            // and Name. Pass one updates or adds each shown receiver, and pass two removes entries
            // no longer shown. For example, a list of A and B with C and B displayed and C
            // selected ends as B plus C, with C's Users taken from lbName.
            foreach (UserCheckUI item in lbRecive.Items)
            {
                bool flag = false;
                foreach (AccountInfo item1 in sp.QueryDcsDealList)
                {
                    if (item1.UserName.Equals(item.getAccountInfo().UserName) &&
                        item1.Name.Equals(item.getAccountInfo().Name))
                    {
                        flag = true;
                        // Only the receiver selected in lbRecive gets its Users replaced by the
                        // current lbName rows, because lbName shows only that receiver's users.
                        if (lbRecive.SelectedItem == item)
                        {
                            item1.Users = new List<AccountInfo>();
                            foreach (UserCheckUI item2 in lbName.Items)
                            {
                                item1.Users.Add(item2.getAccountInfo());
                            }
                        }
                    }
                }

                if (!flag)
                {
                    AccountInfo ai = item.getAccountInfo();
                    sp.QueryDcsDealList.Add(ai);
                    if (lbRecive.SelectedItem == item)
                    {
                        ai.Users = new List<AccountInfo>();
                        foreach (UserCheckUI item2 in lbName.Items)
                        {
                            ai.Users.Add(item2.getAccountInfo());
                        }
                    }
                }
            }
            // Removals are collected first and applied after the loop, because removing from a
            // List during foreach throws an InvalidOperationException.
            List<AccountInfo> c = new List<AccountInfo>();
            foreach (AccountInfo item in sp.QueryDcsDealList)
            {
                bool flag = false;
                foreach (UserCheckUI item1 in lbRecive.Items)
                {
                    if (item.UserName.Equals(item1.getAccountInfo().UserName) &&
                          item.Name.Equals(item1.getAccountInfo().Name))
                    {
                        flag = true;
                        break;
                    }
                }

                if (!flag)
                {
                    c.Add(item);
                }
            }

            foreach (AccountInfo item2 in c)
            {
                sp.QueryDcsDealList.Remove(item2);
            }

        }

        //保存数据DCS经纪
        private void SetQueryBrokerage(BillSystemParasManage sp)
        {
            // Same two-pass reconcile as SetQueryDcsDeal, applied to QueryBrokerageList.
            foreach (UserCheckUI item in lbRecive.Items)
            {
                bool flag = false;
                foreach (AccountInfo item1 in sp.QueryBrokerageList)
                {
                    if (item1.UserName.Equals(item.getAccountInfo().UserName) &&
                        item1.Name.Equals(item.getAccountInfo().Name))
                    {
                        flag = true;
                        if (lbRecive.SelectedItem == item)
                        {
                            item1.Users = new List<AccountInfo>();
                            foreach (UserCheckUI item2 in lbName.Items)
                            {
                                item1.Users.Add(item2.getAccountInfo());
                            }
                        }
                    }
                }

                if (!flag)
                {
                    AccountInfo ai = item.getAccountInfo();
                    sp.QueryBrokerageList.Add(ai);
                    if (lbRecive.SelectedItem == item)
                    {
                        ai.Users = new List<AccountInfo>();
                        foreach (UserCheckUI item2 in lbName.Items)
                        {
                            ai.Users.Add(item2.getAccountInfo());
                        }
                    }
                }
            }
            List<AccountInfo> c = new List<AccountInfo>();
            foreach (AccountInfo item in sp.QueryBrokerageList)
            {
                bool flag = false;
                foreach (UserCheckUI item1 in lbRecive.Items)
                {
                    if (item.UserName.Equals(item1.getAccountInfo().UserName) &&
                          item.Name.Equals(item1.getAccountInfo().Name))
                    {
                        flag = true;
                        break;
                    }
                }

                if (!flag)
                {
                    c.Add(item);
                }
            }

            foreach (AccountInfo item2 in c)
            {
                sp.QueryBrokerageList.Remove(item2);
            }

        }

        //保存数据DCS确认
        private void SetConfirmDeal(BillSystemParasManage sp)
        {
            // Same two-pass reconcile as SetQueryDcsDeal, applied to ConfirmDealList.
            foreach (UserCheckUI item in lbRecive.Items)
            {
                bool flag = false;
                foreach (AccountInfo item1 in sp.ConfirmDealList)
                {
                    if (item1.UserName.Equals(item.getAccountInfo().UserName) &&
                        item1.Name.Equals(item.getAccountInfo().Name))
                    {
                        flag = true;
                        if (lbRecive.SelectedItem == item)
                        {
                            item1.Users = new List<AccountInfo>();
                            foreach (UserCheckUI item2 in lbName.Items)
                            {
                                item1.Users.Add(item2.getAccountInfo());
                            }
                        }
                    }
                }

                if (!flag)
                {
                    AccountInfo ai = item.getAccountInfo();
                    sp.ConfirmDealList.Add(ai);
                    if (lbRecive.SelectedItem == item)
                    {
                        ai.Users = new List<AccountInfo>();
                        foreach (UserCheckUI item2 in lbName.Items)
                        {
                            ai.Users.Add(item2.getAccountInfo());
                        }
                    }
                }
            }
            List<AccountInfo> c = new List<AccountInfo>();
            foreach (AccountInfo item in sp.ConfirmDealList)
            {
                bool flag = false;
                foreach (UserCheckUI item1 in lbRecive.Items)
                {
                    if (item.UserName.Equals(item1.getAccountInfo().UserName) &&
                           item.Name.Equals(item1.getAccountInfo().Name))
                    {
                        flag = true;
                        break;
                    }
                }

                if (!flag)
                {
                    c.Add(item);
                }
            }

            foreach (AccountInfo item2 in c)
            {
                sp.ConfirmDealList.Remove(item2);
            }

        }





        /// <summary>
        /// Enter picks the highlighted search row by calling the click handler directly; that
        /// handler uses neither sender nor e, so passing nulls is fine.
        /// </summary>
        private void tbReciveName_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                e.Handled = false;
                dgRecive_MouseUp(null, null);
            }
        }

        /// <summary>
        /// Up and Down move the highlight in the search results without leaving the text box,
        /// clamped to the first and last rows, and keep the row scrolled into view.
        /// </summary>
        private void tbReciveName_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Up)
            {
                if (this.dgRecive.SelectedIndex > 0)
                {
                    this.dgRecive.SelectedIndex--;
                }
                this.dgRecive.ScrollIntoView(this.dgRecive.SelectedItem);
            }
            else if (e.Key == Key.Down)
            {
                if (this.dgRecive.SelectedIndex < this.dgRecive.Items.Count - 1)
                {
                    this.dgRecive.SelectedIndex++;
                }
                this.dgRecive.ScrollIntoView(this.dgRecive.SelectedItem);
            }
        }
        /// <summary>
        /// Searches brokers as the user types and shows the results popup with the first row
        /// selected. Empty text closes the popup, and changes are ignored while TextChangeFlag is
        /// false.
        /// </summary>
        private void tbReciveName_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!TextChangeFlag)
            {
                return;
            }
            if (!string.IsNullOrEmpty(tbReciveName.Text))
            {
                // Single quotes are stripped from the search text before it is passed to the
                // query.
                string name = tbReciveName.Text.Replace("'", "");
                popReciveName.IsOpen = true;
                // An empty second filter searches without restriction, capped at 20 rows;
                // tbName_TextChanged passes the selected receiver's name there instead.
                this.dgRecive.DataContext = CRM.CRMService.Instance.GetBrokerWithFilters(name, "", 20);
                dgRecive.SelectedIndex = 0;
            }
            else
            {
                popReciveName.IsOpen = false;
            }

        }



        /// <summary>
        /// Typed input sets the flag that allows the TextChanged handlers to search.
        /// </summary>
        private void tbTraderAInfoChange_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            this.TextChangeFlag = true;
        }
        private void tbTraderAInfoChange_PreviewTextInputUpdate(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            this.TextChangeFlag = false;
        }
        /// <summary>
        /// Shared gate for both search boxes: true after PreviewTextInput, false after the Update
        /// variant.
        /// </summary>
        private bool TextChangeFlag;
        /// <summary>
        /// The popup only closes on focus loss when the box is empty, so a pending search stays
        /// open.
        /// </summary>
        private void popReciveName_LostFocus(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(tbReciveName.Text))
            {
                popReciveName.IsOpen = false;
            }
        }


        /// <summary>
        /// Turns the selected search row into an AccountInfo from its "Account", "AccountName" and
        /// "idb_key" columns and adds it to lbRecive unless it is already listed. It then clears
        /// the search and saves; any exception is logged and ignored.
        /// </summary>
        private void dgRecive_MouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (dgRecive.SelectedItem is DataRowView drv)
                {
                    DataRow drCurrent = drv.Row;
                    AccountInfo ai = new AccountInfo();
                    // A DBNull field gives an empty string through ToString, and the null checks
                    // turn a null into "" as well.
                    ai.UserName = drCurrent["Account"]?.ToString() ?? "";
                    ai.Name = drCurrent["AccountName"]?.ToString() ?? "";
                    ai.UserId = drCurrent["idb_key"]?.ToString() ?? "";
                    bool flag = false;
                    // A duplicate must match both Name and UserName; a match only logs and skips
                    // the add.
                    foreach (UserCheckUI item in lbRecive.Items)
                    {
                        if (item.AccountInfo.Name.Equals(ai.Name) && item.AccountInfo.UserName.Equals(ai.UserName))
                        {
                            LogHelper.Debug("Authorized person contain User:" + ai.Name);
                            flag = true;
                            break;
                        }
                    }
                    // Built like createUserCheckUI with isRecive true, so deleting it goes through
                    // UserCheckUI_OnDelete1.
                    if (!flag)
                    {
                        UserCheckUI uc = new UserCheckUI();
                        uc.Margin = new Thickness(-6, 0, 0, 0);
                        uc.OnDelete += UserCheckUI_OnDelete1;
                        uc.setData(ai);
                        lbRecive.Items.Add(uc);
                    }
                    // Clearing the text raises TextChanged with empty text, which also closes the
                    // popup when the flag is set.
                    tbReciveName.Text = string.Empty;
                    popReciveName.IsOpen = false;

                    // Saves even when the account was a duplicate and nothing changed.
                    save();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }

        }

        /// <summary>
        /// Shows in lbName the Users stored for the receiver selected in lbRecive; category 4 has
        /// no such list, so it returns early.
        /// </summary>
        private void lbRecive_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Returning here leaves lbName and its handlers unchanged.
            if (listBox.SelectedIndex == 4)
            {
                return;
            }

            // The old rows' handlers are detached before clearing, so deleted controls no longer
            // trigger saves.
            foreach (UserCheckUI item in lbName.Items)
            {
                item.OnDelete -= UserCheckUI_OnDelete;
            }
            lbName.Items.Clear();

            UserCheckUI uc = lbRecive.SelectedItem as UserCheckUI;
            if (uc != null)
            {
                if (listBox.SelectedIndex == 1)
                {
                    // Looks up the receiver by Name alone and uses the first match, while save()
                    // matches on both UserName and Name.
                    List<AccountInfo> c = CurrentSystemParamterManage.QueryDcsDealList.Where(a => a.Name == uc.getAccountInfo().Name).ToList();
                    if (c != null && c.Count > 0)
                    {
                        if (c[0].Users != null && c[0].Users.Count > 0)
                        {
                            foreach (var item in c[0].Users)
                            {
                                lbName.Items.Add(createUserCheckUI(item, false));
                            }
                        }
                    }
                }
                else if (listBox.SelectedIndex == 2)
                {
                    List<AccountInfo> c = CurrentSystemParamterManage.QueryBrokerageList.Where(a => a.Name == uc.getAccountInfo().Name).ToList();
                    if (c != null && c.Count > 0)
                    {
                        if (c[0].Users != null && c[0].Users.Count > 0)
                        {
                            foreach (var item in c[0].Users)
                            {
                                lbName.Items.Add(createUserCheckUI(item, false));
                            }
                        }
                    }
                }
                else if (listBox.SelectedIndex == 3)
                {
                    List<AccountInfo> c = CurrentSystemParamterManage.ConfirmDealList.Where(a => a.Name == uc.getAccountInfo().Name).ToList();
                    if (c != null && c.Count > 0)
                    {
                        if (c[0].Users != null && c[0].Users.Count > 0)
                        {
                            foreach (var item in c[0].Users)
                            {
                                lbName.Items.Add(createUserCheckUI(item, false));
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Same Up and Down navigation as tbReciveName_PreviewKeyDown, applied to the dgResult
        /// search grid.
        /// </summary>
        private void tbName_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Up)
            {
                if (this.dgResult.SelectedIndex > 0)
                {
                    this.dgResult.SelectedIndex--;
                }
                this.dgResult.ScrollIntoView(this.dgResult.SelectedItem);
            }
            else if (e.Key == Key.Down)
            {
                if (this.dgResult.SelectedIndex < this.dgResult.Items.Count - 1)
                {
                    this.dgResult.SelectedIndex++;
                }
                this.dgResult.ScrollIntoView(this.dgResult.SelectedItem);
            }
        }



        /// <summary>
        /// Enter adds the highlighted dgResult row through dgResult_MouseUp with null arguments,
        /// which that handler does not use.
        /// </summary>
        private void tbName_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                e.Handled = false;
                dgResult_MouseUp(null, null);
            }
        }

        /// <summary>
        /// Searches users for the receiver selected in lbRecive; with no receiver selected,
        /// non-empty text does nothing and the popup is not opened.
        /// </summary>
        private void tbName_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!TextChangeFlag)
            {
                return;
            }
            UserCheckUI uc = lbRecive.SelectedItem as UserCheckUI;
            if (!string.IsNullOrEmpty(tbName.Text))
            {
                if (uc == null)
                {
                    return;
                }
                string name = tbName.Text.Replace("'", "");
                popName.IsOpen = true;
                // Passes the selected receiver's Name as the second filter and caps the results at
                // 20 rows.
                this.dgResult.DataContext = CRM.CRMService.Instance.GetBrokerWithFilters(name, uc.getAccountInfo().Name, 20);
                dgResult.SelectedIndex = 0;
            }
            else
            {
                popName.IsOpen = false;
            }
        }

        /// <summary>
        /// Closes the user search popup on focus loss only when the text box is empty.
        /// </summary>
        private void popName_LostFocus(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(tbName.Text))
            {
                popName.IsOpen = false;
            }
        }


        /// <summary>
        /// Same as dgRecive_MouseUp but adds to lbName with UserCheckUI_OnDelete. The following
        /// save() stores lbName as the Users of the selected receiver.
        /// </summary>
        private void dgResult_MouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (dgResult.SelectedItem is DataRowView drv)
                {
                    DataRow drCurrent = drv.Row;
                    AccountInfo ai = new AccountInfo();
                    ai.UserName = drCurrent["Account"]?.ToString() ?? "";
                    ai.Name = drCurrent["AccountName"]?.ToString() ?? "";
                    ai.UserId = drCurrent["idb_key"]?.ToString() ?? "";
                    bool flag = false;
                    // Duplicates are detected by Name and UserName within lbName only, so the same
                    // account may appear under several receivers.
                    foreach (UserCheckUI item in lbName.Items)
                    {
                        if (item.AccountInfo.Name.Equals(ai.Name) && item.AccountInfo.UserName.Equals(ai.UserName))
                        {
                            flag = true;
                            LogHelper.Debug("Designated person contain User:" + ai.Name);
                            break;
                        }
                    }
                    if (!flag)
                    {
                        UserCheckUI uc = new UserCheckUI();
                        uc.Margin = new Thickness(-6, 0, 0, 0);
                        uc.OnDelete += UserCheckUI_OnDelete;
                        uc.setData(ai);
                        lbName.Items.Add(uc);
                    }

                    tbName.Text = string.Empty;
                    popName.IsOpen = false;
                    // Saves after every pick, including duplicates, so the selected receiver's
                    // Users are rewritten from lbName each time.
                    save();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }
        #endregion
    }
}
