/*
 * Shape of the JSON kept in the plugin's TipsAdmin setting; any property can be null after
 * deserializing.
 */
using LormeDor.Back.Tips.DTOs;
using System.Collections.Generic;

namespace LormeDor.Back.Tips.Settings
{
    public class SettingsData
    {
        public List<AdminTips> AdminsTips { get; set; }

        public string Token{ get; set; }

        public PrintingChecks PrintingChecks { get; set; }

    }
}
