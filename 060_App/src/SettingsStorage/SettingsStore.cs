/*
 * Persists one ExtensionSettings instance as DataContract XML under the user's roaming
 * application-data folder. The static constructor loads it into Current once; a new instance is
 * used when the file is missing or unreadable. Save writes Current back, creating the folder
 * first.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;

namespace SettingsStorage
{
	internal static class SettingsStore
	{
		internal static readonly ExtensionSettings Current;

		private const string FileName = "LinqInsight.settings";

		private static string folderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Devart\\LinqConnect");

		private static string filePath = Path.Combine(SettingsStore.folderPath, "LinqInsight.settings");

		internal static void Save()
		{
			// Errors such as a locked file or denied access are swallowed, so a save can fail
			// without notice.
			try
			{
				if (!Directory.Exists(SettingsStore.folderPath))
				{
					Directory.CreateDirectory(SettingsStore.folderPath);
				}
				using (XmlWriter xmlWriter = XmlWriter.Create(SettingsStore.filePath))
				{
					new DataContractSerializer(typeof(ExtensionSettings)).WriteObject(xmlWriter, SettingsStore.Current);
				}
			}
			catch (Exception)
			{
			}
		}

		private static ExtensionSettings Load()
		{
			ExtensionSettings result = null;
			try
			{
				if (File.Exists(SettingsStore.filePath))
				{
					using (XmlReader xmlReader = XmlReader.Create(SettingsStore.filePath))
					{
						result = (ExtensionSettings)new DataContractSerializer(typeof(ExtensionSettings)).ReadObject(xmlReader);
					}
				}
			}
			catch (Exception)
			{
			}
			if (result == null)
			{
				result = new ExtensionSettings();
			}
			// Runs on loaded and freshly created settings alike.
			result.oXQFfS7Utp();
			return result;
		}

		static SettingsStore()
		{
			SettingsStore.Current = SettingsStore.Load();
		}
	}
}
