/*
 * Keeps a most-recently-used list of repository URLs, each paired with its user names, and stores
 * it under the current user's registry key for one version control type. LoadFromRegistry reads
 * the stored entries into a new list. Callers then push or reorder URLs at the front.
 * SaveToRegistry deletes the stored tree and rewrites every entry in list order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Win32;
using Devart.Shell;
using Devart.SytaTor.VersionControl;

namespace App.VersionControl
{
	/// <summary>
	/// Entries are URL/user-list pairs kept in list order, index 0 being the most recent, so a
	/// plain List is used rather than a dictionary.
	/// </summary>
	internal class RecentRepositoryList : List<KeyValuePair<string, List<string>>>
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public List<string> GetUrls()
		{
			List<string> urls = new List<string>(this.Count);
			for (int i = 0; i < this.Count; i++)
			{
				urls.Add(this[i].Key);
			}
			return urls;
		}

		public List<string> this[string url]
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
			{
				foreach(KeyValuePair<string, List<string>> item in this)
                {
					// The first entry with a matching URL wins, and no match throws, so callers
					// can check ContainsUrl first.
					if (item.Key == url)
						return item.Value;
				}
				throw new IndexOutOfRangeException();
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AddEntry(string url, List<string> users)
		{
			this.Add(new KeyValuePair<string, List<string>>(url, users));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PushUrl(string url)
		{
			// The new entry always starts at index 0 with an empty user list.
			this.Insert(0, new KeyValuePair<string, List<string>>(url, new List<string>()));
			// This trims the list to at most 11 entries. For example, if the insert makes Count
			// 12, only index 11 is removed.
			for (int i = this.Count - 1; i > 10; i--)
			{
				this.RemoveAt(i);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PushUrlWithUser(string url, string user)
		{
			List<string> users = new List<string>();
			users.Add(user);
			// Same trimming as PushUrl, but the new entry starts with the given user as its only
			// name.
			this.Insert(0, new KeyValuePair<string, List<string>>(url, users));
			for (int i = this.Count - 1; i > 10; i--)
			{
				this.RemoveAt(i);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool ContainsUrl(string url)
		{
			foreach (KeyValuePair<string, List<string>> item in this)
			{
				if (item.Key == url)
					return true;
			}
			return false;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int IndexOfUrl(string url)
		{
			for (int i = 0; i < this.Count; i++)
			{
				if (this[i].Key == url)
					return i;
			}
			return -1;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void MoveToTop(string url)
		{
			int index = this.IndexOfUrl(url);
			// An index of 0 means the URL is already first, and -1 means it is absent, so neither
			// case changes the list.
			if (index > 0)
			{
				KeyValuePair<string, List<string>> item = this[index];
				this.RemoveAt(index);
				this.Insert(0, item);
			}
		}
	
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static RecentRepositoryList LoadFromRegistry(VersionControlType versionControlType)
		{
			RecentRepositoryList repositories = new RecentRepositoryList();
			RegistryKey key = Registry.CurrentUser.OpenSubKey(
				Devart.Shell.ServiceManager.Shell.GetRegistryRoot(RegistryHive.CurrentUser) + "MRU Lists\\" +
				string.Format(CultureInfo.InvariantCulture, "SourceControlRepositories\\{0}\\UrlsAndNames", versionControlType));
			// If the key is missing, an empty list is returned.
			if (key != null)
			{
				try
				{
					foreach (string subKeyName in key.GetSubKeyNames())
					{
						using (RegistryKey itemKey = key.OpenSubKey(subKeyName, false))
						{
							List<string> users = new List<string>();
							// The users list is added before it is filled, and the entry keeps
							// that same list, so the names read below still appear in it.
							repositories.AddEntry(itemKey.GetValue("Url").ToString(), users);

							using (RegistryKey userNamesKey = itemKey.OpenSubKey("UserNames"))
							{
								foreach (string valueName in userNamesKey.GetValueNames())
								{
									users.Add(userNamesKey.GetValue(valueName).ToString());
								}
							}
						}
					}
				}
				finally
				{
					key.Close();
				}
			}
			return repositories;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SaveToRegistry(VersionControlType versionControlType)
		{
			string path =
				Devart.Shell.ServiceManager.Shell.GetRegistryRoot(RegistryHive.CurrentUser) + "MRU Lists\\" + string.Format(CultureInfo.InvariantCulture,
				"SourceControlRepositories\\{0}\\UrlsAndNames", versionControlType);
			// Removing old
			Registry.CurrentUser.DeleteSubKeyTree(path, false);

			// Adding new
			if (this.Count > 0)
			{
				using (RegistryKey rootKey = Registry.CurrentUser.CreateSubKey(path))
				{
					for (int i = 0; i < this.Count; i++)
					{
						KeyValuePair<string, List<string>> item = this[i];
                        // Subkey names are zero-padded to two digits, so 3 becomes "Item03", and
                        // index 10 becomes "Item10" without padding.
                        using (RegistryKey itemKey = rootKey.CreateSubKey("Item" + i.ToString(CultureInfo.InvariantCulture).PadLeft(2, '0')))
						{
							itemKey.SetValue("Url", item.Key);
                            using (RegistryKey userNamesKey = itemKey.CreateSubKey("UserNames"))
							{
								for (int ind = 0; ind < item.Value.Count; ind++)
								{
                                    // A null user name is written as an empty string, and user
                                    // names keep their list positions.
                                    userNamesKey.SetValue("Item" + ind.ToString(CultureInfo.InvariantCulture).PadLeft(2, '0'), item.Value[ind] ?? string.Empty);
								}
							}
						}
					}
				}
			}
		}
	}
}
