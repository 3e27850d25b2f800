/*
 * Keeps a most-recently-used list of repository URLs, each paired with its list of user names, for
 * one version control type, and stores it under the current user's registry. Load reads one subkey
 * per entry and Save rewrites the whole tree, so a saved list reloads with the same URLs and
 * names. InsertUrl and InsertUrlWithUserName put new entries at the front and trim the list, and
 * MoveToTop moves an existing entry to the front. The indexer and ContainsUrl match URLs by exact
 * string equality.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Devart.SytaTor.VersionControl;

#pragma warning disable CS1591

namespace Devart.SytaTor.VersionControl.UI
{
    internal class RepositoryUrlHistory : List<KeyValuePair<string, List<string>>>
    {
        /// <summary>
        /// Scans in list order and returns the user-name list of the first entry whose key equals
        /// url; throws IndexOutOfRangeException when no entry matches.
        /// </summary>
        public List<string> this[string url]
        {
            get
            {
                foreach (var item in this)
                {
                    if (item.Key == url)
                        return item.Value;
                }
                throw new IndexOutOfRangeException();
            }
        }

        public List<string> GetUrls()
        {
            // Returns the URLs in list order, so the most recent entry comes first.
            var list = new List<string>(Count);
            for (int i = 0; i < Count; i++)
                list.Add(this[i].Key);
            return list;
        }

        public void AddUrl(string url, List<string> l)
        {
            Add(new KeyValuePair<string, List<string>>(url, l));
        }

        public void InsertUrl(string url)
        {
            // Existing entries are not checked, so an equal URL already in the list stays there
            // too.
            Insert(0, new KeyValuePair<string, List<string>>(url, new List<string>()));
            // Keeps indices 0 to 10, at most 11 entries: with 12 entries after the insert, only
            // index 11 is removed.
            for (int i = Count - 1; i > 10; i--)
                RemoveAt(i);
        }

        public void InsertUrlWithUserName(string url, string userName)
        {
            List<string> list = new List<string>();
            list.Add(userName);
            Insert(0, new KeyValuePair<string, List<string>>(url, list));
            // Same trim as in InsertUrl: entries past index 10 are dropped.
            for (int i = Count - 1; i > 10; i--)
                RemoveAt(i);
        }

        public bool ContainsUrl(string url)
        {
            foreach (KeyValuePair<string, List<string>> pair in this)
                if (pair.Key == url)
                    return true;
            return false;
        }

        public int IndexOfUrl(string url)
        {
            for (int i = 0; i < Count; i++)
            {
                if (this[i].Key == url)
                    return i;
            }
            return -1;
        }

        public void MoveToTop(string url)
        {
            int index = IndexOfUrl(url);
            // Index 0 means the entry is already first and -1 means it is absent, so only a
            // positive index moves anything.
            if (index > 0)
            {
                KeyValuePair<string, List<string>> pair = this[index];
                RemoveAt(index);
                Insert(0, pair);
            }
        }

        public static RepositoryUrlHistory Load(VersionControlType type)
        {
            var result = new RepositoryUrlHistory();

            // The path depends on the type, so each version control type keeps its own list.
            var key = Devart.Shell.ServiceManager.Shell.GetRegistryRoot() + "MRU Lists\\" + string.Format(CultureInfo.InvariantCulture, "SourceControlRepositories\\{0}\\UrlsAndNames", type);
            var itemKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(key);
            if (itemKey != null)
                try
                {
                    var itemNames = itemKey.GetSubKeyNames();
                    foreach (var item in itemNames)
                    {
                        using (var currentItemKey = itemKey.OpenSubKey(item, false))
                        {
                            var url = currentItemKey.GetValue("Url").ToString();
                            var l = new List<string>();
                            result.AddUrl(url, l);
                            using (var userNamesKey = currentItemKey.OpenSubKey("UserNames"))
                            {
                                var userNamesNames = userNamesKey.GetValueNames();
                                foreach (var userName in userNamesNames)
                                    l.Add(userNamesKey.GetValue(userName).ToString());
                            }
                        }
                    }
                }
                finally
                {
                    // The finally block closes the key even when reading an entry throws.
                    itemKey.Close();
                }

            return result;
        }

        public void Save(VersionControlType type)
        {
            var key = Devart.Shell.ServiceManager.Shell.GetRegistryRoot() + "MRU Lists\\" + string.Format(CultureInfo.InvariantCulture, "SourceControlRepositories\\{0}\\UrlsAndNames", type);

            // Removes the old tree first, with no error if it is absent, so entries dropped from
            // the list are not left in the registry.
            Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(key, false);

            // An empty list leaves no key behind, and Load then returns an empty history.
            if (Count > 0)
            {
                using (var itemKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(key))
                {
                    for (int i = 0; i < Count; i++)
                    {
                        KeyValuePair<string, List<string>> urlAndUserNames = this[i];
                        // Pads the index to two digits, so entry 3 is written as "Item03".
                        using (var currentItemKey = itemKey.CreateSubKey("Item" + i.ToString(CultureInfo.InvariantCulture).PadLeft(2, '0')))
                        {
                            currentItemKey.SetValue("Url", urlAndUserNames.Key);
                            using (var userNamesKey = currentItemKey.CreateSubKey("UserNames"))
                            {
                                for (int j = 0; j < urlAndUserNames.Value.Count; j++)
                                    userNamesKey.SetValue("Item" + j.ToString(CultureInfo.InvariantCulture).PadLeft(2, '0'), urlAndUserNames.Value[j] ?? string.Empty);
                            }
                        }
                    }
                }
            }
        }
    }
}
