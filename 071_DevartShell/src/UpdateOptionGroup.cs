/*
 * Holds the update options with their defaults and moves them to and from an Updates subkey under
 * the shell's current-user registry root. UpdateHelper loads one instance and saves it after each
 * change.
 */
using Devart.Shell.Common;
using Microsoft.Win32;
using Devart.Shell.Common.OptionGroup;

namespace Devart.Shell
{
  internal class UpdateOptionGroup : SimpleOptionGroup
  {
    private const string UpdatesFolder = "\\Updates";

    public UpdateOptionGroup()
      : base()
    {
      AddOption("LastCheckUpdates", string.Empty);
      AddOption("ProductSaveLoginInfo", false);
      AddOption("ProductSaveInstallation", false);
      AddOption("ProductUpdatePath", string.Empty);
      AddOption("DownloadedProductVersion", string.Empty);
      AddOption("CanAutoUpdate", true);
    }

    public static void SaveUpdateOptions(UpdateOptionGroup options)
    {
      RegistryKey updateKey = Registry.CurrentUser.OpenSubKey(ServiceManager.Shell.GetRegistryRoot(RegistryHive.CurrentUser) + UpdatesFolder, true);
      if (updateKey == null)
      {
        updateKey = Registry.CurrentUser.CreateSubKey(ServiceManager.Shell.GetRegistryRoot(RegistryHive.CurrentUser) + UpdatesFolder);
      }
      else
      {
        // Existing values are deleted before saving, so a value the group no longer holds does not
        // remain in the key.
        foreach (string s in updateKey.GetValueNames())
        {
          updateKey.DeleteValue(s, false);
        }
      }

      if (updateKey != null)
      {
        try
        {
          options.Save(updateKey);
        }
        finally
        {
          updateKey.Close();
        }
      }
    }

    public static UpdateOptionGroup LoadUpdateOptions()
    {
      // The constructor's defaults stay in place when the key does not exist yet, as on a first
      // run.
      UpdateOptionGroup result = new UpdateOptionGroup();
      RegistryKey updateKey = Registry.CurrentUser.OpenSubKey(ServiceManager.Shell.GetRegistryRoot(RegistryHive.CurrentUser) + UpdatesFolder);
      if (updateKey != null)
      {
        try
        {
          result.Load(updateKey);
        }
        finally
        {
          updateKey.Close();
        }
      }

      return result;
    }
  }
}
