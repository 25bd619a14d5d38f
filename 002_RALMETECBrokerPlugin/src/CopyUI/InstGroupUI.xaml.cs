/*
 * A selectable tile for one trading group with a label, a delete button and a rename text box. It
 * does not call the server. It raises OnSelectChanged when a single click toggles selection, and
 * OnOperation for a delete or a confirmed rename, and InstGroupSetting acts on these. Groups whose
 * defaultFlag is "T" can be selected but offer neither delete nor rename.
 */
using RALMETEC.Broker.Plugin.Model.TransactionDetails;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace RALMETEC.Broker.Plugin.CopyUI
{
    /// <summary>
    /// InstGroupUI.xaml 的交互逻辑
    /// </summary>
    public partial class InstGroupUI : UserControl
    {
        public GroupInfo _groupInfo { get; set; }
        /// <summary>
        /// Public so the host can set it directly; the background changes only when ReSelectstatus
        /// or a click repaints the tile.
        /// </summary>
        public bool isSelect = false;
        /// <summary>
        /// 操作类型
        /// </summary>
        public int OperationType { get; set; } = (int)EditOperationType.Edit;
        /// <summary>
        /// Sends the operation code and the group; the host turns this into a server request.
        /// </summary>
        public event Action<int, GroupInfo> OnOperation;
        public event Action<GroupInfo, bool> OnSelectChanged;
        public InstGroupUI(GroupInfo groupInfo)
        {
            this.InitializeComponent();

            this.Height = 30;
            _groupInfo = groupInfo;
            // A default group (flag "T") never shows its delete button and cannot be renamed.
            if (_groupInfo.defaultFlag == "T")
            {
                bt_delete.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// The tile hides itself before raising the event, so the host's visible-tile count drops
        /// at once even if the request later fails. The group passed is the button's DataContext.
        /// </summary>
        private void bt_delete_Click(object sender, RoutedEventArgs e)
        {
            this.Visibility = Visibility.Hidden;
            if (!(sender is Button button))
            {
                return;
            }
            OnOperation?.Invoke((int)EditOperationType.Delete, button.DataContext as GroupInfo);
        }

        private void tb_groupName_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hover reveals the delete button only for non-default groups.
            if (_groupInfo.defaultFlag == "T")
            {
                return;
            }
            bt_delete.Visibility = Visibility.Visible;
        }
        private void tb_groupName_MouseLeave(object sender, MouseEventArgs e)
        {
            bt_delete.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// A double click switches a non-default group into rename mode with the caret at the end
        /// of the name. Any other click toggles selection, repaints the tile and notifies the host.
        /// The first click of a double click is a separate press, so it has already toggled
        /// selection.
        /// </summary>
        private void tb_groupName_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var instGoupContent = this.DataContext as GroupInfo;
            if(instGoupContent==null)
            {
                return;
            }
            if (e.ClickCount == 2)
            {
                if (_groupInfo.defaultFlag == "T")
                {
                    return;
                }
                tb_groupName.Visibility = Visibility.Hidden;
                txt_groupName.Visibility = Visibility.Visible;
                txt_groupName.Text = instGoupContent.formatGroupName;
                this.txt_groupName.Select(this.txt_groupName.Text.Length, 0);
                return;
            }
            if (isSelect)
            {
                isSelect = false;
            }
            else
            {
                isSelect = true;
            }
            if (isSelect)
            {
                this.gd_gitLIST.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#13443C"));
            }
            else
            {
                this.gd_gitLIST.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#172422"));
            }
            OnSelectChanged?.Invoke(instGoupContent, isSelect);
        }

        /// <summary>
        /// Enter restores the label. For Add and Edit, a blank name or an unchanged one is ignored:
        /// with name "A", typing " A " trims to "A" and sends nothing. Otherwise the trimmed name
        /// is written into the bound group before OnOperation is raised.
        /// </summary>
        private void txt_groupName_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                tb_groupName.Visibility = Visibility.Visible;
                txt_groupName.Visibility = Visibility.Hidden;
                var instGoupContent = this.DataContext as GroupInfo;
                if (instGoupContent == null)
                {
                    return;
                }
                if (OperationType== (int)EditOperationType.Add|| OperationType == (int)EditOperationType.Edit)
                {
                    if (string.IsNullOrWhiteSpace(txt_groupName.Text) || txt_groupName.Text.Trim() == instGoupContent.formatGroupName)
                    {
                        return;
                    }
                }                
                instGoupContent.formatGroupName = txt_groupName.Text.Trim();
                OnOperation?.Invoke(OperationType, instGoupContent);
            }
        }
        /// <summary>
        /// 重新设置选择状态
        /// </summary>
        public void ReSelectstatus()
        {
            if (isSelect)
            {
                this.gd_gitLIST.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#13443C"));
            }
            else
            {
                this.gd_gitLIST.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#172422"));
            }
        }
    }
}
