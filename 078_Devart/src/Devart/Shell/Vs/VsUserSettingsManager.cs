/*
 * Routes export, import and reset of user settings for a settings category to the controller that
 * owns it. On the first call to any of these, Initialize walks the registry tree under
 * RegistryKeyPath in the local machine hive and records each key's category, category id and
 * module id. Each operation then looks up the category, picks the options service or a loaded
 * module, and passes the stored category to it. The path is read only when the map is first built,
 * and the map is then cached.
 */
using System.Xml;
using Devart.Shell.UI;
using Microsoft.Win32;
using System.Collections.Generic;
using Microsoft.VisualStudio.Shell.Interop;

namespace Devart.Shell.Vs
{
	internal sealed class VsUserSettingsManager
	{
		public const string UserSettingsCategory = "Category";
		public const string UserSettingsCategoryId = "CategoryId";
		public const string UserSettingsModuleId = "ModuleId";

		/// <summary>
		/// Keyed by each key's Category value; it stays null until the first Initialize and is
		/// never rebuilt.
		/// </summary>
		private static Dictionary<string, UserSettingInfo> userSettings;

		private static string registrySettingsRoot;

		public static string RegistryKeyPath
		{
			set
			{
				registrySettingsRoot = value;
			}
		}

		public static void ExportSettings(string vsCategoryId, XmlTextWriter writer)
		{
			Initialize();
			// A category that is not in the map makes the dictionary indexer throw
			// KeyNotFoundException.
			UserSettingInfo info = userSettings[vsCategoryId];
			IUserSettings settings = GetSettingsController(info.ModuleId);

			settings.ExportSettings(info.Category, writer);
		}

		public static void ImportSettings(string vsCategoryId, XmlTextReader reader)
		{
			Initialize();
			UserSettingInfo info = userSettings[vsCategoryId];
			IUserSettings settings = GetSettingsController(info.ModuleId);

			settings.ImportSettings(info.Category, reader);
		}

		public static void ResetSettings(string vsCategoryId)
		{
			Initialize();
			UserSettingInfo info = userSettings[vsCategoryId];
			IUserSettings settings = GetSettingsController(info.ModuleId);

			settings.ResetSettings(info.Category);
		}

		private static IUserSettings GetSettingsController(System.Guid moduleId)
		{
			// An empty id means the key had no ModuleId value, so the shared options service
			// handles the category.
			if (moduleId == System.Guid.Empty)
			{
				return ServiceManager.Options as IUserSettings;
			}
			else
			{
				return ServiceManager.Modules.LoadModule(moduleId) as IUserSettings;
			}
		}

		private static void Initialize()
		{
			// Once the map exists, changing RegistryKeyPath has no effect.
			if (userSettings == null)
			{
				userSettings = new Dictionary<string, UserSettingInfo>();
				using (RegistryKey rootKey = Registry.LocalMachine.OpenSubKey(registrySettingsRoot))
				{
					InitUserSettings(rootKey);
				}
			}
		}

		private static void InitUserSettings(RegistryKey key)
		{
			UserSettingInfo info = UserSettingInfo.Empty;

			// The CategoryId value becomes the category handed to the controller, while the
			// Category value becomes the dictionary key.
			info.Category = (string)key.GetValue(UserSettingsCategoryId);
			string vsCategory = (string)key.GetValue(UserSettingsCategory);
			string moduleId = (string)key.GetValue(UserSettingsModuleId);

			if (moduleId != null)
			{
				// A malformed ModuleId string makes the Guid constructor throw FormatException.
				info.ModuleId = new System.Guid(moduleId);
			}

			if (!UserSettingInfo.IsEmpty(info))
			{
				// A duplicate Category value anywhere in the tree makes Add throw
				// ArgumentException.
				userSettings.Add(vsCategory, info);
			}

			string[] subKeys = key.GetSubKeyNames();

			// Recursion covers the whole subtree, and each subkey is disposed once its own subtree
			// is read.
			foreach (string subkeyName in subKeys)
			{
				using (RegistryKey subKey = key.OpenSubKey(subkeyName))
				{
					InitUserSettings(subKey);
				}
			}
		}
	}
}
