/*
 * Edits credit groups, each a named list of banks, in a single-instance WPF window. The left list
 * shows the groups and the right list shows the banks of the selected group. Banks reach a group
 * in two ways: they can be picked in the bank selector, or the first column of an Excel sheet can
 * be imported and matched against the bank lookup. Edits go to a working copy (organizations),
 * kept beside a snapshot (saveOrganizations) taken at load or save; CompareOrganization decides
 * whether the two differ, and switching group, creating a group or closing offers to save before
 * the working copy is dropped. Saves, adds, renames and deletes are sent to BillOfferHandler, and
 * after Load groups are added to or removed from this window only when that handler raises
 * OnCreDitGrouping.
 */
using RALMETEC.Bill.Plugin.CommonControl;
using RALMETEC.Bill.Plugin.Enum;
using RALMETEC.Bill.Plugin.Model;
using RALMETEC.Bill.Plugin.Utils;
using RALMETEC.Frame.UI;
using RALMETEC.Frame.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RALMETEC.Bill.Plugin.Bill
{
    /// <summary>
    /// CreditGroupingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CreditGroupingWindow : Window
    {
        /// <summary>
        /// Set before a ConfirmWindow opens (Rename in btnEdit_Click, Add in btNewGroup_Click) and
        /// read in ConfirmWindow_OnReflush, so it must be assigned before the dialog is shown.
        /// </summary>
        private GreDitGroupEnum groupEnum;
        /// <summary>
        /// Holds the one open window; CreateInstrance hands it out and OnClosing clears it.
        /// </summary>
        private static CreditGroupingWindow creditGroupingWindow;
        /// <summary>
        /// Items source of boxGroupList; built in Load, after which only Instance_OnCreDitGrouping
        /// adds or removes groups.
        /// </summary>
        private ObservableCollection<CreDitGroupingModel> creDitGroupingModelList = new ObservableCollection<CreDitGroupingModel>();
        private CreDitGroupingModel previewCreDitGroupingModel = new CreDitGroupingModel();
        /// <summary>
        /// Bound to lborganList. Several methods replace this collection outright, so each
        /// replacement is followed by reassigning lborganList.ItemsSource.
        /// </summary>
        private ObservableCollection<OrganizationInfoModel> orgModel = new ObservableCollection<OrganizationInfoModel>();

        private ExcelHelper _excelHelper = ExcelHelper.Instance;
        private string excelName = "";

        /// <summary>
        /// Working copy of the selected group's banks, keyed by that group's GroupId; the bank
        /// selector, imports and bank deletions change it.
        /// </summary>
        private KeyValuePair<string, List<OrganizationInfoModel>> organizations;
        /// <summary>
        /// Snapshot taken when a group is loaded or saved, which CompareOrganization compares with
        /// organizations to detect unsaved edits. Both fields are always given separate List
        /// instances, so changing one never changes the other.
        /// </summary>
        private KeyValuePair<string, List<OrganizationInfoModel>> saveOrganizations;

        private int selectIdex = -1;

        private int importCount;

        private string groupName = string.Empty;
        public CreditGroupingWindow(List<CreDitGroupingModel> gList, CreDitGroupingModel creDitGroupingModel)
        {
            this.InitializeComponent();
            this.Load(gList, creDitGroupingModel);

            // SelectionChanged is subscribed only after Load has set the first selection, so that
            // selection does not raise the save prompt in BoxGroupList_SelectionChanged.
            this.boxGroupList.SelectionChanged += BoxGroupList_SelectionChanged;

            this.stBank.SelectBank += StBank_SelectBank;

            this.SetControlStatus();

            // Group changes made through the handler come back through this event; it is how this
            // window learns of adds, renames and deletes.
            BillOfferHandler.Instance.OnCreDitGrouping += Instance_OnCreDitGrouping;
        }
        /// <summary>
        /// Returns the open window if there is one. In that case the arguments are ignored and
        /// isNewWin is false, so the caller can tell whether it still has to show the window.
        /// </summary>
        public static CreditGroupingWindow CreateInstrance(List<CreDitGroupingModel> gList, CreDitGroupingModel creDitGroupingModel, out bool isNewWin)
        {
            isNewWin = false;
            if (creditGroupingWindow == null)
            {
                creditGroupingWindow = new CreditGroupingWindow(gList, creDitGroupingModel);
                isNewWin = true;
            }
            else
            {
                isNewWin = false;
            }

            return creditGroupingWindow;
        }

        /// <summary>
        /// Copies gList into the bound collection, then selects the group whose GroupId matches
        /// creDitGroupingModel or, when that is null, the first group. The selected group's banks
        /// fill the display, the working copy and the snapshot. With no groups the selection is -1
        /// and the bank list stays empty.
        /// </summary>
        private void Load(List<CreDitGroupingModel> gList, CreDitGroupingModel creDitGroupingModel)
        {
            this.creDitGroupingModelList = new ObservableCollection<CreDitGroupingModel>(gList);
            CreDitGroupingModel selectGroup = null;
            // Items must be empty before ItemsSource is assigned, otherwise WPF throws.
            this.boxGroupList.Items.Clear();
            this.boxGroupList.ItemsSource = this.creDitGroupingModelList;
            //Select的时候判断，保证与分组管理主界面一致
            if (creDitGroupingModel != null)
            {
                if (this.creDitGroupingModelList.Count > 0)
                {
                    selectGroup = this.creDitGroupingModelList.Where(o => o.GroupId == creDitGroupingModel.GroupId).FirstOrDefault();
                    this.boxGroupList.SelectedItem = selectGroup;

                    // The preview shares the group's bank list object, unlike organizations and
                    // saveOrganizations, which get their own copies.
                    previewCreDitGroupingModel = new CreDitGroupingModel()
                    {
                        GroupId = selectGroup.GroupId,
                        GroupIndex = selectGroup.GroupIndex,
                        GroupName = selectGroup.GroupName,
                        OrganizationInfoList = selectGroup.OrganizationInfoList
                    };

                    // A null or empty bank list gives empty, separate working and snapshot lists,
                    // so CompareOrganization starts out reporting no change.
                    if (selectGroup.OrganizationInfoList != null && selectGroup.OrganizationInfoList.Count > 0)
                    {
                        this.orgModel = new ObservableCollection<OrganizationInfoModel>(selectGroup.OrganizationInfoList);

                        this.organizations = new KeyValuePair<string, List<OrganizationInfoModel>>(selectGroup.GroupId, new List<OrganizationInfoModel>(selectGroup.OrganizationInfoList));
                        this.saveOrganizations = new KeyValuePair<string, List<OrganizationInfoModel>>(selectGroup.GroupId, new List<OrganizationInfoModel>(selectGroup.OrganizationInfoList));
                    }
                    else
                    {
                        this.orgModel = new ObservableCollection<OrganizationInfoModel>();
                        this.organizations = new KeyValuePair<string, List<OrganizationInfoModel>>(selectGroup.GroupId, new List<OrganizationInfoModel>());
                        this.saveOrganizations = new KeyValuePair<string, List<OrganizationInfoModel>>(selectGroup.GroupId, new List<OrganizationInfoModel>());
                    }
                }
                else
                {
                    this.boxGroupList.SelectedIndex = -1;
                }
            }
            else
            {
                if (this.creDitGroupingModelList.Count > 0)
                {
                    this.boxGroupList.SelectedIndex = 0;
                    selectGroup = this.boxGroupList.SelectedItem as CreDitGroupingModel;
                    this.previewCreDitGroupingModel = new CreDitGroupingModel()
                    {
                        GroupId = selectGroup.GroupId,
                        GroupIndex = selectGroup.GroupIndex,
                        GroupName = selectGroup.GroupName,
                        OrganizationInfoList = selectGroup.OrganizationInfoList
                    };

                    // In this branch a null OrganizationInfoList is treated as an empty list.
                    this.orgModel = new ObservableCollection<OrganizationInfoModel>(selectGroup.OrganizationInfoList ?? new List<OrganizationInfoModel>());

                    this.organizations = new KeyValuePair<string, List<OrganizationInfoModel>>(selectGroup.GroupId, new List<OrganizationInfoModel>(selectGroup.OrganizationInfoList ?? new List<OrganizationInfoModel>()));
                    this.saveOrganizations = new KeyValuePair<string, List<OrganizationInfoModel>>(selectGroup.GroupId, new List<OrganizationInfoModel>(selectGroup.OrganizationInfoList ?? new List<OrganizationInfoModel>()));
                }
                else
                {
                    this.boxGroupList.SelectedIndex = -1;
                }
            }

            this.selectIdex = this.boxGroupList.SelectedIndex;

            this.lborganList.ItemsSource = this.orgModel;
        }

        /// <summary>
        /// Action "1" appends a new group with GroupIndex one past the current count (three groups
        /// gives index 4). Actions "2" and "4" copy the name and bank list onto the first group
        /// with the same GroupId, and "3" removes that group; any other code changes nothing but
        /// still refreshes. Changes run through Dispatcher.Invoke because the collection is bound
        /// to boxGroupList on the window's thread.
        /// </summary>
        private void Instance_OnCreDitGrouping(CreDitGroupingModel creDit)
        {
            if (creDit != null)
            {
                switch (creDit.Action)
                {
                    case "1":
                        this.Dispatcher.Invoke(() =>
                        {
                            creDit.GroupIndex = this.creDitGroupingModelList.Count + 1;
                            this.creDitGroupingModelList.Add(creDit);
                        });
                        break;
                    case "2":
                    case "4":
                        this.Dispatcher.Invoke(() =>
                        {
                            foreach (var item1 in this.creDitGroupingModelList)
                            {
                                if (item1.GroupId == creDit.GroupId)
                                {
                                    item1.GroupName = creDit.GroupName;
                                    item1.OrganizationInfoList = creDit.OrganizationInfoList;
                                    break;
                                }
                            }
                        });
                        break;
                    case "3":
                        this.Dispatcher.Invoke(() =>
                        {
                            // When no group matches, FirstOrDefault gives null and Remove finds
                            // nothing to take out.
                            this.creDitGroupingModelList.Remove(this.creDitGroupingModelList.Where(o => o.GroupId == creDit.GroupId).FirstOrDefault());
                        });
                        break;
                    default:
                        break;
                }
                // Runs for every non-null event, so the bank list and button states follow the
                // selection after the change; the working copy and snapshot are not touched here.
                this.Dispatcher.Invoke(() =>
                {
                    this.UpdateOrganList();
                    this.SetControlStatus();
                });
            }
        }

        /// <summary>
        /// Editing controls and file drop are enabled only while at least one group exists and one
        /// is selected. Separately, new groups are blocked at ten: with ten groups btNewGroup is
        /// disabled, with nine it is enabled.
        /// </summary>
        private void SetControlStatus()
        {
            if (this.creDitGroupingModelList == null || this.creDitGroupingModelList.Count == 0)
            {
                this.stBank.IsEnabled = false;
                this.btnImport.IsEnabled = false;

                this.btnCancel.IsEnabled = false;
                this.btnApply.IsEnabled = false;
                this.btnOk.IsEnabled = false;

                this.AllowDrop = false;

            }
            else
            {
                if (this.boxGroupList.SelectedIndex == -1)
                {
                    this.stBank.IsEnabled = false;
                    this.btnImport.IsEnabled = false;

                    this.btnCancel.IsEnabled = false;
                    this.btnApply.IsEnabled = false;
                    this.btnOk.IsEnabled = false;
                    this.AllowDrop = false;

                }
                else
                {
                    this.stBank.IsEnabled = true;
                    this.btnImport.IsEnabled = true;

                    this.btnCancel.IsEnabled = true;
                    this.btnApply.IsEnabled = true;
                    this.btnOk.IsEnabled = true;
                    this.AllowDrop = true;
                }
            }

            if (this.creDitGroupingModelList.Count >= 10)
            {
                this.btNewGroup.IsEnabled = false;
            }
            else
            {
                this.btNewGroup.IsEnabled = true;
            }
        }
        /// <summary>
        /// Refills orgModel in place from the selected group's stored list instead of replacing it,
        /// so lborganList keeps its ItemsSource; with no selection the list is just cleared.
        /// </summary>
        private void UpdateOrganList()
        {
            if (this.boxGroupList.SelectedIndex == -1)
            {
                this.orgModel.Clear();
            }
            else
            {
                if (this.boxGroupList.SelectedItem as CreDitGroupingModel is CreDitGroupingModel creDit)
                {
                    this.orgModel.Clear();
                    if (creDit.OrganizationInfoList != null && creDit.OrganizationInfoList.Count > 0)
                    {
                        foreach (var item in creDit.OrganizationInfoList)
                        {
                            this.orgModel.Add(item);
                        }

                    }
                }
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {

            // Clearing the static instance lets the next CreateInstrance call build a fresh
            // window.
            creditGroupingWindow = null;
        }

        /// <summary>
        /// Called by the confirm box's OnOk with the group held in its Data. Only the Del request
        /// is sent; the group leaves creDitGroupingModelList when the handler reports action "3".
        /// </summary>
        private void DeleteGroup(object creDitGroupingModel)
        {
            if (creDitGroupingModel == null)
            {
                return;
            }

            if (creDitGroupingModel is CreDitGroupingModel item)
            {
                BillOfferHandler.Instance.AddOrUpdate(item, GreDitGroupEnum.Del);

            }
        }

        /// <summary>
        /// Removes the bank from the display and the working copy but not from the snapshot, so
        /// CompareOrganization reports an unsaved change until Apply or cancel.
        /// </summary>
        private void DeleteOrgan(object organizationInfoModel)
        {
            if (organizationInfoModel == null)
            {
                return;
            }

            if (organizationInfoModel is OrganizationInfoModel item)
            {
                this.orgModel.Remove(item);
                this.organizations.Value.Remove(item);
            }
        }

        /// <summary>
        /// Runs the import on a background task, with every UI access going through
        /// Dispatcher.Invoke. Invoke waits, so the task pauses while a warning dialog is open. On
        /// success the group's bank list is replaced by the imported banks, not merged with them.
        /// </summary>
        private void ImportFile(string fileName)
        {
            _ = Task.Factory.StartNew(() =>
            {
                try
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        this.btnImport.Visibility = Visibility.Hidden;
                        this.pbExport.Visibility = Visibility.Visible;
                        this.btnGiveUp.Visibility = Visibility.Hidden;
                        this.tbInfo.Visibility = Visibility.Hidden;
                    });

                    // The remembered folder becomes the starting folder of the next open-file
                    // dialog in btnImport_Click.
                    Consts.path = System.IO.Path.GetDirectoryName(fileName);
                    excelName = System.IO.Path.GetFileName(fileName);

                    var filetype = System.IO.Path.GetExtension(fileName);

                    DataTable result = null;
                    // The extension match is exact: ".xlsx"/".XLSX" and ".xls"/".XLS" are read. A
                    // mixed case such as ".Xlsx" matches neither branch, leaves result null and
                    // ends in the "no valid data" warning.
                    if (filetype.Equals(".xlsx") || filetype.Equals(".XLSX"))
                    {
                        result = _excelHelper.ReadExcelToDataTable(fileName);
                    }
                    else if (filetype.Equals(".xls") || filetype.Equals(".XLS"))
                    {
                        result = ExcelHelper.Instance.ReadExcelByLinqToExcel(fileName);
                    }

                    if (result != null && result.Rows != null && result.Rows.Count > 0)
                    {
                        var tempPreview = new CreDitGroupingModel();
                        tempPreview.GroupId = previewCreDitGroupingModel.GroupId;
                        tempPreview.GroupIndex = previewCreDitGroupingModel.GroupIndex;
                        tempPreview.GroupName = previewCreDitGroupingModel.GroupName;

                        this.importCount = result.Rows.Count;

                        List<OrganizationInfoModel> organizationInfos = new List<OrganizationInfoModel>();

                        // Counts every row, recognized or not, so row numbers in the warning are
                        // 1-based positions in the returned table.
                        int excelRowIdx = 0;
                        string unidentifiedBanks = string.Empty;
                        foreach (System.Data.DataRow item in result.Rows)
                        {
                            excelRowIdx++;

                            if (item[0] != null)
                            {

                                // Only the first column is read as the bank name, and the first
                                // match from the name lookup is used.
                                var bankList = InstBankHandler.Instance.GetBanksByName(item[0].ToString(), true);
                                if (bankList != null && bankList.Count > 0)
                                {
                                    OrganizationInfoModel organizationInfoModel = new OrganizationInfoModel();
                                    organizationInfoModel.OrganizationId = bankList[0].id.ToString();
                                    organizationInfoModel.Headbankid = bankList[0].id;
                                    organizationInfoModel.OrganizationName = bankList[0].bankfullname.ToString();
                                    organizationInfoModel.OrganizationShortName = bankList[0].bankname;
                                    // Both branches add only when no bank with the same full name
                                    // has been collected yet, so a bank listed twice in the sheet
                                    // appears once.
                                    if (organizationInfos.Count > 0 && !organizationInfos.Any(o => o.OrganizationName == organizationInfoModel.OrganizationName))
                                    {
                                        organizationInfos.Add(organizationInfoModel);
                                    }
                                    else if (organizationInfos.Count == 0)
                                    {
                                        organizationInfos.Add(organizationInfoModel);
                                    }
                                }
                                else
                                {
                                    var name = item[0].ToString();
                                    // Fallback when the name lookup finds nothing: the text is cut
                                    // just after its first "银行", so "X银行Y分行" becomes "X银行", and
                                    // that is looked up by name or short name. A name without
                                    // "银行", or a fallback result with no full name, is reported as
                                    // unrecognized.
                                    var index = name.IndexOf("银行");
                                    if (index != -1)
                                    {
                                        name = name.Substring(0, index) + "银行";
                                        var bankInfo = InstBankHandler.Instance.GetBanksByNameOrShortName(name);
                                        if (bankInfo != null && !string.IsNullOrWhiteSpace(bankInfo.bankfullname))
                                        {
                                            OrganizationInfoModel organizationInfoModel = new OrganizationInfoModel();
                                            organizationInfoModel.OrganizationId = bankInfo.id.ToString();
                                            organizationInfoModel.Headbankid = bankInfo.id;
                                            organizationInfoModel.OrganizationName = bankInfo.bankfullname.ToString();
                                            organizationInfoModel.OrganizationShortName = bankInfo.bankname;

                                            if (organizationInfos.Count > 0 && !organizationInfos.Where(o => o.OrganizationName == organizationInfoModel.OrganizationName).Any())
                                            {
                                                organizationInfos.Add(organizationInfoModel);
                                            }
                                            else if (organizationInfos.Count == 0)
                                            {
                                                organizationInfos.Add(organizationInfoModel);
                                            }
                                        }
                                        else
                                        {
                                            unidentifiedBanks += string.Format("第{0}行机构名称未识别:{1}\r\n", excelRowIdx,item[0].ToString());
                                        }
                                    }
                                    else
                                    {
                                        unidentifiedBanks += string.Format("第{0}行机构名称未识别:{1}\r\n", excelRowIdx, item[0].ToString());
                                    }
                                }

                            }
                        }

                        // All unrecognized rows are reported together in one warning after the
                        // loop, and the recognized rows are still applied.
                        if(!string.IsNullOrWhiteSpace(unidentifiedBanks))
                        {

                            this.Dispatcher.Invoke(() =>
                            {
                                SysWarnGUI sysWarnGUI = new SysWarnGUI();
                                Window window = Window.GetWindow(this);
                                if (window != null)
                                {
                                    sysWarnGUI.Owner = window;
                                }
                                sysWarnGUI.tbTitle.Text = "提示";
                                sysWarnGUI.tbMsg.Text = unidentifiedBanks;
                                sysWarnGUI.ShowDialog();
                            });

                        }


                        // Even when no row is recognized, the display and working copy become the
                        // (empty) result. The snapshot is left as it was, so the import counts as
                        // an unsaved change until it is applied.
                        this.orgModel = new ObservableCollection<OrganizationInfoModel>(organizationInfos);
                        this.Dispatcher.Invoke(() =>
                        {
                            var temp = this.boxGroupList.SelectedItem as CreDitGroupingModel;

                            this.organizations = new KeyValuePair<string, List<OrganizationInfoModel>>(temp.GroupId, new List<OrganizationInfoModel>(organizationInfos));

                            this.lborganList.ItemsSource = this.orgModel;

                            this.btnImport.Visibility = Visibility.Visible;
                            this.pbExport.Visibility = Visibility.Hidden;
                            this.btnGiveUp.Visibility = Visibility.Hidden;
                            this.tbInfo.Visibility = Visibility.Hidden;
                        });
                    }
                    else
                    {
                        // An empty table restores the import button and warns, leaving the lists
                        // unchanged.
                        this.Dispatcher.Invoke(() =>
                        {
                            this.btnImport.Visibility = Visibility.Visible;
                            this.pbExport.Visibility = Visibility.Hidden;
                            this.btnGiveUp.Visibility = Visibility.Hidden;
                            this.tbInfo.Visibility = Visibility.Hidden;

                            SysWarnGUI sysWarnGUI = new SysWarnGUI();
                            Window window = Window.GetWindow(this);
                            if (window != null)
                            {
                                sysWarnGUI.Owner = window;
                            }
                            sysWarnGUI.tbTitle.Text = "提示";
                            sysWarnGUI.tbMsg.Text = "未识别到有效数据！";
                            sysWarnGUI.ShowDialog();
                        });
                    }
                }
                catch (Exception ex)
                {
                    // Any failure is logged and reported with the same warning as an empty file.
                    LogHelper.Error(ex);

                    this.Dispatcher.Invoke(() =>
                    {
                        this.btnImport.Visibility = Visibility.Visible;
                        this.pbExport.Visibility = Visibility.Hidden;
                        this.btnGiveUp.Visibility = Visibility.Hidden;
                        this.tbInfo.Visibility = Visibility.Hidden;

                        SysWarnGUI sysWarnGUI = new SysWarnGUI();
                        Window window = Window.GetWindow(this);
                        if (window != null)
                        {
                            sysWarnGUI.Owner = window;
                        }
                        sysWarnGUI.tbTitle.Text = "提示";
                        sysWarnGUI.tbMsg.Text = "未识别到有效数据！";
                        sysWarnGUI.ShowDialog();
                    });
                }
            });
        }

        private void btnGiveUp_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Discards the working copy by reloading the selected group's stored list through
        /// ReflashOrganization, which also resets the snapshot.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            var tempModel = this.boxGroupList.SelectedItem as CreDitGroupingModel;
            this.ReflashOrganization(tempModel);
        }
        /// <summary>
        /// Apply saves the currently displayed banks. Only if the save returns true do the working
        /// copy and the snapshot become equal, which clears the unsaved state. The two fields then
        /// hold separate copies of the same banks.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            var item = this.boxGroupList.SelectedItem as CreDitGroupingModel;
            if (item != null)
            {
                CreDitGroupingModel creDitGroupingModel = new CreDitGroupingModel();
                creDitGroupingModel.GroupId = item.GroupId;
                creDitGroupingModel.GroupName = item.GroupName;
                // The saved list is taken from the displayed orgModel.
                creDitGroupingModel.OrganizationInfoList = new List<OrganizationInfoModel>(orgModel);

                // The selected group's own OrganizationInfoList is not changed here;
                // Instance_OnCreDitGrouping replaces it on actions "2" and "4".
                if (BillOfferHandler.Instance.AddOrUpdate(creDitGroupingModel, GreDitGroupEnum.AddIns))
                {
                    this.organizations = new KeyValuePair<string, List<OrganizationInfoModel>>(item.GroupId, new List<OrganizationInfoModel>(creDitGroupingModel.OrganizationInfoList));
                    this.saveOrganizations = new KeyValuePair<string, List<OrganizationInfoModel>>(item.GroupId, new List<OrganizationInfoModel>(creDitGroupingModel.OrganizationInfoList));
                }
            }
        }

        private void tbBrokerB_KeyDown(object sender, KeyEventArgs e)
        {

        }

        private void tbBrokerB_PreviewKeyDown(object sender, KeyEventArgs e)
        {

        }

        private void tbBrokerB_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        /// <summary>
        /// Offers one .xls or .xlsx file, starting in the folder of the previous import or else on
        /// the desktop.
        /// </summary>
        private void btnImport_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
            openFileDialog.Filter = "(Excel文件)|*.xls;*.xlsx";
            if (!string.IsNullOrEmpty(Consts.path))
            {
                openFileDialog.InitialDirectory = Consts.path;
            }
            else
            {
                openFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            }
            openFileDialog.Multiselect = false;
            if (openFileDialog.ShowDialog().Value)
            {
                this.ImportFile(openFileDialog.FileName);
            }
            else
            {
                // Cancelling the dialog only restores the import controls.
                this.Dispatcher.Invoke(() =>
                {
                    this.btnImport.Visibility = Visibility.Visible;
                    this.pbExport.Visibility = Visibility.Hidden;
                    this.btnGiveUp.Visibility = Visibility.Hidden;
                    this.tbInfo.Visibility = Visibility.Hidden;
                });
            }
        }

        private void dgBrokerBResult_MouseUp(object sender, MouseButtonEventArgs e)
        {
        }
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Lets the window be moved by dragging it with the left button.
            this.DragMove();
        }

        /// <summary>
        /// If the working copy differs from the snapshot, asks whether to save. On yes, the copy is
        /// saved to the group with the working copy's key, provided that group is still in the
        /// list. The window closes whether the answer is yes or no.
        /// </summary>
        private void btnCloseWin_Click(object sender, RoutedEventArgs e)
        {
            if (!CompareOrganization())
            {
                MessageBoxGUI msg = new MessageBoxGUI();
                msg.Data = this.organizations;
                msg.setWarnMsg("当前修改未保存,是否需要保存?");
                msg.ShowDialog();
                if (msg.DialogResult.Value)
                {
                    //保存
                    var pair = this.organizations;

                    if (pair.Key != null)
                    {
                        var item = this.creDitGroupingModelList.Where(o => o.GroupId == pair.Key).FirstOrDefault();

                        if (item != null)
                        {
                            CreDitGroupingModel creDitGroupingModel = new CreDitGroupingModel();
                            creDitGroupingModel.GroupId = item.GroupId;
                            creDitGroupingModel.GroupName = item.GroupName;
                            creDitGroupingModel.OrganizationInfoList = pair.Value;

                            BillOfferHandler.Instance.AddOrUpdate(creDitGroupingModel, GreDitGroupEnum.AddIns);
                        }
                    }
                }
            }
            this.Close();
        }

        /// <summary>
        /// The edit button sits in the list item template, so its TemplatedParent is the
        /// ListBoxItem whose DataContext is the group to rename. Rename is stored in groupEnum
        /// before the dialog opens so that ConfirmWindow_OnReflush sends a rename; the dialog gets
        /// a copy of the group list.
        /// </summary>
        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            var id = (sender as Button);
            if (id != null)
            {
                var listBoxItem = id.TemplatedParent as ListBoxItem;
                if (listBoxItem != null)
                {
                    this.groupEnum = GreDitGroupEnum.Rename;
                    ConfirmWindow confirmWindow = new ConfirmWindow(this.creDitGroupingModelList.ToList());

                    confirmWindow.ComfirmFlag = 1;
                    confirmWindow.DataPara = listBoxItem.DataContext;
                    confirmWindow.lbSet.Content = "重命名";
                    confirmWindow.ComData = confirmWindow;
                    confirmWindow.tbGroupName.Text = listBoxItem.Content.ToString();

                    confirmWindow.OnReflush += ConfirmWindow_OnReflush;
                    if (confirmWindow.ShowDialog().Value)
                    {

                    }
                }
            }
        }

        /// <summary>
        /// Offers the same save prompt as closing. Afterwards ReflashOrganization reloads the
        /// selected group, so answering no discards the unsaved edits before the new-group dialog
        /// opens.
        /// </summary>
        private void btNewGroup_Click(object sender, RoutedEventArgs e)
        {
            if (!CompareOrganization())
            {
                MessageBoxGUI msg = new MessageBoxGUI();
                msg.Data = this.organizations;
                msg.setWarnMsg("当前修改未保存,是否需要保存?");
                msg.ShowDialog();
                if (msg.DialogResult.Value)
                {
                    //保存
                    var pair = this.organizations;

                    if (pair.Key != null)
                    {
                        var item = this.creDitGroupingModelList.Where(o => o.GroupId == pair.Key).FirstOrDefault();

                        if (item != null)
                        {
                            CreDitGroupingModel creDitGroupingModel = new CreDitGroupingModel();
                            creDitGroupingModel.GroupId = item.GroupId;
                            creDitGroupingModel.GroupName = item.GroupName;
                            creDitGroupingModel.OrganizationInfoList = pair.Value;

                            BillOfferHandler.Instance.AddOrUpdate(creDitGroupingModel, GreDitGroupEnum.AddIns);
                        }
                    }
                }
            }

            var tempPreview = this.boxGroupList.SelectedItem as CreDitGroupingModel;

            this.ReflashOrganization(tempPreview);

            this.groupEnum = GreDitGroupEnum.Add;

            ConfirmWindow confirmWindow = new ConfirmWindow(this.creDitGroupingModelList.ToList());
            // ComfirmFlag 2 with a null ComData marks the dialog as creating a group, as opposed
            // to flag 1 with the group in DataPara for a rename.
            confirmWindow.ComfirmFlag = 2;
            confirmWindow.lbSet.Content = "新建分组";
            confirmWindow.OnReflush += ConfirmWindow_OnReflush;
            confirmWindow.ComData = null;

            if (confirmWindow.ShowDialog().Value)
            {

            }
        }

        /// <summary>
        /// Forwards what the dialog returns together with the action chosen in groupEnum.
        /// </summary>
        private void ConfirmWindow_OnReflush(CreDitGroupingModel obj)
        {
            BillOfferHandler.Instance.AddOrUpdate(obj, this.groupEnum);
        }

        /// <summary>
        /// Acts on the group bound to the clicked button, which need not be the selected one. The
        /// confirm box is modeless, so the deletion happens later in DeleteGroup when OnOk fires;
        /// the box is owned by this window or, failing that, by the main window.
        /// </summary>
        private void btnDelGroup_Click(object sender, RoutedEventArgs e)
        {
            var id = (sender as Button);
            if (id != null)
            {
                var data = id.DataContext as CreDitGroupingModel;
                MessageBoxGUI msg = new MessageBoxGUI();
                msg.Data = data;
                msg.setWarnMsg("确认删除该分组吗?");
                msg.OnOk += DeleteGroup;
                System.Windows.Window window = Window.GetWindow(this);
                if (window == null)
                {
                    msg.Owner = Application.Current.MainWindow;
                }
                else
                {
                    msg.Owner = window;
                }
                msg.Show();
            }
        }
        /// <summary>
        /// Same pattern for a single bank; DeleteOrgan does the removal when OnOk fires.
        /// </summary>
        private void btnDelOrgan_Click(object sender, RoutedEventArgs e)
        {
            var id = (sender as Button);
            if (id != null)
            {
                var data = id.DataContext as OrganizationInfoModel;
                MessageBoxGUI msg = new MessageBoxGUI();
                msg.Data = data;
                msg.setWarnMsg("确认删除该机构吗?");
                msg.OnOk += DeleteOrgan;
                System.Windows.Window window = Window.GetWindow(this);
                if (window == null)
                {
                    msg.Owner = Application.Current.MainWindow;
                }
                else
                {
                    msg.Owner = window;
                }

                msg.Show();
            }
        }

        #region external method
        /// <summary>
        /// Only the first dropped file is imported, and its type is checked in ImportFile. Drops
        /// arrive only while AllowDrop is set, which requires a selected group.
        /// </summary>
        private void Window_Drop(object sender, DragEventArgs e)
        {
            string fileName = ((Array)e.Data.GetData(DataFormats.FileDrop)).GetValue(0).ToString();
            this.importCount = 0;
            ImportFile(fileName);
        }

        /// <summary>
        /// File drops show the link effect; anything else is refused.
        /// </summary>
        private void Window_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effects = DragDropEffects.Link;
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }
        }
        #endregion
        /// <summary>
        /// When this runs, the selection already points at the new group while organizations still
        /// holds the previous group's banks, so the save prompt finds its group by
        /// organizations.Key, not by SelectedItem. A selection of -1, as after the selected group
        /// is removed, is ignored.
        /// </summary>
        private void BoxGroupList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.boxGroupList.SelectedIndex == -1)
            {
                return;
            }

            if (!CompareOrganization())
            {
                MessageBoxGUI msg = new MessageBoxGUI();
                msg.Data = this.organizations;
                msg.setWarnMsg("当前修改未保存,是否需要保存?");
                msg.ShowDialog();
                if (msg.DialogResult.Value)
                {
                    //保存
                    var pair = this.organizations;

                    if (pair.Key != null)
                    {
                        var item = this.creDitGroupingModelList.Where(o => o.GroupId == pair.Key).FirstOrDefault();

                        if (item != null)
                        {
                            CreDitGroupingModel creDitGroupingModel = new CreDitGroupingModel();
                            creDitGroupingModel.GroupId = item.GroupId;
                            creDitGroupingModel.GroupName = item.GroupName;
                            creDitGroupingModel.OrganizationInfoList = pair.Value;

                            BillOfferHandler.Instance.AddOrUpdate(creDitGroupingModel, GreDitGroupEnum.AddIns);
                        }
                    }
                }
            }

            var tempPreview = this.boxGroupList.SelectedItem as CreDitGroupingModel;

            this.ReflashOrganization(tempPreview);
        }

        /// <summary>
        /// Adds the bank chosen in the bank selector to the working copy and rebuilds the display
        /// from it.
        /// </summary>
        private void StBank_SelectBank()
        {
            if (this.stBank.BanksInfo != null)
            {
                var bank = this.stBank.BanksInfo as HeadBankInfo;
                if (bank == null)
                {
                    return;
                }

                OrganizationInfoModel organizationInfoModel = new OrganizationInfoModel()
                {
                    OrganizationId = bank.id.ToString(),
                    OrganizationName = bank.bankfullname,
                    OrganizationShortName = bank.bankname,
                    Headbankid = bank.id,
                };

                var creditGroup = this.boxGroupList.SelectedItem as CreDitGroupingModel;
                // When the selected group has stored banks and the working copy belongs to it, the
                // display is rebuilt from the working copy first, so the duplicate check below
                // also sees unsaved additions and deletions.
                if (creditGroup != null && creditGroup.OrganizationInfoList != null && creditGroup.OrganizationInfoList.Count > 0 && creditGroup.GroupId == this.organizations.Key)
                {
                    this.orgModel = new ObservableCollection<OrganizationInfoModel>(this.organizations.Value);
                    this.lborganList.ItemsSource = this.orgModel;
                }

                // Duplicates are detected by full bank name; a repeat only shows a warning and
                // adds nothing.
                if (this.orgModel.Any(o => o.OrganizationName == organizationInfoModel.OrganizationName))
                {
                    SysWarnGUI sysWarnGUI = new SysWarnGUI();
                    Window window = Window.GetWindow(this);
                    if (window != null)
                    {
                        sysWarnGUI.Owner = window;
                    }
                    sysWarnGUI.tbTitle.Text = "提示";
                    sysWarnGUI.tbMsg.Text = "机构:" + organizationInfoModel.OrganizationName + "已经存在！";
                    sysWarnGUI.ShowDialog();
                    return;
                }

                if (this.organizations.Value != null && !this.organizations.Value.Contains(organizationInfoModel))
                {
                    this.organizations.Value.Add(organizationInfoModel);
                }
                this.orgModel = new ObservableCollection<OrganizationInfoModel>(this.organizations.Value);
                this.lborganList.ItemsSource = this.orgModel;
            }
        }

        /// <summary>
        /// Loads a group into the editor. The preview, the display and separate working and
        /// snapshot lists all come from the group's stored list, so afterwards CompareOrganization
        /// reports no change. A null stored list is replaced with an empty one on the group itself.
        /// Controls then follow the selection alone, without SetControlStatus's ten-group check.
        /// </summary>
        private void ReflashOrganization(CreDitGroupingModel cre)
        {
            if (cre != null)
            {
                this.previewCreDitGroupingModel = new CreDitGroupingModel()
                {
                    GroupId = cre.GroupId,
                    GroupIndex = cre.GroupIndex,
                    GroupName = cre.GroupName,
                    OrganizationInfoList = cre.OrganizationInfoList
                };

                if (cre.OrganizationInfoList == null)
                {
                    cre.OrganizationInfoList = new List<OrganizationInfoModel>();
                }

                this.orgModel = new ObservableCollection<OrganizationInfoModel>(cre.OrganizationInfoList);
                this.lborganList.ItemsSource = this.orgModel;

                this.organizations = new KeyValuePair<string, List<OrganizationInfoModel>>(cre.GroupId, new List<OrganizationInfoModel>(cre.OrganizationInfoList));
                this.saveOrganizations = new KeyValuePair<string, List<OrganizationInfoModel>>(cre.GroupId, new List<OrganizationInfoModel>(cre.OrganizationInfoList));
            }

            this.selectIdex = this.boxGroupList.SelectedIndex;

            //判断下是否有选中的才能操作
            if (this.boxGroupList.SelectedIndex == -1)
            {
                this.stBank.IsEnabled = false;
                this.btnImport.IsEnabled = false;

                this.btnCancel.IsEnabled = false;
                this.btnApply.IsEnabled = false;
                this.btnOk.IsEnabled = false;
                this.AllowDrop = false;
            }
            else
            {
                this.stBank.IsEnabled = true;
                this.btnImport.IsEnabled = true;

                this.btnCancel.IsEnabled = true;
                this.btnApply.IsEnabled = true;
                this.btnOk.IsEnabled = true;
                this.AllowDrop = true;
            }
        }


        private void ListBoxItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Returns true when there is nothing to save. With the same non-blank key on both sides,
        /// the counts must match and each snapshot bank needs a working-copy bank with equal
        /// Headbankid and OrganizationName. For example, snapshot {A, B} against working {A, C} has
        /// equal counts but B is missing, so the result is false. Two blank keys count as
        /// unchanged; different keys, or only one blank, count as changed.
        /// </summary>
        private bool CompareOrganization()
        {
            if (!string.IsNullOrWhiteSpace(this.organizations.Key) && !string.IsNullOrWhiteSpace(this.saveOrganizations.Key) && this.organizations.Key == this.saveOrganizations.Key)
            {
                int inBoth = 0;

                if (this.saveOrganizations.Value.Count != this.organizations.Value.Count)
                {
                    return false;
                }

                foreach (var item in this.saveOrganizations.Value)
                {
                    if (this.organizations.Value.Any(o => o.Headbankid == item.Headbankid && o.OrganizationName == item.OrganizationName))
                    {
                        inBoth = inBoth + 1;
                    }
                    else
                    {
                        return false;
                    }
                }


                if (inBoth == this.saveOrganizations.Value.Count)
                {
                    return true;
                }
            }
            else if (string.IsNullOrWhiteSpace(this.organizations.Key) && string.IsNullOrWhiteSpace(this.saveOrganizations.Key))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Saves the working copy without asking when it differs from the snapshot, then closes.
        /// </summary>
        private void btnOkClose_Click(object sender, RoutedEventArgs e)
        {
            if (!CompareOrganization())
            {
                //保存

                var pair = this.organizations;

                if (pair.Key != null)
                {
                    var item = this.creDitGroupingModelList.Where(o => o.GroupId == pair.Key).FirstOrDefault();

                    if (item != null)
                    {
                        CreDitGroupingModel creDitGroupingModel = new CreDitGroupingModel();
                        creDitGroupingModel.GroupId = item.GroupId;
                        creDitGroupingModel.GroupName = item.GroupName;
                        creDitGroupingModel.OrganizationInfoList = pair.Value;

                        BillOfferHandler.Instance.AddOrUpdate(creDitGroupingModel, GreDitGroupEnum.AddIns);
                    }
                }
            }
            this.Close();
        }
    }
}
