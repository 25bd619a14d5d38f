/*
 * Manages a tab strip whose tabs can be hidden, brought back, removed and renamed in place. Hidden
 * tabs are pushed on a stack that the + button in the TabControl template pops one at a time, and
 * that button's visibility follows the stack and the item count. Hiding or showing a tab writes a
 * true/false flag for its position to a per-user ini entry. Renames and removals are reported
 * through the two Action fields. The add button, close button and edit box are looked up by name
 * in the templates, and headers are compared as strings and kept unique by the add and rename
 * paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace RALMETEC.Broker.Plugin.UI.UserControls
{
    /// <summary>
    /// ClosableTab.xaml 的交互逻辑
    /// </summary>
    public partial class ClosableTab : UserControl
    {
        #region 设置菜单旁边的+人工创建
        /// <summary>
        /// 存放被隐藏的选项卡item，点击+时从栈中取出并重新显示
        /// </summary>
        private readonly Stack<TabItem> CollapsedItems = new Stack<TabItem>();
        /// <summary>
        /// Raised after an in-place rename is accepted, with the tab's index in the control and its
        /// new header text.
        /// </summary>
        public Action<int, string> HeaderChanedEvent;
        /// <summary>
        /// 删除tabItem的事件
        /// </summary>
        public Action<TabItem> RemoveItemTabEvent;
        /// <summary>
        /// tabitemcount
        /// </summary>
        public int Count { get; set; }

        /// <summary>
        /// Defaults to 3 and is read only by RemovItem, which shows the + button when fewer items
        /// than this remain.
        /// </summary>
        private int maxCount = 3;
        /// <summary>
        /// tabitem最大数量
        /// </summary>
        public int MaxCount
        {
            get
            {
                return maxCount;
            }
            set
            {
                maxCount = value;
            }
        }
        /// <summary>
        /// button 控件
        /// </summary>
        private Button addBtn;

        /// <summary>
        /// header最大长度
        /// </summary>
        public int HeaderNameMaxLength { get; set; } = 10;

        public ClosableTab()
        {
            InitializeComponent();
            // Forces the TabControl template to be built now so that Template.FindName can locate
            // btn_add inside the constructor; addBtn is later used by AddItem, ShowItem,
            // HiddenItem and RemovItem without a null check.
            tcMain.ApplyTemplate();
            addBtn = (Button)this.tcMain.Template.FindName("btn_add", this.tcMain);
        }
        private void btn_add_Click(object sender, RoutedEventArgs e)
        {
            // Brings back the most recently hidden tab, last in first out; when no tab is waiting
            // on the stack the click does nothing.
            if (CollapsedItems.Count > 0)
            {
                var item = CollapsedItems.Pop();
                ShowItem(item);
            }
        }

        /// <summary>
        /// 添加item
        /// </summary>
        /// <param name="item"></param>
        public void AddItem(TabItem item)
        {
            // Makes the header unique by appending '#' until no existing tab has it: with "A" and
            // "A#" present, a new "A" becomes "A##". This matters because hiding, removing and
            // renaming all find tabs by header text.
            string headerName = item.Header.ToString();
            while (hasHeaderName(headerName))
            {

                headerName = headerName + "#";
            }
            item.Header = headerName;
            tcMain.Items.Add(item);
            Count = tcMain.Items.Count;
            // An item added while already collapsed goes straight on the stack so that + can
            // reveal it later.
            if (item.Visibility == System.Windows.Visibility.Collapsed)
            {
                CollapsedItems.Push(item);
            }

            // The + button is shown only while some tab is waiting on the stack.
            if (CollapsedItems.Count == 0)
            {
                addBtn.Visibility = System.Windows.Visibility.Hidden;
            }
            else
                addBtn.Visibility = System.Windows.Visibility.Visible;
        }

        public TabItem GetItem(int no)
        {
            // Looks up by position, and positions count hidden tabs too.
            return (TabItem)tcMain.Items.GetItemAt(no);
        }
        /// <summary>
        /// 清除item
        /// </summary>
        public void Clear()
        {
            // Copies the items first, because RemovItem removes from tcMain.Items and changing a
            // collection while foreach enumerates it throws.
            List<TabItem> items = new List<TabItem>();
            foreach (TabItem item in tcMain.Items)
            {
                items.Add(item);
            }

            foreach (TabItem item in items)
            {
                this.RemovItem(item);
            }
        }
        /// <summary>
        /// 显示item
        /// </summary>
        /// <param name="item"></param>
        public void ShowItem(TabItem item)
        {
            var index = tcMain.Items.IndexOf(item);
            // An item that is not in the control is neither made visible nor saved, but the +
            // button check below still runs.
            if (index != -1)
            {
                item.Visibility = System.Windows.Visibility.Visible;
                // Saves "true" under an entry formatted as Goods_<user id>_<index>, for example
                // Goods_7_1 for user 7 and position 1, with TabHiddenFlag as the value name.
                UpdateIniSetInfo(index, "true");
            }
            if (CollapsedItems.Count == 0)
            {
                addBtn.Visibility = System.Windows.Visibility.Hidden;
            }

        }
        /// <summary>
        /// 切换当前选中的item
        /// </summary>
        public void ChangeSlectedItem()
        {
            // Moves the selection off the selected tab to another visible tab among the first
            // three. From 0 it tries 1 then 2, from 1 it tries 2 then 0, and from 2 it tries 0
            // then 1. A selected tab at position 3 or later is left as it is, and each position
            // read here must exist.
            TabItem SelectItem = (TabItem)tcMain.SelectedItem;
            if (SelectItem == null)
            {
                return;
            }
            var index = tcMain.Items.IndexOf(SelectItem);
            if (index == 0)
            {
                TabItem t1 = (TabItem)tcMain.Items.GetItemAt(1);
                if (t1.Visibility == System.Windows.Visibility.Visible)
                {
                    t1.IsSelected = true;
                }
                else
                {
                    TabItem t2 = (TabItem)tcMain.Items.GetItemAt(2);
                    if (t2.Visibility == System.Windows.Visibility.Visible)
                    {
                        t2.IsSelected = true;
                    }
                }
            }
            if (index == 1)
            {
                TabItem t2 = (TabItem)tcMain.Items.GetItemAt(2);
                if (t2.Visibility == System.Windows.Visibility.Visible)
                {
                    t2.IsSelected = true;
                }
                else
                {
                    TabItem t0 = (TabItem)tcMain.Items.GetItemAt(0);
                    if (t0.Visibility == System.Windows.Visibility.Visible)
                    {
                        t0.IsSelected = true;
                    }
                }
            }
            if (index == 2)
            {
                TabItem t0 = (TabItem)tcMain.Items.GetItemAt(0);
                if (t0.Visibility == System.Windows.Visibility.Visible)
                {
                    t0.IsSelected = true;
                    return;
                }
                TabItem t1 = (TabItem)tcMain.Items.GetItemAt(1);
                if (t1.Visibility == System.Windows.Visibility.Visible)
                {
                    t1.IsSelected = true;
                }
            }
        }
        /// <summary>
        /// 切换item
        /// </summary>
        /// <param name="item"></param>
        private void ChangeSlectedItem(TabItem item)
        {
            // Acts only when the tab being hidden is the selected one. From position 0 it moves to
            // 1, from any other position it moves to 0, and only if that target is visible.
            if (!item.IsSelected)
            {
                return;
            }
            var index = tcMain.Items.IndexOf(item);
            if (index == 0)
            {
                TabItem t1 = (TabItem)tcMain.Items.GetItemAt(1);
                if (t1.Visibility == System.Windows.Visibility.Visible)
                {
                    t1.IsSelected = true;
                    return;
                }
            }
            else
            {
                TabItem t0 = (TabItem)tcMain.Items.GetItemAt(0);
                if (t0.Visibility == System.Windows.Visibility.Visible)
                {
                    t0.IsSelected = true;
                    return;
                }
            }
        }

        /// <summary>
        /// 隐藏item
        /// </summary>
        /// <param name="item"></param>
        public void HiddenItem(TabItem item)
        {
            // Delegates by header text, so when headers repeat, the first matching tab is the one
            // hidden.
            HiddenItem(item.Header.ToString());
        }
        /// <summary>
        /// 隐藏item
        /// </summary>
        /// <param name="header"></param>
        public void HiddenItem(string header)
        {
            foreach (TabItem item in tcMain.Items)
            {
                if (item.Header.ToString() == header)
                {
                    // Collapses the tab, remembers it for +, moves the selection away, then saves
                    // "false" for its position.
                    item.Visibility = System.Windows.Visibility.Collapsed;
                    CollapsedItems.Push(item);
                    this.ChangeSlectedItem(item);
                    UpdateIniSetInfo(tcMain.Items.IndexOf(item), "false");
                    // This is always true after the push; returning also ends the foreach, so only
                    // the first matching tab is hidden.
                    if (CollapsedItems.Count > 0)
                    {
                        addBtn.Visibility = System.Windows.Visibility.Visible;
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// 移除item
        /// </summary>
        /// <param name="item"></param>
        public void RemovItem(TabItem item)
        {
            this.RemovItem(item.Header.ToString());
        }
        /// <summary>
        /// 移除item
        /// </summary>
        /// <param name="header"></param>
        public void RemovItem(string header)
        {
            foreach (TabItem item in tcMain.Items)
            {
                if (item.Header.ToString() == header)
                {
                    // Removes only the first match and returns right away, which also avoids
                    // continuing a foreach over the collection it has just changed.
                    tcMain.Items.Remove(item);
                    Count = tcMain.Items.Count;
                    this.RemoveItemTabEvent?.Invoke(item);
                    // For example, with MaxCount 3 and two tabs left, the + button becomes
                    // visible.
                    if (tcMain.Items.Count < MaxCount)
                    {
                        addBtn.Visibility = System.Windows.Visibility.Visible;
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// 判断改规则名称是否已经存在，防止和已有规则重名
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private bool hasHeaderName(string name)
        {
            foreach (TabItem item in tcMain.Items)
            {
                // Uses an exact, case-sensitive string comparison against each header's
                // ToString().
                if (item.Header.ToString() == name)
                {
                    return true;
                }
            }
            return false;
        }
        private void btn_close_Click(object sender, RoutedEventArgs e)
        {
            // The close button lives in the TabItem template, so its TemplatedParent is the tab;
            // closing hides the tab rather than removing it.
            var tab = (sender as Button).TemplatedParent as TabItem;
            if (tab != null)
                HiddenItem(tab.Header.ToString());
        }

        /// <summary>
        /// 双击item修改该token名称
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only a double click opens the rename box, prefilled with the current header and with
            // the caret at its end. Marking the event handled stops further handling of that
            // click.
            if (e.ClickCount == 2)
            {
                var item = (sender as Grid).TemplatedParent as TabItem;
                if (item != null)
                {
                    TextBox box = (TextBox)item.Template.FindName("editBox", item);
                    if (box != null)
                    {
                        box.Visibility = System.Windows.Visibility.Visible;
                        box.Text = item.Header.ToString();
                        box.Focus();
                        box.SelectionStart = box.Text.Length;
                        e.Handled = true;
                    }
                }
            }
        }
        private void editBox_KeyDown(object sender, KeyEventArgs e)
        {
            var editBox = sender as TextBox;
            // Enter commits the rename. A name already used by any tab, including this tab's own
            // current header, is ignored, but the box is hidden either way.
            if (e.Key == Key.Return)
            {
                TabItem item = editBox.TemplatedParent as TabItem;
                if (!hasHeaderName(editBox.Text))//避免名称重复
                {
                    if (item != null)
                    {
                        item.Header = editBox.Text;
                        this.HeaderChanedEvent?.Invoke(tcMain.Items.IndexOf(item), editBox.Text);
                    }
                }
                editBox.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        /// <summary>
        /// 更新对应ini信息
        /// </summary>
        /// <param name="no"></param>
        /// <param name="name"></param>
        private void UpdateIniSetInfo(int no, string name)
        {
            //更新本地配置信息
            Frame.Utils.IniFileHelper.WriteValue(string.Format("{0}_{1}_{2}", "Goods", Frame.Utils.LocalEnv.UserInfo.UserId, no), "TabHiddenFlag", name);
        }
        private void editBox_LostFocus(object sender, RoutedEventArgs e)
        {
            var editBox = sender as TextBox;
            TabItem item = editBox.TemplatedParent as TabItem;
            // Leaving the box commits the rename the same way Enter does. If Enter has already set
            // the header, the text now matches an existing header, so HeaderChanedEvent is not
            // raised a second time.
            if (!hasHeaderName(editBox.Text))//避免名称重复
            {
                if (item != null)
                {
                    item.Header = editBox.Text;
                    this.HeaderChanedEvent?.Invoke(tcMain.Items.IndexOf(item), editBox.Text);
                }
            }
            editBox.Visibility = System.Windows.Visibility.Hidden;

        }

        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            var item = (sender as Grid).TemplatedParent as TabItem;
            if (item != null)
            {
                var button = (Button)item.Template.FindName("btn_close", item);
                //这里判断 tab栏目如果是1个，就不能出现关闭的按钮
                int tabCount = 0;
                // Counts visible tabs so that the close button appears only when more than one tab
                // is showing, which keeps the last visible tab from being hidden.
                foreach (TabItem tab in tcMain.Items)
                {
                    if (tab.Visibility == Visibility.Visible)
                        tabCount++;
                }
                if (tabCount > 1)
                    button.Visibility = System.Windows.Visibility.Visible;
            }
        }
        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            var item = (sender as Grid).TemplatedParent as TabItem;
            if (item != null)
            {
                var button = (Button)item.Template.FindName("btn_close", item);
                // Hides the close button whenever the pointer leaves the header.
                button.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        private void editBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var editBox = sender as TextBox;
            // Checks the length as if the typed text were appended at the end. With the limit of
            // 10, "abcdefghi" plus "jk" gives 11 characters, so the box is set to "abcdefghij" and
            // the input is marked handled so it is not inserted again.
            string text = editBox.Text + e.Text;
            if (text.Length > HeaderNameMaxLength)
            {
                editBox.Text = text.Substring(0, HeaderNameMaxLength);
                editBox.SelectionStart = editBox.Text.Length;
                e.Handled = true;
            }
        }
        #endregion

    }
}
