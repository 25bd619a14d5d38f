using System;
using System.IO;
using Ats.Foundation.Message;
using Newtonsoft.Json;
using RALMETEC.Bill.Plugin.Utils;
using RALMETEC.Common.CRM;
using RALMETEC.Frame.Utils;

namespace RALMETEC.Tests.Bill
{
    /// <summary>
    /// Joins the bill plug-in's singletons to the bus for a test: the local cache in a temp file,
    /// an empty CRM file and the server host, and the push topics subscribed, as the plug-in's start
    /// does. The test disposes the state it returns when it ends.
    /// </summary>
    internal static class BillTestEnv
    {
        // One cache file for the run, deleted when it ends: pushed banks and institutions are
        // written to it from the thread pool, after the test that pushed them may have ended.
        private static readonly string cacheFile = Path.Combine(Path.GetTempPath(), "ralmetec-bill-" + Guid.NewGuid().ToString("N") + ".db");

        static BillTestEnv()
        {
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => File.Delete(cacheFile);
        }

        public static SharedState Join()
        {
            var state = new SharedState();
            if (SqliteHelper.Instance.DbPath != cacheFile)
            {
                SqliteHelper.Instance.DbPath = cacheFile;
            }
            CRMDataHandler.Instance.DatabaseFile = state.TempFile(".db");
            LocalEnv.ServerInfo.Host = "127.0.0.1";
            BillCEDASvr svr = BillCEDASvr.Instance;
            // The handlers hook the service events when they are first made.
            var handlers = new object[] { InstBankHandler.Instance, BillOfferHandler.Instance };
            svr.SubScribe(svr.Topic_Offer, svr.Topic_creditGroup, svr.Topic_offerReview, svr.Topic_SystemParas, svr.Topic_HeadBank,
                svr.Topic_InstInfo, svr.Topic_BankInfo, svr.Topic_dcsOrderUpdateTopic, svr.Topic_dcsOperationFailedTopic);
            return state;
        }

        /// <summary>Plays the bill server for one request topic until the state is disposed.</summary>
        public static void Reply<TReq>(this SharedState state, string topic, Func<TReq, object> answer)
        {
            state.Serve(BillCEDASvr.Instance.SvrId, "ralmetec.bill." + topic,
                req => JsonConvert.SerializeObject(answer(JsonConvert.DeserializeObject<TReq>(req))));
        }

        public static void Push<T>(string topic, T message)
        {
            MessageBus.Publish(topic, MsgHelper.Serializer(message));
        }
    }
}
