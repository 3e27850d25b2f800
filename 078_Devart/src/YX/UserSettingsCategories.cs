/*
 * Maps category names found in a registry tree under HKEY_LOCAL_MACHINE to settings handlers, and
 * forwards export, import and reset requests to them. Each public operation first calls
 * EnsureLoaded, which walks the key named by RegistryRoot and fills the shared static dictionary.
 * It then looks up the category's rXg entry and resolves an IUserSettings from the entry's jUr
 * Guid. RegistryRoot has to be set before the first operation, because EnsureLoaded opens that
 * key.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Xml;
using Microsoft.Win32;

namespace YX
{
    internal sealed class UserSettingsCategories
    {
        /// <summary>
        /// Keyed by each key's Category value. EnsureLoaded treats null or empty as not yet loaded
        /// and rebuilds it.
        /// </summary>
        private static Dictionary<string, rXg> categories;

        private static string registryRoot;


        public static string RegistryRoot
        {
            set
            {
                registryRoot = value;
            }
        }

        public static void ExportSettings(string category, XmlTextWriter writer)
        {
            EnsureLoaded();
            // A name that is not in the dictionary throws KeyNotFoundException.
            rXg entry = categories[category];
            GetUserSettings(entry.jUr).ExportSettings(entry.oUm, writer);
        }

        public static void ImportSettings(string category, XmlTextReader reader)
        {
            EnsureLoaded();
            rXg entry = categories[category];
            GetUserSettings(entry.jUr).ImportSettings(entry.oUm, reader);
        }

        public static void ResetSettings(string category)
        {
            EnsureLoaded();
            rXg entry = categories[category];
            GetUserSettings(entry.jUr).ResetSettings(entry.oUm);
        }

        private static Devart.Shell.IUserSettings GetUserSettings(Guid moduleId)
        {
            // Guid.Empty selects the options service and any other id loads that module; the
            // caller gets null if the result does not implement IUserSettings.
            if (moduleId == Guid.Empty)
            {
                return Devart.Shell.ServiceManager.Options as Devart.Shell.IUserSettings;
            }
            return Devart.Shell.ServiceManager.Modules.LoadModule(moduleId) as Devart.Shell.IUserSettings;
        }

        private static void EnsureLoaded()
        {
            // An empty dictionary also counts as unloaded, so if the root key is missing the next
            // call reads the registry again.
            if (categories == null || categories.Count == 0)
            {
                categories = new Dictionary<string, rXg>();
                using (RegistryKey root = Registry.LocalMachine.OpenSubKey(registryRoot))
                {
                    if (root != null)
                    {
                        try
                        {
                            LoadCategories(root);
                        }
                        catch
                        {
                            // Dropping the partly filled dictionary makes the next call start over
                            // instead of using half-loaded categories.
                            categories = null;
                            throw;
                        }
                    }
                }
            }
        }

        private static void LoadCategories(RegistryKey key)
        {
            rXg entry = rXg.eU9;
            entry.oUm = (string)key.GetValue("CategoryId");
            string name = (string)key.GetValue("Category");
            string moduleId = (string)key.GetValue("ModuleId");
            if (moduleId != null)
            {
                entry.jUr = new Guid(moduleId);
            }
            // Entries for which rXg.SUY returns true are skipped. The walk is depth-first with
            // parents before children, so the first key seen for a duplicate name wins.
            if (!rXg.SUY(entry) && !categories.ContainsKey(name))
            {
                categories.Add(name, entry);
            }
            foreach (String subKeyName in key.GetSubKeyNames())
            {
                using (RegistryKey subKey = key.OpenSubKey(subKeyName))
                {
                    LoadCategories(subKey);
                }
            }
        }
    }
}
