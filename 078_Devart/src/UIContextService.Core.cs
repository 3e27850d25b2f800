/*
 * Routes export, import and reset of a named settings category to the object that owns it. The
 * category map is read once from a registry tree under HKEY_LOCAL_MACHINE and cached in a static
 * field. SetRegistryPath must therefore be called before the first category operation, and later
 * path changes have no effect.
 */
using System;
using System.Collections.Generic;
using Devart.Shell;
using Microsoft.Win32;
using System.Xml;

/// <summary>
/// Constains categories and identifiers of users settings
/// </summary>
internal sealed class CategorySettingsStore
{
	public const string CategoryKey = "Category";
	public const string CategoryIdKey = "CategoryId";
	public const string ModuleIdKey = "ModuleId";
	private static Dictionary<string, UserSettingInfo> options;
	private static string userSettingsPath;
	
	public static void SetRegistryPath(string registryPath)
	{
		userSettingsPath = registryPath;
	}

	public static void ExportCategory(string category, XmlTextWriter xml)
	{
		GetOptions();
		UserSettingInfo option = options[category];
		GetSetting(option.ModuleId).ExportSettings(option.Category, xml);
	}

	public static void ImportCategory(string category, XmlTextReader xml)
	{
		GetOptions();
		UserSettingInfo option = options[category];
		GetSetting(option.ModuleId).ImportSettings(option.Category, xml);
	}

	public static void ResetCategory(string category)
	{
		GetOptions();
		UserSettingInfo option = options[category];
		GetSetting(option.ModuleId).ResetSettings(option.Category);
	}

	private static IUserSettings GetSetting(Guid moduleId)
	{
		// An empty module id means the settings belong to the global options service rather than a
		// loaded module.
		if (moduleId == Guid.Empty)
			return ServiceManager.Options as IUserSettings;
		return ServiceManager.Modules.LoadModule(moduleId) as IUserSettings;
	}

	private static void GetOptions()
	{
		if (options == null)
		{
			options = new Dictionary<string, UserSettingInfo>();
			RegistryKey key = Registry.LocalMachine.OpenSubKey(userSettingsPath);
			InitializeSettingInfo(key);
		}
	}

	private static void InitializeSettingInfo(RegistryKey key)
	{
		UserSettingInfo oo = UserSettingInfo.Empty;

		// The CategoryId value is what gets passed to the settings owner, while the Category value
		// only serves as the lookup key.
		oo.Category = (string)key.GetValue(CategoryIdKey);
		string category = (string)key.GetValue(CategoryKey);

		string moduleId = (string)key.GetValue(ModuleIdKey);
		if (moduleId != null)
			oo.ModuleId = new Guid(moduleId);

		// Keys are visited parent first and depth first, so the first key naming a category keeps
		// it and later duplicates are ignored.
		if (!UserSettingInfo.IsEmpty(oo))
			if (!options.ContainsKey(category))
				options.Add(category, oo);

		string[] names = key.GetSubKeyNames();
		foreach (string name in names)
		{
			InitializeSettingInfo(key.OpenSubKey(name));
		}
	}
}
