/*
 * Runs one long-running consumer task, started when the singleton is built, which takes queued
 * QQMsg items and passes each number and text to LocalQQClient.Send. AddMsg can be called from any
 * thread and returns at once.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using RALMETEC.Broker.Plugin.Model;
using RALMETEC.Frame.Utils;

namespace RALMETEC.Broker.Plugin.Utils
{
    /// <summary>
    /// 经本机 QQ 客户端发送的消息(ConfInfo.UISendQQ)：AddMsg 排队，后台按排队的顺序逐条交给 QQ 客户端
    /// </summary>
    public class QQMsgHandler
    {
        private static QQMsgHandler instance = new QQMsgHandler();

        public static QQMsgHandler Instance
        {
            get { return instance; }
        }

        private readonly BlockingCollection<QQMsg> msgs = new BlockingCollection<QQMsg>();

        private QQMsgHandler()
        {
            // LongRunning asks for a dedicated thread, because this loop blocks for as long as the
            // process runs.
            Task.Factory.StartNew(SendMsgs, TaskCreationOptions.LongRunning);
        }

        public void AddMsg(QQMsg msg)
        {
            msgs.Add(msg);
        }

        private void SendMsgs()
        {
            foreach (var msg in msgs.GetConsumingEnumerable())
            {
                try
                {
                    // A send that throws is logged and dropped, and the loop moves on to the next
                    // message.
                    LocalQQClient.Send(msg.Num, msg.MsgInfo);
                }
                catch (Exception ex)
                {
                    LogHelper.Error(ex);
                }
            }
        }
    }
}
