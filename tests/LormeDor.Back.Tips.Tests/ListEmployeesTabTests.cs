/*
 * Drives the recipients tab against a tips service that the ServiceTests base starts fresh for
 * each test. The tests check what the grid shows, which message boxes each click raises and what
 * the settings record holds afterwards. Most tests build a store from the Users array and sign the
 * administrator in through the service. They then restart the plug-in, so the tab opens with the
 * token and administrator that the sign-in saved. Links are read back through Host.Saved, which
 * resets the store and reloads it with the plug-in's own loader. Rows are found by employee name,
 * not by a fixed index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using LormeDor.Back.Tips.ClientApi;
using LormeDor.Back.Tips.ClientApi.DTOs;
using LormeDor.Back.Tips.DTOs;
using LormeDor.Back.Tips.ListEmployees;
using LormeDor.Back.Tips.Settings;
using Newtonsoft.Json.Linq;
using Resto.Data;
using Xunit;

namespace LormeDor.Back.Tips.Tests
{
    /// <summary>
    /// Inheriting ServiceTests gives each test its own service and log, and Host.SignIn reads the
    /// sign-in code from that log.
    /// </summary>
    public class ListEmployeesTabTests : ServiceTests
    {
        private const string Tab = "Список получателей";
        /// <summary>
        /// These are generated once when the class loads. Assertions only compare saved links with
        /// them, so their values never matter.
        /// </summary>
        private static readonly Guid Ivanova = Guid.NewGuid();
        private static readonly Guid Petrov = Guid.NewGuid();

        /// <summary>
        /// Each user covers one case the tab must sort out: an international phone, no phone, a
        /// phone the service rejects, a deleted employee, and a user that is not an employee. Only
        /// the first three appear in the grid, in this order.
        /// </summary>
        private static readonly User[] Users =
        {
            new User { Id = Ivanova, ChildName = "Иванова Анна", Phone = "+79161234501", Employee = true },
            new User { Id = Petrov, ChildName = "Петров Сергей", Employee = true },
            new User { Id = Guid.NewGuid(), ChildName = "Орлов Игорь", Phone = "12-34", Employee = true },
            new User { Id = Guid.NewGuid(), ChildName = "Сидоров Олег", Phone = "+79161234503", Employee = true, Deleted = true },
            new User { Id = Guid.NewGuid(), ChildName = "Касса 1" }
        };

        /// <summary>
        /// The tab, opened after the seeded administrator signed in.
        /// </summary>
        private DataGridView SignedIn()
        {
            Host.Start(Host.Store(Users));
            Host.SignIn(log);
            // Restart runs the plug-in again on the same store, so the tab is built from the state
            // that SignIn saved.
            return Host.Grid(Host.Open<ListEmployeesUserControl>(Host.Restart(), Tab));
        }

        private static int Row(DataGridView grid, string employee)
        {
            // Single throws when no row or more than one row has this name, so each lookup also
            // checks that every employee is listed once.
            return grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells["IikoEmployee"].Value == employee).Index;
        }

        private static Guid? SavedLink(string recipient)
        {
            // This assumes exactly one saved administrator. The recipient is picked by full name,
            // and null means no employee is linked to it.
            return Host.Saved().AdminsTips.Single().Users.First(u => u.FullName == recipient).IikoGuid;
        }

        [Fact]
        public void OpenListsEmployeesNotDeletedWithTheirLinks()
        {
            Host.Start(Host.Store(Users));
            Host.SignIn(log);
            // Links recipient R1 directly in the loader's state, as if it had been linked earlier.
            // The save writes it, so the restarted tab reads it from the store.
            SettingsLoader.AdminsTips[0].Users.Single(u => u.Code == "R1").IikoGuid = Petrov;
            new TipsController(null).SaveData();

            var grid = Host.Grid(Host.Open<ListEmployeesUserControl>(Host.Restart(), Tab));

            // The deleted employee and the non-employee user are left out.
            Assert.Equal(new[] { "Иванова Анна", "Петров Сергей", "Орлов Игорь" },
                grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["IikoEmployee"].Value));
            var linked = grid.Rows[Row(grid, "Петров Сергей")];
            Assert.Equal("Петров Сергей", linked.Cells["TipsEmployee"].Value);
            Assert.Equal("https://tips.example/pay/R1", linked.Cells["PaymentLink"].Value);
            Assert.Equal("Отвязать", linked.Cells["Sync"].Value);
            Assert.Equal(true, linked.Cells["Synced"].Value);
            // An employee with no link shows the create/link caption instead of unlink.
            Assert.Equal("Создать/Привязать", grid["Sync", Row(grid, "Иванова Анна")].Value);
        }

        [Fact]
        public void LinkAfterPickingARecipientSavesIt()
        {
            var grid = SignedIn();
            var row = Row(grid, "Петров Сергей");

            // Setting the cell value stands for a pick in the combo box. The content click that
            // follows must leave the pick in place, which the next assert checks.
            grid["TipsEmployee", row].Value = "Кузнецов Павел";
            Host.Click(grid, "TipsEmployee", row);
            Assert.Equal("Кузнецов Павел", grid["TipsEmployee", row].Value);
            // OK closes the single confirmation box, and Answer returns its text.
            var shown = Host.Answer(DialogResult.OK, () => Host.Click(grid, "Sync", row));

            Assert.Equal(new[] { "Сотрудник Петров Сергей связан с получателем чаевых Кузнецов Павел." }, shown);
            Assert.Equal(Petrov, SavedLink("Кузнецов Павел"));
            // After linking, the row's button turns to the unlink caption.
            Assert.Equal("Отвязать", grid["Sync", Row(grid, "Петров Сергей")].Value);
        }

        [Fact]
        public void UnlinkClearsTheLinkAndSavesIt()
        {
            var grid = SignedIn();
            var row = Row(grid, "Петров Сергей");
            // Linking first makes the next click on the same row an unlink.
            grid["TipsEmployee", row].Value = "Петров Сергей";
            Host.Answer(DialogResult.OK, () => Host.Click(grid, "Sync", row));

            var shown = Host.Answer(DialogResult.OK, () => Host.Click(grid, "Sync", Row(grid, "Петров Сергей")));

            Assert.Equal(new[] { "Петров Сергей успешно отвязан." }, shown);
            Assert.Null(SavedLink("Петров Сергей"));
            Assert.Equal("Создать/Привязать", grid["Sync", Row(grid, "Петров Сергей")].Value);
        }

        [Fact]
        public void CreateWithTheEmployeesPhoneMakesTheRecipientAndLinksIt()
        {
            var grid = SignedIn();

            // Yes accepts the employee's phone from the store. A second box then confirms that the
            // recipient was created.
            var shown = Host.Answer(DialogResult.Yes, () => Host.Click(grid, "Sync", Row(grid, "Иванова Анна")));

            Assert.Equal(new[] { "Использовать номер телефона указанный в iiko - +79161234501 ?",
                "Иванова Анна успешно добавлен в систему чаевых." }, shown);
            // Reads administrator A1001's recipients straight from the service, to check that the
            // phone was sent there and not only stored locally.
            var created = JArray.Parse(ClientApiMethods.GetAdminPointUsers("A1001", SettingsLoader.Token)
                .Content.ReadAsStringAsync().Result).Single(r => (string)r["fullname"] == "Иванова Анна");
            Assert.Equal("+79161234501", (string)created["phone"]);
            Assert.Equal(Ivanova, SavedLink("Иванова Анна"));
            Assert.Equal("Отвязать", grid["Sync", Row(grid, "Иванова Анна")].Value);
        }

        [Fact]
        public void CreateShowsTheServicesError()
        {
            var grid = SignedIn();

            var shown = Host.Answer(DialogResult.Yes, () => Host.Click(grid, "Sync", Row(grid, "Орлов Игорь")));

            // Only the last box is checked, which holds the service's rejection of the short local
            // number. The saved recipients stay R1 and R2, so nothing was added.
            Assert.Equal("Неверный номер телефона: 12-34", shown.Last());
            Assert.Equal(new[] { "R1", "R2" }, Host.Saved().AdminsTips.Single().Users.Select(u => u.Code));
        }

        /// <summary>
        /// The signed-in administrator after another one, so its recipients are not the first's.
        /// </summary>
        [Fact]
        public void WithTwoAdministratorsLinkUnlinkAndCreateReachTheSecondOnesRecipients()
        {
            Host.Start(Host.Store(Users));
            Host.SignIn(log);
            // An empty administrator is inserted ahead of the signed-in one, which moves it to
            // index 1. The assertions can then tell whether each action reached index 1 rather
            // than index 0.
            SettingsLoader.AdminsTips.Insert(0, new AdminTips("A0900"));
            new TipsController(null).SaveData();
            var grid = Host.Grid(Host.Open<ListEmployeesUserControl>(Host.Restart(), Tab));

            grid["TipsEmployee", Row(grid, "Петров Сергей")].Value = "Кузнецов Павел";
            var linked = Host.Answer(DialogResult.OK, () => Host.Click(grid, "Sync", Row(grid, "Петров Сергей")));
            var unlinked = Host.Answer(DialogResult.OK, () => Host.Click(grid, "Sync", Row(grid, "Петров Сергей")));
            Host.Answer(DialogResult.Yes, () => Host.Click(grid, "Sync", Row(grid, "Иванова Анна")));

            Assert.Equal(new[] { "Сотрудник Петров Сергей связан с получателем чаевых Кузнецов Павел." }, linked);
            Assert.Equal(new[] { "Петров Сергей успешно отвязан." }, unlinked);
            var saved = Host.Saved().AdminsTips;
            // The inserted administrator stays empty, so no action touched it.
            Assert.Empty(saved[0].Users);
            Assert.Null(saved[1].Users.Single(u => u.Code == "R2").IikoGuid);
            Assert.Equal(Ivanova, saved[1].Users.Single(u => u.FullName == "Иванова Анна").IikoGuid);
        }

        [Fact]
        public void RefreshRebindsTheRecipients()
        {
            // The tab opens before sign-in, and before the new recipient exists on the service.
            var control = Host.Grid(Host.Open<ListEmployeesUserControl>(Host.Start(Host.Store(Users)), Tab));
            Host.SignIn(log);
            ClientApiMethods.AddNewUserToAdmin(new RequestAddNewUserToAdmin
                { UserCode = "A1001", Phone = "+79990001122", FullName = "Новиков Иван" }, SettingsLoader.Token);
            // This refresh updates only the loader's copy of the administrator. Clicking the
            // refresh button then has to carry the new recipient into the combo column.
            TipsController.SyncAdminWithApi();

            Host.Button(control.Parent, "↻").PerformClick();

            // The expected list follows the service's order, with the recipient added here last.
            Assert.Equal(new[] { "Петров Сергей", "Кузнецов Павел", "Новиков Иван" },
                (string[])((DataGridViewComboBoxColumn)control.Columns["TipsEmployee"]).DataSource);
        }

        [Fact]
        public void SaveLinksEveryRowWithAPickedRecipient()
        {
            var grid = SignedIn();
            // Two rows get picks and the third gets none. The save button should link exactly the
            // picked rows.
            grid["TipsEmployee", Row(grid, "Иванова Анна")].Value = "Кузнецов Павел";
            grid["TipsEmployee", Row(grid, "Петров Сергей")].Value = "Петров Сергей";

            Host.Button(grid.Parent, "🖫").PerformClick();

            Assert.Equal(Ivanova, SavedLink("Кузнецов Павел"));
            Assert.Equal(Petrov, SavedLink("Петров Сергей"));
            Assert.Equal(new[] { "Отвязать", "Отвязать", "Создать/Привязать" },
                grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["Sync"].Value));
        }

        [Fact]
        public void AClickWithNoAdministratorWarnsAndDoesNothingElse()
        {
            // No sign-in happens, so the store has users but no administrator.
            var grid = Host.Grid(Host.Open<ListEmployeesUserControl>(Host.Start(Host.Store(Users)), Tab));

            var shown = Host.Answer(DialogResult.Yes, () => Host.Click(grid, "Sync", 0));

            Assert.Equal(new[] { "В системе нет авторизированных администраторов." }, shown);
            // Null AdminsTips in the reloaded data shows that the click saved nothing.
            Assert.Null(Host.Saved().AdminsTips);
        }
    }
}
