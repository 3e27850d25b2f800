/*
 * Stores and reads the directory holding one provider's snippets, in the DirectoryPath value of a
 * per-provider subkey under CodeSnippets below the shell's current-user registry root. Reading
 * Path returns the stored value. If that is empty, it creates the key and writes the default path,
 * and if that fails as well, it falls back to GetDefaultPath. Subclasses supply the provider id,
 * the name used as the subkey, and the default path.
 */
using System;
using Devart.Shell.Common;
using Devart.Shell.ServiceManager;
using Microsoft.Win32;

namespace Devart.SytaTor.ZalbeLia
{
    public abstract class SnippetLocationProvider : ISnippetLocationProvider
    {
        public abstract Guid ProviderId { get; }

        protected abstract string ProviderName { get; }

        protected abstract string GetDefaultPath();

        public string Path
        {
            get
            {
                var path = GetProviderPath();
                if (!string.IsNullOrEmpty(path))
                {
                    return path;
                }
                return GetDefaultPath();
            }
            set
            {
                // Null or empty values are ignored, so the stored path cannot be cleared through
                // this setter.
                if (!string.IsNullOrEmpty(value))
                    SavePath(value);
            }
        }
        
        private void SavePath(string value)
        {
            using (var providerKey = ProviderRegistryKey(true))
            {
                // When the key is missing it is created first and the write is retried once. If
                // InitKey fails, the key is still missing and the path is not stored.
                if (providerKey == null)
                {
                    InitKey();
                    using (var retryKey = ProviderRegistryKey(true))
                        retryKey?.SetValue("DirectoryPath", value);
                    return;
                }
                providerKey.SetValue("DirectoryPath", value);
            }
        }

        /// <summary>
        /// Reading has a side effect: when no path is stored, InitKey writes the default one.
        /// </summary>
        private string GetProviderPath()
        {
            var path = GetPathFromKey();
            if (string.IsNullOrEmpty(path))
            {
                path = InitKey();
            }
   
            return path;
        }

        private string InitKey()
        {
            try
            {
                // root is null if the shell root key does not exist; then nothing is stored and
                // the default path is returned.
                using (RegistryKey root = Registry.CurrentUser.OpenSubKey(Shell.ServiceManager.Shell.GetRegistryRoot(RegistryHive.CurrentUser), true))
                {
                    using (RegistryKey keySnippets = root?.CreateSubKey("CodeSnippets"))
                    {
                        using (RegistryKey providerSnippets = keySnippets?.CreateSubKey(ProviderName))
                        {
                            // The default path is returned even when a key along the way was null
                            // and nothing was written.
                            string defaultPath = GetDefaultPath();
                            providerSnippets?.SetValue("DirectoryPath", defaultPath);
                            return defaultPath;
                        }
                    }
                }
            }
            catch (ArgumentException e)
            {
                // Only argument and security errors are traced and turned into a null result; any
                // other exception propagates to the caller.
                Tracer.WriteException(e);
            }
            catch (System.Security.SecurityException e)
            {
                Tracer.WriteException(e);
            }
            return null;
        }

        private string GetPathFromKey()
        {
            using (RegistryKey providerKey = ProviderRegistryKey())
            {
                return (string)providerKey?.GetValue("DirectoryPath");
            }
        }

        /// <summary>
        /// Opens read-only unless writable is requested, and returns null when the provider key
        /// does not exist.
        /// </summary>
        private RegistryKey ProviderRegistryKey(bool writable = false)
        {
            return
                Registry.CurrentUser.OpenSubKey(
                    Shell.ServiceManager.Shell.GetRegistryRoot(RegistryHive.CurrentUser) + "\\CodeSnippets\\" + ProviderName, writable);
        }
    }
}
