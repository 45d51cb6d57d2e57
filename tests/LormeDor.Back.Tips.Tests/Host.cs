using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using LormeDor.Back.Tips.Settings;
using Resto.BackApi.Core;
using Resto.Framework.Data;
using Resto.Framework.UI.Common;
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

        /// <summary>
        /// Opens the group's item with this name in a new window's tabs and gives its control.
        /// </summary>
        public static T Open<T>(MenuGroup group, string name) where T : UserControl
        {
            TabManager.INSTANCE.Tabs = new TabControl();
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
}
