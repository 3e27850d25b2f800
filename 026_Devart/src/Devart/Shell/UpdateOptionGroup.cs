/*
 * Holds the update settings as named options with default values and stores them under an
 * "Updates" subkey of the shell's current-user registry root. SaveUpdateOptions opens that key or
 * creates it, removes the values already there, writes the options and closes the key in a finally
 * block. LoadUpdateOptions starts from the constructor defaults and overlays what the key holds.
 * It returns the defaults unchanged when the key does not exist.
 */
using System;
using System.Runtime.CompilerServices;
using Devart.Shell.Common.OptionGroup;
using Microsoft.Win32;

namespace Devart.Shell {
	/// <summary>
	/// UpdateOptions contains the update settings.
	/// </summary>
	public class UpdateOptionGroup : SimpleOptionGroup
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public UpdateOptionGroup()
		{
			// These calls set the defaults that LoadUpdateOptions returns for any value the
			// registry lacks.
			AddOption("LastCheckUpdates", string.Empty);
			AddOption("ProductUserLogin", string.Empty);
			AddOption("ProductUserPassword", string.Empty);
			AddOption("ProductSaveLoginInfo", false);
			AddOption("ProductSaveInstallation", false);
			AddOption("ProductJustDownload", false);
			AddOption("ProductUpdatePath", string.Empty);
			AddOption("DownloadedProductVersion", string.Empty);
			AddOption("IsRegisteredProduct", false);
			// The default update folder is the user's Personal (Documents) folder, resolved when
			// the object is built.
			AddOption("ProductUpdateFolder", Environment.GetFolderPath(Environment.SpecialFolder.Personal));
			AddOption("CanAutoUpdate", true);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void SaveUpdateOptions(UpdateOptionGroup options)
		{
			RegistryKey rkey = Registry.CurrentUser.OpenSubKey(ServiceManager.Shell.GetRegistryRoot(RegistryHive.CurrentUser) + "\\Updates", true);
			if (rkey == null)
				rkey = Registry.CurrentUser.CreateSubKey(ServiceManager.Shell.GetRegistryRoot(RegistryHive.CurrentUser) + "\\Updates");
			else {
				// An existing key is emptied first, so after saving it holds only the values that
				// Save writes.
				foreach (string valueName in rkey.GetValueNames())
					rkey.DeleteValue(valueName, false);
			}
			if (rkey != null) {
				try {
					// Save runs inside try so that the key is closed even if writing throws.
					options.Save(rkey);
				} finally {
					rkey.Close();
				}
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static UpdateOptionGroup LoadUpdateOptions()
		{
			UpdateOptionGroup updateOptions = new UpdateOptionGroup();
			RegistryKey rkey = Registry.CurrentUser.OpenSubKey(ServiceManager.Shell.GetRegistryRoot(RegistryHive.CurrentUser) + "\\Updates");
			if (rkey != null) {
				try {
					// Load reads over the defaults, so a missing value keeps its constructor
					// default.
					updateOptions.Load(rkey);
				} finally {
					rkey.Close();
				}
			}
			return updateOptions;
		}
	}
}
