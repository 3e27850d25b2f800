/*
 * Collects appSettings key/value pairs from one or two .exe configuration files into one
 * dictionary and answers lookups by key, returning null for a key that none of the files defines.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Reflection;

namespace Devart.Shell
{
    internal class AppConfigSettings
    {
        private IDictionary<string, string> settings = (IDictionary<string, string>)new Dictionary<string, string>();

        public AppConfigSettings(string exePath)
        {
            // With no entry assembly, the running process's own config is read first and the
            // exePath config second, so for a duplicate key the exePath value wins.
            if (Assembly.GetEntryAssembly() == (Assembly)null)
                this.AddSettings(this.settings, ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None));
            this.AddSettings(this.settings, ConfigurationManager.OpenExeConfiguration(exePath));
        }

        private void AddSettings(IDictionary<string, string> target, Configuration configuration)
        {
            KeyValueConfigurationCollection configurationCollection = configuration.AppSettings.Settings;
            for (int index = 0; index < configurationCollection.Count; ++index)
            {
                string key = configurationCollection.AllKeys[index];
                target[key] = configurationCollection[key].Value;
            }
        }

        public string GetValue(string key)
        {
            string str;
            if (this.settings.TryGetValue(key, out str))
                return str;
            return (string)null;
        }
    }
}
