// Host example: stands in for the back-office program that loads the plug-in. It creates the
// plug-in, hands it an adapter, lists its menu group and opens each item's page in a tab.
using System;
using System.Configuration;
using System.IO;
using System.Windows.Forms;
using LormeDor.Back.Tips;
using MenuItem = Resto.BackApi.Core.MenuItem;
using Resto.BackApi.Core.Plugin;
using Resto.Framework.Data;
using Resto.Framework.UI.Common;

namespace BackOffice
{
    internal class PluginAdapter : IPluginAdapter
    {
    }

    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            var folder = AppDomain.CurrentDomain.BaseDirectory;
            EntityManager.StorePath = Path.Combine(folder, ConfigurationManager.AppSettings["StorePath"]);
            if (!File.Exists(EntityManager.StorePath))
                File.Copy(Path.Combine(folder, ConfigurationManager.AppSettings["StoreSeed"]), EntityManager.StorePath);

            // Mono gives a plug-in's user settings their defaults, not the values of this config's
            // userSettings section: hand those on to the plug-in.
            var settings = (ApplicationSettingsBase)typeof(TipsPlugin).Assembly
                .GetType("LormeDor.Back.Tips.Properties.Settings").GetProperty("Default").GetValue(null);
            var section = (ClientSettingsSection)ConfigurationManager.GetSection("userSettings/" + settings.GetType().FullName);
            foreach (SettingElement setting in section.Settings)
                settings[setting.Name] = setting.Value.ValueXml.InnerText;

            Application.EnableVisualStyles();
            var plugin = new TipsPlugin();
            plugin.SetAdapter(new PluginAdapter());
            var group = plugin.MenuGroup;
            Application.ThreadException += (s, e) => MessageBox.Show(e.Exception.Message, group.Name);

            var menu = new TreeView { Dock = DockStyle.Left, Width = 220 };
            var groupNode = menu.Nodes.Add(group.Name);
            foreach (MenuItem item in group.Items)
                groupNode.Nodes.Add(new TreeNode(item.QualifyingId) { Tag = item });
            groupNode.Expand();
            menu.NodeMouseClick += (s, e) =>
            {
                if (e.Node.Tag is MenuItem item)
                    TabManager.INSTANCE.OpenTab(item.TabPage);
            };

            var tabs = new TabControl { Dock = DockStyle.Fill };
            TabManager.INSTANCE.Tabs = tabs;
            var close = new Button { Text = "Закрыть вкладку", Dock = DockStyle.Top };
            close.Click += (s, e) => TabManager.INSTANCE.DeleteCurrentTab();

            var window = new Form { Text = "BackOffice", Width = 1100, Height = 600 };
            window.Controls.Add(tabs);
            window.Controls.Add(close);
            window.Controls.Add(menu);
            Application.Run(window);
        }
    }
}
