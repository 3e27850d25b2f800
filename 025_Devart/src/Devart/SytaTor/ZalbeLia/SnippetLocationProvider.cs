/*
 * Resolves the per-user directory that holds code snippets for one provider. The directory is
 * stored as the "DirectoryPath" value in a current-user registry key made from the shell's
 * registry root, "CodeSnippets" and the provider's name. Reading Path returns the stored value; if
 * there is none, the default folder is written to the registry and returned. Writing Path stores
 * the value, creating the key first when it is missing.
 */
using System;
using System.IO;
using System.Security;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.ServiceManager;
using Microsoft.Win32;

namespace Devart.SytaTor.ZalbeLia
{
    public abstract class SnippetLocationProvider : ISnippetLocationProvider
    {
        public abstract Guid ProviderId { get; }
        protected abstract string ProviderName { get; }

        /// <summary>
        /// If no value is stored and the registry write fails, the getter still returns the default
        /// folder, so it does not return null on that path.
        /// </summary>
        public string Path
        {
            get
            {
                string path = GetUserLocation();
                if (!string.IsNullOrEmpty(path))
                    return path;

                return GetDefaultLocation();
            }
            // Null or empty values are ignored, so this setter cannot clear a stored location.
            set
            {
                if (!string.IsNullOrEmpty(value))
                    SetUserLocation(value);
            }
        }

        private void SetUserLocation(string location)
        {
            using (RegistryKey subKey = OpenRegistrySubKey(writable: true))
            {
                if (subKey == null)
                {
                    CreateUserLocation();
                    // Retries once after creating the key; if the key still cannot be opened, the
                    // path is not stored.
                    using (RegistryKey retryKey = OpenRegistrySubKey(writable: true))
                        retryKey?.SetValue("DirectoryPath", location);
                }
                else
                {
                    subKey.SetValue("DirectoryPath", location);
                }
            }
            
        }

        /// <summary>
        /// Reading has a side effect: when no value is stored, CreateUserLocation writes the
        /// default folder to the registry and returns it, or returns null if it threw.
        /// </summary>
        private string GetUserLocation()
        {
            string userLocaltion = GetCurrentUserLocation();
            if (string.IsNullOrEmpty(userLocaltion))
                userLocaltion = CreateUserLocation();
            return userLocaltion;
        }

        private string CreateUserLocation()
        {
            try
            {
                // Disposal runs in reverse order, so the provider subkey closes before its
                // parents. Without the product key nothing is stored and the default is returned.
                using (RegistryKey productKey = Registry.CurrentUser.OpenSubKey(Shell.ServiceManager.Shell.GetRegistryRoot(), writable: true))
                using (RegistryKey snippetsKey = productKey?.CreateSubKey("CodeSnippets"))
                using (RegistryKey subKey = snippetsKey?.CreateSubKey(ProviderName))
                {
                    string location = GetDefaultLocation();
                    subKey?.SetValue("DirectoryPath", location);
                    return location;
                }
            }
            catch (ArgumentException ex)
            {
                // Only ArgumentException and SecurityException are caught here; any other registry
                // exception reaches the caller.
                Tracer.WriteException(ex);
            }
            catch (SecurityException ex)
            {
                Tracer.WriteException(ex);
            }
            return null;
        }

        /// <summary>
        /// The global:: qualifier is required because the Path property of this class hides
        /// System.IO.Path inside its members.
        /// </summary>
        private string GetDefaultLocation()
        {
            return global::System.IO.Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                Shell.ServiceManager.Shell.ProductInfo.GetString(ProductInfoString.Vendor),
                Shell.ServiceManager.Shell.ProductInfo.GetString(ProductInfoString.EditionName),
                "Snippets");
        }

        private string GetCurrentUserLocation()
        {
            using (RegistryKey subKey = OpenRegistrySubKey())
                return (string)subKey?.GetValue("DirectoryPath");
        }

        /// <summary>
        /// The key opens read-only unless writable is set; OpenSubKey returns null when the key is
        /// missing, which callers check.
        /// </summary>
        private RegistryKey OpenRegistrySubKey(bool writable = false)
        { 
            return Registry.CurrentUser.OpenSubKey(Shell.ServiceManager.Shell.GetRegistryRoot() + @"\CodeSnippets\" + ProviderName, writable);
        }
        protected SnippetLocationProvider() { }
    }
}
