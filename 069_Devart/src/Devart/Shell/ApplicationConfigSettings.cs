/*
 * Collects appSettings key/value pairs into one dictionary and looks them up by key, returning
 * null for an absent key. When there is no entry assembly, the running executable's config is
 * loaded first, then the given assembly's config, whose values replace any duplicate keys.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Reflection;

namespace Devart.Shell {
	internal class ApplicationConfigSettings {
		private IDictionary<string, string> settings = new Dictionary<string, string>();
		public ApplicationConfigSettings(string shellAssemlyLocation) {
			if (Assembly.GetEntryAssembly() == null) {
				LoadSettingsFromConfig(settings, ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None));
			}
			LoadSettingsFromConfig(settings, ConfigurationManager.OpenExeConfiguration(shellAssemlyLocation));
		}

		private void LoadSettingsFromConfig(IDictionary<string, string> settings, Configuration config) {
			var configSettings = config.AppSettings.Settings;
			for (var i = 0; i < configSettings.Count; i++) {
				var key = configSettings.AllKeys[i];
				settings[key] = configSettings[key].Value;
			}
		}

		public string GetValue(string valueName) {
			string result;
			return settings.TryGetValue(valueName, out result) ? result : null;
		}
	}
}
