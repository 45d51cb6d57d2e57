using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using LormeDor.Back.Tips.ClientApi;
using LormeDor.Back.Tips.ClientApi.DTOs;
using LormeDor.Back.Tips.Settings;
using Resto.BackApi.Core;
using Resto.Common.Plugins;
using Resto.Data;
using Resto.Framework.Data;
using Resto.Framework.UI.Common;
using Newtonsoft.Json;
using TipsService;
using Xunit;
using MenuItem = Resto.BackApi.Core.MenuItem;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace LormeDor.Back.Tips.Tests
{
    /// <summary>
    /// What the back office does around the plug-in in a test: a store of its own, the plug-in's
    /// start, the tabs of its window, and a person who answers its message boxes.
    /// </summary>
    internal static class Host
    {
        public const string AdminPhone = "+79001112233";

        public static readonly string ServiceUrl = $"http://127.0.0.1:{FreePort()}/api/v2/";

        /// <summary>
        /// Points the plug-in's UrlTips at the tips service that the tests start on this machine.
        /// </summary>
        static Host()
        {
            var settings = (ApplicationSettingsBase)typeof(TipsPlugin).Assembly
                .GetType("LormeDor.Back.Tips.Properties.Settings").GetProperty("Default").GetValue(null);
            settings["UrlTips"] = ServiceUrl;
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// The last code the service sent (by SMS or mail).
        /// </summary>
        public static string LastCode(StringWriter log)
        {
            return Regex.Matches(log.ToString(), @"код (\d+)").Cast<Match>().Last().Groups[1].Value;
        }

        /// <summary>
        /// The sign-in that InputNumberWPF and CheckSmsCodeWPF make, then the tab's SaveData.
        /// </summary>
        public static void SignIn(StringWriter log)
        {
            var login = ClientApiMethods.Login(new RequestLogin { Phone = AdminPhone, UserType = RequestLogin.UserTypes.Administrator });
            Assert.Equal(HttpStatusCode.OK, login.StatusCode);
            var response = ClientApiMethods.CheckSms(new RequestSms { Phone = AdminPhone, Code = LastCode(log) });
            var data = JsonConvert.DeserializeObject<ResponseSms>(response.Content.ReadAsStringAsync().Result);
            SettingsLoader.Token = data.Token;
            TipsController.SyncAdminWithApi(data.UserCode, AdminPhone);
            new TipsController(null).SaveData();
        }

        /// <summary>
        /// Starts the plug-in again on the same store, as after a restart of the host.
        /// </summary>
        public static MenuGroup Restart()
        {
            EntityManager.ResetInstance();
            return new TipsPlugin().MenuGroup;
        }
        /// <summary>
        /// A store with these users and the plug-in's settings record holding these entries.
        /// </summary>
        public static string Store(IEnumerable<User> users, params Setting[] entries)
        {
            return Store(users, PluginSettingsService.Serialize(entries.ToList()));
        }

        public static string Store(IEnumerable<User> users, string rawValue)
        {
            var key = new Guid(typeof(TipsPlugin).Assembly.GetCustomAttribute<GuidAttribute>().Value);
            var record = new PluginSettings(Guid.NewGuid(), key, "TipsAdmin", rawValue);
            return JsonConvert.SerializeObject(new { User = users, PluginSettings = new[] { record } });
        }

        /// <summary>
        /// Starts the plug-in on a new store holding the given JSON (an empty store when null).
        /// </summary>
        public static MenuGroup Start(string storeJson = null)
        {
            EntityManager.StorePath = Path.Combine(Path.GetTempPath(), "tips-store-" + Guid.NewGuid() + ".json");
            if (storeJson != null)
                File.WriteAllText(EntityManager.StorePath, storeJson);
            EntityManager.ResetInstance();
            return new TipsPlugin().MenuGroup;
        }

        private static Form window;

        /// <summary>
        /// Opens the group's item with this name in the tabs of a new window and gives its control.
        /// </summary>
        public static T Open<T>(MenuGroup group, string name) where T : UserControl
        {
            window?.Dispose();
            window = new Form();
            TabManager.INSTANCE.Tabs = new TabControl { Dock = DockStyle.Fill };
            window.Controls.Add(TabManager.INSTANCE.Tabs);
            window.Show();
            TabManager.INSTANCE.OpenTab(group.Items.Cast<MenuItem>().Single(i => i.QualifyingId == name).TabPage);
            return (T)TabManager.INSTANCE.Tabs.SelectedTab.Controls[0];
        }

        /// <summary>
        /// The settings as the store holds them now, read by the plug-in's own loader.
        /// </summary>
        public static SettingsData Saved()
        {
            EntityManager.ResetInstance();
            return SettingsLoader.CheckAndUpdate();
        }

        public static T Find<T>(Control root, Func<T, bool> which) where T : Control
        {
            return root.Controls.OfType<T>().Where(which)
                .Concat(root.Controls.Cast<Control>().Select(c => Find(c, which)).Where(c => c != null))
                .FirstOrDefault();
        }

        public static DataGridView Grid(Control root)
        {
            return Find<DataGridView>(root, g => true);
        }

        public static Button Button(Control root, string text)
        {
            return Find<Button>(root, b => b.Text == text);
        }

        /// <summary>
        /// A click on the content of a grid's cell, as a mouse makes it.
        /// </summary>
        public static void Click(DataGridView grid, string column, int row)
        {
            typeof(DataGridView).GetMethod("OnCellContentClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(grid, new object[] { new DataGridViewCellEventArgs(grid.Columns[column].Index, row) });
        }

        /// <summary>
        /// Runs the action, answering each message box it shows; gives the boxes' texts.
        /// </summary>
        public static List<string> Answer(DialogResult answer, Action action)
        {
            var texts = new List<string>();
            using (var timer = new Timer { Interval = 20 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (var box in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                    {
                        var text = box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                        texts.Add(text?.GetValue(box) as string ?? box.Text);
                        box.DialogResult = answer;
                    }
                };
                timer.Start();
                action();
            }
            return texts;
        }
    }

    /// <summary>
    /// A test against the tips service stand-in, started from its seed for each test; the codes
    /// it sends are written into the log.
    /// </summary>
    public abstract class ServiceTests : IDisposable
    {
        protected readonly StringWriter log = new StringWriter();
        private readonly TipsServer service;

        protected ServiceTests()
        {
            service = new TipsServer(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "tips-seed.json"), log);
            service.Start(Host.ServiceUrl);
        }

        public void Dispose()
        {
            service.Dispose();
        }
    }
}
