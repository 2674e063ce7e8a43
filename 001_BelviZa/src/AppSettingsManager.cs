using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace BelviZa
{
    /// <summary>
    /// The settings of the embedded appsettings.json, read once on first use. The dictionary can be
    /// changed afterwards; code that reads a setting later sees the new value.
    /// </summary>
    public static class AppSettingsManager
    {
        public static Dictionary<string, string> Settings { get; } = Load();

        private static Dictionary<string, string> Load()
        {
            using (var stream = typeof(AppSettingsManager).Assembly.GetManifestResourceStream("BelviZa.appsettings.json"))
            using (var reader = new StreamReader(stream))
            {
                return JsonConvert.DeserializeObject<Dictionary<string, string>>(reader.ReadToEnd());
            }
        }
    }
}
