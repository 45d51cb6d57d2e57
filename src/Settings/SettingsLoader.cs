/*
 * Static holder of the plugin's settings, read from the plugin settings entity whose key matches
 * the plugin assembly id. LoadConfig replaces the cached SettingsData with what CheckAndUpdate
 * reads. When no such entity exists, CreateNewSettings builds one holding an empty SettingsData
 * and sends it through the front update service. The getters read the cached object and substitute
 * empty defaults for missing parts.
 */
using LormeDor.Back.Tips.DTOs;
using Newtonsoft.Json;
using Resto.Common.Plugins;
using Resto.Data;
using Resto.Framework.Data;
using Resto.UI.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using MessageBox = System.Windows.Forms.MessageBox;


namespace LormeDor.Back.Tips.Settings
{
    public static class SettingsLoader
    {
        static private SettingsData _instance = new SettingsData();

        static public List<AdminTips> AdminsTips
        {
            get
            {
                if (_instance.AdminsTips == null)
                {
                    // The new list is not stored, so items added to it are lost; assign the
                    // property to keep changes.
                    return new List<AdminTips>();
                }

                return _instance.AdminsTips;
            }
            set => _instance.AdminsTips = value;
        }

        public static string Token
        {
            get
            {
                // The null-conditional makes this getter return null after a failed LoadConfig has
                // cleared _instance.
                return _instance?.Token;
            }
            set => _instance.Token = value;
        }

        public static PrintingChecks PrintingChecks
        {
            get
            {
                if (_instance.PrintingChecks == null)
                {
                    return new PrintingChecks();
                }

                return _instance.PrintingChecks;
            }
            set => _instance.PrintingChecks = value;
        }

        public static bool LoadConfig()
        {
            try
            {
                _instance = CheckAndUpdate();
                return true;
            }
            catch (Exception e)
            {
                _instance = null;
                MessageBox.Show(e.Message);
                return false;
            }
        }

        public static Resto.Data.PluginSettings CreateNewSettings()
        {
            List<Setting> settings = new List<Setting>();
            TextBox textBoxSettingsData = new TextBox()
            {
                LabelText = "TipsAdmin",
                Key = "TipsAdmin",
                IsReadonly = false,
                Value = JsonConvert.SerializeObject(new SettingsData())
            };

            settings.Add(textBoxSettingsData);
            string rawValue = PluginSettingsService.Serialize(settings);

            // A fresh Guid identifies the new entity, keyed by TipsPlugin.AssemblyId so that
            // CheckAndUpdate finds it on the next read.
            var pluginSettings = new Resto.Data.PluginSettings(Guid.NewGuid(), TipsPlugin.AssemblyId, "TipsAdmin", rawValue);
            IServiceMethodCall<object> callUpdatePluginSettings = ServiceClientFactory.FrontUpdateService.UpdatePluginSettings(new List<ByValue<Resto.Data.PluginSettings>>
            {
                new ByValue<Resto.Data.PluginSettings>(pluginSettings)
            });
            new AsyncCallHelper<object>().Call(callUpdatePluginSettings);
            return pluginSettings;
        }

        public static SettingsData CheckAndUpdate()
        {
            try
            {
                SettingsData settingData = null;
                Resto.Data.PluginSettings settingsTips = null;
                var all = EntityManager.INSTANCE.GetAll<Resto.Data.PluginSettings>();
                try
                {
                    // A missing entry is turned into an exception, so the catch below creates the
                    // default one.
                    settingsTips = all.FirstOrDefault(s => s.PluginKey == TipsPlugin.AssemblyId);
                    if (settingsTips == null)
                        throw new InvalidOperationException();
                }
                catch (Exception)
                {
                    settingsTips = CreateNewSettings();
                }

                var settingValue = PluginSettingsService.Deserialize(settingsTips.RawValue);
#pragma warning disable IDE0007
                // The settings list must contain a TipsAdmin element; if it is absent or not a
                // TextBox, the exception from First or from reading Value falls to the outer
                // catch.
                TextBox firstSetElement = settingValue.First(s => s.Key == "TipsAdmin") as TextBox;
#pragma warning restore IDE0007
                var dataSerialized = firstSetElement.Value;
                try
                {
                    settingData = JsonConvert.DeserializeObject<SettingsData>(dataSerialized);
                }
                catch (JsonException)
                {
                    // Fallback for a value stored as a quoted, escaped JSON string: for
                    // "{\"Token\":\"a\"}" with its outer quotes, Substring drops the first and
                    // last characters, and removing the backslashes leaves {"Token":"a"}.
                    dataSerialized = dataSerialized.Substring(1, dataSerialized.Length - 2).Replace("\\", "");
                    settingData = JsonConvert.DeserializeObject<SettingsData>(dataSerialized);
                }
                return settingData;
            }
            catch
            {
                // Any failure yields an empty SettingsData, so LoadConfig still reports success.
                return new SettingsData();
            }
        }

    }
}
