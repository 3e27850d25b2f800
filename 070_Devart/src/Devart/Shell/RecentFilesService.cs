/*
 * Keeps the most-recently-used file list, ignoring case, and persists it under the current user's
 * registry. Load reads the Shell options and the stored list, and every list change writes the
 * list back and raises Changed. The display count comes from the "MruItemsCount" option, and the
 * list keeps three times that many entries.
 */
using System;

using Microsoft.Win32;

using Devart.Shell.Common;

namespace Devart.Shell
{
	internal class RecentFilesService : IRecentFilesService, IService
	{
		public RecentFilesService()
		{
			recentFiles = new Devart.Shell.Common.MruList();
			recentFiles.IgnoreCase = true;
		}

		private MruList recentFiles;
		/// <summary>
		/// Used until the Shell options are read in Load.
		/// </summary>
		private int recentFilesDisplayCount = 10; 

		public string[] RecentFiles
		{
			// Returns a new array, so callers cannot change the list through it.
			get { return this.recentFiles.ItemList.ToArray(); }
		}

		internal int Count
		{
			get { return this.recentFiles.ItemList.Count; }
		}

		internal int DisplayCount
		{
			get { return this.recentFilesDisplayCount; }
		}

		internal string this[int index]
		{
			get { return this.recentFiles.ItemList[index]; }
		}

		#region Methods

		public void OpenRecentFile(string filePath, string initialView)
		{
			// A missing file shows an error and drops its entry instead of opening an editor.
			if (!System.IO.File.Exists(filePath))
			{
				ServiceManager.Messages.ShowError(null, SharedRes.ShellSR.InvalidRecentFile, filePath);
				this.recentFiles.RemoveItem(filePath);
				return;
			}

			ServiceManager.UIShell.OpenEditor(filePath, initialView, Guid.Empty, null, null, null, true);
		}

		public void Load()
		{
			this.recentFiles.MruListChanged += recentFilesList_Changed;
            // Without a "Shell" option group, neither the options nor the stored list are read,
            // and the display count stays at 10.
            if (ServiceManager.Options.GetOptionGroup("Shell") != null)
			{
				// Applies the current option values at once, then follows later changes.
				Options_OptionsChanged(null, new OptionsChangedEventArgs("Shell", ServiceManager.Options.GetOptionGroup("Shell")));
				ServiceManager.Options.OptionsChanged += new EventHandler<OptionsChangedEventArgs>(Options_OptionsChanged);

				RegistryKey key = Registry.CurrentUser.OpenSubKey(ServiceManager.Shell.GetRegistryRoot() + @"MRU Lists\");
				if (key != null)
				{
					try
					{
						recentFiles.LoadFromRegistry(key, "Recent Files");
					}
					finally
					{
						// Closed in finally, so the key is released even if reading fails.
						key.Close();
					}
				}
			}
		}

		public void Unload()
		{
		}

		#endregion Methods

		#region Internal Methods

		public void AddRecentFile(string fileName)
		{
			this.recentFiles.AddItem(fileName);
		}

		#endregion Internal Methods

		#region Events

		public event EventHandler Changed;

		private void OnListChanged()
		{
			if (this.Changed != null)
				this.Changed(this, EventArgs.Empty);
		}

		#endregion Events

		#region Private Methods

		private void recentFilesList_Changed(object sender, EventArgs e)
		{
			RegistryKey key = null;
			try
			{
				key = Registry.CurrentUser.CreateSubKey(ServiceManager.Shell.GetRegistryRoot() + @"MRU Lists\");
			}
			catch (Exception exception)
			{
				// If the key cannot be created, the list is not saved, but Changed is still
				// raised.
				Tracer.WriteException(exception);
				// Write registry keys is not allowed. Ignore.
			}
			if (key != null)
			{
				try
				{
					recentFiles.SaveToRegistry(key, "Recent Files");
				}
				finally
				{
					key.Close();
				}
			}

			OnListChanged();		
		}
		#endregion Private Methods

		private void Options_OptionsChanged(object sender, OptionsChangedEventArgs args)
		{
            if (args.OptionGroupId == "Shell")
			{
				this.recentFilesDisplayCount = args.OptionGroup.GetValue<int>("MruItemsCount");
				// Example: MruItemsCount 10 gives a display count of 10 and a capacity of 30
				// entries.
				this.recentFiles.MaxCount = recentFilesDisplayCount * 3;
			}
		}

	}
}
