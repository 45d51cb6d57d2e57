/*
 * Checks the loader's fallbacks. A raw value that is not a settings list, a list without
 * TipsAdmin, and a TipsAdmin holding cut-off JSON each leave no administrators, no token and no
 * print flags. A TipsAdmin value holding JSON that was serialized again as a string is still read.
 */
using LormeDor.Back.Tips.Settings;
using Newtonsoft.Json;
using Resto.Common.Plugins;
using Resto.Data;
using Xunit;

namespace LormeDor.Back.Tips.Tests
{
    public class SettingsLoaderTests
    {
        [Fact]
        public void AStoredValueThatCantBeReadGivesEmptySettings()
        {
            var stores = new[]
            {
                Host.Store(new User[0], "not a list of settings"),
                Host.Store(new User[0], new TextBox { Key = "Other", Value = "{}" }),
                Host.Store(new User[0], new TextBox { Key = "TipsAdmin", Value = "{\"AdminsTips\":" })
            };

            // Each Host.Start call writes a new temp store, so the cases cannot affect one
            // another.
            foreach (var store in stores)
            {
                Host.Start(store);

                Assert.Empty(SettingsLoader.AdminsTips);
                Assert.Null(SettingsLoader.Token);
                var checks = SettingsLoader.PrintingChecks;
                Assert.False(checks.GuestBill || checks.Receipt || checks.DeliveryInvoice);
            }
        }

        [Fact]
        public void AValueStoredAsAQuotedJsonStringIsRead()
        {
            var json = JsonConvert.SerializeObject(new SettingsData { Token = "t" });
            // Serializing the JSON text a second time wraps it in quotes and escapes its contents.
            Host.Start(Host.Store(new User[0], new TextBox { Key = "TipsAdmin", Value = JsonConvert.SerializeObject(json) }));

            Assert.Equal("t", SettingsLoader.Token);
        }
    }
}
