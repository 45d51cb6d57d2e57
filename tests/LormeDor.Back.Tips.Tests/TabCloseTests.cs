/*
 * Checks the tab controller's two ways out on the print templates tab. Close removes the tab and
 * disposes its control. CloseWithoutSave asks first and closes only on Yes.
 */
using System.Windows.Forms;
using LormeDor.Back.Tips.PrintTemplates;
using Resto.Framework.UI.Common;
using Xunit;

namespace LormeDor.Back.Tips.Tests
{
    public class TabCloseTests
    {
        [Fact]
        public void CloseClosesTheCurrentTab()
        {
            var control = Host.Open<PrintTemplatesUserControl>(Host.Start(), "Шаблоны печати");

            control.Controller.Close();

            Assert.Empty(TabManager.INSTANCE.Tabs.TabPages);
            Assert.True(control.IsDisposed);
        }

        [Fact]
        public void CloseWithoutSaveClosesOnlyAfterYes()
        {
            var control = Host.Open<PrintTemplatesUserControl>(Host.Start(), "Шаблоны печати");

            var asked = Host.Answer(DialogResult.No, control.Controller.CloseWithoutSave);
            Assert.Equal(new[] { "Выйти без изменений?" }, asked);
            // After No, the tab is still open, so the same call can be tried again with Yes.
            Assert.Single(TabManager.INSTANCE.Tabs.TabPages);

            Host.Answer(DialogResult.Yes, control.Controller.CloseWithoutSave);
            Assert.Empty(TabManager.INSTANCE.Tabs.TabPages);
        }
    }
}
