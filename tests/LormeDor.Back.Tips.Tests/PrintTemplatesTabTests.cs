/*
 * Opens the print templates tab on stores built with chosen TipsAdmin entries and checks that its
 * three check boxes show the saved print flags. Saving must rewrite the settings record with one
 * TipsAdmin entry, even when the store held two, while keeping every other entry.
 */
using System.Linq;
using System.Windows.Forms;
using LormeDor.Back.Tips.PrintTemplates;
using Resto.Common.Plugins;
using Resto.Data;
using Resto.Framework.Data;
using Xunit;
using TextBox = Resto.Common.Plugins.TextBox;

namespace LormeDor.Back.Tips.Tests
{
    public class PrintTemplatesTabTests
    {
        private const string Tab = "Шаблоны печати";

        private static TextBox Entry(string key, string value)
        {
            return new TextBox { Key = key, LabelText = key, Value = value };
        }

        private static bool[] Boxes(Control control)
        {
            // Box order matches the stored flags. For example, GuestBill false, Receipt true,
            // DeliveryInvoice true gives false, true, true.
            return new[] { "Пречек", "Чек", "Накладная доставки" }
                .Select(text => Host.Find<CheckBox>(control, c => c.Text == text).Checked).ToArray();
        }

        [Fact]
        public void OpenShowsTheSavedChoice()
        {
            var control = Host.Open<PrintTemplatesUserControl>(Host.Start(Host.Store(new User[0], Entry("TipsAdmin",
                "{\"PrintingChecks\":{\"GuestBill\":false,\"Receipt\":true,\"DeliveryInvoice\":true}}"))), Tab);

            Assert.Equal(new[] { false, true, true }, Boxes(control));
        }

        [Fact]
        public void SaveWritesTheChoiceIntoOneTipsAdminEntryAndKeepsTheOthers()
        {
            // Two TipsAdmin entries around an unrelated key check that the save folds them into
            // one, placed after the kept entry.
            var control = Host.Open<PrintTemplatesUserControl>(Host.Start(Host.Store(new User[0],
                Entry("TipsAdmin", "{}"), Entry("Other", "kept"), Entry("TipsAdmin", "{}"))), Tab);
            Host.Find<CheckBox>(control, c => c.Text == "Пречек").Checked = true;
            Host.Find<CheckBox>(control, c => c.Text == "Накладная доставки").Checked = true;

            var shown = Host.Answer(DialogResult.OK, Host.Button(control, "Сохранить").PerformClick);

            Assert.Equal(new[] { "Шаблоны печати сохранены." }, shown);
            EntityManager.ResetInstance();
            var entries = PluginSettingsService.Deserialize(EntityManager.INSTANCE.GetAll<PluginSettings>().Single().RawValue);
            Assert.Equal(new[] { "Other", "TipsAdmin" }, entries.Select(e => e.Key));
            Assert.Equal("kept", ((TextBox)entries[0]).Value);
            // Reopening after a restart reads the flags back from the store. The unticked receipt
            // box stays false.
            Assert.Equal(new[] { true, false, true }, Boxes(Host.Open<PrintTemplatesUserControl>(Host.Restart(), Tab)));
        }
    }
}
