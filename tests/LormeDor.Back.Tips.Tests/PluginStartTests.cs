/*
 * Starts the plug-in on an empty store and checks the name and tab ids of the menu group it
 * returns. It also checks that the start itself writes a settings record keyed by the assembly's
 * Guid attribute, holding a TipsAdmin text-box entry.
 */
using System.Linq;
using Resto.Common.Plugins;
using Resto.Data;
using Resto.Framework.Data;
using Xunit;
using MenuItem = Resto.BackApi.Core.MenuItem;

namespace LormeDor.Back.Tips.Tests
{
    public class PluginStartTests
    {
        [Fact]
        public void StartOnAnEmptyStoreGivesTheGroupAndCreatesTheSettingsRecord()
        {
            var group = Host.Start();

            Assert.Equal("Я. Чаевые", group.Name);
            Assert.Equal(new[] { "Администратор чаевых", "Список получателей", "Шаблоны печати" },
                group.Items.Cast<MenuItem>().Select(i => i.TabPage.GetTabPageId()));
            // The reset makes the record be read back from the store file rather than from the
            // running instance.
            EntityManager.ResetInstance();
            var record = EntityManager.INSTANCE.GetAll<PluginSettings>().Single();
            Assert.Equal(typeof(TipsPlugin).Assembly.GetCustomAttributes(typeof(System.Runtime.InteropServices.GuidAttribute), false)
                .Cast<System.Runtime.InteropServices.GuidAttribute>().Single().Value, record.PluginKey.ToString());
            Assert.IsType<TextBox>(PluginSettingsService.Deserialize(record.RawValue).Single(s => s.Key == "TipsAdmin"));
        }
    }
}
