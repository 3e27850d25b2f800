using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Linq;

namespace Devart.LinqInsight.Implementation
{
	/// <summary>
	/// Reads the connection strings and NHibernate settings of the projects' configuration files
	/// (the mappings go from an assembly name or folder to its configuration file).
	/// </summary>
	public static class ConfigUtils
	{
		// The file each loaded connection came from (Mono's configuration has no CurrentConfiguration).
		private static readonly ConditionalWeakTable<ConnectionStringSettings, string> sources = new ConditionalWeakTable<ConnectionStringSettings, string>();

		public static string GetConfigFilePath(ConnectionStringSettings settings)
		{
			string file;
			return sources.TryGetValue(settings, out file) ? file : null;
		}

		public static Dictionary<string, ConnectionStringSettings> LoadConnectionStrings(string configPath, string location, Dictionary<string, string> configMappings)
		{
			var result = new Dictionary<string, ConnectionStringSettings>();
			string file;
			if (!configMappings.TryGetValue(configPath ?? String.Empty, out file) && !configMappings.TryGetValue(location ?? String.Empty, out file))
				file = configMappings.Values.FirstOrDefault(File.Exists);
			if (String.IsNullOrEmpty(file) || !File.Exists(file))
				return result;
			var map = new ExeConfigurationFileMap { ExeConfigFilename = file };
			Configuration configuration = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
			foreach (ConnectionStringSettings settings in configuration.ConnectionStrings.ConnectionStrings)
			{
				result[settings.Name] = settings;
				sources.Remove(settings);
				sources.Add(settings, file);
			}
			return result;
		}

		/// <summary>
		/// "name=Northwind" (as an Entity Framework context names its connection) gives "Northwind";
		/// any other text gives null.
		/// </summary>
		public static string ParseEfConfigSectionName(string value)
		{
			if (String.IsNullOrEmpty(value))
				return null;
			int equals = value.IndexOf('=');
			if (equals < 0 || value.IndexOf(';') >= 0)
				return null;
			if (!String.Equals(value.Substring(0, equals).Trim(), "name", StringComparison.OrdinalIgnoreCase))
				return null;
			string name = value.Substring(equals + 1).Trim();
			return name.Length == 0 ? null : name;
		}

		/// <summary>
		/// The session factory properties of the first configuration file that holds a
		/// hibernate-configuration section; configPath is set to that file when it was not set.
		/// </summary>
		public static Dictionary<string, string> ExtractNHibernateProperties(Dictionary<string, string> configFiles, ref string configPath)
		{
			var properties = new Dictionary<string, string>();
			var files = new List<string>();
			if (!String.IsNullOrEmpty(configPath))
				files.Add(configPath);
			files.AddRange(configFiles.Values);
			foreach (string file in files.Where(File.Exists))
			{
				XElement section = XDocument.Load(file).Descendants().FirstOrDefault(e => e.Name.LocalName == "hibernate-configuration");
				if (section == null)
					continue;
				foreach (XElement property in section.Descendants().Where(e => e.Name.LocalName == "property"))
				{
					XAttribute name = property.Attribute("name");
					if (name != null)
						properties[name.Value] = property.Value.Trim();
				}
				if (String.IsNullOrEmpty(configPath))
					configPath = file;
				break;
			}
			return properties;
		}
	}
}
