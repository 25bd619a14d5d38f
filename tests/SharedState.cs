using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using Ats.Foundation.Message;
using RALMETEC.Broker.Plugin.Model;
using RALMETEC.Broker.Plugin.Utils;
using RALMETEC.Common.CRM;
using RALMETEC.Frame.Utils;
using BillConsts = RALMETEC.Bill.Plugin.Utils.Consts;

namespace RALMETEC.Tests
{
    /// <summary>The tests run in the client's culture (zh-CN), whatever the machine's.</summary>
    internal static class ClientCulture
    {
        [ModuleInitializer]
        internal static void Set()
        {
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = new CultureInfo("zh-CN");
        }
    }

    /// <summary>
    /// The settings the plug-ins share and tests change: the CRM file, the bill reservation file,
    /// the session user, the server host, the broker's system parameter and order flow. Made before a test
    /// changes them and disposed after it, it puts them back, removes the bus handlers it registered and
    /// deletes the temp files it handed out.
    /// </summary>
    internal sealed class SharedState : IDisposable
    {
        private readonly string crmFile = CRMDataHandler.Instance.DatabaseFile;
        private readonly string xmlPath = BillConsts.Xmlpath;
        private readonly UserInfo user = LocalEnv.UserInfo;
        private readonly string host = LocalEnv.ServerInfo.Host;
        private readonly SystemParameter systemParameter = SystemParamHandler.GlobSystemParameter;
        private readonly RalmetecBrokerOrderFlow orderFlow = OrderHelper.OrderFlow;
        private readonly List<string> files = new List<string>();
        private readonly List<(string, string)> handlers = new List<(string, string)>();

        /// <summary>Plays a server on one service id and topic until dispose.</summary>
        public void Serve(string svrId, string topic, Func<string, string> handler)
        {
            MessageBus.RegisterHandler(svrId, topic, handler);
            handlers.Add((svrId, topic));
        }

        /// <summary>A loopback port that nothing listens on now, for a test's own HTTP server.</summary>
        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>A new path in the temp folder, deleted on dispose.</summary>
        public string TempFile(string extension)
        {
            string file = Path.Combine(Path.GetTempPath(), "ralmetec-test-" + Guid.NewGuid().ToString("N") + extension);
            files.Add(file);
            return file;
        }

        public void Dispose()
        {
            CRMDataHandler.Instance.DatabaseFile = crmFile;
            BillConsts.Xmlpath = xmlPath;
            LocalEnv.UserInfo = user;
            LocalEnv.ServerInfo.Host = host;
            SystemParamHandler.GlobSystemParameter = systemParameter;
            OrderHelper.OrderFlow = orderFlow;
            handlers.ForEach(h => MessageBus.RegisterHandler(h.Item1, h.Item2, null));
            files.ForEach(File.Delete);
        }
    }

    /// <summary>
    /// The broker's order loop on a thread of its own for one test. The loop runs for the life of the
    /// program; interrupting its wait is the only way it ends, which dispose does.
    /// </summary>
    internal sealed class OrderLoop : IDisposable
    {
        private readonly Thread loop = new Thread(() =>
        {
            try
            {
                OrderHelper.HandleOrder();
            }
            catch (ThreadInterruptedException)
            {
            }
        });

        public OrderLoop()
        {
            loop.Start();
        }

        public void Dispose()
        {
            do
            {
                loop.Interrupt();
            }
            while (!loop.Join(100));
        }
    }
}
