/*
 * Registers the plugin's navigation group with the host, with tabs for the tip admin, the
 * recipient list and print templates. Each read of MenuGroup also sets the static AssemblyId from
 * the assembly's Guid attribute and loads the settings. It must therefore run before any code that
 * looks up the settings record by that id.
 */
using System;
using Resto.BackApi.Core;
using Resto.BackApi.Core.Plugin;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Drawing;
using LormeDor.Back.Tips.Admin;
using LormeDor.Back.Tips.PrintTemplates;
using LormeDor.Back.Tips.ListEmployees;
using LormeDor.Back.Tips.Settings;
using MessageBox = System.Windows.Forms.MessageBox;

namespace LormeDor.Back.Tips
{
    public class TipsPlugin : INavBarPlugin
    {
        public static Guid AssemblyId;
        public MenuGroup MenuGroup
        {
            get
            {
                var getId = Assembly.GetExecutingAssembly().GetCustomAttribute<GuidAttribute>().Value;

                if (!Guid.TryParse(getId, out AssemblyId))
                {
                    MessageBox.Show("Failed loading - please, contact support", "Я.Чаевые");
                }

                var menuItems = new List<BaseMenuItem>();

                // If loading the settings or creating a tab throws, the message is shown and the
                // group is returned with only the items added so far, none when LoadConfig fails.
                try
                {
                    SettingsLoader.LoadConfig();

                    menuItems.Add(new MenuItem(new AdminTabPage("Администратор чаевых"), "Администратор чаевых"));
                    menuItems.Add(new MenuItem(new ListEmployeesTabPage("Список получателей"), "Список получателей"));
                    menuItems.Add(new MenuItem(new PrintTemplatesTabPage("Шаблоны печати"), "Шаблоны печати"));
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.Message, "Я. Чаевые");
                }

                return new MenuGroup("Я. Чаевые", menuItems.ToArray(), "LormeDor_Tips_PluginGroup", (Color?) null);
            }
        }

        public void SetAdapter(IPluginAdapter adapter)
        {
        }
    }
}
