/*
 * A dialog for editing the exchange contact and QQ number of one institution trader record. Typing
 * in the contact box filters the supplied trader list by contact name into a popup grid, and
 * Up/Down move the grid selection. Enter or a double-click copies the chosen contact, its id and a
 * QQ number looked up from CRM into the edited view model. OK sends these values to the server
 * and, on success, raises ReflachAction with true and closes the window.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using RALMETEC.Broker.Plugin.Utils;
using RALMETEC.Broker.Plugin.ViewModel.SendInstSetting;
using RALMETEC.Common.CRM;
using RALMETEC.Frame.UI;
using System.Windows;

namespace RALMETEC.Broker.Plugin.Design
{
    /// <summary>
    /// Interaction logic for EditContactsWin.xaml
    /// </summary>
    public partial class EditContactsWin : Window
    {
        /// <summary>
        /// The record being edited; picking a contact from the popup writes the new contact name,
        /// contact id and QQ into it.
        /// </summary>
        private InstTraderViewModel _instTraderViewModel;
        /// <summary>
        /// Source list for the popup search; if it is null or empty the popup never opens.
        /// </summary>
        private List<InstTraderViewModel> _instTraderViews;
        /// <summary>
        /// Only while this is true does a text change filter the list, so setting the text from
        /// code without typed input leaves the popup shut.
        /// </summary>
        private bool textChangeFlag = false;

        /// <summary>
        /// Raised with true only after the server accepts the update, just before the window
        /// closes.
        /// </summary>
        public event Action<bool> ReflachAction;

        public EditContactsWin(InstTraderViewModel instTraderViewModel, List<InstTraderViewModel> instTraderViewModels)
        {
            InitializeComponent();
            _instTraderViewModel = instTraderViewModel;
            _instTraderViews = instTraderViewModels;
            tb_startMinute.Text = _instTraderViewModel.ExchangeContact;
            tbox_qq.Text = _instTraderViewModel.ExchangeQQ;
        }

        /// <summary>
        /// 保存当前设置,成功后通知刷新并关闭当前窗口,失败则提示错误信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // The contact id comes from the view model, which only a popup pick changes, so
            // contact text typed without picking is not sent; the QQ is read trimmed from its box.
            var issueInstTrader = new Model.SendOrderSetting.IssueInstTrader
            {
                InstId = _instTraderViewModel.InstId,
                InstTraderId = _instTraderViewModel.ContactId,
                InstIssueId = _instTraderViewModel.IssuerId,
                InstExchangeContactsId = _instTraderViewModel.ExchangeContactId,
                InstExchangeContactsQQ = tbox_qq.Text.Trim()
            };
            var baseReplyPo = await BrokerCEDAServer.Instance.UpdateIssueInstTraderSetting(issueInstTrader);
            if (baseReplyPo.IsSuccess())
            {
                ReflachAction?.Invoke(true);
                Close();
            }
            else
            {
                // On failure the window stays open, so the user can correct the entry and retry.
                var wPopUp = new SysWarnGUI { Owner = this };
                wPopUp.setWarnMsg(baseReplyPo.Msg);
                wPopUp.ShowDialog();
            }
        }

        /// <summary>
        /// 取消按钮被按下,退出
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }


        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Lets the user drag the window by pressing anywhere on it.
            DragMove();
        }

        /// <summary>
        /// 右上方X按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// 输入框的预览按下键事件
        ///     可以支持在输入时期能够上下选择下拉列表中的联系人
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tb_startHours_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Up)
            {
                // Up at the first row and Down at the last row leave the selection where it is.
                if (dgInstResult.SelectedIndex > 0)
                    dgInstResult.SelectedIndex -= 1;
                dgInstResult.ScrollIntoView(dgInstResult.SelectedItem);
            }
            else if (e.Key == Key.Down)
            {
                if (dgInstResult.SelectedIndex < (dgInstResult.Items.Count - 1))
                    dgInstResult.SelectedIndex += 1;
                dgInstResult.ScrollIntoView(dgInstResult.SelectedItem);
            }
        }

        private void tbInstPop_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void tb_startMinute_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // The key stays unhandled, so it keeps routing after the pick is applied.
                e.Handled = false;

                // Reuses the double-click logic with null arguments, which is fine because that
                // handler reads only the grid and the text box.
                dgInstResult_MouseDoubleClick(null, null);
            }
        }

        /// <summary>
        /// 当文本框的文本因输入而修改时在联系人列表中筛选,并显示联系人列表popup,否则直接收起
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tb_startMinute_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(tb_startMinute.Text) && textChangeFlag && _instTraderViews != null && _instTraderViews.Count > 0)
            {
                // Single quotes are removed before matching, so typing O'Li searches for OLi;
                // Contains is a case-sensitive substring match.
                string searchStr = tb_startMinute.Text.Replace("'", "");
                dgInstResult.DataContext = _instTraderViews.Where(a => a.Contact.Contains(searchStr)).ToList();
                // Preselects the first match so that Enter picks it at once; with no match nothing
                // is selected and Enter does nothing.
                dgInstResult.SelectedIndex = 0;
                tbInstPop.IsOpen = true;
            }
            else
            {
                tbInstPop.IsOpen = false;
            }
        }

        /// <summary>
        /// 双击可以直接将下拉列表的双击项,作为当前选择的联系人
        /// </summary>
        private void dgInstResult_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var selectItem = dgInstResult.SelectedItem as InstTraderViewModel;
            if (selectItem != null && !string.IsNullOrWhiteSpace(tb_startMinute.Text))//不为空并且选择到下拉联系人项
            {
                // Setting the text fires TextChanged, which can reopen the popup, so the popup is
                // closed again at the end of this block.
                tb_startMinute.Text = selectItem.Contact;
                _instTraderViewModel.ExchangeContact = selectItem.Contact;
                _instTraderViewModel.ExchangeContactId = selectItem.ContactId;
                var dataTable = CRMDataHandler.Instance.GetContactByInstIdAndContactName(selectItem.InstId, selectItem.Contact);
                if (dataTable != null && dataTable.Rows.Count > 0)
                {
                    var qq = dataTable.Rows[0]["QQNumbers"].ToString();
                    // Drops a single trailing comma, so 12345, becomes 12345 while 1,2, becomes
                    // 1,2.
                    if (qq.EndsWith(","))
                    {
                        qq = qq.Substring(0, qq.Length - 1);
                    }
                    _instTraderViewModel.ExchangeQQ = qq;
                    tbox_qq.Text = qq;
                }
                tbInstPop.IsOpen = false;
            }
        }

        private void tbInstPInput(object sender, TextCompositionEventArgs e)
        {
            // Marks the next text change as coming from typed input, which enables filtering.
            textChangeFlag = true;
        }

        private void tbInstPInputUpdate(object sender, TextCompositionEventArgs e)
        {
            // Clears the typed-input mark, so later text changes do not open the popup.
            textChangeFlag = false;
        }
    }
}
