/*
 * Holds the update-related settings as one option group and moves them to and from the Updates
 * subkey under the current user's shell registry root. The constructor registers six options with
 * their defaults. SaveUpdateOptions creates the subkey if it is missing, or else deletes every
 * value already in it, and then writes the group. As a result, values the group does not write are
 * not left behind. LoadUpdateOptions starts from the defaults and overlays whatever the subkey
 * holds, so it returns the defaults when the subkey is absent.
 */
using Devart.Shell.Common.OptionGroup;
using Devart.Shell.Common.Utils;
using Microsoft.Win32;

namespace Devart.Shell
{
    class UpdateOptionGroup : SimpleOptionGroup
    {
        /// <summary>
        /// Appended directly to the shell's registry root path, so it carries its own leading
        /// backslash.
        /// </summary>
        private const string UpdatesFolder = @"\Updates";

        public UpdateOptionGroup()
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
            // Opened writable because existing values are deleted and new ones written through
            // this same key.
            RegistryKey updateKey = Registry.CurrentUser.OpenSubKey(ServiceManager.Shell.GetRegistryRoot(RegistryHive.CurrentUser) + UpdatesFolder, true);
            if (updateKey == null)
            {
                updateKey = Registry.CurrentUser.CreateSubKey(ServiceManager.Shell.GetRegistryRoot(RegistryHive.CurrentUser) + UpdatesFolder);
            }
            else
            {
                foreach (string value in updateKey.GetValueNames())
                {
                    // The false argument keeps a value that is already gone from raising an
                    // exception.
                    updateKey.DeleteValue(value, false);
                }
            }
           
            if (updateKey != null)
                try
                {
                    options.Save(updateKey);
                }
                finally
                {
                    updateKey.Close();
                }
            
        }

        public static UpdateOptionGroup LoadUpdateOptions()
        {
            UpdateOptionGroup options = new UpdateOptionGroup();
            // Opened read-only; when the subkey does not exist, the constructor's defaults are
            // returned unchanged.
            RegistryKey updateKey = Registry.CurrentUser.OpenSubKey(ServiceManager.Shell.GetRegistryRoot(RegistryHive.CurrentUser) + UpdatesFolder);
            if (updateKey != null)
                try
                {
                    options.Load(updateKey);
                }
                finally
                {
                    updateKey.Close();
                }
            return options;
        }
    }
}
