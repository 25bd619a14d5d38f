/*
 * Checks that Load takes the system parameter pushed on the user's topic and that app settings
 * read true only for "true". It also checks that an update goes to the server, which merges it and
 * pushes it back. SharedState restores the user and the global parameter afterwards.
 */
using System;
using System.Collections.Generic;
using Ats.Foundation.Message;
using RALMETEC.Broker.Plugin.Model;
using RALMETEC.Broker.Plugin.Utils;
using RALMETEC.Frame.Utils;
using Xunit;

namespace RALMETEC.Tests.Broker
{
    [Collection("bus")]
    public class SettingsAndCrmTests : IDisposable
    {
        /// <summary>
        /// Created before the test sets LocalEnv.UserInfo, so it captures the earlier user.
        /// </summary>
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
            // The parameter is published before Load; the test expects Load to pick up this push.
            MessageBus.Publish(topic, sp);
            // The server merges the change into the user's parameter and pushes it.
            state.Serve("BrokerSvr", "updateSystemParam", r =>
            {
                // The fake server merges only PriceShow from the request into the pushed parameter
                // and keeps the app settings.
                sp.PriceShow = MsgHelper.Deserialize<SystemParameter>(r).PriceShow;
                MessageBus.Publish(topic, sp);
                return "{\"Code\":\"0000\"}";
            });

            SystemParamHandler.Instance.Load();

            Assert.True(SystemParamHandler.AppSettingIsTrue(Constant.WithResidualQuantity));
            Assert.False(SystemParamHandler.AppSettingIsTrue(Constant.WithShortNameLGB));
            // A key missing from ClientAppSettings reads as false.
            Assert.False(SystemParamHandler.AppSettingIsTrue("unknown"));
            // PriceShow "3" counts as manual mode here, and "2" does in the pricing tests, while
            // "1" below does not.
            Assert.True(SystemParamHandler.IsManualMode());
            SystemParamHandler.Instance.UpdateSystemParameter(new SystemParameter { PriceShow = "1" });
            Assert.False(SystemParamHandler.IsManualMode());
        }
    }
}
