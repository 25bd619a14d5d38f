using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Ats.Foundation.Message;
using RALMETEC.Broker.Plugin.CRM;
using RALMETEC.Broker.Plugin.Model;
using RALMETEC.Broker.Plugin.Utils;
using RALMETEC.Common.CRM;
using RALMETEC.Frame.Utils;
using Xunit;

namespace RALMETEC.Tests.Broker
{
    [Collection("bus")]
    public class SettingsAndCrmTests : IDisposable
    {
        private readonly SharedState state = new SharedState();

        public void Dispose()
        {
            state.Dispose();
        }

        [Fact]
        public void SystemParameterOfTheUserComesFromItsPushAndChangesGoToTheServer()
        {
            LocalEnv.UserInfo = new UserInfo { UserId = "1001", SessionID = "s1" };
            string topic = BrokerCEDAServer.Instance.Topic_Prefix_SystemParameter + "1001";
            var sp = new SystemParameter { PriceShow = "3", ClientAppSettings = new Dictionary<string, string> { { Constant.WithResidualQuantity, "true" }, { Constant.WithShortNameLGB, "false" } } };
            MessageBus.Publish(topic, sp);
            // The server merges the change into the user's parameter and pushes it.
            MessageBus.RegisterHandler("BrokerSvr", "updateSystemParam", r =>
            {
                sp.PriceShow = MsgHelper.Deserialize<SystemParameter>(r).PriceShow;
                MessageBus.Publish(topic, sp);
                return "{\"Code\":\"0000\"}";
            });

            SystemParamHandler.Instance.Load();

            Assert.True(SystemParamHandler.AppSettingIsTrue(Constant.WithResidualQuantity));
            Assert.False(SystemParamHandler.AppSettingIsTrue(Constant.WithShortNameLGB));
            Assert.False(SystemParamHandler.AppSettingIsTrue("unknown"));
            Assert.True(SystemParamHandler.IsManualMode());
            SystemParamHandler.Instance.UpdateSystemParameter(new SystemParameter { PriceShow = "1" });
            Assert.False(SystemParamHandler.IsManualMode());
        }

        [Fact]
        public void BrokerSearchLeavesOutTheAuthoriserAndInstLookupTakesAQuotedList()
        {
            CRMDataHandler.Instance.DatabaseFile = state.TempFile(".db");
            CRMDataHandler.Instance.Execute("insert into broker (Idb_key, Account, AccountName, PinYin, Term_ids) values (@p0, @p1, @p2, @p3, @p4)", "b1", "zhangsan", "张三", "zs", "bond");
            CRMDataHandler.Instance.Execute("insert into broker (Idb_key, Account, AccountName, PinYin, Term_ids) values (@p0, @p1, @p2, @p3, @p4)", "b2", "zhangsi", "张四", "zs", "bond");
            CRMDataHandler.Instance.Execute("insert into inst (idbkey, shortnamecn) values (@p0, @p1)", "i1", "甲银行");
            CRMDataHandler.Instance.Execute("insert into inst (idbkey, shortnamecn) values (@p0, @p1)", "i2", "乙银行");

            var brokers = CRMService.Instance.GetBroker("zs", "张三", 20);
            var insts = CRMService.Instance.GetInstByIn("'i2'", 1);

            Assert.Equal(new[] { "张四" }, brokers.Rows.Cast<DataRow>().Select(r => r["AccountName"].ToString()));
            Assert.Equal("i2", insts.Rows.Cast<DataRow>().Single()["idbkey"]);
        }
    }
}
