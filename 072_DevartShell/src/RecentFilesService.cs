/*
 * Keeps the case-insensitive recent-file list in an MruList, saves it under the user's registry
 * root in "MRU Lists\Recent Files", and opens entries on request. Load must run first: it hooks
 * list changes, applies the Shell option group and reads the saved list. Every later list change
 * rewrites the registry copy and raises Changed. The menu handler reads Count, DisplayCount and
 * the indexer to build its items.
 */
using System;
using System.IO;
using System.ComponentModel.Composition;
using System.Windows.Forms;
using System.Security.AccessControl;

using Microsoft.Win32;

using Devart.Shell.Common;
using Devart.Shell.Common.Utils;

namespace Devart.Shell
{
	/// <summary>
	/// Service for sharing information about recent files.
	/// </summary>
	internal class RecentFilesService : IRecentFilesService
	{
		#region Fields

		MruList mruList;
		/// <summary>
		/// Menu length used until the Shell options are applied, after which Options_OptionsChanged
		/// replaces it with MruItemsCount.
		/// </summary>
		int displayCount = 10;

		#endregion Fields

		#region Events

		/// <summary>
		/// Occurs when a recent file has been changed.
		/// </summary>
		public event EventHandler Changed;
		#endregion Events

		#region Constructor

		public RecentFilesService()
		{
			this.mruList = new MruList();
			this.mruList.IgnoreCase = true;
		}

		#endregion Constructor

		#region Properties

		/// <summary>
		/// Gets the list of recent files.
		/// </summary>
		public string[] RecentFiles
		{
			get { return mruList.ItemList.ToArray(); }
		}

		internal int Count
		{
			get { return mruList.ItemList.Count; }
		}

		internal int DisplayCount
		{
			get { return this.displayCount; }
		}

		internal string this[int index]
		{
			get { return mruList.ItemList[index]; }
		}

		#endregion Properties

		#region Methods

		public void OpenRecentFile(string filePath, string initialView)
		{
			// A file that no longer exists is reported and dropped from the list instead of being
			// opened.
			if (!File.Exists(filePath))
			{
				ServiceManager.Messages.ShowError(null, ShellSR.InvalidRecentFile, filePath);
				mruList.RemoveItem(filePath);
				return;
			}

			ServiceManager.UIShell.OpenEditor(filePath, initialView, Guid.Empty, null, null, null, true);
		}

		#endregion Methods

		#region IService implementation

		public void Load()
		{
			mruList.MruListChanged += new MruList.MruListChangedEventHandler(MruListChanged);
			// Without a Shell option group, neither the options nor the saved list are loaded, so
			// the list starts empty and displayCount stays 10.
			if (ServiceManager.Options.GetOptionGroup("Shell") != null)
			{
				Options_OptionsChanged(null, new OptionsChangedEventArgs("Shell", ServiceManager.Options.GetOptionGroup("Shell")));
				ServiceManager.Options.OptionsChanged += new EventHandler<OptionsChangedEventArgs>(Options_OptionsChanged);

				RegistryKey settings = Registry.CurrentUser.OpenSubKey(ServiceManager.Shell.GetRegistryRoot(RegistryHive.CurrentUser) + "MRU Lists\\");
				if (settings != null)
				{
					try
					{
						mruList.LoadFromRegistry(settings, "Recent Files");
					}
					finally
					{
						settings.Close();
					}
				}
			}
		}

		public void Unload()
		{
		}

		#endregion

		#region IRecentFilesService implementation

		public void AddRecentFile(string fileName)
		{
			this.mruList.AddItem(fileName);
		}

		#endregion

		private void OnChanged()
		{
			if (Changed != null)
			{
				Changed(this, EventArgs.Empty);
			}
		}

		private void MruListChanged(object sender, EventArgs e)
		{
			RegistryKey settings = null;
			try
			{
				// If the key can't be opened or created, the exception is traced, the save is
				// skipped, and Changed is still raised below.
				settings = Registry.CurrentUser.CreateSubKey(ServiceManager.Shell.GetRegistryRoot(RegistryHive.CurrentUser) + "MRU Lists\\");
			}
			catch (Exception ex)
			{
				Tracer.WriteException(ex);
			}
			
			if (settings != null)
			{
				try
				{
					mruList.SaveToRegistry(settings, "Recent Files");
				}
				finally
				{
					settings.Close();
				}
			}
			this.OnChanged();
		}

		private void Options_OptionsChanged(object sender, OptionsChangedEventArgs e)
		{
			if (e.OptionGroupId == "Shell")
			{
				this.displayCount = e.OptionGroup.GetValue<int>("MruItemsCount");
				// Stores three times as many entries as are shown. MruItemsCount 10 keeps up to 30
				// paths while the menu lists the first 10.
				mruList.MaxCount = this.displayCount * 3;
			}
		}
	}
}
