using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using LormeDor.Back.Tips.Admin;
using LormeDor.Back.Tips.ClientApi;
using LormeDor.Back.Tips.ClientApi.DTOs;
using LormeDor.Back.Tips.Settings;
using Newtonsoft.Json;
using Xunit;

namespace LormeDor.Back.Tips.Tests
{
    public class AdminTabTests : ServiceTests
    {
        private const string Tab = "Администратор чаевых";
        /// <summary>
        /// The tab, opened after the seeded administrator signed in and the host restarted.
        /// </summary>
        private AdminControl SignedIn()
        {
            Host.Start();
            Host.SignIn(log);
            return Host.Open<AdminControl>(Host.Restart(), Tab);
        }

        private static DataGridViewRow Row(AdminControl control)
        {
            // Single throws unless the grid has exactly one row, so every check through Row also
            // asserts that only one administrator is listed.
            return Host.Grid(control).Rows.Cast<DataGridViewRow>().Single();
        }

        [Fact]
        public void OpenListsTheSavedAdministratorAndDisablesSignIn()
        {
            // The sign-in button is enabled while no administrator is saved and disabled once one
            // is, as the two halves of this test show.
            var empty = Host.Open<AdminControl>(Host.Start(), Tab);
            Assert.Empty(Host.Grid(empty).Rows);
            Assert.True(Host.Button(empty, "Авторизация").Enabled);

            var control = SignedIn();

            Assert.Equal("A1001", Row(control).Cells["CodeTip"].Value);
            Assert.Equal("Смирнов Алексей", Row(control).Cells["FullName"].Value);
            Assert.Equal("Ресторан «Лорм»", Row(control).Cells["NameInstitution"].Value);
            Assert.False(Host.Button(control, "Авторизация").Enabled);
        }

        [Fact]
        public void SignInSavesTheAdministratorWithItsRecipientsAndToken()
        {
            SignedIn();

            var saved = Host.Saved();
            var admin = Assert.Single(saved.AdminsTips);
            Assert.Equal("A1001", admin.UserCode);
            Assert.Equal(Host.AdminPhone, admin.Phone);
            // Codes are compared in order, so a save that reorders the recipients fails here.
            Assert.Equal(new[] { "R1", "R2" }, admin.Users.Select(u => u.Code));
            Assert.False(string.IsNullOrEmpty(saved.Token));
            Assert.Equal(SettingsLoader.Token, saved.Token);
        }

        [Fact]
        public void RefreshKeepsTheLinksAndAppendsOnlyNewRecipients()
        {
            var control = SignedIn();
            var employee = Guid.NewGuid();
            // Links an employee to the first recipient before the refresh; the check below shows
            // the refresh keeps that link instead of rebuilding the list.
            SettingsLoader.AdminsTips[0].Users[0].IikoGuid = employee;
            // TipsServer numbers a new recipient as the highest id over all administrators plus
            // one: with ids 1 and 2 seeded it gets 3 and code "R3", which the refresh must append
            // after R1 and R2.
            ClientApiMethods.AddNewUserToAdmin(new RequestAddNewUserToAdmin
                { UserCode = "A1001", Phone = "+79990001122", FullName = "Новиков Иван" }, SettingsLoader.Token);
            // The grid's FullName column shows name_small and NameInstitution shows fullname, so
            // the refreshed FullName cell must read the NameSmall sent here.
            ClientApiMethods.EditAdminInfo(new RequestEditAdminInfo
                { UserCode = "A1001", NameSmall = "Орлова Мария", FullName = "Кафе «Лорм»" }, SettingsLoader.Token);

            Host.Button(control, "↻").PerformClick();

            var users = SettingsLoader.AdminsTips.Single().Users;
            Assert.Equal(new[] { "R1", "R2", "R3" }, users.Select(u => u.Code));
            Assert.Equal(employee, users[0].IikoGuid);
            Assert.Equal("Орлова Мария", Row(control).Cells["FullName"].Value);
        }

        [Fact]
        public void RefreshWithNoAdministratorWarnsAndCallsNothing()
        {
            var control = Host.Open<AdminControl>(Host.Start(), Tab);

            var shown = Host.Answer(DialogResult.OK, Host.Button(control, "↻").PerformClick);

            Assert.Equal(new[] { "В системе нет авторизированных администраторов." }, shown);
        }

        [Fact]
        public void UnlinkAfterYesRemovesTheAdministratorAndEnablesSignIn()
        {
            var control = SignedIn();

            // Clicks the delete cell of the only row and answers Yes to the question that names
            // the administrator.
            var shown = Host.Answer(DialogResult.Yes, () => Host.Click(Host.Grid(control), "DeleteButton", 0));

            Assert.StartsWith("Разорвать связь с администратором Я. Чаевых Смирнов Алексей", Assert.Single(shown));
            Assert.Empty(Host.Grid(control).Rows);
            Assert.True(Host.Button(control, "Авторизация").Enabled);
            Assert.Empty(Host.Saved().AdminsTips);
        }

        /// <summary>
        /// AdminEditWPF's calls (save, then the e-mail and phone codes), then the rest of ChangeClick.
        /// </summary>
        [Fact]
        public void EditChangesTheAdministratorOnTheServiceAndTheGridShowsIt()
        {
            var control = SignedIn();
            var token = SettingsLoader.Token;

            Assert.Equal(HttpStatusCode.OK, ClientApiMethods.EditAdminInfo(new RequestEditAdminInfo
                { UserCode = "A1001", NameSmall = "Орлова Мария", FullName = "Кафе «Лорм»", City = "Тверь" }, token).StatusCode);
            // With no code the service only sends one and answers OK; the e-mail is not changed
            // yet.
            Assert.Equal(HttpStatusCode.OK, ClientApiMethods.EditEmail("new@lorm.example", null, "A1001", token).StatusCode);
            // Codes are drawn from 1000 to 9999, so "1" never matches; Confirm throws before
            // removing the pending code, so the real code still works on the next call.
            Assert.Equal(HttpStatusCode.BadRequest, ClientApiMethods.EditEmail("new@lorm.example", "1", "A1001", token).StatusCode);
            Assert.Equal(HttpStatusCode.OK, ClientApiMethods.EditEmail("new@lorm.example", Host.LastCode(log), "A1001", token).StatusCode);
            Assert.Equal(HttpStatusCode.OK, ClientApiMethods.EditPhone("+79005556677", null, "A1001", token).StatusCode);
            Assert.Equal(HttpStatusCode.OK, ClientApiMethods.EditPhone("+79005556677", Host.LastCode(log), "A1001", token).StatusCode);
            TipsController.SyncAdminWithApi(null, null);
            control.FillGrid(SettingsLoader.AdminsTips);
            control.Controller.SaveData();

            Assert.Equal("Орлова Мария", Row(control).Cells["FullName"].Value);
            Assert.Equal("Кафе «Лорм»", Row(control).Cells["NameInstitution"].Value);
            Assert.Equal("new@lorm.example", Host.Saved().AdminsTips.Single().Email);
            // Login finds the administrator by phone, so it succeeds for the new number only if
            // the phone change was applied on the service.
            Assert.Equal(HttpStatusCode.OK, ClientApiMethods.Login(new RequestLogin { Phone = "+79005556677" }).StatusCode);
        }

        [Fact]
        public void CheckAuthAcceptsOnlyTheStoredTokenOfAnAdministrator()
        {
            Host.Start();
            Assert.False(TipsController.CheckAuth());

            SignedIn();
            Assert.True(TipsController.CheckAuth());

            // A non-empty token that the service never issued is refused too, so merely holding a
            // token is not enough.
            SettingsLoader.Token = "refused";
            Assert.False(TipsController.CheckAuth());
        }

        [Fact]
        public void DeleteAdminUserRemovesTheRecipientOnTheService()
        {
            SignedIn();

            // TipsServer deletes a recipient matching either its code or its numeric id; the code
            // is passed here.
            Assert.Equal(HttpStatusCode.OK, ClientApiMethods.DeleteAdminUser("A1001", "R2", SettingsLoader.Token).StatusCode);

            // Read back from the service rather than from saved settings, so this checks the
            // server-side removal.
            var users = JsonConvert.DeserializeObject<List<AdminPointUser>>(ClientApiMethods
                .GetAdminPointUsers("A1001", SettingsLoader.Token).Content.ReadAsStringAsync().Result);
            Assert.Equal(new[] { "R1" }, users.Select(u => u.Code));
        }

        [Fact]
        public void AServiceErrorBecomesAnExceptionWithItsErrorsJoined()
        {
            var control = SignedIn();
            // With a token other than the one CheckSms issued, TipsServer answers 401 with the one
            // error "Неверный токен"; joining a single error gives just that text.
            SettingsLoader.Token = "refused";

            var error = Assert.Throws<Exception>(() => Host.Button(control, "↻").PerformClick());

            Assert.Equal("Неверный токен", error.Message);
        }
    }
}
