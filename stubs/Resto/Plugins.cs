// Stand-in for the back-office program's plug-in settings (Resto.Common.Plugins): a plug-in keeps
// a list of settings, serialized into the RawValue of its PluginSettings record.
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace Resto.Common.Plugins
{
    [XmlInclude(typeof(TextBox))]
    public class Setting
    {
        public string Key { get; set; }

        public string LabelText { get; set; }

        public bool IsReadonly { get; set; }
    }

    public class TextBox : Setting
    {
        public string Value { get; set; }
    }

    public static class PluginSettingsService
    {
        private static readonly XmlSerializer serializer = new XmlSerializer(typeof(List<Setting>));

        /// <summary>
        /// Each item keeps its type: a TextBox comes back a TextBox.
        /// </summary>
        public static string Serialize(List<Setting> settings)
        {
            var writer = new StringWriter();
            serializer.Serialize(writer, settings);
            return writer.ToString();
        }

        public static List<Setting> Deserialize(string rawValue)
        {
            return (List<Setting>)serializer.Deserialize(new StringReader(rawValue));
        }
    }
}
