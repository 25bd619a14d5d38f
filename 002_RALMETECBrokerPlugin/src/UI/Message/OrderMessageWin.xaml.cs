/*
 * Shows the user's latest page of messages, loaded off the UI thread when the window is built and
 * again after a message is marked read. Double-clicking a row raises GoToRecordDetial with the
 * message's execId and, when its State is not "已读", asks MessageHelper.ReadMessage, whose reply
 * repaints the grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using RALMETEC.Broker.Plugin.Model.Message;
using RALMETEC.Broker.Plugin.Model.Message.ServerDataModel;
using RALMETEC.Broker.Plugin.Utils;

namespace RALMETEC.Broker.Plugin.UI.Message
{
    /// <summary>
    /// 本人的消息，最新的一页
    /// </summary>
    public partial class OrderMessageWin : Window
    {
        private const int PageSize = 50;

        /// <summary>
        /// 参数为消息所属成交的 execId
        /// </summary>
        public event Action<string> GoToRecordDetial;

        public OrderMessageWin()
        {
            InitializeComponent();
            // Starts the load without waiting; the grid fills when the query returns.
            ReflashMessageInfo();
        }

        public async void ReflashMessageInfo()
        {
            ShowMessages(await Task.Run(() => MessageHelper.QueryMessages(PageSize)));
        }

        private void ShowMessages(MessageReplyPo reply)
        {
            if (reply != null && reply.IsSuccess())
            {
                // A successful reply with null datas shows an empty grid and clears any earlier
                // message.
                dgMessage.ItemsSource = (reply.datas ?? new List<MessageInfoPo>()).Select(m => new MeaasgeInfoModel(m)).ToList();
                tbMsg.Text = string.Empty;
            }
            else
            {
                tbMsg.Text = reply == null ? "服务无响应" : reply.Msg;
            }
        }

        private async void dgMessage_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var message = dgMessage.SelectedItem as MeaasgeInfoModel;
            if (message == null)
            {
                return;
            }
            GoToRecordDetial?.Invoke(message.ExecId);
            if (message.State != "已读")
            {
                ShowMessages(await Task.Run(() => MessageHelper.ReadMessage(message.Id, PageSize)));
            }
        }
    }
}
