/*
 * Runs a settings dialog for display format, hotkeys, an automatic open and close time window, and
 * per-category account lists. Loaded hides sections according to configuration flags and to
 * whether the current user appears in the Settings list, then fills the controls from
 * SystemParamHandler.GlobSystemParameter. Picking a category in listBox fills lbRecive with that
 * category's accounts; for categories 4 and 5, picking an account fills lbName with its designated
 * users. Adding or deleting an account calls save, which sends a SystemParameter holding only that
 * category's list from a thread-pool thread and copies the list back once the server replies.
 * Every other control sends its own partial SystemParameter in the same background way, and IsInit
 * stops Loaded's control setup from triggering any of these writes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using RALMETEC.Broker.Plugin.CRM;
using RALMETEC.Broker.Plugin.Model;
using RALMETEC.Broker.Plugin.OrderSearch;
using RALMETEC.Broker.Plugin.Utils;
using static RALMETEC.Broker.Plugin.Utils.CommonEnum;
using RALMETEC.Common.FileHelper;
using RALMETEC.Frame.Handler;
using RALMETEC.Frame.Model;
using RALMETEC.Frame.UI;
using RALMETEC.Frame.UI.Design;
using RALMETEC.Frame.Utils;
using Newtonsoft.Json;

namespace RALMETEC.Broker.Plugin.Design
{
    public partial class DesignGUI : Window
    {
        /// <summary>
        /// Holds the same object as SystemParamHandler.GlobSystemParameter, because SystemParameter
        /// is a reference type. Every assignment through this field, whether from the UI thread or
        /// from a thread-pool callback, changes the global parameter object that the rest of the
        /// application reads.
        /// </summary>
        private SystemParameter CurrentSystemParamter;
        private InstSettingWin instSettingWin;
        /// <summary>
        /// Stays true until the end of DesignGUI_Loaded. Loaded sets IsChecked on radios and
        /// checkboxes, which raises their Checked handlers, and those handlers return early while
        /// this is true, so filling the dialog never writes the loaded values back to the server.
        /// </summary>
        private bool IsInit = true;
        /// <summary>
        /// Only typed text input sets this to true, through tbTraderAInfoChange_PreviewTextInput;
        /// the Update variant sets it back to false. The two TextChanged handlers search only while
        /// it is true, so text set from code with no prior typed input does not open a search
        /// popup.
        /// </summary>
        private bool TextChangeFlag;

        /// <summary>
        /// Initializes a new instance of the <see cref="DesignGUI"/> class.
        /// </summary>
        public DesignGUI()
        {
            // InitializeComponent has to run before the handlers are attached, because Loaded
            // reads many named controls.
            this.InitializeComponent();
            this.Loaded += DesignGUI_Loaded;
            // The handler calls DragMove, so pressing the left button anywhere on the window that
            // is not handled elsewhere lets the user drag the window. DragMove requires the left
            // button to be down, which this event guarantees.
            this.MouseLeftButtonDown += DesignGUI_MouseLeftButtonDown;
        }

        private void DesignGUI_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            DragMove();
        }

        /// <summary>
        /// DesignGUIs the loaded.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void DesignGUI_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Each category entry in listBox is shown or collapsed by its own configuration flag.
            // Collapsing an entry does not change the indices that save and
            // listBox_SelectionChanged switch on.
            lbBridgeExe.Visibility = LocalEnv.ConfInfo.ShowBridgeRoleSetting ? Visibility.Visible : Visibility.Collapsed;
            lb_OtherBridge.Visibility = LocalEnv.ConfInfo.ShowLookupOtherSetting ? Visibility.Visible : Visibility.Collapsed;
            lbPersonExe.Visibility = LocalEnv.ConfInfo.ShowLookupSetting ? Visibility.Visible : Visibility.Collapsed;
            lbUpdatePersonExe.Visibility = LocalEnv.ConfInfo.ShowAssistantSetting ? Visibility.Visible : Visibility.Collapsed;
            // When the send-log row is hidden, the window and the settings grid each shrink by the
            // same fixed amount so no empty band remains. The sections collapsed further down
            // shrink them the same way.
            if (!LocalEnv.ConfInfo.ShowSentLogBtn)
            {
                spSendLog.Visibility = Visibility.Collapsed;
                Height -= 50;
                gd_Setting.Height -= 50;
            }
            CurrentSystemParamter = SystemParamHandler.GlobSystemParameter;
            // Starts with no category selected. save returns at once for index -1, so nothing is
            // written until the user picks a category.
            listBox.SelectedIndex = -1;

            // PriceShow "1", "2" and "3" select the one-, two- and four-column radios, matching
            // the values savePriceShow writes. Any other value, including null, leaves every radio
            // unchecked. The Checked handlers fire here but return because IsInit is still true.
            if (SystemParamHandler.GlobSystemParameter.PriceShow == "1")
            {
                rbNotShow.IsChecked = true;
            }
            else if (SystemParamHandler.GlobSystemParameter.PriceShow == "2")
            {
                rbTwoCol.IsChecked = true;
            }
            else if (SystemParamHandler.GlobSystemParameter.PriceShow == "3")
            {
                rbFourCol.IsChecked = true;
            }
            // Access to the administrative sections depends on whether the logged-in UserName
            // appears in the Settings list. The loop stops at the first match, and userName is
            // compared with a case-sensitive Equals.
            if (CurrentSystemParamter != null && CurrentSystemParamter.Settings != null)
            {
                var flag = false;
                foreach (var dr in CurrentSystemParamter.Settings)
                {
                    if (dr.userName.Equals(LocalEnv.UserInfo.UserName))
                    {
                        flag = true;
                        break;
                    }
                }
                if (flag)
                {
                    // The payment setup row stays visible only when IsPaymentInst is exactly
                    // "true". Null, blank or any other text collapses it and takes 50 off both
                    // heights.
                    if (string.IsNullOrWhiteSpace(LocalEnv.ConfInfo.IsPaymentInst) || LocalEnv.ConfInfo.IsPaymentInst != "true")
                    {
                        sp_PaymentSetup.Visibility = Visibility.Collapsed;
                        Height -= 50;
                        gd_Setting.Height -= 50;
                    }


                    if (!LocalEnv.ConfInfo.IsShowOutgoingButton)
                    {
                        spOutSendSetup.Visibility = Visibility.Collapsed;
                        Height -= 50;
                        gd_Setting.Height -= 50;
                    }


                }

                // A user who is not in Settings loses row 2 of gMain and every setting panel. The
                // window shrinks by one fixed total, and the settings grid by a separate fixed
                // amount.
                if (!flag)
                {
                    gMain.RowDefinitions[2].Height = new GridLength(0);
                    spSendLog.Visibility = Visibility.Collapsed;
                    sp_PaymentSetup.Visibility = Visibility.Collapsed;
                    spOutSendSetup.Visibility = Visibility.Collapsed;
                    tb_CloseMarketSetup.Visibility = Visibility.Collapsed;
                    spCloseTime.Visibility = Visibility.Collapsed;
                    spSendSetting.Visibility = Visibility.Collapsed;
                    Height -= 476;
                    textBlock1.Visibility = Visibility.Collapsed;
                    this.gd_Setting.Height -= 195;
                }
            }
            else
            {
                // With no parameter object or no Settings list, the same panels are collapsed as
                // for an unlisted user, with a slightly different fixed shrink. spSendLog is not
                // touched in this branch and keeps whatever the ShowSentLogBtn check decided.
                gMain.RowDefinitions[2].Height = new GridLength(0);
                sp_PaymentSetup.Visibility = Visibility.Collapsed;
                spOutSendSetup.Visibility = Visibility.Collapsed;
                spOutSendSetup.Visibility = Visibility.Collapsed;
                spCloseTime.Visibility = Visibility.Collapsed;
                textBlock1.Visibility = Visibility.Collapsed;
                spSendSetting.Visibility = Visibility.Collapsed;
                tb_CloseMarketSetup.Visibility = Visibility.Collapsed;
                Height -= 456;
                textBlock1.Visibility = Visibility.Collapsed;
                gd_Setting.Height -= 195;
            }
          

            // A format flag is checked only when the stored string is exactly "true". Calling
            // Equals on the literal means a null property simply gives false.
            if ("true".Equals(CurrentSystemParamter.formatShortNameCheck))
            {
                cbShortName.IsChecked = true;
            }
            else
            {
                cbShortName.IsChecked = false;
            }
            if ("true".Equals(CurrentSystemParamter.formatTenorCheck))
            {
                cbTenor.IsChecked = true;
            }
            else
            {
                cbTenor.IsChecked = false;
            }
            // These two options live in the client application settings under the keys that
            // SetShortName and SetSysParms write. They are not stored in dedicated properties like
            // the format flags above.
            cbLGBShortName.IsChecked = SystemParamHandler.AppSettingIsTrue("withshortnamelgb");
            cb_withQty.IsChecked = SystemParamHandler.AppSettingIsTrue("withbalanceinfo");
            if ("true".Equals(CurrentSystemParamter.formatDebtTypeCheck))
            {
                cb_bondType.IsChecked = true;
            }
            else
            {
                cb_bondType.IsChecked = false;
            }

            // Each hotkey box shows the key stored for its tag in the current user's HotKey
            // string. If the string belongs to another user or has no such tag, the box is empty.
            tbOffLineTransaction.Text = GetSysHotKey(SystemParamHandler.OffLineTag);
            tbPricingTabTransaction.Text = GetSysHotKey(SystemParamHandler.PricingTabTag);
            // Expects "H:M-H:M". For example, "08:30-17:00" splits on '-' into "08:30" and
            // "17:00", then on ':' into start 08/30 and end 17/00. Each side is parsed on its own,
            // so a malformed end still fills the start boxes. A value with no '-' leaves all four
            // boxes at their XAML defaults.
            var AutoOpenCloseInterval = SystemParamHandler.GlobSystemParameter.AutoOpenCloseInterval;
            if (!string.IsNullOrWhiteSpace(AutoOpenCloseInterval) && AutoOpenCloseInterval.IndexOf("-") != -1)
            {
                var AutoOpenCloseIntervals = AutoOpenCloseInterval.Split('-');
                if (AutoOpenCloseIntervals.Length == 2)
                {
                    if (AutoOpenCloseIntervals[0].IndexOf(":") != -1)
                    {
                        var startHoursMinutes = AutoOpenCloseIntervals[0].Split(':');
                        if (startHoursMinutes.Length == 2)
                        {
                            tb_startHours.Text = startHoursMinutes[0];
                            tb_startMinute.Text = startHoursMinutes[1];
                        }
                    }
                    if (AutoOpenCloseIntervals[1].IndexOf(":") != -1)
                    {
                        var endHoursMinutes = AutoOpenCloseIntervals[1].Split(':');
                        if (endHoursMinutes.Length == 2)
                        {
                            tb_endHours.Text = endHoursMinutes[0];
                            tb_endMinute.Text = endHoursMinutes[1];
                        }
                    }
                }
            }
            // From here on, the change handlers persist user edits.
            IsInit = false;
           
            // lbUpdatePersonExe gets height 0 unless the company code is one of the two listed
            // codes, and a null code counts as empty. This runs after the ShowAssistantSetting
            // visibility check, so it can hide the entry even when configuration shows it.
            if ((CurrentSystemParamter.CompanyCode ?? "") != "PATR")
            {
                if ((CurrentSystemParamter.CompanyCode ?? "") != "TP")
                    lbUpdatePersonExe.Height = 0;
            }
            LogHelper.Info("CompanyCode:" + CurrentSystemParamter.CompanyCode);
        }

        /// <summary>
        /// Reads HotKey in the single-entry form "user,tag:key" and returns the text after the
        /// colon. For example, "u1,A:F5" returns "F5" when u1 is the current user. A '|' list with
        /// several entries splits into more than two pieces on ':', so this overload returns empty
        /// for it.
        /// </summary>
        private string GetSysHotKey()
        {
            var offLineTransaction = String.Empty;
            if (!string.IsNullOrWhiteSpace(SystemParamHandler.GlobSystemParameter.HotKey))
            {
                var hotKeys = SystemParamHandler.GlobSystemParameter.HotKey.Split(',');
                if (hotKeys.Length == 2 && hotKeys[0] == LocalEnv.UserInfo.UserName)
                {
                    var hotKeyLists = hotKeys[1].Split(':');
                    if (hotKeyLists.Length == 2)
                    {
                        offLineTransaction = hotKeyLists[1];
                    }
                }
            }
            return offLineTransaction;
        }

        /// <summary>
        /// Parses HotKey as "user,tag1:key1|tag2:key2|...". For example, "u1,A:F5|B:Tab" with tag B
        /// returns "Tab" for user u1. The string must split into exactly two parts on ',' and the
        /// first part must equal the current UserName; otherwise the result is empty. The loop does
        /// not break, so if a tag repeats, the last entry wins.
        /// </summary>
        private string GetSysHotKey(string tag)
        {
            var offLineTransaction = String.Empty;
            if (!string.IsNullOrWhiteSpace(SystemParamHandler.GlobSystemParameter.HotKey))
            {
                var hotKeys = SystemParamHandler.GlobSystemParameter.HotKey.Split(',');
                if (hotKeys.Length == 2 && hotKeys[0] == LocalEnv.UserInfo.UserName)
                {
                    var allHotKeys = hotKeys[1].Split('|');
                    foreach (var item in allHotKeys)
                    {
                        var hotKeyLists = item.Split(':');
                        if (hotKeyLists.Length == 2 && tag == hotKeyLists[0])
                        {
                            offLineTransaction = hotKeyLists[1];
                        }
                    }
                }
            }
            return offLineTransaction;
        }

        /// <summary>
        /// Handles the 1 event of the rbNotShow_Checked control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void rbNotShow_Checked(object sender, RoutedEventArgs e)
        {
            // Checked also fires when Loaded sets IsChecked, and the IsInit check keeps that from
            // saving.
            if (IsInit) return;
            // Assigns the opposite of this radio's state to the other two, so they are unchecked
            // by hand. Setting them to false raises only their Unchecked events, so their Checked
            // handlers do not run and save a second time.
            rbTwoCol.IsChecked = rbFourCol.IsChecked = !rbNotShow.IsChecked;
            if (rbNotShow.IsChecked == true)
            {
                // The one-column layout is applied at once through DesignHandler, and "1" is then
                // stored, matching the mapping Loaded reads back.
                DesignHandler.Instance.setDesign(DisplayModel.DESIGN_ONE_COL);
                savePriceShow("1");
            }
        }

        /// <summary>
        /// Unlike save, this sends the whole shared parameter object, not a partial one. PriceShow
        /// is set locally before the request, so the UI and the global object agree even if the
        /// server call fails. A reply code of "0000" only repeats the same assignment, and a
        /// failure does not roll it back.
        /// </summary>
        private void savePriceShow(string priceShow)
        {
            if (CurrentSystemParamter == null)
            {
                return;
            }
            CurrentSystemParamter.PriceShow = priceShow;
            ThreadPool.QueueUserWorkItem(o =>
            {
                var po = BrokerCEDAServer.Instance.UpdateSystemParam(CurrentSystemParamter);
                if (po != null && "0000".Equals(po.Code))
                {
                    CurrentSystemParamter.PriceShow = priceShow;
                }
            });
        }

        /// <summary>
        /// Handles the 1 event of the rbTwoCol_Checked control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void rbTwoCol_Checked(object sender, RoutedEventArgs e)
        {
            if (IsInit) return;
            // Unchecks the one-column and four-column radios in the same way as rbNotShow_Checked,
            // then applies the two-column design and stores "2".
            rbFourCol.IsChecked = rbNotShow.IsChecked =  !rbTwoCol.IsChecked;
            if (rbTwoCol.IsChecked == true)
            {
                DesignHandler.Instance.setDesign(DisplayModel.DESIGN_TWO_COL);
                savePriceShow("2");
            }
        }

        /// <summary>
        /// Handles the 1 event of the rbFourCol_Checked control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void rbFourCol_Checked(object sender, RoutedEventArgs e)
        {
            if (IsInit) return;
            // Unchecks the other two radios, then applies the four-column design and stores "3".
            rbNotShow.IsChecked = rbTwoCol.IsChecked = !rbFourCol.IsChecked;
            if (rbFourCol.IsChecked == true)
            {
                DesignHandler.Instance.setDesign(DisplayModel.DESIGN_FOUR_COL);
                savePriceShow("3");
            }
        }

        /// <summary>
        /// Handles the 1 event of the btnCloseWin control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void btnCloseWin_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Handles the 1 event of the tbReciveName_TextChanged control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="TextChangedEventArgs" /> instance containing the event data.</param>
        private void tbReciveName_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Returns unless the change came from typing. Single quotes are stripped from the
            // search text before it goes to CRMService.
            if (!TextChangeFlag)
            {
                return;
            }
            if (!string.IsNullOrEmpty(tbReciveName.Text))
            {
                var lookingName = tbReciveName.Text.Replace("'", "");
                popReciveName.IsOpen = true;

                // The result becomes the grid's DataContext. dgRecive_MouseUp reads the selected
                // rows as DataRowView with Account and AccountName columns. Selecting row 0 means
                // pressing Enter adds the top match without any arrow keys.
                dgRecive.DataContext = CRMService.Instance.GetBroker(lookingName, "", 20);
                dgRecive.SelectedIndex = 0;
            }
            else
            {
                popReciveName.IsOpen = false;
            }
        }

        /// <summary>
        /// Handles the 1 event of the tbName_TextChanged control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="TextChangedEventArgs" /> instance containing the event data.</param>
        private void tbName_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Searches only while an account is selected in lbRecive, and passes that account's
            // Name as the second argument to GetBroker. With text but no selected account, the
            // handler returns before opening the popup.
            if (!TextChangeFlag)
            {
                return;
            }
            var userCheckUI = lbRecive.SelectedItem as UserCheckUI;
            if (!string.IsNullOrEmpty(tbName.Text))
            {
                if (userCheckUI == null)
                {
                    return;
                }
                var lookingName = tbName.Text.Replace("'", "");
                popName.IsOpen = true;
                dgResult.DataContext = CRMService.Instance.GetBroker(lookingName, userCheckUI.getAccountInfo().Name,
                    20);
                dgResult.SelectedIndex = 0;
            }
            else
            {
                popName.IsOpen = false;
            }
        }

        /// <summary>
        /// Handles the 1 event of the popReciveName_LostFocus control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void popReciveName_LostFocus(object sender, RoutedEventArgs e)
        {
            // The popup closes on focus loss only when the box is empty, so pending results stay
            // open while a search term remains.
            if (string.IsNullOrEmpty(tbReciveName.Text))
            {
                popReciveName.IsOpen = false;
            }
        }

        /// <summary>
        /// Handles the 1 event of the popName_LostFocus control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void popName_LostFocus(object sender, RoutedEventArgs e)
        {
            // Closes the designated-user popup only when tbName is empty, as
            // popReciveName_LostFocus does for its box.
            if (string.IsNullOrEmpty(tbName.Text))
            {
                popName.IsOpen = false;
            }
        }

        /// <summary>
        /// Handles the 1 event of the UserCheckUI_OnDelete control.
        /// </summary>
        /// <param name="userCheckUI">The user check UI.</param>
        private void UserCheckUI_OnDelete(UserCheckUI userCheckUI)
        {
            // Handles deletes from lbName, the designated users of the selected account. After
            // removal, save rebuilds that account's Users list from what remains in lbName. The
            // handler detaches itself so the removed control no longer holds a reference to this
            // window.
            lbName.Items.Remove(userCheckUI);
            userCheckUI.OnDelete -= UserCheckUI_OnDelete;
            save();
        }


        /// <summary>
        /// Saves this instance.
        /// </summary>
        private void save()
        {
            // Requires a selected category. Index 0 matches no case below, so an empty
            // SystemParameter is still sent and nothing is copied back.
            if (listBox.SelectedIndex == -1) return;
            if (CurrentSystemParamter == null)
            {
                return;
            }
            var position = 0;
            // A fresh parameter object carries only the list of the selected category, so the
            // request changes that list alone.
            var sp = new SystemParameter();
            switch (listBox.SelectedIndex)
            {
                // Case 1 uses a pattern test and skips items that are not UserCheckUI. Cases 2, 3
                // and 6 cast every item, which holds because every item this class adds to
                // lbRecive is a UserCheckUI.
                case 1:
                    sp.OpenCloses = new List<AccountInfo>();
                    foreach (var dr in lbRecive.Items)
                    {
                        if (dr is UserCheckUI ucUI)
                        {
                            sp.OpenCloses.Add(ucUI.getAccountInfo());
                        }
                    }
                    // position is captured by the background callback below, so it knows which
                    // list to copy into the shared object after the reply.
                    position = 1;
                    break;
                case 2:
                    sp.BridgePermissions = new List<AccountInfo>();
                    foreach (UserCheckUI dr in lbRecive.Items)
                    {
                        sp.BridgePermissions.Add(dr.getAccountInfo());
                    }
                    position = 2;
                    break;
                case 3:
                    sp.OtherBridgePermissions = new List<AccountInfo>();
                    foreach (UserCheckUI dr in lbRecive.Items)
                    {
                        sp.OtherBridgePermissions.Add(dr.getAccountInfo());
                    }
                    position = 3;
                    break;
                case 4:
                    SetQueryOrders(sp);
                    position = 4;
                    break;
                case 5:
                    SetUpdateOrders(sp);
                    position = 5;
                    break;
                case 6:
                    sp.Settings = new List<AccountInfo>();
                    foreach (UserCheckUI dr in lbRecive.Items)
                    {
                        sp.Settings.Add(dr.getAccountInfo());
                    }
                    position = 6;
                    break;

            }
            // Runs off the UI thread. Only a reply with code "0000" replaces the matching list on
            // CurrentSystemParamter. On a null or failed reply the shared object keeps its old
            // list while lbRecive already shows the change.
            ThreadPool.QueueUserWorkItem(o =>
            {
                var po = BrokerCEDAServer.Instance.UpdateSystemParam(sp);
                if (po != null && "0000".Equals(po.Code))
                {
                    if (position == 1)
                    {
                        CurrentSystemParamter.OpenCloses = sp.OpenCloses;
                    }
                    else if (position == 2)
                    {
                        CurrentSystemParamter.BridgePermissions = sp.BridgePermissions;
                    }
                    else if (position == 3)
                    {
                        CurrentSystemParamter.OtherBridgePermissions = sp.OtherBridgePermissions;
                    }
                    else if (position == 4)
                    {
                        CurrentSystemParamter.QueryOrders = sp.QueryOrders;
                    }
                    else if (position == 5)
                    {
                        CurrentSystemParamter.UpdateOrders = sp.UpdateOrders;
                    }
                    else if (position == 6)
                    {
                        CurrentSystemParamter.Settings = sp.Settings;
                    }
                }
            });
        }
        /// <summary>
        /// Starts from the same List instance held by CurrentSystemParamter.QueryOrders, so the
        /// adds and removes below change the shared list before the server replies. An account
        /// matches when both userName and Name are equal. Example: lbRecive {A,B}, stored {A,C}, B
        /// selected, lbName {x,y}: B is added with Users {x,y}, then C is removed, giving {A,B}.
        /// </summary>
        private void SetQueryOrders(SystemParameter sp)
        {
            sp.QueryOrders = CurrentSystemParamter.QueryOrders;
            // A null stored list is replaced with a new list that is not attached to
            // CurrentSystemParamter until a successful reply copies it there.
            if (sp.QueryOrders == null)
            {
                sp.QueryOrders = new List<AccountInfo>();
            }
            foreach (UserCheckUI dr in lbRecive.Items)
            {
                var flag = false;
                foreach (var crDr in sp.QueryOrders)
                {
                    if (crDr.userName.Equals(dr.getAccountInfo().userName) && crDr.Name.Equals(dr.getAccountInfo().Name))
                    {
                        flag = true;
                        // Only the account selected in lbRecive has its Users rebuilt from lbName;
                        // the other accounts keep their stored Users. The rebuild skips any
                        // userName already added.
                        if (lbRecive.SelectedItem == dr)
                        {
                            crDr.Users = new List<AccountInfo>();
                            foreach (UserCheckUI ucUI in lbName.Items)
                            {
                                if (!crDr.Users.Any(a => a.userName == ucUI.getAccountInfo().userName))
                                {
                                    crDr.Users.Add(ucUI.getAccountInfo());
                                }
                            }
                        }
                    }
                }
                // An lbRecive account with no stored entry is appended. It gets a Users list only
                // if it is the selected account.
                if (!flag)
                {
                    var accountInfo = dr.getAccountInfo();
                    sp.QueryOrders.Add(accountInfo);
                    if (lbRecive.SelectedItem == dr)
                    {
                        accountInfo.Users = new List<AccountInfo>();
                        foreach (UserCheckUI ucUI in lbName.Items)
                        {
                            if (!accountInfo.Users.Any(a => a.userName == ucUI.getAccountInfo().userName))
                            {
                                accountInfo.Users.Add(ucUI.getAccountInfo());
                            }
                        }
                    }
                }
            }
            // Entries whose account is no longer in lbRecive are gathered first and removed
            // afterwards. Removing them inside the foreach over the same list would throw
            // InvalidOperationException.
            var removeDrs = new List<AccountInfo>();
            foreach (var crDr in sp.QueryOrders)
            {
                var flag = false;
                foreach (UserCheckUI dr in lbRecive.Items)
                {
                    if (crDr.userName.Equals(dr.getAccountInfo().userName) && crDr.Name.Equals(dr.getAccountInfo().Name))
                    {
                        flag = true;
                        break;
                    }
                }
                if (!flag)
                {
                    removeDrs.Add(crDr);
                }
            }
            foreach (var removeDr in removeDrs)
            {
                sp.QueryOrders.Remove(removeDr);
            }
        }
        /// <summary>
        /// Follows the same merge-then-prune steps as SetQueryOrders, applied to UpdateOrders. The
        /// one difference is that Users is copied from lbName without the userName check, so
        /// duplicates in lbName are kept here.
        /// </summary>
        private void SetUpdateOrders(SystemParameter sp)
        {
            sp.UpdateOrders = CurrentSystemParamter.UpdateOrders;
            if (sp.UpdateOrders == null)
            {
                sp.UpdateOrders = new List<AccountInfo>();
            }
            foreach (UserCheckUI dr in lbRecive.Items)
            {
                var flag = false;
                foreach (var crDr in sp.UpdateOrders)
                {
                    if (crDr.userName.Equals(dr.getAccountInfo().userName) && crDr.Name.Equals(dr.getAccountInfo().Name))
                    {
                        flag = true;
                        if (lbRecive.SelectedItem == dr)
                        {
                            // Replaces the selected account's Users with every lbName entry in
                            // order.
                            crDr.Users = new List<AccountInfo>();
                            foreach (UserCheckUI ucUI in lbName.Items)
                            {
                                crDr.Users.Add(ucUI.getAccountInfo());
                            }
                        }
                    }
                }
                if (!flag)
                {
                    var accountInfo = dr.getAccountInfo();
                    sp.UpdateOrders.Add(accountInfo);
                    if (lbRecive.SelectedItem == dr)
                    {
                        accountInfo.Users = new List<AccountInfo>();
                        foreach (UserCheckUI ucUI in lbName.Items)
                        {
                            accountInfo.Users.Add(ucUI.getAccountInfo());
                        }
                    }
                }
            }
            // Collects first and removes afterwards, for the same reason as in SetQueryOrders.
            var removeDrs = new List<AccountInfo>();
            foreach (var crDr in sp.UpdateOrders)
            {
                var flag = false;
                foreach (UserCheckUI dr in lbRecive.Items)
                {
                    if (crDr.userName.Equals(dr.getAccountInfo().userName) && crDr.Name.Equals(dr.getAccountInfo().Name))
                    {
                        flag = true;
                        break;
                    }
                }
                if (!flag)
                {
                    removeDrs.Add(crDr);
                }
            }
            foreach (var removeDr in removeDrs)
            {
                sp.UpdateOrders.Remove(removeDr);
            }
        }

        /// <summary>
        /// Handles the 1 event of the UserCheckUI_OnDelete1 control.
        /// </summary>
        /// <param name="obj">The object.</param>
        private void UserCheckUI_OnDelete1(UserCheckUI obj)
        {
            // Handles deletes from lbRecive. In category 6, the Settings list that decides who
            // sees the administrative sections in Loaded, the last account cannot be removed. A
            // warning window opens and the item stays.
            if (listBox.SelectedIndex == 6 && lbRecive.Items.Count <= 1)
            {
                var infoGui = new SysWarnGUI();
                infoGui.setWarnMsg("不能全部删除");
                infoGui.Show();
                return;
            }
            // The item is removed, its handler detached, and the category list saved again.
            lbRecive.Items.Remove(obj);
            obj.OnDelete -= UserCheckUI_OnDelete1;

            save();
        }

        /// <summary>
        /// Handles the KeyDown event of the tbReciveName control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="KeyEventArgs" /> instance containing the event data.</param>
        private void tbReciveName_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter commits the highlighted popup row by calling the mouse-up handler directly;
            // that handler never reads its arguments, so null is passed. Handled stays false so
            // the key keeps routing.
            if (e.Key == Key.Return)
            {
                e.Handled = false;
                dgRecive_MouseUp(null, null);

            }
        }

        /// <summary>
        /// Handles the PreviewKeyDown event of the tbReciveName control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="KeyEventArgs" /> instance containing the event data.</param>
        private void tbReciveName_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Handled in the preview phase so that Up and Down move the popup selection even while
            // focus stays in the text box. The index is kept between 0 and Count-1. From -1, Down
            // goes to 0. ScrollIntoView keeps the new row visible.
            if (e.Key == Key.Up)
            {
                if (dgRecive.SelectedIndex > 0)
                {
                    dgRecive.SelectedIndex--;
                }
                dgRecive.ScrollIntoView(dgRecive.SelectedItem);
            }
            else if (e.Key == Key.Down)
            {
                if (dgRecive.SelectedIndex < dgRecive.Items.Count - 1)
                {
                    dgRecive.SelectedIndex++;
                }
                dgRecive.ScrollIntoView(dgRecive.SelectedItem);
            }
        }

        /// <summary>
        /// Handles the PreviewKeyDown event of the tbName control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="KeyEventArgs" /> instance containing the event data.</param>
        private void tbName_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Moves the selection in the designated-user results grid with the same arrow-key
            // rules as tbReciveName_PreviewKeyDown.
            if (e.Key == Key.Up)
            {
                if (dgResult.SelectedIndex > 0)
                {
                    dgResult.SelectedIndex--;
                }
                dgResult.ScrollIntoView(dgResult.SelectedItem);
            }
            else if (e.Key == Key.Down)
            {
                if (dgResult.SelectedIndex < dgResult.Items.Count - 1)
                {
                    dgResult.SelectedIndex++;
                }
                dgResult.ScrollIntoView(dgResult.SelectedItem);
            }
        }

        /// <summary>
        /// Handles the KeyDown event of the tbName control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="KeyEventArgs" /> instance containing the event data.</param>
        private void tbName_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter adds the highlighted designated-user row through dgResult_MouseUp, as
            // tbReciveName_KeyDown does for accounts.
            if (e.Key == Key.Return)
            {
                e.Handled = false;
                dgResult_MouseUp(null, null);
            }
        }

        /// <summary>
        /// Handles the SelectionChanged event of the listBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="SelectionChangedEventArgs" /> instance containing the event data.</param>
        private void listBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Both search boxes are cleared when the category changes. Categories 1, 2, 3 and 6
            // are flat account lists, so the designated-user panel is shown only for 4 and 5.
            tbName.Text = tbReciveName.Text = string.Empty;
            if (listBox.SelectedIndex == 6 || listBox.SelectedIndex == 1 || listBox.SelectedIndex == 2 || listBox.SelectedIndex == 3)
            {
                spName.Visibility = Visibility.Collapsed;
            }
            else
            {
                spName.Visibility = Visibility.Visible;
            }

            // Handlers are detached before Clear so the discarded UserCheckUI controls do not keep
            // this window reachable through their events.
            foreach (var ucUI in lbRecive.Items)
            {
                ((UserCheckUI)ucUI).OnDelete -= UserCheckUI_OnDelete1;
            }
            lbRecive.Items.Clear();
            // Each case rebuilds lbRecive from the matching list on CurrentSystemParamter. A null
            // list, index 0 or index -1 leaves lbRecive empty.
            switch (listBox.SelectedIndex)
            {
                case 1:
                    {
                        if (CurrentSystemParamter.OpenCloses != null)
                        {
                            foreach (var ai in CurrentSystemParamter.OpenCloses)
                            {
                                lbRecive.Items.Add(createUserCheckUI(ai, true));
                            }
                        }
                    }
                    break;
                case 2:
                    {
                        if (CurrentSystemParamter.BridgePermissions != null)
                        {
                            foreach (var ai in CurrentSystemParamter.BridgePermissions)
                            {
                                lbRecive.Items.Add(createUserCheckUI(ai, true));
                            }
                        }
                    }
                    break;
                case 3:
                    {
                        if (CurrentSystemParamter.OtherBridgePermissions != null)
                        {
                            foreach (var ai in CurrentSystemParamter.OtherBridgePermissions)
                            {
                                lbRecive.Items.Add(createUserCheckUI(ai, true));
                            }
                        }
                    }
                    break;
                case 4:
                    {
                        if (CurrentSystemParamter.QueryOrders != null)
                        {
                            foreach (var ai in CurrentSystemParamter.QueryOrders)
                            {
                                lbRecive.Items.Add(createUserCheckUI(ai, true));
                            }
                        }
                    }
                    break;
                case 5:
                    {
                        if (CurrentSystemParamter.UpdateOrders != null)
                        {
                            foreach (var ai in CurrentSystemParamter.UpdateOrders)
                            {
                                lbRecive.Items.Add(createUserCheckUI(ai, true));
                            }
                        }
                    }
                    break;
                case 6:
                    {
                        if (CurrentSystemParamter.Settings != null)
                        {
                            foreach (var ai in CurrentSystemParamter.Settings)
                            {

                                lbRecive.Items.Add(createUserCheckUI(ai, true));
                            }
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// isRecive chooses the delete handler. Category-list items get UserCheckUI_OnDelete1,
        /// which keeps the guard on the last Settings entry; designated-user items get
        /// UserCheckUI_OnDelete. The handler is attached before setData, and the negative left
        /// margin is the same one the manual builders in the MouseUp handlers use.
        /// </summary>
        private UserCheckUI createUserCheckUI(AccountInfo ai, bool isRecive)
        {
            var ucUI = new UserCheckUI();
            ucUI.Margin = new Thickness(-6, 0, 0, 0);
            if (isRecive)
            {
                ucUI.OnDelete += UserCheckUI_OnDelete1;
            }
            else
            {
                ucUI.OnDelete += UserCheckUI_OnDelete;
            }
            ucUI.setData(ai);
            return ucUI;
        }

        /// <summary>
        /// Handles the SelectionChanged event of the lbRecive control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="SelectionChangedEventArgs" /> instance containing the event data.</param>
        private void lbRecive_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only categories 4 and 5 have designated users, so selection changes in the other
            // categories leave lbName alone.
            if (listBox.SelectedIndex == 6 || listBox.SelectedIndex == 1 || listBox.SelectedIndex == 2 || listBox.SelectedIndex == 3)
            {
                return;
            }
            // Detaches the designated-user delete handlers, then clears lbName before loading the
            // new account's users.
            foreach (var ucUI in lbName.Items)
            {
                ((UserCheckUI)ucUI).OnDelete -= UserCheckUI_OnDelete;
            }
            lbName.Items.Clear();
            var uc = lbRecive.SelectedItem as UserCheckUI;
            if (uc != null)
            {
                if (listBox.SelectedIndex == 4)
                {
                    // Looks up the stored entry by Name only and uses the first match, while save
                    // matches on both Name and userName. Users are shown once per userName, so
                    // stored Users {x,x,y} show x and y.
                    var crDrs = CurrentSystemParamter.QueryOrders.Where(a => a.Name == uc.getAccountInfo().Name).ToList();
                    if (crDrs != null && crDrs.Count > 0 && crDrs[0].Users != null && crDrs[0].Users.Count > 0)
                    {
                        var list = new List<AccountInfo>();
                        foreach (var ai in crDrs[0].Users)
                        {
                            if (!list.Any(a => a.userName == ai.userName))
                            {
                                list.Add(ai);
                                lbName.Items.Add(createUserCheckUI(ai, false));
                            }
                        }
                    }
                }
                else if (listBox.SelectedIndex == 5)
                {
                    // Loads from UpdateOrders with the same Name-only lookup and de-duplication as
                    // the category 4 branch.
                    var crDrs = CurrentSystemParamter.UpdateOrders.Where(a => a.Name == uc.getAccountInfo().Name).ToList();
                    if (crDrs != null && crDrs.Count > 0 && crDrs[0].Users != null && crDrs[0].Users.Count > 0)
                    {
                        var list = new List<AccountInfo>();
                        foreach (var ai in crDrs[0].Users)
                        {
                            if (!list.Any(a => a.userName == ai.userName))
                            {
                                list.Add(ai);
                                lbName.Items.Add(createUserCheckUI(ai, false));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles the 1 event of the tbTraderAInfoChange_PreviewTextInput control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="TextCompositionEventArgs" /> instance containing the event data.</param>
        private void tbTraderAInfoChange_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Typed input sets the flag that lets the TextChanged handlers run a search.
            TextChangeFlag = true;
        }

        /// <summary>
        /// Handles the 1 event of the tbTraderAInfoChange_PreviewTextInputUpdate control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="TextCompositionEventArgs" /> instance containing the event data.</param>
        private void tbTraderAInfoChange_PreviewTextInputUpdate(object sender, TextCompositionEventArgs e)
        {
            // Clears the flag, so later TextChanged events skip the search until text is typed
            // again.
            TextChangeFlag = false;
        }

        /// <summary>
        /// 热键设置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tbTknKey_KeyDown(object sender, KeyEventArgs e)
        {
            // Builds a text combination such as "CTRL + K" one key press at a time. Each modifier
            // is appended once by name, and a repeat of it returns early. Any other key is
            // appended as Key.ToString() unless it already appears among the '+'-separated parts.
            // Nothing is ever removed from the text.
            TextBox tbTknKeyText = sender as TextBox;
            string text = tbTknKeyText.Text;
            if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl)
            {
                Console.WriteLine(e.Key);
                if (!text.Contains("CTRL"))
                {
                    text = text + " + " + "CTRL";
                }
                else
                {
                    return;
                }
            }
            else if (e.Key == Key.LeftAlt || e.Key == Key.RightAlt)
            {
                Console.WriteLine(e.Key);
                if (!text.Contains("ALT"))
                {
                    text = text + " + " + "ALT";
                }
                else
                {
                    return;
                }
            }
            else if (e.Key == Key.LeftShift || e.Key == Key.RightShift)
            {
                Console.WriteLine(e.Key);
                if (!text.Contains("SHIFT"))
                {
                    text = text + " + " + "SHIFT";
                }
                else
                {
                    return;
                }
            }
            else if (e.Key == Key.LWin || e.Key == Key.RWin)
            {
                Console.WriteLine(e.Key);
                if (!text.Contains("WIN"))
                {
                    text = text + " + " + "WIN";
                }
                else
                {
                    return;
                }
            }
            else
            {
                Console.WriteLine(e.Key);
                // Splitting on '+' and trimming each part detects a repeated key. With "CTRL + K",
                // pressing K again finds "K" and returns.
                string[] arr = text.Split(new string[] { "+" }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var item in arr)
                {
                    if (item.Trim().Equals(e.Key.ToString()))
                    {
                        return;
                    }
                }
                text = text + " + " + e.Key.ToString();
            }
            // The first key leaves a leading " + ": "" becomes " + CTRL", which is cut to "CTRL".
            // The caret then moves to the end of the text.
            if (text.StartsWith(" + "))
            {
                tbTknKeyText.Text = (text).Substring(3);
            }
            else
            {
                tbTknKeyText.Text = text;
            }
            tbTknKeyText.SelectionStart = tbTknKeyText.Text.Length;



        }

        /// <summary>
        /// 热键设置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tbGvnKey_KeyDown(object sender, KeyEventArgs e)
        {

        }

        /// <summary>
        /// 热键设置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tbTknKey_LostFocus(object sender, RoutedEventArgs e)
        {

            // Runs on every focus loss, even when nothing changed, and rewrites the whole HotKey
            // string from all four boxes.
            SystemParameter para = new SystemParameter();
            // Writes the same '|' form as SetHotKey, keeping the offline and pricing keys and
            // adding GVN and TKN entries that GetSysHotKey(tag) can read by tag.
            para.HotKey = string.Format("{0},{1}:{2}|{3}:{4}|GVN:{5}|TKN:{6}", LocalEnv.UserInfo.UserName,
                SystemParamHandler.OffLineTag, tbOffLineTransaction.Text.Trim(),
                SystemParamHandler.PricingTabTag, tbPricingTabTransaction.Text.Trim(),
                tbGvnKey.Text, tbTknKey.Text);
            // Example: user u1 with offline key F5, pricing key Tab, GVN "CTRL + G" and TKN "CTRL
            // + K" gives "u1,<offline tag>:F5|<pricing tag>:Tab|GVN:CTRL + G|TKN:CTRL + K". The
            // GVN and TKN texts are not trimmed. The shared object is updated first and the server
            // reply is ignored.
            CurrentSystemParamter.HotKey = para.HotKey;
            ThreadPool.QueueUserWorkItem(o =>
            {
                BrokerCEDAServer.Instance.UpdateSystemParam(para);
            });

        }

        /// <summary>
        /// Handles the Checked event of the cbShortName control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void cbShortName_Checked(object sender, RoutedEventArgs e)
        {
            // Both Checked and Unchecked go to the same routine, which reads the current IsChecked
            // value, so one path covers both directions.
            SetShortName(ParamterType.WithShortName);
        }

        /// <summary>
        /// Handles the Unchecked event of the cbShortName control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void cbShortName_Unchecked(object sender, RoutedEventArgs e)
        {
            SetShortName(ParamterType.WithShortName);
        }

        /// <summary>
        /// Handles the Checked event of the cbTenor control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void cbTenor_Checked(object sender, RoutedEventArgs e)
        {
            // Both directions of cbTenor call setTenor, which reads the current state of the box.
            setTenor();
        }

        /// <summary>
        /// Handles the Unchecked event of the cbTenor control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void cbTenor_Unchecked(object sender, RoutedEventArgs e)
        {
            setTenor();
        }

        /// <summary>
        /// Sets the name of the short.
        /// </summary>
        /// <param name="paramterType">Type of the paramter.</param>
        private void SetShortName(ParamterType paramterType)
        {
            // IsInit keeps Loaded's initial IsChecked assignment from being sent back.
            if (IsInit)
            {
                return;
            }
            // Only the field for the given type is set. The LGB option goes into ClientAppSettings
            // under "withshortnamelgb", the key Loaded reads with AppSettingIsTrue. The request
            // goes through SystemParamHandler, and this routine does not touch
            // CurrentSystemParamter.
            var sp = new SystemParameter();
            switch (paramterType)
            {
                case ParamterType.WithShortName:
                    sp.formatShortNameCheck = cbShortName.IsChecked.Value ? "true" : "false";
                    break;
                case ParamterType.WithShortNameLGB:
                    sp.ClientAppSettings["withshortnamelgb"] = cbLGBShortName.IsChecked.Value ? "true" : "false";
                    break;
            }

            ThreadPool.QueueUserWorkItem(o =>
            {
                SystemParamHandler.Instance.UpdateSystemParameter(sp);
            });
        }

        /// <summary>
        /// Only WithResidualQuantity is handled; it writes "withbalanceinfo", which Loaded reads
        /// back. Any other type falls through and sends an empty SystemParameter.
        /// </summary>
        private void SetSysParms(ParamterType paramterType)
        {
            if (IsInit)
            {
                return;
            }
            var sp = new SystemParameter();

            switch (paramterType)
            {
                case ParamterType.WithResidualQuantity:
                    sp.ClientAppSettings["withbalanceinfo"] = cb_withQty.IsChecked.Value ? "true" : "false";
                    break;
            }

            ThreadPool.QueueUserWorkItem(o =>
            {
                SystemParamHandler.Instance.UpdateSystemParameter(sp);
            });
        }

        /// <summary>
        /// 缓存Tenor设置
        /// </summary>
        private void setTenor()
        {
            // Sends only formatTenorCheck as "true" or "false", off the UI thread.
            if (IsInit)
            {
                return;
            }
            var sp = new SystemParameter();
            sp.formatTenorCheck = cbTenor.IsChecked.Value ? "true" : "false";
            ThreadPool.QueueUserWorkItem(o =>
            {
                SystemParamHandler.Instance.UpdateSystemParameter(sp);
            });
        }


        /// <summary>
        /// 热键设置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tbOffLineTransaction_KeyDown(object sender, KeyEventArgs e)
        {
            // Accepts only F1 to F12 and Enter, testing the range by enum order, which works
            // because F1 to F12 are consecutive Key values. F10 arrives as Key.System, so it is
            // recognised through SystemKey and marked handled so the system does not act on it.
            // Other keys return here, and KeyUp clears the box.
            TextBox tbOffLineTextTrans = sender as TextBox;
            var isEnter = e.Key == Key.Return;
            string transKey = e.Key.ToString();
            if ((e.Key < Key.F1 || e.Key > Key.F12) && !isEnter)
            {
                if (e.Key == Key.System && e.SystemKey == Key.F10)
                {

                    transKey = e.SystemKey.ToString();
                    e.Handled = true;
                }
                else
                {
                    return;
                }
            }

            // Enter saves only when the text is one of SystemParamHandler.OffLineKeys; otherwise
            // the box is cleared. Example: with "F5" allowed and "F3" stored, Enter calls
            // SetHotKey; if "F5" is already stored, nothing is sent. Focus then moves to txtVis.
            if (isEnter)
            {
                if (!SystemParamHandler.OffLineKeys.Contains(tbOffLineTransaction.Text))
                {
                    tbOffLineTextTrans.Clear();
                    tbOffLineTextTrans.SelectionStart = tbOffLineTextTrans.Text.Length;
                }
                else
                {
                    string hotKeys = GetSysHotKey(SystemParamHandler.OffLineTag);
                    if (!string.IsNullOrWhiteSpace(hotKeys))
                    {
                        if (hotKeys != tbOffLineTransaction.Text.Trim())
                        {
                            SetHotKey();
                        }
                    }
                    else
                    {
                        SetHotKey();
                    }
                }

                txtVis.Focus();
            }
            else
            {
                // A non-Enter accepted key replaces the whole text with its name, for example
                // "F5", so the box always holds a single key.
                tbOffLineTextTrans.Text = transKey;

            }
            tbOffLineTextTrans.SelectionStart = tbOffLineTextTrans.Text.Length;
        }

        /// <summary>
        /// 热键设置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tbOffLineTransaction_KeyUp(object sender, KeyEventArgs e)
        {
            // On release of any key outside F1 to F12, Enter and system F10, the whole box is
            // cleared, including a key chosen earlier. No stray character stays in the box.
            TextBox tbOffLineTextTrans = sender as TextBox;
            var isEnter = e.Key == Key.Return;
            if ((e.Key < Key.F1 || e.Key > Key.F12) && !isEnter)
            {
                if (e.Key == Key.System && e.SystemKey == Key.F10)
                {

                }
                else
                {
                    tbOffLineTextTrans.Clear();
                    tbOffLineTextTrans.SelectionStart = tbOffLineTextTrans.Text.Length;
                }
            }

        }

        /// <summary>
        /// 热键设置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tbPricingTabTransaction_KeyDown(object sender, KeyEventArgs e)
        {
            // Accepts only Shift, Ctrl, Tab and Space. The box is set to the key name, such as
            // "Tab" or "LeftCtrl", and the event is handled so Tab does not move focus and Space
            // is not typed. Any other key except Enter returns.
            TextBox tbOffLineTextTrans = sender as TextBox;
            var isEnter = e.Key == Key.Return;
            string transKey = e.Key.ToString();
            if (e.Key == Key.LeftShift || e.Key == Key.RightShift || e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl || e.Key == Key.Tab || e.Key == Key.Space)
            {
                tbOffLineTextTrans.Text = transKey;
                e.Handled = true;
            }
            else
            {
                if (!isEnter)
                {
                    return;
                }
            }

            // Enter validates against SystemParamHandler.PricingTabKeys and saves only when the
            // value differs from the stored one or nothing is stored. Focus then moves to txtVis.
            if (isEnter)
            {
                if (!SystemParamHandler.PricingTabKeys.Contains(tbPricingTabTransaction.Text))
                {
                    tbOffLineTextTrans.Clear();
                    tbOffLineTextTrans.SelectionStart = tbOffLineTextTrans.Text.Length;
                }
                else
                {
                    string hotKeys = GetSysHotKey(SystemParamHandler.PricingTabTag);
                    if (!string.IsNullOrWhiteSpace(hotKeys))
                    {
                        if (hotKeys != tbPricingTabTransaction.Text.Trim())
                        {
                            SetHotKey();
                        }
                    }
                    else
                    {
                        SetHotKey();
                    }
                }

                txtVis.Focus();
            }
            tbOffLineTextTrans.SelectionStart = tbOffLineTextTrans.Text.Length;
        }

        /// <summary>
        /// 热键设置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tbPricingTabTransaction_KeyUp(object sender, KeyEventArgs e)
        {
            // Releasing any key other than the accepted ones or Enter clears the box, as the
            // offline hotkey KeyUp does.
            TextBox tbOffLineTextTrans = sender as TextBox;
            var isEnter = e.Key == Key.Return;
            if (!(e.Key == Key.LeftShift || e.Key == Key.RightShift || e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl || e.Key == Key.Tab || e.Key == Key.Space))
            {
                if (!isEnter)
                {
                    tbOffLineTextTrans.Clear();
                    tbOffLineTextTrans.SelectionStart = tbOffLineTextTrans.Text.Length;
                }
            }
        }

        /// <summary>
        /// 设置热键
        /// </summary>
        private void SetHotKey()
        {
            var sp = new SystemParameter();
            sp.HotKey = LocalEnv.UserInfo.UserName + "," + SystemParamHandler.OffLineTag + ":" + tbOffLineTransaction.Text.Trim();
            // Always writes both the offline and pricing entries, so saving one key keeps the
            // other. The string replaces CurrentSystemParamter.HotKey as a whole, so GVN and TKN
            // entries from tbTknKey_LostFocus are no longer in it. The server reply is ignored.
            sp.HotKey = LocalEnv.UserInfo.UserName + "," + SystemParamHandler.OffLineTag + ":" + tbOffLineTransaction.Text.Trim() + "|" + SystemParamHandler.PricingTabTag + ":" + tbPricingTabTransaction.Text.Trim();
            CurrentSystemParamter.HotKey = sp.HotKey;
            ThreadPool.QueueUserWorkItem(o =>
            {
                BrokerCEDAServer.Instance.UpdateSystemParam(sp);
            });
        }

        /// <summary>
        /// Handles the 1 event of the dgRecive_MouseUp control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs" /> instance containing the event data.</param>
        private void dgRecive_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Also runs when Enter is pressed in tbReciveName, with null arguments. Column values
            // are read with ToString, so DBNull becomes "". Exceptions, such as a missing column,
            // are logged and not rethrown.
            try
            {
                var drv = dgRecive.SelectedItem as DataRowView;
                if (drv != null)
                {
                    var row = drv.Row;
                    var info = new AccountInfo();
                    info.userName = row["Account"]?.ToString() ?? "";
                    info.Name = row["AccountName"]?.ToString() ?? "";
                    // An account already in lbRecive, matched on both Name and userName, is logged
                    // and not added again. The search box is still cleared and save still runs.
                    var flag = false;
                    foreach (var tn in lbRecive.Items)
                    {
                        if (((UserCheckUI)tn).AccountInfo.Name.Equals(info.Name) &&
                            ((UserCheckUI)tn).AccountInfo.userName.Equals(info.userName))
                        {
                            LogHelper.Debug("Authorized person contain User:" + info.Name);
                            flag = true;
                            break;
                        }
                    }
                    if (!flag)
                    {
                        // Builds the same control that createUserCheckUI(info, true) would, with
                        // the delete handler that keeps the guard on the last Settings entry.
                        var ucIU = new UserCheckUI();
                        ucIU.Margin = new Thickness(-6, 0, 0, 0);
                        ucIU.OnDelete += UserCheckUI_OnDelete1;
                        ucIU.setData(info);
                        lbRecive.Items.Add(ucIU);
                    }
                    tbReciveName.Text = string.Empty;
                    popReciveName.IsOpen = false;
                    // Saves the whole category list, including the newly added account.
                    save();
                }

            }
            catch (Exception err)
            {
                LogHelper.Error(err);
            }
        }

        /// <summary>
        /// Handles the 1 event of the dgResult_MouseUp control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs" /> instance containing the event data.</param>
        private void dgResult_MouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Adds a designated user to lbName for the selected account. Duplicates are
                // detected on Name and userName, and save then rebuilds that account's Users list.
                var drv = dgResult.SelectedItem as DataRowView;
                if (drv != null)
                {
                    var row = drv.Row;
                    var info = new AccountInfo();
                    info.userName = row["Account"]?.ToString() ?? "";
                    info.Name = row["AccountName"]?.ToString() ?? "";
                    var flag = false;
                    foreach (var tn in lbName.Items)
                    {
                        if (((UserCheckUI)tn).AccountInfo.Name.Equals(info.Name) &&
                            ((UserCheckUI)tn).AccountInfo.userName.Equals(info.userName))
                        {
                            flag = true;
                            LogHelper.Debug("Designated person contain User:" + info.Name);
                            break;
                        }
                    }
                    if (!flag)
                    {
                        // Gets the designated-user delete handler, matching
                        // createUserCheckUI(info, false).
                        var ucIU = new UserCheckUI();
                        ucIU.Margin = new Thickness(-6, 0, 0, 0);
                        ucIU.OnDelete += UserCheckUI_OnDelete;
                        ucIU.setData(info);
                        lbName.Items.Add(ucIU);
                    }
                    tbName.Text = string.Empty;
                    popName.IsOpen = false;
                    save();
                }

            }
            catch (Exception err)
            {
                LogHelper.Error(err);
            }
        }

        /// <summary>
        /// 支付信息设置
        /// </summary>
        private void btn_PaymentSetup_Click(object sender, RoutedEventArgs e)
        {
            // Opens the window modally and returns only after the user closes it.
            var win = new OrganizationSet();
            win.ShowDialog();
        }

        /// <summary>
        /// 外发设置
        /// </summary>
        private void btn_OutgoingSetup_Click(object sender, RoutedEventArgs e)
        {
            // Opens the outgoing setup window as a modal dialog.
            var winS = new OutboundManagementWin();
            winS.ShowDialog();
        }

        /// <summary>
        /// On Enter, all four time boxes are checked together, not just the one that got the key.
        /// Hours must parse as 0 to 23 and minutes as 0 to 59, with at most two characters, so
        /// "007" fails even though 7 is in range. A failing box gets the error brush and a message
        /// in Tag; a passing box gets the normal brush and its value in Tag.
        /// </summary>
        private void tb_startHours_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Return)
            {
                return;
            }
            var flag = true;
            if (string.IsNullOrWhiteSpace(tb_startHours.Text.Trim()))
            {
                tb_startHours.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF144B"));
                tb_startHours.Tag = "小时格式错误";
                flag = false;
            }
            else
            {
                int hours;
                if (!int.TryParse(tb_startHours.Text.Trim(), out hours) || hours > 23 || hours < 0 || tb_startHours.Text.Trim().Length > 2)
                {
                    tb_startHours.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF144B"));
                    tb_startHours.Tag = "小时格式错误";
                    flag = false;
                }
                else
                {
                    tb_startHours.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#193D37"));
                    tb_startHours.Tag = tb_startHours.Text.Trim();
                }
            }

            if (string.IsNullOrWhiteSpace(tb_startMinute.Text.Trim()))
            {
                tb_startMinute.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF144B"));
                tb_startMinute.Tag = "分钟格式错误";
                flag = false;
            }
            else
            {
                int minute;
                if (!int.TryParse(tb_startMinute.Text.Trim(), out minute) || minute > 59 || minute < 0 || tb_startMinute.Text.Trim().Length > 2)
                {
                    tb_startMinute.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF144B"));
                    tb_startMinute.Tag = "分钟格式错误";
                    flag = false;
                }
                else
                {
                    tb_startMinute.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#193D37"));
                    tb_startMinute.Tag = tb_startMinute.Text.Trim();
                }
            }

            if (string.IsNullOrWhiteSpace(tb_endHours.Text.Trim()))
            {
                tb_endHours.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF144B"));
                tb_endHours.Tag = "小时格式错误";
                flag = false;
            }
            else
            {
                int hours;
                if (!int.TryParse(tb_endHours.Text.Trim(), out hours) || hours > 23 || hours < 0 || tb_endHours.Text.Trim().Length > 2)
                {
                    tb_endHours.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF144B"));
                    tb_endHours.Tag = "小时格式错误";
                    flag = false;
                }
                else
                {
                    tb_endHours.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#193D37"));
                    tb_endHours.Tag = tb_endHours.Text.Trim();
                }
            }

            if (string.IsNullOrWhiteSpace(tb_endMinute.Text.Trim()))
            {
                tb_endMinute.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF144B"));
                tb_endMinute.Tag = "分钟格式错误";
                flag = false;
            }
            else
            {
                int minute;
                if (!int.TryParse(tb_endMinute.Text.Trim(), out minute) || minute > 59 || minute < 0 || tb_endMinute.Text.Trim().Length > 2)
                {
                    tb_endMinute.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF144B"));
                    tb_endMinute.Tag = "分钟格式错误";
                    flag = false;
                }
                else
                {
                    tb_endMinute.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#193D37"));
                    tb_endMinute.Tag = tb_endMinute.Text.Trim();
                }
            }

            // Focus leaves the box before saving, so the brush and Tag updates show at once.
            txtVis.Focus();

            // The interval is built from the trimmed text without zero padding. For example, "8",
            // "5", "17" and "30" give "8:5-17:30", which Loaded splits back into the same four
            // strings.
            string autoOpenCloseInterval = $"{tb_startHours.Text.Trim()}:{tb_startMinute.Text.Trim()}-{tb_endHours.Text.Trim()}:{tb_endMinute.Text.Trim()}";
            // Four empty boxes mean the interval is cleared. This overrides the empty-box errors
            // set above, restores the normal brushes and stores "".
            if (string.IsNullOrWhiteSpace(tb_startHours.Text.Trim()) && string.IsNullOrWhiteSpace(tb_startMinute.Text.Trim())
                && string.IsNullOrWhiteSpace(tb_endHours.Text.Trim()) && string.IsNullOrWhiteSpace(tb_endMinute.Text.Trim()))
            {
                flag = true;
                tb_startHours.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#193D37"));
                tb_startHours.Tag = tb_startHours.Text.Trim();

                tb_startMinute.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#193D37"));
                tb_startMinute.Tag = tb_startMinute.Text.Trim();

                tb_endHours.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#193D37"));
                tb_endHours.Tag = tb_endHours.Text.Trim();

                tb_endMinute.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#193D37"));
                tb_endMinute.Tag = tb_endMinute.Text.Trim();
                autoOpenCloseInterval = "";
            }
            // If any box failed, nothing is stored or sent.
            if (!flag)
            {
                return;
            }
            // The shared object is updated before the request, and the server reply is not
            // checked.
            CurrentSystemParamter.AutoOpenCloseInterval = autoOpenCloseInterval;
            var sp = new SystemParameter();
            sp.AutoOpenCloseInterval = autoOpenCloseInterval;
            ThreadPool.QueueUserWorkItem(o =>
            {
                var po = BrokerCEDAServer.Instance.UpdateSystemParam(sp);
            });
            return;
        }

        /// <summary>
        /// Handles the send log click.
        /// </summary>
        private async void btn_SendLog_Click(object sender, RoutedEventArgs e)
        {
            // The button stays disabled while SendLogs runs on a thread-pool task and for two
            // seconds after. A send error is only logged. After each await the async handler
            // resumes on the UI thread, where setting IsEnabled is allowed.
            btn_SendLog.IsEnabled = false;
            await Task.Run(() =>
            {
                try
                {
                    FileHelper.SendLogs(20);
                }
                catch (Exception ex)
                {
                    LogHelper.Error("日志发送失败", ex);
                }
            });
            await Task.Delay(2000);
            btn_SendLog.IsEnabled = true;
        }

        /// <summary>
        /// Click fires only for user interaction, not for IsChecked set from code, so Loaded's
        /// assignment never reaches this handler; the IsInit test still applies. Only
        /// formatDebtTypeCheck is sent.
        /// </summary>
        private void cb_bondType_Click(object sender, RoutedEventArgs e)
        {
            if (IsInit)
            {
                return;
            }
            var sp = new SystemParameter();
            sp.formatDebtTypeCheck = cb_bondType.IsChecked.Value ? "true" : "false";
            ThreadPool.QueueUserWorkItem(o =>
            {
                SystemParamHandler.Instance.UpdateSystemParameter(sp);
            });
        }

        private void cbLGBShortName_Checked(object sender, RoutedEventArgs e)
        {
            // Checked and Unchecked both route to SetShortName with the LGB type, which reads the
            // current state.
            SetShortName(ParamterType.WithShortNameLGB);
        }

        private void cbLGBShortName_Unchecked(object sender, RoutedEventArgs e)
        {
            SetShortName(ParamterType.WithShortNameLGB);
        }

        private void cb_withQty_Click(object sender, RoutedEventArgs e)
        {
            // Sends the residual-quantity option through SetSysParms, which reads cb_withQty's
            // current state.
            SetSysParms(ParamterType.WithResidualQuantity);
        }

        private void btn_SendSetting_Click(object sender, RoutedEventArgs e)
        {
            
            // Opens the settings window modally.
            var instSettingWin = new InstSettingWin();
            instSettingWin.ShowDialog();
        }
    }
}
