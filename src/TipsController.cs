/*
 * Holds the tip admin's settings in SettingsLoader statics, refreshes them from the tips client
 * API, and saves them as a JSON entry in the plugin's settings record. SyncAdminWithApi fetches
 * the admin's point users and profile, merges them with the stored admin and replaces
 * SettingsLoader.AdminsTips. It reads SettingsLoader.Token, so a token must be set before it runs.
 * SaveData copies the static values into a SettingsData object, and SaveSettings writes that
 * object through the front update service, creating the record if none matches
 * TipsPlugin.AssemblyId. CheckAuth tests the stored token against the first admin, and Close and
 * CloseWithoutSave remove the current tab.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Windows.Forms;
using LormeDor.Back.Tips.ClientApi;
using LormeDor.Back.Tips.ClientApi.DTOs;
using LormeDor.Back.Tips.DTOs;
using LormeDor.Back.Tips.Settings;
using Newtonsoft.Json;
using Resto.Common.Plugins;
using Resto.Data;
using Resto.Framework.Data;
using Resto.Framework.UI.Common;
using Resto.UI.Common;
using Resto.UI.Common.Helpers;
using Button = System.Windows.Forms.Button;
using TextBox = Resto.Common.Plugins.TextBox;
using Resto.BackApi.Core.BackgroundTask.Extensions;

namespace LormeDor.Back.Tips
{
    public class TipsController
    {
        /// <summary>
        /// Filled by SaveData just before SaveSettings serializes it.
        /// </summary>
        private SettingsData _settingsData = new SettingsData();
        private static readonly System.Web.Script.Serialization.JavaScriptSerializer _serializer = new System.Web.Script.Serialization.JavaScriptSerializer();

        private readonly UserControl UserControl;
        private readonly IWin32Window form;

        public TipsController(UserControl userControl)
        {
            UserControl = userControl;
        }

        public void OnLoadData()
        {
            try
            {
                // Starts a background task whose only work is to turn off UI cancellation; any
                // exception from starting it is discarded.
                UserControl.StartBackgroundTask(context => { context.DisableUiCancellation(); });
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns true only on an OK answer for the first stored admin; an empty admin list throws
        /// at index 0 and, like any other failure, yields false.
        /// </summary>
        public static bool CheckAuth()
        {
            try
            {
                var responseGetUserInfo =
                    ClientApiMethods.GetUserInfo(SettingsLoader.AdminsTips[0].UserCode, SettingsLoader.Token);

                if (responseGetUserInfo.StatusCode == HttpStatusCode.OK)
                    return true;
                return false;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// userCode and phone default to the first stored admin's values, so with an empty
        /// AdminsTips both must be given or First throws; every error is rethrown to the caller.
        /// </summary>
        public static void SyncAdminWithApi(string userCode = null, string phone = null)
        {
            try
            {
                var admin = new AdminTips(userCode);
                if (userCode == null)
                    userCode = SettingsLoader.AdminsTips.First().UserCode;
                admin.UserCode = userCode;

                var responseGetAdminPointUsers = ClientApiMethods.GetAdminPointUsers(userCode, SettingsLoader.Token);
                var content = responseGetAdminPointUsers.Content.ReadAsStringAsync().Result;


                // A non-OK answer is read as an error body and turned into an exception whose
                // message joins its errors, which ends the sync before SettingsLoader is changed.
                if (responseGetAdminPointUsers.StatusCode != HttpStatusCode.OK)
                {
                    var error = JsonConvert.DeserializeObject<ResponceError>(content);
                    throw new Exception(string.Join(", ", error.Errors));
                }

                var tipsUsers = JsonConvert.DeserializeObject<List<AdminPointUser>>(content)
                    .Select(s => new TipUser(s.IsActive, s.Id, s.FullName, s.Code, s.PayUrl)).ToList();

                // Merges by Code: stored users are kept as they are and only fetched users with a
                // new Code are appended; e.g. stored codes A,B and fetched B,C give A,B,C, with
                // B's stored entry kept.
                if (SettingsLoader.AdminsTips.Count != 0)
                {
                    var oldUsers = SettingsLoader.AdminsTips.First().Users;
                    if (oldUsers.Count != 0)
                    {
                        admin.Users = oldUsers;
                        var needToAdd = tipsUsers.Where(w => !oldUsers.Exists(e => e.Code == w.Code));
                        admin.Users.AddRange(needToAdd);
                    }
                    else
                    {
                        admin.Users = tipsUsers;
                    }
                }
                else
                {
                    admin.Users = tipsUsers;
                }

                // Profile fields are filled only on an OK answer; otherwise they keep whatever the
                // new AdminTips object holds.
                var responseInfo = ClientApiMethods.GetUserInfo(userCode, SettingsLoader.Token);

                if (responseInfo.StatusCode == HttpStatusCode.OK)
                {
                    var responseInfoContent = responseInfo.Content.ReadAsStringAsync().Result;
                    var userInfo = JsonConvert.DeserializeObject<ResponseUserInfo>(responseInfoContent);
                    admin.NameSmall = userInfo.NameSmall;
                    admin.OrgName = userInfo.FullName;
                    admin.FullName = userInfo.NameSmall;
                    admin.Email = userInfo.Email;
                    admin.Address = userInfo.Address;
                }

                if (phone == null)
                    phone = SettingsLoader.AdminsTips.First().Phone;
                admin.Phone = phone;

                // In both branches the list ends up holding only this admin; the lookup just
                // decides whether IikoGuid values are carried over.
                var existAdmin = SettingsLoader.AdminsTips.FirstOrDefault(f => f.UserCode == admin.UserCode);

                if (existAdmin == null)
                {
                    SettingsLoader.AdminsTips = new List<AdminTips> {admin};
                }
                else
                {
                    // Copies IikoGuid by Code from the stored admin's linked users onto the
                    // fetched users; those objects are all of admin.Users when no stored users
                    // existed, and only the appended ones otherwise.
                    var syncedUsers = existAdmin.Users
                        .Where(w => w.IikoGuid != null);

                    tipsUsers.ForEach(x => x.IikoGuid = syncedUsers
                        .FirstOrDefault(f => f.Code == x.Code)?.IikoGuid);

                    existAdmin = admin;
                    SettingsLoader.AdminsTips = new List<AdminTips> {existAdmin};
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public void SaveData()
        {
            try
            {
                // Takes the static values as they are at this moment, so the saved JSON matches
                // the current state.
                _settingsData.AdminsTips = SettingsLoader.AdminsTips;
                _settingsData.Token = SettingsLoader.Token;
                _settingsData.PrintingChecks = SettingsLoader.PrintingChecks;
                SaveSettings();
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public void Close()
        {
            TabManager.INSTANCE.DeleteCurrentTab();
        }
        public void CloseWithoutSave()
        {
            // Answering No keeps the tab open; Yes closes it with nothing saved.
            if (GuiUtil.ShowYesNoMessageBox(form, "Выйти без изменений?") == DialogResult.No)
                return;
            Close();
        }

        /// <summary>
        /// Rewrites the plugin's setting list so it holds one TipsAdmin entry with the new JSON,
        /// keeps every other entry, and sends the record to the server.
        /// </summary>
        private void SaveSettings()
        {
            var json = _serializer.Serialize(_settingsData);
            var settings = EntityManager.INSTANCE.GetAll<PluginSettings>()
                               .FirstOrDefault(c => c.PluginKey == TipsPlugin.AssemblyId)
                           ?? CreateSettingsRecord();
            var stngList = PluginSettingsService.Deserialize(settings.RawValue);

            // Removing before adding leaves a single TipsAdmin entry even if the list held
            // several.
            stngList.RemoveAll(s => s.Key == "TipsAdmin");
            stngList.Add(new TextBox {LabelText = "TipsAdmin", Key = "TipsAdmin", IsReadonly = false, Value = json});
            var serialized = PluginSettingsService.Serialize(stngList);
            settings.RawValue = serialized;
            var updateCall = ServiceClientFactory.FrontUpdateService.UpdatePluginSettings(new List<ByValue<PluginSettings>>
            {
                new ByValue<PluginSettings>(settings)
            });
            new AsyncCallHelper<object>().Call(updateCall);
        }

        /// <summary>
        /// Inserts a record with an empty setting list, then reads it back through EntityManager;
        /// the result is null if that read finds no record with the plugin's key.
        /// </summary>
        public PluginSettings CreateSettingsRecord()
        {
            var serializedSettings = PluginSettingsService.Serialize(new List<Setting>());
            var settings = new PluginSettings(Guid.NewGuid(), TipsPlugin.AssemblyId, "TipsAdmin", serializedSettings);
            var insertCall = ServiceClientFactory.FrontUpdateService.UpdatePluginSettings(new List<ByValue<PluginSettings>>
            {
                new ByValue<PluginSettings>(settings)
            });
            new AsyncCallHelper<object>().Call(insertCall);
            settings = EntityManager.INSTANCE.GetAll<PluginSettings>()
                .FirstOrDefault(s => s.PluginKey == TipsPlugin.AssemblyId);
            return settings;
        }
    }
}
