/*
 * Checks a typed credit-group name against the list given at construction and hands the accepted
 * result to OnReflush subscribers before closing with DialogResult true.
 */
using RALMETEC.Bill.Plugin.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace RALMETEC.Bill.Plugin.CommonControl
{
    /// <summary>
    /// 授信分组的名称：ComfirmFlag 1 重命名 DataPara 中的分组，2 新建分组。确定时名称不能为空，也不能与
    /// 其他分组重名；通过后以 OnReflush 交出分组（重命名时带原分组的 GroupId 和机构）。
    /// </summary>
    public partial class ConfirmWindow : Window
    {
        /// <summary>
        /// The same list instance the caller passed in, not a copy. Changes the caller makes to it
        /// later still count in the duplicate check.
        /// </summary>
        private readonly List<CreDitGroupingModel> groups;

        public event Action<CreDitGroupingModel> OnReflush;

        public int ComfirmFlag { get; set; }

        public object DataPara { get; set; }

        public object ComData { get; set; }

        public ConfirmWindow(List<CreDitGroupingModel> groups)
        {
            InitializeComponent();
            this.groups = groups;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            string name = tbGroupName.Text.Trim();
            // In rename mode the group being renamed is left out of the duplicate check, so
            // keeping its current name passes. Otherwise, or when DataPara is not a group, every
            // name in the list counts.
            CreDitGroupingModel group = ComfirmFlag == 1 ? DataPara as CreDitGroupingModel : null;
            if (string.IsNullOrEmpty(name) || groups.Any(g => g.GroupName == name && g != group))
            {
                tbMsg.Text = string.IsNullOrEmpty(name) ? "请输入分组名称" : "分组名称已存在";
                return;
            }
            // A new model is handed out and the existing group is left untouched. For a new group,
            // GroupId and OrganizationInfoList are null.
            OnReflush?.Invoke(new CreDitGroupingModel { GroupId = group?.GroupId, GroupName = name, OrganizationInfoList = group?.OrganizationInfoList });
            DialogResult = true;
        }
    }
}
