// The host example: does the host's part and no more. It fills LocalEnv from host.settings, loads
// every AbstractPlugin subclass of the three plug-in assemblies, gives each plug-in its own host
// application whose panel is its own TabControl (one page of the main window per plug-in), calls
// its load, and passes the menu's notices to the plug-ins that subscribed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using RALMETEC.Frame.Plugin;
using RALMETEC.Frame.Utils;
using RALMETEC.Frame.Utils.Cfg;

namespace RALMETEC.Host
{
    public static class HostProgram
    {
        private static readonly string[] PluginAssemblies = { "RALMETEC.Bill.Plugin", "RALMETEC.Broker.Plugin", "RALMETEC.Matching.Plugin" };

        [STAThread]
        public static void Main()
        {
            LoadSettings(Path.Combine(AppContext.BaseDirectory, "host.settings"));
            var app = new Application();
            app.Run(new HostWindow(LoadPlugins()));
        }

        /// <summary>Fills LocalEnv from key=value lines.</summary>
        public static void LoadSettings(string file)
        {
            var values = File.ReadAllLines(file)
                .Where(l => l.Contains('=') && !l.TrimStart().StartsWith("#"))
                .Select(l => l.Split(new[] { '=' }, 2))
                .ToDictionary(p => p[0].Trim(), p => p[1].Trim());
            Func<string, string> get = k => values.TryGetValue(k, out var v) ? v : null;
            LocalEnv.UserInfo = new UserInfo { UserId = get("UserId"), UserName = get("UserName"), FullName = get("FullName"), SessionID = get("SessionID") };
            LocalEnv.ServerInfo = new ServerInfo { Host = get("Host") };
            var conf = new ConfInfo();
            foreach (var prop in typeof(ConfInfo).GetProperties())
            {
                string v = get(prop.Name);
                if (v != null)
                {
                    prop.SetValue(conf, prop.PropertyType == typeof(bool) ? (object)(v == "true") : v);
                }
            }
            LocalEnv.ConfInfo = conf;
        }

        /// <summary>Creates every plug-in class of the plug-in assemblies, in assembly order.</summary>
        public static List<AbstractPlugin> LoadPlugins()
        {
            var plugins = new List<AbstractPlugin>();
            foreach (string name in PluginAssemblies)
            {
                Assembly assembly = Assembly.LoadFrom(Path.Combine(AppContext.BaseDirectory, name + ".dll"));
                foreach (Type type in assembly.GetTypes().Where(t => typeof(AbstractPlugin).IsAssignableFrom(t) && !t.IsAbstract))
                {
                    plugins.Add((AbstractPlugin)Activator.CreateInstance(type));
                }
            }
            return plugins;
        }
    }

    public class HostWindow : Window
    {
        /// <summary>The notices of the host's menu: header and topic.</summary>
        private static readonly string[][] Notices =
        {
            new[] { "清算", "RALMETEC_Clear" },
            new[] { "设置", "RALMETEC_Broker_Design" },
            new[] { "机构分组", "RALMETEC_Broker_InstGroup" },
        };

        /// <summary>The menu commands the host hands on through SysEventManage.</summary>
        private static readonly string[] Commands = { "明细", "过桥", "消息", "已删除的订单" };

        private readonly List<AbstractPlugin> plugins;

        public HostWindow(List<AbstractPlugin> plugins)
        {
            this.plugins = plugins;
            Title = "RALMETEC";
            Width = 1280;
            Height = 800;
            var menu = new Menu();
            foreach (var notice in Notices)
            {
                var item = new MenuItem { Header = notice[0] };
                item.Click += (s, e) => Notify(notice[1], null);
                menu.Items.Add(item);
            }
            foreach (string command in Commands)
            {
                var item = new MenuItem { Header = command };
                item.Click += (s, e) => SysEventManage.Publish(ETopic.Copy, command);
                menu.Items.Add(item);
            }
            var unread = new TextBlock { Margin = new Thickness(10, 0, 0, 0) };
            menu.Items.Add(unread);
            var unreadCount = new UnreadCount();
            unreadCount.Changed += n => Dispatcher.Invoke(() => unread.Text = "未读消息: " + n);
            SysEventManage.Subscribe(ETopic.MessageNotice, unreadCount);
            var pages = new TabControl();
            foreach (var plugin in plugins)
            {
                var panel = new TabControl();
                plugin.Application = new PluginApplication(panel);
                pages.Items.Add(new TabItem { Header = plugin.PluginName, Content = panel });
                plugin.Load();
            }
            var root = new DockPanel();
            DockPanel.SetDock(menu, Dock.Top);
            root.Children.Add(menu);
            root.Children.Add(pages);
            Content = root;
            Closed += (s, e) => plugins.ForEach(p => p.BeforeTerminating());
        }

        /// <summary>Passes a host notice to the plug-ins that subscribed to it.</summary>
        private void Notify(string topic, object o)
        {
            foreach (var plugin in plugins)
            {
                plugin.Application.Notify(topic, o);
            }
        }
    }
}
