/*
 * Keeps a most-recent-first list of repository URLs, each paired with its own list of user names,
 * and stores it per version control type under the current user's registry MRU Lists key.
 * PushRecent and PushRecentWithUser put a new URL at the front and trim the tail, MoveToFront
 * reorders an existing one, and the lookups search by exact URL. LoadFromRegistry rebuilds the
 * list from the item subkeys. SaveToRegistry deletes that key and rewrites every entry in the
 * current order, so afterwards the registry holds only what the list held at save time.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Globalization;

namespace RepositoryHistory
{
	internal class RecentRepositoryList : List<KeyValuePair<string, List<string>>>
	{
		public List<string> GetUrls()
		{
			List<string> list = new List<string>(this.Count);

			for (int i = 0; i < Count; ++i)
			{
				list.Add(base[i].Key);
			}
			return list;
		}
		
		public List<string> this[string url]
		{
			get
			{
				foreach (KeyValuePair<string, List<string>> pair in this)
				{
					if(pair.Key == url)
						return pair.Value;
				}
				
				// When no URL matches, this throws rather than returning null; if a URL appears
				// twice, the first (most recent) pair wins.
				throw new IndexOutOfRangeException();
			}
		}
		
		public void AddEntry(string url, List<string> users)
		{
			Add(new KeyValuePair<string, List<string>>(url, users));
		}
		
		public void PushRecent(string url)
		{
			Insert(0, new KeyValuePair<string, List<string>>(url, new List<string>()));
			
			// Keeps at most 11 entries: with 12 after the insert, only index 11 is removed.
			// Duplicates are not checked, so pushing a URL already in the list adds a second entry
			// for it.
			for (int i = this.Count - 1; i > 10; --i)
			{
				RemoveAt(i);
			}
		}
		
		public void PushRecentWithUser(string url, string user)
		{
			List<string> users = new List<string>();
			users.Add(user);
			Insert(0, new KeyValuePair<string, List<string>>(url, users));
			
			for (int i = this.Count - 1; i > 10; --i)
			{
				RemoveAt(i);
			}
		}
		
		public bool ContainsUrl(string url)
		{
			foreach (KeyValuePair<string, List<string>> pair in this)
			{
				if(pair.Key == url)
					return true;
			}
			
			return false;
		}
		
		public int IndexOfUrl(string url)
		{
			for (int i = 0; i < this.Count; ++i)
			{
				if (base[i].Key == url)
					return i;
			}
			
			return -1;
		}
		
		public void MoveToFront(string url)
		{
			int i = IndexOfUrl(url);
			
			// Index 0 is already at the front and -1 means the URL is absent, so both leave the
			// list unchanged.
			if (i > 0)
			{
				KeyValuePair<string, List<string>> pair = base[i];
				RemoveAt(i);
				Insert(0, pair);
			}
		}
		
		public static RecentRepositoryList LoadFromRegistry(Devart.SytaTor.VersionControl.VersionControlType vcsType)
		{
			RecentRepositoryList mruList = new RecentRepositoryList();

			RegistryKey regKeyUrls = Registry.CurrentUser.OpenSubKey(Devart.Shell.ServiceManager.Shell.GetRegistryRoot(RegistryHive.CurrentUser) + "MRU Lists\\" + string.Format(CultureInfo.InvariantCulture, "SourceControlRepositories\\{0}\\UrlsAndNames", vcsType));
			if (regKeyUrls != null)
			{
				try
				{
					foreach (string itemName in regKeyUrls.GetSubKeyNames())
					{
						RegistryKey regKeyItem = regKeyUrls.OpenSubKey(itemName, false);
						try
						{
							List<string> users = new List<string>();
							
							// The users list is added before it is filled; the entry holds this
							// same list, so the names read below still show up in it.
							mruList.AddEntry(regKeyItem.GetValue("Url").ToString(), users);
							
							RegistryKey usersKey = regKeyItem.OpenSubKey("UserNames");
							try
							{
								foreach (string userValueName in usersKey.GetValueNames())
								{
									users.Add(usersKey.GetValue(userValueName).ToString());
								}
							}
							finally
							{
								if (usersKey != null) ((IDisposable)(usersKey)).Dispose();
							}
						}
						finally
						{
							if (regKeyItem != null) ((IDisposable)(regKeyItem)).Dispose();
						}
					}
				}
				finally
				{
					regKeyUrls.Close();
				}
			}
			
			return mruList;
		}
		
		public void SaveToRegistry(Devart.SytaTor.VersionControl.VersionControlType vcsType)
		{
			string key = Devart.Shell.ServiceManager.Shell.GetRegistryRoot(RegistryHive.CurrentUser) + "MRU Lists\\" + string.Format(CultureInfo.InvariantCulture, "SourceControlRepositories\\{0}\\UrlsAndNames", vcsType);
			// False suppresses the error when the key does not exist yet; for an empty list no key
			// is left at all.
			Registry.CurrentUser.DeleteSubKeyTree(key, false);
			
			if (Count > 0)
			{
				using (RegistryKey rootKey = Registry.CurrentUser.CreateSubKey(key))
				{
					for (int i = 0; i < Count; ++i)
					{
						KeyValuePair<string, List<string>> pair = base[i];

						// The index is padded to two digits, so 5 becomes Item05 while 12 stays
						// Item12.
						using (RegistryKey itemKey = rootKey.CreateSubKey("Item" + i.ToString(CultureInfo.InvariantCulture).PadLeft(2, '0')))
						{
							itemKey.SetValue("Url", pair.Key);
							
							using (RegistryKey usersKey = itemKey.CreateSubKey("UserNames"))
							{
								for(int j = 0; j < pair.Value.Count; ++j)
								{
									// Null user names are stored as empty strings.
									usersKey.SetValue("Item" + j.ToString(CultureInfo.InvariantCulture).PadLeft(2, '0'), pair.Value[j] ?? string.Empty);
								}
							}
						}
					}
				}
			}
		}
	}
}
