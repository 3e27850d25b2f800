/*
 * Tracks a set of files through the Visual Studio file change service and turns its callbacks into
 * FileSystemEventArgs events. AddFile registers this object as the change sink and stores the
 * returned cookie under the lower-cased path, so every lookup ignores case. RemoveFile and Unload
 * give the cookies back. EnableRaisingEvents switches all tracked files to ignored or back as a
 * group. FilesChanged receives batches from the shell and sends each path to FileDeleted,
 * FileRenamed or FileChanged according to its flags.
 */
using System;
using System.Collections;
using System.IO;
using Devart.Shell.Utils;
using Devart.Shell.Vs;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;

namespace Devart.Shell
{
	/// <summary>
	///	This class raises events when watched files are changed outside the IDE.
	/// </summary>
	internal sealed class FileChangeService : IFileChangeService, IVsFileChangeEvents
	{
		/// <summary>
		/// Keeps the path in the casing it was added with, which IgnoreFile passes to the shell,
		/// and the subscription cookie, which FilesChanged replaces after re-advising.
		/// </summary>
		class FileInfo
		{
			public FileInfo(string fileEx, uint cookie)
			{
				FileEx = fileEx;
				Cookie = cookie;
			}
			public string FileEx;
			public uint Cookie;
		}

		private IVsFileChangeEx fileChangeEx;
		private bool enableEventRaisingOverride = true;
		/// <summary>
		/// Maps each lower-cased path to its FileInfo.
		/// </summary>
		private Hashtable itemChanges = new Hashtable();
		public FileChangeService(IVsServiceProvider provider)
		{
			fileChangeEx = provider.GetService(typeof(SVsFileChangeEx)) as IVsFileChangeEx;
		}
		private FileInfo FindFile(string file)
		{
			return itemChanges[file.ToLower()] as FileInfo;
		}
		#region IFileChangeService Members

		public void AddFile(string fileName)
		{
			// A file already tracked, in any casing, is not advised twice.
			if (FindFile(fileName) != null)
				return;
			uint cook;
			// The file is tracked only when the shell accepts the subscription; on failure nothing
			// is stored and no exception is thrown.
			if (AdviseFileChange(fileName, out cook) == VSConstants.S_OK)
			{
				itemChanges.Add(fileName.ToLower(), new FileInfo(fileName, cook));
			}
		}

		public void RemoveFile(string fileName)
		{
			FileInfo info = FindFile(fileName);

			if (info != null)
			{
				fileChangeEx.UnadviseFileChange(info.Cookie);
				itemChanges.Remove(fileName.ToLower());
			}
		}

		public void IgnoreFile(string fileName, bool ignoreFlag)
		{
			FileInfo info = FindFile(fileName);

			if (info != null)
			{
				fileChangeEx.IgnoreFile(info.Cookie, info.FileEx, (ignoreFlag) ? 1 : 0);
			}
		}
 #endregion

		#region IFileChangeService Members

		public bool EnableRaisingEvents
		{
			get { return enableEventRaisingOverride; }
			set 
			{ 
				// The new state is applied to every tracked file even when the value did not
				// change.
				enableEventRaisingOverride = value;
				OnChangeRaising(enableEventRaisingOverride);
			}
		}

		#endregion

		#region IService Members

		public void Unload()
		{
			foreach (FileInfo info in itemChanges.Values)
				fileChangeEx.UnadviseFileChange(info.Cookie);
			itemChanges.Clear();
		}
		#endregion

		/// <summary>
		/// Subscribes this object to size, time, add, delete and attribute changes for one path;
		/// the returned cookie is what UnadviseFileChange and IgnoreFile take later.
		/// </summary>
		private int AdviseFileChange(string item, out uint cookie)
		{
			return fileChangeEx.AdviseFileChange(item, (uint)
				(_VSFILECHANGEFLAGS.VSFILECHG_Size			|
				 _VSFILECHANGEFLAGS.VSFILECHG_Time			|
				 _VSFILECHANGEFLAGS.VSFILECHG_Add			|
				 _VSFILECHANGEFLAGS.VSFILECHG_Del			|
				 _VSFILECHANGEFLAGS.VSFILECHG_Attr), this, out cookie);
		}

		/// <summary>
		/// When events are switched off, each file is ignored; when they are switched on, each file
		/// is synced before it stops being ignored, so changes made while it was ignored are not
		/// reported later.
		/// </summary>
		private void OnChangeRaising(bool enable)
		{
			if (enable)
			{
				foreach (string fileName in itemChanges.Keys)
				{
					fileChangeEx.SyncFile(fileName);
					IgnoreFile(fileName, false);
				}
			}
			else
			{
				foreach (string fileName in itemChanges.Keys)
					IgnoreFile(fileName, true);
			}
		}

		#region IVsFileChangeEvents Members

		/// <summary>
		/// The backing delegates stay null while nobody subscribes, which FilesChanged checks
		/// before each raise.
		/// </summary>
		FileSystemEventHandler fileChangedHandler;
		FileSystemEventHandler fileDeletedHandler;
		RenamedEventHandler fileRenamedHandler;
	
		public event FileSystemEventHandler FileChanged
		{
			add { fileChangedHandler = (FileSystemEventHandler)Delegate.Combine(fileChangedHandler, value); }
			remove { fileChangedHandler = (FileSystemEventHandler)Delegate.Remove(fileChangedHandler, value); }
		}

		public event FileSystemEventHandler FileDeleted
		{
			add { fileDeletedHandler = (FileSystemEventHandler)Delegate.Combine(fileDeletedHandler, value); }
			remove { fileDeletedHandler = (FileSystemEventHandler)Delegate.Remove(fileDeletedHandler, value); }
		}

		public event RenamedEventHandler FileRenamed
		{
			add { fileRenamedHandler = (RenamedEventHandler)Delegate.Combine(fileRenamedHandler, value); }
			remove { fileRenamedHandler = (RenamedEventHandler)Delegate.Remove(fileRenamedHandler, value); }
		}
	
		public int DirectoryChanged(string dir)
		{
			// Directory notifications are accepted and otherwise ignored.
			return VSConstants.S_OK;
		}

		public int FilesChanged(uint elements, string[] file, uint[] flags)
		{
			// elements is the number of entries in the parallel file and flags arrays.
			for (int i = 0; i < elements; i++)
			{
				string fileName = file[i];
				uint flag = flags[i];

				// Flags are tested in the order delete, add, other, so a path flagged as both
				// deleted and added is reported only as deleted.
				if ((flag & (uint)_VSFILECHANGEFLAGS.VSFILECHG_Del) != 0)
				{
					if (fileDeletedHandler != null)
						fileDeletedHandler(this, new FileSystemEventArgs(WatcherChangeTypes.Deleted, Path.GetDirectoryName(fileName), Path.GetFileName(fileName)));
				}
				else if ((flag & (uint)_VSFILECHANGEFLAGS.VSFILECHG_Add) != 0)
				{
					// An add is reported as FileRenamed with the full path as both the new and the
					// old name.
					if (fileRenamedHandler != null)
						fileRenamedHandler(this, new RenamedEventArgs(WatcherChangeTypes.Renamed, Path.GetDirectoryName(fileName), fileName, fileName));
				}
				else if (fileChangedHandler != null)
				{
					// Watching is stopped while handlers run, so that writes they make to the file
					// raise no nested notification; a file still tracked resumes under a fresh
					// cookie even if a handler throws.
					FileInfo info = FindFile(fileName);
					fileChangeEx.UnadviseFileChange(info.Cookie);
					try
					{
						fileChangedHandler(this, new FileSystemEventArgs(WatcherChangeTypes.Changed, Path.GetDirectoryName(fileName), Path.GetFileName(fileName)));
					}
					finally
					{
						// If a handler called RemoveFile, or RemoveFile and then AddFile, the
						// lookup finds no entry or a different one, so no second subscription is
						// made and the new entry's cookie is left alone.
						if (FindFile(fileName) == info)
						{
							uint newCook;
							AdviseFileChange(fileName, out newCook);
							info.Cookie = newCook;
						}
					}
				}
			} 
			return VSConstants.S_OK;
		}
		#endregion
	}
}
