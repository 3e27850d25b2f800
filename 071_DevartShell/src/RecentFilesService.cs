/*
 * Keeps the case-insensitive most-recently-used file list, persists it under the current user's
 * registry root, and opens entries on request. Load reads the size limit from the "Shell" option
 * group, follows later changes to it, and restores the list from the registry. Every list change
 * writes the list back to the registry and then raises Changed.
 */
using System;
using System.IO;
using Devart.Shell.Common;
using Devart.Shell.Common.Document;
using Microsoft.Win32;

namespace Devart.Shell
{
    internal class RecentFilesService : IRecentFilesService, IService
    {
        private readonly MruList mruList;
        /// <summary>
        /// Number of entries shown. It stays 10 until a "Shell" option group provides
        /// MruItemsCount.
        /// </summary>
        private int maxItemsCount = 10;

        public RecentFilesService()
        {
            mruList = new MruList { IgnoreCase = true };
        }

        public event EventHandler Changed;

        public string[] RecentFiles => mruList.ItemList.ToArray();

        /// <summary>
        /// Counts all stored entries, which can be more than MaxItemsCount.
        /// </summary>
        internal int Count => mruList.ItemList.Count;

        internal int MaxItemsCount
        {
            get { return maxItemsCount; }
            private set { maxItemsCount = value; }
        }

        internal string this[int index] => mruList.ItemList[index];

        public bool OpenRecentFile(string fileName, string view)
        {
            // A file that no longer exists is reported and dropped from the list instead of
            // opened.
            if (!File.Exists(fileName))
            {
                ServiceManager.Messages.ShowError(null, ShellSR.InvalidRecentFile, new object[] { fileName });
                mruList.RemoveItem(fileName);
                return false;
            }

            // Returns true only when the shell's OpenEditor returns a non-null result.
            return ServiceManager.UIShell.OpenEditor(fileName, view, Guid.Empty, null, null, null, true) != null;
        }

        public void Load()
        {
            // The change handler is attached even when no "Shell" group exists; in that case
            // neither the options nor the stored list are loaded.
            mruList.MruListChanged += OnMruListChanged;
            if (ServiceManager.Options.GetOptionGroup("Shell") != null)
            {
                // Applies the current option values once before subscribing, so the limit is set
                // before LoadFiles fills the list.
                OnOptionsChanged(null, new OptionsChangedEventArgs("Shell", ServiceManager.Options.GetOptionGroup("Shell")));
                ServiceManager.Options.OptionsChanged += OnOptionsChanged;
                LoadFiles();
            }
        }

        public void LoadFiles()
        {
            // OpenSubKey returns null if the key was never created, and the list then stays empty.
            var key = Registry.CurrentUser.OpenSubKey(ServiceManager.Shell.GetRegistryRoot() + "MRU Lists\\");
            if (key != null)
            {
                try
                {
                    mruList.LoadFromRegistry(key, "Recent Files");
                }
                finally
                {
                    key.Close();
                }
            }
        }

        public void Unload()
        {
        }

        public void AddFile(string fileName)
        {
            mruList.AddItem(fileName);
        }

        private void OnChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }

        private void OnMruListChanged(object sender, EventArgs e)
        {
            RegistryKey key = null;
            try
            {
                // CreateSubKey creates the key if needed. A failure is only traced, the save is
                // skipped, and Changed is still raised.
                key = Registry.CurrentUser.CreateSubKey(ServiceManager.Shell.GetRegistryRoot() + "MRU Lists\\");
            }
            catch (Exception ex)
            {
                Tracer.WriteException(ex);
            }

            if (key != null)
            {
                try
                {
                    mruList.SaveToRegistry(key, "Recent Files");
                }
                finally
                {
                    key.Close();
                }
            }

            OnChanged();
        }

        private void OnOptionsChanged(object sender, OptionsChangedEventArgs e)
        {
            if (e.OptionGroupId == "Shell")
            {
                MaxItemsCount = e.OptionGroup.GetValue<int>("MruItemsCount");
                // Stores three times the shown count. Example: MruItemsCount 10 keeps up to 30
                // entries, while only 10 menu slots are shown.
                mruList.MaxCount = MaxItemsCount * 3;
            }
        }
    }
}
