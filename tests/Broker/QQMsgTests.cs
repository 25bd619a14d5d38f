/*
 * Checks that queued QQ messages are written to the shared log, in the order they were added, as
 * lines naming the recipient number and the text. A GUID mark picks out this test's lines from
 * everything else in the log.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using RALMETEC.Broker.Plugin.Model;
using RALMETEC.Broker.Plugin.Utils;
using RALMETEC.Frame.Utils;
using Xunit;

namespace RALMETEC.Tests.Broker
{
    /// <summary>A QQ message to the counter-party through the local QQ client.</summary>
    [Collection("bus")]
    public class QQMsgTests
    {
        /// <summary>The log's lines that hold text, waiting up to 5 s for count of them.</summary>
        private static List<string> LoggedLines(string text, int count)
        {
            // Every 20 ms for up to 5 s, the whole log is reread and filtered for the text.
            // Whatever has matched by then is returned, even if that is fewer than count lines.
            var lines = new List<string>();
            var watch = Stopwatch.StartNew();
            while (lines.Count < count && watch.ElapsedMilliseconds < 5000)
            {
                Thread.Sleep(20);
                if (File.Exists(LogHelper.LogFile))
                {
                    // FileShare.ReadWrite lets the file be opened while the logger still holds it
                    // open for writing.
                    using (var reader = new StreamReader(new FileStream(LogHelper.LogFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                    {
                        // Splitting on '\n' leaves any '\r' at the end of a line, which does not
                        // affect Contains.
                        lines = reader.ReadToEnd().Split('\n').Where(l => l.Contains(text)).ToList();
                    }
                }
            }
            return lines;
        }

        [Fact]
        public void QueuedMessagesReachTheLocalClientInOrder()
        {
            string mark = Guid.NewGuid().ToString("N");

            QQMsgHandler.Instance.AddMsg(new QQMsg { Num = "10001", MsgInfo = mark + " first" });
            QQMsgHandler.Instance.AddMsg(new QQMsg { Num = "10002", MsgInfo = mark + " second" });

            var lines = LoggedLines(mark, 2);
            Assert.Equal(2, lines.Count);
            // Line order in the file gives the sending order, so the first message must appear
            // first.
            Assert.Contains("QQ to 10001: " + mark + " first", lines[0]);
            Assert.Contains("QQ to 10002: " + mark + " second", lines[1]);
        }
    }
}
